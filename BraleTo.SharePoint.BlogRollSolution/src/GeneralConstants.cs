using Microsoft.SharePoint.Utilities;

namespace BraleTo.SharePoint.BlogRollSolution
{
    /// <summary>
    /// This Class is for General Constants.
    /// </summary>
    public static class GeneralConstants
    {
        /// <summary>
        /// Sharepoint folder path from where Url is fetched.
        /// </summary>
        public static string FeatureFolderPath
        {
            get
            {
                // Resolves under the SharePoint setup folder of the server running this code, so
                // the path is recomputed on every access and can differ per server.
                return SPUtility.GetGenericSetupPath(@"template\features");
            }
        }

        /// <summary>
        /// Gets Timer Job Name for copy folder.
        /// </summary>
        internal static string TimerJobUpdateName
        {
            get
            {
                // Keep this distinct from TimerJobDeleteName so the two jobs have different names.
                return "talraToAddResourceJob";
            }
        }

        /// <summary>
        /// Gets Timer Job Name for delete folder.
        /// </summary>
        internal static string TimerJobDeleteName
        {
            get
            {
                return "talraToDeleteResourceJob";
            }
        }

        /// <summary>
        /// Gets BlogRoll Web part name.
        /// </summary>
        internal static string BlogRollWebPart
        {
            get
            {
                return "BlogRoll";
            }
        }

        /// <summary>
        /// Gets message for when solution is not depolyed.
        /// </summary>
        public static string SolutionNotDeployedExceptionMessage
        {
            get
            {
                return "Blog Roll feature is not deployed to this WebApplication. To use this feature, first deploy the solution to this WebApplication through installer and activate feature.";
            }
        }

        /// <summary>
        ///  Log Write not permitted.
        /// </summary>
        public static string CustomLogExceptionMessage
        {
            get
            {
                return "User does not has the proper permissions to Write Log.";
            }
        }

        /// <summary>
        /// To get log file path.
        /// </summary>
        public static string FeatureLogFilePath
        {
            get
            {
                // Joined by plain concatenation rather than Path.Combine, so the leading backslash
                // is the only separator between the features folder and this subpath.
                return FeatureFolderPath + @"\CcBlogRoll\LogFiles\FeatureLog.txt";
            }
        }

        /// <summary>
        /// To get Application Resource Files Path.
        /// </summary>
        public static string CustomAppResourceFolderPath
        {
            get
            {
                // The leading backslash acts as the separator here too; keep it if this subpath is
                // edited.
                return FeatureFolderPath + @"\CcBlogRollFarmInstaller\AppResources\TalraTo";
            }
        }
    }
}
