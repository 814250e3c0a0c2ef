/*
 * Checks that ProductStatusInformation survives a round trip through its string form, and checks
 * what LicensingHelper reports when no licence is installed. The licensing helper runs through
 * InDomain inside a farm with resources, so its error message is the localized text.
 */
using System;
using BraleTo.SharePoint.BlogRoll.Common;
using Xunit;

namespace BlogRoll.Tests
{
    public class LicensingTests
    {
        [Fact]
        public void StatusReadBackFromItsStringKeepsErrorTimesAndMessageWithDelimiter()
        {
            ProductStatusInformation status = new ProductStatusInformation
            {
                IsError = true,
                VerifiedTime = new DateTime(2026, 12, 1, 8, 30, 15),
                LicenseLastVerifiedTime = new DateTime(2026, 11, 2, 17, 0, 0),
                ErrorMessage = "Renew for $99 at the $hop"
            };

            ProductStatusInformation readBack = new ProductStatusInformation(status.ToString());

            Assert.True(readBack.IsError);
            Assert.Equal(status.VerifiedTime, readBack.VerifiedTime);
            Assert.Equal(status.LicenseLastVerifiedTime, readBack.LicenseLastVerifiedTime);
            Assert.Equal("Renew for $99 at the $hop", readBack.ErrorMessage);
        }

        public static string[] StatusWithoutLicence()
        {
            // Both last-check times are MinValue, so a check is due. With no licence installed,
            // the result is an error carrying the missing-licence message.
            ProductStatusInformation due = LicensingHelper.GetProductStatus(DateTime.MinValue, DateTime.MinValue);
            // The check time is now, so within a day nothing is checked again. The test expects
            // null here, which shows up as "True" in the returned array.
            ProductStatusInformation notDue = LicensingHelper.GetProductStatus(DateTime.Now, DateTime.MinValue);
            return new[] { due.IsError.ToString(), due.ErrorMessage, (notDue == null).ToString() };
        }

        [Fact]
        public void MissingLicenceIsAnErrorWithItsOwnMessageAndIsNotCheckedAgainWithinADay()
        {
            using (ExampleFarm farm = new ExampleFarm().WithResources())
            {
                string[] status = (string[])farm.InDomain(typeof(LicensingTests), nameof(StatusWithoutLicence));

                Assert.Equal(new[] { "True", "No licence of Blog Roll was found. Please install a licence.", "True" }, status);
            }
        }
    }
}
