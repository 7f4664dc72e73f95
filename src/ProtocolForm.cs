/*
 * Builds the protocol form from a set of definition XML files whose paths the caller passes in.
 * The second constructor turns each path into a display name and loads the file that exists,
 * marking one of four flags false when a file is missing. It then reads the save file's name into
 * unit, district and committee parts. These parts select a node in the header XML and can switch
 * to variant files with the suffix _M, _D or _1. Only when all four flags stay true and
 * checkProtocol accepts the save does it load the header and first step and lay out the step
 * panels; otherwise it shows a message and closes. canBeNull reports whether a control name is on
 * the list of controls that may stay empty.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using System.Timers;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Kalkulator1.AdditionalClass;

namespace Kalkulator1
{

    public partial class ProtocolForm : Form
    {
        //XML definitions
        private XmlDocument protocolDefinition; //wyliczeniowa protokołu
        private XmlDocument candidates; //listy kandydatów
        private XmlDocument committee; //niezapisane w bazie zawiadomienie komisji
        private XmlDocument header; //nagłówek
        private XmlDocument validateDefinition; //validatory
        /// <summary>
        /// Each of these names is the matching path's file name with every '_' turned into '/' and
        /// ".xml" removed, set in the second constructor.
        /// </summary>
        private string protocolDefinitionName;
        private string candidatesName;
        private string committeeName;
        private string headerName;
        private string validateDefinitionName;
        /// <summary>
        /// Holds the protocol definition path as passed, with ".xml" replaced by ".docx".
        /// </summary>
        private string docxDefinition;
        /// <summary>
        /// Keeps the candidates path as passed, even when a different candidates file is loaded
        /// later for WBP or RDA committees.
        /// </summary>
        private string candDefinition;
        /// <summary>
        /// Both constructors set this to an empty string.
        /// </summary>
        private string xmlKandydaci = "";

        /// <summary>
        /// Both constructors start this as an empty string.
        /// </summary>
        private string typeObw;//rodzaj obwodu

        //korespondencyjne
        private bool correspondence = false;

        //import
        private XmlDocument save; //saves zapisane w bazie
        private string savePath; //path save storage
        public bool imported; //true - importowano plik

        /// <summary>
        /// Set from countOfDeletedCandidate when the candidates file loaded, and forced to 1 when
        /// isOneCandidate is true.
        /// </summary>
        private int deletedCandidates; //liczba skreslen
        /// <summary>
        /// Searched by canBeNull with exact string comparison; both constructors start it as an
        /// empty list.
        /// </summary>
        private List<string> controlsCanBeNull;
        private List<string> headerField;

        private string headerField2;
        //zliczne kandydaci
        private List<int[]> countcandidatesoflist;

        /// <summary>
        /// Both constructors start this as an empty dictionary.
        /// </summary>
        private Dictionary<string, ValidationRange> range;

        //validators
        private List<ValidationPatern> lastValidators;
        private Dictionary<string, string> candidatesRule;
        private Dictionary<string, string> typeValidation;
        public Kalkulator1.validation.SOLLATECErrorProvider errorProvider1;
        private ToolTip tooltipErrors;

        //podgląd
        public bool error; //jest błąd
        /// <summary>
        /// Starts at 1, matching the step-one panel and the only step button enabled after a
        /// successful load.
        /// </summary>
        private int currentStep;
        private string version;
        /// <summary>
        /// Both constructors start this as null.
        /// </summary>
        private Control lastControl;

        //stany walidacji
        public string codeWarning;

        /// <summary>
        /// Set to false on construction, even after checkProtocol has passed.
        /// </summary>
        public bool goodcertificate;

        private bool currentCommittee;
        private bool clicNext;
        public WaitPanel wait;
        /// <summary>
        /// Parent list whose wait panel the second constructor drives while loading; the
        /// parameterless constructor leaves it null.
        /// </summary>
        private ProtocolsList form;
        /// <summary>
        /// Created only on the successful path of the second constructor, with
        /// webBrowser_DocumentCompleted attached.
        /// </summary>
        private WebBrowser web;
        private string OU;

        private string codeBarText;
        private string codeBarCode;
        /// <summary>
        /// Given by the second constructor's licensePath argument; empty in the parameterless
        /// constructor.
        /// </summary>
        private string licensePath;

        /// <summary>
        /// These four flags gate the whole form. The second constructor sets them true, and each
        /// one turns false when a file it needs is named but not found. isKLK also turns false when
        /// a caught XML or index error occurs. The form is built only if all four are still true.
        /// </summary>
        private bool isKLKPro;
        private bool isKLKWali;
        private bool isKLKCan;
        private bool isKLK;

        /// <summary>
        /// The first three layout panels here are protocolHeader, steps and panel3. The second
        /// constructor sets the width of protocolHeader and of each step panel to 776.
        /// </summary>
        private Panel protocolHeader;
        private Panel steps;
        private Panel panel3;
        private Button signProtocol;
        private Button protocolCommittee;
        private Button protocolSummation;
        private Button protocolForm2;
        private Button protocolForm1;
        private Panel protocolContent;
        private Button buttonNext;
        private BackgroundWorker backgroundWorker1;
        private DataGridView personList;
        private Panel committeePanel;
        private Panel Form1panel;
        private Panel Form2panel;
        private Panel bottomPanel;
        private Panel buttonPanel;
        private Panel SummationPanel;
        private Panel errorPanel;
        private Label komisja1;
        private Label komisjaL2;
        private Label komisjaL1;
        private Label komisjaL3;
        private Panel signPanel;
        private DataGridView LicencesTable;
        private MenuStrip menuStrip1;
        private ToolStripMenuItem plikiToolStripMenuItem;
        private ToolStripMenuItem importujToolStripMenuItem;
        private ToolStripMenuItem eksportToolStripMenuItem1;
        private ToolStripMenuItem drukToolStripMenuItem;
        private Panel warningPanel;
        private Panel errorWarningPanel;
        private ToolStripMenuItem importujZSieciToolStripMenuItem;
        private ToolStripMenuItem eksportujZSieciToolStripMenuItem;
        private Panel raportPanel;

        public string komSend = "";

        /// <summary>
        /// These location and count strings start empty. The constructors shown set only instJNS,
        /// from the fifth '-' part of the save file name.
        /// </summary>
        private string jns = "";
        private string obwod = "";
        private string inst = "";
        private string okreg = "";
        private string instJNS = "";
        private string lwyb = "";
        private string naklad = "";
        private string plusminus = "";
        private string plus = "";
        private string minus = "";
        private string lwybA = "";
        private string lwybB = "";

        private string zORp = "";

        FontFamily myfont = new FontFamily("Arial");
        public string password = "";
        /// <summary>
        /// Both constructors set this to a fixed subfolder name under the system temp folder.
        /// </summary>
        private string path = "";
        private string instId = "";
        private string okregId = "";

        private System.ComponentModel.IContainer components = null;

        //Constructor
        public ProtocolForm()
        {
            // Temporary files go under the system temp folder in the "SOLLATEC" subfolder.
            path = Path.GetTempPath() + "SOLLATEC";
            licensePath = "";
            lastControl = null;
            controlsCanBeNull = new List<string>();

            // InitializeComponent must run before the lines below touch personList and
            // committeePanel, or those designer controls would still be null.
            InitializeComponent();

            codeWarning = "";
            typeObw = "";
            headerName = "";
            committeeName = "";
            candidatesName = "";
            protocolDefinitionName = "";
            validateDefinitionName = "";
            docxDefinition = "";
            //instance of XML 
            protocolDefinition = new XmlDocument();
            candidates = new XmlDocument();
            committee = new XmlDocument();
            validateDefinition = new XmlDocument();
            header = new XmlDocument();
            // These collections start empty so validation and candidate counts begin with no
            // leftover entries.
            lastValidators = new List<ValidationPatern>();
            countcandidatesoflist = new List<int[]>();
            candidatesRule = new Dictionary<string, string>();
            errorProvider1 = new Kalkulator1.validation.SOLLATECErrorProvider();
            error = false;
            range = new Dictionary<string, ValidationRange>();

            personList.Visible = false;
            committeePanel.Visible = false;
            currentStep = 1;
            goodcertificate = false;
            // A click on a cell in the committee grid is sent to committee_CellClick.
            personList.CellContentClick += new DataGridViewCellEventHandler(committee_CellClick);
            currentCommittee = false;
            clicNext = false;
            imported = false;

            // The wait panel is sized from the form's size at this point.
            wait = new WaitPanel("Wait3", this.Width, this.Height);
            form = null;
            typeValidation = new Dictionary<string, string>();

            codeBarText = "";
            codeBarCode = "";
            xmlKandydaci = "";
        }

        /// <summary>
        /// Every file argument is a path, and an empty string means the file is not used. header is
        /// an XmlDocument that is already loaded and is kept by reference.
        /// </summary>
        public ProtocolForm(ProtocolsList form, XmlDocument header, string protocolDefinition, string candidates,
            string committee, string validateDefinition, string save, string OU, string licensePath, string version)
        {
            InitializeComponent();
            tooltipErrors = new ToolTip();

            // These flags start true, and only a named path whose file does not exist turns one
            // false. An empty path leaves its flag true.
            isKLKCan = true;
            isKLK = true;
            isKLKPro = true;
            isKLKWali = true;

            xmlKandydaci = "";

            this.version = version;
            this.licensePath = licensePath;

            path = Path.GetTempPath() + "SOLLATEC";

            controlsCanBeNull = new List<string>();

            codeWarning = "";

            wait = new WaitPanel("Wait3", this.Width, this.Height);
            // The wait panel is added to the form's own controls and brought to the front, so it
            // covers the other controls while the form loads.
            this.Controls.Add(wait.getPanel());
            this.Controls[wait.getName()].BringToFront();

            this.form = form;
            this.OU = OU;
            form.wait.setWaitPanel("Trwa otwieranie formularza protokołu", "Proszę czekać");
            form.wait.setVisible(true);

            error = false;
            range = new Dictionary<string, ValidationRange>();
            lastControl = null;
            typeObw = "";
            correspondence = false;

            errorProvider1 = new Kalkulator1.validation.SOLLATECErrorProvider();
            errorProvider1.clearErrors();

            // Splitting on '\\' and taking the last part gives the file name. For example,
            // "dir\\A_B.xml" becomes "A/B".
            string[] protocolname = protocolDefinition.Split('\\');
            protocolDefinitionName = protocolname[protocolname.Length - 1].Replace('_', '/').Replace(".xml", "");

            string[] candname = candidates.Split('\\');
            candidatesName = candname[candname.Length - 1].Replace('_', '/').Replace(".xml", "");

            string[] commname = committee.Split('\\');
            committeeName = commname[commname.Length - 1].Replace('_', '/').Replace(".xml", "");

            string[] validation = validateDefinition.Split('\\');
            validateDefinitionName = validation[validation.Length - 1].Replace('_', '/').Replace(".xml", "");

            // headerName is set only when committeeName splits into three or more '-' parts. For
            // example, "a-b-c" gives "a-b". Otherwise headerName keeps its default.
            string[] header1 = committeeName.Split('-');
            if (header1.Length > 2)
            {
                headerName = header1[0] + "-" + header1[1];
            }

            form.wait.setWaitPanel("Trwa otwieranie formularza protokołu - wczytywanie danych", "Proszę czekać");
            // Malformed XML is caught: the user is shown a message and the file counts as not
            // fetched, so the form closes below. A save name of too few parts does the same.
            try //prevent when xml exception
            {
                this.header = new XmlDocument();
                // The empty document created on the line above is replaced at once by the caller's
                // header object.
                this.header = header;

                savePath = save;
                docxDefinition = protocolDefinition.Replace(".xml", ".docx");
                candDefinition = candidates;
                // Each definition file follows the same rule. An empty path skips the load, an
                // existing file is loaded, and a missing file clears that file's flag.
                if (protocolDefinition != "")
                {
                    this.protocolDefinition = new XmlDocument();
                    if (File.Exists(protocolDefinition))
                    {
                        this.protocolDefinition.Load(protocolDefinition); //return error if getted bad path
                    }
                    else
                    {
                        isKLKPro = false;
                    }
                }
                if (candidates != "")
                {
                    this.candidates = new XmlDocument();
                    if (File.Exists(candidates))
                    {
                        this.candidates.Load(candidates);
                    }
                    else
                    {
                        isKLKCan = false;
                    }
                }
                if (committee != "")
                {
                    this.committee = new XmlDocument();
                    if (File.Exists(committee))
                    {
                        this.committee.Load(committee);
                    }
                    else
                    {
                        isKLK = false;
                    }
                }
                if (validateDefinition != "")
                {
                    this.validateDefinition = new XmlDocument();
                    if (File.Exists(validateDefinition))
                    {
                        this.validateDefinition.Load(validateDefinition);
                    }
                    else
                    {
                        isKLKWali = false;
                    }
                }
                // A save path whose file is missing leaves this.save as an empty document and
                // clears no flag.
                if (save != "")
                {
                    this.save = new XmlDocument();
                    if (File.Exists(save))
                    {
                        this.save.Load(save);
                    }
                }
                //zmiana 03.2015
                string[] split = savePath.Split('\\');
                string[] xsplit = split[split.Length - 1].Split('-');
                // The save path's file name must split on '-' into at least six parts. Part 1
                // carries "Jns", part 2 "Obw", part 3 "Inst" and part 4 the inst_jns number, and
                // part 5 carries "Okr" and ".xml". Fewer parts throw IndexOutOfRangeException,
                // which is caught below like a klk file that was not fetched.
                string Jns = xsplit[1].Replace("Jns", ""); //numer jednostki
                // This local inst hides the field of the same name, and the field stays empty.
                string inst = xsplit[3].Replace("Inst", ""); //typ komisji
                string Obwod = xsplit[2].Replace("Obw", "");
                instJNS = xsplit[4];
                string Okreg = xsplit[5].Replace("Okr", "");
                Okreg = Okreg.Replace(".xml", "");
                string organNazwa = "";

                // The children of the /akcja_wyborcza/jns node are matched by their "nr" attribute
                // against Obwod, the Obw part, not Jns. Their children are then matched by "kod"
                // against inst.
                XmlNode akcja = header.SelectSingleNode("/akcja_wyborcza/jns");
                foreach (XmlNode jnsList in akcja)
                {
                    if (jnsList.Attributes["nr"].InnerText == Obwod)
                    {
                        foreach (XmlNode instList in jnsList)
                        {
                            if (instList.Attributes["kod"].InnerText == inst)
                            {
                                foreach (XmlNode okregList in instList)
                                {
                                    // The inst_jns check is made numerically through
                                    // Convert.ToInt32, so "05" and "5" match. It reads instList,
                                    // so it gives the same result for every okregList child.
                                    if (okregList.Attributes["nr"].InnerText == Okreg
                                        && Convert.ToInt32(instList.Attributes["inst_jns"].InnerText)
                                        == Convert.ToInt32(instJNS))
                                    {
                                        organNazwa = instList.Attributes["organNazwa"].InnerText;
                                        // Only the innermost loop ends here. The outer loops keep
                                        // running, so a later matching node can overwrite
                                        // organNazwa.
                                        break; // Okreg check break
                                    }
                                }
                            }
                        }
                    }
                }
                // For a WBP committee whose Jns is exactly six characters and starts with "1465",
                // the candidates file is swapped. In its path, "Jns-Okreg.xml" is replaced by
                // "146501-1.xml", so Jns "146502" with Okreg "3" turns "…\\146502-3.xml" into
                // "…\\146501-1.xml".
                if (inst == "WBP")
                {
                    if (Jns.Substring(0, 4) == "1465" && Jns.Length == 6)
                    {
                        if (candidates != "")
                        {
                            string kanPath = candidates.Replace(Jns + "-" + Okreg + ".xml", "146501-1.xml");
                            this.candidates = new XmlDocument();
                            if (File.Exists(kanPath))
                            {
                                this.candidates.Load(kanPath);
                                isKLKCan = true;
                            }
                            else
                            {
                                isKLKCan = false;
                            }
                        }
                    }
                }
                if (inst == "RDA")
                {
                    // Jns is padded on the left with zeros to six characters, for example "12345"
                    // to "012345". This makes the index and Substring checks below safe.
                    if (Jns.Length < 6)
                    {
                        while (Jns.Length < 6)
                            Jns = "0" + Jns;
                    }
                    // The _M variants apply only when the third digit of the padded Jns is '7' or
                    // '6'.
                    if (Jns[2] == '7' || Jns[2] == '6')
                    {
                        // With organNazwa "m.st.", the protocol, validation and candidates files
                        // all switch. The candidates path replaces "Jns-Okreg.xml" with "146501-"
                        // plus Okreg, so Okreg "2" gives "146501-2.xml".
                        if (Jns.Substring(0, 4) == "1465" && organNazwa == "m.st.")
                        {
                            //------------------------------- protocol ----------------------
                            this.protocolDefinition = new XmlDocument();
                            // Unlike the other branches, this one does not check for an empty
                            // protocol path first. An empty path becomes "" here, and the missing
                            // file clears isKLKPro.
                            string protPath = protocolDefinition.Replace(".xml", "_M.xml");
                            if (File.Exists(protPath))
                            {
                                this.protocolDefinition.Load(protPath);
                                isKLKPro = true;
                            }
                            else
                            {
                                isKLKPro = false;
                            }
                            //-------------------------------validate ----------------------
                            if (validateDefinition != "")
                            {
                                this.validateDefinition = new XmlDocument();
                                string walPath = validateDefinition.Replace("_Walidacja.xml", "_M_Walidacja.xml");
                                if (File.Exists(walPath))
                                {
                                    this.validateDefinition.Load(walPath);
                                    isKLKWali = true;
                                }
                                else
                                {
                                    isKLKWali = false;
                                }
                            }
                            //-------------------------------candidate numb
                            if (candidates != "")
                            {
                                string kanPath = candidates.Replace(Jns + "-" + Okreg + ".xml", "146501-" + Okreg + ".xml");
                                this.candidates = new XmlDocument();
                                if (File.Exists(kanPath))
                                {
                                    this.candidates.Load(kanPath);
                                    isKLKCan = true;
                                }
                                else
                                {
                                    // A missing shared candidates file clears isKLK as well as
                                    // isKLKCan.
                                    isKLK = false;
                                    isKLKCan = false;
                                }
                            }
                        }
                        // For other Jns values with '7' or '6' as the third digit, only the
                        // protocol and validation definitions switch to _M, and the candidates
                        // file stays as loaded.
                        if (Jns.Substring(0, 4) != "1465")
                        {
                            //------------------------------- protocol ----------------------
                            if (protocolDefinition != "")
                            {
                                this.protocolDefinition = new XmlDocument();
                                string protPath = protocolDefinition.Replace(".xml", "_M.xml");
                                if (File.Exists(protPath))
                                {
                                    this.protocolDefinition.Load(protPath);
                                    isKLKPro = true;
                                }
                                else
                                {
                                    isKLKPro = false;
                                }
                            }

                            //-------------------------------validate ----------------------
                            if (validateDefinition != "")
                            {
                                this.validateDefinition = new XmlDocument();
                                string walPath = validateDefinition.Replace("_Walidacja.xml", "_M_Walidacja.xml");
                                if (File.Exists(walPath))
                                {
                                    this.validateDefinition.Load(walPath);
                                    isKLKWali = true;
                                }
                                else
                                {
                                    isKLKWali = false;
                                }
                            }
                        }
                    }
                    // This check does not depend on the third digit. Jns starting with "1465"
                    // together with organNazwa "Dzielnicy" loads the _D protocol and validation
                    // files.
                    if (Jns.Substring(0, 4) == "1465" && organNazwa == "Dzielnicy")
                    {
                        //------------------------------- protocol ----------------------
                        if (protocolDefinition != "")
                        {
                            this.protocolDefinition = new XmlDocument();
                            string protPath = protocolDefinition.Replace(".xml", "_D.xml");
                            if (File.Exists(protPath))
                            {
                                this.protocolDefinition.Load(protPath);
                                isKLKPro = true;
                            }
                            else
                            {
                                isKLKPro = false;
                            }
                        }
                        //-------------------------------validate ----------------------
                        if (validateDefinition != "")
                        {
                            this.validateDefinition = new XmlDocument();
                            string walPath = validateDefinition.Replace("_Walidacja.xml", "_D_Walidacja.xml");
                            if (File.Exists(walPath))
                            {
                                this.validateDefinition.Load(walPath);
                                isKLKWali = true;
                            }
                            else
                            {
                                isKLKWali = false;
                            }
                        }
                    }
                }
                // This step runs after the WBP and RDA swaps. When isOneCandidate holds, the _1
                // files replace any _M or _D files loaded earlier. The new paths are built from
                // the original argument, so "P.xml" becomes "P_1.xml" and "P_Walidacja.xml"
                // becomes "P_1_Walidacja.xml".
                if (isKLKCan)
                {
                    deletedCandidates = countOfDeletedCandidate();
                    if (isOneCandidate())
                    {
                        deletedCandidates = 1;
                        //------------------------------- protocol ----------------------
                        if (protocolDefinition != "")
                        {
                            this.protocolDefinition = new XmlDocument();
                            string protPath = protocolDefinition.Replace(".xml", "_1.xml");
                            if (File.Exists(protPath))
                            {
                                this.protocolDefinition.Load(protPath);
                                isKLKPro = true;
                            }
                            else
                            {
                                isKLKPro = false;
                            }
                        }
                        //-------------------------------validate ----------------------
                        if (validateDefinition != "")
                        {
                            this.validateDefinition = new XmlDocument();
                            string walPath = validateDefinition.Replace("_Walidacja.xml", "_1_Walidacja.xml");
                            if (File.Exists(walPath))
                            {
                                this.validateDefinition.Load(walPath);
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
                // Any malformed XML file shows its parser message and clears isKLK, so the form
                // closes below.
                MessageBox.Show("Nieprawidłowy XML: " + e.Message, "Błąd");
                isKLK = false;
            }
            catch (IndexOutOfRangeException)
            {
                // This exception comes from a save file name with fewer than six '-' parts.
                isKLK = false;
            }

            //checking certificate:
            bool pass = false;
            // checkProtocol runs only when every file flag is still true, and it receives the
            // loaded save document and its path. Otherwise pass stays false.
            if (isKLK && isKLKCan && isKLKPro && isKLKWali)
            {
                pass = checkProtocol(this.save, savePath);

            }
            if (isKLK && isKLKCan && isKLKPro && isKLKWali)
            {
                if (pass)
                {
                    committeePanel.Visible = false;
                    goodcertificate = false;

                    // The validation and candidate collections are created again before getHeader
                    // and getCalculator fill them.
                    countcandidatesoflist = new System.Collections.Generic.List<int[]>();
                    lastValidators = new List<ValidationPatern>();
                    candidatesRule = new Dictionary<string, string>();
                    typeValidation = new Dictionary<string, string>();

                    form.wait.setWaitPanel("Trwa otwieranie formularza protokołu - ładowanie nagłówka", "Proszę czekać");
                    // The header is loaded before the first calculator step, and the wait message
                    // is updated between the two.
                    getHeader();
                    form.wait.setWaitPanel("Trwa otwieranie formularza protokołu - ładowanie pierwszego kroku", "Proszę czekać");
                    getCalculator();

                    // Only the step-one panel is shown. The other step panels are hidden, and
                    // every panel gets the same 776 width.
                    Form1panel.Visible = true;
                    Form1panel.Width = 776;
                    Form2panel.Visible = false;
                    Form2panel.Width = 776;
                    committeePanel.Visible = false;
                    committeePanel.Width = 776;
                    SummationPanel.Visible = false;
                    SummationPanel.Width = 776;
                    signPanel.Visible = false;
                    signPanel.Width = 776;
                    raportPanel.Visible = false;
                    raportPanel.Width = 776;
                    protocolHeader.Width = 776;

                    // Only the first step's button is enabled, matching currentStep 1.
                    protocolForm1.Enabled = true;
                    protocolForm2.Enabled = false;
                    protocolSummation.Enabled = false;
                    protocolCommittee.Enabled = false;
                    signProtocol.Enabled = false;
                    currentStep = 1;

                    personList.CellContentClick += new DataGridViewCellEventHandler(committee_CellClick);

                    currentCommittee = false;
                    clicNext = false;
                    imported = false;
                    web = new WebBrowser();
                    web.DocumentCompleted += new WebBrowserDocumentCompletedEventHandler(webBrowser_DocumentCompleted);
                    // The parent's wait panel is hidden only once the whole setup has finished.
                    form.wait.setVisible(false);

                    // A click on a cell in the license table is sent to getLicense_CellClick.
                    LicencesTable.CellClick += new DataGridViewCellEventHandler(getLicense_CellClick);

                    codeBarText = "";
                    codeBarCode = "";
                }
                else
                {
                    // The files are present but checkProtocol rejected the save, so the user is
                    // told they may not fill in this protocol and the form closes.
                    MessageBox.Show("Nie jesteś uprowniony do wypełniana tego protokołu.", "Uwaga");
                    Close();
                }
            }
            else
            {
                // Some required definition file is missing or failed to load, so the form closes.
                MessageBox.Show("Nie pobrano wszystkich plików klk.", "Uwaga");
                Close();
            }
        }

        /// <summary>
        /// Scans controlsCanBeNull for an exact, case-sensitive match of controlName and returns
        /// true on the first one. It returns false for an empty list or when no entry matches.
        /// </summary>
        public bool canBeNull(string controlName)
        {
            for (int i = 0; i < controlsCanBeNull.Count; ++i)
            {
                if (controlsCanBeNull[i] == controlName)
                    return true;
            }
            return false;
        }

    }
}
