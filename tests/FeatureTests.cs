/*
 * Drives feature activation and deactivation on an ExampleFarm through Host commands, then reads
 * the farm's tables through Rows to see what was added or removed: resource files, web part
 * gallery entries, job definitions and farm properties. Each test builds its own farm inside a
 * using block, so nothing carries over from one test to the next. String lookups run through
 * InDomain with the static Localized helper, so the tests can check which translation the farm
 * actually resolves.
 */
using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using BraleTo.SharePoint.BlogRoll.Common;
using Xunit;

namespace BlogRoll.Tests
{
    public class FeatureTests
    {
        /// <summary>
        /// A locale of 0 selects the overload that takes no locale. Any other value is cast to uint
        /// and passed on, so 1043 reads the Dutch strings checked below.
        /// </summary>
        public static string Localized(string key, int localeId)
        {
            return localeId == 0 ? Utilities.GetLocalizedString(key) : Utilities.GetLocalizedString(key, (uint)localeId);
        }

        [Fact]
        public void FarmInstallerCopiesTheResourcesIntoTheWebApplicationAndRemovesThemAgain()
        {
            using (ExampleFarm farm = new ExampleFarm())
            {
                string resources = Path.Combine(farm.Wwwroot, "App_GlobalResources", "TalraTo");

                farm.WithResources();

                // WithResources alone must leave the neutral resource file in place.
                Assert.True(File.Exists(Path.Combine(resources, "TalraToResources.resx")));
                Assert.Equal("Blog Roll Settings", farm.InDomain(typeof(FeatureTests), nameof(Localized), "ToolPart_Title", 0));
                // Installing the resources must leave no job definition behind.
                Assert.Empty(farm.Rows("JobDefinitions"));

                farm.Host("deactivatefeature", "CcBlogRollFarmInstaller", "http://localhost");
                farm.Host("execadmsvcjobs");

                // The directory is checked only after execadmsvcjobs has run, which is the order
                // this test exercises.
                Assert.False(Directory.Exists(resources));
            }
        }

        [Fact]
        public void FarmInstallerFailsWhenItCannotScheduleItsJobAndRefusesAWebApplicationWithoutTheSolution()
        {
            using (ExampleFarm farm = new ExampleFarm())
            {
                // Seeds a job definition row for the first web application. While that row exists,
                // the activation below must throw.
                farm.Edit(root => root.Add(new XElement("JobDefinitions", new XElement("Type", "Removed.TimerJob, Removed"), new XElement("Name", "removedJob"),
                    new XElement("WebApplicationId", farm.Rows("WebApplications")[0]["Id"]), new XElement("Time", "2026-01-01T00:00:00"))));

                Assert.Throws<InvalidOperationException>(() => farm.Host("activatefeature", "CcBlogRollFarmInstaller", "http://localhost"));
                // The failed activation must not record a site feature.
                Assert.Empty(farm.Rows("SiteFeatures"));

                // Removing the solution deployments along with the seeded job turns the failure
                // into the refusal case: the web application no longer has the solution.
                farm.Edit(root => root.Elements("SolutionDeployments").Concat(root.Elements("JobDefinitions")).Remove());

                InvalidOperationException refusal = Assert.Throws<InvalidOperationException>(() => farm.Host("activatefeature", "CcBlogRollFarmInstaller", "http://localhost"));

                Assert.Contains("Blog Roll feature is not deployed to this WebApplication", refusal.Message);
                // The refusal must not leave a job definition behind either.
                Assert.Empty(farm.Rows("JobDefinitions"));
            }
        }

        [Fact]
        public void DeactivatingBlogRollRemovesOnlyItsWebPartFromTheGallery()
        {
            using (ExampleFarm farm = new ExampleFarm())
            {
                farm.Host("deactivatefeature", "CcBlogRoll", "http://localhost");

                // Only the two content editor parts remain, and in this order, so deactivation
                // removed the Blog Roll part and nothing else.
                Assert.Equal(new[] { "ContentEditor.dwp", "MSContentEditor.dwp" }, farm.Rows("WebPartGallery").Select(item => item["Name"]));
            }
        }

        [Fact]
        public void LanguagePackAddsDutchStringsToTheSolutionsWebApplicationsAndDeletesThemAgain()
        {
            // WithResources returns the farm, which lets it chain onto the constructor.
            using (ExampleFarm farm = new ExampleFarm().WithResources())
            {
                string resources = Path.Combine(farm.Wwwroot, "App_GlobalResources", "TalraTo");

                farm.Host("activatefeature", "TalraTo_1043", "http://localhost");
                // The values are compared as Guid, not as strings, so the mixed letter case of the
                // literal does not matter.
                Assert.Contains(farm.Rows("FarmProperties"), property => property["Key"] == "TalraToSolutionId" && new Guid(property["Value"]) == new Guid("2F2EC406-0EBA-436e-880F-D0B8C2DDB65B"));
                farm.Host("execadmsvcjobs");

                Assert.True(File.Exists(Path.Combine(resources, "TalraToResources.nl-NL.resx")));
                Assert.Equal("Bericht", farm.InDomain(typeof(FeatureTests), nameof(Localized), "BlogRoll_PostContentTypeName", 1043));

                farm.Host("deactivatefeature", "TalraTo_1043", "http://localhost");
                farm.Host("execadmsvcjobs");

                // After deactivation only the neutral file is left, so just the nl-NL file from
                // the language pack was deleted.
                Assert.Equal(new[] { "TalraToResources.resx" }, Directory.GetFiles(resources).Select(Path.GetFileName));
            }
        }
    }
}
