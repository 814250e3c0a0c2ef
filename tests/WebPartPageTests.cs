/*
 * Covers the rendered web part page and the steps behind it. Static helpers run through InDomain:
 * Display builds Settings, searches and applies the display XSLT; SearchedPaths returns the raw
 * result titles; ComposedQuery calls the non-public ComposeFullTextQuery through reflection so the
 * query text can be checked. Each test builds a farm with resources first, because the helpers
 * depend on that farm's sites, posts and strings.
 */
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using BraleTo.SharePoint.BlogRoll;
using BraleTo.SharePoint.BlogRoll.Common;
using Xunit;

namespace BlogRoll.Tests
{
    public class WebPartPageTests
    {
        [Fact]
        public void PageShowsLicenceAndFeatureMessagesAndTheFeedLinks()
        {
            using (ExampleFarm farm = new ExampleFarm().WithResources())
            {
                string page = farm.Host("get", "http://localhost/default.aspx");

                // Without a licence, the page shows the licence error in red and still renders the
                // feed links.
                Assert.Contains("<span style='color:red;'>No licence of Blog Roll was found. Please install a licence.</span>", page);
                Assert.Contains("The Blog Roll feature is not activated on this site.", page);
                // FeedUrl contains '&', which the page writes as &amp; inside attributes, so the
                // expected text escapes it the same way.
                Assert.Contains("<link title=\"Team blog\" href=\"" + ExampleFarm.FeedUrl.Replace("&", "&amp;") + ExampleFarm.WebPartId + "\" type=\"application/rss+xml\" rel=\"alternate\" />", page);
                Assert.Contains("<a href='" + ExampleFarm.FeedUrl.Replace("&", "&amp;") + ExampleFarm.WebPartId + "'><image src='/_layouts/images/rss.gif'", page);
            }
        }

        /// <summary>What the web part does behind its licence check: search, then the display XSLT.</summary>
        public static string Display(string searchUrls, string categories, int postCount, string customXslUrl)
        {
            // UseCustomXsl is true only when a URL is given. The summary length is fixed at 20
            // characters, which is why "Version 2.0 is out w" appears below.
            Settings settings = new Settings
            {
                SearchUrls = searchUrls,
                CategoryFilters = categories,
                PostCount = postCount,
                SummaryCharacterCount = 20,
                UseCustomXsl = customXslUrl != null,
                CustomXslUrl = customXslUrl
            };
            try
            {
                string results = new SearchProcessor(settings).Search();
                return XsltTransformation.GetTransformedHtml(results, settings.XsltFileContent(), XsltTransformation.CreateXsltArgumentList(settings, "0"));
            }
            catch (FileNotFoundException exception)
            {
                // Only FileNotFoundException is caught, and its message becomes the output. This
                // is how a missing custom XSL shows up as text in the test further down.
                return exception.Message;
            }
        }

        [Fact]
        public void BlogRollShowsTheNewestPostsOfTheSiteAndCategoryWithShortSummariesAndPictures()
        {
            using (ExampleFarm farm = new ExampleFarm().WithResources())
            {
                // Two posts in the Tech category of the team blog are asked for. Only the two
                // newest match, newest first, and older, other-category, Dutch and welcome posts
                // stay out.
                string html = (string)farm.InDomain(typeof(WebPartPageTests), nameof(Display), "http://localhost/blogs/team", "Tech", 2, null);

                Assert.True(html.IndexOf("Release 2.0 shipped") < html.IndexOf("Unit testing tips"));
                Assert.DoesNotContain("Old news", html);
                Assert.DoesNotContain("Team outing", html);
                Assert.DoesNotContain("Nieuwe build-straat", html);
                Assert.DoesNotContain("Profiling the search", html);
                Assert.DoesNotContain("Welcome", html);
                Assert.Contains(">Version 2.0 is out w<", html);
                Assert.Contains("src=\"http://localhost/_layouts/images/people/jan.png\"", html);
                Assert.Contains("href=\"http://localhost/_layouts/userdisp.aspx?ID=7\"", html);
            }
        }

