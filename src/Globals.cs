/*
 * Holds the list column names, URLs and helpers that turn a ribbon configuration list item into
 * ribbon XML and feedback scripts. GetPositionFields picks, for a display type, which four columns
 * hold a button's tab, group, position and sequence. GetButtonString reads a configuration item
 * and writes one Button element, using CreateFunctionName to build its Id and Command.
 * AddStatusmessageToPage injects a script that shows a SharePoint status bar message in the
 * browser, and the StatusTone overload maps onto the int one. All members are static, and the
 * public string fields can be reassigned at run time.
 */
using Microsoft.SharePoint;
using System;
using System.Security;
using System.Text;
using System.Web;
using static Ribbonisor.Enumerations;

namespace Ribbonisor
{
    public static class Globals
    {
        /// <summary>
        /// These are the keys used to index SPListItem values, as in buttonConfig[Globals.cnTitle].
        /// Title, description and the two image columns are shared by every display type.
        /// </summary>
        public static string cnTitle = "Titel";
        public static string cnDescription = "ribbonisorDescription";
        public static string cnImage16x16 = "ribbonisorImage16x16";
        public static string cnImage32x32 = "ribbonisorImage32x32";

        /// <summary>
        /// Each display type has its own tab, group, position and sequence column;
        /// GetPositionFields chooses among the List, NewForm, DispForm and EditForm sets.
        /// </summary>
        public static string cnListName = "ribbonisorListName";
        public static string cnDisplayType = "ribbonisorDisplayType";
        public static string cnClickFunktion = "ribbonisorClickFunktion";
        public static string cnEnableFunktion = "ribbonisorEnableFunktion";
        public static string cnTabList = "ribbonisorTabList";
        public static string cnGroupList = "ribbonisorGroupList";
        public static string cnPositionList = "ribbonisorPositionList";
        public static string cnSequenceList = "ribbonisorSequenceList";

        public static string cnTabNewForm = "ribbonisorTabNewForm";
        public static string cnGroupNewForm = "ribbonisorGroupNewForm";
        public static string cnPositionNewForm = "ribbonisorPositionNewForm";
        public static string cnSequenceNewForm = "ribbonisorSequenceNewForm";

        public static string cnTabDispForm = "ribbonisorTabDispForm";
        public static string cnGroupDispForm = "ribbonisorGroupDispForm";
        public static string cnPositionDispForm = "ribbonisorPositionDispForm";
        public static string cnSequenceDispForm = "ribbonisorSequenceDispForm";

        public static string cnTabEditForm = "ribbonisorTabEditForm";
        public static string cnGroupEditForm = "ribbonisorGroupEditForm";
        public static string cnPositionEditForm = "ribbonisorPositionEditForm";
        public static string cnSequenceEditForm = "ribbonisorSequenceEditForm";

        public static string cnShowInList = "ribbonisorShowInList";
        public static string cnShowInNewForm = "ribbonisorShowInNewForm";
        public static string cnShowInDispForm = "ribbonisorShowInDispForm";
        public static string cnShowInEditForm = "ribbonisorShowInEditForm";


        public static string choiceIndividuell = "Individuell";




        public static string ctypeIdRibbonisorRibbon = "0x0100E1B47D14FEB646D4B7205CF0533B85E3";
        /// <summary>
        /// The feature receiver joins this relative path to the web URL with SPUtility.ConcatUrls
        /// to find the configuration list.
        /// </summary>
        public static string listUrlRibbonisor = "Lists/Ribbonisor";












