/*
 * Removes the nl-NL resource files from every web application where the solution recorded in the
 * farm properties is deployed. The installer creates this job with the web application constructor
 * and a one-time schedule. Execute then reads the solution id, looks the solution up in the farm,
 * and calls Common.DeleteFiles for each web application it is deployed to. A missing id, a missing
 * solution or an empty deployment list is only logged. Other errors are logged and rethrown, so
 * the timer service records the run as failed.
 */
using System;
using Microsoft.SharePoint.Administration;
using BraleTo.SharePoint.BlogRoll.LanguagePacks.nlNL.Utilities;

namespace BraleTo.SharePoint.BlogRoll.LanguagePacks.nlNL.TimerJobs
{
    /// <summary>
    /// TimerJob for removing the resurces files
    /// </summary>
    [CLSCompliant(false)]
    public class ResourceTimerJobReset : SPJobDefinition
    {
        /// <summary>
        /// SharePoint needs a parameterless constructor to rebuild the job from its stored
        /// definition.
        /// </summary>
        public ResourceTimerJobReset() { }

        /// <summary>
        /// SPTimerJobDefinition constructor overload
        /// </summary>
        /// <param name="jobName">string</param>
        /// <param name="service">SPService</param>
        /// <param name="server">SPServer</param>
        /// <param name="targetType">SPJobLockType</param>
        public ResourceTimerJobReset(string jobName, SPService service, SPServer server, SPJobLockType targetType)
            : base(jobName, service, server, targetType)
        {
            Title = jobName;
        }

        /// <summary>
        /// Initializes a new instance of the SPTimerJobDefinition class
        /// </summary>
        /// <param name="jobName">string</param>
        /// <param name="webApplication">SPWebApplication</param>
        public ResourceTimerJobReset(string jobName, SPWebApplication webApplication)
            : base(jobName, webApplication, null, SPJobLockType.None)
        {
            // Title is set to the name so the installer's cleanup finds the job by either value;
            // the base call uses lock type None, so the job runs on each server and the files are
            // removed from that server's own disk.
            Title = jobName;
        }

        /// <summary>
        /// Method which will be run when the timer job executes
        /// </summary>
        /// <param name="targetInstanceId">Guid</param>
        public override void Execute(Guid targetInstanceId)
        {
            LogInformation.WriteLog("Entered Excute of the Timer service for Deleting Resources for WebApplication : " + this.WebApplication.DisplayName, "Excute");
            try
            {
                if (SPFarm.Local.Properties[Constants.TalraToSolutionId] != null)
                {
                    // The id is stored as a Guid and read back through its string form; a value
                    // that does not parse throws FormatException, which the catch logs and
                    // rethrows.
                    Guid solutionId = new Guid(SPFarm.Local.Properties[Constants.TalraToSolutionId].ToString());
                    SPSolution solution = SPFarm.Local.Solutions[solutionId];
                    if (solution != null && solution.DeployedWebApplications != null && solution.DeployedWebApplications.Count > 0)
                    {
                        // Every deployed web application is handled, not only the one the job is
                        // bound to, and null entries are logged and skipped.
                        foreach (SPWebApplication webApplication in solution.DeployedWebApplications)
                        {
                            if (webApplication != null)
                            {
                                Common.DeleteFiles(webApplication);
                            }
                            else
                            {
                                LogInformation.WriteLog("WebApplication is null", "Excute");
                            }
                        }
                    }
                    else
                    {
                        LogInformation.WriteLog("Solution or deployedwebapplications is null", "Excute");
                    }
                }
                else
                {
                    LogInformation.WriteLog("Solution Id from Farm properties is null", "Excute");
                }
            }
            catch (Exception ex)
            {
                LogInformation.WriteLog("Exception occured in Excute for Deleting Resources : " + ex.ToString(), "Excute");
                throw;
            }
        }
    }
}
