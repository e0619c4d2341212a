/*
 * Checks the HTML that the site renders for pages of the Aufgaben list after ribbon button
 * definitions are saved through the settings NewForm. Each test first creates definitions with
 * SettingsFormsTests.CreateDefinition. It then fetches a page with site.Get and looks for the
 * button markup, the command ids, the generated enabled and click JavaScript and the page
 * component script. Titles come from UniqueName so that definitions left on the shared site by
 * earlier tests do not match.
 */
using System;
using System.Collections.Generic;
using System.Web;
using Xunit;

namespace Ribbonisor.Tests
{
    /// <summary>
    /// Joins the StandInSite collection, so xUnit passes in the one shared StandInSite and runs
    /// these tests one after another with the other classes of that collection.
    /// </summary>
    [Collection("StandInSite")]
    public class PageAnalyserTests
    {
        private readonly StandInSite site;

        public PageAnalyserTests(StandInSite site)
        {
            this.site = site;
        }

        private static string UniqueName()
        {
            // Yields K plus eight hex digits, e.g. K3f2a9c1b: a letter first and nothing to
            // escape, so the assertions below can paste it straight into element ids and
            // JavaScript function names.
            return "K" + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        [Fact]
        public void ListView_ShowsTheDefinitionsOfItsListAtTheirGroupOrTab()
        {
            string standard = UniqueName(), individual = UniqueName(), other = UniqueName();
            // Three definitions are made: one at a built-in group, one at Individuell with its own
            // tab, group and an enabled function that returns false, and one for the Ribbonisor
            // list, which must not show on the Aufgaben view.
            SettingsFormsTests.CreateDefinition(site, standard, new Dictionary<string, string> { { "ddlList", "Aufgaben" }, { "cbShowInList", "on" }, { "ddlListPosition", "Ribbon.ListItem.Manage" }, { "tbSequenceList", "10" } });
            SettingsFormsTests.CreateDefinition(site, individual, new Dictionary<string, string> { { "ddlList", "Aufgaben" }, { "cbShowInList", "on" }, { "ddlListPosition", "Individuell" }, { "tbTabList", "Mein Tab" }, { "tbGroupList", "Meine Gruppe" }, { "tbSequenceList", "20" }, { "tbEnabledFunction", "return false;" } });
            SettingsFormsTests.CreateDefinition(site, other, new Dictionary<string, string> { { "ddlList", "Ribbonisor" }, { "cbShowInList", "on" }, { "ddlListPosition", "Ribbon.ListItem.Manage" }, { "tbSequenceList", "10" } });

            string html = site.Get("/Lists/Aufgaben/AllItems.aspx").Html;

            string standardCommand = "Ribbon.ListItem.Manage." + standard + ".Click";
            // Individuell buttons get an id built from the tab and group text with spaces turned
            // to underscores: Mein Tab becomes RSTabMein_Tab and Meine Gruppe becomes
            // RSGrpMeine_Gruppe.
            string individualCommand = "Ribbon.RSTabMein_Tab.RSGrpMeine_Gruppe.RSButton." + individual + ".Click";
            Assert.Contains("<button type=\"button\" id=\"Ribbon.ListItem.Manage." + standard + "\"", html);
            Assert.Contains("<button type=\"button\" id=\"Ribbon.RSTabMein_Tab.RSGrpMeine_Gruppe.RSButton." + individual + "\"", html);
            // The quotes around the command appear as &#39; because the onclick attribute is
            // HTML-encoded in the page.
            Assert.Contains("executeRootCommand(&#39;" + standardCommand + "&#39;); return false;\">" + standard + "</button>", html);
            Assert.DoesNotContain(other, html);

            // Without RegexOptions.Singleline the .* cannot cross a line break, so the individual
            // command must sit on the same line as the start of the returned array.
            Assert.Matches("function getRibbonisorCommands\\(\\) \\{ return \\[.*'" + individualCommand + "'", html);
            // The enabled function's name is the command id with its dots dropped, and its body is
            // the tbEnabledFunction text, here return false;.
            Assert.Contains("function RibbonRSTabMein_TabRSGrpMeine_GruppeRSButton" + individual + "ClickEnabled() {return false;}", html);
            // The standard button's command is routed to its enabled function. The individual
            // command's handler runs the click function that CreateDefinition gives every
            // definition, an alert with its title, and then returns true.
            Assert.Contains("if(commandId === '" + standardCommand + "') { return RibbonListItemManage" + standard + "ClickEnabled(); }", html);
            Assert.Contains("if (commandId === '" + individualCommand + "') { alert('" + individual + "'); return true; }", html);
            Assert.Contains("<script src=\"/_layouts/15/Ribbonisor/PageComponent.js\"", html);
            Assert.Contains("Ribbonisor.PageComponent.initialize();", html);

            // Titles, descriptions and tab names with markup characters are kept as text, and a
            // hyphen in a title leaves the enabled function a valid name.
            string marked = UniqueName() + "-Mail & Co";
            SettingsFormsTests.CreateDefinition(site, marked, new Dictionary<string, string> { { "ddlList", "Aufgaben" }, { "cbShowInList", "on" }, { "ddlListPosition", "Ribbon.ListItem.Manage" }, { "tbSequenceList", "30" }, { "tbDescription", "Menge < 10 & \"Preis\"" } });
            SettingsFormsTests.CreateDefinition(site, marked + " 2", new Dictionary<string, string> { { "ddlList", "Aufgaben" }, { "cbShowInList", "on" }, { "ddlListPosition", "Individuell" }, { "tbTabList", "Export & Druck" }, { "tbGroupList", "Preis & Menge" }, { "tbSequenceList", "40" }, { "tbDescription", "Menge < 10 & \"Preis\"" } });

            html = site.Get("/Lists/Aufgaben/AllItems.aspx").Html;

            // The description is expected HTML-encoded in the title attribute, and the button text
            // is compared in HttpUtility.HtmlEncode form, so the & in the title appears as &amp;.
            Assert.Contains("title=\"Menge &lt; 10 &amp; &quot;Preis&quot;\" onclick=\"SP.Ribbon.PageManager.get_instance().executeRootCommand(&#39;Ribbon.ListItem.Manage." + Globals.CreateFunctionName(marked) + ".Click&#39;); return false;\">" + HttpUtility.HtmlEncode(marked) + "</button>", html);
            // An & in tab and group text is expected as _AND_ in the id: Export & Druck becomes
            // RSTabExport_AND_Druck.
            Assert.Contains("id=\"Ribbon.RSTabExport_AND_Druck.RSGrpPreis_AND_Menge.RSButton." + Globals.CreateFunctionName(marked + " 2") + "\" title=\"Menge &lt; 10 &amp; &quot;Preis&quot;\"", html);
            Assert.Contains(">" + HttpUtility.HtmlEncode(marked + " 2") + "</button>", html);
            // The hyphen is absent from the expected enabled function name: the
            // Globals.CreateFunctionName result has its hyphens removed before ClickEnabled is
            // appended.
            Assert.Contains("function RibbonListItemManage" + Globals.CreateFunctionName(marked).Replace("-", "") + "ClickEnabled() {return true;}", html);
        }

        [Fact]
        public void FormPages_AreToldApartFromTheListView()
        {
            string title = UniqueName();
            // Only cbShowInDispForm is on, so the button is expected on DispForm alone; site.Get
            // also asserts status 200 for each of the three pages.
            SettingsFormsTests.CreateDefinition(site, title, new Dictionary<string, string> { { "ddlList", "Aufgaben" }, { "cbShowInDispForm", "on" }, { "ddlDispFormPosition", "Ribbon.ListForm.Display.Manage" }, { "tbSequenceDispForm", "10" } });

            Assert.Contains("id=\"Ribbon.ListForm.Display.Manage." + title + "\"", site.Get("/Lists/Aufgaben/DispForm.aspx?ID=1").Html);
            Assert.DoesNotContain(title, site.Get("/Lists/Aufgaben/AllItems.aspx").Html);
            Assert.DoesNotContain(title, site.Get("/Lists/Aufgaben/EditForm.aspx?ID=1").Html);
        }
    }
}
