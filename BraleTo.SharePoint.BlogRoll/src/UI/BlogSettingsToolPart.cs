/*
 * Provides the settings pane for a blog roll web part. It builds input controls, fills them from
 * the web part's saved Settings, checks the posted values into a new Settings object and renders
 * everything as a hand-written HTML table. CreateChildControls creates each control, takes the
 * pane's selected web part into _wp and calls BindControls when that part already has settings.
 * ApplyChanges later reads the same controls back and assigns _wp.BlogSettings only after every
 * check has passed. OnPreRender attaches client script handlers that need final client IDs, and
 * each of the four overrides turns an unexpected exception into a traced, localized
 * WebPartPageUserException while letting validation errors through unchanged.
 */
namespace BraleTo.SharePoint.BlogRoll.UI {
    using System;
    using System.Web;
    using System.Web.UI;
    using System.Web.UI.WebControls;
    using System.Web.UI.WebControls.WebParts;
    using System.Web.UI.HtmlControls;

    using System.Xml.Serialization;

    using System.Globalization;
    using System.Threading;
    using System.Xml.XPath;
    using System.Xml.Xsl;

    using Microsoft.SharePoint;
    using Microsoft.SharePoint.Security;
    using Microsoft.SharePoint.WebControls;
    using Microsoft.SharePoint.WebPartPages;

    using BraleTo.SharePoint.BlogRoll.Common;


    /// <summary>
    /// The fields hold one instance of each input control plus the sort-field lookup arrays.
    /// ApplyChanges, OnPreRender and RenderToolPart all read them as created by
    /// CreateChildControls.
    /// </summary>
    class BlogSettingsToolPart : ToolPart{
        /// <summary>
        /// Caption for the two builder buttons placed beside the search URL and category filter
        /// boxes.
        /// </summary>
        const string BUILDER_TEXT = "...";
        /// <summary>
        /// Separator for the three localized sort-field strings; the pieces they split into are
        /// matched to each other by position.
        /// </summary>
        const Char SORT_FIELDS_DELIMITERS = ';';
        TextBox _txtSearchUrls;
        TextBox _txtCategoryFilters;
        DropDownList _ddlSortFields;
        RadioButtonList _rblSortOrder;
        CheckBox _chkPostCountLimit;
        TextBox _txtPostCountLimit;
        CheckBox _chkDisplaySummary;
        TextBox _txtSummaryCharCount;
        CheckBox _chkAuthorPic;
        TextBox _txtAuthorPicSize;
        CheckBox _chkBlogCategories;
        CheckBox _chkCustomCss;
        FileUpload _uplCustomCss;
        CheckBox _chkWelcomeBlogPost;
        CheckBox _chkRssFeed;
        TextBox _txtFeedTitle;
        TextBox _txtFeedDescription;
        HtmlButton _edtSearchUrls;
        HtmlButton _edtCategoryFilters;
        TextBox _txtCSSUrl;
        Literal _message;
        /// <summary>
        /// Web part being edited, taken from the tool pane in CreateChildControls. BindControls
        /// reads its settings and ApplyChanges writes them once at the end.
        /// </summary>
        BlogRollWebPart _wp;
        /// <summary>
        /// Localized prefix plus a trailing space that ApplyChanges puts in front of the post limit
        /// and summary length error texts.
        /// </summary>
        string _error_Text;
        /// <summary>
        /// Parallel arrays from the split resource strings: index i gives the display name, the
        /// data type name and the field value of the same sort field.
        /// </summary>
        string[] _arrSortFieldDisplayNames;
        string[] _arrSortFieldsDataTypes;
        string[] _arrSortFields;
        /// <summary>
        /// Lazily creates a Literal to hold the error text, so reading or setting Message never
        /// meets a null. The Literal is not added to Controls; its text reaches the page only
        /// through RenderToolPart.
        /// </summary>
        string Message { get { if (_message == null) { _message = new Literal(); } return _message.Text; } set { if (_message == null) { _message = new Literal(); } _message.Text = value; } }

