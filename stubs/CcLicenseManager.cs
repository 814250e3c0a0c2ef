// Stand-in for the maker's licence manager (CcLicenseManager). It never finds a licence:
// ReadLicenseFromHive always refuses, so the web part stays behind its licence check.
using System;
using System.IO;
using System.Text;

namespace CcLicenseManager
{
    public enum LicenseStatus
    {
        Active,
        Expired,
        FarmConfigurationChanged,
        NotActivated,
        NotActivatedAndExpired
    }

    public enum LicenseEdition
    {
        Full,
        Trial
    }

    public class License
    {
        private License()
        {
        }

        public LicenseStatus Status { get; private set; }

        public LicenseEdition Edition { get; private set; }

        public DateTime LastVerifiedTimestamp { get; private set; }

        public DateTime? Expiration { get; private set; }

        public DateTime KeyUploadedDate { get; private set; }

        public int TrialPeriod { get; private set; }
    }

    public static class LicenseCollection
    {
        /// <summary>No licence file is installed: the time is the earliest there is.</summary>
        public static DateTime GetLicenseLastUpdatedTime(string productName, string token)
        {
            return DateTime.MinValue;
        }

        /// <summary>Always refuses: there is no licence file in the hive.</summary>
        public static License ReadLicenseFromHive(string productName, string token)
        {
            throw new FileNotFoundException("No licence file was found for " + productName + ".");
        }
    }
}

namespace CcLicenseManager.Common
{
    public static class Cryptography
    {
        public static string Encrypt(string value)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(value));
        }

        public static string Decrypt(string value)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(value));
        }
    }
}