        [Fact]
        public void CustomXslIsReadFromTheSiteAndAMissingOneIsAnInvalidXsltFile()
        {
            using (ExampleFarm farm = new ExampleFarm().WithResources())
            {
                // The custom stylesheet lists the titles under documentelement/result, so its
                // output shows which search results reached the transform.
                File.WriteAllText(Path.Combine(farm.Wwwroot, "custom.xsl"),
                    "<xsl:stylesheet version='1.0' xmlns:xsl='http://www.w3.org/1999/XSL/Transform'><xsl:template match='/'>" +
                    "<ul><xsl:for-each select='documentelement/result'><li><xsl:value-of select='title' /></li></xsl:for-each></ul></xsl:template></xsl:stylesheet>");

                // With a post count of 1, only the newest Tech post remains.
                Assert.Equal("<ul><li>Release 2.0 shipped</li></ul>", farm.InDomain(typeof(WebPartPageTests), nameof(Display), "http://localhost/blogs/team", "Tech", 1, "/custom.xsl"));
                Assert.Equal("The XSLT file could not be found or is not valid.", farm.InDomain(typeof(WebPartPageTests), nameof(Display), "http://localhost/blogs/team", "Tech", 1, "/missing.xsl"));
            }
        }

        public static string[] SearchedPaths(string searchUrls)
        {
            // No count limit, the welcome post included and oldest first, so the result shows
            // every post the search finds.
            Settings settings = new Settings { SearchUrls = searchUrls, LimitPostCount = false, ShowWelcomePost = true, SortOrder = SortOrder.Ascending };
            return XDocument.Parse(new SearchProcessor(settings).Search()).Root.Elements("result").Select(result => (string)result.Element("title")).ToArray();
        }

        [Fact]
        public void OverlappingSearchUrlsGiveEachPostOnceOldestFirstForAscending()
        {
            using (ExampleFarm farm = new ExampleFarm().WithResources())
            {
                string[] titles = (string[])farm.InDomain(typeof(WebPartPageTests), nameof(SearchedPaths), "http://localhost/blogs/team;http://localhost/blogs");

                // The second URL contains the first, so the search areas overlap. Apart from two
                // rows titled as welcome posts, no title repeats, and the order runs oldest to
                // newest.
                Assert.Equal(new[] { "Welcome to your Blog!", "Welcome to your Blog!", "Old news", "Unit testing tips", "Team outing", "Release 2.0 shipped", "Profiling the search" }, titles);
            }
        }

        public static string ComposedQuery(bool limitAndShowAll, string categories)
        {
            Settings settings = new Settings
            {
                LimitPostCount = limitAndShowAll,
                ShowSummary = limitAndShowAll,
                ShowCategory = limitAndShowAll,
                ShowWelcomePost = !limitAndShowAll,
                SortOrder = limitAndShowAll ? SortOrder.Descending : SortOrder.Ascending,
                CategoryFilters = categories
            };
            // ComposeFullTextQuery is a non-public instance method, so reflection is the only way
            // to reach it.
            MethodInfo compose = typeof(SearchProcessor).GetMethod("ComposeFullTextQuery", BindingFlags.Instance | BindingFlags.NonPublic);
            return (string)compose.Invoke(new SearchProcessor(settings), new object[] { false });
        }

        [Fact]
        public void QueryClausesFollowTheSettings()
        {
            using (ExampleFarm farm = new ExampleFarm().WithResources())
            {
                // "It's" checks that a single quote is doubled inside the SQL literal.
                string full = (string)farm.InDomain(typeof(WebPartPageTests), nameof(ComposedQuery), true, "Tech;It's");
                string plain = (string)farm.InDomain(typeof(WebPartPageTests), nameof(ComposedQuery), false, string.Empty);

                // TOP 3 appears although PostCount is not set here, so the limit comes from the
                // Settings default. The summary and category options add the body and postcategory
                // columns.
                Assert.StartsWith("SELECT TOP 3 title,path,author,publisheddate,numcomments,body,postcategory FROM scope() WHERE  (contenttype = 'Post' ", full);
                Assert.Contains("AND  (title != 'Welcome to your Blog!' ", full);
                Assert.Contains(" AND (postcategory='Tech' OR postcategory='It''s') ORDER BY publisheddate DESC", full);
                Assert.StartsWith("SELECT title,path,author,publisheddate,numcomments FROM scope() WHERE ", plain);
                Assert.DoesNotContain("title !=", plain);
                Assert.DoesNotContain("postcategory=", plain);
                // TrimEnd allows for trailing whitespace after the ORDER BY clause.
                Assert.EndsWith("ORDER BY publisheddate", plain.TrimEnd());
            }
        }
    }
}
