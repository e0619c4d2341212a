/*
 * When the request runs in a list context, this user control works out whether the URL is the
 * list's display, new or edit form or some other list page. It reads matching entries from the
 * site's "Lists/Ribbonisor" configuration list and splits them into buttons for existing ribbon
 * locations and buttons for custom tabs and groups. It then registers ribbon XML extensions for
 * them. Last, it fills two literals with client script for command ids and enable checks, and
 * registers the page component and command handlers. The same per-view field names, fetched
 * through Globals.GetPositionFields, tie the steps together.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using Microsoft.SharePoint.Utilities;
using Microsoft.SharePoint.WebControls;
using Microsoft.Web.CommandUI;
using System.Xml;
using Microsoft.SharePoint;
using System.Linq;
using System.Collections.Generic;
using System.Reflection;

namespace Ribbonisor.CONTROLTEMPLATES.Ribbonisor
{
    /// <summary>
    /// The work happens in Page_Load; the other methods are helpers it calls in a fixed order.
    /// </summary>
    public class PageAnalyser : UserControl
    {
        /// <summary>
        /// Filled by AddRibbon with a script that defines getRibbonisorCommands, which returns
        /// every configured command id as a quoted array.
        /// </summary>
        protected Literal litRibbonCommands;
        /// <summary>
        /// Filled by AddRibbon with one enable function per command and the
        /// commandEnabledRibbonisor dispatcher over them.
        /// </summary>
        protected Literal litEnableCommands;

        /// <summary>
        /// Sequence: detect the view, query the configuration, classify, register standard buttons,
        /// register custom tabs, write the script literals, and register the command handlers. When
        /// the context has no list, or no configuration entry matches, nothing is registered and
        /// both literals keep their markup text.
        /// </summary>
        protected void Page_Load(object sender, EventArgs e)
        {
            if (SPContext.Current.List != null) { 
                // EMPTY never survives, because the if/else chain below always assigns one of the
                // four other values.
                Enumerations.DisplayTypes dispType = Enumerations.DisplayTypes.EMPTY;
                // The form URLs are server-relative, so they follow the site's scheme, host and port.
                string siteRoot = new Uri(SPContext.Current.Site.Url).GetLeftPart(UriPartial.Authority);
                // Site root plus a server-relative form URL gives an absolute URL that can be
                // compared with Request.Url.
                string dispForm = siteRoot + SPContext.Current.List.DefaultDisplayFormUrl;
                string newForm = siteRoot + SPContext.Current.List.DefaultNewFormUrl;
                string editForm = siteRoot + SPContext.Current.List.DefaultEditFormUrl;
    
                // StartsWith lets form URLs with a query string match. The comparison is
                // case-sensitive, and any URL matching none of the three forms counts as a list
                // page.
                if (Request.Url.ToString().StartsWith(dispForm)) { dispType = Enumerations.DisplayTypes.DispForm; }
                else if (Request.Url.ToString().StartsWith(newForm)) { dispType = Enumerations.DisplayTypes.NewForm; }
                else if (Request.Url.ToString().StartsWith(editForm)) { dispType = Enumerations.DisplayTypes.EditForm; }
                else { dispType = Enumerations.DisplayTypes.Liste; }

                // The switch covers every value the chain above can produce, so showCol always
                // ends up naming one of the four "show in" fields.
                string showCol = "";
                switch (dispType)
                {
                    case Enumerations.DisplayTypes.Liste: showCol = Globals.cnShowInList; break;
                    case Enumerations.DisplayTypes.NewForm: showCol = Globals.cnShowInNewForm; break;
                    case Enumerations.DisplayTypes.DispForm: showCol = Globals.cnShowInDispForm; break;
                    case Enumerations.DisplayTypes.EditForm: showCol = Globals.cnShowInEditForm; break;
                }

                // Read configuration for this list
                SPList rsList = SPContext.Current.Web.GetList(SPUtility.ConcatUrls(SPContext.Current.Web.Url, "Lists/Ribbonisor"));
                
                SPQuery q = new SPQuery();
                // Matches entries whose list-name field equals this list's title and whose show
                // flag for the current view is true. The title is XML-escaped so that characters
                // like & or < in it keep the CAML well-formed.
                q.Query = @"<Where>
                                  <And>
                                     <Eq>
                                        <FieldRef Name='ribbonisorListName' />
                                        <Value Type='Text'>" + System.Security.SecurityElement.Escape(SPContext.Current.List.Title) + @"</Value>
                                     </Eq>
                                     <Eq>
                                       <FieldRef Name='" + showCol + @"' />
                                       <Value Type='Boolean'>1</Value>
                                     </Eq>
                                  </And>
                               </Where>";

                // The configuration list must exist under that URL; GetList is not guarded here.
                SPListItemCollection listItems = rsList.GetItems(q);

                if (listItems != null && listItems.Count > 0)
                {
                    // Buttons klassifizieren
                    Dictionary<string, List<SPListItem>> standardButtons = null;
                    // Keyed first by tab name, then by group name, with the button items as
                    // leaves.
                    Dictionary<string, Dictionary<string, List<SPListItem>>> individuellButtons = null;
                    // Either out value comes back null when no item falls into that category,
                    // which the null checks below rely on.
                    ClassifyButtons(listItems, dispType, out standardButtons , out individuellButtons);

                    // Buttons an standard positionen clustern (toplevel, keinGroup)
                    if(standardButtons != null)
                    {
                        // Standard buttons go into existing ribbon groups, so they are registered
                        // before any custom tab.
                        AddStandardButtons(this.Page, dispType, standardButtons);
                    }
                    
                    // Individuelle Buttons anzeigen nach documet library individuelle standard
                    if(individuellButtons != null)
                    {
                        // Each distinct tab name becomes its own tab through AddRibbonTab.
                        AddIndividuellRibbons(this.Page, dispType, individuellButtons);
                    }

                    // Init Ribbon
                    AddRibbon(this.Page, dispType, listItems);

                    // Register evens 
                    AddRibbonEvents(this.Page, listItems, dispType);
                }
            }
        }

        /// <summary>
        /// Items whose position field is empty for the current view go into neither dictionary, so
        /// they get no button. The position value decides the category: the individual choice goes
        /// to the nested tab/group map, and anything else is treated as a ribbon location id.
        /// </summary>
        private void ClassifyButtons(SPListItemCollection items, Enumerations.DisplayTypes dispType, out Dictionary<string, List<SPListItem>> standardPositions, out Dictionary<string, Dictionary<string, List<SPListItem>>> individualPositions)
        {
            standardPositions = null;
            individualPositions = null;

            string positionField = "";
            string tabField = "";
            string groupField = "";

            // The four cases mirror the view detection in Page_Load, picking the position, tab and
            // group columns for that view.
            switch (dispType)
            {
                case Enumerations.DisplayTypes.Liste:
                    positionField = Globals.cnPositionList;
                    tabField = Globals.cnTabList;
                    groupField = Globals.cnGroupList;
                    break;
                case Enumerations.DisplayTypes.NewForm:
                    positionField = Globals.cnPositionNewForm;
                    tabField = Globals.cnTabNewForm;
                    groupField = Globals.cnGroupNewForm;
                    break;
                case Enumerations.DisplayTypes.DispForm:
                    positionField = Globals.cnPositionDispForm;
                    tabField = Globals.cnTabDispForm;
                    groupField = Globals.cnGroupDispForm;
                    break;
                case Enumerations.DisplayTypes.EditForm:
                    positionField = Globals.cnPositionEditForm;
                    tabField = Globals.cnTabEditForm;
                    groupField = Globals.cnGroupEditForm;
                    break;
            }

            #region standrd Positions
            // List all non Individual Buttons
            var nonIndividualButtons = from i in items.Cast<SPListItem>().ToList()
                                       where i[positionField] != null && i[positionField].ToString() != Globals.choiceIndividuell
                                       select i;

            // Count() runs the query again over a fresh copy of the items; the dictionary is built
            // only when at least one standard button exists.
            if (nonIndividualButtons != null && nonIndividualButtons.Count() > 0)
            {
                standardPositions = new Dictionary<string, List<SPListItem>>();

                // Gruppieren nach Position
                foreach (SPListItem i in nonIndividualButtons)
                {
                    // The position value is later used as a ribbon location prefix, for example
                    // "<location>.Controls._children".
                    string key = i[positionField].ToString();
                    // The first item at a position creates that position's list; later items
                    // append to it, keeping the order of the query results.
                    if (!standardPositions.Keys.Contains(key))
                    {
                        standardPositions.Add(key, new List<SPListItem>());
                        standardPositions[key].Add(i);
                    }
                    else
                    {
                        standardPositions[key].Add(i);
                    }
                }
            }
            #endregion

            #region Individuell Positons
            var individualButtons = from i in items.Cast<SPListItem>().ToList()
                                        where i[positionField] != null && i[positionField].ToString() == Globals.choiceIndividuell
                                        select i;

            // As with the standard buttons, the nested dictionary stays null when no item uses the
            // individual position.
            if (individualButtons != null && individualButtons.Count() > 0)
            {
                individualPositions = new Dictionary<string, Dictionary<string, List<SPListItem>>>();

                // Gruppieren nach Position
                foreach (SPListItem i in individualButtons)
                {
                    // An item with an empty tab or group value throws on ToString; the empty catch
                    // then skips just that item, so it gets no button.
                    try
                    {
                        // Three cases: new tab, creating tab, group and list; known tab with a new
                        // group; or known tab and group, which only appends.
                        if (!individualPositions.ContainsKey(i[tabField].ToString()))
                        {
                            individualPositions.Add(i[tabField].ToString(), new Dictionary<string, List<SPListItem>>());
                            individualPositions[i[tabField].ToString()].Add(i[groupField].ToString(), new List<SPListItem>());
                            individualPositions[i[tabField].ToString()][i[groupField].ToString()].Add(i);
                        }
                        else if (!individualPositions[i[tabField].ToString()].ContainsKey(i[groupField].ToString()))
                        {
                            individualPositions[i[tabField].ToString()].Add(i[groupField].ToString(), new List<SPListItem>());
                            individualPositions[i[tabField].ToString()][i[groupField].ToString()].Add(i);
                        }
                        else
                        {
                            individualPositions[i[tabField].ToString()][i[groupField].ToString()].Add(i);
                        }
                    }
                    catch { }
                }
            }
            #endregion
        }

        /// <summary>
        /// The order in which tabs are registered follows the dictionary's enumeration order.
        /// </summary>
        private void AddIndividuellRibbons(System.Web.UI.Page page, Enumerations.DisplayTypes dispType, Dictionary<string, Dictionary<string, List<SPListItem>>> individualPositions)
        {
            foreach(KeyValuePair<string, Dictionary<string, List<SPListItem>>> p in individualPositions)
            {
                AddRibbonTab(page, dispType, p.Key, p.Value);
            }
        }
        
        /// <summary>
        /// Every button goes into the existing ribbon group named by its position value, under that
        /// group's Controls node.
        /// </summary>
        private void AddStandardButtons(System.Web.UI.Page page, Enumerations.DisplayTypes dispType, Dictionary<string, List<SPListItem>> standardButtons)
        {
            string buttonPositionField = "";
            string buttonTabField = "";
            string buttonGroupField = "";
            string buttonSequenceField = "";
            
            // welche felder zuständig
            Globals.GetPositionFields(dispType, out buttonPositionField, out buttonTabField, out buttonGroupField, out buttonSequenceField);

            // SPRibbon.GetCurrent returns the ribbon of this page, which collects the extensions
            // before rendering.
            Microsoft.Web.CommandUI.Ribbon ribbon = Microsoft.SharePoint.WebControls.SPRibbon.GetCurrent(page);
            XmlDocument xmlConfig = new XmlDocument();

            foreach (List<SPListItem> l in standardButtons.Values)
            {
                foreach (SPListItem i in l)
                {
                    // LoadXml replaces the whole document each time, so one XmlDocument is reused
                    // and FirstChild is always the freshly built Button element.
                    xmlConfig.LoadXml(CreateStandardButton(buttonPositionField, buttonSequenceField, i));
                    ribbon.RegisterDataExtension(xmlConfig.FirstChild, i[buttonPositionField].ToString() + ".Controls._children");
                }
            }
        }

        /// <summary>
        /// The Id is position plus the function-name form of the title, and the Command is that Id
        /// plus ".Click". AddRibbon and AddRibbonEvents rebuild the same string, so the button, the
        /// enable check and the click handler meet on one command id. Missing images fall back to
        /// the Ribbonisor images under _layouts/15, a missing sequence falls back to "10", and a
        /// missing description falls back to "Beschreibung".
        /// </summary>
        private string CreateStandardButton(string positionField, string sequenceField, SPListItem buttonItem)
        {
            return @"<Button Id=""" + buttonItem[positionField].ToString() + @"." + System.Security.SecurityElement.Escape(Globals.CreateFunctionName(buttonItem[Globals.cnTitle].ToString())) + @""" 
		                    Command=""" + buttonItem[positionField].ToString() + "." + System.Security.SecurityElement.Escape(Globals.CreateFunctionName(buttonItem[Globals.cnTitle].ToString())) + @".Click"" 
                            Image16by16=""" + ((buttonItem[Globals.cnImage16x16] != null) ? System.Security.SecurityElement.Escape(buttonItem[Globals.cnImage16x16].ToString()) : @"/_layouts/15/images/Ribbonisor/ribbonisor_16.png") + @"""
                            Image32by32=""" + ((buttonItem[Globals.cnImage32x32] != null) ? System.Security.SecurityElement.Escape(buttonItem[Globals.cnImage32x32].ToString()) : @"/_layouts/15/images/Ribbonisor/ribbonisor_32.png") + @"""
					        Sequence=""" + ((buttonItem[sequenceField] != null) ? buttonItem[sequenceField].ToString() : "10") + @"""
					        LabelText=""" + System.Security.SecurityElement.Escape(buttonItem[Globals.cnTitle].ToString()) + @""" 
                            Description=""" + ((buttonItem[Globals.cnDescription] != null) ? System.Security.SecurityElement.Escape(buttonItem[Globals.cnDescription].ToString()) : "Beschreibung") + @"""
					        TemplateAlias=""o1"" />";
        }
                
        /// <summary>
        /// Builds a complete Tab element in two format passes. The first fills the tab id and
        /// escaped title. The doubled braces survive it as {0} and {1}, which the final
        /// string.Format fills with the scaling entries and the groups.
        /// </summary>
        private string CreateMainTab(Enumerations.DisplayTypes dispType, string tabName, Dictionary<string, List<SPListItem>> groups)
        {
            string buttonPositionField = "";
            string buttonTabField = "";
            string buttonGroupField = "";
            string buttonSequenceField = "";
            Globals.GetPositionFields(dispType, out buttonPositionField, out buttonTabField, out buttonGroupField, out buttonSequenceField);

            string xmlMainTabGroupTemplate = string.Format(@"<Tab Id=""Ribbon.RSTab{0}""
                                    Title=""{1}""
                                    Description=""""
                                    Sequence=""1105"">
                                <Scaling Id=""Ribbon.RSTab{0}.Scaling"">
                                    {{0}}
                                </Scaling>
                                <Groups Id=""Ribbon.RSTab{0}.Groups"">
                                    {{1}}
                                </Groups>
                                </Tab>", Globals.CreateFunctionName(tabName), System.Security.SecurityElement.Escape(tabName));

            string xmlGroups = "";
            string xmlMaxSize = "";

            foreach (KeyValuePair<string, List<SPListItem>> g in groups)
            {
                string groupName = g.Key;

                // One MaxSize and one Scale per group. Both name the size
                // "RSTab<tab>RSGrp<group>", which must equal the Layout Title written by
                // CreateContextualTabTemplate for the ribbon to find the layout.
                string xmlMax = string.Format(@"<MaxSize Id=""Ribbon.RSTab{0}.MaxSize.RSGrp{1}""
                                            GroupId=""Ribbon.RSTab{0}.RSGrp{1}""
                                            Size=""RSTab{0}RSGrp{1}"" />
                                    <Scale Id=""Ribbon.RSTab{0}.Scaling.RSGrp{1}""
                                            GroupId=""Ribbon.RSTab{0}.RSGrp{1}""
                                            Size=""RSTab{0}RSGrp{1}"" />", Globals.CreateFunctionName(tabName), Globals.CreateFunctionName(groupName));

                // The Template attribute points at "Ribbon.Templates.RSTab<tab>RSGrp<group>", the
                // GroupTemplate id that AddRibbonTab registers for the same group. The doubled
                // braces leave {0} for the control block.
                string xmlGroup = string.Format(@"<Group Id=""Ribbon.RSTab{0}.RSGrp{1}""
                                            Description=""""
                                            Title=""{2}""
                                            Sequence=""52""
                                            Template=""Ribbon.Templates.RSTab{0}RSGrp{1}"">
                                        <Controls Id=""Ribbon.RSTab{0}.RSGrp{1}.Controls"">
                                        {{0}}
                                        </Controls>
                                    </Group>", Globals.CreateFunctionName(tabName), Globals.CreateFunctionName(groupName), System.Security.SecurityElement.Escape(groupName));

                string controlBlock = "";
                // The counter numbers the buttons RSButton0, RSButton1, and so on.
                // CreateContextualTabTemplate walks the same list with the same index, so the k-th
                // button here pairs with the k-th ControlRef alias there; for example, three
                // buttons give aliases RSButton0 to RSButton2.
                int i = 0;
                foreach (SPListItem item in g.Value)
                {
                    // Control template name in tab group template
                    string controlName = "RSTab" + Globals.CreateFunctionName(tabName) + @"RSGrp" + Globals.CreateFunctionName(groupName) + @"RSButton" + i.ToString();
                    // Globals.GetButtonString turns the item into button markup, using controlName
                    // as its template alias and the item's sequence or "10".
                    controlBlock += Globals.GetButtonString(item, @"RSTab" + Globals.CreateFunctionName(tabName), "RSGrp" + Globals.CreateFunctionName(groupName), false, controlName, (item[buttonSequenceField] != null) ? item[buttonSequenceField].ToString() : "10");
                    i++;
                }

                xmlMaxSize += xmlMax;
                // The group's {0} is filled only now, once all its buttons have been rendered.
                xmlGroups += string.Format(xmlGroup, controlBlock);
            }
            
            return string.Format(xmlMainTabGroupTemplate, xmlMaxSize, xmlGroups);
        }

        /// <summary>
        /// Each button in the group is shown large, side by side in one top-aligned row, and is
        /// referenced by the same index-based alias that CreateMainTab assigns.
        /// </summary>
        private string CreateContextualTabTemplate(string tabName, string groupName, List<SPListItem> buttonItems)
        {
            string xmlTabGroupTemplate = @"<GroupTemplate Id=""Ribbon.Templates.RSTab" + Globals.CreateFunctionName(tabName) + @"RSGrp" + Globals.CreateFunctionName(groupName) + @""">
                                        <Layout Title=""RSTab" + Globals.CreateFunctionName(tabName) + @"RSGrp" + Globals.CreateFunctionName(groupName) + @""" LayoutTitle=""RSTab" + Globals.CreateFunctionName(tabName) + @"RSGrp" + Globals.CreateFunctionName(groupName) + @""">
                                            <Section Alignment=""Top"" Type=""OneRow"">
                                            <Row>
                                                {0}
                                            </Row>
                                            </Section>
                                        </Layout>
                                        </GroupTemplate>";

            string controlBlock = "";
            // The loop count equals the group's item count, so every rendered button has exactly
            // one ControlRef.
            for(int i=0;i< buttonItems.Count; i++) {
                controlBlock += @"<ControlRef DisplayMode=""Large"" TemplateAlias=""RSTab" + Globals.CreateFunctionName(tabName) + @"RSGrp" + Globals.CreateFunctionName(groupName) + @"RSButton" + i.ToString() + @""" />";
            }

            return string.Format(xmlTabGroupTemplate, controlBlock);
        }

        /// <summary>
        /// Add the ribbon extensions to the site.
        /// </summary>
        public void AddRibbon(System.Web.UI.Page page, Enumerations.DisplayTypes dispType, SPListItemCollection configurationItems)
        {
            // Only the position, tab and group fields are needed here; the sequence field goes
            // unused.
            string buttonPositionField = "";
            string buttonTabField = "";
            string buttonGroupField = "";
            string buttonSequenceField = "";
            Globals.GetPositionFields(dispType, out buttonPositionField, out buttonTabField, out buttonGroupField, out buttonSequenceField);

            // render command id list
            string commandIdsList="";

            // Rneder ribbonisor commader id mapping
            string renderRibbonisorCommands = "";
            // Accumulates the dispatcher's if-clauses, one per command.
            string renderRibbonisorEnableCommands = "";

            // Runs over every configuration item, not only the classified ones.
            foreach (SPListItem b in configurationItems)
            {
                string buttonCommandID = "";
                // Items without a position get no button in ClassifyButtons, so they get no command.
                if (b[buttonPositionField] == null) { continue; }
                // Convert.ToString gives an empty string for a missing tab or group. Such an item
                // still gets a command id here, even though ClassifyButtons skipped it.
                if (b[buttonPositionField].ToString() == Globals.choiceIndividuell)
                {
                    buttonCommandID = "Ribbon.RSTab" + Globals.CreateFunctionName(Convert.ToString(b[buttonTabField])) + ".RSGrp" + Globals.CreateFunctionName(Convert.ToString(b[buttonGroupField])) + ".RSButton." + Globals.CreateFunctionName(b[Globals.cnTitle].ToString()) + ".Click";
                }
                else
                {
                    buttonCommandID = b[buttonPositionField].ToString() + "." + Globals.CreateFunctionName(b[Globals.cnTitle].ToString()) + ".Click";
                }
                // Builds a comma-separated list of quoted ids; for example, two ids a and b give
                // 'a','b'.
                commandIdsList += (string.IsNullOrWhiteSpace(commandIdsList) ? "'" + buttonCommandID + "'" : ",'" + buttonCommandID + "'");

                // Enable Button ************************
                string enableFunction = (b[Globals.cnEnableFunktion] != null && !string.IsNullOrWhiteSpace(b[Globals.cnEnableFunktion].ToString())) ? b[Globals.cnEnableFunktion].ToString() : "return true;";
                // The function is named after the command id less the characters that a script
                // name cannot hold, such as dots and hyphens.
                renderRibbonisorEnableCommands += @" function " + System.Text.RegularExpressions.Regex.Replace(buttonCommandID, @"\W", "") + @"Enabled() {" + enableFunction + @"} ";
                // The configured enable script becomes a function body, defaulting to "return
                // true;". For example, the id "Ribbon.RSTabX.RSGrpY.RSButton.Z.Click" yields the
                // function RibbonRSTabXRSGrpYRSButtonZClickEnabled, which the dispatcher calls
                // when commandId equals that id.
                renderRibbonisorCommands += @" if(commandId === '" + buttonCommandID + @"') { return " + System.Text.RegularExpressions.Regex.Replace(buttonCommandID, @"\W", "") + @"Enabled(); } ";
            }

            // Call Button ***************************
            string javaScriptGetCommands = @"function getRibbonisorCommands() { return [" + commandIdsList + @"]; }";
            // The literal renders where the control's markup places it.
            this.litRibbonCommands.Text = @"<script language=""javascript"">" + javaScriptGetCommands + @"</script>";

            // Any command id without a matching clause falls through to "return true", so it
            // counts as enabled.
            renderRibbonisorEnableCommands = renderRibbonisorEnableCommands + @" function commandEnabledRibbonisor(commandId) { " + renderRibbonisorCommands + @"  return true; }";
            this.litEnableCommands.Text= @"<script language=""javascript"">" + renderRibbonisorEnableCommands + @"</script>";

        }

        /// <summary>
        /// The main tab goes under Ribbon.Tabs._children, and each group's layout goes under
        /// Ribbon.Templates._children.
        /// </summary>
        private void AddRibbonTab(System.Web.UI.Page page, Enumerations.DisplayTypes dispType, string tabName, Dictionary<string, List<SPListItem>> groups)
        {
            Microsoft.Web.CommandUI.Ribbon ribbon = Microsoft.SharePoint.WebControls.SPRibbon.GetCurrent(page);

            // Without a ribbon on the page, no custom tab is added.
            if (ribbon != null)
            {
                XmlDocument xmlConfig = new XmlDocument();

                // Create Main Tab
                xmlConfig.LoadXml(CreateMainTab(dispType, tabName, groups));
                ribbon.RegisterDataExtension(xmlConfig.FirstChild, "Ribbon.Tabs._children");

                foreach (KeyValuePair<string, List<SPListItem>> g in groups)
                {
                    xmlConfig.LoadXml(CreateContextualTabTemplate(tabName, g.Key, g.Value));
                    ribbon.RegisterDataExtension(xmlConfig.FirstChild, "Ribbon.Templates._children");
                }

                // Make sure the ribbon is not minimized and visible
                ribbon.Minimized = false;
                // Forces the command UI to show even if the user had collapsed it.
                ribbon.CommandUIVisible = true;

                // Set your tab to be displayed after load
                string tabId = "Ribbon.RSTab"+Globals.CreateFunctionName(tabName);
                // The tab is only made available when the ribbon does not list it yet.
                if (!ribbon.IsTabAvailable(tabId))
                {
                    ribbon.MakeTabAvailable(tabId);
                }
                // Each call sets InitialTabId, so with several custom tabs the one registered last
                // is shown first on load.
                ribbon.InitialTabId = tabId;

            }
        }

        /// <summary>
        /// Add the ribbon events, trigger the function creation
        /// </summary>
        private void AddRibbonEvents(System.Web.UI.Page page, SPListItemCollection configurationItems, Enumerations.DisplayTypes dispType)
        {
            string buttonPositionField = "";
            string buttonTabField = "";
            string buttonGroupField = "";
            string buttonSequenceField = "";
            // Only the position, tab and group fields are used below, as in AddRibbon.
            Globals.GetPositionFields(dispType, out buttonPositionField, out buttonTabField, out buttonGroupField, out buttonSequenceField);

            // Init JS
            ScriptLink.RegisterScriptAfterUI(page, "CUI.js", false, true);
            // CUI.js and SP.Ribbon.js are registered to load after the UI, since the page
            // component script depends on them.
            ScriptLink.RegisterScriptAfterUI(page, "SP.Ribbon.js", false, true);

            // Commands for load and enable
            List<IRibbonCommand> clickCommands = new List<IRibbonCommand>();

            // Command ids are built exactly as in AddRibbon, so the click handler and the enable
            // function share one id.
            foreach (SPListItem b in configurationItems)
            {
                string buttonCommandID = "";
                // Items without a position get no button in ClassifyButtons, so they get no command.
                if (b[buttonPositionField] == null) { continue; }
                if (b[buttonPositionField].ToString() == Globals.choiceIndividuell)
                {
                    buttonCommandID = "Ribbon.RSTab" + Globals.CreateFunctionName(Convert.ToString(b[buttonTabField])) + ".RSGrp" + Globals.CreateFunctionName(Convert.ToString(b[buttonGroupField])) + ".RSButton."+Globals.CreateFunctionName(b[Globals.cnTitle].ToString())+".Click";
                }
                else
                {
                    buttonCommandID = b[buttonPositionField].ToString() + "." + Globals.CreateFunctionName(b[Globals.cnTitle].ToString()) + ".Click";
                }
                // The click script comes from the item's click-function field, with an empty
                // string when it is null; the enabled script is the constant "true".
                clickCommands.Add(new SPRibbonCommand(buttonCommandID, Convert.ToString(b[Globals.cnClickFunktion]), "true"));
            }

            // Load JS Files
            SPRibbonScriptManager spRibbonScriptManager = new SPRibbonScriptManager();
            // RegisterInitializeFunction is not public, so it is looked up by reflection.
            // GetMethod returns null when no such instance method exists, and the Invoke call then
            // throws.
            MethodInfo registerInitializeFunctionMethod = typeof(SPRibbonScriptManager).GetMethod("RegisterInitializeFunction", BindingFlags.Instance | BindingFlags.NonPublic);
            // Loads PageComponent.js from _layouts/15/Ribbonisor and runs
            // Ribbonisor.PageComponent.initialize() as its init call.
            registerInitializeFunctionMethod.Invoke(spRibbonScriptManager, new object[] { page, "InitPageComponent", "/_layouts/15/Ribbonisor/PageComponent.js", false, "Ribbonisor.PageComponent.initialize()" });
            // These three calls register the client functions getGlobalCommands, commandEnabled
            // and handleCommand, all built from the same command list.
            spRibbonScriptManager.RegisterGetCommandsFunction(page, "getGlobalCommands", clickCommands);
            spRibbonScriptManager.RegisterCommandEnabledFunction(page, "commandEnabled", clickCommands);
            spRibbonScriptManager.RegisterHandleCommandFunction(page, "handleCommand", clickCommands);
        }


    }
}
