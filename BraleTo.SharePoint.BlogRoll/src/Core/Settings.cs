using System;
using System.Collections.Generic;
using System.Security.Permissions;
using BraleTo.SharePoint.BlogRoll.Common;
using BraleTo.SharePoint.BlogRoll.Data;
using Microsoft.SharePoint.Security;

namespace BraleTo.SharePoint.BlogRoll
{
    /// <summary>
    /// Defines this webpart's settings
    /// </summary>
	[Serializable]
	public class Settings
	{
		#region Fields
		/// <summary>
		/// Settings is [Serializable], so every field must remain a serializable type, and renaming
		/// a field changes the serialized shape of stored settings.
		/// </summary>
		private string _searchUrls;
		private string _categoryFilters;
		private bool _limitPostCount;
		private int _postCount;
		private bool _showSummary;
		private int _summaryCharacterCount;
		private string _sortField;
		private FieldDataType _sortFieldDataType;
		private SortOrder _sortOrder;
		private bool _showPicture;
		private int _pictureSize;
		private bool _showCategory;
		private bool _useCustomXsl;
		private string _customXslUrl;
		private bool _showWelcomePost;
        private bool _enableFeed;
        private string _feedTitle;
        private string _feedDescription;
		#endregion

		#region Public Properties

        /// <summary>
        /// Gets or sets the Urls of all search sources.
        /// The Urls are concatentated by a special delimiter.
        /// </summary>
        /// <value>A string that concatenates urls.</value>
        public string SearchUrls
		{
			get
			{
				return _searchUrls;
			}
			set
			{
				_searchUrls = value;
			}
		}

        /// <summary>
        /// Gets or sets the category filters.
        /// The filters are concatentated by a special delimiter.
        /// </summary>
        /// <value>A string that concatenates filters.</value>
        public string CategoryFilters
		{
			get
			{
				return _categoryFilters;
			}
			set
			{
				_categoryFilters = value;
			}
		}

		/// <summary>
		/// Gets the search url list as readonly.
		/// If there is no value, return null.
		/// </summary>
		public ICollection<string> SearchUrlList
		{
			get
			{
				// A null or empty SearchUrls yields null rather than an empty collection, so
				// callers must check for null before enumerating.
				List<string> urlList = null;

				if (!string.IsNullOrEmpty(_searchUrls))
				{
					// Split treats each character of the delimiter as a separator, with no
					// trimming, so "a;;b" gives three entries, one of them empty.
					urlList = new List<string>(_searchUrls.Split(Constants.DelimiterSearchUrl.ToCharArray()));
				}

				if (urlList == null)
				{
					return null;
				}

				// Each read re-splits the string into a new list, so changing SearchUrls later
				// does not alter a collection already handed out.
				return urlList.AsReadOnly();
			}
		}

		/// <summary>
		/// Gets the category filter list as readonly.
		/// If there is no value, return null.
		/// </summary>
		public ICollection<string> CategoryFilterList
		{
			get
			{
				List<string> filterList = null;

				if (!string.IsNullOrEmpty(_categoryFilters))
				{
					// Same rules as SearchUrlList: null when empty, empty entries kept, rebuilt on
					// every read.
					filterList = new List<string>(_categoryFilters.Split(Constants.DelimiterCategoryFilter.ToCharArray()));
				}

				if (filterList == null)
				{
					return null;
				}

				return filterList.AsReadOnly();
			}
		}

        /// <summary>
        ///  Gets or sets a value indicating whether set the limitation on the number of post to be displayed.
        /// </summary>
        /// <value><c>true</c> if limit the number of post; otherwise, <c>false</c>.</value>
        public bool LimitPostCount
		{
			get
			{
				return _limitPostCount;
			}
			set
			{
				_limitPostCount = value;
			}
		}

        /// <summary>
        /// Gets or sets the post count limitation.
        /// </summary>
        /// <value>The post count.</value>
        public int PostCount
		{
			get
			{
				return _postCount;
			}
			set
			{
				_postCount = value;
			}
		}

        /// <summary>
        /// Gets or sets a value indicating whether to show summary.
        /// </summary>
        /// <value><c>true</c> if show summary; otherwise, <c>false</c>.</value>
        public bool ShowSummary
		{
			get
			{
				return _showSummary;
			}
			set
			{
				_showSummary = value;
			}
		}

		/// <summary>
		/// Gets or sets the summary character count.
		/// </summary>
		/// <value>The summary character count.</value>
		public int SummaryCharacterCount
		{
			get
			{
				return _summaryCharacterCount;
			}
			set
			{
				_summaryCharacterCount = value;
			}
		}

		/// <summary>
		/// Gets or sets the name of the sort field.
		/// </summary>
		/// <value>The name of the sort field.</value>
		public string SortField
		{
			get
			{
				return _sortField;
			}
			set
			{
				_sortField = value;
			}
		}

        /// <summary>
        /// Gets or sets the Sort field data type.
        /// </summary>
        public FieldDataType SortFieldDataType
        {
            get { return _sortFieldDataType; }
            set { _sortFieldDataType = value; }
        }

		/// <summary>
		/// Gets or sets the sort order.
		/// </summary>
		/// <value>The sort order.</value>
		public SortOrder SortOrder
		{
			get
			{
				return _sortOrder;
			}
			set
			{
				_sortOrder = value;
			}
		}

