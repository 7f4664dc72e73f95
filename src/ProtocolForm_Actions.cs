/*
 * Menu handlers on the protocol form move a protocol's XML save file in and out of the program and
 * print it. A file import reads the chosen XML and checks its header against the licence string
 * OU. It then either stores the file as a separate save under path\saves, or overwrites savePath,
 * reloads the in-memory document save and resets the step panels back to the first step. Network
 * import and export hand savePath and licensePath to the Import and Eksport dialogs, and a network
 * import ends with the same reset. Printing saves or reloads the file, hashes selected sections
 * when currentStep is 0, and passes parts of the file name to the printer. The remaining helpers
 * turn candidate pattern attributes into Field objects and move keyboard focus to the first or
 * last editable box of a panel.
 */
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using Kalkulator1.validation;
using Kalkulator1.AdditionalClass;
using Kalkulator1.AdditionalWindow;
using System.Data.SqlClient;
using System.IO;
using System.IO.Compression;
using System.Threading;
using System.Web;
using System.Web.Hosting;
using System.Security.Cryptography.X509Certificates;

namespace Kalkulator1
{
    public partial class ProtocolForm : Form
    {


        #region Import Actions
        /// <summary>
        /// The handler runs in this order: confirm, pick a file, refuse the open save itself, read
        /// the header fields, check the licence, then branch. A file for another protocol becomes a
        /// new file in the saves folder. A file for this protocol overwrites savePath and resets
        /// the form to step one.
        /// </summary>
        private void importujToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // Answering No leaves the form, the save file and the wait panel untouched.
            if (MessageBox.Show("Import protokołu spowoduje nadpisanie obecnego protokołu. Czy kontynuować?",
                                "Import", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {
                
                // Only .xml files are offered. Cancelling the dialog leaves filename as "", which
                // ends at the "file is empty" message further down.
                OpenFileDialog dlg = new OpenFileDialog();
                dlg.Filter = "(*.xml)|*.xml";
                string filename = "";

                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    filename = dlg.FileName;
                }

                if (filename != "")
                {
                    // The check is an exact string comparison of full paths. Choosing the file
                    // that is already open as the current save is refused with the message in the
                    // else branch.
                    if (savePath != filename)
                    {
                        // The wait panel stays up through every branch below. It is hidden once,
                        // after the whole block, whatever the outcome.
                        wait.setWaitPanel("Trwa importowanie protokołu", "Proszę czekać");
                        wait.setVisible(true);
                        string output = "";
                        try
                        {
                            // The raw text is kept in output. It is written unchanged later, either
                            // to a separate file or over savePath. A file that cannot be read goes
                            // to the catch below like an invalid one.
                            StreamReader sr = new StreamReader(filename);
                            output = sr.ReadToEnd();
                            sr.Close();
                            // Sprawdzenie czy importowany plik dotyczy innego protokołu, 
                            // jeżeli tak to zapisywany jest plik pod oddzielną nazwą

                            string importJns = "";
                            // Each header value stays "" when its node is missing or has empty
                            // text. An empty jns_kod or instJNS later fails Convert.ToInt32, and
                            // that failure becomes the generic invalid-file message.
                            string importElectionName = "";
                            string importNrObwodu = "";
                            string importTypKomisji = "";
                            string extraNrOkregu = "";
                            string importInstJns = "";
                            XmlDocument xdImport = new XmlDocument();
                            xdImport.LoadXml(output);
                            XmlNode node1 = xdImport.SelectSingleNode("/save/header/instJNS");
                            if (node1 != null)
                            { if (node1.InnerText != "") { importInstJns = node1.InnerText; } }
                            

                            XmlNode node = xdImport.SelectSingleNode("/save/header/jns_kod");
                            if (node != null)
                            {
                                if (node.InnerText != "")
                                {
                                    importJns = node.InnerText;
                                }
                            }
                            node = xdImport.SelectSingleNode("/save/header/defklk");
                            if (node != null)
                            {
                                // Only the first child of defklk is read. Any further children
                                // have no effect on the names taken from the file.
                                XmlNode c = node.FirstChild;
                                if (c != null)
                                {
                                    XmlNode v = c.Attributes.GetNamedItem("name");
                                    if (v != null)
                                    {
                                        if (v.Value != "")
                                        {
                                            // The name attribute is read as "<election>-<type> <rest>",
                                            // for example "AB/1-RDA abc", which gives importElectionName
                                            // "AB_1" and importTypKomisji "RDA". If there is no '-',
                                            // s[1] throws and the outer catch reports an invalid
                                            // file.
                                            string[] s = v.Value.Split('-');
                                            importElectionName = s[0].Replace("/", "_");
                                            importTypKomisji = s[1].Split(' ')[0];
                                        }
                                    }
                                }
                            }
                            node = xdImport.SelectSingleNode("/save/header/nrObwodu");
                            if (node != null)
                            {
                                if (node.InnerText != "")
                                {
                                    importNrObwodu = node.InnerText;
                                }
                            }

                            node = xdImport.SelectSingleNode("/save/header/nrOkregu");
                            if (node != null)
                            {
                                if (node.InnerText != "")
                                {
                                    extraNrOkregu = node.InnerText;
                                }
                            }

                            // Only the matching branches below set this flag. Any other
                            // combination of values leaves it false and the import ends with the
                            // licence message.
                            bool licenceMatches = false;
                            // OU is split the same way. Part 0 is compared with the file's election name
                            // after the same "/" to "_" swap, part 1 numerically with jns_kod,
                            // part 2 is the licence kind, and part 3 is a circuit number.
                            string[] split = OU.Split('-');


                            // Both codes are compared as integers, so "0123" and "123" count as
                            // equal. A non-numeric code, or an OU with fewer than two '-' parts,
                            // throws and is reported as an invalid file. Different election names
                            // skip the whole block.
                            if (split[0].Replace("/", "_") == importElectionName && Convert.ToInt32(split[1]) == Convert.ToInt32(importJns))
                            {
                                //Stare licencje dla komisji stałych
                                if (split[2] == "O" || split[2] == "A")
                                {
                                    // Licence kinds "O" and "A" accept any circuit number once gm
                                    // and jns match. "P" and "Z" also need the file's nrObwodu to
                                    // equal split[3]. Any other kind leaves licenceMatches false and the
                                    // file is rejected.
                                    licenceMatches = true;
                                }
                                //Nowe licencje dla komisji stałych
                                else 
                                    {
                                     //zapobiega otwieraniu zplikow z niewłasciwej komisji stałej
                                     if (split[2] == "P" || split[2] == "Z")
                                            {
                                                if (split[3] == importNrObwodu)
                                                { licenceMatches = true; }
                                                else
                                                {
                                                    licenceMatches = false;
                                                }
                                            }

                                    }


                            }



                            if (licenceMatches)
                            {
                                // The same file is parsed a second time from disk. From this
                                // second copy only nrObwodu and the untrimmed committee type are
                                // taken, for the comparison below.
                                XmlDocument xd2 = new XmlDocument();
                                xd2.Load(filename);
                                string nrObwoduExtra = "";
                                node = xd2.SelectSingleNode("/save/header/nrObwodu");
                                if (node != null)
                                {
                                    if (node.InnerText != "")
                                    {
                                        nrObwoduExtra = node.InnerText;
                                    }
                                }


                                //TYPE 
                                string typKomisji = "";

                                node = xd2.SelectSingleNode("/save/header/defklk");
                                if (node != null)
                                {
                                        XmlNode c = node.FirstChild;
                                        if (c != null)
                                        {
                                            XmlNode v = c.Attributes.GetNamedItem("name");
                                            if (v != null)
                                            {
                                                if (v.Value != "")
                                                {
                                                    string[] s = v.Value.Split('-');
                                                    // typKomisji keeps the whole text after the first
                                                    // '-', including anything after a space.
                                                    // importTypKomisji stops at the first space, so the two
                                                    // match only when that part has no space.
                                                    typKomisji = s[1];
                                                }
                                            }
                                        }
                                }


                                // Any difference in circuit number, committee type or institution
                                // code sends the file to a separate save. The institution code is
                                // compared numerically with the form's instJNS. For example, a
                                // file with instJNS "7" on a form whose instJNS is 7, with
                                // matching types, takes the overwrite branch.
                                if (importNrObwodu != nrObwoduExtra || importTypKomisji != typKomisji || Convert.ToInt32(importInstJns) != Convert.ToInt32(instJNS))
                                {


                                    // Example: election "AB_1", jns "123", circuit "5", type
                                    // "RDA", institution "9" and district "2" give
                                    // "AB_1-123-5-RDA-9-2".
                                    string importFileName = importElectionName + "-" + importJns + "-" + importNrObwodu + "-" + importTypKomisji + "-" + importInstJns + '-' + extraNrOkregu;
                                    // This throw is inside the outer try but before the inner one.
                                    // The user therefore sees the generic invalid-file message and
                                    // nothing is written.
                                    if (importFileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                                    {
                                        throw new ArgumentException("Nieprawidłowa nazwa pliku protokołu.");
                                    }
                                    // The saves folder under path must already exist. If it does
                                    // not, Directory.GetFiles throws and the import is reported as
                                    // an invalid file.
                                    string name = path + "\\saves\\" + importFileName;
                                    string dir = path + "\\saves";
                                    // Counts existing saves that start with the same name and end
                                    // in ".xml". With two such files the new save gets the suffix
                                    // " 3".
                                    int files = Directory.GetFiles(dir, importFileName + "*.xml").Length;
                                    // The wildcard also matches longer names with the same start.
                                    // For example, "AB_1-123-5-RDA-9-2" also counts a file named
                                    // "AB_1-123-5-RDA-9-21.xml", which raises the suffix number.
                                    if (files > 0)
                                    {
                                        name = name + " " + (files + 1).ToString();
                                    }

                                    try
                                    {
                                        
                                        // false means any existing file with this exact name is
                                        // overwritten. Saves end in ".xml", as the list opens them.
                                        StreamWriter sw = new StreamWriter(name + ".xml", false);
                                        sw.Write(output);
                                        sw.Close();

                                        // Yes closes this form. No keeps the current protocol
                                        // open. In both cases the current save file and the loaded
                                        // document stay unchanged, because this branch writes only
                                        // the new file.
                                        if (MessageBox.Show("Zaimportowany plik dotyczy innego protokołu (" + importElectionName + "-" + importJns + "-" + importNrObwodu + "-" + importTypKomisji + "-" + importInstJns + '-' + extraNrOkregu + "). Chcesz przejsc do listy protokołów, aby otworzyć zaimportowany plik?", "Uwaga", MessageBoxButtons.YesNo) == DialogResult.Yes)
                                        {
                                            Close();

                                        }

                                    }
                                    catch (Exception ex)
                                    {
                                        // Write failures such as a missing permission are shown
                                        // here, inside the import. The wait panel is still hidden
                                        // afterwards by the common line at the end.
                                        MessageBox.Show("Nie można zaimportować protokołu. " + ex.Message, "Uwaga");
                                    }
                                    
                                   
                                }
                                // Aktualny protokól jest ten sam. Wczytujemy go do okna protokołu
                                else
                                {
                                    // The current save is overwritten with the imported text
                                    // before it is reloaded. The previous content is not kept
                                    // anywhere.
                                    StreamWriter sw = new StreamWriter(savePath, false);
                                    sw.Write(output);
                                    sw.Close();
                                    
                                    try
                                    {
                                        // save is the form's in-memory document, here refreshed
                                        // from the file just written. Only XmlException is handled
                                        // locally. Other load errors reach the outer catch.
                                        save.Load(savePath);
                                    }
                                    catch (XmlException)
                                    {
                                        MessageBox.Show("Nieprawidłowy XML", "Error");
                                    }

                             
                                    // The value returned by isSave decides how much of the
                                    // later-step UI is torn down. With -1 the reset block is
                                    // skipped, but the step and button rewiring after it still
                                    // run.
                                    int extraReset = isSave();

                                 

                                    if (extraReset != -1)
                                    {

                                        // The header and the first step are rebuilt from the
                                        // reloaded document: getHeader fills protocolHeader, and
                                        // getCalculator fills Form1panel after range has been
                                        // emptied.
                                        errorProvider1.clearErrors();
                                        protocolHeader.Controls.Clear();
                                        raportPanel.Controls.Clear();
                                        raportPanel.Visible = false;
                                        getHeader();
                                        Form1panel.Controls.Clear();
                                        range.Clear();
                                        getCalculator();

                                        // The wait panel is already visible. Only its text changes
                                        // for the reset phase.
                                        wait.setWaitPanel("Trwa zerowanie nastepnych krokow protokołu", "Proszę czekać");
                                        wait.setVisible(true);
                                        // Only the first step's button stays enabled and
                                        // highlighted. The other step buttons and their panels are
                                        // disabled or hidden until the user moves forward again.
                                        protocolForm1.Enabled = true;
                                        protocolForm2.Enabled = false;
                                        protocolSummation.Enabled = false;
                                        protocolCommittee.Enabled = false;
                                        signProtocol.Enabled = false;
                                        Form1panel.Visible = true;
                                        Form2panel.Visible = false;
                                        committeePanel.Visible = false;
                                        SummationPanel.Visible = false;
                                        signPanel.Visible = false;
                                        protocolForm1.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
                                        protocolForm2.BackColor = System.Drawing.SystemColors.Control;
                                        protocolSummation.BackColor = System.Drawing.SystemColors.Control;
                                        protocolCommittee.BackColor = System.Drawing.SystemColors.Control;
                                        signProtocol.BackColor = System.Drawing.SystemColors.Control;
                                        buttonNext.Visible = false;
                                        // The nested checks clear progressively more. A value of 1
                                        // rebuilds only step one; 2 also clears Form2panel; 3 also
                                        // clears SummationPanel. Any other value apart from -1
                                        // also resets the committee person list.
                                        if (extraReset != 1)
                                        {
                                            Form2panel.Controls.Clear();
                                            if (extraReset != 2)
                                            {
                                                SummationPanel.Controls.Clear();
                                                if (extraReset != 3)
                                                {
                                                    // Binding an empty DataTable and clearing the
                                                    // columns leaves the person grid with no rows and no
                                                    // columns before it is refreshed.
                                                    personList.DataSource = new DataTable();
                                                    personList.Columns.Clear();
                                                    if (personList.Columns["remove"] != null)
                                                    {
                                                        personList.Columns.Remove("remove");
                                                    }
                                                    if (personList.Columns["action3"] != null)
                                                    {
                                                        personList.Columns.Remove("action3");
                                                    }
                                                    personList.Refresh();
                                                }

                                            }
                                        }
                                        // Error marks are cleared again after the rebuild, and
                                        // then only step one's errors are shown.
                                        errorProvider1.clearErrors();
                                        printErrors(1);

                                    }

                                    // This runs for every import of the same protocol, including
                                    // when isSave returned -1. The form is always back on step one
                                    // afterwards.
                                    currentStep = 1;
                                    buttonNext.Text = "Dalej";
                                    // Removing a handler that is not attached does nothing.
                                    // Removing all five first means the button ends up with
                                    // exactly one handler, protocolForm2_Click, however many
                                    // imports have run before.
                                    buttonNext.Click -= new EventHandler(this.protocolForm2_Click);
                                    buttonNext.Click -= new EventHandler(this.protocolSummation_Click);
                                    buttonNext.Click -= new EventHandler(this.committee_Click);
                                    buttonNext.Click -= new EventHandler(this.committeeValid_Click);
                                    buttonNext.Click -= new EventHandler(this.signProtocol_Click);

                                    buttonNext.Click += new EventHandler(this.protocolForm2_Click);


                                    // The bottom bar is placed directly under Form1panel, so the
                                    // Next button sits below the first step's fields.
                                    bottomPanel.Location = new Point(Form1panel.Location.X, Form1panel.Location.Y + Form1panel.Size.Height);
                                    bottomPanel.Visible = true;
                                    buttonNext.Visible = true;

                                }

                            }
                            else
                            {
                                // Reached when the election name, the jns code or the licence kind
                                // in OU does not allow this file.
                                MessageBox.Show("Nie można zaimportować protokołu, ponieważ licencja nie ma do niego uprawnień");
                            }
                        }
                        catch (Exception ex)
                        {

                            // Catches failures from reading the file, XML parsing, number
                            // conversion, a missing '-' part and the file-name check. The
                            // exception text is not shown to the user.
                            MessageBox.Show("Importowany plik jest nieprawidłowy.");


                        }

                    }
                    else
                    {
                        MessageBox.Show("Protokól nie został zaimportowany. Probowano zaimportowac ten sam protokół");
                    }

                }
                else
                {
                    MessageBox.Show("Importowany plik jest pusty. Protokól nie został zaimportowany");
                }
                // Runs on every path once the user has confirmed, including a cancelled file
                // dialog.
                wait.setVisible(false);
                
                
             

            }

        }
        #endregion Import Actions

        #region Export Actions
        /// <summary>
        /// Saves the current step to savePath, reads that file back as text and copies it unchanged
        /// to a location the user picks.
        /// </summary>
        private void eksportToolStripMenuItem1_Click(object sender, EventArgs e)
        {
            // The current state is written first, so the exported text includes unsaved edits.
            // This happens even if the user then cancels the dialog.
            saves(currentStep);
            string output = "";
            //wczytuje do stringa xml kalkulatora
            StreamReader sr = new StreamReader(savePath);
                   output = sr.ReadToEnd();
                   sr.Close();
            //dzieli opcje zapisu, aby przygotować nazwę eksportowanego pliku
            string[] split = savePath.Split('\\');             
            //pobiera od usera miejsce zapisu i nazwe                     
            SaveFileDialog dlg = new SaveFileDialog();
            dlg.Filter = "(*.xml)|*.xml";
            // The dialog offers the current save's own file name, the last part of savePath, as
            // the default name.
            dlg.FileName = split[split.Length - 1];
            if (dlg.ShowDialog() != DialogResult.Cancel)
            {
                //Okno oczekiwania
                wait.setWaitPanel("Trwa eksportowanie protokołu", "Proszę czekać");
                wait.setVisible(true);
                // CheckPathExists is the dialog's setting, true by default, not a result. This
                // branch therefore runs unless that setting was turned off.
                if (dlg.CheckPathExists)
                {
                    string filename = dlg.FileName;
                    try
                    {
                        //zapisuje plik
                        if (filename != null && filename != ""  && filename != split[split.Length - 1])
                        {
                            // false overwrites any file already at the chosen path.
                            StreamWriter sw = new StreamWriter(filename, false);
                            sw.Write(output);
                            sw.Close();
                        }
                    }
                    catch (System.UnauthorizedAccessException ex)
                    {
                        // Only a denied write is caught here. Other I/O errors are not handled in
                        // this method.
                        MessageBox.Show("Nie jestes uprawniony do zapisania pliku we wskazanym miejscu", "Uwaga");
                    }
                    // The wait panel is hidden only inside this branch.
                    wait.setVisible(false);

                }
            }
        }

        #endregion Export Actions

        #region Print Actions
        /// <summary>
        /// Prepares the protocol for printing. It either saves it or waits, reloads save from
        /// savePath, computes a hash when currentStep is 0, takes numbers from the file name and
        /// calls the printer.
        /// </summary>
        private void drukToolStripMenuItem_Click(object sender, EventArgs e)
        {
            wait.setWaitPanel("Trwa przygotowanie do druku protokołu", "Proszę czekać");
            wait.setVisible(true);

            // Stays "" unless currentStep is 0, and the printer then receives an empty hash.
            string md5 = "";
            // currentStep 0 is the signed state; the network export below refuses it for that
            // reason. A signed or sent protocol is not saved again, so its content and checksum
            // stay fixed; one never saved (no status yet) is saved first, so there is a file to reload.
            if (currentStep != 0)
            {  
                // A missing status node counts as neither signed nor sent, so the protocol is
                // saved.
                XmlNode xmlc = save.SelectSingleNode("/save/status");
                if (xmlc == null || (xmlc.InnerText != "podpisany" && xmlc.InnerText != "wysłany"))
                {
                    saves(currentStep);
                }
                else
                {
                    // On the branches that do not save, the UI thread is blocked for two seconds.
                    Thread.Sleep(2000);
                }
            }
            else
            {
                Thread.Sleep(2000);
            }
                  
            // After this reload the printout reflects the document as stored in savePath.
            save.Load(savePath);
                        

                        if (currentStep == 0)
                        {
                            // The sections are appended as outer XML in a fixed order: header,
                            // step, form, komisja_sklad, hardWarningCode, softError, hardError,
                            // hardWarning. Missing sections are skipped. Reordering them changes
                            // the hash.
                            string xmlmd5 = "";
                            XmlNode xdMd5 = save.SelectSingleNode("/save/header");
                            if (xdMd5 != null)
                            {
                                xmlmd5 += xdMd5.OuterXml;
                            }
                            XmlNode xdMd52 = save.SelectSingleNode("/save/step");
                            if (xdMd52 != null)
                            {
                                xmlmd5 += xdMd52.OuterXml;
                            }
                            XmlNode xdMd54 = save.SelectSingleNode("/save/form");
                            if (xdMd54 != null)
                            {
                                xmlmd5 += xdMd54.OuterXml;
                            }
                            XmlNode xdMd5c = save.SelectSingleNode("/save/komisja_sklad");
                            if (xdMd5c != null)
                            {
                                xmlmd5 += xdMd5c.OuterXml;
                            }
                            XmlNode xdMd55 = save.SelectSingleNode("/save/hardWarningCode");
                            if (xdMd55 != null)
                            {
                                xmlmd5 += xdMd55.OuterXml;
                            }
                            XmlNode xdMd53 = save.SelectSingleNode("/save/softError");
                            if (xdMd53 != null)
                            {
                                xmlmd5 += xdMd53.OuterXml;
                            }

                            XmlNode xdMd51 = save.SelectSingleNode("/save/hardError");
                            if (xdMd51 != null)
                            {
                                xmlmd5 += xdMd51.OuterXml;
                            }

                            XmlNode xdMd5b = save.SelectSingleNode("/save/hardWarning");
                            if (xdMd5b != null)
                            {
                                xmlmd5 += xdMd5b.OuterXml;
                            }

                            // ClassMd5 turns the joined text into the hash string passed to the
                            // printer.
                            md5 = new ClassMd5().CreateMD5Hash(xmlmd5);

                        }


            try
            {
                printProtocolNew printer = new printProtocolNew();

                string[] split = savePath.Split('\\');
                // The file name is split on '-' and parts 2 to 5 are used. For example,
                // "A-B-Obw12-Inst34-5678-Okr9.xml" gives objNumber "12", instName "34", gmJnsCode
                // "5678" and okrKom "9". A name with fewer than six parts throws into the catch
                // below.
                string[] temp = split[split.Length - 1].Split('-');
                string instName = temp[3].Replace("Inst", "");
                string gmJnsCode = temp[4];
                string objNumber = temp[2].Replace("Obw", "");
                string okrKom = temp[5].Replace("Okr", "");
                okrKom = okrKom.Replace(".xml", "");
                // The printer receives the form's header, the reloaded document, the candidate
                // data and definitions, the hash, false, and the numbers taken from the file name.
                printer.ProtocolPrint(header, save, candidates, docxDefinition, md5, false, objNumber, instName, okrKom, candDefinition, gmJnsCode);

                            }
                        catch (Exception ex)
                        {
                            // Any failure while parsing the name or printing is shown in this
                            // message, with the exception text.
                            MessageBox.Show("Komunikat błedu: funkcja drukToolStripMenuItem_Click (wywołanie p.ProtocolPrint(...)): "+ex.Message, "Uwaga");
                        }

            wait.setVisible(false);
        }
      

    
        #endregion Print Actions

        #region Additional Functions
        /// <summary>
        /// A static handler for any WebBrowser. Once its document has fully loaded, it sets page
        /// setup values and opens the browser's print dialog.
        /// </summary>
        public static void webBrowser_DocumentCompleted(object sender, WebBrowserDocumentCompletedEventArgs e)
        {
            WebBrowser browser = (WebBrowser)sender;
            if (browser.ReadyState.Equals(WebBrowserReadyState.Complete))
            {
                try
                {
                    // The values are written under the current user's Internet Explorer PageSetup
                    // key. The WebBrowser control reads its print header, footer and margins from
                    // there.
                    string PageSetupKey = @"Software\Microsoft\Internet Explorer\PageSetup";
                    using (Microsoft.Win32.RegistryKey registry =
                            Microsoft.Win32.Registry.CurrentUser.OpenSubKey(PageSetupKey, true))
                    {
                        // If the key does not exist, nothing is written and the print dialog still
                        // opens.
                        if (registry != null)
                        {

                            object footer = registry.GetValue("footer");
                            object header = registry.GetValue("header");
                            // An empty header and footer removes the page title and URL lines.
                            // These registry values stay changed for the user after this print.
                            registry.SetValue("footer", "");
                            registry.SetValue("header", "");

                            // Margins are stored as strings, all four set to 0.75.
                            registry.SetValue("margin_top", "0.75");
                            registry.SetValue("margin_right", "0.75");
                            registry.SetValue("margin_bottom", "0.75");
                            registry.SetValue("margin_left", "0.75");
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Usuniecie standarodowej stopki i nagłówka nie powiodło się. " + ex.Message, "Uwaga");
                }

                // Shown even when the registry update failed and its message was displayed.
                browser.ShowPrintDialog();
            }

        }
        #endregion Additional Functions

        #region Sieciowy Menadzer Obwodu
        /// <summary>
        /// Network import. After confirmation, a modal Import dialog runs. If the imported flag is
        /// set when it closes, the file now at savePath is loaded and the form is reset to step
        /// one, as after a file import.
        /// </summary>
        private void importujZSieciToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (MessageBox.Show("Import protokołu spowoduje nadpisanie obecnego protokołu. Czy kontynuować?",
                                "Import", MessageBoxButtons.YesNo) == DialogResult.Yes)
            {

                // The dialog receives savePath, licensePath, this form and the header. ShowDialog
                // blocks until it closes.
                Import i = new Import(savePath, licensePath, this, header);
                i.ShowDialog();
                wait.setWaitPanel("Trwa wczytywanie protokołu", "Proszę czekać");
                wait.setVisible(true);
                // The flag is read only after the dialog has returned. It is reset to false at the
                // end, so each use of the menu starts from false.
                if (imported)
                {

                    
                    int extraReset = -1;
                    // As in the file import, the fetched file is loaded first, so its step decides
                    // the reset.
                    save.Load(savePath);
                    extraReset = isSave();



                    // The same clearing ladder as the file import. Here, however, raportPanel is
                    // cleared only when extraReset is not 1, and printErrors is not called.
                    if (extraReset != -1)
                    {
                        protocolHeader.Controls.Clear();
                        getHeader();
                        Form1panel.Controls.Clear();
                        range.Clear();
                        getCalculator();
                      
                        protocolForm1.Enabled = true;
                        protocolForm2.Enabled = false;
                        protocolSummation.Enabled = false;
                        protocolCommittee.Enabled = false;
                        signProtocol.Enabled = false;
                        Form1panel.Visible = true;
                        Form2panel.Visible = false;
                        committeePanel.Visible = false;
                        SummationPanel.Visible = false;
                        signPanel.Visible = false;
                        protocolForm1.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
                        protocolForm2.BackColor = System.Drawing.SystemColors.Control;
                        protocolSummation.BackColor = System.Drawing.SystemColors.Control;
                        protocolCommittee.BackColor = System.Drawing.SystemColors.Control;
                        signProtocol.BackColor = System.Drawing.SystemColors.Control;
                        buttonNext.Visible = false;
                        if (extraReset != 1)
                        {
                            Form2panel.Controls.Clear();
                            if (extraReset != 2)
                            {
                                SummationPanel.Controls.Clear();
                                raportPanel.Controls.Clear();
                                raportPanel.Visible = false;
                                if (extraReset != 3)
                                {
                                    personList.DataSource = new DataTable();
                                    personList.Columns.Clear();
                                    if (personList.Columns["remove"] != null)
                                    {
                                        personList.Columns.Remove("remove");
                                    }
                                    if (personList.Columns["action3"] != null)
                                    {
                                        personList.Columns.Remove("action3");
                                    }
                                    personList.Refresh();
                                }

                            }
                        }
                     
                    }

                    // Runs whenever the import succeeded, even when isSave returned -1, so the
                    // form always restarts on step one.
                    currentStep = 1;
                    buttonNext.Text = "Dalej";
                    buttonNext.Click -= new EventHandler(this.protocolForm2_Click);
                    buttonNext.Click -= new EventHandler(this.protocolSummation_Click);
                    buttonNext.Click -= new EventHandler(this.committee_Click);
                    buttonNext.Click -= new EventHandler(this.committeeValid_Click);
                    buttonNext.Click -= new EventHandler(this.signProtocol_Click);

                    buttonNext.Click += new EventHandler(this.protocolForm2_Click);

                  
                    bottomPanel.Location = new Point(Form1panel.Location.X, Form1panel.Location.Y + Form1panel.Size.Height);
                    bottomPanel.Visible = true;
                    buttonNext.Visible = true;
                    // Error marks are cleared last, after the panels have been rebuilt.
                    errorProvider1.clearErrors();
                  
                }
                imported = false;
                wait.setVisible(false);
            }
        }

        /// <summary>
        /// Sends the current save over the network. Step 0 is refused. Any other step is first
        /// processed by validateExportedXml and then handed to the modal Eksport dialog with
        /// savePath and licensePath.
        /// </summary>
        private void eksportujZSieciToolStripMenuItem_Click(object sender, EventArgs e)
        {
            if (currentStep != 0)
            {
                // Runs before the dialog, so the file it uploads reflects this processing.
                validateExportedXml(currentStep);
                Eksport ex = new Eksport(savePath, licensePath);
                ex.ShowDialog();
            }
            else
            {
                MessageBox.Show("Nie można wyeksportować podpisanego protokołu. Aby wysłać podpisany protokół proszę wybrać odpowiednią licencje.");

            }
        }
        #endregion Sieciowy Menadzer Obwodu

        #region Parsers
        /// <summary>
        /// Reads every "fildpatern" child of itemChild into a Field and appends it to patternField.
        /// </summary>
        private List<Field> readPatternCandidate(XmlNode itemChild, List<Field> patternField)
        {

            // Children with any other name, including text and comment nodes, are skipped.
            // Attributes is therefore read only on the matching elements.
            foreach (XmlNode p in itemChild)
            {
                if (p.Name == "fildpatern")
                {
                    XmlNode tempNode = p.Attributes.GetNamedItem("name");
                    XmlNode tempNode2 = p.Attributes.GetNamedItem("name2");
                    XmlNode tempNodeConst = p.Attributes.GetNamedItem("name2v2");
                    XmlNode tempname3 = p.Attributes.GetNamedItem("name3");
                    XmlNode list = p.Attributes.GetNamedItem("lista");
                    XmlNode tempNodeSex = p.Attributes.GetNamedItem("plec");
                    XmlNode tempNodeStatus = p.Attributes.GetNamedItem("status");
                    XmlNode firstName = p.Attributes.GetNamedItem("imie");
                    XmlNode firstName2 = p.Attributes.GetNamedItem("imie2");
                    XmlNode id = p.Attributes.GetNamedItem("idCandidate");
                    XmlNode lastName = p.Attributes.GetNamedItem("nazwisko");
                    XmlNode date = p.Attributes.GetNamedItem("data");
                    XmlNode source = p.Attributes.GetNamedItem("komitet-wyborczy");
                    XmlNode saveAs = p.Attributes.GetNamedItem("save_as");
                    XmlNode charNum = p.Attributes.GetNamedItem("char");
                    XmlNode fill = p.Attributes.GetNamedItem("fill");

                    XmlNode display = p.Attributes.GetNamedItem("display");


                    // Each missing attribute becomes "". A Field is still added, with empty values
                    // for the attributes that were absent.
                    string tN = "";
                    if (tempNode != null)
                    {
                        tN = tempNode.Value;
                    }
                    string tN2 = "";
                    if (tempNode2 != null)
                    {
                        tN2 = tempNode2.Value;
                    }

                    string tNc = "";
                    if (tempNodeConst != null)
                    {
                        tNc = tempNodeConst.Value;
                    }
                    string tN3 = "";
                    if (tempname3 != null)
                    {
                        tN3 = tempname3.Value;
                    }
                    string li = "";
                    if (list != null)
                    {
                        li = list.Value;
                    }
                    string tNs = "";
                    if (tempNodeStatus != null)
                    {
                        tNs = tempNodeStatus.Value;
                    }
                    string tNsex = "";
                    if (tempNodeSex != null)
                    {
                        tNsex = tempNodeSex.Value;
                    }
                    string imi = "";
                    if (firstName != null)
                    {
                        imi = firstName.Value;
                    }
                    string imi2 = "";

                    if (firstName2 != null)
                    {
                        imi2 = firstName2.Value;
                    }
                    string na = "";
                    if (lastName != null)
                    {
                        na = lastName.Value;
                    }
                    string da = "";
                    if (date != null)
                    {
                        da = date.Value;
                    }
                    string sa = "";
                    if (saveAs != null)
                    {
                        sa = saveAs.Value;
                    }
                    string so = "";
                    if (source != null)
                    {
                        so = source.Value;
                    }
                    string idX = "";
                    if (id != null)
                    {
                        idX = id.Value;
                    }
                    string dis = "";
                    if (display != null)
                    {
                        dis = display.Value;
                    }

                    string charX = "";
                    if (charNum != null)
                    {
                        charX = charNum.Value;
                    }
                    string fil = "";
                    if (fill != null)
                    {
                        fil = fill.Value;
                    }

                    // The arguments follow the Field constructor's order, not the reading order:
                    // name3 and lista come after fill, and display comes last. A new attribute
                    // must be placed to match that order.
                    patternField.Add(new Field(tN, tN2, tNc, tNsex, tNs, imi, imi2, na, da, sa, so, idX, charX, fil, tN3, li, dis));
                }
            }
            // The list passed in is the one returned. Callers share the same instance, and
            // repeated calls keep adding to it.
            return patternField;
        }
        #endregion Parsers

        #region ChangeTab Actions
        /// <summary>
        /// Focuses the first enabled TextBox or MaskedTextBox in protocolHeader's control
        /// collection order and records it in lastControl. If there is none, focus and lastControl
        /// stay as they were.
        /// </summary>
        private void setFirstFocus()
        {
            foreach (Control t in this.protocolHeader.Controls)
            {
                if ((t is TextBox || t is MaskedTextBox) && t.Enabled == true)
                {
                    this.lastControl = t;
                    t.Select();
                    t.Focus();
                    this.ActiveControl = t;
                    return;
                }
            }
        }
        /// <summary>
        /// Same search over any panel, except that ActiveControl is set before Select and Focus.
        /// </summary>
        private void setFirstFocus(Panel p)
        {
            foreach (Control t in p.Controls)
            {
                if ((t is TextBox || t is MaskedTextBox) && t.Enabled == true)
                {
                    this.lastControl = t;
                    this.ActiveControl = t;
                    t.Select();
                    t.Focus();
                    return;
                }
            }
        }

        /// <summary>
        /// Focuses the last enabled TextBox in Form2panel by scanning its controls backwards. If
        /// there is none, focus falls back to buttonNext.
        /// </summary>
        private void setLastFocus()
        {
            // With an empty panel count is -1. The loop does not run and buttonNext is chosen.
            int count = Form2panel.Controls.Count - 1;
            try
            {
                for (int i = count; i >= 0; i--)
                {
                    // Only TextBox counts here. MaskedTextBox, which setFirstFocus accepts, does
                    // not.
                    if (Form2panel.Controls[i] is TextBox && Form2panel.Controls[i].Enabled == true)
                    {
                        lastControl = Form2panel.Controls[i];
                        this.ActiveControl = Form2panel.Controls[i];
                        Form2panel.Controls[i].Focus();
                        Form2panel.Controls[i].Select();
                        return;
                    }
                }
                // Both ActiveControl and lastControl point to the Next button, so the next focus
                // step starts from it.
                this.ActiveControl = buttonNext;
                lastControl = buttonNext;
            }
            catch (ArgumentOutOfRangeException ex)
            {
                MessageBox.Show("Komunikat błedu: funkcja setLastFocus: "+ex.Message, "Uwaga");
            }

        }
        #endregion ChangeTab
    }
}
