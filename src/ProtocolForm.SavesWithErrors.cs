/*
 * Builds a save file for the protocol form as one XML string and overwrites savePath with it. The
 * string holds a header made from the header controls, parts of the savePath file name and the
 * version attributes of five loaded definition documents, then the panels that match the given
 * step, then the caller's errors fragment. isSave reads the step number back from a loaded save
 * document. The key and focus handlers share lastControl and refocusing: LostFocus records the
 * control being left and pulls focus back when it is empty, and the click handlers select
 * lastControl again.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;

using System.Xml;
using System.Web;

using Kalkulator1.AdditionalClass;

namespace Kalkulator1
{
    public partial class ProtocolForm : System.Windows.Forms.Form
    {
        /// <summary>
        /// The step decides which sections are written. Steps 0 and 4 write the summation form, the
        /// committee list and the report; step 1 writes step1; step 2 writes step1 and step2; step
        /// 3 writes step1 to step3 plus the report. Any other value writes only the header and
        /// errors. errors is appended as it is, so it must already be XML markup that fits inside
        /// save.
        /// </summary>
        private void saves(int step, string errors)
        {
            // The wait panel is hidden again at the end on every path, because neither catch block
            // rethrows.
            wait.setWaitPanel("Trwa zapisywanie protokołu", "Proszę czekać");
            wait.setVisible(true);
            try
            {
                // Control texts and attribute values go through escapeXml. Element names come from
                // control.Name, and ids, version strings and file-name parts are concatenated
                // directly, so each control name must be a valid XML element name.
                string xml = "<?xml version=\"1.0\"?>";
                xml += "<save>";
                xml = xml + "<step>" + step + "</step>";

                //zapis headera protokołu
                xml += "<header>";
                xml = xml + "<id_intytucji>" + instId + "</id_intytucji>";
                xml = xml + "<id_okregu>" + okregId + "</id_okregu>";
                xml = xml + "<instJNS>" + instJNS + "</instJNS>";
                // Only TextBox and MaskedTextBox controls that sit directly in protocolHeader are
                // written, in Controls collection order, each as an element named after the
                // control; controls inside nested containers are not visited.
                foreach (Control control in protocolHeader.Controls)
                {
                    if ((control is TextBox) || (control is MaskedTextBox))
                    {
                        xml = xml + "<" + control.Name + ">" + escapeXml(control.Text) + "</" + control.Name + ">";
                    }
                }

                // The parts come from splitting savePath on '-'. With exactly six parts, fixed
                // indexes 2, 3 and 5 are used. Otherwise the parts are counted from the end
                // (fourth from last, third from last, last), so a hyphen earlier in the directory
                // path does not shift them. Fewer than four parts gives a negative index, and that
                // exception is caught below, so no file is written.
                string[] splitedProtocolName = savePath.Split(new char[] { '-' });
                // Example: "a-b-Obw12-InstWBP-x-Okr3.xml" gives nrObwodu "12", instytucja "WBP"
                // and nrOkregu "3".
                string nrObwodu;
                string instytucja;
                string nrOkregu;

                if (splitedProtocolName.Length == 6)
                {
                    nrObwodu = splitedProtocolName[2].Replace("Obw", "");
                    instytucja = splitedProtocolName[3].Replace("Inst", "");
                    nrOkregu = splitedProtocolName[5].Replace("Okr", "");

                    // Only the last part carries the file extension, so ".xml" is stripped from
                    // nrOkregu alone.
                    nrOkregu = nrOkregu.Replace(".xml", "");
                }
                else
                {
                    nrObwodu = splitedProtocolName[splitedProtocolName.Length - 4].Replace("Obw", "");
                    instytucja = splitedProtocolName[splitedProtocolName.Length - 3].Replace("Inst", "");
                    nrOkregu = splitedProtocolName[splitedProtocolName.Length - 1].Replace("Okr", "");
                    nrOkregu = nrOkregu.Replace(".xml", "");
                }

                // nrOkregu is written only when instytucja is exactly "WBP" or "WBP_1"; for
                // example "Inst_WBP" would not match.
                if (instytucja == "WBP" || instytucja == "WBP_1")
                {
                    xml += "<nrOkregu>" + nrOkregu + "</nrOkregu>";

                }
                xml += "<KalVersion>" + version + "</KalVersion>";
                // Records the operating system version string of the machine that wrote the file.
                xml += "<system>" + Environment.OSVersion.VersionString + "</system>";
                //zapis wersji slownika
                xml += "<defklk>";
                {
                    // Each of these five blocks adds one klk element to defklk, holding a
                    // document's name and a version attribute. The attribute read differs per
                    // document: data_wersji, data_aktualizacji or data-ost-aktualizacji. A missing
                    // attribute gives an empty data_wersji. A missing root node leaves node null,
                    // the attribute access throws, and the save is abandoned through the catch.
                    XmlNode node = protocolDefinition.SelectSingleNode("/protokol_info");
                    XmlNode wersja = node.Attributes.GetNamedItem("data_wersji");
                    string data_wersji = "";
                    if (wersja != null)
                    {
                        data_wersji = wersja.Value;
                    }
                    xml = xml + "<klk name=\"" + protocolDefinitionName + "\" data_wersji=\"" + data_wersji + "\"/>";
                }

                {
                    XmlNode node = committee.SelectSingleNode("/komisja_sklad");
                    XmlNode wersja = node.Attributes.GetNamedItem("data_wersji");
                    string data_wersji = "";
                    if (wersja != null)
                    {
                        data_wersji = wersja.Value;
                    }
                    xml = xml + "<klk name=\"" + committeeName + "\" data_wersji=\"" + data_wersji + "\"/>";
                }
                {
                    XmlNode node = validateDefinition.SelectSingleNode("/validate_info");
                    XmlNode wersja = node.Attributes.GetNamedItem("data_wersji");
                    string data_wersji = "";
                    if (wersja != null)
                    {
                        data_wersji = wersja.Value;
                    }
                    xml = xml + "<klk name=\"" + validateDefinitionName + "\" data_wersji=\"" + data_wersji + "\"/>";
                }
                {
                    XmlNode node = candidates.SelectSingleNode("/listy");
                    XmlNode wersja = node.Attributes.GetNamedItem("data_aktualizacji");
                    string data_wersji = "";
                    if (wersja != null)
                    {
                        data_wersji = wersja.Value;
                    }
                    xml = xml + "<klk name=\"" + candidatesName + "\" data_wersji=\"" + data_wersji + "\"/>";
                }
                {
                    XmlNode node = header.SelectSingleNode("/akcja_wyborcza");
                    XmlNode wersja = node.Attributes.GetNamedItem("data-ost-aktualizacji");
                    string data_wersji = "";
                    if (wersja != null)
                    {
                        data_wersji = wersja.Value;
                    }
                    xml = xml + "<klk name=\"" + headerName + "\" data_wersji=\"" + data_wersji + "\"/>";
                }
                xml += "</defklk>";
                xml += "</header>";

                // Steps 0 and 4 store the values of SummationPanel under form.
                if (step == 0 || step == 4)
                {
                    xml += "<form>";
                    //save form
                    foreach (Control control in SummationPanel.Controls)
                    {
                        if ((control is TextBox) || (control is MaskedTextBox))
                        {
                            // Controls whose name starts with "Kandydtat" also get an id_kand
                            // attribute, which is looked up in candidatesRule by the control name.
                            if (System.Text.RegularExpressions.Regex.IsMatch(control.Name, @"^Kandydtat"))
                            {
                                xml = xml + "<" + control.Name + " id_kand=\"" + candidatesRule[control.Name] + "\">" + escapeXml(control.Text) + "</" + control.Name + ">";
                            }
                            else
                            {
                                xml = xml + "<" + control.Name + ">" + escapeXml(control.Text) + "</" + control.Name + ">";
                            }
                        }
                    }
                    // xmlKandydaci is inserted unescaped inside skresleni, so it has to be
                    // ready-made markup or plain text without markup characters.
                    xml = xml + "<skresleni>" + xmlKandydaci + "</skresleni>";
                    xml += "</form>";

                    //save committee
                    xml += "<komisja_sklad";
                    // Every attribute of the committee root element is copied onto komisja_sklad,
                    // and each value is escaped.
                    XmlNode committee_attributes = committee.SelectSingleNode("/komisja_sklad");
                    foreach (XmlAttribute attribute in committee_attributes.Attributes)
                    {
                        xml = xml + " " + attribute.Name + "=\"" + escapeXml(attribute.Value) + "\"";
                    }
                    xml += ">";
                    // The loop stops one row short, so the last row of personList is never
                    // written; with zero rows the loop body does not run.
                    for (int i = 0; i < personList.Rows.Count - 1; i++)
                    {
                        xml += "<osoba";
                        if (personList.Rows[i].Cells["Imię"] != null && personList.Rows[i].Cells["Imię"].Value != null)
                        {
                            // The first name, second name and surname are URL-encoded, not
                            // XML-escaped, while funkcja uses escapeXml. A reader must decode each
                            // attribute in the matching way; for example "Anna Maria" is stored as
                            // "Anna+Maria".
                            xml = xml + " imie=\"" + HttpUtility.UrlEncode(personList.Rows[i].Cells["Imię"].Value.ToString()) + "\"";
                        }
                        else
                        {
                            xml += " imie=\"\"";
                        }
                        if (personList.Rows[i].Cells["Drugie imię"] != null && personList.Rows[i].Cells["Drugie imię"].Value != null)
                        {
                            xml = xml + " imie2=\"" + HttpUtility.UrlEncode(personList.Rows[i].Cells["Drugie imię"].Value.ToString()) + "\"";
                        }
                        else
                        {
                            xml += " imie2=\"\"";
                        }
                        if (personList.Rows[i].Cells["Nazwisko"] != null && personList.Rows[i].Cells["Nazwisko"].Value != null)
                        {
                            xml = xml + " nazwisko=\"" + HttpUtility.UrlEncode(personList.Rows[i].Cells["Nazwisko"].Value.ToString()) + "\"";
                        }
                        else
                        {
                            xml += " nazwisko=\"\"";
                        }
                        if (personList.Rows[i].Cells["Funkcja"] != null && personList.Rows[i].Cells["Funkcja"].Value != null)
                        {
                            xml = xml + " funkcja=\"" + escapeXml(personList.Rows[i].Cells["Funkcja"].Value.ToString()) + "\"";
                        }
                        else
                        {
                            xml += " funkcja=\"\"";
                        }
                        // The action3 cell's value is written through its string form, and a null
                        // value is stored as obecny="False".
                        if (personList.Rows[i].Cells["action3"].Value != null)
                        {
                            xml = xml + " obecny=\"" + personList.Rows[i].Cells["action3"].Value + "\"";
                        }
                        else
                        {
                            xml += " obecny=\"False\"";
                        }
                        xml += "/>";
                    }
                    xml += "</komisja_sklad>";
                    // Only step 0 is marked podpisany and carries codeBar with codeBarCode and
                    // codeBarText; step 4 is saved as roboczy without a bar code.
                    if(step==0)
                    {
                        xml += "<status>podpisany</status>";
                        xml = xml + "<codeBar><code>" + codeBarCode + "</code><id>" + codeBarText + "</id></codeBar>";
                    }
                   if(step==4)
                    {
                        xml += "<status>roboczy</status>";
                    }
                    // A null codeWarning also passes this test and writes an empty hardWarningCode
                    // element, because concatenating null adds nothing.
                    if(codeWarning!="")
                    {
                        xml = xml + "<hardWarningCode>" + codeWarning + "</hardWarningCode>";
                    }
                }
                // Step 1 saves only Form1panel, together with one copy of skresleni.
                if(step==1)
                {
                    xml += "<step1>";
                    //save form
                    foreach (Control control in Form1panel.Controls)
                    {
                        if ((control is TextBox) || (control is MaskedTextBox))
                        {
                            if (System.Text.RegularExpressions.Regex.IsMatch(control.Name, "^Kandydtat"))
                            {
                                xml = xml + "<" + control.Name + " id_kand=\"" + candidatesRule[control.Name] + "\">" + escapeXml(control.Text) + "</" + control.Name + ">";
                            }
                            else
                            {
                                xml = xml + "<" + control.Name + ">" + escapeXml(control.Text) + "</" + control.Name + ">";
                            }
                        }
                    }
                    xml = xml + "<skresleni>" + xmlKandydaci + "</skresleni>";
                    xml += "</step1>";
                    xml += " <status>roboczy</status>";
                }
                // Step 2 writes Form1panel under step1 and Form2panel under step2; each section
                // gets its own copy of the same xmlKandydaci.
                if (step == 2)
                {
                    xml += "<step1>";
                    //save form
                    foreach (Control control in Form1panel.Controls)
                    {
                        if ((control is TextBox) || (control is MaskedTextBox))
                        {
                            if (System.Text.RegularExpressions.Regex.IsMatch(control.Name, "^Kandydtat"))
                            {
                                xml = xml + "<" + control.Name + " id_kand=\"" + candidatesRule[control.Name] + "\">" + escapeXml(control.Text) + "</" + control.Name + ">";
                            }
                            else
                            {
                                xml = xml + "<" + control.Name + ">" + escapeXml(control.Text) + "</" + control.Name + ">";
                            }
                        }
                    }
                    xml = xml + "<skresleni>" + xmlKandydaci + "</skresleni>";
                    xml += "</step1>"; 
                    xml += "<step2>";
                    //save form
                    foreach (Control control in Form2panel.Controls)
                    {
                        if ((control is TextBox) || (control is MaskedTextBox))
                        {
                            if (System.Text.RegularExpressions.Regex.IsMatch(control.Name, "^Kandydtat"))
                            {
                                xml = xml + "<" + control.Name + " id_kand=\"" + candidatesRule[control.Name] + "\" >" + escapeXml(control.Text) + "</" + control.Name + ">";
                            }
                            else
                            {
                                xml = xml + "<" + control.Name + ">" + escapeXml(control.Text) + "</" + control.Name + ">";
                            }
                        }
                    }
                    xml = xml + "<skresleni>" + xmlKandydaci + "</skresleni>";
                    xml += "</step2>";
                    xml += "<status>roboczy</status>";
                }
                // Step 3 writes all three panels, and the summation panel goes under step3 instead
                // of form. The status stays roboczy, and hardWarningCode follows the same rule as
                // for steps 0 and 4.
                if (step == 3)
                {
                    xml += "<step1>";
                    //save form
                    foreach (Control control in Form1panel.Controls)
                    {
                        if ((control is TextBox) || (control is MaskedTextBox))
                        {
                            if (System.Text.RegularExpressions.Regex.IsMatch(control.Name, "^Kandydtat"))
                            {
                                xml = xml + "<" + control.Name + " id_kand=\"" + candidatesRule[control.Name] + "\">" + escapeXml(control.Text) + "</" + control.Name + ">";
                            }
                            else
                            {
                                xml = xml + "<" + control.Name + ">" + escapeXml(control.Text) + "</" + control.Name + ">";
                            }
                        }
                    }
                    xml = xml + "<skresleni>" + xmlKandydaci + "</skresleni>";
                    xml += "</step1>";

                    xml += "<step2>";
                    //save form
                    foreach (Control control in Form2panel.Controls)
                    {
                        if ((control is TextBox) || (control is MaskedTextBox))
                        {
                            if (System.Text.RegularExpressions.Regex.IsMatch(control.Name, "^Kandydtat"))
                            {
                                xml = xml + "<" + control.Name + " id_kand=\"" + candidatesRule[control.Name] + "\" >" + escapeXml(control.Text) + "</" + control.Name + ">";
                            }
                            else
                            {
                                xml = xml + "<" + control.Name + ">" + escapeXml(control.Text) + "</" + control.Name + ">";
                            }
                        }
                    }
                    xml = xml + "<skresleni>" + xmlKandydaci + "</skresleni>";
                    xml += "</step2>";
                    xml += "<step3>";

                    //save form
                    foreach (Control control in SummationPanel.Controls)
                    {
                        if ((control is TextBox) || (control is MaskedTextBox))
                        {
                            if (System.Text.RegularExpressions.Regex.IsMatch(control.Name, "^Kandydtat"))
                            {
                                xml = xml + "<" + control.Name + " id_kand=\"" + candidatesRule[control.Name] + "\" >" + escapeXml(control.Text) + "</" + control.Name + ">";
                            }
                            else
                            {
                                xml = xml + "<" + control.Name + ">" + escapeXml(control.Text) + "</" + control.Name + ">";
                            }
                        }
                    }
                    xml = xml + "<skresleni>" + xmlKandydaci + "</skresleni>";
                    xml += "</step3>";
                    xml += "<status>roboczy</status>";
                    if (codeWarning != "")
                    {
                        xml = xml + "<hardWarningCode>" + codeWarning + "</hardWarningCode>";
                    }
                }
                //zapis raportu
                if (step == 0 || step == 4 || step == 3)
                {
                    xml += "<report>";
                    foreach (Control control in raportPanel.Controls)
                    {
                        if ((control is TextBox) || (control is MaskedTextBox))
                        {
                            xml = xml + "<" + control.Name + ">" + escapeXml(control.Text) + "</" + control.Name + ">";
                        }
                    }
                    xml += "</report>";
                }
                //save errors
                xml += errors;

                xml += "</save>";
                // The file is opened only after the whole string is built, with append set to
                // false. An exception during building therefore leaves any existing file at
                // savePath unchanged, and a successful save replaces its whole content.
                StreamWriter sw = new StreamWriter(savePath, false);
                sw.Write(xml);
                sw.Close();

            }
            catch (IOException e)
            {
                wait.setVisible(false);
                System.Windows.Forms.MessageBox.Show("Nie mozna zapisac pliku. Orginal Error: " + e.Message, "Error");
            }
            catch (Exception e)
            {
                wait.setVisible(false);
                System.Windows.Forms.MessageBox.Show("Nie mozna zapisac pliku. Orginal Error: " + e.Message, "Error");
            }
            wait.setVisible(false);
        }

        /// <summary>
        /// Returns the number stored in /save/step of the loaded save document, which saves writes
        /// as the first child of save. It returns -1 when that node is absent, and a non-numeric
        /// value makes Convert.ToInt32 throw FormatException.
        /// </summary>
        private int isSave()
        {
            XmlNode node = save.SelectSingleNode("/save/step");
            if (node != null)
            {
                return Convert.ToInt32(node.InnerText);
            }
            else return -1;
        }

        /// <summary>
        /// Arrow and Return keys move focus only when the active control is not empty, so an empty
        /// field keeps focus. When protocolForm2 has the GradientInactiveCaption colour, Down and
        /// Up are swapped: Down moves backward and Up moves forward. Return moves forward in both
        /// branches, but only while protocolSummation does not have that colour. The
        /// SelectNextControl arguments limit movement to tab stops, include nested controls and
        /// wrap around.
        /// </summary>
        private void ProtocolForm_KeyDown(Object sender, KeyEventArgs e)
        {
            Control form = (Control)sender;
            if (protocolForm2.BackColor != System.Drawing.SystemColors.GradientInactiveCaption)
            {
                if (ActiveControl.Text != "")
                {
                    if (e.KeyCode == Keys.Down)
                    {
                        form.SelectNextControl(this.ActiveControl, true, true, true, true);
                    }
                    if (e.KeyCode == Keys.Return && protocolSummation.BackColor != System.Drawing.SystemColors.GradientInactiveCaption)
                    {
                        form.SelectNextControl(this.ActiveControl, true, true, true, true);
                    }
                    else if (e.KeyCode == Keys.Up)
                    {
                        form.SelectNextControl(this.ActiveControl, false, true, true, true);
                    }
                }
            }
            else
            {
                if (ActiveControl.Text != "")
                {
                    if (e.KeyCode == Keys.Down)
                    {
                        form.SelectNextControl(this.ActiveControl, false, true, true, true);
                    }
                    else if (e.KeyCode == Keys.Up)
                    {
                        form.SelectNextControl(this.ActiveControl, true, true, true, true);
                    }
                    if (e.KeyCode == Keys.Return && protocolSummation.BackColor != System.Drawing.SystemColors.GradientInactiveCaption)
                    {
                        form.SelectNextControl(this.ActiveControl, true, true, true, true);
                    }
                }
            }
        }

        /// <summary>
        /// Setting ActiveControl inside LostFocus moves focus and raises focus events again; this
        /// flag makes the nested LostFocus call return at once instead of recursing.
        /// </summary>
        private bool refocusing;

        /// <summary>
        /// Records the control being left as lastControl. If its text is empty, focus is forced
        /// back to it, so a field cannot be left blank by moving focus.
        /// </summary>
        private void LostFocus(object sender, System.EventArgs e)
        {
            if (refocusing) return;
            lastControl = sender as Control;
            if(lastControl.Text == "")
            {
                refocusing = true;
                ActiveControl = lastControl;
                refocusing = false;
            }
        }

        /// <summary>
        /// A click on the header area selects lastControl again when the current step's panel
        /// (protocolForm1, protocolForm2 or protocolSummation for steps 1 to 3) has the
        /// GradientInactiveCaption colour and clicNext is false. lastControl must already have been
        /// set by LostFocus.
        /// </summary>
        private void Control_SHead_MouseClick(object sender, MouseEventArgs e)
        {
            if (currentStep == 1 && protocolForm1.BackColor==SystemColors.GradientInactiveCaption && !clicNext)
            {
                lastControl.Select();
            }
            if (currentStep == 2 && protocolForm2.BackColor == SystemColors.GradientInactiveCaption && !clicNext)
            {
                lastControl.Select();
            }
            if (currentStep == 3 && protocolSummation.BackColor == SystemColors.GradientInactiveCaption && !clicNext)
            {
                lastControl.Select();
            }
        }

        /// <summary>
        /// The per-step click handlers select lastControl again for their own step, with no colour
        /// check and only while clicNext is false.
        /// </summary>
        private void Control_S1_MouseClick(object sender, MouseEventArgs e)
        {
            if (currentStep == 1 && !clicNext)
            {
                lastControl.Select();
            }
        }
        private void Control_S2_MouseClick(object sender, MouseEventArgs e)
        {
            if (currentStep == 2 && !clicNext)
            {
                lastControl.Select();
            }
        }
        private void Control_S3_MouseClick(object sender, MouseEventArgs e)
        {
            if (currentStep == 3 && !clicNext)
            {
                lastControl.Select();
            }
        }

    }
}
