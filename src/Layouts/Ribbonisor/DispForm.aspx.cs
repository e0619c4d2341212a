/*
 * Shows one item of the list at Globals.listUrlRibbonisor read-only, chosen by the ID query-string
 * parameter, and offers edit, remove and cancel actions. Page_Load first builds the cancel script
 * and registers a custom ribbon tab, then copies the item's fields into labels, checkboxes and
 * images. Each of the tab's three ribbon commands runs script that clicks one of the page's
 * ASP.NET buttons, so ribbon actions and button clicks share one path. Edit redirects to
 * EditForm.aspx, passing the request's ID, IsDlg and Source on. Remove deletes the item and then
 * runs the same script as cancel, which either navigates away or closes the dialog.
 */
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.Web.CommandUI;
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Xml;

namespace Ribbonisor.Layouts.Ribbonisor
{
    public class DispForm : LayoutsPageBase
    {
        /// <summary>
        /// These fields are the controls declared in the page markup; ASP.NET assigns them by
        /// matching control IDs, so renaming a field means renaming the control in the .aspx as
        /// well.
        /// </summary>
        protected Label labTitle;
        protected Label labDescription;
        protected System.Web.UI.WebControls.Image image16x16;
        protected System.Web.UI.WebControls.Image image32x32;
        protected Label labListName;
        protected CheckBox cbShowInList;
        protected Label labListPosition;
        protected Label labTabList;
        protected Label labGroupList;
        protected Label labSequenceList;
        protected CheckBox cbShowInNewForm;
        protected Label labNewFormPosition;
        protected Label labTabNewForm;
        protected Label labGroupNewForm;
        protected Label labSequenceNewForm;
        protected CheckBox cbShowInDispForm;
        protected Label labDispFormPosition;
        protected Label labTabDispForm;
        protected Label labGroupDispForm;
        protected Label labSequenceDispForm;
        protected CheckBox cbShowInEditForm;
        protected Label labPositionEditForm;
        protected Label labTabEditForm;
        protected Label labGroupEditForm;
        protected Label labSequenceEditForm;
        protected Label labClickFunction;
        protected Label labEnabledFunction;
        /// <summary>
        /// The three buttons are the targets of the ribbon commands: AddRibbonEvents builds script
        /// that clicks them by their ClientID.
        /// </summary>
        protected System.Web.UI.WebControls.Button btnRemove;
        protected System.Web.UI.WebControls.Button btnEdit;
        protected System.Web.UI.WebControls.Button btnCancel;

        /// <summary>
        /// Runs on every request, postbacks included, so the ribbon is registered and the fields
        /// are reloaded each time.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            btnCancel.OnClientClick = GetCancelMethod();
            AddRibbon(this.Page);

