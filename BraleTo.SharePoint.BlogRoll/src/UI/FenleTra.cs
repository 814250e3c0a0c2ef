using System;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls.WebParts;

using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.WebPartPages;

using BraleTo.SharePoint.Diagnostics;
using BraleTo.SharePoint.BlogRoll.Common;

namespace BraleTo.SharePoint.BlogRoll.UI
{
    /// <summary>
    /// This is the Page class for loading Blog feed.This class extracts the query 
    /// string from the URL and then polulates the web part object from the containing 
    /// page and extracts the xml results. It then turns the prepared XML into an RSS feed.
    /// </summary>
    public class FenleTra : Page
    {
        #region Private Variables

        //xml that hold the feed postsS
        private string _feedXml;
        //title of the feed
        private string _feedTitle;

        #endregion
        #region Web Part Event Handlers

        /// <summary>
        /// This method prepares the final feed XML and assigns the same to a property.
        /// This is later rendered by the Render() method of the page. 
        /// This method retrieves the xml feed results from peroformning search.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        protected void Page_Load(object sender, EventArgs e)
        {
            try
            {
                //extracting data from URL and using them for querying
                string page = string.Empty;
                string webpartId;
                Guid webPartGuid = Guid.Empty;
                bool foundValidData = false;
                // Both "page" and "webpartid" are required. Without either one, _feedXml stays
                // null and Render writes nothing.
                if (!string.IsNullOrEmpty(Page.Request.QueryString["page"]) && 
                    !string.IsNullOrEmpty(Page.Request.QueryString["webpartid"]))
                {
                    #region Extract data URL

                    page = Page.Request.QueryString["page"];
                    webpartId = Page.Request.QueryString["webpartid"];
                    // A malformed id throws FormatException here, and its message becomes the
                    // response.
                    webPartGuid = new Guid(webpartId);
                    foundValidData = true;
      
                    #endregion
                }

                if (foundValidData)
                {
                    //render the feed;
                    string searchResults;
                    //get the web object pointing to the blog
                    SPWeb web = SPContext.Current.Web;
                    //get the file object represented by the URL
                    SPFile file = web.GetFile(page);
                    //get the web part manager instance for the file
                    using (SPLimitedWebPartManager manager = file.GetLimitedWebPartManager(PersonalizationScope.Shared))
                    using (manager.Web)
                    {
                        //get the feed URL
                        string feedUrl = SPContext.Current.Site.Url + "/" + page;
                        //get the web part instance by GUID
                        BlogRollWebPart blogRollWebPart = (BlogRollWebPart)manager.WebParts[webPartGuid];
                        //check if instance is found
                        if (blogRollWebPart != null)
                        {
                            //get blog settings
                            Settings blogSettings = blogRollWebPart.BlogSettings;
                            // The title is taken even when the feed is disabled.
                            _feedTitle = blogSettings.FeedTitle;
                            //now render the feed
                            if (blogSettings.EnableFeed)
                            {
                                SearchProcessor searchProcessor = new SearchProcessor(blogSettings);
                                searchResults = searchProcessor.Search();
                                RssFeedProcessor feedProcessor = new
                                    RssFeedProcessor(blogSettings.FeedTitle,
                                        blogSettings.FeedDescription, feedUrl, searchResults);
                                _feedXml = feedProcessor.ProcessFeed();
                            }
                            else
                            {
                                // A disabled feed or a missing web part produces localized plain
                                // text in place of feed XML.
                                _feedXml = Utilities.GetLocalizedString("RssFeed_Disabled");
                            }
                        }
                        else
                        {
                            _feedXml = Utilities.GetLocalizedString("RssFeed_WebPartNotFound");
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                // Any failure writes the exception message as the response body.
                _feedXml = exception.Message;
                TraceProvider.RegisterTraceProvider();
                TraceProvider.WriteTrace(exception, this.GetType());
                TraceProvider.UnregisterTraceProvider();
                return;
            }
        }

        /// <summary>
        /// This method sets the title fo the feed page which is a blank HTML page by default.
        /// </summary>
        /// <param name="e"></param>
        protected override void OnPreRender(EventArgs e)
        {
            base.OnPreRender(e);
            HtmlHead head = new HtmlHead();
            HtmlTitle title = new HtmlTitle();
            title.Text = _feedTitle;
            head.Controls.Add(title);
            Page.Controls.Add(head);
        }

        /// <summary>
        /// This method is used to render the page.
        /// It writes the prepared feed XML to the output.
        /// </summary>
        /// <param name="writer">HtmlTextWriter used to write the html to page</param>
        protected override void Render(HtmlTextWriter writer)
        {
            try
            {
                // Writes only the prepared text. base.Render is not called, so no page markup
                // surrounds the feed.
                if (!string.IsNullOrEmpty(_feedXml))
                {
                    writer.Write(_feedXml);
                }
               
            }
            catch (Exception exception)
            {
                _feedXml = exception.Message;
                TraceProvider.RegisterTraceProvider();
                TraceProvider.WriteTrace(exception, this.GetType());
                TraceProvider.UnregisterTraceProvider();
                return;
            }
        }
        #endregion
    }
}
