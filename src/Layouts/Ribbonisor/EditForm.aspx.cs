/*
 * Edits one item of the Ribbonisor configuration list, the item picked by the ID query-string
 * parameter. Every load registers a custom ribbon tab whose Save and Cancel commands click btnSave
 * and btnCancel. On the first request the page fills the dropdowns from the web's lists and from
 * choice fields of the configuration list, then copies the item's columns into the controls.
 * btnSave_Click runs Validate, writes every control back to the same item and then runs the script
 * from GetCancelMethod to leave the page. Validation failures and exceptions are shown as status
 * messages instead, and the Cancel button uses the same GetCancelMethod script.
 */
using System;
using System.Collections.Generic;
using Microsoft.SharePoint;
using Microsoft.SharePoint.WebControls;
using Microsoft.SharePoint.Utilities;
using System.Web.UI.WebControls;
using System.Linq;
using System.Xml;
using System.Web.UI;

namespace Ribbonisor.Layouts.Ribbonisor
{
    /// <summary>
    /// Class EditForm
    /// </summary>
    public partial class EditForm : LayoutsPageBase
    {
        /// <summary>
        /// Handles the Load event of the Page control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void Page_Load(object sender, EventArgs e)
        {

            // This runs outside the IsPostBack check, so the tab and its command scripts are
            // emitted with every response, including the one that redisplays the form after a
            // failed save.
            AddRibbon(this.Page);

            #region init dropdown item

            // Filled on the first request only; view state keeps the items on postbacks.
            if (!IsPostBack)
            {
                // Only lists that are neither hidden nor application lists are offered. Items are
                // added by title, so the value saved for the list column is a list title.
                foreach (SPList lst in SPContext.Current.Web.Lists)
                {
                    if(!lst.Hidden && !lst.IsApplicationList)
                        ddlList.Items.Add(lst.Title);
                }

                // The configuration list is found from the web URL plus Globals.listUrlRibbonisor.
                // Page_Load, btnSave_Click and GetCancelMethod each load it this way.
                SPList oList = SPContext.Current.Web.GetList(SPUrlUtility.CombineUrl(SPContext.Current.Web.Url, Globals.listUrlRibbonisor));

                // Each position dropdown takes its options from the Choices of a field in the
                // configuration list, looked up by field ID. The cast requires that field to be a
                // choice field. This field fills ddlListPosition.
                SPFieldChoice field = (SPFieldChoice)oList.Fields[new Guid("{fe33d438-0980-4e31-995e-85561235f528}")];
                foreach (string choice in field.Choices)
                    ddlListPosition.Items.Add(choice);

                // The field with this ID supplies the options for ddlNewFormPosition.
                field = (SPFieldChoice)oList.Fields[new Guid("{00EDF02D-3E88-4A55-909B-6794B72020FB}")];
                foreach (string choice in field.Choices)
                    ddlNewFormPosition.Items.Add(choice);

                // The field with this ID supplies the options for ddlDispFormPosition.
                field = (SPFieldChoice)oList.Fields[new Guid("{1DFE3020-BAAB-4F37-9526-63551AB210CC}")];
                foreach (string choice in field.Choices)
                    ddlDispFormPosition.Items.Add(choice);

                // The field with this ID supplies the options for ddlEditFormPosition.
                field = (SPFieldChoice)oList.Fields[new Guid("{FA0ED162-0A04-4DDB-B76B-3778ECE17EE2}")];
                foreach (string choice in field.Choices)
                    ddlEditFormPosition.Items.Add(choice);
            }

            #endregion init dropdown item

            // The Cancel button's client click runs the navigation script from GetCancelMethod, so
            // cancelling is handled in the browser.
            this.btnCancel.OnClientClick = GetCancelMethod();

            // An absent ID becomes -1, which skips loading below. A non-numeric ID makes int.Parse
            // throw.
            int nId = Request.QueryString["ID"] != null ? int.Parse(Request.QueryString["ID"]) : -1;
            // Values are loaded only on the first request. On postbacks the controls keep the
            // user's edits, and btnSave_Click reads those edits.
            if (nId >= 0 && !IsPostBack)
            {
                SPList lst = SPContext.Current.Web.GetList(SPUtility.ConcatUrls(SPContext.Current.Web.Url, Globals.listUrlRibbonisor));
                SPListItem item = lst.GetItemById(nId);
                // Null columns become empty strings. The same pattern is used for every text
                // column below.
                tbTitle.Text = item[Globals.cnTitle] != null ? item[Globals.cnTitle].ToString() : "";
                tbDescription.Text = item[Globals.cnDescription] != null ? item[Globals.cnDescription].ToString() : "";
                // A null or whitespace image column falls back to a default icon path. Saving then
                // writes that default path into the item.
                tbImage16x16.Text = item[Globals.cnImage16x16] != null && !string.IsNullOrWhiteSpace(item[Globals.cnImage16x16].ToString()) ? item[Globals.cnImage16x16].ToString() : "/_layouts/15/images/Ribbonisor/ribbonisor_16.png";
                tbImage32x32.Text = item[Globals.cnImage32x32] != null && !string.IsNullOrWhiteSpace(item[Globals.cnImage32x32].ToString()) ? item[Globals.cnImage32x32].ToString() : "/_layouts/15/images/Ribbonisor/ribbonisor_32.png";

                // Setting Text selects the dropdown entry whose value equals the stored list title
                // added above.
                ddlList.Text = item[Globals.cnListName] != null ? item[Globals.cnListName].ToString() : "";
                // A non-null Boolean column is read through its string form with bool.Parse. A
                // null column leaves the box unchecked.
                cbShowInList.Checked = item[Globals.cnShowInList] != null ? bool.Parse(item[Globals.cnShowInList].ToString()) : false;
                // The position selects are set through Value. A null column falls back to
                // Globals.choiceIndividuell, the choice for which Validate also requires a tab and
                // a group.
                ddlListPosition.Value = item[Globals.cnPositionList] != null ? item[Globals.cnPositionList].ToString() : Globals.choiceIndividuell;
                tbTabList.Text = item[Globals.cnTabList] != null ? item[Globals.cnTabList].ToString() : "";
                tbGroupList.Text = item[Globals.cnGroupList] != null ? item[Globals.cnGroupList].ToString() : "";
                tbSequenceList.Text = item[Globals.cnSequenceList] != null ? item[Globals.cnSequenceList].ToString() : "";

                // Same loading pattern for the new-form placement: check box, position, tab, group
                // and sequence.
                cbShowInNewForm.Checked = item[Globals.cnShowInNewForm] != null ? bool.Parse(item[Globals.cnShowInNewForm].ToString()) : false;
                ddlNewFormPosition.Value = item[Globals.cnPositionNewForm] != null ? item[Globals.cnPositionNewForm].ToString() : Globals.choiceIndividuell;
                tbTabNewForm.Text = item[Globals.cnTabNewForm] != null ? item[Globals.cnTabNewForm].ToString() : "";
                tbGroupNewForm.Text = item[Globals.cnGroupNewForm] != null ? item[Globals.cnGroupNewForm].ToString() : "";
                tbSequenceNewForm.Text = item[Globals.cnSequenceNewForm] != null ? item[Globals.cnSequenceNewForm].ToString() : "";

                // Same loading pattern for the display-form placement.
                cbShowInDispForm.Checked = item[Globals.cnShowInDispForm] != null ? bool.Parse(item[Globals.cnShowInDispForm].ToString()) : false;
                ddlDispFormPosition.Value = item[Globals.cnPositionDispForm] != null ? item[Globals.cnPositionDispForm].ToString() : Globals.choiceIndividuell;
                tbTabDispForm.Text = item[Globals.cnTabDispForm] != null ? item[Globals.cnTabDispForm].ToString() : "";
                tbGroupDispForm.Text = item[Globals.cnGroupDispForm] != null ? item[Globals.cnGroupDispForm].ToString() : "";
                tbSequenceDispForm.Text = item[Globals.cnSequenceDispForm] != null ? item[Globals.cnSequenceDispForm].ToString() : "";

                // Same loading pattern for the edit-form placement.
                cbShowInEditForm.Checked = item[Globals.cnShowInEditForm] != null ? bool.Parse(item[Globals.cnShowInEditForm].ToString()) : false;
                ddlEditFormPosition.Value = item[Globals.cnPositionEditForm] != null ? item[Globals.cnPositionEditForm].ToString() : Globals.choiceIndividuell;
                tbTabEditForm.Text = item[Globals.cnTabEditForm] != null ? item[Globals.cnTabEditForm].ToString() : "";
                tbGroupEditForm.Text = item[Globals.cnGroupEditForm] != null ? item[Globals.cnGroupEditForm].ToString() : "";
                tbSequenceEditForm.Text = item[Globals.cnSequenceEditForm] != null ? item[Globals.cnSequenceEditForm].ToString() : "";

                // These two functions are required by Validate whatever the placement settings
                // are.
                tbClickFunction.Text = item[Globals.cnClickFunktion] != null ? item[Globals.cnClickFunktion].ToString() : "";
                tbEnabledFunction.Text = item[Globals.cnEnableFunktion] != null ? item[Globals.cnEnableFunktion].ToString() : "";

            }
        }