            // Without an ID the value is -1, nothing is loaded, and the controls keep their markup
            // defaults; an ID that is not an integer makes int.Parse throw.
            int id = Request.QueryString["ID"] != null ? int.Parse(Request.QueryString["ID"]) : -1;
            if (id >= 0)
            {
                
                // The list URL is the current web's URL joined with Globals.listUrlRibbonisor;
                // GetItemById throws when no item has that ID.
                SPList oList = SPContext.Current.Web.GetList(SPUtility.ConcatUrls(SPContext.Current.Web.Url, Globals.listUrlRibbonisor));
                SPListItem oRibbon = oList.GetItemById(id);
                // Each text field follows the same rule: a null field value becomes an empty
                // string, anything else is shown via ToString.
                labTitle.Text = oRibbon[Globals.cnTitle] != null ? oRibbon[Globals.cnTitle].ToString() : "";
                labDescription.Text = oRibbon[Globals.cnDescription] != null ? oRibbon[Globals.cnDescription].ToString() : "";
                // An empty or whitespace-only image URL falls back to the bundled Ribbonisor icon
                // of the matching size.
                image16x16.ImageUrl = oRibbon[Globals.cnImage16x16] != null && !String.IsNullOrWhiteSpace(oRibbon[Globals.cnImage16x16].ToString()) ? oRibbon[Globals.cnImage16x16].ToString() : "/_layouts/15/images/Ribbonisor/ribbonisor_16.png";
                image32x32.ImageUrl = oRibbon[Globals.cnImage32x32] != null && !String.IsNullOrWhiteSpace(oRibbon[Globals.cnImage32x32].ToString()) ? oRibbon[Globals.cnImage32x32].ToString() : "/_layouts/15/images/Ribbonisor/ribbonisor_32.png";
                labListName.Text = oRibbon[Globals.cnListName] != null ? oRibbon[Globals.cnListName].ToString() : "";
                // A null field leaves the box unchecked; otherwise the field's string form must
                // parse as a bool ("True"/"False") or bool.Parse throws.
                cbShowInList.Checked = oRibbon[Globals.cnShowInList] != null ? bool.Parse(oRibbon[Globals.cnShowInList].ToString()) : false;
                labListPosition.Text = oRibbon[Globals.cnPositionList] != null ? oRibbon[Globals.cnPositionList].ToString() : "";
                labTabList.Text = oRibbon[Globals.cnTabList] != null ? oRibbon[Globals.cnTabList].ToString() : "";
                labGroupList.Text = oRibbon[Globals.cnGroupList] != null ? oRibbon[Globals.cnGroupList].ToString() : "";
                labSequenceList.Text = oRibbon[Globals.cnSequenceList] != null ? oRibbon[Globals.cnSequenceList].ToString() : "";
                cbShowInNewForm.Checked = oRibbon[Globals.cnShowInNewForm] != null ? bool.Parse(oRibbon[Globals.cnShowInNewForm].ToString()) : false;
                labNewFormPosition.Text = oRibbon[Globals.cnPositionNewForm] != null ? oRibbon[Globals.cnPositionNewForm].ToString() : "";
                labTabNewForm.Text = oRibbon[Globals.cnTabNewForm] != null ? oRibbon[Globals.cnTabNewForm].ToString() : "";
                labGroupNewForm.Text = oRibbon[Globals.cnGroupNewForm] != null ? oRibbon[Globals.cnGroupNewForm].ToString() : "";
                labSequenceNewForm.Text = oRibbon[Globals.cnSequenceNewForm] != null ? oRibbon[Globals.cnSequenceNewForm].ToString() : "";
                cbShowInDispForm.Checked = oRibbon[Globals.cnShowInDispForm] != null ? bool.Parse(oRibbon[Globals.cnShowInDispForm].ToString()) : false;
                labDispFormPosition.Text = oRibbon[Globals.cnPositionDispForm] != null ? oRibbon[Globals.cnPositionDispForm].ToString() : "";
                labTabDispForm.Text = oRibbon[Globals.cnTabDispForm] != null ? oRibbon[Globals.cnTabDispForm].ToString() : "";
                labGroupDispForm.Text = oRibbon[Globals.cnGroupDispForm] != null ? oRibbon[Globals.cnGroupDispForm].ToString() : "";
                labSequenceDispForm.Text = oRibbon[Globals.cnSequenceDispForm] != null ? oRibbon[Globals.cnSequenceDispForm].ToString() : "";
                cbShowInEditForm.Checked = oRibbon[Globals.cnShowInEditForm] != null ? bool.Parse(oRibbon[Globals.cnShowInEditForm].ToString()) : false;
                labPositionEditForm.Text = oRibbon[Globals.cnPositionEditForm] != null ? oRibbon[Globals.cnPositionEditForm].ToString() : "";
                labTabEditForm.Text = oRibbon[Globals.cnTabEditForm] != null ? oRibbon[Globals.cnTabEditForm].ToString() : "";
                labGroupEditForm.Text = oRibbon[Globals.cnGroupEditForm] != null ? oRibbon[Globals.cnGroupEditForm].ToString() : "";
                labSequenceEditForm.Text = oRibbon[Globals.cnSequenceEditForm] != null ? oRibbon[Globals.cnSequenceEditForm].ToString() : "";
                labClickFunction.Text = oRibbon[Globals.cnClickFunktion] != null ? oRibbon[Globals.cnClickFunktion].ToString() : "";
                labEnabledFunction.Text = oRibbon[Globals.cnEnableFunktion] != null ? oRibbon[Globals.cnEnableFunktion].ToString() : "";
                
            }
            


        }

