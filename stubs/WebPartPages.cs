// Stand-in for SharePoint's web part pages (Microsoft.SharePoint.WebPartPages): the web part
// base with its personalized properties kept in the farm file, the tool pane with its tool
// parts, and the limited web part manager.
using System;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;

namespace Microsoft.SharePoint.WebPartPages
{
    public class WebPart : System.Web.UI.WebControls.WebParts.WebPart
    {
        public Guid StorageKey { get; private set; }

        public override ContentDirection Direction { get; set; }

        public virtual ToolPart[] GetToolParts()
        {
            return new ToolPart[] { new WebPartToolPart(), new CustomPropertyToolPart() };
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            DataRow row = PageRow(Context.Request.FilePath, "ControlId", ID);
            if (row != null)
                LoadProperties((Guid)row["StorageKey"]);
        }

        /// <summary>The farm file's row of a web part on that page whose column holds the value.</summary>
        internal static DataRow PageRow(string page, string column, object value)
        {
            return FarmFile.Rows("WebParts", column, value).FirstOrDefault(row => string.Equals((string)row["Page"], page, StringComparison.OrdinalIgnoreCase));
        }

        /// <summary>The [Personalizable] properties declared below this class.</summary>
        private PropertyInfo[] PersonalizableProperties
        {
            get
            {
                return GetType().GetProperties().Where(p => p.DeclaringType.IsSubclassOf(typeof(WebPart)) && p.IsDefined(typeof(PersonalizableAttribute), true)).ToArray();
            }
        }

        /// <summary>Sets the properties stored as "Property" or "Property.Member" values.</summary>
        internal void LoadProperties(Guid storageKey)
        {
            StorageKey = storageKey;
            DataRow[] rows = FarmFile.Rows("WebPartProperties", "StorageKey", storageKey);
            foreach (PropertyInfo property in PersonalizableProperties)
            {
                object value = property.GetValue(this, null);
                foreach (DataRow row in rows)
                {
                    string name = (string)row["Name"];
                    if (name == property.Name)
                        value = TypeDescriptor.GetConverter(property.PropertyType).ConvertFromInvariantString((string)row["Value"]);
                    else if (name.StartsWith(property.Name + ".", StringComparison.Ordinal))
                    {
                        PropertyInfo member = property.PropertyType.GetProperty(name.Substring(property.Name.Length + 1));
                        member.SetValue(value, TypeDescriptor.GetConverter(member.PropertyType).ConvertFromInvariantString(row["Value"] as string ?? string.Empty), null);
                    }
                }
                property.SetValue(this, value, null);
            }
        }

        /// <summary>Saves the personalized properties to the farm file.</summary>
        internal void SaveProperties()
        {
            DataTable table = FarmFile.Table("WebPartProperties");
            foreach (DataRow row in FarmFile.Rows("WebPartProperties", "StorageKey", StorageKey))
                row.Delete();
            foreach (PropertyInfo property in PersonalizableProperties)
            {
                object value = property.GetValue(this, null);
                TypeConverter converter = TypeDescriptor.GetConverter(property.PropertyType);
                if (converter.CanConvertFrom(typeof(string)))
                    table.Rows.Add(StorageKey, property.Name, converter.ConvertToInvariantString(value));
                else
                    foreach (PropertyInfo member in property.PropertyType.GetProperties().Where(p => p.CanRead && p.CanWrite))
                        table.Rows.Add(StorageKey, property.Name + "." + member.Name, TypeDescriptor.GetConverter(member.PropertyType).ConvertToInvariantString(member.GetValue(value, null)));
            }
            FarmFile.Save();
        }
    }

    /// <summary>A part of the tool pane that edits the selected web part.</summary>
    public class ToolPart : WebControl, INamingContainer
    {
        public string Title { get; set; }

        public PartChromeState ChromeState { get; set; }

        public ToolPane ParentToolPane { get; set; }

        public bool Wrap { get; set; }

