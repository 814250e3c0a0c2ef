/*
 * Renders the web part tool pane, posts form values back through farm.Post, and checks what ends
 * up in the WebPartProperties rows and in the feed. Saved reads one setting by its name with the
 * "BlogSettings." prefix. Single throws if that row is missing or appears twice. Invalid input is
 * checked against a snapshot of the farm file, so a rejected post must leave every stored property
 * unchanged.
 */
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Xunit;

namespace BlogRoll.Tests
{
    public class ToolPaneTests
    {
        private const string ToolPaneUrl = "http://localhost/default.aspx?ToolPaneView=2";

        private static string Saved(ExampleFarm farm, string name)
        {
            return farm.Rows("WebPartProperties").Single(property => property["Name"] == "BlogSettings." + name)["Value"];
        }

        [Fact]
        public void ToolPaneShowsTheSavedSettingsAndSavesThePostedOnesForTheFeed()
        {
            using (ExampleFarm farm = new ExampleFarm().WithResources())
            {
                // The pane must show the values already saved for the web part.
                string page = farm.Host("get", ToolPaneUrl);
                Assert.Contains("value=\"http://localhost/blogs/team\" name=\"ToolPane$ctl00$txtSearchUrls\"", page);
                Assert.Contains("value=\"Tech\" name=\"ToolPane$ctl00$txtCategoryFilters\"", page);
                Assert.Contains("value=\"Team blog\" name=\"ToolPane$ctl00$txtFeedTitle\"", page);

                // Post is given the rendered page together with the fields to change.
                // chkCustomCss=on turns on the custom XSL, and ctl02 carries its location.
                farm.Post(ToolPaneUrl, page, "txtCategoryFilters=Tech;News", "ddlSortFields=title", "txtPostCountLimit=5",
                    "txtSummaryCharCount=10", "txtAuthorPicSize=80", "chkCustomCss=on", "ctl02=/custom.xsl", "txtFeedTitle=Team news");

                // SortFieldDataType "Text" and SortOrder "Descending" were not posted, so the
                // saved settings keep those values. The checked box is saved as "True".
                Assert.Equal(new[] { "Tech;News", "title", "Text", "Descending", "5", "10", "80", "True", "/custom.xsl", "Team news" },
                    new[] { "CategoryFilters", "SortField", "SortFieldDataType", "SortOrder", "PostCount", "SummaryCharacterCount", "PictureSize", "UseCustomXsl", "CustomXslUrl", "FeedTitle" }.Select(name => Saved(farm, name)));

                XElement channel = XDocument.Parse(farm.Host("get", ExampleFarm.FeedUrl + ExampleFarm.WebPartId)).Root.Element("channel");
                Assert.Equal("Team news", (string)channel.Element("title"));
                // Sorting by title in descending order gives this sequence.
                Assert.Equal(new[] { "Unit testing tips", "Team outing", "Release 2.0 shipped", "Old news" }, channel.Elements("item").Select(item => (string)item.Element("title")));
                // With a summary length of 10, "Version 2.0 ..." is cut to "Version 2.": seven
                // letters, a space, "2" and ".".
                Assert.Equal("Version 2.", (string)channel.Elements("item").ElementAt(2).Element("description"));

                // Posting only the radio choice 0 must save Ascending.
                farm.Post(ToolPaneUrl, farm.Host("get", ToolPaneUrl), "rblSortOrder=0");

                Assert.Equal("Ascending", Saved(farm, "SortOrder"));
            }
        }

        [Fact]
        public void EachInvalidInputShowsItsMessageAndSavesNothing()
        {
            using (ExampleFarm farm = new ExampleFarm().WithResources())
            {
                string page = farm.Host("get", ToolPaneUrl);
                // Snapshot of the farm file before any invalid post, used as the reference for
                // every case.
                string saved = File.ReadAllText(farm.FarmFile);
                // Each case posts one bad field and names the message it expects. 39 and 101 sit
                // just outside the 40 to 100 range. Ticking the custom XSL without a location, or
                // giving a title of only a space, also counts as missing.
                string[][] cases =
                {
                    new[] { "txtPostCountLimit=0", "Please enter a valid value for: Number of posts." },
                    new[] { "txtSummaryCharCount=0", "Please enter a valid value for: Summary length." },
                    new[] { "txtAuthorPicSize=39", "The picture size must be between 40 and 100 pixels." },
                    new[] { "txtAuthorPicSize=101", "The picture size must be between 40 and 100 pixels." },
                    new[] { "chkCustomCss=on", "Please enter the location of the custom XSL file." },
                    new[] { "txtFeedTitle= ", "Please enter a title for the RSS feed." }
                };

                foreach (string[] invalid in cases)
                {
                    Assert.Contains("<div class=\"ms-ToolPaneError\">" + invalid[1] + "</div>", farm.Post(ToolPaneUrl, page, invalid[0]));
                    // The stored properties are compared one element at a time with the snapshot,
                    // so even a partial save would fail the test.
                    Assert.Equal(XDocument.Parse(saved).Root.Elements("WebPartProperties").Select(property => property.ToString()), XDocument.Load(farm.FarmFile).Root.Elements("WebPartProperties").Select(property => property.ToString()));
                }
            }
        }
    }
}
