/*
 * Schedules one-time farm timer jobs that copy resource files into, or remove them from, the web
 * application hosting the site where this feature changes state. Activation first checks that the
 * feature's solution is deployed to that web application and throws InvalidOperationException
 * otherwise; it then calls InitialiseJobUpdate. Deactivation skips that check and calls
 * InitialiseJobReset. Both helpers delete any existing job named or titled with either job name
 * before creating and saving their own, so the state change that ran last decides whether
 * resources are added or removed. All failures are logged through LogInformation and rethrown.
 */
using System;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Administration;

namespace BraleTo.SharePoint.BlogRollSolution.FarmInstaller
{
    /// <summary>
    ///Class to deploy resources from features.
    /// </summary>
    [CLSCompliant(false)]
    public class BlogRollFarmInstaller : SPFeatureReceiver
    {
        /// <summary>
        /// Event fired after the feature is activated.
        /// </summary>
        /// <param name="properties">The properties.</param>
        public override void FeatureActivated(SPFeatureReceiverProperties properties)
        {
            try
            {
                LogInformation.WriteLog("Entered", "FeatureActivated_BlogRollFarmInstaller");
                // The parent must be an SPSite; any other parent type fails this cast with
                // InvalidCastException, which reaches the catch below.
                SPSite site = (SPSite)properties.Feature.Parent;
                Guid solutionId = properties.Definition.SolutionId;
                if (site != null)
                {
                    LogInformation.WriteLog("Got the site", "FeatureActivated_BlogRollFarmInstaller");
                    SPSolution solution = site.WebApplication.Farm.Solutions[solutionId];    
                    // Requires that the solution exists in the farm and that its deployed web
                    // applications include this one; a null solution or a missing deployment goes
                    // to the else branch.
                    if (solution != null && solution.DeployedWebApplications != null && solution.DeployedWebApplications.Contains(site.WebApplication))
                    {
                        LogInformation.WriteLog("Got the Solution", "FeatureActivated_BlogRollFarmInstaller");
                        site.AllowUnsafeUpdates = true;
                        LogInformation.WriteLog("Creating Timer job for adding resources", "FeatureActivated_BlogRollFarmInstaller");
                        BlogRollFarmInstaller.InitialiseJobUpdate(site.WebApplication);
                        site.AllowUnsafeUpdates = false;
                        LogInformation.WriteLog("Created Timer job for adding resources", "FeatureActivated_BlogRollFarmInstaller");
                    }
                    else
                    {
                        // Throwing here makes activation fail with a message telling the
                        // administrator to deploy the solution to this web application first; the
                        // catch logs it and rethrows it unchanged.
                        throw new InvalidOperationException(GeneralConstants.SolutionNotDeployedExceptionMessage);
                    }
                }
            }
            catch (Exception exception)
            {
                LogInformation.WriteLog(exception.Message + exception.StackTrace, "FeatureActivated_BlogRollFarmInstaller");
                throw;
            }
        }

        /// <summary>
        /// Event executed before the feature is deactivated.
        /// </summary>
        /// <param name="properties">The properties.</param>
        public override void FeatureDeactivating(SPFeatureReceiverProperties properties)
        {
            try
            {
                // Unlike activation, no deployment check is made, so a reset job is scheduled
                // whenever the parent is a site.
                var currentSite = (SPSite)properties.Feature.Parent;
                LogInformation.WriteLog("In FeatureDeactivating", "FeatureDeactivating_BlogRollFarmInstaller");
                if (currentSite != null)
                {
                    LogInformation.WriteLog("Got Site", "FeatureDeactivating_BlogRollFarmInstallerFeatureDeactivating_BlogRollFarmInstaller");
                    currentSite.AllowUnsafeUpdates = true;
                    LogInformation.WriteLog("Creating Timer job Update", "FeatureDeactivating_BlogRollFarmInstaller");
                    BlogRollFarmInstaller.InitialiseJobReset(currentSite.WebApplication);
                    currentSite.AllowUnsafeUpdates = false;
                    LogInformation.WriteLog("Created Timer job Update", "FeatureDeactivating_BlogRollFarmInstaller");
                }
            }
            catch (Exception exception)
            {
                LogInformation.WriteLog(exception.Message + exception.StackTrace, "FeatureDeactivating_BlogRollFarmInstaller");
                throw;
            }
        }
        
        /// <summary>
        /// Event FeatureInstalled with empty code.
        /// </summary>
        /// <param name="properties">The properties.</param>
        public override void FeatureInstalled(SPFeatureReceiverProperties properties)
        {
        }