        /// <summary>
        /// Builds each control in a fixed order, loads the sort choices, finds the edited web part
        /// and binds saved values. Explicit IDs let posted values map back to the same controls on
        /// postback.
        /// </summary>
        protected override void CreateChildControls() {
            try {
                Title = Utilities.GetLocalizedString("ToolPart_Title");
                // The pane starts collapsed.
                ChromeState = PartChromeState.Minimized;

                _txtSearchUrls = new TextBox();
                _txtSearchUrls.ID = "txtSearchUrls";
                Controls.Add(_txtSearchUrls);

                _edtSearchUrls = new HtmlButton();
                _edtSearchUrls.InnerText = BUILDER_TEXT;
                Controls.Add(_edtSearchUrls);

                _txtCategoryFilters = new TextBox();
                _txtCategoryFilters.ID = "txtCategoryFilters";
                Controls.Add(_txtCategoryFilters);

                _edtCategoryFilters = new HtmlButton();
                _edtCategoryFilters.InnerText = BUILDER_TEXT;
                Controls.Add(_edtCategoryFilters);

                _ddlSortFields = new DropDownList();
                _ddlSortFields.ID = "ddlSortFields";
                Controls.Add(_ddlSortFields);

                _rblSortOrder = new RadioButtonList();
                _rblSortOrder.ID = "rblSortOrder";
                Controls.Add(_rblSortOrder);

                _chkPostCountLimit = new CheckBox();
                _chkPostCountLimit.ID = "chkPostCountLimit";
                Controls.Add(_chkPostCountLimit);

                _txtPostCountLimit = new TextBox();
                _txtPostCountLimit.ID = "txtPostCountLimit";
                _txtPostCountLimit.Width = Unit.Pixel(40);
                _txtPostCountLimit.CssClass = "UserInput";
                Controls.Add(_txtPostCountLimit);

                _chkDisplaySummary = new CheckBox();
                _chkDisplaySummary.ID = "chkSummaryCharCount";
                Controls.Add(_chkDisplaySummary);

                _txtSummaryCharCount = new TextBox();
                _txtSummaryCharCount.ID = "txtSummaryCharCount";
                _txtSummaryCharCount.CssClass = "UserInput";
                _txtSummaryCharCount.Width = Unit.Pixel(40);
                Controls.Add(_txtSummaryCharCount);

                _chkAuthorPic = new CheckBox();
                _chkAuthorPic.ID = "chkAuthorPic";
                Controls.Add(_chkAuthorPic);

                _txtAuthorPicSize = new TextBox();
                _txtAuthorPicSize.ID = "txtAuthorPicSize";
                _txtAuthorPicSize.Width = Unit.Pixel(40);
                _txtAuthorPicSize.CssClass = "UserInput";
                // Typing is capped at three characters, enough for the 40 to 100 range that
                // ApplyChanges accepts.
                _txtAuthorPicSize.MaxLength = 3;
                Controls.Add(_txtAuthorPicSize);

                _chkBlogCategories = new CheckBox();
                _chkBlogCategories.ID = "chkBlogCategories";
                Controls.Add(_chkBlogCategories);

                _chkCustomCss = new CheckBox();
                _chkCustomCss.ID = "chkCustomCss";
                Controls.Add(_chkCustomCss);

                _uplCustomCss = new FileUpload();
                _uplCustomCss.ID = "uplCustomCss";
                _uplCustomCss.Width = Unit.Pixel(160);
                Controls.Add(_uplCustomCss);

                _chkWelcomeBlogPost = new CheckBox();
                _chkWelcomeBlogPost.ID = "chkWelcomeBlogPost";
                Controls.Add(_chkWelcomeBlogPost);

                string displayNames = Utilities.GetLocalizedString("ToolPart_SortFields_DisplayName");
                string dataTypes = Utilities.GetLocalizedString("ToolPart_SortFields_DataType");
                string fields = Utilities.GetLocalizedString("ToolPart_SortFields");

                // Example: display names 'A;B', types 'T1;T2' and fields 'f1;f2' produce the items
                // A with value f1 and B with value f2, and ApplyChanges later gives f2 the type
                // T2.
                _arrSortFieldDisplayNames = displayNames.Split(SORT_FIELDS_DELIMITERS);
                _arrSortFieldsDataTypes = dataTypes.Split(SORT_FIELDS_DELIMITERS);
                _arrSortFields = fields.Split(SORT_FIELDS_DELIMITERS);

                int displayNameCount = _arrSortFieldDisplayNames.Length;

                // The loop runs over the display names, and each item's value is the field at the
                // same index, which ApplyChanges looks up again to find the data type.
                for (int i = 0; i < _arrSortFieldDisplayNames.Length; i++) {
                    ListItem li = new ListItem((i < displayNameCount) ? _arrSortFieldDisplayNames[i] : _arrSortFields[i], _arrSortFields[i]);
                    _ddlSortFields.Items.Add(li);
                }

                // Sort order items carry the enum values as invariant-culture numbers. Ascending
                // is added first and Descending second, and both BindControls and ApplyChanges
                // rely on that position order.
                ListItem listItem = new ListItem(Utilities.GetLocalizedString("ToolPart_SortOrder_Ascending"), ((int)Common.SortOrder.Ascending).ToString(CultureInfo.InvariantCulture));
                _rblSortOrder.Items.Add(listItem);

                // The third argument marks the item as enabled; it does not select it.
                listItem = new ListItem(Utilities.GetLocalizedString("ToolPart_SortOrder_Descending"), ((int)Common.SortOrder.Descending).ToString(CultureInfo.InvariantCulture), true);
                _rblSortOrder.Items.Add(listItem);

                _txtCSSUrl = new TextBox();
                _txtCSSUrl.CssClass = "UserInput";
                Controls.Add(_txtCSSUrl);

                //Rss section
                _chkRssFeed = new CheckBox();
                _chkRssFeed.ID = "chkRssFeed";
                Controls.Add(_chkRssFeed);

                _txtFeedTitle = new TextBox();
                _txtFeedTitle.ID = "txtFeedTitle";
                _txtFeedTitle.CssClass = "UserInput";
                Controls.Add(_txtFeedTitle);

                _txtFeedDescription = new TextBox();
                _txtFeedDescription.ID = "txtFeedDescription";
                _txtFeedDescription.CssClass = "UserInput";
                Controls.Add(_txtFeedDescription);

                // The cast expects the pane to be editing a BlogRollWebPart. Any other part raises
                // an InvalidCastException, which the general catch below turns into the generic
                // error.
                _wp = (BlogRollWebPart)ParentToolPane.SelectedWebPart;

                // With no saved settings, the controls keep the values they were built with.
                if (_wp.BlogSettings != null) {
                    BindControls();
                }
            }
            catch (WebPartPageUserException) {
                // User-facing errors already carry a localized message, so they pass up unchanged.
                throw;
            }
            catch (Exception ex) {
                // Any other failure is written to the trace log, with the provider registered just
                // for this write and released after it. It is then replaced by a generic localized
                // message that is also kept in Message for RenderToolPart.
                Diagnostics.TraceProvider.RegisterTraceProvider();
                Diagnostics.TraceProvider.WriteTrace(ex, this.GetType());
                Diagnostics.TraceProvider.UnregisterTraceProvider();

                Message = Utilities.GetLocalizedString("msg_Unknown_Error");
                throw new WebPartPageUserException(Message);
            }
        }

