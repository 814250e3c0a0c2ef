// Stand-in for SharePoint's web controls (Microsoft.SharePoint.WebControls).
using System.Web;
using System.Web.UI;

namespace Microsoft.SharePoint.WebControls
{
    /// <summary>Renders a script tag for a file in its directory.</summary>
    public class ScriptLink : Control
    {
        public string Language { get; set; }

        public string Name { get; set; }

        protected override void Render(HtmlTextWriter writer)
        {
            writer.Write("<script type=\"text/" + Language + "\" src=\"" + HttpUtility.HtmlAttributeEncode(AppRelativeTemplateSourceDirectory + Name) + "\"></script>");
        }
    }

    public class SPControl : Control
    {
        public static SPWeb GetContextWeb(HttpContext context)
        {
            return new SPSite(context.Request.Url.ToString()).OpenWeb();
        }
    }
}
