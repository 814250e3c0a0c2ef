/*
 * Fetches the web part's RSS feed through Host("get") and checks the channel fields, the item
 * order and the plain-text replies for a disabled feed or an unknown web part.
 */
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace BlogRoll.Tests
{
    public class RssFeedTests
    {
        private static string[] ItemTitles(string feed)
        {
            // Takes the title of each rss/channel/item. The explicit string cast turns a missing
            // title into null instead of throwing.
            return XDocument.Parse(feed).Root.Element("channel").Elements("item").Select(item => (string)item.Element("title")).ToArray();
        }

        [Fact]
        public void FeedHoldsTheWebPartsResultsAndDutchPostsOnceTheLanguagePackIsThere()
        {
            using (ExampleFarm farm = new ExampleFarm().WithResources())
            {
                XElement channel = XDocument.Parse(farm.Host("get", ExampleFarm.FeedUrl + ExampleFarm.WebPartId)).Root.Element("channel");

                Assert.Equal("Team blog", (string)channel.Element("title"));
                Assert.Equal("The posts of the team blog", (string)channel.Element("description"));
                // Three items, newest first. The first item links to the post with ID 1.
                Assert.Equal(new[] { "Release 2.0 shipped", "Unit testing tips", "Old news" }, channel.Elements("item").Select(item => (string)item.Element("title")));
                Assert.Equal("http://localhost/blogs/team/Lists/Posts/Post.aspx?ID=1", (string)channel.Element("item").Element("link"));

                farm.Host("activatefeature", "TalraTo_1043", "http://localhost");
                farm.Host("execadmsvcjobs");

                // The list stays three long, so once the Dutch post is included it comes first and
                // pushes "Old news" out.
                Assert.Equal(new[] { "Nieuwe build-straat", "Release 2.0 shipped", "Unit testing tips" }, ItemTitles(farm.Host("get", ExampleFarm.FeedUrl + ExampleFarm.WebPartId)));
            }
        }

        [Fact]
        public void DisabledFeedAndUnknownWebPartGiveTheirMessages()
        {
            using (ExampleFarm farm = new ExampleFarm().WithResources())
            {
                // A web part id that is not on the page gets a plain-text message instead of an
                // RSS document.
                Assert.Equal("The web part of this RSS feed was not found on the page.", farm.Host("get", ExampleFarm.FeedUrl + "0b9c5c3e-0000-4000-8000-000000000000"));

                // Turns the feed off by editing the stored BlogSettings.EnableFeed property
                // directly in the farm data.
                farm.Edit(root => root.Elements("WebPartProperties").Single(property => (string)property.Element("Name") == "BlogSettings.EnableFeed").SetElementValue("Value", "False"));

                Assert.Equal("The RSS feed is disabled for this web part.", farm.Host("get", ExampleFarm.FeedUrl + ExampleFarm.WebPartId));
            }
        }
    }
}