        /// <summary>
        /// Handles the Click event of the btnSave control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        protected void btnSave_Click(object sender, EventArgs e)
        {
            // Any exception from parsing the ID, loading the item or updating it is caught and
            // shown as an error status message with ex.Message, so it does not propagate.
            try
            {
                string error;
                // Validate checks every rule in one pass, so a single warning lists all missing
                // fields at once.
                if (Validate(out error))
                {
                    // The ID is read again from the query string, which the postback to this page
                    // carries.
                    int nId = Request.QueryString["ID"] != null ? int.Parse(Request.QueryString["ID"]) : -1;

                    // Without an ID nothing is written and no message is shown.
                    if (nId >= 0)
                    {
                        // The item is fetched fresh and every column is overwritten from the
                        // controls, including columns for placements whose check box is cleared.
                        SPList lst = SPContext.Current.Web.GetList(SPUtility.ConcatUrls(SPContext.Current.Web.Url, Globals.listUrlRibbonisor));
                        SPListItem item = lst.GetItemById(nId);
                        item[Globals.cnTitle] = tbTitle.Text;
                        item[Globals.cnDescription] = tbDescription.Text;
                        item[Globals.cnImage16x16] = tbImage16x16.Text;
                        item[Globals.cnImage32x32] = tbImage32x32.Text;

                        // This stores the selected list title.
                        item[Globals.cnListName] = ddlList.Text;
                        // Check box states are stored as Booleans. Page_Load reads them back with
                        // bool.Parse.
                        item[Globals.cnShowInList] = cbShowInList.Checked;
                        item[Globals.cnPositionList] = ddlListPosition.Value;
                        item[Globals.cnTabList] = tbTabList.Text;
                        item[Globals.cnGroupList] = tbGroupList.Text;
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

                        // Update writes all assignments above in one call. Nothing is saved before
                        // this point.
                        item.Update();

                        // After a successful save the page leaves through the same script the
                        // Cancel button uses. It is wrapped in jQuery's document-ready handler so
                        // it runs once the DOM has loaded.
                        ClientScript.RegisterStartupScript(this.Page.GetType(), "FinishSave", "$(document).ready(function(){" + GetCancelMethod() + "});", true);
                    }
                }
                else
                {
                    // On failed validation the item is not touched. The warning joins a fixed
                    // prompt and the bullet list from Validate with a line break.
                    Globals.AddStatusmessageToPage(this.Page, "Hinweis", string.Concat("Bitte füllen Sie die Pflichtfelder aus.", "<br />", error), StatusTone.Warning);
                }
            }
            catch (Exception ex)
            {
                // The exception message goes straight into an error status on the same page.
                Globals.AddStatusmessageToPage(this.Page, "Fehler", ex.Message, StatusTone.Error);
            }
        }

