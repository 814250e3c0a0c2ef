/*
 * Copies the language pack's resource files into every web application where the solution recorded
 * in the farm properties is deployed. The installer creates this job with the web application
 * constructor and a one-time schedule. Execute reads the solution id from the farm property bag,
 * looks the solution up, and calls Common.CopyFolder for each web application it is deployed to.
 * If the id or the solution is missing, or nothing is deployed, it only writes a log entry. Any
 * exception is logged and rethrown, so the timer service marks the run as failed.
 */
using System;
using Microsoft.SharePoint.Administration;
using BraleTo.SharePoint.BlogRoll.LanguagePacks.nlNL.Utilities;

namespace BraleTo.SharePoint.BlogRoll.LanguagePacks.nlNL.TimerJobs
{
    /// <summary>
    /// TimerJob for copying the Resource Files
    /// </summary>
    [CLSCompliant(false)]
    public class ResourceTimerJobUpdate : SPJobDefinition
    {
        /// <summary>
        /// SharePoint needs a parameterless constructor to rebuild the job from its stored
        /// definition.
        /// </summary>
        public ResourceTimerJobUpdate() { }

        /// <summary>
        /// SPTimerJobDefinition constructor overload
        /// </summary>
        /// <param name="jobName">string</param>
        /// <param name="service">SPService</param>
        /// <param name="server">SPServer</param>
        /// <param name="targetType">SPJobLockType</param>
        public ResourceTimerJobUpdate(string jobName, SPService service, SPServer server, SPJobLockType targetType)
            : base(jobName, service, server, targetType)
        {
            Title = jobName;
        }

        /// <summary>
        /// Initializes a new instance of the SPTimerJobDefinition class
        /// </summary>
        /// <param name="jobName">string</param>
        /// <param name="webApplication">SPWebApplication</param>
        public ResourceTimerJobUpdate(string jobName, SPWebApplication webApplication)
            : base(jobName, webApplication, null, SPJobLockType.None)
        {
            // Title matches the name, so either can identify the job when the installer cleans up
            // old jobs; with lock type None each server runs the job and gets its own copy of the
            // files.
            Title = jobName;
        }

        /// <summary>
        /// Method which will be run when the timer job executes
        /// </summary>
        /// <param name="targetInstanceId">Guid</param>
        public override void Execute(Guid targetInstanceId)
        {
            try
            {
                LogInformation.WriteLog("entered excute method for Adding Resources to WebApplication : " + this.WebApplication.DisplayName, "Excute");
                if (SPFarm.Local.Properties[Constants.TalraToSolutionId] != null)
                {
                    // The Guid is parsed from the string form of the stored value; a value that is
                    // not a valid Guid throws here and ends up in the catch.
                    Guid solutionId = new Guid(SPFarm.Local.Properties[Constants.TalraToSolutionId].ToString());
                    SPSolution solution = SPFarm.Local.Solutions[solutionId];
                    if (solution != null && solution.DeployedWebApplications != null && solution.DeployedWebApplications.Count > 0)
                    {
                        // All web applications the solution is deployed to receive the files, not
                        // only the one this job is bound to.
                        foreach (SPWebApplication webApplication in solution.DeployedWebApplications)
                        {
                            if (webApplication != null)
                            {
                                Common.CopyFolder(webApplication);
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
                LogInformation.WriteLog("Exception occured in Excute for Adding Resources : " + ex.ToString(), "Excute");
                throw;
            }
        }
    }
}
