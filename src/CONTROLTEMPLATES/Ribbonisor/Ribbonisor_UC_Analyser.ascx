<%@ Control Language="C#" Inherits="Ribbonisor.CONTROLTEMPLATES.Ribbonisor.PageAnalyser, Ribbonisor" %>
<asp:Literal ID="litRibbonCommands" runat="server" />
<asp:Literal ID="litEnableCommands" runat="server" />