        /// <summary>
        /// Returns client script, not a URL; it serves both as the cancel button's OnClientClick
        /// and as the startup script after a removal. If the context has no list, or the list opens
        /// form pages by navigation, the script navigates with STSNavigate. Otherwise it closes the
        /// surrounding dialog. Both variants end with "return false" so a button click does not
        /// post back.
        /// </summary>
        public string GetCancelMethod()
        {
            if (SPContext.Current.List == null || SPContext.Current.List.NavigateForFormsPages)
            {
                // Without a list in context the target is the web's own URL, otherwise the list's
                // default view.
                string defaultSource = SPContext.Current.List != null ? SPContext.Current.List.DefaultViewUrl : SPContext.Current.Web.Url;
                string cancelSource = Request.QueryString["Source"] != null ? GetSourceUrl(Request.QueryString["Source"], defaultSource) : defaultSource;
                // The URL is encoded so it can sit inside the single-quoted JavaScript string
                // literal.
                return "STSNavigate('" + SPHttpUtility.EcmaScriptStringLiteralEncode(cancelSource) + "');return false;";
            }
            else
            {
                // The close runs in a zero-delay timeout, so it happens after the click handler
                // has returned.
                return "setTimeout(function(){window.frameElement.cancelPopUp();}, 0);return false;";
            }
        }

        /// <summary>
        /// Resolves source against the web URL, so relative paths work. It returns the absolute URL
        /// only for http or https targets on the same host as the web, compared case-insensitively.
        /// Anything else, such as another host, another scheme or an unparsable string, yields
        /// fallback.
        /// </summary>
        private string GetSourceUrl(string source, string fallback)
        {
            Uri baseUri = new Uri(SPContext.Current.Web.Url);
            Uri target;
            if (!String.IsNullOrWhiteSpace(source)
                && Uri.TryCreate(baseUri, source, out target)
                && (target.Scheme == Uri.UriSchemeHttp || target.Scheme == Uri.UriSchemeHttps)
                && String.Equals(target.Host, baseUri.Host, StringComparison.OrdinalIgnoreCase))
            {
                return target.AbsoluteUri;
            }
            return fallback;
        }

