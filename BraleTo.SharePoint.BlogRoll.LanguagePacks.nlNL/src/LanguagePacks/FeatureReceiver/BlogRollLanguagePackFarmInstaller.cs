/*
 * Sets up one-time timer jobs that add or remove the language pack's resource files. On activation
 * and on deactivation it stores the solution id in the farm property bag, removes any earlier copy
 * or delete job from the site's web application, and schedules a new job to run once. The jobs
 * read the stored id back to find the web applications where the solution is deployed, so the
 * property is written before the job is created. Failures are logged and rethrown, so SharePoint
 * reports the activation or deactivation as failed.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;
using BraleTo.SharePoint.BlogRoll.LanguagePacks.nlNL.TimerJobs;
using BraleTo.SharePoint.BlogRoll.LanguagePacks.nlNL.Utilities;

namespace BraleTo.SharePoint.BlogRoll.LanguagePacks.nlNL
{
    [CLSCompliant(false)]
    public class BlogRollLanguagePackFarmInstaller : Microsoft.SharePoint.SPFeatureReceiver
    {
        /// <summary>
        /// Method which will be run when we activate a feature.
        /// This method is used to call method which create Timer jobs.
        /// </summary>
        /// <param name="properties">A SPFeatureReceiverProperties object that represents the feature that is being deployed.</param>
        public override void FeatureActivated(SPFeatureReceiverProperties properties)
        {
            try
            {
                LogInformation.WriteLog("Entered", "FeatureActivated_BlogRollLanguagePackFarmInstaller");
                // The feature must be site scoped: a parent of any other type makes this cast
                // throw, and the catch below logs the exception and rethrows it.
                SPSite site = (SPSite)properties.Feature.Parent;
                // A null parent skips all the work without an error.
                if (site != null)
                {
                    LogInformation.WriteLog("Adding the solution id to the farm", "FeatureActivated_BlogRollLanguagePackFarmInstaller");
                    // ResourceTimerJobUpdate.Execute reads this id to find the deployed web
                    // applications, so it must be stored before the job is scheduled; Update saves
                    // the change to the farm configuration.
                    SPFarm.Local.Properties[Constants.TalraToSolutionId] = Constants.CcBRSolutionId;
                    SPFarm.Local.Update();
                    LogInformation.WriteLog("Added the solution id to the farm", "FeatureActivated_BlogRollLanguagePackFarmInstaller");

                    LogInformation.WriteLog("Got the site", "FeatureActivated_BlogRollLanguagePackFarmInstaller");
                    LogInformation.WriteLog("Got the Solution", "FeatureActivated_BlogRollLanguagePackFarmInstaller");
                    // Unsafe updates are on only around job creation and are switched off right
                    // after it.
                    site.AllowUnsafeUpdates = true;
                    LogInformation.WriteLog("Creating Timer job for adding resources", "FeatureActivated_BlogRollLanguagePackFarmInstaller");
                    InitialiseJobUpdate(site.WebApplication);
                    site.AllowUnsafeUpdates = false;
                    LogInformation.WriteLog("Created Timer job for adding resources", "FeatureActivated_BlogRollLanguagePackFarmInstaller");
                }
            }
            catch (Exception ex) { LogInformation.WriteLog(ex.Message + ex.StackTrace, "FeatureActivated_BlogRollLanguagePackFarmInstaller"); throw; }
        }

        /// <summary>
        /// Method which will be run when we deactivate a feature.
        /// This method is used to call method which delete Timer jobs.
        /// </summary>
        /// <param name="properties">A SPFeatureReceiverProperties object that represents the feature that is being deployed.</param>
        public override void FeatureDeactivating(SPFeatureReceiverProperties properties)
        {
            try
            {
                SPSite site = (SPSite)properties.Feature.Parent;
                LogInformation.WriteLog("In FeatureDeactivating", "FeatureDeactivating_BlogRollLanguagePackFarmInstaller");
                if (site != null)
                {
                    LogInformation.WriteLog("Adding the solution id to the farm", "FeatureActivated_BlogRollLanguagePackFarmInstaller");
                    // Writes the same id as activation does, so ResourceTimerJobReset.Execute has
                    // a solution id to read.
                    SPFarm.Local.Properties[Constants.TalraToSolutionId] = Constants.CcBRSolutionId;
                    SPFarm.Local.Update();
                    LogInformation.WriteLog("Added the solution id to the farm", "FeatureActivated_BlogRollLanguagePackFarmInstaller");
                    LogInformation.WriteLog("Got Site", "FeatureDeactivating_BlogRollLanguagePackFarmInstaller");
                    site.AllowUnsafeUpdates = true;
                    LogInformation.WriteLog("Creating Timer job Update", "FeatureDeactivating_BlogRollLanguagePackFarmInstaller");
                    // Schedules the delete job rather than removing the files here, so the removal
                    // runs in the timer service just as the copy does.
                    InitialiseJobReset(site.WebApplication);
                    site.AllowUnsafeUpdates = false;
                    LogInformation.WriteLog("Created Timer job Update", "FeatureDeactivating_BlogRollLanguagePackFarmInstaller");
                }
            }
            catch (Exception ex) { LogInformation.WriteLog(ex.Message + ex.StackTrace, "FeatureDeactivating_BlogRollLanguagePackFarmInstaller"); throw; }
        }

        /// <summary>
        /// Not Used
        /// </summary>
        /// <param name="properties">A SPFeatureReceiverProperties object that represents the feature that is being installed.</param>
        public override void FeatureInstalled(SPFeatureReceiverProperties properties)
        {
        }

        /// <summary>
        /// Not Used
        /// </summary>
        /// <param name="properties">A SPFeatureReceiverProperties object that represents the feature that is being uninstalled.</param>
        public override void FeatureUninstalling(SPFeatureReceiverProperties properties)
        {

        }

        /// <summary>
        /// Method which creates TimeJob for deleting the Resource files
        /// </summary>
        /// <param name="WebApplication">WebApplication</param>
        private static void InitialiseJobReset(SPWebApplication WebApplication)
        {
            try
            {
                if (WebApplication != null)
                {
                    // Both the copy job and the delete job are removed, matched by name or title,
                    // so a pending copy job cannot still run and only one job of this pack remains
                    // per web application.
                    foreach (SPJobDefinition job in WebApplication.JobDefinitions)
                    {
                        if (job.Name == Constants.TimerJobUpdateName || job.Title == Constants.TimerJobUpdateName || job.Name == Constants.TimerJobDeleteName || job.Title == Constants.TimerJobDeleteName)
                        {
                            LogInformation.WriteLog("Found TimerJob : " + job.Name, "InitialiseJobReset_PeopleDirectoryLanguagePackFarmInstaller");
                            job.Delete();
                        }
                    }
                    LogInformation.WriteLog("Creaing Timer job for Removing the resources", "InitialiseJobReset_PeopleDirectoryLanguagePackFarmInstaller");
                    // The job is bound to this web application, but its Execute handles every web
                    // application the solution is deployed to.
                    ResourceTimerJobReset spTimerJob = new ResourceTimerJobReset(Constants.TimerJobDeleteName, WebApplication);
                    // A one-time schedule at the current time makes the timer service run the job
                    // once, as soon as the service picks it up.
                    spTimerJob.Schedule = new SPOneTimeSchedule(DateTime.Now);
                    // Update saves the job definition to the farm configuration; without it the
                    // job is never run.
                    spTimerJob.Update();

                    LogInformation.WriteLog("Updated Timer job for Removing the resources", "InitialiseJobReset_PeopleDirectoryLanguagePackFarmInstaller");
                }
            }
            catch (Exception ex)
            {
                LogInformation.WriteLog("Exception : " + ex.ToString(), "InitialiseJobReset_PeopleDirectoryLanguagePackFarmInstaller");
                // Rethrowing hands the failure to FeatureDeactivating, which logs it again and
                // fails the deactivation.
                throw;
            }
        }

        /// <summary>
        /// Method which creates TimeJob for copying the Resource files
        /// </summary>
        /// <param name="WebApplication">WebApplication</param>
        private static void InitialiseJobUpdate(SPWebApplication WebApplication)
        {
            try
            {
                if (WebApplication != null)
                {
                    LogInformation.WriteLog("Got the SPWebService", "FeatureActivated_InitialiseJobUpdate_PeopleDirectoryLanguagePackFarmInstaller");

                    foreach (SPJobDefinition job in WebApplication.JobDefinitions)
                    {
                        // Same cleanup as in InitialiseJobReset, so activating twice, or after a
                        // deactivation, still leaves a single job.
                        if (job.Name == Constants.TimerJobUpdateName || job.Title == Constants.TimerJobUpdateName || job.Name == Constants.TimerJobDeleteName || job.Title == Constants.TimerJobDeleteName)
                        {
                            LogInformation.WriteLog("Found TimerJob : " + job.Name + " Deleted", "FeatureActivated_InitialiseJobUpdate_PeopleDirectoryLanguagePackFarmInstaller");
                            job.Delete();
                        }
                    }
                    LogInformation.WriteLog("Before Creating timer job", "FeatureActivated_InitialiseJobUpdate_PeopleDirectoryLanguagePackFarmInstaller");
                    // Named TimerJobUpdateName, which the cleanup loops match on a later
                    // activation or deactivation.
                    ResourceTimerJobUpdate spTimerJob = new ResourceTimerJobUpdate(Constants.TimerJobUpdateName, WebApplication);
                    spTimerJob.Schedule = new SPOneTimeSchedule(DateTime.Now);
                    spTimerJob.Update();
                    LogInformation.WriteLog("timer job updated", "FeatureActivated_InitialiseJobUpdate_PeopleDirectoryLanguagePackFarmInstaller");
                }
            }
            catch (Exception ex)
            {
                LogInformation.WriteLog("Exception : " + ex.ToString(), "FeatureActivated_InitialiseJobUpdate_PeopleDirectoryLanguagePackFarmInstaller");
                throw;
            }
        }
    }
}
