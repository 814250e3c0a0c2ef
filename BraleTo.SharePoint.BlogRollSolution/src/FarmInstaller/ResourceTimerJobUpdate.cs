using System;
using Microsoft.SharePoint.Administration;

namespace BraleTo.SharePoint.BlogRollSolution.FarmInstaller
{
    /// <summary>
    /// This class is to create and update timer job.
    /// </summary>
    [CLSCompliant(false)]
    public class ResourceTimerJobUpdate : SPJobDefinition
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceTimerJobUpdate" /> class.
        /// </summary>
        public ResourceTimerJobUpdate()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceTimerJobUpdate" /> class.
        /// </summary>
        /// <param name="jobName">Name of The Job.</param>
        /// <param name="service">The Service.</param>
        /// <param name="server">The Server</param>
        /// <param name="targetType">The Target</param>
        public ResourceTimerJobUpdate(string jobName, SPService service, SPServer server, SPJobLockType targetType)
            : base(jobName, service, server, targetType)            
        {
            // As in ResourceTimerJobReset, Title mirrors the name so the installer's Name-or-Title
            // cleanup finds this job.
            this.Title = jobName;
        }
        
        /// <summary>
        /// Initializes a new instance of the <see cref="ResourceTimerJobUpdate" /> class.
        /// </summary>
        /// <param name="jobName">Name of The Job.</param>
        /// <param name="webApplication">The WebApplication.</param>
        public ResourceTimerJobUpdate(string jobName, SPWebApplication webApplication) : base(jobName, webApplication, null, SPJobLockType.None)
        {
            // With no lock, every server running the timer service runs this job and copies the
            // files into its own IIS folders.
            this.Title = jobName;
        }
       
        /// <summary>
        /// Executes the timer job for updating resource. 
        /// </summary>
        /// <param name="targetInstanceId">The target instance id.</param>
        public override void Execute(Guid targetInstanceId)
        {
            try
            {
                LogInformation.WriteLog("entered excute method for Adding Resources to WebApplication : " + WebApplication.DisplayName, "Excute");
                if (this.WebApplication != null)
                {
                    // Only folders on the server running this instance are written; other servers
                    // get theirs from their own run.
                    Common.CopyFolder(this.WebApplication);
                }
                else
                {
                    LogInformation.WriteLog("WebApplication is null", "Excute");
                }
            }
            catch (Exception exception)
            {
                LogInformation.WriteLog("Exception occured in Excute for Adding Resources : " + exception.ToString(), "Excute");
                // The rethrow after logging makes a failed copy show as a failed job run.
                throw;
            }
        }
    }
}