        /// <summary>
        /// Returns the ribbon XML for the tab Ribbon.RSTabAnzeigen. Its Command names must match
        /// the SPRibbonCommand IDs in AddRibbonEvents. Its TemplateAlias values cust1 to cust3 must
        /// match the ControlRef entries in CreateContextualTabTemplate. Both MaxSize and Scale
        /// point at the layout title OneLargeTwoMedium defined there, so the group always renders
        /// in that one layout.
        /// </summary>
        private string CreateMainTab()
        {
            return @"
                <Tab
                    Id=""Ribbon.RSTabAnzeigen""
                    Title=""Anzeigen""
                    Description=""Anzeigemenü""
                    Sequence=""1105"">
                <Scaling
                    Id=""Ribbon.RSTabAnzeigen.Scaling"">
                    <MaxSize
                    Id=""Ribbon.RSTabAnzeigen.MaxSize.ActionGrp""
                    GroupId=""Ribbon.RSTabAnzeigen.ActionGrp""
                    Size=""OneLargeTwoMedium""/>
                    <Scale
                    Id=""Ribbon.RSTabAnzeigen.Scaling.CustomTabScaling""
                    GroupId=""Ribbon.RSTabAnzeigen.ActionGrp""
                    Size=""OneLargeTwoMedium"" />
                </Scaling>
                <Groups Id=""Ribbon.RSTabAnzeigen.Groups"">
                    <Group
                        Id=""Ribbon.RSTabAnzeigen.ActionGrp""
                        Description=""""
                        Title=""Verwalten""
                        Sequence=""52""
                        Template=""Ribbon.Templates.ActionGrp"">
                    <Controls Id=""Ribbon.RSTabAnzeigen.ActionGrp.Controls"">
                        <Button
                            Id=""Ribbon.RSTabAnzeigen.ActionGrp.RibbonisorApp.Edit""
                            Sequence=""1""
                            Description=""Bearbeiten Sie die Button Konfiguration""
                            Command=""RibbonisorApp.Edit.Click""
                            Image32by32=""/_layouts/15/images/Ribbonisor/edit_32.png""
                            LabelText=""Element bearbeiten""
                            TemplateAlias=""cust1""/>
                        <Button
                            Id=""Ribbon.RSTabAnzeigen.ActionGrp.RibbonisorApp.Cancel""
                            Sequence=""2""
                            Description=""Bricht den Dialog ab""
                            Command=""RibbonisorApp.Cancel.Click""
                            Image32by32=""/_layouts/15/images/Ribbonisor/close_32.png""
                            LabelText=""Abbrechen""
                            TemplateAlias=""cust2""/>
                        <Button
                            Id=""Ribbon.RSTabAnzeigen.ActionGrp.RibbonisorApp.Remove""
                            Sequence=""3""
                            Description=""Löscht das Element""
                            Command=""RibbonisorApp.Remove.Click""
                            Image32by32=""/_layouts/15/images/Ribbonisor/delete_32.png""
                            LabelText=""Element löschen""
                            TemplateAlias=""cust3""/>
                        </Controls>
                        </Group>
                    </Groups>
                    </Tab>";
        }

        /// <summary>
        /// Defines the group template Ribbon.Templates.ActionGrp that the tab's group uses: one row
        /// with three large controls, filled from the aliases cust1, cust2 and cust3.
        /// </summary>
        private string CreateContextualTabTemplate()
        {
            return @"
                <GroupTemplate Id=""Ribbon.Templates.ActionGrp"">
                    <Layout Title=""OneLargeTwoMedium"" LayoutTitle=""OneLargeTwoMedium"">
                        <Section Alignment=""Top"" Type=""OneRow"">
                            <Row>
                                <ControlRef DisplayMode=""Large"" TemplateAlias=""cust1"" />
                                <ControlRef DisplayMode=""Large"" TemplateAlias=""cust2"" />
                                <ControlRef DisplayMode=""Large"" TemplateAlias=""cust3"" />
                            </Row>
                        </Section>
                    </Layout>
                </GroupTemplate>";
        }



        /// <summary>
        /// Registers the tab and its template as ribbon extensions, then shows the tab. The command
        /// script registration runs even when the page has no ribbon.
        /// </summary>
        public void AddRibbon(Page page)
        {
            SPRibbon ribbon = SPRibbon.GetCurrent(page);
            if (ribbon != null)
            {

                XmlDocument tabXmlDoc = new XmlDocument();
                tabXmlDoc.LoadXml(CreateMainTab());
                // FirstChild is the Tab element, because XmlDocument drops the whitespace before
                // the root element by default.
                ribbon.RegisterDataExtension(tabXmlDoc.FirstChild, "Ribbon.Tabs._children");


                XmlDocument templateTabXmlDoc = new XmlDocument();
                templateTabXmlDoc.LoadXml(CreateContextualTabTemplate());
                ribbon.RegisterDataExtension(templateTabXmlDoc.FirstChild, "Ribbon.Templates._children");

                // Forces the ribbon open and visible so the custom tab is shown without a user
                // action.
                ribbon.Minimized = false;
                ribbon.CommandUIVisible = true;
                if (!ribbon.IsTabAvailable("Ribbon.RSTabAnzeigen"))
                {
                    ribbon.MakeTabAvailable("Ribbon.RSTabAnzeigen");
                }
                // Selects the custom tab initially; it must be made available first.
                ribbon.InitialTabId = "Ribbon.RSTabAnzeigen";

            }

            AddRibbonEvents(page);
        }

        private void AddRibbonEvents(Page page)
        {

            // The ribbon scripts are loaded after the UI, ahead of the command handlers registered
            // below.
            ScriptLink.RegisterScriptAfterUI(page, "CUI.js", false, true);
            ScriptLink.RegisterScriptAfterUI(page, "SP.Ribbon.js", false, true);


            List<IRibbonCommand> commands = new List<IRibbonCommand>();
            // Each handler clicks the matching button, so Edit and Remove post back to their
            // server handlers. Cancel runs the button's OnClientClick, whose "return false"
            // prevents a postback. The enabled expression "true" keeps all three commands enabled.
            commands.Add(new SPRibbonCommand("RibbonisorApp.Edit.Click", "document.getElementById('"+ btnEdit.ClientID + "').click();", "true"));
            commands.Add(new SPRibbonCommand("RibbonisorApp.Cancel.Click", "document.getElementById('" + btnCancel.ClientID + "').click();", "true"));
            commands.Add(new SPRibbonCommand("RibbonisorApp.Remove.Click", "document.getElementById('" + btnRemove.ClientID + "').click();", "true"));

          

            SPRibbonScriptManager manager = new SPRibbonScriptManager();
            // RegisterInitializeFunction is not public, so it is found by reflection and invoked
            // on the manager. It receives the page, the function name, the page component script
            // path, a flag and the initialize call.
            MethodInfo method = typeof(SPRibbonScriptManager).GetMethod("RegisterInitializeFunction", BindingFlags.NonPublic | BindingFlags.Instance);
            method.Invoke(manager, new object[]
            {
                page,
                "InitPageComponent",
                "/_layouts/15/Ribbonisor/ApplicationPageComponent.js",
                false,
                "RibbonisorApp.PageComponent.initialize()"
            });


            // The same command list goes into all three registrations, so the command IDs they
            // expose stay consistent.
            manager.RegisterGetCommandsFunction(page, "getGlobalCommands", commands);

            manager.RegisterCommandEnabledFunction(page, "commandEnabled", commands);

            manager.RegisterHandleCommandFunction(page, "handleCommand", commands);

        }

        /// <summary>
        /// Deletes the item named by the ID query-string parameter. A startup script then runs the
        /// cancel script once the document is ready, so the user leaves a display page whose item
        /// no longer exists.
        /// </summary>
        protected void btnRemove_Click(object sender, EventArgs e)
        {
            SPList oList = SPContext.Current.Web.GetList(SPUtility.ConcatUrls(SPContext.Current.Web.Url, Globals.listUrlRibbonisor));
            oList.Items.DeleteItemById(int.Parse(Request.QueryString["ID"].ToString()));
            oList.Update();
            // The script uses jQuery's $(document).ready to delay the cancel script.
            ClientScript.RegisterStartupScript(this.Page.GetType(), "FinishSave", "$(document).ready(function(){" + GetCancelMethod() + "});", true);
        }

        /// <summary>
        /// Passes ID, IsDlg and Source to EditForm.aspx so the edit form opens the same item in the
        /// same dialog mode, with the same return target. Missing or blank parameters are left out,
        /// and values are URL-encoded.
        /// </summary>
        protected void btnEdit_Click(object sender, EventArgs e)
        {
            var parameter = new string[] { "ID", "IsDlg", "Source"};
            string url = "";
            foreach (string p in parameter)
            {
                if (Request.QueryString[p] != null && !String.IsNullOrWhiteSpace(Request.QueryString[p]))
                {
                    string value = HttpUtility.UrlEncode(Request.QueryString[p]);
                    // The first parameter added gets "?" and later ones "&"; e.g. ID=5, no IsDlg
                    // and Source=/x give "?ID=5&Source=%2fx".
                    url += !String.IsNullOrWhiteSpace(url) ? "&" + p + "=" + value : "?" + p + "=" + value;
                }
            }

            // The edit form is addressed under the current web's _layouts/15 path.
            string destUrl = SPContext.Current.Web.Url + "/_layouts/15/Ribbonisor/EditForm.aspx" + url;
            SPUtility.Redirect(destUrl, SPRedirectFlags.Default, this.Context);

        }

      
    }
}