        /// <summary>
        /// Example: tabName "Custom", groupName "Tools" and title "Größe &amp; Preis" give Id
        /// "Ribbon.Custom.Tools.RSButton.Groesse_AND_Preis" and Command that Id plus ".Click".
        /// LabelText keeps the raw title, escaped to "Größe &amp;amp; Preis". The attributes are
        /// separated by CRLF and indentation, which XML treats as plain whitespace.
        /// </summary>
        public static string GetButtonString(SPListItem buttonConfig, string tabName, string groupName, bool isDefault, string templateAlias, string sequence)
        {
            // Both the Id and the Command are built from the same CreateFunctionName output, so a
            // title change renames the command too. The title is read with ToString() and must not
            // be null; description and images fall back to fixed defaults. The item's values are
            // XML-escaped, as they stand in attributes.
            string buttonString = "<Button Id=\"Ribbon." + tabName + "." + groupName + ".RSButton." + SecurityElement.Escape(CreateFunctionName(buttonConfig[Globals.cnTitle].ToString())) + "\"\r\n" +
                                      "                                      Sequence=\"" + sequence + "\"\r\n" +
                                      "                                      Description=\"" + (buttonConfig[Globals.cnDescription] != null ? SecurityElement.Escape(buttonConfig[Globals.cnDescription].ToString()) : "Beschreibung") + "\"\r\n" +
                                      "                                      Command=\"Ribbon." + tabName + "." + groupName + ".RSButton." + SecurityElement.Escape(CreateFunctionName(buttonConfig[Globals.cnTitle].ToString())) + ".Click\"\r\n" +
                                      "                                      Image16by16=\"" + (buttonConfig[Globals.cnImage16x16] != null ? SecurityElement.Escape(buttonConfig[Globals.cnImage16x16].ToString()) : "/_layouts/15/images/Ribbonisor/ribbonisor_16.png") + "\"\r\n" +
                                      "                                      Image32by32=\"" + (buttonConfig[Globals.cnImage32x32] != null ? SecurityElement.Escape(buttonConfig[Globals.cnImage32x32].ToString()) : "/_layouts/15/images/Ribbonisor/ribbonisor_32.png") + "\"\r\n" +
                                      "                                      LabelText=\"" + SecurityElement.Escape(buttonConfig[Globals.cnTitle].ToString()) + "\"";

            // A default button closes the element straight after LabelText. Any other button gets
            // a TemplateAlias attribute so the group template can place it.
            if (isDefault)
            {
                buttonString += " />";
            }
            else
            {
                buttonString += "\r\n" +
                                "        TemplateAlias=\"" + templateAlias + "\" />";
            }

            return buttonString;
        }

        /// <summary>
        /// Turns a title into an id fragment: "Größe &amp; Preis" becomes "Groesse_AND_Preis". Only
        /// the listed characters are replaced, so other special characters pass through unchanged.
        /// Each umlaut pair maps to lower case, so two titles that differ only in that case give
        /// the same id.
        /// </summary>
        public static string CreateFunctionName(string objectTitle)
        {
            // String.Replace with two strings compares ordinally and is case sensitive, so each
            // upper and lower case umlaut needs its own call. A null title throws
            // NullReferenceException on the first Replace.
            return objectTitle.Replace(" ", "_")
                              .Replace("ä", "ae")
                              .Replace("Ä", "ae")
                              .Replace("ö", "oe")
                              .Replace("Ö", "oe")
                              .Replace("Ü", "ue")
                              .Replace("ü", "ue")
                              .Replace("ß", "ss")
                              .Replace("&", "AND");
        }