        /// <summary>
        /// Returns false when a required text box is empty or whitespace, and builds errorMsg as an
        /// HTML bullet list of the missing fields. Title, click function and enabled function are
        /// always required. Each placement whose box is ticked needs a sequence, and it also needs
        /// a tab and a group when its position equals Globals.choiceIndividuell. Example: Title
        /// empty, list ticked with that position, sequence and tab filled, group empty. This yields
        /// "&amp;bull;&amp;nbsp;Titel&lt;br /&gt;&amp;bull;&amp;nbsp;Group Liste" and returns
        /// false.
        /// </summary>
        private bool Validate(out string errorMsg)
        {
            bool valid = true;
            errorMsg = "";

            if (string.IsNullOrWhiteSpace(tbTitle.Text))
            {
                // The line break is added only when errorMsg already holds text, so the first
                // bullet has no leading break.
                errorMsg = errorMsg + (string.IsNullOrWhiteSpace(errorMsg) ? "&bull;&nbsp;Titel" : "<br />&bull;&nbsp;Titel");
                valid = false;
            }
            if (string.IsNullOrWhiteSpace(tbClickFunction.Text))
            {
                errorMsg = errorMsg + (string.IsNullOrWhiteSpace(errorMsg) ? "&bull;&nbsp;Click Funktion" : "<br />&bull;&nbsp;Click Funktion");
                valid = false;
            }
            if (string.IsNullOrWhiteSpace(tbEnabledFunction.Text))
            {
                errorMsg = errorMsg + (string.IsNullOrWhiteSpace(errorMsg) ? "&bull;&nbsp;Enabled Funktion" : "<br />&bull;&nbsp;Enabled Funktion");
                valid = false;
            }

            // An unticked placement skips all its checks, so its tab, group and sequence may stay
            // empty.
            if (cbShowInList.Checked)
            {
                if (string.IsNullOrWhiteSpace(tbSequenceList.Text))
                {
                    errorMsg = errorMsg + (string.IsNullOrWhiteSpace(errorMsg) ? "&bull;&nbsp;Squenz Liste" : "<br />&bull;&nbsp;Squenz Liste");
                    valid = false;
                }
                // For any other position only the sequence is required.
                if (ddlListPosition.Value == Globals.choiceIndividuell)
                {
                    if (string.IsNullOrWhiteSpace(tbTabList.Text))
                    {
                        errorMsg = errorMsg + (string.IsNullOrWhiteSpace(errorMsg) ? "&bull;&nbsp;Tab Liste" : "<br />&bull;&nbsp;Tab Liste");
                        valid = false;
                    }
                    if (string.IsNullOrWhiteSpace(tbGroupList.Text))
                    {
                        errorMsg = errorMsg + (string.IsNullOrWhiteSpace(errorMsg) ? "&bull;&nbsp;Group Liste" : "<br />&bull;&nbsp;Group Liste");
                        valid = false;
                    }
                }
            }
            // Same rules for the new-form placement.
            if (cbShowInNewForm.Checked)
            {
                if (string.IsNullOrWhiteSpace(tbSequenceNewForm.Text))
                {
                    errorMsg = errorMsg + (string.IsNullOrWhiteSpace(errorMsg) ? "&bull;&nbsp;Squenz NewForm" : "<br />&bull;&nbsp;Squenz NewForm");
                    valid = false;
                }
                if (ddlNewFormPosition.Value == Globals.choiceIndividuell)
                {
                    if (string.IsNullOrWhiteSpace(tbTabNewForm.Text))
                    {
                        errorMsg = errorMsg + (string.IsNullOrWhiteSpace(errorMsg) ? "&bull;&nbsp;Tab NewForm" : "<br />&bull;&nbsp;Tab NewForm");
                        valid = false;
                    }
                    if (string.IsNullOrWhiteSpace(tbGroupNewForm.Text))
                    {
                        errorMsg = errorMsg + (string.IsNullOrWhiteSpace(errorMsg) ? "&bull;&nbsp;Group NewForm" : "<br />&bull;&nbsp;Group NewForm");
                        valid = false;
                    }
                }
            }
            // Same rules for the display-form placement.
            if (cbShowInDispForm.Checked)
            {
                if (string.IsNullOrWhiteSpace(tbSequenceDispForm.Text))
                {
                    errorMsg = errorMsg + (string.IsNullOrWhiteSpace(errorMsg) ? "&bull;&nbsp;Squenz DispForm" : "<br />&bull;&nbsp;Squenz DispForm");
                    valid = false;
                }
                if (ddlDispFormPosition.Value == Globals.choiceIndividuell)
                {
                    if (string.IsNullOrWhiteSpace(tbTabDispForm.Text))
                    {
                        errorMsg = errorMsg + (string.IsNullOrWhiteSpace(errorMsg) ? "&bull;&nbsp;Tab DispForm" : "<br />&bull;&nbsp;Tab DispForm");
                        valid = false;
                    }
                    if (string.IsNullOrWhiteSpace(tbGroupDispForm.Text))
                    {
                        errorMsg = errorMsg + (string.IsNullOrWhiteSpace(errorMsg) ? "&bull;&nbsp;Group DispForm" : "<br />&bull;&nbsp;Group DispForm");
                        valid = false;
                    }
                }
            }
            // Same rules for the edit-form placement.
            if (cbShowInEditForm.Checked)
            {
                if (string.IsNullOrWhiteSpace(tbSequenceEditForm.Text))
                {
                    errorMsg = errorMsg + (string.IsNullOrWhiteSpace(errorMsg) ? "&bull;&nbsp;Squenz EditForm" : "<br />&bull;&nbsp;Squenz EditForm");
                    valid = false;
                }
                if (ddlEditFormPosition.Value == Globals.choiceIndividuell)
                {
                    if (string.IsNullOrWhiteSpace(tbTabEditForm.Text))
                    {
                        errorMsg = errorMsg + (string.IsNullOrWhiteSpace(errorMsg) ? "&bull;&nbsp;Tab EditForm" : "<br />&bull;&nbsp;Tab EditForm");
                        valid = false;
                    }
                    if (string.IsNullOrWhiteSpace(tbGroupEditForm.Text))
                    {
                        errorMsg = errorMsg + (string.IsNullOrWhiteSpace(errorMsg) ? "&bull;&nbsp;Group EditForm" : "<br />&bull;&nbsp;Group EditForm");
                        valid = false;
                    }
                }
            }

            // Reports the combined result after every check has run. errorMsg stays empty when
            // valid is true.
            return valid;
        }

