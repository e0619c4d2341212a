using Microsoft.SharePoint;
using Xunit;
using static Ribbonisor.Enumerations;

namespace Ribbonisor.Tests
{
    public class GlobalsTests
    {
        /// <summary>
        /// Each call makes a new web and list, so no test sees another's items. The item is never
        /// stored with Update; only its values are set.
        /// </summary>
        private static SPListItem NewButtonConfig(string title)
        {
            SPWeb web = new SPWeb("http://localhost");
            SPListItem item = web.Lists[web.Lists.Add("Ribbonisor", "", SPListTemplateType.GenericList)].Items.Add();
            item[Globals.cnTitle] = title;
            return item;
        }

        [Fact]
        public void CreateFunctionName_ReplacesSpacesUmlautsSharpSAndAmpersand()
        {
            // Capital umlauts are expected to become lowercase pairs (Ä to ae, Ü to ue), ö to
            // become oe, ß ss, & AND and each space an underscore, while other letters keep their
            // case and hyphens and digits stay.
            Assert.Equal("aerger_ueber_Groesse_AND_Preis", Globals.CreateFunctionName("Ärger über Größe & Preis"));
            Assert.Equal("ueben-1", Globals.CreateFunctionName("Üben-1"));
        }

        [Fact]
        public void GetButtonString_DefaultButtonHasNoTemplateAliasAndFallsBackToDefaults()
        {
            // true marks the default button and 20 is its sequence. With no description set,
            // "Beschreibung" is expected, and the space in the title becomes an underscore in Id
            // and Command.
            string button = Globals.GetButtonString(NewButtonConfig("Mail senden"), "RSTabT", "RSGrpG", true, "alias", "20");

            Assert.Contains("Id=\"Ribbon.RSTabT.RSGrpG.RSButton.Mail_senden\"", button);
            Assert.Contains("Command=\"Ribbon.RSTabT.RSGrpG.RSButton.Mail_senden.Click\"", button);
            Assert.Contains("Sequence=\"20\"", button);
            Assert.Contains("Description=\"Beschreibung\"", button);
            Assert.Contains("Image16by16=\"/_layouts/15/images/Ribbonisor/ribbonisor_16.png\"", button);
            Assert.DoesNotContain("TemplateAlias", button);
            Assert.EndsWith("LabelText=\"Mail senden\" />", button);
        }

        [Fact]
        public void GetButtonString_OtherButtonCarriesTheTemplateAlias()
        {
            SPListItem config = NewButtonConfig("Mail");
            config[Globals.cnDescription] = "Sendet eine Mail";

            // false marks a non-default button, which must carry the alias passed here as its
            // TemplateAlias.
            string button = Globals.GetButtonString(config, "RSTabT", "RSGrpG", false, "RSTabTRSGrpGRSButton0", "10");

            Assert.Contains("Description=\"Sendet eine Mail\"", button);
            Assert.EndsWith("TemplateAlias=\"RSTabTRSGrpGRSButton0\" />", button);
        }

        [Fact]
        public void GetPositionFields_NamesTheFieldsOfThePageKindAndNoneForEmpty()
        {
            Globals.GetPositionFields(DisplayTypes.DispForm, out string position, out string tab, out string group, out string sequence);
            Assert.Equal(new[] { Globals.cnPositionDispForm, Globals.cnTabDispForm, Globals.cnGroupDispForm, Globals.cnSequenceDispForm }, new[] { position, tab, group, sequence });

            // EMPTY names no page kind, so all four outputs are expected to be empty strings.
            Globals.GetPositionFields(DisplayTypes.EMPTY, out position, out tab, out group, out sequence);
            Assert.Equal(new[] { "", "", "", "" }, new[] { position, tab, group, sequence });
        }
    }
}