        public virtual void ApplyChanges()
        {
        }

        /// <summary>Makes the child controls while the page initializes, before view state and post data are loaded.</summary>
        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            EnsureChildControls();
        }

        protected virtual void RenderToolPart(HtmlTextWriter output)
        {
        }

        protected override void Render(HtmlTextWriter writer)
        {
            RenderToolPart(writer);
        }
    }

    public class WebPartToolPart : ToolPart
    {
    }

    public class CustomPropertyToolPart : ToolPart
    {
    }

    public class WebPartPageUserException : Exception
    {
        public WebPartPageUserException(string message) : base(message)
        {
        }
    }

    /// <summary>
    /// On a page requested with ToolPaneView=2, shows the selected web part's tool parts; on the
    /// form's post applies them and saves the web part, or shows the message of the one that refused.
    /// </summary>
    public class ToolPane : Control, INamingContainer
    {
        private string _message;

        public WebPart SelectedWebPart { get; private set; }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            if (Page.Request.QueryString["ToolPaneView"] == "2")
            {
                SelectedWebPart = FindWebPart(Page);
                EnsureChildControls();
                Page.LoadComplete += delegate { if (Page.IsPostBack) ApplyChanges(); };
            }
        }

        /// <summary>
        /// Takes the first web part found in the page's control tree, while SharePoint's tool pane
        /// edits the web part the user chose.
        /// </summary>
        private static WebPart FindWebPart(Control control)
        {
            return control as WebPart ?? control.Controls.Cast<Control>().Select(FindWebPart).FirstOrDefault(part => part != null);
        }

        protected override void CreateChildControls()
        {
            if (SelectedWebPart == null)
                return;
            foreach (ToolPart toolPart in SelectedWebPart.GetToolParts())
            {
                toolPart.ParentToolPane = this;
                Controls.Add(toolPart);
            }
            Controls.Add(new Button { ID = "Apply", Text = "Apply" });
        }

        private void ApplyChanges()
        {
            try
            {
                foreach (ToolPart toolPart in Controls.OfType<ToolPart>())
                    toolPart.ApplyChanges();
                SelectedWebPart.SaveProperties();
            }
            catch (WebPartPageUserException exception)
            {
                _message = exception.Message;
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (SelectedWebPart == null)
                return;
            writer.Write("<div class=\"ms-ToolPane\">");
            if (_message != null)
                writer.Write("<div class=\"ms-ToolPaneError\">" + HttpUtility.HtmlEncode(_message) + "</div>");
            RenderChildren(writer);
            writer.Write("</div>");
        }
    }

    public class SPLimitedWebPartManager : IDisposable
    {
        private readonly string _page;

        internal SPLimitedWebPartManager(string page, SPWeb web)
        {
            _page = page;
            Web = web;
        }

        /// <summary>The page's web, opened for this manager: its caller disposes it.</summary>
        public SPWeb Web { get; private set; }

        /// <summary>The page's web parts by storage key.</summary>
        public SPLimitedWebPartCollection WebParts { get { return new SPLimitedWebPartCollection(_page); } }

        /// <summary>
        /// Frees nothing in this stub, unlike SharePoint's manager, whose Dispose releases its
        /// resources.
        /// </summary>
        public void Dispose()
        {
        }
    }

    public class SPLimitedWebPartCollection
    {
        private readonly string _page;

        internal SPLimitedWebPartCollection(string page)
        {
            _page = page;
        }

        public System.Web.UI.WebControls.WebParts.WebPart this[Guid storageKey]
        {
            get
            {
                DataRow row = WebPart.PageRow(_page, "StorageKey", storageKey);
                if (row == null)
                    return null;
                WebPart webPart = (WebPart)Activator.CreateInstance(Type.GetType((string)row["Type"], true));
                webPart.ID = (string)row["ControlId"];
                webPart.LoadProperties(storageKey);
                return webPart;
            }
        }
    }
}