		/// <summary>
		/// Gets or sets the size of the picture.
		/// </summary>
		/// <value>The size of the picture.</value>
		public int PictureSize
		{
			get
			{
				return _pictureSize;
			}
			set
			{
				_pictureSize = value;
			}
		}

		/// <summary>
		/// Gets or sets a value indicating whether show category.
		/// </summary>
		/// <value><c>true</c> if show category; otherwise, <c>false</c>.</value>
		public bool ShowCategory
		{
			get
			{
				return _showCategory;
			}
			set
			{
				_showCategory = value;
			}
		}

		/// <summary>
        /// Gets or sets a value indicating whether to use custom XSLT File.
        /// This XSLT is used when displaying the search result
		/// </summary>
        /// <value><c>true</c> if use custom XSLT; otherwise, <c>false</c>.</value>
		public bool UseCustomXsl
		{
			get
			{
				return _useCustomXsl;
			}
			set
			{
				_useCustomXsl = value;
			}
		}

		/// <summary>
        /// Gets or sets the custom XSLT Url.
        /// This XSLT is used when displaying the search result
		/// </summary>
        /// <value>The custom XSLT Url.</value>
		public string CustomXslUrl
		{
			get
			{
				return _customXslUrl;
			}
			set
			{
				_customXslUrl = value;
			}
		}

		/// <summary>
        /// Gets or sets a value indicating whether the webpart welcomeNote is shown or not
		/// </summary>
        /// <value><c>true</c> WelcomeNote will be shown; otherwise, <c>false</c>.</value>
		public bool ShowWelcomePost
		{
			get
			{
				return _showWelcomePost;
			}
			set
			{
				_showWelcomePost = value;
			}
		}

        /// <summary>
        /// Gets or sets a value indicating whether the Picture is shown or not
        /// </summary>
        /// <value><c>true</c> the web part will show or try to show  User's Picture; otherwise, <c>false</c>.</value>
        public bool ShowPicture
        {
            get
            {
                return _showPicture;
            }
            set
            {
                _showPicture = value;
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether to enable the RSS feed or not
        /// </summary>
        /// <value><c>true</c> if enable feed; otherwise, <c>false</c>.</value>
        public bool EnableFeed
        {
            get
            {
                return _enableFeed;
            }
            set
            {
                _enableFeed = value;
            }
        }

        /// <summary>
        /// Gets or sets the Title of the Blog RSS feed
        /// </summary>
        public string FeedTitle
        {
            get
            {
                return _feedTitle;
            }
            set
            {
                _feedTitle = value;
            }
        }

        /// <summary>
        /// Gets or sets the description of the Blog RSS feed
        /// </summary>
        public string FeedDescription
        {
            get
            {
                return _feedDescription;
            }
            set
            {
                _feedDescription = value;
            }
        }
        #endregion

		#region Methods

		/// <summary>
		/// Get whole XSLT file contents
		/// </summary>
        /// <returns>The complete XSLT file as a string</returns>
		[SharePointPermission(SecurityAction.LinkDemand, ObjectModel = true)]
		[SharePointPermission(SecurityAction.InheritanceDemand, ObjectModel = true)]
		public string XsltFileContent()
		{
			string content = string.Empty;
			string xsltUrl = string.Empty;

			// use custom xslt file if the custom xslt property set to true
			// otherwise default xslt file will be used
			if (UseCustomXsl)
			{
				// The custom url is passed on as is, even when empty; FileIO.ReadFileContent then
				// decides how to resolve it.
				xsltUrl = _customXslUrl;
			}
			else
			{
				// The default path is read from a resource string, so it can differ per resource
				// culture.
				xsltUrl = Constants.DefaultXsltRelativePath;
			}

			// ReadFileContent throws FileNotFoundException when the file cannot be found or read,
			// and that exception propagates to the caller.
			content = FileIO.ReadFileContent(xsltUrl);

			return content;
		}

        /// <summary>
        /// Initializes a new instance of the Settings class.
        /// </summary>
        public Settings()
        {
            // Defaults show at most 3 posts with a 200 character summary and a 62 pixel picture,
            // newest first. ShowCategory, UseCustomXsl, ShowWelcomePost and EnableFeed stay false.
            _searchUrls = String.Empty;
            _categoryFilters = String.Empty;
            _limitPostCount = true;
            _postCount = 3;
            _showSummary = true;
            _summaryCharacterCount = 200;
            // The sort field and its data type are set as a pair; changing the default field means
            // updating _sortFieldDataType to match its type.
            _sortField = Constants.FieldNamePublishedDate;
            _sortFieldDataType = FieldDataType.Date;
            // Descending with a published date field puts the newest post first.
            _sortOrder = SortOrder.Descending;
            _showPicture = true;
            _pictureSize = 62;
            _customXslUrl = string.Empty;
            _feedTitle = string.Empty;
            _feedDescription = string.Empty;
        }

        /// <summary>
        /// Gets a string resource.
        /// </summary>
        /// <param name="key">The resource key</param>
        /// <returns>The localized value of a resource</returns>
        public string GetLocalizedString(string key)
        {
            return Utilities.GetLocalizedString(key);
        }
		#endregion
	}
}
