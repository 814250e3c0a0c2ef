using System.Xml.Xsl;
using BraleTo.SharePoint.BlogRoll.Common;
using BraleTo.SharePoint.BlogRoll.Data;
using Microsoft.SharePoint.Security;
using System.Security.Permissions;


namespace BraleTo.SharePoint.BlogRoll
{
    /// <summary>
    /// Process the webpart settings and search result to create a xml.
	/// This xml will be sent to the web browser as a response to an rss request.
	/// xml will be a transformed result using an xsl file.
    /// </summary>
    public class RssFeedProcessor
    {
        #region Properties

        /// <summary>
        /// Gets or sets the Title of the RSS Feed
        /// </summary>
        public string Title { get; set; }
        
        /// <summary>
        /// Gets or sets the Link (Url) of the RSS Feed
        /// </summary>
        public string Url { get; set; }
        
        /// <summary>
        /// Gets or sets the Description of the RSS Feed
        /// </summary>
        public string Description { get; set; }
        
        /// <summary>
        /// Gets or sets the Copyright of the RSS Feed
        /// </summary>
        public string Copyright { get; set; }
        
        /// <summary>
        /// Gets or sets the Time to live of the RSS Feed
        /// </summary>
        public int TimeToLive { get; set; }

        /// <summary>
        /// Gets or sets the search result xml.
        /// Search result will be transformed using xsl.
        /// That xml will be sent to the web browser
        /// </summary>
        public string SearchResultXml { get; set; }

        #endregion Properties

        public RssFeedProcessor(string title, string description, string url, string searchResultXml)
        {
            SearchResultXml = searchResultXml;
            Title = title;
            Description = description;
            Url = url;

            //Default time to live is 60 minutes
            TimeToLive = 60;
        }
       
		/// <summary>
		/// transform the search result xml using xslt and return xml for RSS
		/// </summary>
		/// <returns>return string of transformed xml</returns>
		[SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
		[SharePointPermission(SecurityAction.InheritanceDemand, ObjectModel = true)]
        public string ProcessFeed()
        {
            // The stylesheet is read on every call. Empty search XML or an empty stylesheet gives
            // an empty string rather than an error, while transform exceptions reach the caller.
            string xslt = FileIO.ReadFileContent(Constants.RssWriterXsltRelativePath);
            string transformedXml = string.Empty;
            if (!string.IsNullOrEmpty(SearchResultXml) && !string.IsNullOrEmpty(xslt))
            {
                //Create the parameters to be sent to the xslt
                XsltArgumentList argList = CreateXsltArgumentList();

                transformedXml = XsltTransformation.GetTransformedHtml(SearchResultXml, xslt, argList);
            }

            return transformedXml;
        }

        /// <summary>
		/// create parameters to be sent to the xslt
        /// </summary>
        /// <returns>XsltArgumentList</returns>
        private XsltArgumentList CreateXsltArgumentList()
        {
            // Parameter names must match the RSS stylesheet's parameters in the empty namespace.
            // TTL is passed as an int.
            XsltArgumentList xslArg = new XsltArgumentList();
            xslArg.AddParam("FeedTitle", string.Empty, Title);
            xslArg.AddParam("FeedLink", string.Empty, Url);
            xslArg.AddParam("FeedDescription", string.Empty, Description);
            xslArg.AddParam("TTL", string.Empty, TimeToLive);
            
            return xslArg;
        }

    }
}
