<%@ Page Language="C#" MasterPageFile="~/_layouts/15/application.master" %>
<%-- Stand-in for a SharePoint list form page (SharePoint cannot run here). --%>
<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server">
    Aufgaben: Neues Element
</asp:Content>