        /// <summary>
        /// Copies each saved value into its control and sets each dependent box's Enabled state
        /// from its checkbox, the same pairing that ApplyChanges and the client script keep.
        /// </summary>
        private void BindControls() {
            Settings settings = _wp.BlogSettings;
            //Set controls to their saved values
            //Query
            _txtSearchUrls.Text = String.IsNullOrEmpty(settings.SearchUrls) ? "http://" : settings.SearchUrls;
            _txtCategoryFilters.Text = settings.CategoryFilters;

            //Sort Options 
            _ddlSortFields.SelectedValue = settings.SortField;
            // Index 0 is Ascending and 1 is Descending, the order in which CreateChildControls
            // added the items.
            _rblSortOrder.SelectedIndex = (settings.SortOrder == Common.SortOrder.Ascending) ? 0 : 1;

            //Presentation
            _chkPostCountLimit.Checked = settings.LimitPostCount;
            // The count box is editable only while the limit is on, but the saved number is shown
            // either way.
            if (_chkPostCountLimit.Checked) {
                _txtPostCountLimit.Enabled = true;
            }
            else {
                _txtPostCountLimit.Enabled = false;
            }
            _txtPostCountLimit.Text = settings.PostCount.ToString(CultureInfo.InvariantCulture);
            _chkDisplaySummary.Checked = settings.ShowSummary;
            if (_chkDisplaySummary.Checked) {
                _txtSummaryCharCount.Enabled = true;
            }
            else {
                _txtSummaryCharCount.Enabled = false;
            }
            _txtSummaryCharCount.Text = settings.SummaryCharacterCount.ToString(CultureInfo.InvariantCulture);
            _chkAuthorPic.Checked = settings.ShowPicture;
            if (_chkAuthorPic.Checked) {
                _txtAuthorPicSize.Enabled = true;
            }
            else {
                _txtAuthorPicSize.Enabled = false;
            }
            _txtAuthorPicSize.Text = settings.PictureSize.ToString(CultureInfo.InvariantCulture);
            _chkBlogCategories.Checked = settings.ShowCategory;
            _chkCustomCss.Checked = settings.UseCustomXsl;

            // The URL box follows the custom checkbox. The checkbox reflects UseCustomXsl and the
            // box shows CustomXslUrl, even when disabled.
            if (_chkCustomCss.Checked) {
                _txtCSSUrl.Enabled = true;
            }
            else {
                _txtCSSUrl.Enabled = false;
            }
            _txtCSSUrl.Text = settings.CustomXslUrl;

            //Show the welcom post
            _chkWelcomeBlogPost.Checked = settings.ShowWelcomePost;

            //Rss feed section
            _chkRssFeed.Checked = _wp.BlogSettings.EnableFeed;
            _txtFeedTitle.Text = _wp.BlogSettings.FeedTitle;
            _txtFeedDescription.Text = _wp.BlogSettings.FeedDescription;
            // Title and description are enabled together, and only while the feed is on.
            if (_chkRssFeed.Checked) {
                _txtFeedTitle.Enabled = true;
                _txtFeedDescription.Enabled = true;
            }
            else {
                _txtFeedTitle.Enabled = false;
                _txtFeedDescription.Enabled = false;
            }
        }

