/*
 * A SharePoint web part that shows aggregated blog posts. CreateChildControls checks the stored
 * product status and a site-collection feature, runs the search through SearchProcessor, and
 * transforms the resulting XML into HTML with the configured stylesheet. OnPreRender adds a script
 * reference and, when the feed is enabled, an RSS alternate link in the page head. Render writes
 * any status text first, then the child controls, then the feed button. BlogSettings is shared
 * personalized state that drives the search, the XSLT parameters and the feed output.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.IO;
using System.ComponentModel;
using System.Runtime.InteropServices;
using System.Security.Permissions;
using System.Text;
using System.Threading;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls.WebParts;
using System.Xml.Xsl;
using BraleTo.SharePoint.BlogRoll.Common;
using BraleTo.SharePoint.BlogRoll.Resources;
using BraleTo.SharePoint.Diagnostics;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Security;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;
using Literal = System.Web.UI.WebControls.Literal;
using WebPart = Microsoft.SharePoint.WebPartPages.WebPart;

namespace BraleTo.SharePoint.BlogRoll.UI
{
    [Guid("B9B3BFBD-D743-4cc8-BA70-F21FB5B975CD")]
    public class BlogRollWebPart : WebPart
    {
        #region Constants

        /// <summary>
        /// Server-relative image that Render uses as the feed button.
        /// </summary>
        private const string FEED_IMG_PATH = "/_layouts/images/rss.gif";
        private const string FEED_PAGE_PATH = "_layouts/talrato/pages/fenletra.aspx";

        #endregion


        #region Fields

        private Settings _blogSettings;
        /// <summary>
        /// Inserted at index 0 so it renders before the content. EnableViewState is off, so a
        /// message is not carried over to the next postback.
        /// </summary>
        private Literal _message;
        /// <summary>
        /// Raw HTML that Render writes ahead of the child controls, outside the Controls
        /// collection. It stays null when the status carries no error message.
        /// </summary>
        private string _trialMessage;
        /// <summary>
        /// Holds the transformed HTML. It is added to Controls only at the end of
        /// CreateChildControls, so the early returns leave it out of the page.
        /// </summary>
        private Literal _cardViewContent;
        private SearchProcessor _searchProcessor;

        #endregion


        #region Public Properties

        /// <summary>
        /// The getter never returns null: a missing value, including one set to null, is replaced
        /// by a new Settings on the next read. WebBrowsable(false) keeps the property out of the
        /// default property editor.
        /// </summary>
        [Bindable(true)]
        [WebBrowsable(false)]
        [Personalizable(PersonalizationScope.Shared)]
        public Settings BlogSettings
        {
            get
            {
                if (_blogSettings == null)
                    _blogSettings = new Settings();

                return _blogSettings;
            }

            set
            {
                _blogSettings = value;
            }
        }

        /// <summary>
        /// Each get and each set calls LicensingHelper directly, and nothing is cached in this
        /// class.
        /// </summary>
        public static ProductStatusInformation StatusInformation
        {
            [SharePointPermission(SecurityAction.Demand, ObjectModel = true)]
            [SharePointPermission(SecurityAction.Demand, Impersonate = true)]
            get
            {
                return LicensingHelper.ReadProductStatus();
            }
            set
            {
                LicensingHelper.StoreProductStatus(value);
            }
        }

        #endregion


        #region SharePoint Web Part event handlers

        [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
        [SharePointPermission(SecurityAction.InheritanceDemand, ObjectModel = true)]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        protected override void CreateChildControls()
        {
            _cardViewContent = new Literal();
            _searchProcessor = new SearchProcessor(BlogSettings);
            _message = new Literal {EnableViewState = false };
            Controls.AddAt(0, _message);

            // The status is derived from the verification times stored earlier. A null result
            // shows the corrupted-license message, stores a new error status with VerifiedTime set
            // to now while keeping the last license verification time, and returns without
            // content.
            ProductStatusInformation status = LicensingHelper.GetProductStatus(StatusInformation.VerifiedTime, StatusInformation.LicenseLastVerifiedTime);
            
            if (status == null)
            {
                _message.Text = GetFormattedMessage(Utilities.GetLocalizedString("msg_Error_License_Corrupted"), true);

                //Reinitialize
                status = new ProductStatusInformation{ 
                        IsError = true, 
                        ErrorMessage = Utilities.GetLocalizedString("msg_Error_License_Corrupted"),
                        LicenseLastVerifiedTime = StatusInformation.LicenseLastVerifiedTime,
                        VerifiedTime = DateTime.Now
                    };

                StatusInformation = status;
                return;
            }

            // Stored back on each load, so the next request starts from these times.
            StatusInformation = status;

            // A status message is shown but does not stop rendering by itself; only IsError,
            // checked after the feature test, stops the search.
            if (!string.IsNullOrEmpty(status.ErrorMessage))
                _trialMessage = GetFormattedMessage(status.ErrorMessage, true);

            // If no status message was set, concatenating with null leaves just the line break
            // followed by the feature note.
            if (!CheckFeatureActivation())
            {
                _trialMessage = _trialMessage + "<br />" + Utilities.GetLocalizedString("BlogRoll_msg_FeatureNotActivated");
                return;
            }

            if (status.IsError)
                return;

            // A FileNotFoundException from the transform shows the invalid-XSLT message, and any
            // other exception shows the unknown-error message; both are traced. In either case
            // _cardViewContent is still added, with empty text.
            try
            {
                using (StringWriter stringWriter = new StringWriter(CultureInfo.InvariantCulture))
                {
                    // Search for categories

                    string resXML = _searchProcessor.Search();

                    // An empty stylesheet returns early with a gray, non-error message, and the
                    // content literal is never added.
                    string xsltContent = BlogSettings.XsltFileContent();
                    if (string.IsNullOrEmpty(xsltContent))
                    {
                        _message.Text = GetFormattedMessage(Utilities.GetLocalizedString("BlogRoll_msg_InvalidXSLTFile"), false);
                        return;
                    }

                    // An empty search result leaves the content literal empty, but it is still
                    // added.
                    if (!string.IsNullOrEmpty(resXML))
                    {
                        //Build transformation agruments
                        XsltArgumentList args = XsltTransformation.CreateXsltArgumentList(BlogSettings, Utilities.FormatGuidAsString(StorageKey.ToString()));

                        _cardViewContent.Text = XsltTransformation.GetTransformedHtml(resXML, xsltContent, args);

                    }

                }
            }
            catch (FileNotFoundException ex)
            {
                _message.Text = GetFormattedMessage(Utilities.GetLocalizedString("BlogRoll_msg_InvalidXSLTFile"), true);
                TraceProvider.RegisterTraceProvider();
                TraceProvider.WriteTrace(ex, GetType());
                TraceProvider.UnregisterTraceProvider();
            }
            catch (Exception ex)
            {
                _message.Text = GetFormattedMessage(Utilities.GetLocalizedString("BlogRoll_msg_UnknownError"), true);
                TraceProvider.RegisterTraceProvider();
                TraceProvider.WriteTrace(ex, GetType());
                TraceProvider.UnregisterTraceProvider();
            }

            Controls.Add(_cardViewContent);
        }

        /// <summary>
        /// The script folder is built from the UI culture's LCID; for example, 1033 gives
        /// "/_layouts/1033/".
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        protected override void OnPreRender(EventArgs e)
        {
            //Add references to external Javascripts and stylesheets
            ScriptLink scriptLink = new ScriptLink
                {
                    Language = "javascript",
                    AppRelativeTemplateSourceDirectory = "/_layouts/" + Thread.CurrentThread.CurrentUICulture.LCID + "/",
                    Name = "TalraTo.js"
                };

            Controls.Add(scriptLink);

            //Add RSS feed option only if "Feed" is enabled for the current blog aggregator web part
            if (BlogSettings.EnableFeed)
            {
                // The alternate link uses the same URL as the footer feed button.
                HtmlHead headTag = Page.Header;
                HtmlLink hlinkRss = new HtmlLink();

                hlinkRss.Attributes.Add("title", BlogSettings.FeedTitle);
                hlinkRss.Attributes.Add("href", GetRssFeedLink());
                hlinkRss.Attributes.Add("type", "application/rss+xml");
                hlinkRss.Attributes.Add("rel", "alternate");

                headTag.Controls.Add(hlinkRss);
            }
        }

        /// <summary>
        /// Output order is the status HTML, then the child controls (the message first, then the
        /// content), then the optional feed button.
        /// </summary>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        protected override void Render(HtmlTextWriter writer)
        {
            string rssLink = GetRssFeedLink();

            if (!string.IsNullOrEmpty(_trialMessage))
                writer.Write(_trialMessage);

            //Render webpart with AJAX content
            base.Render(writer);

            //Render footer section - RSS feed button
            if (BlogSettings.EnableFeed)
                writer.Write("<div align='right'><a href='" + SPHttpUtility.HtmlEncode(rssLink) + "'><image src='" + FEED_IMG_PATH + "' border='0' /></a></div>");
        }

        #endregion

        #region Custom Methods

        /// <summary>
        /// Gets the RSS feed link for the current blog aggregator web part
        /// </summary>
        /// <returns>RSS Feed link</returns>
        [SuppressMessage("Microsoft.Globalization", "CA1304:SpecifyCultureInfo", MessageId = "System.Byte.ToString")]
        private string GetRssFeedLink()
        {
            //Get the relative URL of the page where web part is deployed
            string currentPage = Utilities.SiteRelativePageUrl();

            //Build RSS feed URL
            StringBuilder sb = new StringBuilder();
            // The URL is the site URL, then Constants.BlogFeedPageUrl, then the page and webpartid
            // query values. For site /sites/blog on page /sites/blog/Pages/default.aspx, page is
            // "Pages%2fdefault.aspx". Here webpartid is StorageKey in its default hyphenated form,
            // unlike the hyphen-free UniqueId.
            sb.Append(SPContext.Current.Site.Url);
            sb.Append(Constants.BlogFeedPageUrl);
            sb.Append("?");
            sb.Append("page=" + HttpUtility.UrlEncode(currentPage));
            sb.Append("&webpartid=" + StorageKey);

            return sb.ToString();
        }

        /// <summary>
        /// Gets the tool pane parts.
        /// </summary>
        /// <returns>The tool pane parts.</returns>
        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods")]
        [SuppressMessage("Microsoft.Performance", "CA1804:RemoveUnusedLocals", MessageId = "toolPart")]
        public override ToolPart[] GetToolParts()
        {
            // The order of the array sets the order of the panes, with the blog settings pane
            // first and the standard web part pane last.
            ToolPart[] toolParts = new ToolPart[3];
            WebPartToolPart generalToolPart = new WebPartToolPart();
            CustomPropertyToolPart customToolPart = new CustomPropertyToolPart();
            BlogSettingsToolPart blogSettingsToolPart = new BlogSettingsToolPart();
            blogSettingsToolPart.Wrap = true;

            toolParts[0] = blogSettingsToolPart;
            toolParts[1] = customToolPart;
            toolParts[2] = generalToolPart;

            return toolParts;
        }



        /// <summary>
        /// Wraps the message in a full-width, single-cell bordered table. Errors get red borders
        /// and red text; other messages get gray borders and plain text. The message is inserted
        /// as-is, so callers can pass markup.
        /// </summary>
        private static string GetFormattedMessage(string message, bool isError)
        {
            StringBuilder strBldr = new StringBuilder();

            strBldr.Append("<table cellpadding='5' cellspacing='0' border='1' style='width:100%;border-top-style:solid;border-bottom-style:solid;border-left-style:solid;border-right-style:solid; border-top-width:1px;border-bottom-width:1px;border-left-width:1px;border-right-width:1px;");
            if (isError)
                strBldr.Append("border-top-color:red;border-bottom-color:red;border-left-color:red;border-right-color:red;");
            else
                strBldr.Append("border-top-color:gray;border-bottom-color:gray;border-left-color:gray;border-right-color:gray;");

            strBldr.Append("'><tr><td style='text-align:center'>");
            if (isError)
                strBldr.Append("<span style='color:red;'>");
            strBldr.Append(message);
            if (isError)
                strBldr.Append("</span>");
            strBldr.Append("</td></tr></table>");

            return strBldr.ToString();
        }


        /// <summary>
        /// Opens a new SPSite from the context web's URL, disposing it through using, and scans
        /// that site collection's features for one fixed definition id. It returns false when no
        /// feature matches.
        /// </summary>
        [SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
        [SharePointPermission(SecurityAction.InheritanceDemand, ObjectModel = true)]
        [SuppressMessage("Microsoft.Design", "CA1031:DoNotCatchGeneralExceptionTypes")]
        internal bool CheckFeatureActivation()
        {
            bool status = false;
            SPWeb web = SPControl.GetContextWeb(HttpContext.Current);
            string webUrl = web.Url;

            using (SPSite site = new SPSite(webUrl))
            {

                foreach (SPFeature item in site.Features)
                {
                    if (item != null)
                    {
                        // The id is upper-cased with the invariant culture before comparing,
                        // because the constant is upper-case and Guid.ToString produces lower-case
                        // hex.
                        if ((item.DefinitionId.ToString()).ToUpper(CultureInfo.InvariantCulture) == "7F6147B7-4455-4AA0-869F-59760DF630C3")
                        {
                            status = true;
                            break;
                        }
                    }
                }
            }
            return status;
        }
        #endregion
    }
}
