using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Security.Permissions;
using System.Web;
using BraleTo.SharePoint.Diagnostics;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.Utilities;

namespace BraleTo.SharePoint.BlogRoll.Common
{
    /// <summary>
    /// Static helpers shared by the search, XSLT and feed code. Several members read
    /// SPContext.Current or HttpContext.Current and so need a request in progress.
    /// </summary>
    internal static class Utilities
    {
        /// <summary>
        /// Value ends up been in object[] (based upon the Search API jankiness)
        /// if it is of type string[], join the object[] elements using the valueSeparator.
        /// </summary>        
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        internal static string ParseValueFromStringArrayObjectToString(object value, string dataTypeName, string valueSeparator)
        {
            // A null value gives an empty string before any type check, so callers can write the
            // result straight into XML.
            if (value == null) return string.Empty;

            // The type name is compared case-insensitively with "System.String[]". For example
            // {"a", "b"} with ", " gives "a, b". Any other type name falls through to ToString.
            if (String.Compare(typeof(string[]).FullName, dataTypeName, StringComparison.OrdinalIgnoreCase) == 0)
            {
                string[] convertedString = value as string[];
                if (convertedString != null && convertedString.Length > 0)
                    return string.Join(valueSeparator, convertedString);

                // If the value is declared string[] but is empty or is not a string[], the result
                // is empty. ToString would instead return a type name such as "System.Object[]".
                return string.Empty;
            }

            return value.ToString();
        }


        /// <summary>
        /// Trims whitespace and forward slashes from both ends of the URL.
        /// </summary>
        /// 
        /// <param name="url">Raw URL</param>
        /// <returns>Trimmed URL, or an empty string if the URL is null or empty</returns>
        internal static string TrimUrl(string url)
        {
            if (string.IsNullOrEmpty(url)) return string.Empty;
            
            // Whitespace is trimmed before slashes, so " /sites/blog/ " gives "sites/blog". A
            // value of only slashes, such as "///", becomes empty.
            return url.Trim().Trim("/".ToCharArray());
        }