        /// <summary>
        /// Builds a fresh Settings from the posted controls and checks each enabled option. It
        /// stores the result on the web part only at the end, so any validation exception leaves
        /// the previous settings in place. Members not set here keep whatever defaults Settings
        /// gives them.
        /// </summary>
        public override void ApplyChanges() {
            try {
                base.ApplyChanges();

                _error_Text = Utilities.GetLocalizedString("ToolPart_Error_Text_GENERIC_PREFIX") + " ";

                Settings settings = new Settings();

                //Query Control
                settings.SearchUrls = _txtSearchUrls.Text;
                // Category filters are read straight from the posted form under the box's
                // UniqueID. If that key is absent, the new Settings keeps its default for
                // CategoryFilters.
                if (Page.Request.Form[_txtCategoryFilters.UniqueID] != null) {
                    settings.CategoryFilters = Page.Request.Form[_txtCategoryFilters.UniqueID];
                }

                //Sorting control
                settings.SortField = _ddlSortFields.SelectedValue;
                // Casts the selected position, not the item's Value, to SortOrder.
                settings.SortOrder = (Common.SortOrder)_rblSortOrder.SelectedIndex;

                // Finds the chosen field's data type by its position in the parallel arrays.
                // Example: if the field sits at index 2 and only two type names were listed, the
                // type becomes Text. If a name is present, Enum.Parse converts it and throws
                // ArgumentException for an unknown name, which ends in the generic error.
                bool isDataTypeAvailable = false;

                for (int i = 0; i < _arrSortFieldDisplayNames.Length; i++) {
                    if (_arrSortFields[i] == settings.SortField) {
                        if (i < _arrSortFieldsDataTypes.Length) {
                            settings.SortFieldDataType = (FieldDataType)Enum.Parse(typeof(FieldDataType), _arrSortFieldsDataTypes[i]);
                            isDataTypeAvailable = true;
                        }
                        else {
                            settings.SortFieldDataType = FieldDataType.Text;                            
                        }
                    }
                }

                // Covers a field that matched no entry, so the data type falls back to Text once
                // the loop has finished.
                if (!isDataTypeAvailable) {
                    settings.SortFieldDataType = FieldDataType.Text;   
                }

                //Presentation
                settings.LimitPostCount = _chkPostCountLimit.Checked;
                // The number is parsed and saved even when the limit is off. Only a checked limit
                // requires a count above zero, so 0 fails and 1 passes.
                int postCount = Utilities.ConvertStringToInt(_txtPostCountLimit.Text);
                if (_chkPostCountLimit.Checked && (postCount <= 0)) {
                    // Keeps the box enabled in the response so the user can correct the value
                    // after the error is shown.
                    _txtPostCountLimit.Enabled = true;
                    throw new WebPartPageUserException(_error_Text + Utilities.GetLocalizedString("ToolPart_Presentation_PostLimit") + ".");
                }
                if (_chkPostCountLimit.Checked) {
                    _txtPostCountLimit.Enabled = true;
                }
                else {
                    _txtPostCountLimit.Enabled = false;
                }
                settings.PostCount = postCount;

                settings.ShowSummary = _chkDisplaySummary.Checked;
                // Same rule as the post count: a checked summary needs a character count above
                // zero, and the count is saved even when the summary is off.
                int characterCount = Utilities.ConvertStringToInt(_txtSummaryCharCount.Text);
                if (_chkDisplaySummary.Checked && (characterCount <= 0)) {
                    _txtSummaryCharCount.Enabled = true;
                    throw new WebPartPageUserException(_error_Text + Utilities.GetLocalizedString("ToolPart_Presentation_SummaryLimit1") + ".");
                }
                if (_chkDisplaySummary.Checked) {
                    _txtSummaryCharCount.Enabled = true;
                }
                else {
                    _txtSummaryCharCount.Enabled = false;
                }
                settings.SummaryCharacterCount = characterCount;

                settings.ShowPicture = _chkAuthorPic.Checked;
                int picSize = Utilities.ConvertStringToInt(_txtAuthorPicSize.Text);
                // A shown picture needs a size from 40 to 100 inclusive, so 39 and 101 fail while
                // 40 and 100 pass. Unlike the two checks above, this message has no generic
                // prefix.
                if (_chkAuthorPic.Checked && ((picSize < 40) || (picSize > 100))) {
                    _txtAuthorPicSize.Enabled = true;
                    throw new WebPartPageUserException(Utilities.GetLocalizedString("ToolPart_Presentation_Error_PicSize"));
                }
                if (_chkAuthorPic.Checked) {
                    _txtAuthorPicSize.Enabled = true;
                }
                else {
                    _txtAuthorPicSize.Enabled = false;
                }
                settings.PictureSize = picSize;

                settings.ShowCategory = _chkBlogCategories.Checked;

                // A checked custom option needs a non-empty URL. The text is not trimmed here, so
                // a lone space passes.
                if (_chkCustomCss.Checked && String.IsNullOrEmpty(_txtCSSUrl.Text)) {
                    _txtCSSUrl.Enabled = true;

                    throw new WebPartPageUserException(Utilities.GetLocalizedString("ToolPart_Presentation_Error_CustomXSL"));
                }
                if (_chkCustomCss.Checked) {
                    _txtCSSUrl.Enabled = true;
                }
                else {
                    _txtCSSUrl.Enabled = false;
                }
                settings.UseCustomXsl = _chkCustomCss.Checked;
                // The URL is kept even when the option is off, so it reappears if the option is
                // turned back on.
                settings.CustomXslUrl = _txtCSSUrl.Text; 

                //WelcomePost
                settings.ShowWelcomePost = _chkWelcomeBlogPost.Checked;

                //Rss
                if (_chkRssFeed.Checked && String.IsNullOrEmpty(_txtFeedTitle.Text.Trim())) {
                    // A feed needs a title that is not blank after trimming. Both feed boxes stay
                    // enabled so the user can fill them in; the description itself is not checked.
                    _txtFeedTitle.Enabled = true;
                    _txtFeedDescription.Enabled = true;
                    throw new WebPartPageUserException(Utilities.GetLocalizedString("ToolPart_Presentation_Error_RSS_Title"));
                }
                if (_chkRssFeed.Checked) {
                    _txtFeedTitle.Enabled = true;
                    _txtFeedDescription.Enabled = true;
                }
                else {
                    _txtFeedTitle.Enabled = false;
                    _txtFeedDescription.Enabled = false;
                }
                settings.EnableFeed = _chkRssFeed.Checked;
                settings.FeedTitle = _txtFeedTitle.Text;
                settings.FeedDescription = _txtFeedDescription.Text;

                // The only write of the new settings; reaching it means every check above passed.
                _wp.BlogSettings = settings;
            }
            catch (WebPartPageUserException){
                throw;
            }
            catch (Exception ex) {
                Diagnostics.TraceProvider.RegisterTraceProvider();
                Diagnostics.TraceProvider.WriteTrace(ex, this.GetType());
                Diagnostics.TraceProvider.UnregisterTraceProvider();

                Message = Utilities.GetLocalizedString("msg_Unknown_Error");
                throw new WebPartPageUserException(Message);
            }
        }

