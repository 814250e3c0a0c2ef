using System;
using Microsoft.SharePoint.Administration;

namespace BraleTo.SharePoint.BlogRollSolution.FarmInstaller
{
    /// <summary>
    /// This class is to reset the timer job.
    /// </summary>
    [CLSCompliant(false)]
   public class ResourceTimerJobReset : SPJobDefinition
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceTimerJobReset" /> class.
        /// </summary>
        public ResourceTimerJobReset()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceTimerJobReset" /> class.
        /// </summary>
        /// <param name="jobName">Name of The Job.</param>
        /// <param name="service">The Service.</param>
        /// <param name="server">The Server</param>
        /// <param name="targetType">The Target</param>
        public ResourceTimerJobReset(string jobName, SPService service, SPServer server, SPJobLockType targetType)
            : base(jobName, service, server, targetType)            
        {
            // Title is set to the name because the installer's cleanup matches jobs by Name or by
            // Title.
            this.Title = jobName;
        }
       
        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceTimerJobReset" /> class.
        /// </summary>
        /// <param name="jobName">Name of The Job.</param>
        /// <param name="webApplication">The WebApplication.</param>
        public ResourceTimerJobReset(string jobName, SPWebApplication webApplication) : base(jobName, webApplication, null, SPJobLockType.None)
        {
            // Lock type None makes the job run on every server with the timer service. Each server
            // needs its own run because the files live in that server's own IIS folder.
            this.Title = jobName;
        }
       
        /// <summary>
        /// Executes the timer job for deleting resource.
        /// </summary>
        /// <param name="targetInstanceId">The target instance id.</param>
        public override void Execute(Guid targetInstanceId)
        {
            LogInformation.WriteLog("Entered Excute of the Timer service for Deleting Resources for WebApplication : " + WebApplication.DisplayName, "Excute");
            try
            {
                if (this.WebApplication != null)
                {
                   Common.DeleteFolder(this.WebApplication);
                }
                else
                {
                    LogInformation.WriteLog("WebApplication is null", "Excute");
                }
            }
            catch (Exception exception)
            {
                LogInformation.WriteLog("Exception occured in Excute for Deleting Resources : " + exception.ToString(), "Excute");
                // Rethrowing marks this run of the job as failed in the timer service.
                throw;
            }
        }
    }
}