        /// <summary>
        /// Returns column names, not values; the caller reads those columns from the item itself.
        /// </summary>
        public static void GetPositionFields(DisplayTypes displayType, out string positionField, out string tabField, out string groupField, out string sequenceField)
        {
            // C# requires every out parameter to be set on every path. DisplayTypes.EMPTY, or any
            // value with no case, leaves all four as empty strings.
            positionField = "";
            tabField = "";
            groupField = "";
            sequenceField = "";


            switch (displayType)
            {
                case DisplayTypes.Liste:
                    {
                        positionField = Globals.cnPositionList;
                        tabField = Globals.cnTabList;
                        groupField = Globals.cnGroupList;
                        sequenceField = Globals.cnSequenceList;

                        break;
                    }
                case DisplayTypes.NewForm:
                    {
                        positionField = Globals.cnPositionNewForm;
                        tabField = Globals.cnTabNewForm;
                        groupField = Globals.cnGroupNewForm;
                        sequenceField = Globals.cnSequenceNewForm;

                        break;
                    }
                case DisplayTypes.DispForm:
                    {
                        positionField = Globals.cnPositionDispForm;
                        tabField = Globals.cnTabDispForm;
                        groupField = Globals.cnGroupDispForm;
                        sequenceField = Globals.cnSequenceDispForm;

                        break;
                    }
                case DisplayTypes.EditForm:
                    {
                        positionField = Globals.cnPositionEditForm;
                        tabField = Globals.cnTabEditForm;
                        groupField = Globals.cnGroupEditForm;
                        sequenceField = Globals.cnSequenceEditForm;

                        break;
                    }
            }
        }

        public static string GetStandardPattern(string positionName)
        {
            return "";
        }

        /// <summary>
        /// Tone 1 gives green, 0 gives red and any other value gives yellow, so StatusTone.Warning
        /// (2) falls to yellow.
        /// </summary>
        public static void AddStatusmessageToPage(System.Web.UI.Page page, string messageTitle, string messageBody, int messageStatus)
        {
            string statusPriColor;
            switch (messageStatus)
            {
                case 1:
                    statusPriColor = "green";
                    break;
                case 0:
                    statusPriColor = "red";
                    break;
                default:
                    statusPriColor = "yellow";
                    break;
            }

            // The script retries on a 500 ms timer because SP.UI.Status may not be loaded yet when
            // the page script runs. SP.SOD.executeFunc loads SP.js on demand before the status
            // call.
            StringBuilder script = new StringBuilder();
            script.AppendLine("<script>");
            script.AppendLine("var i = 1;");
            script.AppendLine("");
            script.AppendLine("function messageLoop () {");
            script.AppendLine("   setTimeout(function () {");
            script.AppendLine("      SP.SOD.executeFunc('SP.js', 'SP.UI.Status', function () {");
            script.AppendLine("          try {");
            // Title and body sit inside single-quoted JavaScript literals, so
            // JavaScriptStringEncode escapes quotes, backslashes and line breaks. The colour needs
            // no encoding, as it comes only from the three fixed names above.
            script.AppendLine("            statusID = SP.UI.Status.addStatus('" + HttpUtility.JavaScriptStringEncode(messageTitle) + "', '" + HttpUtility.JavaScriptStringEncode(messageBody) + "', true);");
            script.AppendLine("            SP.UI.Status.setStatusPriColor(statusID, '" + statusPriColor + "');");
            script.AppendLine("            success = true;");
            script.AppendLine("          } catch (e) { success = false; }");
            script.AppendLine("      });");
            script.AppendLine("      ");
            // The counter starts at 1 and the loop only schedules another try while it is below
            // 10, which caps the attempts at nine.
            script.AppendLine("      i++;");
            script.AppendLine("      if (i < 10 && !success) {");
            script.AppendLine("         messageLoop();");
            script.AppendLine("      }");
            script.AppendLine("   }, 500)");
            script.AppendLine("}");
            script.AppendLine("");
            script.AppendLine("messageLoop();");
            script.AppendLine("</script>");

            // The script is added as a LiteralControl at the end of the page's control collection,
            // so it renders after the page's existing controls.
            page.Controls.Add(new System.Web.UI.LiteralControl(script.ToString()));
        }

        /// <summary>
        /// Passes the enum's numeric value on, so Error (0) shows red and Warning (2) shows yellow.
        /// </summary>
        public static void AddStatusmessageToPage(System.Web.UI.Page page, string messageTitle, string messageBody, StatusTone messageStatus)
        {
            AddStatusmessageToPage(page, messageTitle, messageBody, (int)messageStatus);
        }
    }
}
