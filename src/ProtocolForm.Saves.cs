/*
 * Writes the protocol form's current state to the XML save file named by savePath, building the
 * whole document as one string and writing it in a single pass. The step argument picks the
 * sections. Steps 1, 2 and 3 write the first one, two or three entry panels, and step 3 adds the
 * validation result, marked with the status roboczy. Step 0 writes a signed save and step 4 a
 * working save, each holding the summation panel, the committee members and the validation result.
 * The header, with the versions of the loaded definition documents, is written for every step, and
 * a wait panel covers the whole operation.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.IO;
using System.Xml;
using System.Text.RegularExpressions;
using Kalkulator1.AdditionalClass;
using System.Xml.XPath;
using System.Web;
using System.Security;

namespace Kalkulator1
{
    public partial class ProtocolForm : Form
    {
        /// <summary>
        /// Returns true once the file is written. Any exception along the way shows a message box
        /// and returns false, and no file is written, because the write is the last step.
        /// </summary>
        private bool saves(int step)
        {
            // The wait panel is hidden again on the success path and in both catch blocks, so each
            // way out of the method clears it.
            wait.setWaitPanel("Trwa zapisywanie protokołu", "Proszę czekać");
            wait.setVisible(true);
            try
            {
                // The XML is built by plain concatenation. Element names are taken straight from
                // control names, and text values pass through SecurityElement.Escape, which turns
                // &, <, >, quotes and apostrophes into entities.
                String xmlBody = "<?xml version=\"1.0\"?>";
                xmlBody = xmlBody + "<save>";
                xmlBody = xmlBody + "<step>" + step.ToString() + "</step>";

                xmlBody = xmlBody + "<header>";
                xmlBody = xmlBody + "<id_intytucji>" + instId + "</id_intytucji>";
                xmlBody = xmlBody + "<id_okregu>" + okregId + "</id_okregu>";
                xmlBody = xmlBody + "<instJNS>" + instJNS + "</instJNS>";
                // Only the direct children of protocolHeader are visited, and each TextBox or
                // MaskedTextBox becomes one element named after the control.
                foreach (Control x in protocolHeader.Controls)
                {
                    if (x is TextBox || x is MaskedTextBox)
                    {
                        xmlBody = xmlBody + "<" + x.Name + ">" + SecurityElement.Escape(x.Text) + "</" + x.Name + ">";
                    }
                }
                // The district, institution and constituency codes are read from dash-separated
                // parts of the save path. For example, "a-b-Obw12-Inst3-c-Okr5.xml" gives obw
                // "12", inst "3" and okr "5".
                String[] splitedProtocolName = savePath.Split('-');
                String obw, inst, okr;
                // For six parts, Length-4, Length-3 and Length-1 are 2, 3 and 5, so both branches
                // pick the same parts. With any other count, the else branch counts from the end,
                // so extra dashes earlier in the path do not shift the result. A path with fewer
                // than four parts makes the index negative, and the general catch returns false.
                if (splitedProtocolName.Length == 6)
                {
                    obw = splitedProtocolName[2].Replace("Obw", "");
                    inst = splitedProtocolName[3].Replace("Inst", "");
                    okr = splitedProtocolName[5].Replace("Okr", "");
                    okr = okr.Replace(".xml", "");
                }
                else
                {
                    obw = splitedProtocolName[splitedProtocolName.Length - 4].Replace("Obw", "");
                    inst = splitedProtocolName[splitedProtocolName.Length - 3].Replace("Inst", "");
                    okr = splitedProtocolName[splitedProtocolName.Length - 1].Replace("Okr", "");
                    okr = okr.Replace(".xml", "");
                }
                // The constituency number is only recorded when the institution part is exactly
                // "WBP" or "WBP_1".
                if (inst == "WBP" || inst == "WBP_1")
                {
                    xmlBody = xmlBody + "<nrOkregu>" + okr + "</nrOkregu>";
                }
                // The program version and the operating system string are stored with every save.
                xmlBody = xmlBody + "<KalVersion>" + version.ToString() + "</KalVersion>";
                xmlBody = xmlBody + "<system>" + System.Environment.OSVersion.VersionString + "</system>";

                // defklk records, for each loaded definition document, its name and a date read
                // from its root element. A missing attribute becomes an empty data_wersji. A
                // missing root element makes SelectSingleNode return null, and the following
                // Attributes access throws into the general catch.
                xmlBody = xmlBody + "<defklk>";
                XmlNode pd = this.protocolDefinition.SelectSingleNode("/protokol_info");
                XmlNode wersjaProtokolu = pd.Attributes.GetNamedItem("data_wersji");
                String wersjaProt = "";
                if (wersjaProtokolu != null) wersjaProt = wersjaProtokolu.Value;

                xmlBody = xmlBody + "<klk name=\"" + this.protocolDefinitionName + "\" data_wersji=\"" + wersjaProt + "\"/>";
                XmlNode kmsk = this.committee.SelectSingleNode("/komisja_sklad");
                XmlNode commDate = kmsk.Attributes.GetNamedItem("data_wersji");
                String committeeDate = "";
                if (commDate != null) committeeDate = commDate.Value;
                xmlBody = xmlBody + "<klk name=\"" + this.committeeName + "\" data_wersji=\"" + committeeDate + "\"/>";
                XmlNode walidacja = this.validateDefinition.SelectSingleNode("/validate_info");
                XmlNode wersjaWalidacji = walidacja.Attributes.GetNamedItem("data_wersji");
                String valDate = "";
                if (wersjaWalidacji != null) valDate = wersjaWalidacji.Value;
                xmlBody = xmlBody + "<klk name=\"" + this.validateDefinitionName + "\" data_wersji=\"" + valDate + "\"/>";
                // The candidate list and the header read the data_aktualizacji attribute but write
                // it out under data_wersji, like the others.
                XmlNode kndyn = this.candidates.SelectSingleNode("/listy");
                XmlNode candDate = kndyn.Attributes.GetNamedItem("data_aktualizacji");
                String candidatesDate = "";
                if (candDate != null) candidatesDate = candDate.Value;
                xmlBody = xmlBody + "<klk name=\"" + this.candidatesName + "\" data_wersji=\"" + candidatesDate + "\"/>";
                XmlNode naglowek = this.header.SelectSingleNode("/akcja_wyborcza");
                XmlNode headerDate = naglowek.Attributes.GetNamedItem("data_aktualizacji");
                String heDate = "";
                if (headerDate != null) heDate = headerDate.Value;

                xmlBody = xmlBody + "<klk name=\"" + this.headerName + "\" data_wersji=\"" + heDate + "\"/>";
                xmlBody = xmlBody + "</defklk>";
                xmlBody = xmlBody + "</header>";

                // Steps 0 and 4 share this block. They differ only in the status written below and
                // in the barcode, which only step 0 adds.
                if (step == 0 || step == 4)
                {
                   
                    xmlBody = xmlBody + "<form>";
                    foreach (Control x in SummationPanel.Controls)
                    {
                        if (x is TextBox || x is MaskedTextBox)
                        {
                            // A text box whose name starts with "Kandydtat" also gets an id_kand
                            // attribute, looked up in candidatesRule by the control name.
                            if (Regex.IsMatch(x.Name, "^Kandydtat"))
                            {
                                xmlBody = xmlBody + "<" + x.Name + " id_kand=\"" + this.candidatesRule[x.Name] + "\">" + SecurityElement.Escape(x.Text) + "</" + x.Name + ">";
                            }
                            else
                            {
                                xmlBody = xmlBody + "<" + x.Name + ">" + SecurityElement.Escape(x.Text) + "</" + x.Name + ">";
                            }
                        }
                    }
                    // The xmlKandydaci string is inserted verbatim as markup, not escaped, so it
                    // has to be well-formed XML on its own.
                    xmlBody = xmlBody + "<skresleni>" + xmlKandydaci + "</skresleni>";
                    xmlBody = xmlBody + "</form>";
                    // Copies every attribute of the committee definition root onto the saved
                    // element, with the values escaped.
                    xmlBody = xmlBody + "<komisja_sklad";
                    // The attribute values are escaped through escapeXml. The attribute names are
                    // written unchanged.
                    XmlNode cns = this.committee.SelectSingleNode("/komisja_sklad");
                    foreach (XmlAttribute atr in cns.Attributes)
                    {
                        xmlBody = xmlBody + " " + atr.Name + "=\"" + escapeXml(atr.Value) + "\"";
                    }
                    xmlBody = xmlBody + ">";
                    // The loop stops one short of Rows.Count, so the last row is never written.
                    // With 4 rows, rows 0 to 2 are saved. With 0 rows, the limit is -1 and no
                    // osoba element is written.
                    for (int i = 0; i < this.personList.Rows.Count-1; i++)
                    {
                        xmlBody = xmlBody + "<osoba";
                        if (this.personList.Rows[i].Cells["Imię"]!=null && this.personList.Rows[i].Cells["Imię"].Value!=null)
                        {
                            // The first name, second name and surname are URL-encoded, so "Anna
                            // Maria" is stored as "Anna+Maria". The function uses
                            // SecurityElement.Escape instead, so a reader has to decode each
                            // attribute the matching way.
                            xmlBody = xmlBody + " imie=\"" + System.Web.HttpUtility.UrlEncode(this.personList.Rows[i].Cells["Imię"].Value.ToString()) + "\"";
                        }
                        else
                        {
                            xmlBody = xmlBody + " imie=\"\"";
                        }

                        if (this.personList.Rows[i].Cells["Drugie imię"] != null && this.personList.Rows[i].Cells["Drugie imię"].Value != null)
                        {
                            xmlBody = xmlBody + " imie2=\"" + System.Web.HttpUtility.UrlEncode(this.personList.Rows[i].Cells["Drugie imię"].Value.ToString()) + "\"";
                        }
                        else
                        {
                            xmlBody = xmlBody + " imie2=\"\"";
                        }

                        if (this.personList.Rows[i].Cells["Nazwisko"] != null && this.personList.Rows[i].Cells["Nazwisko"].Value != null)
                        {
                            xmlBody = xmlBody + " nazwisko=\"" + System.Web.HttpUtility.UrlEncode(this.personList.Rows[i].Cells["Nazwisko"].Value.ToString()) + "\"";
                        }
                        else
                        {
                            xmlBody = xmlBody + " nazwisko=\"\"";
                        }

                        if (this.personList.Rows[i].Cells["Funkcja"] != null && this.personList.Rows[i].Cells["Funkcja"].Value != null)
                        {
                            xmlBody = xmlBody + " funkcja=\"" + SecurityElement.Escape(this.personList.Rows[i].Cells["Funkcja"].Value.ToString()) + "\"";
                        }
                        else
                        {
                            xmlBody = xmlBody + " funkcja=\"\"";
                        }

                        // Unlike the other columns, the action3 cell itself is not checked for
                        // null. A null value is stored as the text False.
                        if (this.personList.Rows[i].Cells["action3"].Value != null)
                        {
                            xmlBody = xmlBody + " obecny=\"" + this.personList.Rows[i].Cells["action3"].Value.ToString() + "\"";
                        }
                        else
                        {
                            xmlBody = xmlBody + " obecny=\"False\"";
                        }
                        xmlBody = xmlBody + "/>";
                    }
                    xmlBody = xmlBody + "</komisja_sklad>";
                    // A signed save adds the validation output for argument 3, the status
                    // podpisany and the barcode code and id. All three go in without escaping.
                    if (step == 0)
                    {
                        xmlBody = xmlBody + validateExportedXmlS(3);
                        xmlBody = xmlBody + "<status>podpisany</status>";
                        xmlBody = xmlBody + "<codeBar><code>" + codeBarCode + "</code><id>" + codeBarText + "</id></codeBar>";
                    }
                    // A working save from step 4 has the same content, but with the status roboczy
                    // and no barcode.
                    if (step == 4)
                    {
                        xmlBody = xmlBody + validateExportedXmlS(3);
                        xmlBody = xmlBody + "<status>roboczy</status>";
                    }
                    // The hard warning code is written only when codeWarning is not empty.
                    if (this.codeWarning != "")
                    {
                        xmlBody = xmlBody + "<hardWarningCode>" + this.codeWarning + "</hardWarningCode>";
                    }
                }

                // Step 1 saves only the first entry panel. Its text box values are not escaped
                // beyond SecurityElement.Escape, and the same xmlKandydaci content follows the
                // panel.
                if (step == 1)
                {
                    xmlBody = xmlBody + "<step1>";
                    foreach (Control x in Form1panel.Controls)
                    {
                        if (x is TextBox || x is MaskedTextBox)
                        {
                            if (Regex.IsMatch(x.Name, "^Kandydtat"))
                            {
                                xmlBody = xmlBody + "<" + x.Name + " id_kand=\"" + this.candidatesRule[x.Name] + "\">" + SecurityElement.Escape(x.Text) + "</" + x.Name + ">";
                            }
                            else
                            {
                                xmlBody = xmlBody + "<" + x.Name + ">" + SecurityElement.Escape(x.Text) + "</" + x.Name + ">";
                            }
                        }
                    }
                    xmlBody = xmlBody + "<skresleni>" + xmlKandydaci + "</skresleni>";
                    xmlBody = xmlBody + "</step1>";
                    xmlBody = xmlBody + " <status>roboczy</status>";
                }


                // Step 2 writes the first panel again in full and then the second panel. Each
                // section gets its own copy of the same xmlKandydaci string.
                if (step == 2)
                {
                    xmlBody = xmlBody + "<step1>";
                    foreach (Control x in Form1panel.Controls)
                    {
                        if (x is TextBox || x is MaskedTextBox)
                        {
                            if (Regex.IsMatch(x.Name, "^Kandydtat"))
                            {
                                xmlBody = xmlBody + "<" + x.Name + " id_kand=\"" + this.candidatesRule[x.Name] + "\">" + SecurityElement.Escape(x.Text) + "</" + x.Name + ">";
                            }
                            else
                            {
                                xmlBody = xmlBody + "<" + x.Name + ">" + SecurityElement.Escape(x.Text) + "</" + x.Name + ">";
                            }
                        }
                    }
                    xmlBody = xmlBody + "<skresleni>" + xmlKandydaci + "</skresleni>";
                    xmlBody = xmlBody + "</step1>";
                    xmlBody = xmlBody + "<step2>";
                    foreach (Control x in Form2panel.Controls)
                    {
                        if (x is TextBox || x is MaskedTextBox)
                        {
                            if (Regex.IsMatch(x.Name, "^Kandydtat"))
                            {
                                // In the step2 and step3 sections, a space comes before the
                                // closing bracket of a candidate element. For an XML parser this
                                // space changes nothing.
                                xmlBody = xmlBody + "<" + x.Name + " id_kand=\"" + this.candidatesRule[x.Name] + "\" >" + SecurityElement.Escape(x.Text) + "</" + x.Name + ">";
                            }
                            else
                            {
                                xmlBody = xmlBody + "<" + x.Name + ">" + SecurityElement.Escape(x.Text) + "</" + x.Name + ">";
                            }
                        }
                    }
                    xmlBody = xmlBody + "<skresleni>" + xmlKandydaci + "</skresleni>";
                    xmlBody = xmlBody + "</step2>";
                    xmlBody = xmlBody + "<status>roboczy</status>";
                    
                }


                // Step 3 writes all three panels, in the order of the three entry stages, followed
                // by the validation result and the working status.
                if (step == 3)
                {
                    xmlBody = xmlBody + "<step1>";
                    foreach (Control x in Form1panel.Controls)
                    {
                        if (x is TextBox || x is MaskedTextBox)
                        {
                            if (Regex.IsMatch(x.Name, "^Kandydtat"))
                            {
                                xmlBody = xmlBody + "<" + x.Name + " id_kand=\"" + this.candidatesRule[x.Name] + "\">" + SecurityElement.Escape(x.Text) + "</" + x.Name + ">";
                            }
                            else
                            {
                                xmlBody = xmlBody + "<" + x.Name + ">" + SecurityElement.Escape(x.Text) + "</" + x.Name + ">";
                            }
                        }
                    }
                    xmlBody = xmlBody + "<skresleni>" + xmlKandydaci + "</skresleni>";
                    xmlBody = xmlBody + "</step1>";
                    xmlBody = xmlBody + "<step2>";
                    foreach (Control x in Form2panel.Controls)
                    {
                        if (x is TextBox || x is MaskedTextBox)
                        {
                            if (Regex.IsMatch(x.Name, "^Kandydtat"))
                            {
                                xmlBody = xmlBody + "<" + x.Name + " id_kand=\"" + this.candidatesRule[x.Name] + "\" >" + SecurityElement.Escape(x.Text) + "</" + x.Name + ">";
                            }
                            else
                            {
                                xmlBody = xmlBody + "<" + x.Name + ">" + SecurityElement.Escape(x.Text) + "</" + x.Name + ">";
                            }
                        }
                    }
                    xmlBody = xmlBody + "<skresleni>" + xmlKandydaci + "</skresleni>";
                    xmlBody = xmlBody + "</step2>";
                    xmlBody = xmlBody + "<step3>";
                    foreach (Control x in SummationPanel.Controls)
                    {
                        if (x is TextBox || x is MaskedTextBox)
                        {
                            if (Regex.IsMatch(x.Name, "^Kandydtat"))
                            {
                                xmlBody = xmlBody + "<" + x.Name + " id_kand=\"" + this.candidatesRule[x.Name] + "\" >" + SecurityElement.Escape(x.Text) + "</" + x.Name + ">";
                            }
                            else
                            {
                                xmlBody = xmlBody + "<" + x.Name + ">" + SecurityElement.Escape(x.Text) + "</" + x.Name + ">";
                            }
                        }
                    }
                    xmlBody = xmlBody + "<skresleni>" + xmlKandydaci + "</skresleni>";
                    xmlBody = xmlBody + "</step3>";
                    xmlBody = xmlBody + validateExportedXmlS(3);
                    xmlBody = xmlBody + "<status>roboczy</status>";
                    // As in steps 0 and 4, the warning code is kept only when one is set.
                    if (this.codeWarning != "")
                    {
                        xmlBody = xmlBody + "<hardWarningCode>" + this.codeWarning + "</hardWarningCode>";
                    }
                }
                // The report panel's text boxes are saved for steps 0, 3 and 4. Steps 1 and 2
                // leave the report out.
                if (step == 0 || step == 4 || step == 3)
                {
                    xmlBody = xmlBody + "<report>";
                    foreach (Control x in raportPanel.Controls)
                    {
                        if (x is TextBox || x is MaskedTextBox)
                        {
                            xmlBody = xmlBody + "<" + x.Name + ">" + SecurityElement.Escape(x.Text) + "</" + x.Name + ">";
                        }
                    }
                    xmlBody = xmlBody + "</report>";

                }

                // The root element is closed last, after every section for the chosen step has
                // been appended.
                xmlBody = xmlBody + "</save>";
                // Passing false replaces any existing file. StreamWriter writes UTF-8 by default,
                // which is what an XML parser assumes when the declaration names no encoding.
                StreamWriter sw = new StreamWriter(savePath, false);
                sw.Write(xmlBody);
                sw.Close();
                wait.setVisible(false);
                return true;
            }
            catch (IOException e)
            {
                wait.setVisible(false);
                MessageBox.Show("Nie mozna zapisac pliku. Orginal Error: " + e.Message, "Error");
                return false;
            }
            catch (Exception e)
            {
                wait.setVisible(false);
                MessageBox.Show("Nie mozna zapisac pliku. Orginal Error: " + e.Message, "Error");
                return false;
            }
        }

    }
}
