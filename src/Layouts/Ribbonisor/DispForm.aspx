<%@ Page Language="C#" Inherits="Ribbonisor.Layouts.Ribbonisor.DispForm, Ribbonisor" MasterPageFile="~/_layouts/15/application.master" %>

<asp:Content ContentPlaceHolderID="PlaceHolderAdditionalPageHead" runat="server">
    <script type="text/javascript" src="/_layouts/15/Ribbonisor/jquery.min.js"></script>
</asp:Content>

<asp:Content ContentPlaceHolderID="PlaceHolderPageTitleInTitleArea" runat="server">
    Ribbonisor: Button anzeigen
</asp:Content>

<asp:Content ContentPlaceHolderID="PlaceHolderMain" runat="server">
    <table class="ms-formtable">
        <tr><td class="ms-formlabel">Titel</td><td class="ms-formbody"><asp:Label ID="labTitle" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">Beschreibung</td><td class="ms-formbody"><asp:Label ID="labDescription" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">Symbol 16x16</td><td class="ms-formbody"><asp:Image ID="image16x16" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">Symbol 32x32</td><td class="ms-formbody"><asp:Image ID="image32x32" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">Liste</td><td class="ms-formbody"><asp:Label ID="labListName" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">In Listenansicht anzeigen</td><td class="ms-formbody"><asp:CheckBox ID="cbShowInList" runat="server" Enabled="false" /></td></tr>
        <tr><td class="ms-formlabel">Position Listenansicht</td><td class="ms-formbody"><asp:Label ID="labListPosition" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">Tab Listenansicht</td><td class="ms-formbody"><asp:Label ID="labTabList" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">Gruppe Listenansicht</td><td class="ms-formbody"><asp:Label ID="labGroupList" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">Sequenz Listenansicht</td><td class="ms-formbody"><asp:Label ID="labSequenceList" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">In Neuformular anzeigen</td><td class="ms-formbody"><asp:CheckBox ID="cbShowInNewForm" runat="server" Enabled="false" /></td></tr>
        <tr><td class="ms-formlabel">Position Neuformular</td><td class="ms-formbody"><asp:Label ID="labNewFormPosition" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">Tab Neuformular</td><td class="ms-formbody"><asp:Label ID="labTabNewForm" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">Gruppe Neuformular</td><td class="ms-formbody"><asp:Label ID="labGroupNewForm" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">Sequenz Neuformular</td><td class="ms-formbody"><asp:Label ID="labSequenceNewForm" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">In Anzeigeformular anzeigen</td><td class="ms-formbody"><asp:CheckBox ID="cbShowInDispForm" runat="server" Enabled="false" /></td></tr>
        <tr><td class="ms-formlabel">Position Anzeigeformular</td><td class="ms-formbody"><asp:Label ID="labDispFormPosition" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">Tab Anzeigeformular</td><td class="ms-formbody"><asp:Label ID="labTabDispForm" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">Gruppe Anzeigeformular</td><td class="ms-formbody"><asp:Label ID="labGroupDispForm" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">Sequenz Anzeigeformular</td><td class="ms-formbody"><asp:Label ID="labSequenceDispForm" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">In Bearbeitungsformular anzeigen</td><td class="ms-formbody"><asp:CheckBox ID="cbShowInEditForm" runat="server" Enabled="false" /></td></tr>
        <tr><td class="ms-formlabel">Position Bearbeitungsformular</td><td class="ms-formbody"><asp:Label ID="labPositionEditForm" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">Tab Bearbeitungsformular</td><td class="ms-formbody"><asp:Label ID="labTabEditForm" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">Gruppe Bearbeitungsformular</td><td class="ms-formbody"><asp:Label ID="labGroupEditForm" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">Sequenz Bearbeitungsformular</td><td class="ms-formbody"><asp:Label ID="labSequenceEditForm" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">Click Funktion</td><td class="ms-formbody"><asp:Label ID="labClickFunction" runat="server" /></td></tr>
        <tr><td class="ms-formlabel">Enabled Funktion</td><td class="ms-formbody"><asp:Label ID="labEnabledFunction" runat="server" /></td></tr>
    </table>
    <asp:Button ID="btnEdit" runat="server" Text="Element bearbeiten" OnClick="btnEdit_Click" />
    <asp:Button ID="btnRemove" runat="server" Text="Element löschen" OnClick="btnRemove_Click" />
    <asp:Button ID="btnCancel" runat="server" Text="Abbrechen" />
</asp:Content>