        /// <summary>
        /// Wires client-side behaviour here, after the controls sit in the page's control tree, so
        /// their ClientID values can be written into the handlers. It also adds the script file
        /// those handlers call.
        /// </summary>
        protected override void OnPreRender(EventArgs e) {
            try {
                base.OnPreRender(e);

                // The builder page path is appended to the site-relative root returned here. Its
                // dialog is always opened with the culture fixed to en-US.
                string siteRelativeRoot = Utilities.FindRelativeUrlVarianceFromRoot();

                //Name of query builder page
                siteRelativeRoot += "/_layouts/zoombldr.aspx";

                ScriptLink link = new ScriptLink();
                link.Language = "javascript";
                // The script loads from a folder named after the current UI culture's LCID, for
                // example '/_layouts/1033/' for LCID 1033.
                link.AppRelativeTemplateSourceDirectory = "/_layouts/" + Thread.CurrentThread.CurrentUICulture.LCID + "/";
                link.Name = "TalraTo.js";
                Controls.Add(link);

                // Focus on the URL box shows its builder button, and leaving the box records that
                // button as the last builder. The button hides when it loses focus, and clicking
                // it opens the builder dialog with the URL box as its target.
                _txtSearchUrls.Attributes.Add("onfocusin", "MSOPGrid_BuilderVisible(" + _edtSearchUrls.ClientID + ")");
                _txtSearchUrls.Attributes.Add("ondeactivate", "MSOTlPn_prevBuilder=" + _edtSearchUrls.ClientID + ";");
                _edtSearchUrls.Attributes.Add("class", "ms-PropGridBuilderButton");
                _edtSearchUrls.Attributes.Add("onfocusout", "this.style.display='none';");
                _edtSearchUrls.Attributes.Add("onclick", "javascript:MSOPGrid_doBuilder('" + siteRelativeRoot +
                    "?culture=en-US', " + _txtSearchUrls.ClientID + ", 'dialogHeight:340px;dialogWidth:430px;help:no;status:no;resizable:yes')");


                // Same builder wiring for the category filter box and its own button.
                _txtCategoryFilters.Attributes.Add("onfocusin", "MSOPGrid_BuilderVisible(" + _edtCategoryFilters.ClientID + ")");
                _txtCategoryFilters.Attributes.Add("ondeactivate", "MSOTlPn_prevBuilder=" + _edtCategoryFilters.ClientID + ";");
                _edtCategoryFilters.Attributes.Add("class", "ms-PropGridBuilderButton");
                _edtCategoryFilters.Attributes.Add("onfocusout", "this.style.display='none';");
                _edtCategoryFilters.Attributes.Add("onclick", "javascript:MSOPGrid_doBuilder('" + siteRelativeRoot +
                    "?culture=en-US', " + _txtCategoryFilters.ClientID + ", 'dialogHeight:340px;dialogWidth:430px;help:no;status:no;resizable:yes')");

                //JS support
                _chkPostCountLimit.Attributes.Add("onClick", "brBlogAggTP('" + _chkPostCountLimit.ClientID + "','" + _txtPostCountLimit.ClientID + "')");
                // Each checkbox passes its own client ID and the ID of the box it governs to the
                // linked script. This is the client counterpart of the Enabled pairing that is set
                // on the server.
                _chkDisplaySummary.Attributes.Add("onClick", "brBlogAggTP('" + _chkDisplaySummary.ClientID + "','" + _txtSummaryCharCount.ClientID + "')");
                _chkAuthorPic.Attributes.Add("onClick", "brBlogAggTP('" + _chkAuthorPic.ClientID + "','" + _txtAuthorPicSize.ClientID + "')");

                //Rss
                _chkRssFeed.Attributes.Add("onClick", "brBlogAggTPFeed('" + _chkRssFeed.ClientID + "','" + _txtFeedTitle.ClientID + "','" + _txtFeedDescription.ClientID + "')");

                //Custom CSS  JS
                _chkCustomCss.Attributes.Add("onClick", "brBlogAggTP('" + _chkCustomCss.ClientID + "','" + _txtCSSUrl.ClientID + "','" + _txtFeedDescription.ClientID + "')");
            }
             catch (WebPartPageUserException){
                throw;
            }
            catch (Exception ex) {
                Diagnostics.TraceProvider.RegisterTraceProvider();
                Diagnostics.TraceProvider.WriteTrace(ex, this.GetType());
                Diagnostics.TraceProvider.UnregisterTraceProvider();

                Message = Utilities.GetLocalizedString("msg_Unknown_Error");
                throw new WebPartPageUserException(Message);
            }

        }

