<%@ Page Language="C#" Inherits="Ribbonisor.Layouts.Ribbonisor.NewForm, Ribbonisor" MasterPageFile="~/_layouts/15/application.master" %>

<asp:Content ContentPlaceHolderID="PlaceHolderAdditionalPageHead" runat="server">
    <script type="text/javascript" src="/_layouts/15/Ribbonisor/jquery.min.js"></script>
</asp:Content>

<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server">
    Ribbonisor: Neuer Button
</asp:Content>

<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
    <table class="ms-formtable">
        <tr><td class="ms-formlabel">Titel *</td><td class="ms-formbody"><asp:TextBox ID="tbTitle" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">Beschreibung</td><td class="ms-formbody"><asp:TextBox ID="tbDescription" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">Symbol 16x16 (URL)</td><td class="ms-formbody"><asp:TextBox ID="tbImage16x16" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">Symbol 32x32 (URL)</td><td class="ms-formbody"><asp:TextBox ID="tbImage32x32" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">Liste</td><td class="ms-formbody"><asp:DropDownList ID="ddlList" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">In Listenansicht anzeigen</td><td class="ms-formbody"><asp:CheckBox ID="cbShowInList" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">Position Listenansicht</td><td class="ms-formbody"><select ID="ddlListPosition" runat="server"></select></td></tr>
        <tr><td class="ms-formlabel">Tab Listenansicht</td><td class="ms-formbody"><asp:TextBox ID="tbTabList" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">Gruppe Listenansicht</td><td class="ms-formbody"><asp:TextBox ID="tbGroupList" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">Sequenz Listenansicht</td><td class="ms-formbody"><asp:TextBox ID="tbSequenceList" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">In Neuformular anzeigen</td><td class="ms-formbody"><asp:CheckBox ID="cbShowInNewForm" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">Position Neuformular</td><td class="ms-formbody"><select ID="ddlNewFormPosition" runat="server"></select></td></tr>
        <tr><td class="ms-formlabel">Tab Neuformular</td><td class="ms-formbody"><asp:TextBox ID="tbTabNewForm" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">Gruppe Neuformular</td><td class="ms-formbody"><asp:TextBox ID="tbGroupNewForm" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">Sequenz Neuformular</td><td class="ms-formbody"><asp:TextBox ID="tbSequenceNewForm" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">In Anzeigeformular anzeigen</td><td class="ms-formbody"><asp:CheckBox ID="cbShowInDispForm" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">Position Anzeigeformular</td><td class="ms-formbody"><select ID="ddlDispFormPosition" runat="server"></select></td></tr>
        <tr><td class="ms-formlabel">Tab Anzeigeformular</td><td class="ms-formbody"><asp:TextBox ID="tbTabDispForm" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">Gruppe Anzeigeformular</td><td class="ms-formbody"><asp:TextBox ID="tbGroupDispForm" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">Sequenz Anzeigeformular</td><td class="ms-formbody"><asp:TextBox ID="tbSequenceDispForm" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">In Bearbeitungsformular anzeigen</td><td class="ms-formbody"><asp:CheckBox ID="cbShowInEditForm" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">Position Bearbeitungsformular</td><td class="ms-formbody"><select ID="ddlEditFormPosition" runat="server"></select></td></tr>
        <tr><td class="ms-formlabel">Tab Bearbeitungsformular</td><td class="ms-formbody"><asp:TextBox ID="tbTabEditForm" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">Gruppe Bearbeitungsformular</td><td class="ms-formbody"><asp:TextBox ID="tbGroupEditForm" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">Sequenz Bearbeitungsformular</td><td class="ms-formbody"><asp:TextBox ID="tbSequenceEditForm" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">Click Funktion *</td><td class="ms-formbody"><asp:TextBox ID="tbClickFunction" runat="server" TextMode="MultiLine" Rows="4" Columns="60" /></td></tr>
        <tr><td class="ms-formlabel">Enabled Funktion *</td><td class="ms-formbody"><asp:TextBox ID="tbEnabledFunction" runat="server" TextMode="MultiLine" Rows="4" Columns="60" /></td></tr>
    </table>
    <asp:Button ID="btnSave" runat="server" Text="Speichern" OnClick="btnSave_Click" />
    <asp:Button ID="btnCancel" runat="server" Text="Abbrechen" />
</asp:Content>
