using System;
using System.IO;

namespace BraleTo.SharePoint.BlogRoll.LanguagePacks.nlNL.Utilities
{
    /// <summary>
    /// Contains Methods which log the Information
    /// </summary>
    public static class LogInformation
    {
        /// <summary>
        /// Method which will log the message inside the logfile
        /// </summary>
        /// <param name="message">Message to log</param>
        /// <param name="methodName">Name of the calling method</param>
        public static void WriteLog(string message, string methodName)
        {
            // Any failure, such as a missing directory or a locked file, is swallowed, so logging
            // can never break the caller.
            try
            {
                using (StreamWriter writer = new StreamWriter(Constants.FeatureLogFilePath, true))
                {
                    // Each entry is preceded by a blank line and formatted as
                    // message_method_timestamp, with local time in the current culture.
                    writer.WriteLine(writer.NewLine + message + "_" + methodName + "_" + DateTime.Now);
                }
            }
            catch { }
        }        
    }
}
