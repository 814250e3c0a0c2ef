/*
 * Copies the feature's .resx resource files into an App_GlobalResources\TalraTo folder under the
 * IIS directory of every zone of a web application, and removes that folder again; the two timer
 * jobs call these methods. Each zone with a non-empty physical path is handled on its own, so a
 * web application extended to several zones gets a copy in each of its directories.
 */
using System;
using System.IO;
using Microsoft.SharePoint.Administration;

namespace BraleTo.SharePoint.BlogRollSolution.FarmInstaller
{
    /// <summary>
    ///This class has list of common methods.
    /// </summary>
    public static class Common
    {
        /// <summary>
        /// Copy Folder.
        /// </summary>
        /// <param name="webApplication">Web Application</param>
        [CLSCompliant(false)]
        public static void CopyFolder(SPWebApplication webApplication)
        {
            // webApplication must not be null, since DisplayName is read before any check.
            LogInformation.WriteLog(" Entred CopyFolder Method for WebApplication : " + webApplication.DisplayName, "CopyFolder");

            foreach (SPUrlZone zone in webApplication.IisSettings.Keys)
            {
                if (webApplication.IisSettings[zone] != null && !string.IsNullOrEmpty(webApplication.IisSettings[zone].Path.ToString()))
                {
                    LogInformation.WriteLog(" Entred CopyFolder Method for UrlZone : " + webApplication.IisSettings[zone].Path.ToString(), "CopyFolder");
                    string appPath = webApplication.IisSettings[zone].Path.ToString() + @"\App_GlobalResources\TalraTo";

                    if (!Directory.Exists(appPath))
                    {
                        Directory.CreateDirectory(appPath);
                    }

                    // Only .resx files directly inside CustomAppResourceFolderPath are taken;
                    // subfolders are not searched, and a missing source folder makes GetFiles
                    // throw.
                    string[] fileCollection = Directory.GetFiles(GeneralConstants.CustomAppResourceFolderPath, "*.resx");

                    foreach (string filePath in fileCollection)
                    {
                       var fileName = Path.GetFileName(filePath);
                       // Overwrite is true, so repeating the job replaces files copied earlier
                       // instead of failing on them.
                       File.Copy(filePath, Path.Combine(appPath, fileName), true);
                    }
                }
            }
        }

        /// <summary>
        /// Delete Folder.
        /// </summary>
        /// <param name="webApplication">Web Application</param>
        [CLSCompliant(false)]
        public static void DeleteFolder(SPWebApplication webApplication)
        {
            LogInformation.WriteLog(" Entred CopyFolder Method for WebApplication : " + webApplication.DisplayName, "DeleteFolder");

            foreach (SPUrlZone zone in webApplication.IisSettings.Keys)
            {
                if (webApplication.IisSettings != null && !string.IsNullOrEmpty(webApplication.IisSettings[zone].Path.ToString()))
                {
                    LogInformation.WriteLog(" Entred DeleteFolder Method for UrlZone : " + webApplication.IisSettings[zone].Path.ToString(), "DeleteFolder");
                    string appPath = webApplication.IisSettings[zone].Path.ToString() + @"\App_GlobalResources\TalraTo";

                    if (Directory.Exists(appPath))
                    {
                        // The recursive delete removes the whole TalraTo folder, including files
                        // that CopyFolder did not put there.
                        Directory.Delete(appPath, true);
                    }
                }
            }
        }
    }
}
