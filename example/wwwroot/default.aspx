<%@ Page Language="C#" %>
<%@ Register TagPrefix="BlogRoll" Namespace="BraleTo.SharePoint.BlogRoll.UI" Assembly="BraleTo.SharePoint.BlogRoll" %>
<%@ Register TagPrefix="WebPartPages" Namespace="Microsoft.SharePoint.WebPartPages" Assembly="Microsoft.SharePoint" %>
<html>
<head runat="server">
    <title>Blog Roll</title>
</head>
<body>
    <form id="form1" runat="server">
        <BlogRoll:BlogRollWebPart ID="BlogRoll1" runat="server" />
        <WebPartPages:ToolPane ID="ToolPane" runat="server" />
    </form>
</body>
</html>