        /// <summary>
        /// Gets the cancel method.
        /// </summary>
        /// <returns></returns>
        public string GetCancelMethod()
        {
            // Returns client script chosen by the configuration list's NavigateForFormsPages flag.
            // If it is set, the browser navigates to a return URL. If it is not, the parent window
            // reloads.
            SPList oList = SPContext.Current.Web.GetList(SPUtility.ConcatUrls(SPContext.Current.Web.Url, Globals.listUrlRibbonisor));
            if (oList.NavigateForFormsPages)
            {
                // The default target is the default view of the context list when the page has
                // one, otherwise the web URL.
                string defaultURL = SPContext.Current.List != null ? SPContext.Current.List.DefaultViewUrl : SPContext.Current.Web.Url;
                string returnURL;
                // With UseSource, DetermineRedirectUrl takes the target from the request's Source
                // parameter. If that fails or gives an empty string, the default target is used.
                if (!SPUtility.DetermineRedirectUrl(defaultURL, SPRedirectFlags.UseSource, Context, null, out returnURL) || string.IsNullOrEmpty(returnURL))
                {
                    returnURL = defaultURL;
                }
                // The URL is encoded as a JavaScript string literal because it sits inside single
                // quotes. The trailing return false stops the button's postback.
                return @"STSNavigate('" + SPHttpUtility.EcmaScriptStringLiteralEncode(returnURL) + "');return false;";
            }
            else
            {
                // Reloads the window that contains this page. When the page is not framed,
                // window.parent is the window itself.
                return @"window.parent.location.reload();";
            }
        }