        /// <summary>
        /// Event FeatureUninstalling with empty code.
        /// </summary>
        /// <param name="properties">The properties.</param>
        public override void FeatureUninstalling(SPFeatureReceiverProperties properties)
        {
        }

        /// <summary>
        /// Reset job if exists.
        /// </summary>
        /// <param name="WebApplication">The Web Application.</param>
        private static void InitialiseJobReset(SPWebApplication WebApplication)
        {
            try
            {
                if (WebApplication != null)
                {
                    foreach (SPJobDefinition job in WebApplication.JobDefinitions)
                    {
                        // Both the add and the delete job names are matched against Name and
                        // Title, so a pending job from an earlier activation or deactivation is
                        // removed before the reset job is created and cannot run after it.
                        if (job.Name == GeneralConstants.TimerJobUpdateName || job.Title == GeneralConstants.TimerJobUpdateName || job.Name == GeneralConstants.TimerJobDeleteName || job.Title == GeneralConstants.TimerJobDeleteName)
                        {
                            LogInformation.WriteLog("Found TimerJob : " + job.Name, "InitialiseJobReset_BlogRollFarmInstaller");
                            job.Delete();
                        }
                    }

                    LogInformation.WriteLog("Creaing Timer job for Removing the resources", "InitialiseJobReset_BlogRollFarmInstaller");
                    {
                        // The job is bound to this web application under TimerJobDeleteName, and
                        // its one-time schedule at DateTime.Now has the timer service run it once,
                        // as soon as it picks it up; its Execute calls Common.DeleteFolder.
                        var job = new ResourceTimerJobReset(GeneralConstants.TimerJobDeleteName, WebApplication) { Schedule = new SPOneTimeSchedule { Time = DateTime.Now } };
                        // Update saves the new job definition to the farm; until it is called the
                        // job is only an in-memory object and never runs.
                        job.Update();
                        LogInformation.WriteLog("Updated Timer job for Removing the resources", "InitialiseJobReset_BlogRollFarmInstaller");
                    }
                }
            }
            catch (Exception exception)
            {
                LogInformation.WriteLog("Exception : " + exception.ToString(), "InitialiseJobReset_BlogRollFarmInstaller");
                throw;
            }
        }

        /// <summary>
        /// Update job if already exists.
        /// </summary>
        /// <param name="WebApplication">The Web Application.</param>
        private static void InitialiseJobUpdate(SPWebApplication WebApplication)
        {
            try
            {                
                if (WebApplication != null)
                {
                    LogInformation.WriteLog("Got the Webapplication", "FeatureActivated_InitialiseJobUpdate_BlogRollFarmInstaller");
                    foreach (SPJobDefinition job in WebApplication.JobDefinitions)
                    {
                        // Same double-name match as in InitialiseJobReset: a leftover delete job
                        // from a prior deactivation is cleared here, otherwise it could remove the
                        // folder after the new copy job has filled it.
                        if (job.Name == GeneralConstants.TimerJobUpdateName || job.Title == GeneralConstants.TimerJobUpdateName || job.Name == GeneralConstants.TimerJobDeleteName || job.Title == GeneralConstants.TimerJobDeleteName)
                        {
                            LogInformation.WriteLog("Found TimerJob : " + job.Name + " Deleted", "FeatureActivated_InitialiseJobUpdate_BlogRollFarmInstaller");
                            job.Delete();
                        }
                    }

                    LogInformation.WriteLog("Before Creating timer job", "FeatureActivated_InitialiseJobUpdate_BlogRollFarmInstaller");
                    {
                        // One-time add job named TimerJobUpdateName; its Execute calls
                        // Common.CopyFolder for this web application. The constructor passes
                        // SPJobLockType.None, so no job lock restricts it to a single server.
                        var job = new ResourceTimerJobUpdate(GeneralConstants.TimerJobUpdateName, WebApplication) { Schedule = new SPOneTimeSchedule { Time = DateTime.Now } };
                        job.Update();
                        LogInformation.WriteLog("timer job updated", "FeatureActivated_InitialiseJobUpdate_BlogRollFarmInstaller");
                    }
                }
            }
            catch (Exception exception)
            {
                // exception.ToString() records type, message, inner exceptions and stack trace in
                // one entry before the bare throw passes the original exception on.
                LogInformation.WriteLog("Exception : " + exception.ToString(), "FeatureActivated_InitialiseJobUpdate_BlogRollFarmInstaller");
                throw;
            }
        }
    }
}
