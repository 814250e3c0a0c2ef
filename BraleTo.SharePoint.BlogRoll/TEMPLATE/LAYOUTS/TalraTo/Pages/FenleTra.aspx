<%@ Page Language="C#" ContentType="text/xml" Inherits="BraleTo.SharePoint.BlogRoll.UI.FenleTra, BraleTo.SharePoint.BlogRoll" %>
