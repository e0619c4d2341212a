/*
 * Creates one item in a configuration list, describing a custom ribbon button: its images, the
 * target list, and where it is placed on the list view and on the new, display and edit forms. On
 * the first request the target-list dropdown is filled from the web's lists, and the four position
 * selects are filled from choice fields of the configuration list. On every request the page also
 * registers its own ribbon tab, whose Save and Cancel commands click the server buttons from
 * script. Saving validates the required fields, writes the item and then runs the same leave-page
 * script that Cancel uses. Validation messages and exceptions appear as status messages, and the
 * form stays open.
 */
using System;
using System.Collections.Generic;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Xml;
using Microsoft.SharePoint;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;

namespace Ribbonisor.Layouts.Ribbonisor
{
    /// <summary>
    /// ASP.NET binds the protected fields below to the markup controls with the same IDs, so
    /// renaming a field also means renaming its control ID.
    /// </summary>
    public class NewForm : LayoutsPageBase
    {
        protected TextBox tbTitle;
        protected TextBox tbDescription;
        protected TextBox tbImage16x16;
        protected TextBox tbImage32x32;
        /// <summary>
        /// Holds the titles of the web's lists, and the selected text is stored as the target list
        /// name.
        /// </summary>
        protected DropDownList ddlList;
        /// <summary>
        /// Each of the four placements (list view, new, display and edit form) has the same five
        /// controls: a show checkbox, a position select, and tab, group and sequence boxes, which
        /// Validate and btnSave_Click treat alike.
        /// </summary>
        protected CheckBox cbShowInList;
        /// <summary>
        /// An HtmlSelect, so the chosen option is read through Value, not SelectedValue.
        /// </summary>
        protected HtmlSelect ddlListPosition;
        protected TextBox tbTabList;
        protected TextBox tbGroupList;
        protected TextBox tbSequenceList;
        protected CheckBox cbShowInNewForm;
        protected HtmlSelect ddlNewFormPosition;
        protected TextBox tbTabNewForm;
        protected TextBox tbGroupNewForm;
        protected TextBox tbSequenceNewForm;
        protected CheckBox cbShowInDispForm;
        protected HtmlSelect ddlDispFormPosition;
        protected TextBox tbTabDispForm;
        protected TextBox tbGroupDispForm;
        protected TextBox tbSequenceDispForm;
        protected CheckBox cbShowInEditForm;
        protected HtmlSelect ddlEditFormPosition;
        protected TextBox tbTabEditForm;
        protected TextBox tbGroupEditForm;
        protected TextBox tbSequenceEditForm;
        /// <summary>
        /// The click and enabled function names are stored as entered, and Validate always requires
        /// both.
        /// </summary>
        protected TextBox tbClickFunction;
        protected TextBox tbEnabledFunction;
        /// <summary>
        /// Posts back when clicked directly or when the ribbon Save command clicks it from script.
        /// </summary>
        protected Button btnSave;
        protected Button btnCancel;

        /// <summary>
        /// Runs on every request, including postbacks. The dropdowns are filled on the first request
        /// only, as view state keeps their items; the ribbon is registered again each time, which the
        /// ribbon needs on every render.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            //Init
            if (!IsPostBack)
            {
                // Skips hidden lists and application lists, and adds each title as both item text
                // and value, so a list is identified by its title rather than an ID or URL.
                foreach (SPList list in SPContext.Current.Web.Lists)
                {
                    if(!list.Hidden && !list.IsApplicationList)
                        ddlList.Items.Add(list.Title);
                }
                // The configuration list is found by URL under the current web, so the page works
                // only on a web that holds it.
                SPList sharepointList = SPContext.Current.Web.GetList(SPUrlUtility.CombineUrl(SPContext.Current.Web.Url, Globals.listUrlRibbonisor));
                // Fields are looked up by fixed ID and cast, so each ID must refer to a choice
                // field on this list, or the indexer or the cast throws.
                SPFieldChoice field = (SPFieldChoice)sharepointList.Fields[new Guid("{fe33d438-0980-4e31-995e-85561235f528}")];
                // Options keep the order in which the choice field defines its choices.
                foreach (string choice in field.Choices)
                    ddlListPosition.Items.Add(choice);

                // The same pattern is used for the new-form position.
                field = (SPFieldChoice)sharepointList.Fields[new Guid("{00EDF02D-3E88-4A55-909B-6794B72020FB}")];
                foreach (string choice in field.Choices)
                    ddlNewFormPosition.Items.Add(choice);

                field = (SPFieldChoice)sharepointList.Fields[new Guid("{1DFE3020-BAAB-4F37-9526-63551AB210CC}")];
                foreach (string choice in field.Choices)
                    ddlDispFormPosition.Items.Add(choice);

                field = (SPFieldChoice)sharepointList.Fields[new Guid("{FA0ED162-0A04-4DDB-B76B-3778ECE17EE2}")];
                foreach (string choice in field.Choices)
                    ddlEditFormPosition.Items.Add(choice);
            }

