using System.Collections.Generic;
using Microsoft.SharePoint;

namespace BraleTo.SharePoint.BlogRoll.Common
{
	/// <summary>
	/// Constant values used throughout the webpart
	/// </summary>
	static class Constants
	{
		#region Delimiters

		/// <summary>
		/// Used to separate search sources. 
		/// </summary>
		public static string DelimiterSearchUrl
		{
			get
			{
				// Callers split with ToCharArray, so this must stay a single character; a longer
				// string would split on each of its characters. A url containing ";" cannot be
				// stored in the list.
				return ";";
			}
		}

		/// <summary>
		/// Used to separate category filters.
		/// </summary>
		public static string DelimiterCategoryFilter
		{
			get
			{
				// Same separator as the search urls, so a category name containing ";" is split
				// into two filters.
				return ";";
			}
		}

		/// <summary>
		/// Used to separate userinformationlist fields.
		/// </summary>
		public static string DelimiterUserInfoListColumnPicture
		{
			get
			{
				// UserInformationList splits the Picture value on this character and keeps only
				// the first part.
				return ",";
			}
		}

		#endregion

		#region Common Constants
		/// <summary>
		/// The ProductCode is used to identify your product.
		/// The Web Part will check this code against the passed in Product Code parameter.
		/// The Product Code is used by the Common Licensing Account (CLA) to determine 
		/// if the activation should succeed or not.
		/// </summary>
		internal static string Token
		{
			get
			{
                return "YOUR_PRODUCT_TOKEN";
			}
		}

        /// <summary>
        /// The key that is used by the licensing system to access the property bag 
        /// and store a license key in.
        /// </summary>
        /// <value>The property bag license info key.</value>
        internal static string PropertyBagLicenseInfoKey
        {
            get
            {
                // This is the property bag key for stored license info; changing it means license
                // info already saved under the old key is no longer found.
                return "2A0A0988BB6044a289B18162D95CBA67";
            }
        }

		#endregion

		#region General
        /// <summary>
        /// The default fields
        /// </summary>
        public static List<string> DefaultFields
        {
            // A new list is built on every read, so callers may change it freely. The order is
            // title, path, author, published date, number of comments.
            get { return new List<string>() { FieldNameTitle, FieldNamePath, FieldNameAuthor, FieldNamePublishedDate, FieldNameNumberOfComments }; }
        }

        /// <summary>
        /// The default post count limitation.
        /// </summary>
        public static int DefaultPostCount
        {
            get
            {
                return 1000;
            }
        }

        /// <summary>
        /// Default XSLT file relative path
        /// </summary>
        public static string DefaultXsltRelativePath
        {
            get
            {
                // Looked up from resources on each access, so the path depends on the resource key
                // "Config_DefaultXsltRelativePath" being present.
                return Utilities.GetLocalizedString("Config_DefaultXsltRelativePath");
            }
        }
        #endregion

        #region Field Name
        /// <summary>
        /// Field name Title
        /// </summary>
        public static string FieldNameTitle
        {
            get
            {
                return "title";
            }
        }

        /// <summary>
        /// Field name Path
        /// </summary>
        public static string FieldNamePath
        {
            get
            {
                return "path";
            }
        }

        /// <summary>
        /// Field name Author
        /// </summary>
        public static string FieldNameAuthor
        {
            get
            {
                return "author";
            }
        }

        /// <summary>
        /// Field name NumberOfComments
        /// </summary>
        public static string FieldNameNumberOfComments
        {
            get
            {
                return "numcomments";
            }
        }

        /// <summary>
        /// Field name Body
        /// </summary>
        public static string FieldNameBody
        {
            get
            {
                return "body";
            }
        }

        /// <summary>
        /// Field name PublishedDate
        /// </summary>
        public static string FieldNamePublishedDate
        {
            get
            {
                // Settings uses this name as its default sort field, together with
                // FieldDataType.Date.
                return "publisheddate";
            }
        }

		/// <summary>
		/// Field name Category
		/// </summary>
		public static string FieldNameCategory
		{
			get
			{
				return "postcategory";
			}
		}
        #endregion

		#region UserInformationList Column

		/// <summary>
		/// UserInformation List Picture FieldName
		/// </summary>
		public static string UserInfoListColumnPicture
		{
			get
			{
				return "Picture";
			}
		}

        /// <summary>
        /// UserInformation List EMail FieldName
        /// </summary>
        public static string UserInfoListColumnEMail
        {
            get
            {
                return "EMail";
            }
        }

        /// <summary>
        /// UserInformation List ID FieldName
        /// </summary>
        public static string UserInfoListColumnID
        {
            get
            {
                return "ID";
            }
        }

        /// <summary>
        /// UserInformation List SipAddress FieldName
        /// </summary>
        public static string UserInfoListColumnSipAddress
        {
            get
            {
                return "SipAddress";
            }
        }

        /// <summary>
        /// UserInformation List MySite Url FieldName
        /// </summary>
        public static string UserInfoListColumnMySiteUrl
        {
            get
            {
                return "MySiteUrl";
            }
        }
		#endregion

		#region Alternative Date Fields

		/// <summary>
		/// Suffix of alternative date field names (such fields do not exist in the search result xml).
		/// It separates alternative datetime values from managed property datetime values in the xml
		/// so that both can be converted into local datetime by a common xslt function.
		/// </summary>
		public static string AlternativeDateFieldSufix
		{
			get
			{
				return "_ccalternativedatefieldsufix";
			}
		}
		#endregion

		#region Product
		/// <summary>
		/// The name of the product. This name will be used in trace logging etc.and therefore should be unique in your environment. 
		/// </summary>
		public static string ProductName
		{
			get
			{
				return "Blog Roll";
			}
		}
		#endregion

		#region XSLT Path

		/// <summary>
		/// SortAndTrimResultsXsltRelativePath property
		/// </summary>
		public static string SortAndTrimResultsXsltRelativePath
		{
			get
			{
				// These paths have no leading "/", so FileIO.ReadFileContent maps them into the
				// physical layouts folder. With a leading "/" they would be treated as
				// site-relative urls.
				return @"_layouts/TalraTo/Style/CcSortAndTrimResults.xslt";
			}
		}

		/// <summary>
		/// Gets the RSS writer XSLT relative path.
		/// </summary>
		public static string RssWriterXsltRelativePath
		{
			get
			{
				return @"_layouts/TalraTo/Style/CcRssWriter.xslt";
			}
		}

		/// <summary>
		/// Gets the blog feed page URL.
		/// </summary>
		public static string BlogFeedPageUrl
		{
			get
			{
				// Unlike the XSLT paths, this one starts with "/" and is a server-relative page
				// url, not a layouts file path.
				return @"/_layouts/TalraTo/Pages/FenleTra.aspx";
			}
		}
		#endregion

		#region SolutionId
		/// <summary>
		/// Gets the solution id.
		/// </summary>
		/// <value>The solution id.</value>
		public static string SolutionId
		{
			get
			{
				return @"2F2EC406-0EBA-436e-880F-D0B8C2DDB65B";
			}
		}
		#endregion
	}
}
