<%@ Page Language="C#" MasterPageFile="~/_layouts/15/application.master" %>
<%@ Register TagPrefix="SharePoint" Namespace="Microsoft.SharePoint.WebControls" Assembly="Microsoft.SharePoint" %>
<%-- Stand-in for a SharePoint list view page (SharePoint cannot run here). --%>
<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
    <SharePoint:ListView runat="server" />
</asp:Content>
