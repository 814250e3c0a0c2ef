/*
 * Turns search-result XML into HTML by applying an XSLT stylesheet held as a string, and builds
 * the parameter lists that such a stylesheet reads from the web part's Settings.
 * GetTransformedHtml compiles the stylesheet, runs the transform into an in-memory UTF-8 buffer
 * and reads the buffer back as a string. An empty stylesheet and one that fails to load are both
 * raised as FileNotFoundException with the localized invalid-XSLT message. CreateXsltArgumentList
 * passes the full set of display parameters, the Settings object and the site path, while
 * CreateXsltArgumentListForSorting passes only the sort and post-count values; both return null
 * when given no settings.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Security.Permissions;
using System.Text;
using System.Xml;
using System.Xml.Xsl;
using System.Xml.XPath;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint;
using System.Web;

namespace BraleTo.SharePoint.BlogRoll.Common
{
    internal static class XsltTransformation
    {

        [SuppressMessage("Microsoft.Performance", "CA1822:MarkMembersAsStatic")]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        public static string GetTransformedHtml(string xmlData, string xsltToApply, XsltArgumentList xsltArgs)
        {
            string returnStr = string.Empty;

            // A null or empty stylesheet is raised as FileNotFoundException rather than an
            // argument exception, so the web part's FileNotFoundException handler shows the
            // invalid-XSLT message for this case as well as for a failed load.
            if (string.IsNullOrEmpty(xsltToApply))
                throw new FileNotFoundException(Utilities.GetLocalizedString("BlogRoll_msg_InvalidXSLTFile"));

            using (StringReader stringReaderXsl = new StringReader(xsltToApply))
            {
                using (XmlReader xmlReaderXsl = XmlReader.Create(stringReaderXsl))
                {
                    // StringReader throws ArgumentNullException for null xmlData; that exception
                    // is not caught here and reaches the caller unchanged.
                    using (StringReader stringReaderXml = new StringReader(xmlData))
                    {
                        using (XmlReader xmlReaderXml = XmlReader.Create(stringReaderXml))
                        {
                            XslCompiledTransform xsl = new XslCompiledTransform();
                            try
                            {
                                // Load compiles the stylesheet, and any syntax or compile error is
                                // rethrown as FileNotFoundException with the original exception
                                // kept as the inner exception.
                                xsl.Load(xmlReaderXsl);
                            }
                            catch (Exception ex)
                            {
                                throw new FileNotFoundException(Utilities.GetLocalizedString("BlogRoll_msg_InvalidXSLTFile"), ex);

                            }
                            using (MemoryStream writebackStream = new MemoryStream())
                            {
                                using (XmlTextWriter xmlWriter = new XmlTextWriter(writebackStream, Encoding.UTF8))
                                {
                                    using (StreamReader streamReader = new StreamReader(writebackStream))
                                    {
                                        // XPathDocument reads the whole input into a read-only
                                        // tree; malformed XML throws XmlException here, outside
                                        // the load try block, so it reaches the caller as
                                        // XmlException and not as FileNotFoundException.
                                        XPathDocument xdoc = new XPathDocument(xmlReaderXml);
                                        xsl.Transform(xdoc, xsltArgs, xmlWriter);
                                        // The writer and the reader share one MemoryStream, so the
                                        // position must be set back to the start before reading;
                                        // otherwise ReadToEnd would begin where the writer stopped
                                        // and return an empty string.
                                        writebackStream.Position = 0;
                                        returnStr = streamReader.ReadToEnd();
                                    }
                                }
                            }
                        }
                    }
                }
            }

            return returnStr;
        }


        [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
        [SharePointPermission(SecurityAction.InheritanceDemand, ObjectModel = true)]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        public static XsltArgumentList CreateXsltArgumentList(Settings settings, string uniqueId)
        {
            // A null Settings yields a null argument list instead of an exception.
            if (settings == null)
                return null;

            // Each parameter is added with an empty namespace URI, so the stylesheet reads it as a
            // top-level xsl:param by its plain name. For a Date sort field such as "Created", the
            // name sent is "Created" followed by Constants.AlternativeDateFieldSufix. Text and
            // None sort as "text", and every other data type, Date included, sorts as "number".
            XsltArgumentList args = new XsltArgumentList();

            //Add SortField - use alternative date field if SortFieldDataType is of type DateTime
            args.AddParam(
                "SortField",
                string.Empty,
                (settings.SortFieldDataType == FieldDataType.Date ?
                    settings.SortField + Constants.AlternativeDateFieldSufix : settings.SortField));

            //Add SortFieldDataType
            args.AddParam(
                "SortFieldDataType",
                string.Empty,
                (settings.SortFieldDataType == FieldDataType.Text || settings.SortFieldDataType == FieldDataType.None ? "text" : "number"));

            //Add SortOrder
            args.AddParam("SortOrder", string.Empty, settings.SortOrder.ToString());

            //Add ShowCategory
            args.AddParam("ShowCategory", string.Empty, settings.ShowCategory);

            //Add LimitPostCount and PostCount (to get number of posts from each category site)
            args.AddParam("LimitPostCount", string.Empty, settings.LimitPostCount);
            // When LimitPostCount is false, PostCount falls back to Constants.DefaultPostCount, so
            // the stylesheet receives a count in both cases.
            args.AddParam("PostCount", string.Empty,
                          (settings.LimitPostCount ? settings.PostCount : Constants.DefaultPostCount));

            //Add ShowPicture
            args.AddParam("ShowPicture", string.Empty, settings.ShowPicture);

            //Add PicSize
            args.AddParam("PictureSize", string.Empty, settings.PictureSize);

            //Add ShowSummary
            args.AddParam("ShowSummary", string.Empty, settings.ShowSummary);

            //Add unique id for the web part
            args.AddParam("UniqueId", string.Empty, uniqueId);

            //Add BlogSettings object as extension object
            args.AddExtensionObject("Settings", settings);

            //Add Relative path - to use CSS and other scripts
            string relativeUrl = Utilities.FindRelativeUrlVarianceFromRoot();
            // The path is added only for a site collection below the host root. For a site
            // collection at path /sites/blog the value is "/sites/blog"; a root site collection
            // gives an empty string, no parameter is added, and the stylesheet's own default for
            // that parameter applies.
            if (!string.IsNullOrEmpty(relativeUrl))
                args.AddParam("RelativePathVarianceFromRoot", string.Empty, relativeUrl);

            return args;
        }


        /// <summary>
        /// Builds only the four sort-related parameters. ShowCategory, ShowPicture, PictureSize,
        /// ShowSummary, UniqueId, the Settings extension object and the relative path are not
        /// added, so a stylesheet that reads them gets its declared defaults.
        /// </summary>
        [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
        [SharePointPermission(SecurityAction.InheritanceDemand, ObjectModel = true)]
        public static XsltArgumentList CreateXsltArgumentListForSorting(Settings settings)
        {
            if (settings == null)
                return null;

            XsltArgumentList args = new XsltArgumentList();

            //Add SortField - use alternative date field if SortFieldDataType is of type DateTime
            args.AddParam(
                "SortField",
                string.Empty,
                (settings.SortFieldDataType == FieldDataType.Date ?
                    settings.SortField + Constants.AlternativeDateFieldSufix : settings.SortField));

            //Add SortFieldDataType
            args.AddParam(
                "SortFieldDataType",
                string.Empty,
                (settings.SortFieldDataType == FieldDataType.Text || settings.SortFieldDataType == FieldDataType.None ? "text" : "number"));

            //Add SortOrder
            args.AddParam("SortOrder", string.Empty, settings.SortOrder.ToString());

            //Add PostCount (to limit the number of posts to be displayed)
            args.AddParam("PostCount", string.Empty,
                          (settings.LimitPostCount ? settings.PostCount : Constants.DefaultPostCount));

            return args;
        }
    }
}
