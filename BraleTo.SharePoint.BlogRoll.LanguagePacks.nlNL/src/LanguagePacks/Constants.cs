/*
 * Holds the fixed names and paths that the feature receiver, the timer jobs, the file copy code
 * and the logging share. Every value is built anew on each read. The paths are composed from
 * FeatureFolderPath, which asks SharePoint for the template\features folder of its setup location,
 * so they follow the farm's install path. The receiver and both jobs must use the same property
 * key and job names, or the jobs cannot find the stored solution id and old jobs are not cleaned
 * up.
 */
using System;
using Microsoft.SharePoint.Utilities;

namespace BraleTo.SharePoint.BlogRoll.LanguagePacks.nlNL
{
    /// <summary>
    /// Constants
    /// </summary>
    public static class Constants
    {
        /// <summary>
        /// Language Suffix
        /// </summary>
        public static string LanguageSufix
        {
            get
            {
                // Used as the culture part of resource file names; DeleteFiles matches
                // *.nl-NL.resx with it.
                return "nl-NL";
            }
        }

        /// <summary>
        /// FeaturePath
        /// </summary>
        public static string FeatureFolderPath
        {
            get
            {
                return SPUtility.GetGenericSetupPath(@"template\features");
            }
        }

        /// <summary>
        /// Feature Name
        /// </summary>
        public static string FeatureName
        {
            get
            {
                return "TalraTo_1043";
            }
        }

        /// <summary>
        /// Path of log file
        /// </summary>
        public static string FeatureLogFilePath
        {
            get
            {
                // With a FeatureFolderPath of F this yields
                // F\TalraTo_1043\LogFiles\FeatureLog.txt.
                return FeatureFolderPath + @"\" + FeatureName + @"\LogFiles\FeatureLog.txt";
            }
        }

        /// <summary>
        /// Resource File Path
        /// </summary>
        public static string ResourceFileRelativePathInFeature
        {
            get
            {
                return FeatureName + @"\AppResources\TalraTo";
            }
        }

        /// <summary>
        /// Resource Folder Path
        /// </summary>
        public static string ResourceFolderRelativePathInVirtualDirectory
        {
            get
            {
                return @"\App_GlobalResources\TalraTo";
            }
        }
        /// <summary>
        /// Exception Message, which generates when User trys to deploy feature to a WebApplication,
        /// which doesn't have the Blog Roll solution.
        /// </summary>
        public static string SolutionNotDeployedExceptionMessage
        {
            get { return "Blog Roll feature is not deployed to this WebApplication. To use this feature, first deploy the solution to this WebApplication through installer and activate feature."; }
        }
        /// <summary>
        /// Key of the farm property bag entry that holds the solution id, which both timer jobs
        /// read.
        /// </summary>
        internal static string TalraToSolutionId
        {
            get
            {
                return "TalraToSolutionId";
            }
        }

        internal static Guid CcBRSolutionId
        {
            get
            {
                return new Guid("2F2EC406-0EBA-436e-880F-D0B8C2DDB65B");
            }
        }

        /// <summary>
        /// Name and title of the copy job; the installer deletes any job with this name or title
        /// before it adds a new one.
        /// </summary>
        internal static string TimerJobUpdateName
        {
            get
            {
                return "CcBRLanguagePackAddResourceJob";
            }
        }

        internal static string TimerJobDeleteName
        {
            get
            {
                return "CcBRLanguagePackDeleteResourceJob";
            }
        }
    }
}