        /// <summary>
        /// Writes the pane as a nested HTML table in a fixed order: any stored Message first, then
        /// the query boxes with their builder buttons, the sort and presentation options, the feed
        /// section and a logo image. Each child control is rendered in place with RenderControl, so
        /// it must already have been created by CreateChildControls.
        /// </summary>
        protected override void RenderToolPart(HtmlTextWriter output) {
            try {

                // Message is set only in the catch blocks, so this row appears only after a caught
                // failure.
                if (!String.IsNullOrEmpty(Message)) {
                    output.Write("<div width='100%'>" + Message + "</div><br /><br />");
                }

                // Image path under the shared _layouts images folder, shown at the foot of the
                // table.
                string logoUrl = "/_layouts/IMAGES/TalraTo/logo.gif";
                //Begin Table
                output.Write("<br/>");
                output.Write("<table cellpadding='1' cellspacing='0' border='0'>");
                output.Write("<tr>");
                //Query Options
                output.Write("<td class='UserSectionTitle'>");
                // Each section title and field label is a localized string written into its own
                // row ahead of the controls it describes.
                output.Write(Utilities.GetLocalizedString("ToolPart_Query") + "</td></tr><tr><td style='padding-top:5'>");
                output.Write(Utilities.GetLocalizedString("ToolPart_Query_Urls") + "</td></tr><tr><td><div class='UserControlGroup'><NOBR/>");
                output.Write("<table><tr><td>");
                _txtSearchUrls.RenderControl(output);
                output.Write("</td><td>");
                _edtSearchUrls.RenderControl(output);
                output.Write("</tr></table>");
                output.Write("</div><div class='UserDottedLine'></div></td></tr><tr><td style='padding-top:5;'>" + Utilities.GetLocalizedString("ToolPart_Query_Category") + "</td></tr><tr><td>");
                output.Write("<table><tr><td>");
                _txtCategoryFilters.RenderControl(output);
                output.Write("</td><td>");
                _edtCategoryFilters.RenderControl(output);
                output.Write("</tr></table>");
                output.Write("</td></tr><tr><td class='UserSectionTitle' style='padding-top:10'>");
                //Presentation Options
                output.Write(Utilities.GetLocalizedString("ToolPart_Presentation"));
                output.Write("</td></tr><tr><td>");
                output.Write("<table cellpadding='1' cellspacing='0' border='0'><tr><td colspan='2'  style='padding-top:2'>");
                output.Write(Utilities.GetLocalizedString("ToolPart_Presentation_Sort") + "</td></tr><tr><td colspan='2' style='padding-top:2'><div class='UserControlGroup'> ");
                _ddlSortFields.RenderControl(output);
                output.Write("</div>");

                output.Write("<div class='UserControlGroup'>");
                output.Write(Utilities.GetLocalizedString("ToolPart_SortOrder"));
                output.Write(":<br />");
                _rblSortOrder.RenderControl(output);
                output.Write("</div>");

                //The Display Blogs area
                output.Write("<div class='UserDottedLine'></div></td colspan='2'><td></td></tr><tr><td style='padding-top:5'>");
                _chkPostCountLimit.RenderControl(output);
                // Each option row puts the checkbox in the first cell and its label in the second,
                // with the dependent box on the next row under the label.
                output.Write("</td><td  style='padding-top:5'>" + Utilities.GetLocalizedString("ToolPart_Presentation_PostDisplay") + "</td></tr><tr><td></td><td >" + Utilities.GetLocalizedString("ToolPart_Presentation_PostLimit") + ":&nbsp");
                _txtPostCountLimit.RenderControl(output);
                output.Write("</td></tr><tr><td colspan='2'><div class='UserDottedLine'></div></td></tr><tr><td colspan='2'  style='padding-top:5'>" + Utilities.GetLocalizedString("ToolPart_Presentation_ForEachText") + "</td></tr><tr><td>");
                _chkDisplaySummary.RenderControl(output);
                output.Write("</td><td >" + Utilities.GetLocalizedString("ToolPart_Presentation_SummaryDisplay") + "</td></tr><tr><td></td><td >" + Utilities.GetLocalizedString("ToolPart_Presentation_SummaryLimit1") +
                    ":&nbsp");
                _txtSummaryCharCount.RenderControl(output);
                // The summary and picture size boxes sit between two localized text pieces, so the
                // number reads as part of a sentence.
                output.Write(Utilities.GetLocalizedString("ToolPart_Presentation_SummaryLimit2") + "</td></tr><tr><td>");
                //Display picture
                _chkAuthorPic.RenderControl(output);
                output.Write("</td><td >" + Utilities.GetLocalizedString("ToolPart_Presentation_PicDisplay") + "</td></tr><tr><td></td><td >" + Utilities.GetLocalizedString("ToolPart_Presentation_PicSize1") + ":&nbsp");
                _txtAuthorPicSize.RenderControl(output);
                output.Write(Utilities.GetLocalizedString("ToolPart_Presentation_PicSize2") + "</td></tr><tr><td>");
                _chkBlogCategories.RenderControl(output);
                output.Write("</td><td >" + Utilities.GetLocalizedString("ToolPart_Presentation_DisplayCategories") + "</td></tr><tr><td>");
                _chkCustomCss.RenderControl(output);
                output.Write("</td><td >" + Utilities.GetLocalizedString("ToolPart_Presentation_CustomCSS") + "</td></tr><tr><td></td><td >" + Utilities.GetLocalizedString("ToolPart_Presentation_CustomCSSLocation") + ": </td></tr><tr><td></td><td>&nbsp");
                _txtCSSUrl.RenderControl(output);
                output.Write("</td></tr><tr><td>");
                _chkWelcomeBlogPost.RenderControl(output);
                output.Write("</td><td >" + Utilities.GetLocalizedString("ToolPart_Presentation_DisplayWelcomeBlog") + "</td></tr></table>");
                output.Write("</td></tr><tr><td class='UserSectionTitle'>");
                // Feed section: the checkbox row comes first, then the title and description
                // boxes, each under its own label.
                output.Write("<br/>" + Utilities.GetLocalizedString("ToolPart_Feed") + "</td></tr><tr><td >");
                output.Write("<table><tr><td>");
                _chkRssFeed.RenderControl(output);
                output.Write("</td><td >" + Utilities.GetLocalizedString("ToolPart_Feed_Enable") + "<br/></td></tr>");
                output.Write("<tr><td></td><td >" + Utilities.GetLocalizedString("ToolPart_Feed_Title") + ": </td></tr><tr><td></td><td>");
                _txtFeedTitle.RenderControl(output);
                output.Write("</td></tr><tr><td></td><td >" + Utilities.GetLocalizedString("ToolPart_Feed_Description") + ": </td></tr><tr><td></td><td>");
                _txtFeedDescription.RenderControl(output);
                output.Write("</td></tr></table>");
                output.Write("</td></tr><tr><td  align='center'>");

                output.Write("<br/>" +
                    "<img src='" + logoUrl + "' alt='Fabrikam logo'/>"
                );
                //END TABLE
                output.Write("</td></tr></table>");
            }
            catch (WebPartPageUserException){
                throw;
            }
            catch (Exception ex) {
                // Same failure handling as in the other overrides: trace the exception, store the
                // generic message, and rethrow it as a user exception.
                Diagnostics.TraceProvider.RegisterTraceProvider();
                Diagnostics.TraceProvider.WriteTrace(ex, this.GetType());
                Diagnostics.TraceProvider.UnregisterTraceProvider();

                Message = Utilities.GetLocalizedString("msg_Unknown_Error");
                throw new WebPartPageUserException(Message);
            }
        }
    }
}
