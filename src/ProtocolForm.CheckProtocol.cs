/*
 * Checks an opened protocol save against its own header and the form's OU string. When the file
 * name disagrees with a name built from header values, it moves the file into the saves folder
 * under that name. It then reloads the campaign header, protocol definition, validation, candidate
 * and committee documents, switching to variant files for WBP, RDA and single-candidate cases. The
 * loaded documents and the isKLK flags are form fields that later steps read.
 * countOfDeletedCandidate and isOneCandidate work on the candidates document, so it must be loaded
 * first. stepControl turns a control or panel into a form step that checkadnotation passes to
 * errorProvider1 when it flags explanation fields 14 to 16.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.IO;
using System.Xml;
using System.Xml.Schema;
using Kalkulator1.validation;
using Kalkulator1.AdditionalClass;

namespace Kalkulator1
{
    public partial class ProtocolForm : Form
    {
        /// <summary>
        /// Returns true when the save has no /save/header node, and otherwise whether the header
        /// matches OU. The move and the reload run whatever that result is, but only when the file
        /// name differs from the name built from the header.
        /// </summary>
        private bool checkProtocol(XmlDocument save, string spath)
        {
            // Each header value starts empty, and a missing or blank node leaves it empty; empty
            // values still go into the file name built below.
            string jkod = "";
            string nrOkregu = "";
            string electionName = "";
            string instKod = "";
            
            string typ = "";
            string instJns = "";

            if (save.SelectSingleNode("/save/header") != null)
            {
                //protokol A - typ nie jest interesujący

                XmlNode jns1 = save.SelectSingleNode("/save/header/jns_kod");
                if (jns1 != null)
                {
                    if (jns1.InnerText != "")
                    {
                        // Going through int drops leading zeros, so "020101" becomes "20101". Text
                        // that is not an integer throws FormatException, which this method does
                        // not catch.
                        jkod = Convert.ToInt32(jns1.InnerText).ToString();////teoretycznie nie powinno być żadnych nieścisłości, na wszelki wypadek jest konwersja
                    }
                }

                //jns
                XmlNode instJns1 = save.SelectSingleNode("/save/header/instJNS");
                if (instJns1 != null)
                {
                    if (instJns1.InnerText != "")
                    {
                        instJns = instJns1.InnerText;
                    }

                }

                //definition of election name and election type
                XmlNode def = save.SelectSingleNode("/save/header/defklk");
                if (def != null)
                {
                    if (def.FirstChild != null)
                    {
                        XmlNode definition1 = def.FirstChild.Attributes.GetNamedItem("name");
                        if (definition1 != null && definition1.Value != "")
                        {
                            // The name attribute is split on '-': for "abc/def-RDA 2.xml" the
                            // election name becomes "abc_def" and the type "RDA", because only the
                            // text before the first space of the second part is kept. A name with
                            // no '-' throws IndexOutOfRangeException.
                            string[] definition_s = definition1.Value.Split('-');
                            electionName = definition_s[0].Replace("/", "_");
                            typ = definition_s[1].Split(' ')[0].Replace(".xml", "");
                        }

                    }
                }




                //instKod
                XmlNode instKod1 = save.SelectSingleNode("/save/header/nrObwodu");
                if (instKod1 != null)
                {
                    if (instKod1.InnerText != "")
                    {
                        instKod = instKod1.InnerText;

                    }
                }
                //nr okregu
                XmlNode nrOkregu1 = save.SelectSingleNode("/save/header/nrOkregu");
                if (nrOkregu1 != null)
                {
                    if (nrOkregu1.InnerText != "")
                    {
                        // Only the first space-separated token is kept, so "12 abc" gives "12".
                        nrOkregu = nrOkregu1.InnerText.Split(' ')[0];
                    }


                }

                // OUcondition stays false unless OU names the same election and jns code. For
                // types O and A that is enough; for P and Z the fourth part must also equal
                // instKod; any other type leaves it false.
                bool OUcondition = false;
                // OU needs at least three '-'-separated parts, four for P and Z, and an integer
                // second part. Example: OU "abc/def-20101-P-7" with electionName "abc_def", jkod
                // "20101" and instKod "7" gives true, and with instKod "8" gives false. Codes are
                // compared as integers, so "020101" in OU matches "20101". An empty jkod makes
                // Convert.ToInt32 throw FormatException.
                string[] OUdocument = OU.Split('-');
                if (OUdocument[0].Replace("/", "_") == electionName && Convert.ToInt32(OUdocument[1]) == Convert.ToInt32(jkod))
                {
                    if (OUdocument[2] == "O" || OUdocument[2] == "A")
                    {
                        OUcondition = true;

                    }
                    else if (OUdocument[2] == "P" || OUdocument[2] == "Z")
                    {
                        if (OUdocument[3] == instKod)//nr obwodu
                        {
                            OUcondition = true;
                        }
                        else
                        {
                            OUcondition = false;
                        }
                    }
                }
                // Only the file name is compared, cut at its first space and stripped of ".xml". A
                // numbered copy like "abc_def-20101-7-RDA-5-2 3.xml" therefore counts as
                // "abc_def-20101-7-RDA-5-2" and is not moved again.
                string[] sp = spath.Split('\\');
                string n = sp[sp.Length - 1];
                sp = n.Split(' ');
                n = sp[0].Replace(".xml", "");
                // When the names match, nothing is moved or reloaded here and the method just
                // returns OUcondition.
                if (n != electionName + "-" + jkod + "-" + instKod + "-" + typ + "-" + instJns + "-" + nrOkregu)//nazwa pliku różna od wewnętrznie deklarowanej
                {
                    // bcheck is the saves folder under path. GetFiles runs outside the try below,
                    // so a missing folder throws DirectoryNotFoundException out of this method.
                    string bcheck = path + "\\saves";
                    //szukaj pliku z tą samą nazwą, wtedy trzeba przenieść na plik
                    int fl = Directory.GetFiles(bcheck, electionName + "-" + jkod + "-" + instKod + "-" + typ + "-" + instJns + "-" + nrOkregu + "*.xml").Length;

                    //nazwa aktualnego zapisu
                    string savep = path +"\\saves\\" + electionName + "-" + jkod + "-" + instKod + "-" + typ + "-" + instJns + "-" + nrOkregu;
                    // A numbered name is used when files with the prefix already exist: with
                    // "name.xml" and "name 2.xml" present, fl is 2 and the target becomes "name
                    // 3.xml". The "*" pattern also counts longer names that only start with the
                    // same prefix.
                    if (fl > 0)
                    {
                        savep += " " + (fl + 1).ToString();

                    }



                    try
                    {
                        // saveDir is the saves folder as an absolute path ending in the platform
                        // separator, whatever trailing backslashes bcheck had.
                        string saveDir = Path.GetFullPath(bcheck).TrimEnd('\\') + Path.DirectorySeparatorChar;
                        // Resolving both paths to full form before comparing stops a name built
                        // from header values, such as one containing "..\", from moving the
                        // protocol out of the saves folder. The trailing separator, the one that
                        // GetFullPath gives back ('/' under Mono), keeps a sibling folder like
                        // "saves2" from passing the prefix check.
                        if (!Path.GetFullPath(savep + ".xml").StartsWith(saveDir, StringComparison.OrdinalIgnoreCase))
                        {
                            // Throwing ArgumentException sends this case to the matching catch
                            // below, so the user sees the same message as for other move failures
                            // and the file stays where it was.
                            throw new ArgumentException("Nieprawidłowa nazwa pliku protokołu");
                        }
                        // File.Move throws IOException when the target already exists, and that
                        // lands in the last catch. savePath changes only after a successful move.
                        File.Move(spath, savep + ".xml");
                        savePath = savep + ".xml";
                        //--------------------------------------------------
                        protocolDefinitionName = electionName + "-" + typ + ".xml";
                        // With electionName "abc_def", typ "RDA", jkod "146502", instKod "7" and
                        // nrOkregu "2", the names are "abc_def-RDA.xml",
                        // "abc_def-RDA-146502-2.xml", "abc_def-146502-7.xml",
                        // "abc_def-RDA_Walidacja.xml" and "abc_def-146502.xml". Each name contains
                        // ".xml", so the != "" checks below always pass.
                        candidatesName = electionName + "-" + typ + "-" + jkod + "-" + nrOkregu + ".xml";
                        committeeName = electionName + "-" + jkod + "-" + instKod + ".xml";

                        validateDefinitionName = electionName + "-" + typ + "_Walidacja.xml";

                        headerName = electionName + "-" + jkod + ".xml";


                        form.wait.setWaitPanel("Trwa otwieranie formularza protokołu - wczytywanie danych", "Proszę czekać");
                        try
                        {
                            // The header is loaded from the electoralEampaign folder under path.
                            // The same load is repeated at the start of the inner try, so an
                            // XmlException here goes to the outer catch and skips every load
                            // below.
                            if (headerName != "")//wczytanie nagłówka
                            {
                                // A missing header file leaves an empty document, so the
                                // organ-name lookup below finds nothing and nazwa stays empty.
                                header = new XmlDocument { XmlResolver = null };
                                if (File.Exists(path + "\\electoralEampaign\\" + headerName))
                                {
                                    header.Load(path + "\\electoralEampaign\\" + headerName);
                                }
                            }
                            try //czytanie definicji formularza /walidacji / lisy kandydatów / komitetu i oryginalnego xml
                            {
                                if (headerName != "")//wczytanie nagłówka
                                {
                                    header = new XmlDocument { XmlResolver = null };
                                    if (File.Exists(path + "\\electoralEampaign\\" + headerName))
                                    {
                                        header.Load(path + "\\electoralEampaign\\" + headerName);
                                    }
                                }
                                // These documents are looked up by bare file name, so File.Exists
                                // and Load resolve them against the process's current directory,
                                // not path. A missing file leaves an empty document and sets its
                                // flag to false. These loads never set a flag back to true; only
                                // the variant branches below do.
                                if (protocolDefinitionName != "")
                                {
                                    protocolDefinition = new XmlDocument { XmlResolver = null };
                                    if (File.Exists(protocolDefinitionName))
                                        protocolDefinition.Load(protocolDefinitionName);
                                    else
                                        isKLKPro = false;
                                }
                                if (candidatesName != "")
                                {
                                    candidates = new XmlDocument { XmlResolver = null };
                                    if (File.Exists(candidatesName))
                                        candidates.Load(candidatesName);
                                    else
                                        isKLKCan = false;
                                }
                                if (committeeName != "")
                                {
                                    committee = new XmlDocument { XmlResolver = null };
                                    if (File.Exists(committeeName))
                                        committee.Load(committeeName);
                                    else
                                        isKLK = false;
                                }

                                if (validateDefinitionName != "")
                                {
                                    validateDefinition = new XmlDocument { XmlResolver = null };
                                    if (File.Exists(validateDefinitionName))
                                        validateDefinition.Load(validateDefinitionName);
                                    else
                                        isKLKWali = false;
                                }
                                if (savePath != "")
                                {
                                    // this.save is needed because the parameter named save hides
                                    // the field; the field receives the moved file.
                                    this.save = new XmlDocument { XmlResolver = null };
                                    if (File.Exists(savePath))
                                        this.save.Load(savePath);
                                }

                                string nazwa = "";
                                // The organ name is looked up in the campaign header under the jns
                                // node and is used by the RDA branches below. If nothing matches,
                                // or the header file is missing and the document empty, it stays
                                // empty, so neither 1465 branch that checks the name is taken. A
                                // missing "nr", "kod" or "inst_jns" attribute throws
                                // NullReferenceException.
                                foreach (XmlNode obwNode in header.SelectNodes("/akcja_wyborcza/jns/*"))
                                {
                                    // break leaves only the innermost loop, so the outer loops go
                                    // on and a later match overwrites nazwa.
                                    if (obwNode.Attributes["nr"].InnerText == instKod)
                                    {
                                        foreach (XmlNode m in obwNode)
                                        {
                                            if (m.Attributes["kod"].InnerText == typ)
                                            {
                                                foreach (XmlNode z in m)
                                                {
                                                    if (z.Attributes["nr"].InnerText == instKod)
                                                    {
                                                        // When the attributes above match, an empty or
                                                        // non-integer instJns makes Convert.ToInt32 throw
                                                        // FormatException, which none of the catches here
                                                        // handle.
                                                        if (Convert.ToInt32(m.Attributes["inst_jns"].InnerText) == Convert.ToInt32(instJns))
                                                        {
                                                            nazwa = m.Attributes["organNazwa"].InnerText;
                                                            break;
                                                        }

                                                    }

                                                }

                                            }
                                        }
                                    }
                                }

                                //do obslugi typii wyborow
                                string jkc = jkod;
                                
                                // Left-padding to six characters, such as "20101" to "020101" and
                                // "" to "000000", lets Substring(0, 4) and jkc[2] below work on
                                // short codes.
                                while (jkc.Length<6)
                                {
                                    jkc = "0" + jkc;
                                }
                                // WBP with a six-digit 1465 code swaps the candidate list for the
                                // one with jns "146501" and district "1", whatever the actual
                                // district is.
                                if (typ == "WBP")
                                {
                                    if ((jkc.Substring(0, 4) == "1465") && jkc.Length == 6)
                                    {
                                        if (candidatesName != "")
                                        {
                                            // jkod for a 1465 code already has six digits, so it
                                            // equals jkc and the pattern is found:
                                            // "abc_def-WBP-146502-3.xml" becomes
                                            // "abc_def-WBP-146501-1.xml". A missing file clears
                                            // both isKLK and isKLKCan.
                                            string candidateNameTMP = candidatesName.Replace(jkc + "-" + nrOkregu + ".xml", "146501-1.xml");
                                            candidates = new XmlDocument { XmlResolver = null };
                                            if (File.Exists(candidateNameTMP))
                                            {
                                                candidates.Load(candidateNameTMP);
                                                isKLKCan = true;
                                            }
                                            else
                                            {
                                                isKLK = false;
                                                isKLKCan = false;
                                            }
                                        }
                                    }
                                }
                                // _M variants are chosen when the third digit is 6 or 7, which
                                // every 1465 code satisfies, and either the code is 1465 with
                                // organ name "m.st." or the code is not 1465. _D variants are
                                // chosen for 1465 with "Dzielnicy". A 1465 code with any other
                                // organ name keeps the base documents.
                                if (typ == "RDA")//rada dzielnicy vs rada warszawy
                                {
                                    // jkc is already at least six characters long here, so this
                                    // loop does not run.
                                    while (jkc.Length < 6)
                                    {
                                        jkc = "0" + jkc;
                                    }
                                    if ((jkc[2] == '7') || (jkc[2] == '6'))
                                    {
                                        if (jkc.Substring(0, 4) == "1465" && nazwa == "m.st.")
                                        {
                                            protocolDefinition = new XmlDocument { XmlResolver = null };
                                            // "abc_def-RDA.xml" becomes "abc_def-RDA_M.xml". This
                                            // load has no != "" guard, which changes nothing
                                            // because the name is never empty.
                                            string protocolDefinitionNameTMP = protocolDefinitionName.Replace(".xml", "_M.xml");
                                            if (File.Exists(protocolDefinitionNameTMP))
                                            {
                                                protocolDefinition.Load(protocolDefinitionNameTMP);
                                                isKLKPro = true;
                                            }
                                            else
                                            {
                                                isKLKPro = false;
                                            }

                                            if (validateDefinitionName != "")
                                            {
                                                validateDefinition = new XmlDocument { XmlResolver = null };
                                                // "abc_def-RDA_Walidacja.xml" becomes
                                                // "abc_def-RDA_M_Walidacja.xml".
                                                string validateDefinitionNameTMP = validateDefinitionName.Replace("_Walidacja.xml", "_M_Walidacja.xml");
                                                if (File.Exists(validateDefinitionNameTMP))
                                                {
                                                    validateDefinition.Load(validateDefinitionNameTMP);
                                                    isKLKWali = true;
                                                }
                                                else
                                                {
                                                    isKLKWali = false;
                                                }
                                            }

                                            if (candidatesName != "")
                                            {
                                                // Unlike WBP, the district is kept:
                                                // "abc_def-RDA-146502-2.xml" becomes
                                                // "abc_def-RDA-146501-2.xml". A missing file clears
                                                // isKLK and isKLKCan.
                                                string candidateNameTMP = candidatesName.Replace(jkc + "-" + nrOkregu + ".xml", "146501-" + nrOkregu + ".xml");
                                                candidates = new XmlDocument { XmlResolver = null };
                                                if (File.Exists(candidateNameTMP))
                                                {
                                                    candidates.Load(candidateNameTMP);
                                                    isKLKCan = true;
                                                }
                                                else
                                                {
                                                    isKLK = false;
                                                    isKLKCan = false;
                                                }
                                            }



                                        }
                                        // Codes outside 1465 whose third digit is 6 or 7 get the
                                        // _M definition and validation but keep their own
                                        // candidate list.
                                        if (jkc.Substring(0, 4) != "1465" )
                                        {
                                            if (protocolDefinitionName != "")
                                            {
                                                protocolDefinition = new XmlDocument { XmlResolver = null };
                                                string protocolDefinitionNameTMP = protocolDefinitionName.Replace(".xml", "_M.xml");
                                                if (File.Exists(protocolDefinitionNameTMP))
                                                {
                                                    protocolDefinition.Load(protocolDefinitionNameTMP);
                                                    isKLKPro = true;
                                                }
                                                else
                                                {
                                                    isKLKPro = false;
                                                }
                                            }

                                            if (validateDefinitionName != "")
                                            {
                                                validateDefinition = new XmlDocument { XmlResolver = null };
                                                string validateDefinitionNameTMP = validateDefinitionName.Replace("_Walidacja.xml", "_M_Walidacja.xml");
                                                if (File.Exists(validateDefinitionNameTMP))
                                                {
                                                    validateDefinition.Load(validateDefinitionNameTMP);
                                                    isKLKWali = true;
                                                }
                                                else
                                                {
                                                    isKLKWali = false;
                                                }
                                            }

                                        }
                                    }
                                    // This check sits outside the digit test. It loads _D variants
                                    // such as "abc_def-RDA_D.xml" and leaves the candidates as
                                    // loaded.
                                    if (jkc.Substring(0, 4) == "1465" && nazwa == "Dzielnicy")
                                    {
                                        if (protocolDefinitionName != "")
                                        {
                                            protocolDefinition = new XmlDocument { XmlResolver = null };
                                            string protocolDefinitionNameTMP = protocolDefinitionName.Replace(".xml", "_D.xml");
                                            if (File.Exists(protocolDefinitionNameTMP))
                                            {
                                                protocolDefinition.Load(protocolDefinitionNameTMP);
                                                isKLKPro = true;
                                            }
                                            else
                                            {
                                                isKLKPro = false;
                                            }
                                        }

                                        if (validateDefinitionName != "")
                                        {
                                            validateDefinition = new XmlDocument { XmlResolver = null };
                                            string validateDefinitionNameTMP = validateDefinitionName.Replace("_Walidacja.xml", "_D_Walidacja.xml");
                                            if (File.Exists(validateDefinitionNameTMP))
                                            {
                                                validateDefinition.Load(validateDefinitionNameTMP);
                                                isKLKWali = true;
                                            }
                                            else
                                            {
                                                isKLKWali = false;
                                            }
                                        }
                                    }
                                }

                                // Both flags must be true, so a missing committee or candidate
                                // file skips this block. The WBP and RDA branches above may have
                                // set isKLKCan back to true after a successful load.
                                if (isKLK && isKLKCan)//RDW - przypadek jednego kandydata w LKW i likwidacja LKW z aktywnymi kandydatami
                                {
                                    deletedCandidates = countOfDeletedCandidate();//liczenie ile kandydatów utworzono w obrębie listy i został dla niej wydany protokół, a sami kandydaci zostali wycofani lub nie zarejestrowani

                                    // For exactly one list holding at most one candidate,
                                    // deletedCandidates is forced to 1 and _1 variants are loaded.
                                    // They are built from the base names, so they replace any _M
                                    // or _D document chosen above: "abc_def-RDA.xml" becomes
                                    // "abc_def-RDA_1.xml".
                                    if (isOneCandidate())
                                    {
                                        deletedCandidates = 1;

                                        if (protocolDefinitionName != "")
                                        {
                                            protocolDefinition = new XmlDocument { XmlResolver = null };
                                            string protocolDefinitionNameTMP = protocolDefinitionName.Replace(".xml", "_1.xml");
                                            if (File.Exists(protocolDefinitionNameTMP))
                                            {
                                                protocolDefinition.Load(protocolDefinitionNameTMP);
                                                isKLKPro = true;
                                            }
                                            else
                                            {
                                                isKLKPro = false;
                                            }
                                        }

                                        if (validateDefinitionName != "")
                                        {
                                            validateDefinition = new XmlDocument { XmlResolver = null };
                                            string validateDefinitionNameTMP = validateDefinitionName.Replace("_Walidacja.xml", "_1_Walidacja.xml");
                                            if (File.Exists(validateDefinitionNameTMP))
                                            {
                                                validateDefinition.Load(validateDefinitionNameTMP);
                                                isKLKWali = true;
                                            }
                                            else
                                            {
                                                isKLKWali = false;
                                            }
                                        }
                                    }

                                }




                            }
                            catch (XmlException e)
                            {
                                // Reading errors are only reported. Loads after the failing one do
                                // not run, and control goes on to the message that the protocol
                                // was moved.
                                MessageBox.Show("Nieprawidłowy XML: " + e.Message, "Błąd");
                            }

                        }
                        catch (XmlException e)
                        {
                            MessageBox.Show("Nieprawidłowy XML: " + e.Message, "Błąd");
                        }
                        // The name shown has no " n" suffix, even when savep got one.
                        MessageBox.Show("Protokół został przeniesiony do pliku: " + electionName + "-" + jkod + "-" + instKod + "-" + typ + "-" + instJns + "-" + nrOkregu + ".xml" , "Uwaga");

                    }
                    catch (ArgumentNullException)
                    {
                        MessageBox.Show("Nie można przeniesć protokołu w odpowiednie miejsce", "Uwaga");

                    }
                    catch (ArgumentException)
                    {
                        MessageBox.Show("Nie można przeniesć protokołu w odpowiednie miejsce", "Uwaga");
                    }
                    catch (UnauthorizedAccessException)
                    {
                        MessageBox.Show("Nie masz uprawnień do przeniesiena protokołu w odpowiednie miejsce", "Uwaga");
                    }
                    catch (PathTooLongException)
                    {
                        MessageBox.Show("Nieprawidłowa ścieżka do protokołu", "Uwaga");
                    }
                    catch (DirectoryNotFoundException)
                    {
                        MessageBox.Show("Nieprawidłowa ścieżka do protokołu", "Uwaga");
                    }
                    catch (NotSupportedException)
                    {
                        MessageBox.Show("Nieprawidłowy format ścieżki do protokołu", "Uwaga");
                    }
                    catch (IOException)
                    {
                        MessageBox.Show("Nie można odnaleźć protokołu", "Uwaga");
                    }
                }
                // With a header, the result is OUcondition whether or not the move succeeded.
                return OUcondition;
            }
            // A save without /save/header is accepted as it is: nothing is checked, moved or
            // loaded.
            return true;
        }

        /// <summary>
        /// This maps a control to its form step by the name of its parent panel and returns the
        /// step as a string. The result is "-1" when no panel matches. Later checks win, although
        /// the names are distinct. A control named raportPanel is recognised by its own name, not
        /// by its parent's. A control already removed from its panel (validated as it loses the
        /// focus while its panel is cleared) also gives "-1".
        /// </summary>
        private string stepControl(object sender)
        {
            int a = -1;
            //sprawdzenie w ktorym miejscu jest kontrolka, rozpoznawanie za pomoca paneli
            Control c = (sender as Control);
            if (c.Parent == null)
                return a.ToString();
            if (c.Parent.Name == "Form1panel")
                a = 1;
            if (c.Parent.Name == "Form2panel")
                a = 2;
            if (c.Name == "raportPanel")
                a = 3;
            if (c.Parent.Name == "SummationPanel")
                a = 3;
            if (c.Parent.Name == "committeePanel")
                a = 4;
            return a.ToString();
        }

        /// <summary>
        /// Uses the same mapping as the sender overload, but by the panel's own name, so
        /// raportPanel and SummationPanel both give "3" and any other name gives "-1".
        /// checkadnotation uses it to tag errors with SummationPanel's step.
        /// </summary>
        private string stepControl(Panel p)
        {
            int a = -1;
            //sprawdzenie w ktorym miejscu jest kontrolka, rozpoznawanie za pomoca paneli

            if (p.Name == "Form1panel")
                a = 1;
            if (p.Name == "Form2panel")
                a = 2;
            if (p.Name == "raportPanel")
                a = 3;
            if (p.Name == "SummationPanel")
                a = 3;
            if (p.Name == "committeePanel")
                a = 4;
            return a.ToString();
        }

        /// <summary>
        /// Linear scan using ordinal, case-sensitive string equality. It returns true on the first
        /// label whose Text equals text; an empty list gives false.
        /// </summary>
        private bool isDoubled(List<Label> list, string text)
        {
            for (int i = 0; i < list.Count; i++)
            {
                if (list[i].Text == text)
                {
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// True only when /listy has exactly one child list and that list has at most one child, so
        /// one list with no candidates also counts. Zero lists, several lists or several candidates
        /// give false. A candidates document without /listy makes cN null and throws
        /// NullReferenceException.
        /// </summary>
        private bool isOneCandidate()
        {
            XmlNode cN = candidates.SelectSingleNode("/listy");
            if (cN.ChildNodes.Count > 1)//więcej list
            {
                return false;
            }
            else
            {
                if (cN.ChildNodes.Count == 0)
                {
                    return false;
                }
                else if (cN.FirstChild.ChildNodes.Count > 1)//więcej kandydatów
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
        }
        /// <summary>
        /// Counts the second-level nodes under /listy whose status attribute exists and is not "A";
        /// nodes without status are not counted. Example: one list with candidates of status "A",
        /// "W" and none gives 1. Like isOneCandidate, it needs candidates loaded with a /listy
        /// root.
        /// </summary>
        private int countOfDeletedCandidate()
        {
            XmlNode cN = candidates.SelectSingleNode("/listy");
            int del = 0;
            foreach (XmlNode n in cN)
            {

                foreach (XmlNode m in n)
                {
                    XmlNode status = m.Attributes.GetNamedItem("status");
                    if (status != null && status.Value != "A")
                    {
                        del++;
                    }
                }
            }

            return del;
        }
        /// <summary>
        /// For inst RDA, WBP, RDP and RDW, each explanation field 14 to 16 gets an error under its
        /// own code while its arithmetic check fails and its text is still the default "brak uwag".
        /// Any other inst does nothing. A number that does not parse, or a missing control, counts
        /// as a failed check, because the exception is swallowed and the flag stays false.
        /// </summary>
        private void checkadnotation()
        {
            bool tmp, tmp1;
            //RDA, WBP
            if (inst == "RDA" || inst == "WBP")
            {
                tmp = false;
                tmp1 = false;
                try
                {
                    // AD14 for RDA and WBP needs both sums to hold: field 1_4 equal to 1_4a plus
                    // 1_4b, and field 1_2 equal to 1_3 plus 1_4. Example: 1_2 = 100, 1_3 = 40, 1_4
                    // = 60, 1_4a = 50, 1_4b = 10 passes both.
                    if (Convert.ToInt32(SummationPanel.Controls["field_1_4"].Text) == Convert.ToInt32(SummationPanel.Controls["field_1_4a"].Text) + Convert.ToInt32(SummationPanel.Controls["field_1_4b"].Text))
                    {
                        tmp = true;
                    }
                }
                catch (Exception) { }

                try
                {
                    if (Convert.ToInt32(SummationPanel.Controls["field_1_2"].Text) == Convert.ToInt32(SummationPanel.Controls["field_1_3"].Text) + Convert.ToInt32(SummationPanel.Controls["field_1_4"].Text))
                    {
                        tmp1 = true;
                    }
                }
                catch (Exception) { }
                // The AD14 error stands only while the check fails and the explanation is still
                // the default. Otherwise, also once the check passes, the else branch clears it.
                if ((!tmp || !tmp1) && SummationPanel.Controls["field_3_14"].Text == "brak uwag")
                {
                    // The step comes from stepControl(SummationPanel), so every AD error set here
                    // is tied to step "3".
                    errorProvider1.SetErrorWithCount(SummationPanel.Controls["field_3_14"], "W polu 14 musi zostać podane wyjaśnienie.", "AD14", stepControl(SummationPanel));
                    SummationPanel.Controls["field_3_14"].ForeColor = Color.Red;
                    SummationPanel.Controls["field_3_14"].BackColor = SystemColors.Info;
                }
                else
                {
                    // The error is cleared by setting an empty message under the same code.
                    // Colours go back to normal only when errorProvider1 reports no other error on
                    // the field, so an error from another check keeps it red.
                    errorProvider1.SetErrorWithCount(SummationPanel.Controls["field_3_14"], "", "AD14", stepControl(SummationPanel));
                    if (!errorProvider1.hasError(SummationPanel.Controls["field_3_14"]))
                    {
                        SummationPanel.Controls["field_3_14"].ForeColor = Color.Black;
                        SummationPanel.Controls["field_3_14"].BackColor = SystemColors.Window;
                    }
                }

                tmp = false;
                tmp1 = false;
                try
                {
                    // AD15 needs 1_4 equal to 1_8 minus 1_8a, and 1_8a not above 1_7e. Example:
                    // 1_8 = 70, 1_8a = 10, 1_4 = 60, 1_7e = 12 passes, while 1_7e = 9 fails the
                    // second check.
                    if (Convert.ToInt32(SummationPanel.Controls["field_1_4"].Text) == Convert.ToInt32(SummationPanel.Controls["field_1_8"].Text) - Convert.ToInt32(SummationPanel.Controls["field_1_8a"].Text))
                    {
                        tmp = true;
                    }
                }
                catch (Exception) { }

                try
                {
                    // Equal values pass, since only 1_8a strictly above 1_7e fails.
                    if (!(Convert.ToInt32(SummationPanel.Controls["field_1_8a"].Text) > Convert.ToInt32(SummationPanel.Controls["field_1_7e"].Text)))
                    {
                        tmp1 = true;
                    }
                }
                catch (Exception) { }
                if ((!tmp || !tmp1) && SummationPanel.Controls["field_3_15"].Text == "brak uwag")
                {
                    errorProvider1.SetErrorWithCount(SummationPanel.Controls["field_3_15"], "W polu 15 musi zostać podane wyjaśnienie.", "AD15", stepControl(SummationPanel));
                    SummationPanel.Controls["field_3_15"].ForeColor = Color.Red;
                    SummationPanel.Controls["field_3_15"].BackColor = SystemColors.Info;
                }
                else
                {
                    errorProvider1.SetErrorWithCount(SummationPanel.Controls["field_3_15"], "", "AD15", stepControl(SummationPanel));
                    if (!errorProvider1.hasError(SummationPanel.Controls["field_3_15"]))
                    {
                        SummationPanel.Controls["field_3_15"].ForeColor = Color.Black;
                        SummationPanel.Controls["field_3_15"].BackColor = SystemColors.Window;
                    }
                }
                tmp = false;
                try
                {
                    // AD16 holds only when field 1_9 parses as zero; an empty or non-numeric field
                    // counts as failing.
                    if (Convert.ToInt32(SummationPanel.Controls["field_1_9"].Text) == 0)
                    {
                        tmp = true;
                    }
                }
                catch (Exception) { }
                if (!tmp && SummationPanel.Controls["field_3_16"].Text == "brak uwag")
                {
                    errorProvider1.SetErrorWithCount(SummationPanel.Controls["field_3_16"], "W polu 16 musi zostać podane wyjaśnienie.", "AD16", stepControl(SummationPanel));
                    SummationPanel.Controls["field_3_16"].ForeColor = Color.Red;
                    SummationPanel.Controls["field_3_16"].BackColor = SystemColors.Info;
                }
                else
                {
                    errorProvider1.SetErrorWithCount(SummationPanel.Controls["field_3_16"], "", "AD16", stepControl(SummationPanel));
                    if (!errorProvider1.hasError(SummationPanel.Controls["field_3_16"]))
                    {
                        SummationPanel.Controls["field_3_16"].ForeColor = Color.Black;
                        SummationPanel.Controls["field_3_16"].BackColor = SystemColors.Window;
                    }
                }
            }
            //RDP, RDW
            if (inst == "RDP" || inst == "RDW")
            {
                // RDP and RDW check AD14 with the single sum 1_2 = 1_3 + 1_4, and tmp is reset
                // here without being used for AD14. AD15 and AD16 below repeat the RDA and WBP
                // rules.
                tmp = false;
                tmp1 = false;

                try
                {
                    if (Convert.ToInt32(SummationPanel.Controls["field_1_2"].Text) == Convert.ToInt32(SummationPanel.Controls["field_1_3"].Text) + Convert.ToInt32(SummationPanel.Controls["field_1_4"].Text))
                    {
                        tmp1 = true;
                    }
                }
                catch (Exception) { }
                // Example: 1_2 = 100, 1_3 = 30, 1_4 = 60 fails, so the default text in field 14
                // raises AD14; any other text there clears it.
                if (!tmp1 && SummationPanel.Controls["field_3_14"].Text == "brak uwag")
                {
                    errorProvider1.SetErrorWithCount(SummationPanel.Controls["field_3_14"], "W polu 14 musi zostać podane wyjaśnienie.", "AD14", stepControl(SummationPanel));
                    SummationPanel.Controls["field_3_14"].ForeColor = Color.Red;
                    SummationPanel.Controls["field_3_14"].BackColor = SystemColors.Info;
                }
                else
                {
                    errorProvider1.SetErrorWithCount(SummationPanel.Controls["field_3_14"], "", "AD14", stepControl(SummationPanel));
                    if (!errorProvider1.hasError(SummationPanel.Controls["field_3_14"]))
                    {
                        SummationPanel.Controls["field_3_14"].ForeColor = Color.Black;
                        SummationPanel.Controls["field_3_14"].BackColor = SystemColors.Window;
                    }
                }

                tmp = false;
                tmp1 = false;
                try
                {
                    if (Convert.ToInt32(SummationPanel.Controls["field_1_4"].Text) == Convert.ToInt32(SummationPanel.Controls["field_1_8"].Text) - Convert.ToInt32(SummationPanel.Controls["field_1_8a"].Text))
                    {
                        tmp = true;
                    }
                }
                catch (Exception) { }

                try
                {
                    if (!(Convert.ToInt32(SummationPanel.Controls["field_1_8a"].Text) > Convert.ToInt32(SummationPanel.Controls["field_1_7e"].Text)))
                    {
                        tmp1 = true;
                    }
                }
                catch (Exception) { }
                // Same AD15 rule as for RDA and WBP: either the difference or the 1_7e bound
                // failing, with the default text, sets the error.
                if ((!tmp || !tmp1) && SummationPanel.Controls["field_3_15"].Text == "brak uwag")
                {
                    errorProvider1.SetErrorWithCount(SummationPanel.Controls["field_3_15"], "W polu 15 musi zostać podane wyjaśnienie.", "AD15", stepControl(SummationPanel));
                    SummationPanel.Controls["field_3_15"].ForeColor = Color.Red;
                    SummationPanel.Controls["field_3_15"].BackColor = SystemColors.Info;
                }
                else
                {
                    errorProvider1.SetErrorWithCount(SummationPanel.Controls["field_3_15"], "", "AD15", stepControl(SummationPanel));
                    if (!errorProvider1.hasError(SummationPanel.Controls["field_3_15"]))
                    {
                        SummationPanel.Controls["field_3_15"].ForeColor = Color.Black;
                        SummationPanel.Controls["field_3_15"].BackColor = SystemColors.Window;
                    }
                }
                tmp = false;
                try
                {
                    if (Convert.ToInt32(SummationPanel.Controls["field_1_9"].Text) == 0)
                    {
                        tmp = true;
                    }
                }
                catch (Exception) { }
                // Same AD16 rule: a nonzero or unparsable field 1_9 with the default text in field
                // 16 sets the error.
                if (!tmp && SummationPanel.Controls["field_3_16"].Text == "brak uwag")
                {
                    errorProvider1.SetErrorWithCount(SummationPanel.Controls["field_3_16"], "W polu 16 musi zostać podane wyjaśnienie.", "AD16", stepControl(SummationPanel));
                    SummationPanel.Controls["field_3_16"].ForeColor = Color.Red;
                    SummationPanel.Controls["field_3_16"].BackColor = SystemColors.Info;
                }
                else
                {
                    errorProvider1.SetErrorWithCount(SummationPanel.Controls["field_3_16"], "", "AD16", stepControl(SummationPanel));
                    if (!errorProvider1.hasError(SummationPanel.Controls["field_3_16"]))
                    {
                        SummationPanel.Controls["field_3_16"].ForeColor = Color.Black;
                        SummationPanel.Controls["field_3_16"].BackColor = SystemColors.Window;
                    }
                }
            }
        }
    }
}