        #region Ribbon events
        /// <summary>
        /// Creates the main tab.
        /// </summary>
        /// <returns></returns>
        private string CreateMainTab()
        {
            // Ribbon XML for tab Ribbon.CALVOMEX with one group of two buttons. The group's
            // Template must equal the GroupTemplate Id in CreateContextualTabTemplate, and the
            // TemplateAlias values cust1 and cust2 must match ControlRefs there. Scaling Size must
            // equal the template's Layout Title. Each Command must equal a command ID registered
            // in AddRibbonEvents.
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
        /// Creates the contextual tab template.
        /// </summary>
        /// <returns></returns>
        private string CreateContextualTabTemplate()
        {
            // Group template Ribbon.Templates.ActionGrp with the single layout OneLargeTwoMedium.
            // The two tab buttons fill aliases cust1 and cust2 in the first row, which shows large
            // controls.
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
        /// Adds the ribbon.
        /// </summary>
        /// <param name="page">The page.</param>
        public void AddRibbon(System.Web.UI.Page page)
        {
            // GetCurrent returns null when the page has no ribbon. In that case only the command
            // scripts are registered.
            SPRibbon ribbon = SPRibbon.GetCurrent(page);
            if (ribbon != null)
            {
                // The same document is reused: each LoadXml replaces its content, and the result
                // is registered right after loading. Whitespace is not preserved by default, so
                // FirstChild is the root element.
                XmlDocument doc = new XmlDocument();
                doc.LoadXml(CreateMainTab());
                ribbon.RegisterDataExtension(doc.FirstChild, "Ribbon.Tabs._children");
                doc.LoadXml(CreateContextualTabTemplate());
                ribbon.RegisterDataExtension(doc.FirstChild, "Ribbon.Templates._children");

                // The ribbon is shown expanded with this tab available and selected first, so Save
                // and Cancel are visible without a click.
                ribbon.Minimized = false;
                ribbon.CommandUIVisible = true;

                // The tab is made available only if it is not already.
                if (!ribbon.IsTabAvailable("Ribbon.CALVOMEX"))
                {
                    ribbon.MakeTabAvailable("Ribbon.CALVOMEX");
                }

                ribbon.InitialTabId = "Ribbon.CALVOMEX";
            }

            // This runs whether or not a ribbon was found.
            AddRibbonEvents(page);
        }

        /// <summary>
        /// Adds the ribbon events.
        /// </summary>
        /// <param name="page">The page.</param>
        private void AddRibbonEvents(System.Web.UI.Page page)
        {
            // Loads the ribbon client libraries after the page UI.
            ScriptLink.RegisterScriptAfterUI(page, "CUI.js", false, true);
            ScriptLink.RegisterScriptAfterUI(page, "SP.Ribbon.js", false, true);

            // Each command maps a Command ID from CreateMainTab to script that clicks the matching
            // server button by ClientID. Ribbon Save therefore posts back to btnSave_Click, and
            // ribbon Cancel runs btnCancel's client script. The enabled expression "true" keeps
            // both commands enabled.
            List<IRibbonCommand> commands = new List<IRibbonCommand>();
            commands.Add(new SPRibbonCommand(
              "RibbonisorApp.Save.Click",
              string.Format(@"document.getElementById('{0}').click();", btnSave.ClientID),
              "true"));
            commands.Add(new SPRibbonCommand(
              "RibbonisorApp.Cancel.Click",
              string.Format(@"document.getElementById('{0}').click();", btnCancel.ClientID),
              "true"));

            SPRibbonScriptManager ribbonScriptManager = new SPRibbonScriptManager();

            // RegisterInitializeFunction is non-public, so it is found by reflection as an
            // instance method.
            var method = typeof(SPRibbonScriptManager).GetMethod("RegisterInitializeFunction",
                System.Reflection.BindingFlags.Instance |
                System.Reflection.BindingFlags.NonPublic);

            // Registers ApplicationPageComponent.js and the
            // RibbonisorApp.PageComponent.initialize() call under the function name
            // InitPageComponent.
            method.Invoke(ribbonScriptManager, new object[] {page, "InitPageComponent",
                "/_layouts/15/Ribbonisor/ApplicationPageComponent.js", false,
                    "RibbonisorApp.PageComponent.initialize()"});
            // All three client functions are built from the same command list, so the same two
            // commands are listed, enabled and handled.
            ribbonScriptManager.RegisterGetCommandsFunction(page, "getGlobalCommands", commands);
            ribbonScriptManager.RegisterCommandEnabledFunction(page, "commandEnabled", commands);
            ribbonScriptManager.RegisterHandleCommandFunction(page, "handleCommand", commands);
        }
        #endregion
    }
}