        [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
        [SharePointPermission(SecurityAction.InheritanceDemand, ObjectModel = true)]
        internal static string GetLayoutsPath()
        {
            // Gives the layouts folder under the SharePoint setup path of this server.
            return SPUtility.GetGenericSetupPath(@"template\layouts");
        }

        /// <summary>
        ///  Gets the current thread culture translated string
        /// </summary>
        /// <param name="key">Key for string to lookup</param>
        /// <returns>Localized string if found. Empty string if no match or exception occurs</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        internal static string GetLocalizedString(string key)
        {
           string localizedText = string.Empty;

            try
            {
                // The cast throws if the resource is not a string. The catch below turns that into
                // an empty string.
                localizedText = (string)HttpContext.GetGlobalResourceObject("TalraToResources", key, CultureInfo.CurrentCulture);

            }
            catch (Exception ex)
            {
                localizedText = string.Empty;
                // Registering and unregistering around each write makes the line flush at once.
                TraceProvider.RegisterTraceProvider();
                TraceProvider.WriteTrace(ex, typeof(Utilities));
                TraceProvider.UnregisterTraceProvider();
            }

            // A null lookup result is mapped to empty, so callers never get null.
            if (localizedText != null)
            {
                return localizedText;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Gets the given culture translated string
        /// </summary>
        /// <param name="key">Key for string to lookup</param>
        /// <param name="localeId">The culture identifier.</param>
        /// <returns>Localized string if found. Empty string if no match or exception occurs</returns>
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        internal static string GetLocalizedString(string key, uint localeId)
        {
            string localizedText = string.Empty;
            try
            {
                // The uint is cast to int; 1033 is en-US. A culture id the runtime rejects makes
                // the constructor throw, and the catch below turns that into an empty string.
                CultureInfo c = new CultureInfo((int)localeId);
                localizedText = (string)HttpContext.GetGlobalResourceObject("TalraToResources", key, c);

            }
            catch (Exception ex)
            {
                localizedText = string.Empty;
                TraceProvider.RegisterTraceProvider();
                TraceProvider.WriteTrace(ex, typeof (Utilities));
                TraceProvider.UnregisterTraceProvider();
            }

            if (localizedText != null)
            {
                return localizedText;
            }
            else
            {
                return string.Empty;
            }
        }

        /// <summary>
        /// Returns the path of the current site collection relative to the host.
        /// Returns "" for a site collection at the root of the host and /relativePath
        /// for site collections below it.
        /// </summary>
        /// <returns>Relative path of the site collection, or an empty string</returns>
        [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
        [SharePointPermission(SecurityAction.InheritanceDemand, ObjectModel = true)]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        internal static string FindRelativeUrlVarianceFromRoot()
        {
            string relativeUrl = string.Empty;

            string currentUrl = SPContext.Current.Site.Url;
            
            //Removes "http://" part of the URL
            currentUrl = currentUrl.Substring(currentUrl.IndexOf("//", StringComparison.Ordinal) + 2);
            //Removes trailing slash and returns everything after the first "/"
            currentUrl = currentUrl.TrimEnd("/".ToCharArray()) ;
            if (currentUrl.Contains("/"))
                relativeUrl = currentUrl.Substring(currentUrl.IndexOf("/", StringComparison.Ordinal));

            return relativeUrl;
        }


        /// <summary>
        /// Utility method to convert string to int and return 0 if value cannot 
        /// converted to int
        /// </summary>
        /// <param name="strValue">string value</param>
        /// <returns>converted int value</returns>
        [SuppressMessage("Microsoft.Design", "CA1305:SpecifyIFormatProvider", MessageId = "System.Int32.TryParse(System.String,System.Int32@)")]
        internal static int ConvertStringToInt(string strValue)
        {
            int returnValue;

            // TryParse uses the current culture. Null, "", "abc" and out-of-range "3000000000" all
            // give 0, just like "0", so 0 cannot signal failure.
            if (!Int32.TryParse(strValue, out returnValue))
            {
                returnValue = 0;
            }

            return returnValue;
        }


        /// <summary>
        /// Extracts the bytes.
        /// </summary>
        /// <param name="source">The source.</param>
        /// <param name="startIndex">Start index.</param>
        /// <param name="length">Length.</param>
        /// <returns></returns>
        internal static byte[] ExtractBytes(byte[] source, int startIndex, int length)
        {
            // Needs startIndex >= 0 and startIndex + length <= source.Length, or the loop throws
            // IndexOutOfRangeException. A negative length throws OverflowException here. Example:
            // start 4 and length 3 copies bytes 4, 5 and 6.
            byte[] subArr = new byte[length];
            for (int i = startIndex; i < (startIndex + length); i++)
            {
                subArr[i - startIndex] = source[i];
            }

            return subArr;
        }

        /// <summary>
        /// Takes guid and removes "-" from the guid.
        /// </summary>
        /// <param name="guid">Guid as string.</param>
        /// <returns></returns>
        internal static string FormatGuidAsString(string guid)
        {            
            // A null guid throws NullReferenceException. The 36-character dashed form becomes 32
            // characters, and braces, if present, are kept.
            return guid.Replace("-", string.Empty);
        }

        /// <summary>
        /// Returns the relative url path of the page where the current web part instance is deployed.
        /// Example: If web part is deployed in the page
        /// http://sitename/pages/default.aspx, this method will return
        /// /pages/default.aspx.
        /// </summary>
        /// <returns>Relative URL path of the page containing the web part</returns>
        [SharePointPermission(SecurityAction.InheritanceDemand, ObjectModel = true)]
        [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
        [SuppressMessage("Microsoft.Design", "CA1055:UriReturnValuesShouldNotBeStrings")]
        internal static string SiteRelativePageUrl()
        {
            //Gets the server relative URL of the site (e.g. /sites/mysite)
            string baseDir = SPContext.Current.Site.ServerRelativeUrl;
            
            //Some servers, including VPC version of SharePoint, do not append a
            //"/" to the ServerRelativeUrl. We need to append a trailing
            //slash to help with the String.Replace below.
            baseDir += "/";

            // Gets the current page.
            string pageName = HttpContext.Current.Request.Url.LocalPath;

            // Removes site url from page name.
            string currentPage = pageName.StartsWith(baseDir, StringComparison.Ordinal) ? pageName.Substring(baseDir.Length) : pageName;

            // Example: site "/sites/mysite" and page "/sites/mysite/pages/default.aspx" give
            // "pages/default.aspx", with no leading slash. For a root site, "/" + "/" = "//" never
            // prefixes the path, so the full "/pages/default.aspx" comes back.
            return currentPage;
        }
    }
}