            // In the navigation case the script ends with return false, which stops the Cancel
            // button from posting back.
            btnCancel.OnClientClick = GetCancelMethod();
            // Registration uses the ClientIDs of btnSave and btnCancel, which are already set from
            // the markup by Page_Load.
            AddRibbon(Page);
        }

        /// <summary>
        /// Builds the client script that leaves the form. When there is no list context, or the
        /// list opens forms as full pages, it navigates to the Source query parameter when SharePoint
        /// accepts it as a redirect target, falling back to the list's default view and then to the
        /// web URL. Otherwise the page is assumed to run in a dialog, and the parent window is
        /// reloaded.
        /// </summary>
        public string GetCancelMethod()
        {
            if (SPContext.Current.List == null || SPContext.Current.List.NavigateForFormsPages)
            {
                string source;
                // The first argument is the fallback used when Source is absent or not accepted.
                // For example, with no Source parameter and a list whose default view is
                // /Lists/A/AllItems.aspx, source becomes that view URL.
                SPUtility.DetermineRedirectUrl(SPContext.Current.List != null ? SPContext.Current.List.DefaultViewUrl : SPContext.Current.Web.Url, SPRedirectFlags.UseSource, Context, null, out source);
                // Encoding the URL as an ECMAScript string literal stops quotes or backslashes in
                // it from ending the quoted argument early.
                return string.Format("STSNavigate('{0}');return false;", SPHttpUtility.EcmaScriptStringLiteralEncode(source));
            }
            return "window.parent.location.reload();";
        }

