/*
 * Builds a working-save XML document for the protocol form as one string, by appending elements in
 * a fixed order: the step number, institution and district identifiers, header-panel fields,
 * values taken from the save path, program and OS versions, and the version attributes of five
 * loaded definition documents. The step argument then selects which panels' text boxes follow.
 * Step 1 writes the first form panel, step 2 the first two, step 3 all three plus validation
 * output, and steps 0 and 4 the summation panel with the committee list, validation and a status.
 * Control text and most attribute values pass through escapeXml before insertion. A wait panel
 * stays on screen while the string is built.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using System.Web;
using System.Security;
using System.Text.RegularExpressions;
using Kalkulator1.AdditionalClass;

namespace Kalkulator1
{
    public partial class ProtocolForm : Form
    {
        #region methods

        #region generateSaves

        /// <summary>
        /// Metoda generuje plik XML zapisu roboczego
        /// </summary>
        /// <param name="step"></param>
        /// <returns>XML formie napisu</returns>
        private String generateSaves(int step)
        {
            // The wait panel is shown before any work and hidden at the end and in both catch
            // blocks, so it does not stay on screen when building fails.
            wait.setWaitPanel("Trwa zapisywanie protokołu", "Proszę czekać");
            wait.setVisible(true);
            // Starts empty so that, if an exception occurs, the method returns whatever text was
            // appended before the failure, or an empty string if it failed before the first
            // append.
            String xml = "";
            try
            {
                xml = "<?xml version=\"1.0\"?>";
                xml += "<save>";
                // The step number is stored first so that a reader of the save can tell which
                // sections follow; see the step branches below.
                xml += "<step>" + step + "</step>";
                xml += "<header>";
                // These three identifiers are written as they are, without escaping, unlike the
                // control text below.
                xml += "<id_intytucji>" + instId + "</id_intytucji>";
                xml += "<id_okregu>" + okregId + "</id_okregu>";
                xml += "<instJNS>" + instJNS + "</instJNS>";

                // Only TextBox and MaskedTextBox children of the header panel are saved, each as
                // an element named after the control, so control names must be valid XML element
                // names.
                foreach (Control c in protocolHeader.Controls)
                {
                    if (c is TextBox || c is MaskedTextBox)
                    {
                        xml += "<" + c.Name + ">" + escapeXml(c.Text) + "</" + c.Name + ">";
                    }
                }
                // The district, ward and institution type are recovered from the dash-separated
                // parts of the save path. For example, parts a, b, Obw12, InstWBP, c, Okr3.xml
                // give obw 12, typeInst WBP and okreg 3.
                String[] filename = savePath.Split('-');
                String okreg;
                String obw;
                String typeInst;
                if (filename.Length == 6)
                {
                    obw = filename[2].Replace("Obw", "");
                    typeInst = filename[3].Replace("Inst", "");
                    okreg = filename[5].Replace("Okr", "");
                    okreg = okreg.Replace(".xml", "");
                }
                else
                {
                    // Counting from the end selects the same parts as the fixed indices when there
                    // are exactly six, and still finds them when the path holds extra dashes
                    // earlier. With fewer than four parts the index is negative, and the resulting
                    // exception is caught below.
                    obw = filename[filename.Length - 4].Replace("Obw", "");
                    typeInst = filename[filename.Length - 3].Replace("Inst", "");
                    okreg = filename[filename.Length - 1].Replace("Okr", "");
                    okreg = okreg.Replace(".xml", "");
                }
                // The district number element is written only for the WBP and WBP_1 institution
                // types.
                if (typeInst == "WBP" || typeInst == "WBP_1")
                {
                    xml += "<nrOkregu>" + okreg + "</nrOkregu>";
                }
                // The program version and the operating system version string record the
                // environment that produced the save.
                xml += "<KalVersion>" + this.version.ToString() + "</KalVersion>";
                xml += "<system>" + Environment.OSVersion.VersionString + "</system>";
                // defklk lists each of the five definition documents by name with its version
                // attribute, always in the same order.
                xml += "<defklk>";

                XmlNode root;
                XmlNode att;
                String dataver;

                //
                //  Protocol Definition
                //
                root = protocolDefinition.SelectSingleNode("/protokol_info");
                // If the root path does not match, SelectSingleNode returns null and reading
                // Attributes throws, which ends the build through the general catch. A missing
                // attribute instead yields an empty data_wersji.
                att = root.Attributes.GetNamedItem("data_wersji");
                dataver = "";
                if (att != null)
                {
                    dataver = att.Value;
                }
                xml = xml + "<klk name=\"" + this.protocolDefinitionName + "\" data_wersji=\"" + dataver + "\"/>";

                //
                //  Committee Definition
                //
                root = committee.SelectSingleNode("/komisja_sklad");
                att = root.Attributes.GetNamedItem("data_wersji");
                dataver = "";
                if (att != null)
                {
                    dataver = att.Value;
                }
                xml = xml + "<klk name=\"" + this.committeeName + "\" data_wersji=\"" + dataver + "\"/>";

                //
                // Validate Definition
                //
                root = validateDefinition.SelectSingleNode("/validate_info");
                att = root.Attributes.GetNamedItem("data_wersji");
                dataver = "";
                if (att != null)
                {
                    dataver = att.Value;
                }
                xml = xml + "<klk name=\"" + this.validateDefinitionName + "\" data_wersji=\"" + dataver + "\"/>";

                //
                //  Candidates Definition
                //
                root = candidates.SelectSingleNode("/listy");
                // The candidate lists and header documents carry their date in data_aktualizacji,
                // but it is still written under the data_wersji name, so all five entries share
                // one shape.
                att = root.Attributes.GetNamedItem("data_aktualizacji");
                dataver = "";
                if (att != null)
                {
                    dataver = att.Value;
                }
                xml = xml + "<klk name=\"" + this.candidatesName + "\" data_wersji=\"" + dataver + "\"/>";

                //
                //  Header Definition
                //
                root = header.SelectSingleNode("/akcja_wyborcza");
                att = root.Attributes.GetNamedItem("data_aktualizacji");
                dataver = "";
                if (att != null)
                {
                    dataver = att.Value;
                }
                xml = xml + "<klk name=\"" + this.headerName + "\" data_wersji=\"" + dataver + "\"/>";

                xml += "</defklk>";

                xml += "</header>";
                // Steps 0 and 4 save the summation panel and the committee composition. They
                // differ in the status written, and step 0 also adds the bar code.
                if (step == 0 || step == 4)
                {
                    xml += "<form>";

                    foreach (Control c in SummationPanel.Controls)
                    {
                        if (c is TextBox || c is MaskedTextBox)
                        {
                            // Controls whose names start with Kandydtat also get an id_kand
                            // attribute, looked up in candidatesRule by the control name.
                            if (Regex.IsMatch(c.Name, "^Kandydtat"))
                            {
                                xml += "<" + c.Name + " id_kand=\"" + candidatesRule[c.Name] + "\">" + escapeXml(c.Text) + "</" + c.Name + ">";
                            }
                            else
                            {
                                xml += "<" + c.Name + ">" + escapeXml(c.Text) + "</" + c.Name + ">";
                            }
                        }
                    }
                    // xmlKandydaci is appended as it is, with no escaping, so it must already be
                    // well-formed XML content.
                    xml = xml + "<skresleni>" + xmlKandydaci + "</skresleni>";
                    xml += "</form>";

                    xml += "<komisja_sklad";
                    XmlNode committeeNode = committee.SelectSingleNode("/komisja_sklad");
                    // The root attributes of the committee definition are copied to the saved
                    // element, with the values escaped.
                    foreach (XmlAttribute attr in committeeNode.Attributes)
                    {
                        xml += " " + attr.Name + "=\"" + escapeXml(attr.Value) + "\"";
                    }
                    xml += ">";
                    // The loop stops one row short of Rows.Count, so the grid's last row is never
                    // saved.
                    for (int i = 0; i < personList.Rows.Count - 1; i++)
                    {
                        xml += "<osoba";
                        if (personList.Rows[i].Cells["Imię"] != null && personList.Rows[i].Cells["Imię"].Value != null)
                        {
                            // Name fields are URL-encoded rather than XML-escaped, so spaces
                            // become plus signs and non-ASCII letters become percent sequences;
                            // whatever loads the save has to decode them the same way. A missing
                            // cell or a null value gives an empty attribute.
                            xml += " imie=\"" + HttpUtility.UrlEncode(personList.Rows[i].Cells["Imię"].Value.ToString()) + "\"";
                        }
                        else
                        {
                            xml += " imie=\"\"";
                        }
                        if (personList.Rows[i].Cells["Drugie imię"] != null && personList.Rows[i].Cells["Drugie imię"].Value != null)
                        {
                            xml += " imie2=\"" + HttpUtility.UrlEncode(personList.Rows[i].Cells["Drugie imię"].Value.ToString()) + "\"";
                        }
                        else
                        {
                            xml += " imie2=\"\"";
                        }
                        if (personList.Rows[i].Cells["Nazwisko"] != null && personList.Rows[i].Cells["Nazwisko"].Value != null)
                        {
                            xml += " nazwisko=\"" + HttpUtility.UrlEncode(personList.Rows[i].Cells["Nazwisko"].Value.ToString()) + "\"";
                        }
                        else
                        {
                            xml += " nazwisko=\"\"";
                        }
                        if (personList.Rows[i].Cells["Funkcja"] != null && personList.Rows[i].Cells["Funkcja"].Value != null)
                        {
                            // The function field, unlike the three name fields, uses XML escaping.
                            xml += " funkcja=\"" + escapeXml(personList.Rows[i].Cells["Funkcja"].Value.ToString()) + "\"";
                        }
                        else
                        {
                            xml += " funkcja=\"\"";
                        }
                        // Only the cell value is checked here. Its ToString text goes in
                        // unescaped, and a null value is saved as False.
                        if (personList.Rows[i].Cells["action3"].Value != null)
                        {
                            xml += " obecny=\"" + personList.Rows[i].Cells["action3"].Value.ToString() + "\"";
                        }
                        else
                        {
                            xml += " obecny=\"False\"";
                        }
                        xml += "/>";
                    }
                    xml += "</komisja_sklad>";
                    // Step 0 is stored with status podpisany plus the bar code and its text, and
                    // step 4 with status roboczy. Both add the output of validateExportedXmlS(3)
                    // before the status.
                    if (step == 0)
                    {
                        xml += validateExportedXmlS(3);
                        xml += "<status>podpisany</status>";
                        xml += "<codeBar><code>" + codeBarCode + "</code><id>" + this.codeBarText + "</id></codeBar>";
                    }
                    if (step == 4)
                    {
                        xml += validateExportedXmlS(3);
                        xml += "<status>roboczy</status>";
                    }
                    // The hard warning code element is added only when codeWarning is non-empty.
                    if (codeWarning != "")
                    {
                        xml += "<hardWarningCode>" + codeWarning + "</hardWarningCode>";
                    }
                }
                // Step 1 saves only the first form panel, followed by the skresleni content, and
                // marks the save as roboczy.
                if (step == 1)
                {
                    xml += "<step1>";
                    foreach (Control c in Form1panel.Controls)
                    {
                        if (c is TextBox || c is MaskedTextBox)
                        {
                            if (Regex.IsMatch(c.Name, "^Kandydtat"))
                            {
                                xml += "<" + c.Name + " id_kand=\"" + candidatesRule[c.Name] + "\">" + escapeXml(c.Text) + "</" + c.Name + ">";
                            }
                            else
                            {
                                xml += "<" + c.Name + ">" + escapeXml(c.Text) + "</" + c.Name + ">";
                            }
                        }
                    }
                    xml = xml + "<skresleni>" + xmlKandydaci + "</skresleni>";
                    xml += "</step1>";
                    xml += " <status>roboczy</status>";
                }
                // Step 2 saves the first two form panels, and each is followed by its own copy of
                // the xmlKandydaci content.
                if (step == 2)
                {
                    xml += "<step1>";
                    foreach (Control c in Form1panel.Controls)
                    {
                        if (c is TextBox || c is MaskedTextBox)
                        {
                            if (Regex.IsMatch(c.Name, "^Kandydtat"))
                            {
                                xml += "<" + c.Name + " id_kand=\"" + candidatesRule[c.Name] + "\">" + escapeXml(c.Text) + "</" + c.Name + ">";
                            }
                            else
                            {
                                xml += "<" + c.Name + ">" + escapeXml(c.Text) + "</" + c.Name + ">";
                            }
                        }
                    }
                    xml = xml + "<skresleni>" + xmlKandydaci + "</skresleni>";
                    xml += "</step1>";

                    xml += "<step2>";
                    foreach (Control c in Form2panel.Controls)
                    {
                        if (c is TextBox || c is MaskedTextBox)
                        {
                            if (Regex.IsMatch(c.Name, "^Kandydtat"))
                            {
                                xml += "<" + c.Name + " id_kand=\"" + candidatesRule[c.Name] + "\" >" + escapeXml(c.Text) + "</" + c.Name + ">";
                            }
                            else
                            {
                                xml += "<" + c.Name + ">" + escapeXml(c.Text) + "</" + c.Name + ">";
                            }
                        }
                    }
                    xml = xml + "<skresleni>" + xmlKandydaci + "</skresleni>";
                    xml += "</step2>";
                    xml += "<status>roboczy</status>";
                }
                // Step 3 saves all three panels but, unlike steps 1 and 2, adds no skresleni
                // elements. It then appends the validation output, the roboczy status and the
                // optional warning code.
                if (step == 3)
                {
                    xml += "<step1>";
                    foreach (Control c in Form1panel.Controls)
                    {
                        if (c is TextBox || c is MaskedTextBox)
                        {
                            if (Regex.IsMatch(c.Name, "^Kandydtat"))
                            {
                                xml += "<" + c.Name + " id_kand=\"" + candidatesRule[c.Name] + "\">" + escapeXml(c.Text) + "</" + c.Name + ">";
                            }
                            else
                            {
                                xml += "<" + c.Name + ">" + escapeXml(c.Text) + "</" + c.Name + ">";
                            }
                        }
                    }
                    xml += "</step1>";

                    xml += "<step2>";
                    foreach (Control c in Form2panel.Controls)
                    {
                        if (c is TextBox || c is MaskedTextBox)
                        {
                            if (Regex.IsMatch(c.Name, "^Kandydtat"))
                            {
                                xml += "<" + c.Name + " id_kand=\"" + candidatesRule[c.Name] + "\" >" + escapeXml(c.Text) + "</" + c.Name + ">";
                            }
                            else
                            {
                                xml += "<" + c.Name + ">" + escapeXml(c.Text) + "</" + c.Name + ">";
                            }
                        }
                    }
                    xml += "</step2>";

                    xml += "<step3>";
                    foreach (Control c in SummationPanel.Controls)
                    {
                        if (c is TextBox || c is MaskedTextBox)
                        {
                            if (Regex.IsMatch(c.Name, "^Kandydtat"))
                            {
                                xml += "<" + c.Name + " id_kand=\"" + candidatesRule[c.Name] + "\" >" + escapeXml(c.Text) + "</" + c.Name + ">";
                            }
                            else
                            {
                                xml += "<" + c.Name + ">" + escapeXml(c.Text) + "</" + c.Name + ">";
                            }
                        }
                    }
                    xml += "</step3>";

                    xml += validateExportedXmlS(3);
                    xml += "<status>roboczy</status>";
                    if (codeWarning != "")
                    {
                        xml += "<hardWarningCode>" + codeWarning + "</hardWarningCode>";
                    }
                }
                // The report panel is saved for steps 0, 3 and 4, the ones that include the
                // summation panel.
                if (step == 0 || step == 4 || step == 3)
                {
                    xml += "<report>";
                    foreach (Control c in raportPanel.Controls)
                    {
                        if (c is TextBox || c is MaskedTextBox)
                        {
                            xml += "<" + c.Name + ">" + escapeXml(c.Text) + "</" + c.Name + ">";
                        }
                    }
                    xml += "</report>";
                }
                // The closing root tag is reached only when no exception occurred, so only then is
                // the string a complete document.
                xml += "</save>";
            }
            catch (IOException e)
            {
                // An IOException is handled like any other exception: the wait panel is hidden and
                // the message is shown. The partly built string is still returned.
                wait.setVisible(false);
                MessageBox.Show("Nie mozna zapisac pliku. Orginal Error: " + e.Message, "Error");
            }
            catch (Exception e)
            {
                wait.setVisible(false);
                MessageBox.Show("Nie mozna zapisac pliku. Orginal Error: " + e.Message, "Error");
            }
            // This runs on both the success and failure paths, so after a failure the panel is
            // hidden a second time.
            wait.setVisible(false);
            return xml;
        }

        /// <summary>
        /// Returns an empty string for null. Otherwise SecurityElement.Escape replaces the
        /// less-than, greater-than, ampersand, double-quote and single-quote characters with
        /// entities; for example, A&amp;B becomes A&amp;amp;B.
        /// </summary>
        private static String escapeXml(String value)
        {
            return value == null ? "" : SecurityElement.Escape(value);
        }
        #endregion generateSaves

        #endregion methods
    }
}
