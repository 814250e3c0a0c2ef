// Stand-in for SharePoint's utilities (Microsoft.SharePoint.Utilities) and its code access
// security attribute (Microsoft.SharePoint.Security), which is a plain attribute here.
using System;
using System.IO;
using System.Security.Permissions;
using System.Web;

namespace Microsoft.SharePoint.Utilities
{
    public static class SPUtility
    {
        /// <summary>A path in the farm's setup folder (the "12 hive").</summary>
        public static string GetGenericSetupPath(string subDirectory)
        {
            return Path.Combine(FarmFile.Resolve((string)FarmFile.Table("Setup").Rows[0]["Path"]), subDirectory);
        }
    }

    public static class SPHttpUtility
    {
        public static string HtmlEncode(string value)
        {
            return HttpUtility.HtmlEncode(value);
        }
    }
}

namespace Microsoft.SharePoint.Security
{
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true)]
    public sealed class SharePointPermissionAttribute : Attribute
    {
        public SharePointPermissionAttribute(SecurityAction action)
        {
        }

        public bool ObjectModel { get; set; }

        public bool Impersonate { get; set; }
    }
}
