/*
 * Drives the settings list's NewForm, DispForm and EditForm the way a browser would and checks
 * what they store, show and navigate to. CreateDefinition is the shared entry point, also used by
 * PageAnalyserTests. It opens the list page, follows its Neues Element link, posts the form with
 * defaults merged with the caller's values, and returns the new item's DispForm link. Later steps
 * derive EditForm URLs from that link by swapping the page name. They also compare list pages
 * before and after a post to see whether anything was saved or removed.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Web;
using Xunit;

namespace Ribbonisor.Tests
{
    [Collection("StandInSite")]
    public class SettingsFormsTests
    {
        /// <summary>
        /// Path of the settings list view; its links lead to the forms, and its item links are
        /// found by title.
        /// </summary>
        private const string SettingsList = "/Lists/Ribbonisor/AllItems.aspx";
        private readonly StandInSite site;

        public SettingsFormsTests(StandInSite site)
        {
            this.site = site;
        }

        /// <summary>A definition as NewForm saves it; returns the settings list's link to its DispForm.</summary>
        internal static string CreateDefinition(StandInSite site, string title, Dictionary<string, string> values = null)
        {
            // The form is reached through the list's own link, so the URL carries whatever List
            // and Source query the list renders.
            StandInSite.Page newForm = site.Get(site.Get(SettingsList).Link("Neues Element"));
            // Defaults fill the title, click function and enabled function; any key in values
            // replaces them, e.g. tbEnabledFunction set to return false;.
            Dictionary<string, string> form = new Dictionary<string, string> { { "tbTitle", title }, { "tbClickFunction", "alert('" + title + "');" }, { "tbEnabledFunction", "return true;" } };
            foreach (KeyValuePair<string, string> value in values ?? new Dictionary<string, string>())
                form[value.Key] = value.Value;

            // Post returns the raw response; a successful save answers with a script that
            // navigates back to the list rather than with a redirect.
            HttpResponseMessage saved = newForm.Post("btnSave", form);
            Assert.Contains("STSNavigate('/Lists/Ribbonisor/AllItems.aspx')", saved.Content.ReadAsStringAsync().Result);
            // Link takes the first link with this text, so titles must be unique across everything
            // the shared site has stored.
            return site.Get(SettingsList).Link(title);
        }

        private static string UniqueTitle()
        {
            // Eight hex digits from a new GUID keep titles apart between tests and runs; the space
            // is kept as it is in link text.
            return "Knopf " + Guid.NewGuid().ToString("N").Substring(0, 8);
        }

        [Fact]
        public void FeatureActivation_PointsTheSettingsListAtTheLayoutsForms()
        {
            StandInSite.Page list = site.Get(SettingsList);
            // Both the list's new item link and the item link that CreateDefinition returns must
            // point under /_layouts/15/Ribbonisor/.
            Assert.StartsWith("/_layouts/15/Ribbonisor/NewForm.aspx?List=", list.Link("Neues Element"));

            string title = UniqueTitle();
            Assert.StartsWith("/_layouts/15/Ribbonisor/DispForm.aspx?ID=", CreateDefinition(site, title));
        }

        [Fact]
        public void NewForm_SavesAValidDefinitionAndReturnsToTheList()
        {
            string title = UniqueTitle();
            string dispForm = CreateDefinition(site, title, new Dictionary<string, string> { { "ddlList", "Aufgaben" }, { "cbShowInList", "on" }, { "ddlListPosition", "Ribbon.ListItem.Manage" }, { "tbSequenceList", "10" } });

            StandInSite.Page shown = site.Get(dispForm);
            Assert.Contains(">" + title + "<", shown.Html);
            Assert.Contains(">Aufgaben<", shown.Html);
            Assert.Contains(">10<", shown.Html);
        }

        [Fact]
        public void NewForm_MissingRequiredFieldsShowTheHinweisAndSaveNothing()
        {
            StandInSite.Page newForm = site.Get(site.Get(SettingsList).Link("Neues Element"));
            string before = site.Get(SettingsList).Html;

            // Title, enabled function and sequence are left at their empty form values, and
            // Individuell is chosen with show in list on, so the message is also expected to name
            // the tab and group fields.
            StandInSite.Page failed = newForm.PostForPage("btnSave", new Dictionary<string, string> { { "tbClickFunction", "alert(1);" }, { "cbShowInList", "on" }, { "ddlListPosition", "Individuell" } });

            Assert.Contains("SP.UI.Status.addStatus('Hinweis'", failed.Html);
            // The fields are expected in this order, each preceded by a semicolon in the status
            // text.
            Assert.Matches("addStatus\\('Hinweis', '[^']*;Titel[^']*;Enabled Funktion[^']*;Squenz Liste[^']*;Tab Liste[^']*;Group Liste'", failed.Html);
            // The navigation script that successful saves and removals emit must be absent.
            Assert.DoesNotContain("$(document).ready(", failed.Html);
            // Equal counts of list items before and after show that nothing was stored; this holds
            // because the collection runs its tests one at a time.
            Assert.Equal(Regex.Matches(before, "<li>").Count, Regex.Matches(site.Get(SettingsList).Html, "<li>").Count);
        }

        [Fact]
        public void FailedSave_ListsEachDropdownEntryOnce()
        {
            // EditForm is reached by swapping the page name in the DispForm link, keeping ID and
            // Source.
            string editForm = CreateDefinition(site, UniqueTitle()).Replace("DispForm.aspx", "EditForm.aspx");
            foreach (StandInSite.Page form in new[] { site.Get(site.Get(SettingsList).Link("Neues Element")), site.Get(editForm) })
            {
                // An empty title makes each save fail, so the page is rendered again after a
                // postback.
                StandInSite.Page failed = form.PostForPage("btnSave", new Dictionary<string, string> { { "tbTitle", "" } });

                Assert.Contains("addStatus('Hinweis'", failed.Html);
                // After the failed postback, the list dropdown must still hold Aufgaben once.
                // Individuell must appear four times, matching the four position fields posted in
                // DispForm_ShowsTheStoredPositions.
                Assert.Single(Regex.Matches(failed.Html, "<option [^>]*value=\"Aufgaben\""));
                Assert.Equal(4, Regex.Matches(failed.Html, "<option [^>]*value=\"Individuell\"").Count);
            }
        }

        [Fact]
        public void DispForm_ShowsTheStoredPositions()
        {
            string dispForm = CreateDefinition(site, UniqueTitle(), new Dictionary<string, string> { { "ddlListPosition", "Ribbon.ListItem.Actions" }, { "ddlNewFormPosition", "Ribbon.ListForm.Edit.Commit" }, { "ddlDispFormPosition", "Ribbon.ListForm.Display.Manage" }, { "ddlEditFormPosition", "Ribbon.ListForm.Edit.Actions" } });

            string html = site.Get(dispForm).Html;

            // Labels are found by their client ids, the ctl00_PlaceHolderMain_ form of the control
            // names; the EditForm label's id is labPositionEditForm as it stands.
            Assert.Contains("id=\"ctl00_PlaceHolderMain_labListPosition\">Ribbon.ListItem.Actions<", html);
            Assert.Contains("id=\"ctl00_PlaceHolderMain_labNewFormPosition\">Ribbon.ListForm.Edit.Commit<", html);
            Assert.Contains("id=\"ctl00_PlaceHolderMain_labDispFormPosition\">Ribbon.ListForm.Display.Manage<", html);
            Assert.Contains("id=\"ctl00_PlaceHolderMain_labPositionEditForm\">Ribbon.ListForm.Edit.Actions<", html);
        }

        [Fact]
        public void Cancel_GoesBackToTheSourceAndTheFormsRefuseAForeignSource()
        {
            string newFormUrl = site.Get(SettingsList).Link("Neues Element");
            // From NewForm, Cancel navigates to the list path both with the list's own Source and
            // when Source is replaced by an absolute URL on another host; the trailing &x= moves
            // the original value into a separate parameter.
            Assert.Contains("STSNavigate(&#39;/Lists/Ribbonisor/AllItems.aspx&#39;);return false;", site.Get(newFormUrl).Html);
            Assert.Contains("STSNavigate(&#39;/Lists/Ribbonisor/AllItems.aspx&#39;);return false;", site.Get(newFormUrl.Replace("Source=", "Source=http%3a%2f%2fexample.org%2f&x=")).Html);

            string dispForm = CreateDefinition(site, UniqueTitle());
            // DispForm with the list's Source navigates to an absolute URL on the site's own host,
            // while a foreign Source again falls back to the list path.
            Assert.Contains("STSNavigate(&#39;http://127.0.0.1", site.Get(dispForm).Html);
            Assert.Contains("STSNavigate(&#39;/Lists/Ribbonisor/AllItems.aspx&#39;)", site.Get(dispForm.Replace("Source=", "Source=http%3a%2f%2fexample.org%2f&x=")).Html);
        }

        [Fact]
        public void DispForm_EditOpensEditFormWithIdAndSource()
        {
            string dispForm = CreateDefinition(site, UniqueTitle());
            // The item id is read from the link so the redirect target can be compared exactly.
            string id = Regex.Match(dispForm, "ID=(\\d+)").Groups[1].Value;

            HttpResponseMessage edit = site.Get(dispForm).Post("btnEdit");

            // The 302 reaches the test because the client does not follow redirects; Location
            // carries the ID and the list path as Source, URL-encoded with lowercase %2f.
            Assert.Equal(HttpStatusCode.Found, edit.StatusCode);
            Assert.Equal(site.BaseUrl + "/_layouts/15/Ribbonisor/EditForm.aspx?ID=" + id + "&Source=%2fLists%2fRibbonisor%2fAllItems.aspx", edit.Headers.Location.ToString());
        }

        [Fact]
        public void DispForm_RemoveDeletesTheDefinition()
        {
            string title = UniqueTitle();
            StandInSite.Page dispForm = site.Get(CreateDefinition(site, title));

            // Removal answers with a page of status 200 whose ready script navigates away, not
            // with a redirect.
            StandInSite.Page removed = dispForm.PostForPage("btnRemove");

            Assert.Contains("$(document).ready(function(){STSNavigate(", removed.Html);
            Assert.DoesNotContain(">" + title + "<", site.Get(SettingsList).Html);
        }

        [Fact]
        public void EditForm_LoadsTheValuesValidatesAndSaves()
        {
            string title = UniqueTitle();
            string dispForm = CreateDefinition(site, title, new Dictionary<string, string> { { "tbDescription", "Alt" } });
            StandInSite.Page editForm = site.Get(dispForm.Replace("DispForm.aspx", "EditForm.aspx"));
            // Value reads what the loaded form would post, so these confirm that the stored title
            // and description are filled in.
            Assert.Equal(title, editForm.Value("tbTitle"));
            Assert.Equal("Alt", editForm.Value("tbDescription"));

            // Both posts start from the same loaded page, so the second does not carry the empty
            // title of the failed one.
            StandInSite.Page failed = editForm.PostForPage("btnSave", new Dictionary<string, string> { { "tbTitle", "" } });
            Assert.Contains("SP.UI.Status.addStatus('Hinweis'", failed.Html);
            // The failed save leaves the stored title in place.
            Assert.Contains(">" + title + "<", site.Get(dispForm).Html);

            StandInSite.Page saved = editForm.PostForPage("btnSave", new Dictionary<string, string> { { "tbDescription", "Neu" } });
            // A successful EditForm save answers with a ready script that navigates to the list,
            // and DispForm then shows the new description.
            Assert.Contains("$(document).ready(function(){STSNavigate('/Lists/Ribbonisor/AllItems.aspx');", saved.Html);
            Assert.Contains(">Neu<", site.Get(dispForm).Html);
        }

        [Fact]
        public void RibbonButtons_ClickTheFormsOwnButtons()
        {
            string dispFormUrl = CreateDefinition(site, UniqueTitle());
            // Each entry pairs a form with its buttons as label:command:control, e.g.
            // Speichern:Save:btnSave, split on the colon below.
            var forms = new[]
            {
                Tuple.Create(site.Get(site.Get(SettingsList).Link("Neues Element")), new[] { "Speichern:Save:btnSave", "Abbrechen:Cancel:btnCancel" }),
                Tuple.Create(site.Get(dispFormUrl), new[] { "Element bearbeiten:Edit:btnEdit", "Abbrechen:Cancel:btnCancel", "Element löschen:Remove:btnRemove" }),
                Tuple.Create(site.Get(dispFormUrl.Replace("DispForm.aspx", "EditForm.aspx")), new[] { "Speichern:Save:btnSave", "Abbrechen:Cancel:btnCancel" }),
            };
            foreach (var form in forms)
            {
                foreach (string[] button in Array.ConvertAll(form.Item2, b => b.Split(':')))
                {
                    // Command ids take the form RibbonisorApp.<command>.Click, e.g.
                    // RibbonisorApp.Save.Click.
                    string command = "RibbonisorApp." + button[1] + ".Click";
                    // The command is regex-escaped for its dots, and the label is compared in
                    // HttpUtility.HtmlEncode form, which also covers the umlaut in Element
                    // löschen.
                    Assert.Matches("onclick=\"SP.Ribbon.PageManager.get_instance\\(\\).executeRootCommand\\(&#39;" + Regex.Escape(command) + "&#39;\\); return false;\">" + HttpUtility.HtmlEncode(button[0]) + "</button>", form.Item1.Html);
                    // The page component's handler must click the form's own ASP.NET button by
                    // client id and report the command handled; the next check makes sure that
                    // button exists.
                    Assert.Contains("if (commandId === '" + command + "') { document.getElementById('ctl00_PlaceHolderMain_" + button[2] + "').click(); return true; }", form.Item1.Html);
                    Assert.Contains("id=\"ctl00_PlaceHolderMain_" + button[2] + "\"", form.Item1.Html);
                }
                Assert.Contains("<script src=\"/_layouts/15/Ribbonisor/ApplicationPageComponent.js\"", form.Item1.Html);
                Assert.Contains("RibbonisorApp.PageComponent.initialize();", form.Item1.Html);
            }
        }
    }
}