        /// <summary>
        /// Runs on the Save postback, whether from the button itself or from the ribbon Save
        /// command. On any failure the page re-renders with the entered values still in place.
        /// </summary>
        protected void btnSave_Click(object sender, EventArgs e)
        {
            try
            {
                string errorMsg;
                if (Validate(out errorMsg))
                {
                    // The list is opened again because fields from Page_Load are not kept: each
                    // request gets a new page instance.
                    SPList sharepointList = SPContext.Current.Web.GetList(SPUtility.ConcatUrls(SPContext.Current.Web.Url, Globals.listUrlRibbonisor));

                    // Add creates the item in memory only, and nothing reaches the list until
                    // Update.
                    SPListItem item = sharepointList.Items.Add();
                    item[Globals.cnTitle] = tbTitle.Text;
                    item[Globals.cnDescription] = tbDescription.Text;
                    item[Globals.cnImage16x16] = tbImage16x16.Text;
                    item[Globals.cnImage32x32] = tbImage32x32.Text;

                    // DropDownList.Text returns the selected value, which equals the list title
                    // added in Page_Load.
                    item[Globals.cnListName] = ddlList.Text;
                    // Checkbox states are stored as booleans, and a placement's tab, group and
                    // sequence are saved even when its checkbox is off.
                    item[Globals.cnShowInList] = cbShowInList.Checked;
                    // The stored value is the choice text, taken from the same choice field that
                    // filled this select.
                    item[Globals.cnPositionList] = ddlListPosition.Value;
                    item[Globals.cnTabList] = tbTabList.Text;
                    item[Globals.cnGroupList] = tbGroupList.Text;
                    // Sequence is stored as text exactly as typed, and Validate checks only that
                    // it is not blank.
                    item[Globals.cnSequenceList] = tbSequenceList.Text;

                    item[Globals.cnShowInNewForm] = cbShowInNewForm.Checked;
                    item[Globals.cnPositionNewForm] = ddlNewFormPosition.Value;
                    item[Globals.cnTabNewForm] = tbTabNewForm.Text;
                    item[Globals.cnGroupNewForm] = tbGroupNewForm.Text;
                    item[Globals.cnSequenceNewForm] = tbSequenceNewForm.Text;

                    item[Globals.cnShowInDispForm] = cbShowInDispForm.Checked;
                    item[Globals.cnPositionDispForm] = ddlDispFormPosition.Value;
                    item[Globals.cnTabDispForm] = tbTabDispForm.Text;
                    item[Globals.cnGroupDispForm] = tbGroupDispForm.Text;
                    item[Globals.cnSequenceDispForm] = tbSequenceDispForm.Text;

                    item[Globals.cnShowInEditForm] = cbShowInEditForm.Checked;
                    item[Globals.cnPositionEditForm] = ddlEditFormPosition.Value;
                    item[Globals.cnTabEditForm] = tbTabEditForm.Text;
                    item[Globals.cnGroupEditForm] = tbGroupEditForm.Text;
                    item[Globals.cnSequenceEditForm] = tbSequenceEditForm.Text;

                    item[Globals.cnClickFunktion] = tbClickFunction.Text;
                    item[Globals.cnEnableFunktion] = tbEnabledFunction.Text;

                    // Update writes the item. If it throws, control goes to the catch, no leave
                    // script is registered and the user stays on the form.
                    item.Update();
                    // The leave script is wrapped in jQuery's document-ready handler, so it runs
                    // only if the page loads jQuery. A successful save then leaves the page the
                    // same way Cancel does.
                    ClientScript.RegisterStartupScript(Page.GetType(), "FinishSave", "$(document).ready(function(){" + GetCancelMethod() + "});", true);
                }
                else
                    Globals.AddStatusmessageToPage(Page, "Hinweis", "Bitte füllen Sie die Pflichtfelder aus.<br />" + errorMsg, StatusTone.Warning);
            }
            catch (Exception ex)
            {
                // Any exception ends here, such as a missing list or field or a failed Update, and
                // only its message is shown.
                Globals.AddStatusmessageToPage(Page, "Fehler", ex.Message, StatusTone.Error);
            }

        }

