/*
 * Copies the language pack's .resx resource files from the feature folder into the
 * App_GlobalResources\TalraTo folder of each IIS zone of a web application, and removes the nl-NL
 * ones again. Both methods walk every zone in IisSettings. Each builds the same destination folder
 * from the zone's virtual directory path plus ResourceFolderRelativePathInVirtualDirectory, so
 * DeleteFiles looks where CopyFolder wrote. The timer jobs call them for each web application
 * where the solution is deployed. A failure on a single file is logged and skipped, while an error
 * outside the file loop reaches the calling job.
 */
using System;
using Microsoft.SharePoint.Administration;
using System.IO;
using Microsoft.SharePoint;
using BraleTo.SharePoint.BlogRoll.LanguagePacks.nlNL.Utilities;
using System.Resources;

namespace BraleTo.SharePoint.BlogRoll.LanguagePacks.nlNL.TimerJobs
{
    /// <summary>
    /// Contains Common Methods for Copying and Deleting the ResourceFiles
    /// </summary>
    public static class Common
    {
        [CLSCompliant(false)]
        public static void CopyFolder(SPWebApplication webApplication)
        {
            LogInformation.WriteLog(" Entred CopyFolder Method for WebApplication : " + webApplication.DisplayName, "CopyFolder");
            // A web application extended into several zones has one IIS virtual directory per
            // zone, and each directory needs its own copy of the resources.
            foreach (SPUrlZone zone in webApplication.IisSettings.Keys)
            {
         
                if (webApplication.IisSettings[zone] != null && !string.IsNullOrEmpty(webApplication.IisSettings[zone].Path.ToString()))
                {
                     LogInformation.WriteLog(" Entred CopyFolder Method for UrlZone : " + webApplication.IisSettings[zone].Path.ToString(), "CopyFolder");
                    // For a zone path of C:\site the destination is
                    // C:\site\App_GlobalResources\TalraTo; the folder is created on first use so
                    // the copy has somewhere to go.
                    string destinationFolder = webApplication.IisSettings[zone].Path.ToString() + Constants.ResourceFolderRelativePathInVirtualDirectory;
                    if (!Directory.Exists(destinationFolder))
                    {
                        Directory.CreateDirectory(destinationFolder);
                    }
                    // The source is FeatureFolderPath\TalraTo_1043\AppResources\TalraTo, and every
                    // .resx file there is copied, not only the nl-NL ones.
                    string[] sources = Directory.GetFiles(Constants.FeatureFolderPath + @"\" + Constants.ResourceFileRelativePathInFeature, "*.resx");
                    foreach (string source in sources)
                    {
                        try
                        {
                            string fileName = Path.GetFileName(source);
                            // Overwrite is true, so a rerun of the job replaces files copied
                            // earlier instead of throwing on them.
                            File.Copy(source, Path.Combine(destinationFolder, fileName), true);
                        }
                        catch (Exception e)
                        {
                            LogInformation.WriteLog("Exception occured in CopyFolder when copying resource files: " + e.ToString(), "Excute");
                        }
                    }
                }

            }
        }

        [CLSCompliant(false)]
        public static void DeleteFiles(SPWebApplication webApplication)
        {
            LogInformation.WriteLog(" Entred CopyFolder Method for WebApplication : " + webApplication.DisplayName, "DeleteFolder");
            foreach (SPUrlZone zone in webApplication.IisSettings.Keys)
            {
                if (webApplication.IisSettings != null && !string.IsNullOrEmpty(webApplication.IisSettings[zone].Path.ToString()))
                {
                    LogInformation.WriteLog(" Entred DeleteFolder Method for UrlZone : " + webApplication.IisSettings[zone].Path.ToString(), "DeleteFolder");
                    string destinationFolder = webApplication.IisSettings[zone].Path.ToString() + Constants.ResourceFolderRelativePathInVirtualDirectory;
                    if (Directory.Exists(destinationFolder))
                    {
                        // The pattern becomes *.nl-NL.resx, so only this language's files are
                        // removed and any other resource files in the shared folder stay.
                        string[] files = Directory.GetFiles(destinationFolder, "*." + Constants.LanguageSufix + ".resx");
                        foreach (string file in files)
                        {
                            try
                            {
                                File.Delete(file);
                            }
                            catch (Exception exception)
                            {
                                LogInformation.WriteLog(exception.ToString(), "Common_DeleteFolder");
                            }
                        }
                    }
                }
            }
        }
    }
}
