// Stand-in for SharePoint's ribbon server control (SharePoint is the host and cannot run here). It
// keeps the registered ribbon XML and renders, plainly, one HTML button per registered Button,
// whose click hands its Command to the client ribbon stand-in. It draws no real ribbon.
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Xml;
using System.Xml.Linq;

namespace Microsoft.Web.CommandUI
{
    public class Ribbon : Control
    {
        private readonly List<KeyValuePair<string, string>> extensions = new List<KeyValuePair<string, string>>();
        private readonly HashSet<string> availableTabs = new HashSet<string>();

        public bool Minimized { get; set; }
        public bool CommandUIVisible { get; set; }
        public string InitialTabId { get; set; }

        /// <summary>Keeps a copy of the XML with the location it extends.</summary>
        public void RegisterDataExtension(XmlNode xmlExtensionNode, string xmlLocation)
        {
            extensions.Add(new KeyValuePair<string, string>(xmlLocation, xmlExtensionNode.OuterXml));
        }

        public bool IsTabAvailable(string tabId)
        {
            return availableTabs.Contains(tabId);
        }

        public void MakeTabAvailable(string tabId)
        {
            availableTabs.Add(tabId);
        }

        /// <summary>The buttons of the initial tab first, then all others, in registration order.</summary>
        protected override void Render(HtmlTextWriter writer)
        {
            List<XElement> buttons = extensions.SelectMany(e => XElement.Parse(e.Value).DescendantsAndSelf("Button")).ToList();
            writer.Write("<div id=\"s4-ribbonrow\" class=\"ms-ribbon\">");
            foreach (XElement button in buttons.OrderBy(b => b.Ancestors("Tab").Any(t => (string)t.Attribute("Id") == InitialTabId) ? 0 : 1))
            {
                string click = "SP.Ribbon.PageManager.get_instance().executeRootCommand('" + HttpUtility.JavaScriptStringEncode((string)button.Attribute("Command")) + "'); return false;";
                writer.Write("<button type=\"button\" id=\"" + HttpUtility.HtmlAttributeEncode((string)button.Attribute("Id"))
                    + "\" title=\"" + HttpUtility.HtmlAttributeEncode((string)button.Attribute("Description"))
                    + "\" onclick=\"" + HttpUtility.HtmlAttributeEncode(click) + "\">"
                    + HttpUtility.HtmlEncode((string)button.Attribute("LabelText")) + "</button>");
            }
            writer.Write("</div>");
        }
    }
}

namespace Microsoft.SharePoint.WebControls
{
    public class SPRibbon : Microsoft.Web.CommandUI.Ribbon
    {
        /// <summary>The ribbon control placed on the page, or null.</summary>
        public static SPRibbon GetCurrent(Page page)
        {
            return page.Items[typeof(SPRibbon)] as SPRibbon;
        }

        protected override void OnInit(System.EventArgs e)
        {
            base.OnInit(e);
            Page.Items[typeof(SPRibbon)] = this;
        }
    }
}
