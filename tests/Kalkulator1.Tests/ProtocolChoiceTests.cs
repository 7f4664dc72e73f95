/*
 * Opens protocols through the protocol list, after editing a per-test copy of the sample klk files
 * by plain text replacement. The list's klk folder is pointed at that copy by reflection. The open
 * helper copies the campaign header into the work folder and optionally writes a save file. It
 * then shows the list, reports whether the form opened and checks that the list's wait panel was
 * hidden either way. The tests read the form's private fields to see which definition, rules and
 * candidates were loaded, or check the messages that refused or moved a save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Xml;
using Xunit;

namespace Kalkulator1.Tests
{
    /// <summary>
    /// What a protocol opens with: variant definitions, missing or malformed klk files, the OU
    /// check of a saved protocol and a save moved to the name its header gives. Each test works
    /// on a copy of the sample klk folder in a temporary folder, which the list is pointed at.
    /// </summary>
    public class ProtocolChoiceTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own random folder,
        /// created in the constructor and deleted by Dispose.
        /// </summary>
        private readonly string klk = Path.Combine(Path.GetTempPath(), "klk-" + Path.GetRandomFileName());

        public ProtocolChoiceTests()
        {
            Directory.CreateDirectory(klk);
            // The sample files come from the klk folder beside the test assembly.
            foreach (string file in Directory.GetFiles(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "klk")))
                File.Copy(file, Path.Combine(klk, Path.GetFileName(file)));
        }

        public void Dispose()
        {
            Directory.Delete(klk, true);
        }

        /// <summary>Writes klk\name as a copy of klk\from with pairs of texts replaced.</summary>
        private void write(string name, string from, params string[] replace)
        {
            string text = File.ReadAllText(Path.Combine(klk, from));
            // The arguments are read as pairs, old text then new, and applied in order; when name
            // and from are the same, the file is edited in place.
            for (int i = 0; i < replace.Length; i += 2)
                text = text.Replace(replace[i], replace[i + 1]);
            File.WriteAllText(Path.Combine(klk, name), text);
        }

        /// <summary>A save whose header names the sample protocol: unit 120101, circuit 1, RDA 1, district 1.</summary>
        private const string save = "<save><step>1</step><header><instJNS>1</instJNS><jns_kod>120101</jns_kod><nrObwodu>1</nrObwodu>"
            + "<nrOkregu>1</nrOkregu><defklk><klk name=\"TEST2024-RDA\"/></defklk></header></save>";

        /// <summary>
        /// Opens saveName through a shown list whose klk folder is the test's, with the campaign
        /// header of the klk folder and, when given, a save file; runs body on the shown form and
        /// returns whether the form opened. The list's wait panel must be hidden afterwards.
        /// </summary>
        private bool open(string saveName, string ou, Action<ProtocolForm> body = null, string saveXml = null)
        {
            ProtocolsList list = Ui.NewList();
            typeof(ProtocolsList).GetField("klkPath", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(list, klk);
            // The first two dash-separated parts name the campaign header: for
            // TEST2024-120101-1-RDA-1-1.xml, TEST2024-120101.xml is copied into electoralEampaign,
            // overwriting any earlier copy.
            string[] part = saveName.Split('-');
            File.Copy(Path.Combine(klk, part[0] + "-" + part[1] + ".xml"), Ui.WorkPath + "/electoralEampaign/" + part[0] + "-" + part[1] + ".xml", true);
            if (saveXml != null)
                File.WriteAllText(Ui.WorkPath + "/saves/" + saveName, saveXml);
            list.Show();
            bool shown = Ui.Show(list, saveName, ou, body);
            // This is checked whether or not the form opened, so a refused or closed protocol must
            // also hide the wait panel.
            Assert.False(list.wait.getPanel().Visible);
            list.Dispose();
            return shown;
        }

        [Theory]
        [InlineData("_M", "126101", "Rada Gminy", false)]
        [InlineData("_D", "146501", "Dzielnicy", false)]
        [InlineData("_1", "120101", "Rada Gminy", true)]
        public void VariantDefinitionAndItsRulesAreTheOnesLoaded(string variant, string jns, string organ, bool oneCandidate)
        {
            // For unit jns this writes the campaign header with the organ text replaced, the
            // candidate lists, the third per-unit file, and a definition and validation file with
            // the variant suffix, whose version attribute and rule ids carry the suffix.
            write("TEST2024-" + jns + ".xml", "TEST2024-120101.xml", "120101", jns, "Rada Gminy\"", organ + "\"");
            write("TEST2024-RDA-" + jns + "-1.xml", "TEST2024-RDA-120101-1.xml");
            write("TEST2024-" + jns + "-1.xml", "TEST2024-120101-1.xml");
            write("TEST2024-RDA" + variant + ".xml", "TEST2024-RDA.xml", "data_wersji=\"2024-03-01\"", "data_wersji=\"" + variant + "\"");
            write("TEST2024-RDA" + variant + "_Walidacja.xml", "TEST2024-RDA_Walidacja.xml", "id=\"W", "id=\"" + variant);
            // With oneCandidate the lists hold one list with one candidate, and the form must
            // report one deleted candidate; otherwise it reports none.
            if (oneCandidate)
                File.WriteAllText(Path.Combine(klk, "TEST2024-RDA-" + jns + "-1.xml"),
                    "<listy><lista nr=\"1\" komitet=\"KW Alfa\" lista_status=\"R\"><kandydat id=\"K11\" nazwisko=\"NOWAK\" imie=\"Jan\" imie2=\"\" status=\"A\"/></lista></listy>");

            Assert.True(open("TEST2024-" + jns + "-1-RDA-1-1.xml", "TEST2024-" + jns + "-P-1", form =>
            {
                Assert.Equal(variant, ((XmlDocument)Ui.Get(form, "protocolDefinition")).DocumentElement.GetAttribute("data_wersji"));
                List<ValidationPatern> rules = (List<ValidationPatern>)Ui.Get(form, "lastValidators");
                // Rule ids W01 to W03 have become the suffix plus 01 to 03, for example _M01, _M02
                // and _M03.
                Assert.Equal(new[] { variant + "01", variant + "02", variant + "03" }, rules.Select(r => r.getId()));
                Assert.Equal(oneCandidate ? 1 : 0, (int)Ui.Get(form, "deletedCandidates"));
            }), string.Join(" | ", Ui.Messages));
        }

        [Theory]
        [InlineData("TEST2024-RDA.xml", null, "Nie pobrano wszystkich plików klk.")]
        [InlineData("TEST2024-RDA-120101-1.xml", null, "Nie pobrano wszystkich plików klk.")]
        [InlineData("TEST2024-120101-1.xml", null, "Nie pobrano wszystkich plików klk.")]
        [InlineData("TEST2024-RDA_Walidacja.xml", null, "Nie pobrano wszystkich plików klk.")]
        [InlineData("TEST2024-RDA.xml", "<protokol_info><header type=\"header\">", "Nieprawidłowy XML")]
        public void MissingOrMalformedKlkFileClosesTheFormAndTheListGoesOn(string file, string content, string message)
        {
            // A null content deletes the file; otherwise the file is replaced by the given text,
            // here XML that is cut off.
            if (content == null)
                File.Delete(Path.Combine(klk, file));
            else
                File.WriteAllText(Path.Combine(klk, file), content);

            Assert.False(open(Ui.SaveName, Ui.OU));
            Assert.Contains(Ui.Messages, m => m.StartsWith(message));
        }

        [Theory]
        [InlineData("TEST2024-120101-O", true)]
        [InlineData("TEST2024-120101-A", true)]
        [InlineData("TEST2024-120101-Z-1", true)]
        [InlineData("TEST2024-120101-P-2", false)]
        [InlineData("TEST2024-120101-Z-2", false)]
        [InlineData("TEST2024-120102-A", false)]
        public void SaveOfAnotherCommissionIsRefused(string ou, bool opens)
        {
            // The save's header names unit 120101 and circuit 1. The OU values with O, A or Z-1
            // for that unit open it. P-2, Z-2 and another unit get the refusal message and no
            // form.
            Assert.Equal(opens, open(Ui.SaveName, ou, saveXml: save));
            Assert.Equal(!opens, Ui.Messages.Contains("Nie jesteś uprowniony do wypełniana tego protokołu."));
        }

        [Fact]
        public void TitleWithoutBoldCommentedRulesAndAListOutOfTheRunningOpen()
        {
            // Three edits that must not stop the protocol from opening: a title with no bold
            // attribute, an XML comment before the soft rule, and, placed before list 1, a list
            // with status U and no number holding candidate K01 of status S.
            write("TEST2024-RDA.xml", "TEST2024-RDA.xml", "<title bold=\"true\">PROTOKÓŁ", "<title>PROTOKÓŁ");
            write("TEST2024-RDA_Walidacja.xml", "TEST2024-RDA_Walidacja.xml", "<validate type=\"miekki\"", "<!-- miękka --><validate type=\"miekki\"");
            write("TEST2024-RDA-120101-1.xml", "TEST2024-RDA-120101-1.xml", "<lista nr=\"1\"", "<lista lista_status=\"U\"><kandydat id=\"K01\" status=\"S\"/></lista><lista nr=\"1\"");

            Assert.True(open(Ui.SaveName, Ui.OU, form =>
            {
                Assert.Contains(Ui.Find<Panel>(form, "protocolHeader").Controls.OfType<Label>(), l => l.Text.StartsWith("PROTOKÓŁ"));
                // The comment adds or drops no rule: the ids stay W01 to W03.
                Assert.Equal(new[] { "W01", "W02", "W03" }, ((List<ValidationPatern>)Ui.Get(form, "lastValidators")).Select(r => r.getId()));
                // The inserted candidate appears in xmlKandydaci as a KandydtatS0_1 element marked
                // X, while list 2 still gets a field for its third candidate.
                Assert.Equal("<KandydtatS0_1 id_kand=\"K01\">X</KandydtatS0_1>", Ui.Get(form, "xmlKandydaci"));
                Assert.True(Ui.Find<Panel>(form, "Form1panel").Controls.ContainsKey("Kandydtat2_3"));
            }), string.Join(" | ", Ui.Messages));
        }

        [Fact]
        public void SaveNamedOtherThanItsHeaderIsMovedAndOpensFromThere()
        {
            // The requested name has RDA-01-1 where the header's numbers give 1, so the save is
            // moved to Ui.SaveName and opened from there.
            Assert.True(open("TEST2024-120101-1-RDA-01-1.xml", Ui.OU, form =>
            {
                Assert.EndsWith(Ui.SaveName, (string)Ui.Get(form, "savePath"));
                Assert.True(Ui.Find<Panel>(form, "Form1panel").Controls.ContainsKey("Kandydtat2_2"));
            }, save), string.Join(" | ", Ui.Messages));
            Assert.Contains("Protokół został przeniesiony do pliku: " + Ui.SaveName, Ui.Messages);
            Assert.True(File.Exists(Ui.SavePath));
            Assert.False(File.Exists(Ui.WorkPath + "/saves/TEST2024-120101-1-RDA-01-1.xml"));

            // Moved to a unit with no campaign header, its files are missing and it closes.
            Assert.False(open(Ui.SaveName, "TEST2024-120102-A", saveXml: save.Replace("120101", "120102")));
            // The move follows the header's unit, 120102, not the unit in the requested name.
            Assert.Contains("Protokół został przeniesiony do pliku: TEST2024-120102-1-RDA-1-1.xml", Ui.Messages);
            Assert.Contains("Nie pobrano wszystkich plików klk.", Ui.Messages);
        }
    }
}
