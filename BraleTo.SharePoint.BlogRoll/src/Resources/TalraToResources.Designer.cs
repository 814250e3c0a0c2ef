namespace BraleTo.SharePoint.BlogRoll.Resources {
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "2.0.0.0")]
    internal class TalraToResources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal TalraToResources() {
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("BraleTo.SharePoint.BlogRoll.Resources.TalraToResources", typeof(TalraToResources).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static string BlogRoll_msg_CannotImport {
            get {
                return ResourceManager.GetString("BlogRoll_msg_CannotImport", resourceCulture);
            }
        }
        
        internal static string BlogRoll_msg_FeatureNotActivated {
            get {
                return ResourceManager.GetString("BlogRoll_msg_FeatureNotActivated", resourceCulture);
            }
        }
        
        internal static string BlogRoll_msg_InvalidXSLTFile {
            get {
                return ResourceManager.GetString("BlogRoll_msg_InvalidXSLTFile", resourceCulture);
            }
        }
        
        internal static string BlogRoll_msg_NoBlogsToDisplay {
            get {
                return ResourceManager.GetString("BlogRoll_msg_NoBlogsToDisplay", resourceCulture);
            }
        }
        
        internal static string BlogRoll_msg_UnknownError {
            get {
                return ResourceManager.GetString("BlogRoll_msg_UnknownError", resourceCulture);
            }
        }
        
        internal static string BlogRoll_PostContentTypeName {
            get {
                return ResourceManager.GetString("BlogRoll_PostContentTypeName", resourceCulture);
            }
        }
        
        internal static string Config_DefaultXsltRelativePath {
            get {
                return ResourceManager.GetString("Config_DefaultXsltRelativePath", resourceCulture);
            }
        }
        
        internal static string Config_WelcomeBlogTitle {
            get {
                return ResourceManager.GetString("Config_WelcomeBlogTitle", resourceCulture);
            }
        }
        
        internal static string msg_Error_License_Corrupted {
            get {
                return ResourceManager.GetString("msg_Error_License_Corrupted", resourceCulture);
            }
        }
        
        internal static string msg_Full_FarmConfiguraionChanged {
            get {
                return ResourceManager.GetString("msg_Full_FarmConfiguraionChanged", resourceCulture);
            }
        }
        
        internal static string msg_FullExpired_Message {
            get {
                return ResourceManager.GetString("msg_FullExpired_Message", resourceCulture);
            }
        }
        
        internal static string msg_Licence_Full_NotActivated {
            get {
                return ResourceManager.GetString("msg_Licence_Full_NotActivated", resourceCulture);
            }
        }
        
        internal static string msg_LicenceFileNotFound {
            get {
                return ResourceManager.GetString("msg_LicenceFileNotFound", resourceCulture);
            }
        }
        
        internal static string msg_TimerService_Stopped {
            get {
                return ResourceManager.GetString("msg_TimerService_Stopped", resourceCulture);
            }
        }
        
        internal static string msg_trial_FarmConfiguraionChanged {
            get {
                return ResourceManager.GetString("msg_trial_FarmConfiguraionChanged", resourceCulture);
            }
        }
        
        internal static string msg_trial_Message {
            get {
                return ResourceManager.GetString("msg_trial_Message", resourceCulture);
            }
        }
        
        internal static string msg_trialExpired_Message {
            get {
                return ResourceManager.GetString("msg_trialExpired_Message", resourceCulture);
            }
        }
        
        internal static string msg_Unknown_Error {
            get {
                return ResourceManager.GetString("msg_Unknown_Error", resourceCulture);
            }
        }
        
        internal static string RssFeed_Disabled {
            get {
                return ResourceManager.GetString("RssFeed_Disabled", resourceCulture);
            }
        }
        
        internal static string RssFeed_Error {
            get {
                return ResourceManager.GetString("RssFeed_Error", resourceCulture);
            }
        }
        
        internal static string ToolPart_Error_Text_GENERIC_PREFIX {
            get {
                return ResourceManager.GetString("ToolPart_Error_Text_GENERIC_PREFIX", resourceCulture);
            }
        }
        
        internal static string ToolPart_Feed {
            get {
                return ResourceManager.GetString("ToolPart_Feed", resourceCulture);
            }
        }
        
        internal static string ToolPart_Feed_Description {
            get {
                return ResourceManager.GetString("ToolPart_Feed_Description", resourceCulture);
            }
        }
        
        internal static string ToolPart_Feed_Enable {
            get {
                return ResourceManager.GetString("ToolPart_Feed_Enable", resourceCulture);
            }
        }
        
        internal static string ToolPart_Feed_Title {
            get {
                return ResourceManager.GetString("ToolPart_Feed_Title", resourceCulture);
            }
        }
        
        internal static string ToolPart_Presentation {
            get {
                return ResourceManager.GetString("ToolPart_Presentation", resourceCulture);
            }
        }
        
        internal static string ToolPart_Presentation_CustomCSS {
            get {
                return ResourceManager.GetString("ToolPart_Presentation_CustomCSS", resourceCulture);
            }
        }
        
        internal static string ToolPart_Presentation_CustomCSSLocation {
            get {
                return ResourceManager.GetString("ToolPart_Presentation_CustomCSSLocation", resourceCulture);
            }
        }
        
        internal static string ToolPart_Presentation_DisplayCategories {
            get {
                return ResourceManager.GetString("ToolPart_Presentation_DisplayCategories", resourceCulture);
            }
        }
        
        internal static string ToolPart_Presentation_DisplayWelcomeBlog {
            get {
                return ResourceManager.GetString("ToolPart_Presentation_DisplayWelcomeBlog", resourceCulture);
            }
        }
        
        internal static string ToolPart_Presentation_Error_CustomXSL {
            get {
                return ResourceManager.GetString("ToolPart_Presentation_Error_CustomXSL", resourceCulture);
            }
        }
        
        internal static string ToolPart_Presentation_Error_PicSize {
            get {
                return ResourceManager.GetString("ToolPart_Presentation_Error_PicSize", resourceCulture);
            }
        }
        
        internal static string ToolPart_Presentation_Error_RSS_Title {
            get {
                return ResourceManager.GetString("ToolPart_Presentation_Error_RSS_Title", resourceCulture);
            }
        }
        
        internal static string ToolPart_Presentation_ForEachText {
            get {
                return ResourceManager.GetString("ToolPart_Presentation_ForEachText", resourceCulture);
            }
        }
        
        internal static string ToolPart_Presentation_PicDisplay {
            get {
                return ResourceManager.GetString("ToolPart_Presentation_PicDisplay", resourceCulture);
            }
        }
        
        internal static string ToolPart_Presentation_PicSize1 {
            get {
                return ResourceManager.GetString("ToolPart_Presentation_PicSize1", resourceCulture);
            }
        }
        
        internal static string ToolPart_Presentation_PicSize2 {
            get {
                return ResourceManager.GetString("ToolPart_Presentation_PicSize2", resourceCulture);
            }
        }
        
        internal static string ToolPart_Presentation_PostDisplay {
            get {
                return ResourceManager.GetString("ToolPart_Presentation_PostDisplay", resourceCulture);
            }
        }
        
        internal static string ToolPart_Presentation_PostLimit {
            get {
                return ResourceManager.GetString("ToolPart_Presentation_PostLimit", resourceCulture);
            }
        }
        
        internal static string ToolPart_Presentation_Sort {
            get {
                return ResourceManager.GetString("ToolPart_Presentation_Sort", resourceCulture);
            }
        }
        
        internal static string ToolPart_Presentation_SummaryDisplay {
            get {
                return ResourceManager.GetString("ToolPart_Presentation_SummaryDisplay", resourceCulture);
            }
        }
        
        internal static string ToolPart_Presentation_SummaryLimit1 {
            get {
                return ResourceManager.GetString("ToolPart_Presentation_SummaryLimit1", resourceCulture);
            }
        }
        
        internal static string ToolPart_Presentation_SummaryLimit2 {
            get {
                return ResourceManager.GetString("ToolPart_Presentation_SummaryLimit2", resourceCulture);
            }
        }
        
        internal static string ToolPart_Query {
            get {
                return ResourceManager.GetString("ToolPart_Query", resourceCulture);
            }
        }
        
        internal static string ToolPart_Query_Category {
            get {
                return ResourceManager.GetString("ToolPart_Query_Category", resourceCulture);
            }
        }
        
        internal static string ToolPart_Query_Urls {
            get {
                return ResourceManager.GetString("ToolPart_Query_Urls", resourceCulture);
            }
        }
        
        internal static string ToolPart_SortFields {
            get {
                return ResourceManager.GetString("ToolPart_SortFields", resourceCulture);
            }
        }
        
        internal static string ToolPart_SortFields_DataType {
            get {
                return ResourceManager.GetString("ToolPart_SortFields_DataType", resourceCulture);
            }
        }
        
        internal static string ToolPart_SortFields_DisplayName {
            get {
                return ResourceManager.GetString("ToolPart_SortFields_DisplayName", resourceCulture);
            }
        }
        
        internal static string ToolPart_SortOrder {
            get {
                return ResourceManager.GetString("ToolPart_SortOrder", resourceCulture);
            }
        }
        
        internal static string ToolPart_SortOrder_Ascending {
            get {
                return ResourceManager.GetString("ToolPart_SortOrder_Ascending", resourceCulture);
            }
        }
        
        internal static string ToolPart_SortOrder_Descending {
            get {
                return ResourceManager.GetString("ToolPart_SortOrder_Descending", resourceCulture);
            }
        }
        
        internal static string ToolPart_Title {
            get {
                return ResourceManager.GetString("ToolPart_Title", resourceCulture);
            }
        }
    }
}