        /// <summary>
        /// Checks every rule instead of stopping at the first failure, so the message names each
        /// missing field. The order is title, click function and enabled function, then list view,
        /// new, display and edit form settings. Returns false if any field is missing.
        /// </summary>
        private bool Validate(out string errorMsg)
        {
            bool retVal = true;
            errorMsg = "";

            // IsNullOrWhiteSpace treats a title of only spaces as missing.
            if (string.IsNullOrWhiteSpace(tbTitle.Text))
            {
                // The first entry gets no leading break. Two missing fields give
                // "&bull;&nbsp;Titel<br />&bull;&nbsp;Click Funktion".
                errorMsg += string.IsNullOrWhiteSpace(errorMsg) ? "&bull;&nbsp;Titel" : "<br />&bull;&nbsp;Titel";
                retVal = false;
            }

            if (string.IsNullOrWhiteSpace(tbClickFunction.Text))
            {
                errorMsg += string.IsNullOrWhiteSpace(errorMsg) ? "&bull;&nbsp;Click Funktion" : "<br />&bull;&nbsp;Click Funktion";
                retVal = false;
            }

            if (string.IsNullOrWhiteSpace(tbEnabledFunction.Text))
            {
                errorMsg += string.IsNullOrWhiteSpace(errorMsg) ? "&bull;&nbsp;Enabled Funktion" : "<br />&bull;&nbsp;Enabled Funktion";
                retVal = false;
            }

            // A placement's fields are required only when its checkbox is on, and then its
            // sequence is always required.
            if (cbShowInList.Checked)
            {
                if (string.IsNullOrWhiteSpace(tbSequenceList.Text))
                {
                    errorMsg += string.IsNullOrWhiteSpace(errorMsg) ? "&bull;&nbsp;Squenz Liste" : "<br />&bull;&nbsp;Squenz Liste";
                    retVal = false;
                }

                // Tab and group are required only when the selected position equals
                // Globals.choiceIndividuell as exact text; any other position needs neither.
                if (ddlListPosition.Value == Globals.choiceIndividuell)
                {
                    if (string.IsNullOrWhiteSpace(tbTabList.Text))
                    {
                        errorMsg += string.IsNullOrWhiteSpace(errorMsg) ? "&bull;&nbsp;Tab Liste" : "<br />&bull;&nbsp;Tab Liste";
                        retVal = false;
                    }
                    if (string.IsNullOrWhiteSpace(tbGroupList.Text))
                    {
                        errorMsg += string.IsNullOrWhiteSpace(errorMsg) ? "&bull;&nbsp;Group Liste" : "<br />&bull;&nbsp;Group Liste";
                        retVal = false;
                    }
                }
            }

            // The new form follows the same rules as the list view block above.
            if (cbShowInNewForm.Checked)
            {
                if (string.IsNullOrWhiteSpace(tbSequenceNewForm.Text))
                {
                    errorMsg += string.IsNullOrWhiteSpace(errorMsg) ? "&bull;&nbsp;Squenz NewForm" : "<br />&bull;&nbsp;Squenz NewForm";
                    retVal = false;
                }

                if (ddlNewFormPosition.Value == Globals.choiceIndividuell)
                {
                    if (string.IsNullOrWhiteSpace(tbTabNewForm.Text))
                    {
                        errorMsg += string.IsNullOrWhiteSpace(errorMsg) ? "&bull;&nbsp;Tab NewForm" : "<br />&bull;&nbsp;Tab NewForm";
                        retVal = false;
                    }
                    if (string.IsNullOrWhiteSpace(tbGroupNewForm.Text))
                    {
                        errorMsg += string.IsNullOrWhiteSpace(errorMsg) ? "&bull;&nbsp;Group NewForm" : "<br />&bull;&nbsp;Group NewForm";
                        retVal = false;
                    }
                }
            }

            // The display form follows the same rules.
            if (cbShowInDispForm.Checked)
            {
                if (string.IsNullOrWhiteSpace(tbSequenceDispForm.Text))
                {
                    errorMsg += string.IsNullOrWhiteSpace(errorMsg) ? "&bull;&nbsp;Squenz DispForm" : "<br />&bull;&nbsp;Squenz DispForm";
                    retVal = false;
                }

                if (ddlDispFormPosition.Value == Globals.choiceIndividuell)
                {
                    if (string.IsNullOrWhiteSpace(tbTabDispForm.Text))
                    {
                        errorMsg += string.IsNullOrWhiteSpace(errorMsg) ? "&bull;&nbsp;Tab DispForm" : "<br />&bull;&nbsp;Tab DispForm";
                        retVal = false;
                    }
                    if (string.IsNullOrWhiteSpace(tbGroupDispForm.Text))
                    {
                        errorMsg += string.IsNullOrWhiteSpace(errorMsg) ? "&bull;&nbsp;Group DispForm" : "<br />&bull;&nbsp;Group DispForm";
                        retVal = false;
                    }
                }
            }

            // The edit form follows the same rules.
            if (cbShowInEditForm.Checked)
            {
                if (string.IsNullOrWhiteSpace(tbSequenceEditForm.Text))
                {
                    errorMsg += string.IsNullOrWhiteSpace(errorMsg) ? "&bull;&nbsp;Squenz EditForm" : "<br />&bull;&nbsp;Squenz EditForm";
                    retVal = false;
                }

                if (ddlEditFormPosition.Value == Globals.choiceIndividuell)
                {
                    if (string.IsNullOrWhiteSpace(tbTabEditForm.Text))
                    {
                        errorMsg += string.IsNullOrWhiteSpace(errorMsg) ? "&bull;&nbsp;Tab EditForm" : "<br />&bull;&nbsp;Tab EditForm";
                        retVal = false;
                    }
                    if (string.IsNullOrWhiteSpace(tbGroupEditForm.Text))
                    {
                        errorMsg += string.IsNullOrWhiteSpace(errorMsg) ? "&bull;&nbsp;Group EditForm" : "<br />&bull;&nbsp;Group EditForm";
                        retVal = false;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// Returns the XML for the page's ribbon tab: one group with Save and Cancel buttons. Their
        /// Command names must match those registered in AddRibbonEvents, and their TemplateAlias
        /// values cust1 and cust2 must exist in the group template. The tab Id is also used by
        /// AddRibbon.
        /// </summary>
        private string CreateMainTab()
        {
            // The verbatim string begins with whitespace, which LoadXml accepts before the root
            // element. With whitespace not preserved, FirstChild in AddRibbon is the Tab element
            // itself.
            return @"
                <Tab
                    Id=""Ribbon.CALVOMEX""
                    Title=""Anzeigen""
                    Description=""Anzeigemenü""
                    Sequence=""1105"">
                <Scaling
                    Id=""Ribbon.CALVOMEX.Scaling"">
                    <MaxSize
                    Id=""Ribbon.CALVOMEX.MaxSize""
                    GroupId=""Ribbon.CALVOMEX.ActionGrp""
                    Size=""OneLargeTwoMedium""/>
                    <Scale
                    Id=""Ribbon.CALVOMEX.Scaling.CustomTabScaling""
                    GroupId=""Ribbon.CALVOMEX.ActionGrp""
                    Size=""OneLargeTwoMedium"" />
                </Scaling>
                <Groups Id=""Ribbon.CALVOMEX.Groups"">
                    <Group
                        Id=""Ribbon.CALVOMEX.ActionGrp""
                        Description=""""
                        Title=""Verwalten""
                        Sequence=""52""
                        Template=""Ribbon.Templates.ActionGrp"">
                    <Controls Id=""Ribbon.CALVOMEX.ActionGrp.Controls"">
                        <Button
                            Id=""Ribbon.CALVOMEX.ActionGrp.RibbonisorApp.Save""
                            Sequence=""1""
                            Description=""Speichern Sie die aktuelle Button Konfiguration""
                            Command=""RibbonisorApp.Save.Click""
                            Image32by32=""/_layouts/15/images/Ribbonisor/save_32.png""
                            LabelText=""Speichern""
                            TemplateAlias=""cust1""/>
                        <Button
                            Id=""Ribbon.CALVOMEX.ActionGrp.RibbonisorApp.Cancel""
                            Sequence=""2""
                            Description=""Bricht den Dialog ab""
                            Command=""RibbonisorApp.Cancel.Click""
                            Image32by32=""/_layouts/15/images/Ribbonisor/close_32.png""
                            LabelText=""Abbrechen""
                            TemplateAlias=""cust2""/>
                        </Controls>
                        </Group>
                    </Groups>
                    </Tab>";
        }

        /// <summary>
        /// Returns the group template that the tab's group names in its Template attribute. It lays
        /// out one row of five large slots, cust1 to cust5, and two three-row sections of medium
        /// slots, cust6 to cust11. This tab fills only cust1 and cust2.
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
                                <ControlRef DisplayMode=""Large"" TemplateAlias=""cust4"" />
                                <ControlRef DisplayMode=""Large"" TemplateAlias=""cust5"" />
                            </Row>
                        </Section>
                        <Section Alignment=""Top"" Type=""ThreeRow"">
                            <Row>
                                <ControlRef TemplateAlias=""cust6"" DisplayMode=""Medium"" />
                            </Row>
                            <Row>
                                <ControlRef TemplateAlias=""cust7"" DisplayMode=""Medium"" />
                            </Row>
                            <Row>
                                <ControlRef TemplateAlias=""cust8"" DisplayMode=""Medium"" />
                            </Row>
                        </Section>
                        <Section Alignment=""Top"" Type=""ThreeRow"">
                            <Row>
                                <ControlRef TemplateAlias=""cust9"" DisplayMode=""Medium"" />
                            </Row>
                            <Row>
                                <ControlRef TemplateAlias=""cust10"" DisplayMode=""Medium"" />
                            </Row>
                            <Row>
                                <ControlRef TemplateAlias=""cust11"" DisplayMode=""Medium"" />
                            </Row>
                        </Section>
                    </Layout>
                </GroupTemplate>";
        }

        /// <summary>
        /// Adds the tab and the template to the page's ribbon as data extensions, then opens the
        /// ribbon on that tab. If the page has no ribbon, only the script commands are registered.
        /// </summary>
        public void AddRibbon(System.Web.UI.Page page)
        {
            SPRibbon ribbon = SPRibbon.GetCurrent(page);
            if (ribbon != null)
            {
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(CreateMainTab());
                // The location names the children collection that receives the XML: the tab goes
                // under Ribbon.Tabs and the template under Ribbon.Templates.
                ribbon.RegisterDataExtension(doc.FirstChild, "Ribbon.Tabs._children");

                // LoadXml replaces the document's content, so the same XmlDocument now holds the
                // template.
                doc.LoadXml(CreateContextualTabTemplate());
                ribbon.RegisterDataExtension(doc.FirstChild, "Ribbon.Templates._children");

                // Unminimizing the ribbon and making the command UI visible shows Save and Cancel
                // without the user having to open the ribbon.
                ribbon.Minimized = false;
                ribbon.CommandUIVisible = true;

                // A custom tab has to be made available before it can be shown, and the ID must
                // equal the Tab Id in CreateMainTab.
                if (!ribbon.IsTabAvailable("Ribbon.CALVOMEX"))
                {
                    ribbon.MakeTabAvailable("Ribbon.CALVOMEX");
                }
                // Makes this tab the one selected when the page loads.
                ribbon.InitialTabId = "Ribbon.CALVOMEX";
            }
            AddRibbonEvents(page);
        }

        /// <summary>
        /// Connects the ribbon commands to the server buttons. Each handler clicks its button by
        /// ClientID, which triggers the normal postback, and the enabled script "true" keeps both
        /// commands enabled.
        /// </summary>
        private void AddRibbonEvents(System.Web.UI.Page page)
        {
            // Registers the ribbon client libraries that the command and page-component scripts
            // use.
            ScriptLink.RegisterScriptAfterUI(page, "CUI.js", false, true);
            ScriptLink.RegisterScriptAfterUI(page, "SP.Ribbon.js", false, true);

            List<IRibbonCommand> commands = new List<IRibbonCommand>();
            commands.Add(new SPRibbonCommand("RibbonisorApp.Save.Click", "document.getElementById('" + btnSave.ClientID + @"').click();", "true"));
            commands.Add(new SPRibbonCommand("RibbonisorApp.Cancel.Click", "document.getElementById('" + btnCancel.ClientID + @"').click();", "true"));

            SPRibbonScriptManager manager = new SPRibbonScriptManager();
            // RegisterInitializeFunction is not public, so it is looked up by name with non-public
            // instance binding. The five arguments below must match its parameters, and a failed
            // lookup leaves method null, so Invoke throws.
            var method = typeof(SPRibbonScriptManager).GetMethod("RegisterInitializeFunction",
            System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            // Passes the page, a function name, the page component script path from the layouts
            // folder and the call that initializes that component.
            method.Invoke(manager, new object[] { page,
            "InitPageComponent", "/_layouts/15/Ribbonisor/ApplicationPageComponent.js", false,
            "RibbonisorApp.PageComponent.initialize()" });

            // All three functions get the same command list, so commandEnabled and handleCommand
            // answer for the two commands that getGlobalCommands returns.
            manager.RegisterGetCommandsFunction(page, "getGlobalCommands", commands);
            manager.RegisterCommandEnabledFunction(page, "commandEnabled", commands);
            manager.RegisterHandleCommandFunction(page, "handleCommand", commands);
        }
    }
}
