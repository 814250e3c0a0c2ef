using System;
using System.IO;

namespace BraleTo.SharePoint.BlogRollSolution
{
   /// <summary>
    ///Class for logging.
    /// </summary>
    public static class LogInformation
    {
        /// <summary>
        /// Write Log - To write log.
        /// </summary>
        /// <param name="message">Message to write</param>
        /// <param name="methodName">Method name from where log is written</param>
        public static void WriteLog(string message, string methodName)
        {
            // Every failure is swallowed, so logging never makes the caller fail.
            try
            {
                // The file is opened in append mode and closed on each call.
                using (StreamWriter streamWriter = new StreamWriter(GeneralConstants.FeatureLogFilePath, true))
                {
                    streamWriter.WriteLine(streamWriter.NewLine + message + "_" + methodName + "_" + DateTime.Now);
                }
            }
            catch
            {
            }
        }
    }
}
