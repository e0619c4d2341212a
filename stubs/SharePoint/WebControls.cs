// Stand-in for SharePoint's server API (SharePoint is the host and cannot run here): the page base
// class, script registration, ribbon commands, delegate controls and a plain list view.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.UI;
using Microsoft.SharePoint.Utilities;

namespace Microsoft.SharePoint.WebControls
{
    /// <summary>
    /// Adds nothing to Page here; SharePoint's LayoutsPageBase also checks the current user's
    /// rights before the page runs.
    /// </summary>
    public class LayoutsPageBase : Page
    {
    }

    public static class ScriptLink
    {
        /// <summary>Includes /_layouts/15/name once.</summary>
        public static void RegisterScriptAfterUI(Page page, string name, bool localizable, bool defer)
        {
            // localizable and defer are ignored and the script is a plain include; SharePoint
            // loads it after the page UI and can pick a localized copy.
            page.ClientScript.RegisterClientScriptInclude(typeof(ScriptLink), name, "/_layouts/15/" + name);
        }
    }

    public interface IRibbonCommand
    {
        string Id { get; }
        string HandlerScript { get; }
        string EnabledScript { get; }
    }

    public class SPRibbonCommand : IRibbonCommand
    {
        public SPRibbonCommand(string id, string handlerScript, string enabledScript)
        {
            Id = id;
            HandlerScript = handlerScript;
            EnabledScript = enabledScript;
        }

        public string Id { get; private set; }
        public string HandlerScript { get; private set; }
        public string EnabledScript { get; private set; }
    }

    /// <summary>Emits the JavaScript functions through which a page component reaches its commands.</summary>
    public class SPRibbonScriptManager
    {
        public void RegisterGetCommandsFunction(Control control, string functionName, IEnumerable<IRibbonCommand> commands)
        {
            Register(control, functionName, "function " + functionName + "() { return [" + string.Join(",", commands.Select(c => Literal(c.Id))) + "]; }");
        }

        public void RegisterCommandEnabledFunction(Control control, string functionName, IEnumerable<IRibbonCommand> commands)
        {
            Register(control, functionName, "function " + functionName + "(commandId) {"
                + string.Concat(commands.Select(c => " if (commandId === " + Literal(c.Id) + ") { return (" + c.EnabledScript + "); }"))
                + " return false; }");
        }

        public void RegisterHandleCommandFunction(Control control, string functionName, IEnumerable<IRibbonCommand> commands)
        {
            Register(control, functionName, "function " + functionName + "(commandId, properties, sequence) {"
                + string.Concat(commands.Select(c => " if (commandId === " + Literal(c.Id) + ") { " + c.HandlerScript + " return true; }"))
                + " return false; }");
        }

        /// <summary>Includes the script and runs initCall once the page has loaded.</summary>
        internal void RegisterInitializeFunction(Page page, string functionName, string scriptUrl, bool onDemand, string initCall)
        {
            // onDemand is ignored and the script is always included at once, unlike SharePoint,
            // where on-demand scripts load only when first needed.
            page.ClientScript.RegisterClientScriptInclude(typeof(SPRibbonScriptManager), scriptUrl, scriptUrl);
            Register(page, initCall, "window.addEventListener('load', function " + functionName + "() { " + initCall + "; });");
        }

        private static void Register(Control control, string key, string script)
        {
            Page page = control as Page ?? control.Page;
            page.ClientScript.RegisterClientScriptBlock(typeof(SPRibbonScriptManager), key, script, true);
        }

        private static string Literal(string value)
        {
            return "'" + HttpUtility.JavaScriptStringEncode(value) + "'";
        }
    }

    /// <summary>Loads the controls that activated features registered for its ControlId.</summary>
    public class DelegateControl : Control
    {
        private static readonly List<Tuple<string, string, int>> registered = new List<Tuple<string, string, int>>();

        public string ControlId { get; set; }

        internal static void Register(string controlId, string controlSrc, int sequence)
        {
            registered.Add(Tuple.Create(controlId, controlSrc, sequence));
        }

        protected override void OnInit(EventArgs e)
        {
            base.OnInit(e);
            // The first context of the site activates its features, which register the controls.
            if (SPContext.Current == null)
                return;
            // Every control registered for this id is loaded, lowest Sequence first; SharePoint
            // loads only the lowest-sequence one unless the delegate control allows multiple
            // controls.
            foreach (Tuple<string, string, int> control in registered.Where(r => r.Item1 == ControlId).OrderBy(r => r.Item3))
                Controls.Add(Page.LoadControl(control.Item2));
        }
    }

    /// <summary>
    /// The current list's items, each linked to its content type's display form (else the list's),
    /// and a "Neues Element" link built the same way from the new form.
    /// </summary>
    public class ListView : Control
    {
        protected override void Render(HtmlTextWriter writer)
        {
            SPList list = SPContext.Current.List;
            SPContentType contentType = list.ContentTypes.Count > 0 ? list.ContentTypes[0] : null;
            string query = "List=" + HttpUtility.UrlEncode(list.ID.ToString("B")) + "&Source=" + HttpUtility.UrlEncode(Page.Request.Path);

            StringBuilder html = new StringBuilder("<h2>" + HttpUtility.HtmlEncode(list.Title) + "</h2><ul class=\"ms-listviewtable\">");
            foreach (SPListItem item in list.Items)
            {
                string title = item["Title"] != null ? item["Title"].ToString() : "(kein Titel)";
                html.Append("<li><a href=\"" + HttpUtility.HtmlAttributeEncode(FormUrl(contentType == null ? null : contentType.DisplayFormUrl, list.DefaultDisplayFormUrl) + "?ID=" + item.ID + "&" + query) + "\">" + HttpUtility.HtmlEncode(title) + "</a></li>");
            }
            html.Append("</ul><a id=\"newItem\" href=\"" + HttpUtility.HtmlAttributeEncode(FormUrl(contentType == null ? null : contentType.NewFormUrl, list.DefaultNewFormUrl) + "?" + query) + "\">Neues Element</a>");
            writer.Write(html.ToString());
        }

        private static string FormUrl(string contentTypeFormUrl, string listFormUrl)
        {
            return string.IsNullOrEmpty(contentTypeFormUrl) ? listFormUrl : SPUrlUtility.CombineUrl(SPContext.Current.Site.ServerRelativeUrl, contentTypeFormUrl);
        }
    }
}
