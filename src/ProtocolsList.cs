/*
 * Builds the protocol list window, makes sure the working folders under the temp path exist,
 * copies campaign headers from the klk folder beside the executable, loads the active licences and
 * fills the grid. Each grid row is a save file name built from header attributes. Clicking its
 * button splits that name back into parts to find the header and the definition files, then opens
 * ProtocolForm modally. licenceOU is keyed by the same file paths that fill the licence combo box,
 * so the two are always filled together.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using Kalkulator1.AdditionalClass;

namespace Kalkulator1
{
    /// <summary>
    /// The main window: lists the protocols of the campaign headers in path\electoralEampaign,
    /// lets the user choose an active licence from path\Licenses and opens the chosen protocol.
    /// </summary>
    public class ProtocolsList : Form
    {
        /// <summary>
        /// Added to Controls before the grid and combo box, so it sits on top of them in z-order
        /// until openProtocol hides it.
        /// </summary>
        public WaitPanel wait;

        /// <summary>
        /// GetTempPath ends with a separator, so plain concatenation yields a folder directly
        /// inside the temp directory.
        /// </summary>
        private string path;
        private string klkPath;
        private DataGridView protocols;
        private ComboBox licences;
        /// <summary>
        /// Maps a licence file path, exactly as shown in the combo box, to the OU of its subject;
        /// protocols_CellClick reads it for the selected item.
        /// </summary>
        private Dictionary<string, string> licenceOU;

        public ProtocolsList()
        {
            path = Path.GetTempPath() + "SOLLATEC";
            klkPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "klk");
            licenceOU = new Dictionary<string, string>();

            Text = "Protokoły (" + instalClass.Version.getVersion() + ")";
            ClientSize = new Size(900, 500);
            StartPosition = FormStartPosition.CenterScreen;

            Label licenceLabel = new Label { Text = "Licencja:", AutoSize = true, Location = new Point(10, 14) };
            licences = new ComboBox { Name = "licences", DropDownStyle = ComboBoxStyle.DropDownList, Location = new Point(80, 10), Width = 500 };
            protocols = new DataGridView
            {
                Name = "protocols",
                Location = new Point(10, 45),
                Size = new Size(880, 445),
                Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left | AnchorStyles.Right,
                AllowUserToAddRows = false,
                ReadOnly = true,
                RowHeadersVisible = false,
                AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill
            };
            protocols.Columns.Add("protocol", "Protokół");
            protocols.Columns.Add("gmina", "Gmina");
            protocols.Columns.Add("status", "Status");
            protocols.Columns.Add(new DataGridViewButtonColumn { Name = "open", HeaderText = "", Text = "Otwórz", UseColumnTextForButtonValue = true });
            protocols.CellClick += protocols_CellClick;

            wait = new WaitPanel("WaitList", ClientSize.Width, ClientSize.Height);
            Controls.Add(wait.getPanel());
            Controls.Add(protocols);
            Controls.Add(licences);
            Controls.Add(licenceLabel);

            // CreateDirectory does nothing for an existing folder. These calls must come before
            // the loaders, because GetFiles throws on a missing folder. The klk folder is not
            // created, so its absence makes copyHeaders throw.
            Directory.CreateDirectory(path + "\\saves");
            Directory.CreateDirectory(path + "\\electoralEampaign");
            Directory.CreateDirectory(path + "\\Licenses");
            copyHeaders();
            loadLicences();
            loadProtocols();
        }

        /// <summary>
        /// Copies the campaign headers (root akcja_wyborcza) of the klk folder to
        /// path\electoralEampaign when they are not there yet.
        /// </summary>
        private void copyHeaders()
        {
            foreach (string file in Directory.GetFiles(klkPath, "*.xml"))
            {
                string target = path + "\\electoralEampaign\\" + Path.GetFileName(file);
                XmlDocument doc = new XmlDocument();
                doc.Load(file);
                // An existing copy is never overwritten, so a header already in electoralEampaign
                // wins over the klk one. A malformed XML file makes Load throw out of the
                // constructor.
                if (doc.DocumentElement.Name == "akcja_wyborcza" && !File.Exists(target))
                {
                    File.Copy(file, target);
                }
            }
        }

        /// <summary>
        /// Lists the active licences of path\Licenses with the OU of their subject.
        /// </summary>
        private void loadLicences()
        {
            licences.Items.Clear();
            licenceOU.Clear();
            foreach (string file in Directory.GetFiles(path + "\\Licenses", "*.pem"))
            {
                Certificate certificate = new Certificate(file);
                if (!certificate.isActiveLicense())
                    continue;
                // A subject with several OU parts adds the file once per part, and licenceOU keeps
                // the last OU.
                foreach (string part in certificate.getSubject().Split(new string[] { ", " }, StringSplitOptions.None))
                {
                    if (part.StartsWith("OU="))
                    {
                        licenceOU[file] = part.Substring(3);
                        licences.Items.Add(file);
                    }
                }
            }
            // With no active licence nothing is selected, SelectedItem stays null and opening a
            // protocol is refused.
            if (licences.Items.Count > 0)
                licences.SelectedIndex = 0;
        }

        /// <summary>
        /// One row per obw/inst/okr of each campaign header, named as its save file
        /// &lt;E&gt;-&lt;jns&gt;-&lt;obw&gt;-&lt;inst&gt;-&lt;inst_jns&gt;-&lt;okr&gt;.xml, with the status of that save.
        /// </summary>
        private void loadProtocols()
        {
            protocols.Rows.Clear();
            foreach (string file in Directory.GetFiles(path + "\\electoralEampaign", "*.xml"))
            {
                // The election code is the header file name up to its first '-'. openProtocol
                // later reloads the header as election + "-" + jns + ".xml".
                string election = Path.GetFileName(file).Split('-')[0];
                XmlDocument header = new XmlDocument();
                header.Load(file);
                XmlNode jns = header.SelectSingleNode("/akcja_wyborcza/jns");
                // A header without /akcja_wyborcza/jns gives null here and throws on SelectNodes.
                foreach (XmlNode obw in jns.SelectNodes("obw"))
                {
                    foreach (XmlNode inst in obw.SelectNodes("inst"))
                    {
                        foreach (XmlNode okr in inst.SelectNodes("okr"))
                        {
                            string name = election + "-" + jns.Attributes["jns_kod"].Value + "-" + obw.Attributes["nr"].Value + "-"
                                + inst.Attributes["kod"].Value + "-" + inst.Attributes["inst_jns"].Value + "-" + okr.Attributes["nr"].Value + ".xml";
                            protocols.Rows.Add(name, jns.Attributes["nameGmina"].Value, getStatus(path + "\\saves\\" + name));
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The status of a save file: /save/status, or "nowy" when there is no save yet.
        /// </summary>
        private string getStatus(string saveFile)
        {
            if (!File.Exists(saveFile))
                return "nowy";
            XmlDocument save = new XmlDocument();
            save.Load(saveFile);
            XmlNode status = save.SelectSingleNode("/save/status");
            // A save without a status element shows an empty status, not "nowy".
            return status == null ? "" : status.InnerText;
        }

        private void protocols_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            // Header clicks have RowIndex -1; only the button column opens a protocol.
            if (e.RowIndex < 0 || protocols.Columns[e.ColumnIndex].Name != "open")
                return;
            if (licences.SelectedItem == null)
            {
                MessageBox.Show("Brak aktywnej licencji w folderze " + path + "\\Licenses. Nie można otworzyć protokołu.", "Uwaga");
                return;
            }
            string licensePath = licences.SelectedItem.ToString();
            // The lookup cannot miss, because every combo item was added together with its
            // licenceOU entry.
            openProtocol(protocols.Rows[e.RowIndex].Cells["protocol"].Value.ToString(), licenceOU[licensePath], licensePath);
        }

        /// <summary>
        /// Opens the protocol of a save name with the OU of the chosen licence, modally, with the
        /// definition files of the klk folder, and refreshes the list when it closes.
        /// </summary>
        public void openProtocol(string saveName, string OU, string licensePath)
        {
            // Parts are taken by position, so no part may itself contain '-'. part[4] (inst_jns)
            // is not used here.
            string[] part = saveName.Replace(".xml", "").Split('-');
            string election = part[0], jns = part[1], obw = part[2], inst = part[3], okr = part[5];
            XmlDocument header = new XmlDocument();
            header.Load(path + "\\electoralEampaign\\" + election + "-" + jns + ".xml");
            // The form reloads the definitions of a moved save by bare file name, from the working directory.
            Directory.SetCurrentDirectory(klkPath);
            // For "E-J-1-K-I-2.xml" the definition files are klk\E-K.xml, klk\E-K-J-2.xml,
            // klk\E-J-1.xml and klk\E-K_Walidacja.xml.
            ProtocolForm protocol = new ProtocolForm(this, header,
                klkPath + "\\" + election + "-" + inst + ".xml",
                klkPath + "\\" + election + "-" + inst + "-" + jns + "-" + okr + ".xml",
                klkPath + "\\" + election + "-" + jns + "-" + obw + ".xml",
                klkPath + "\\" + election + "-" + inst + "_Walidacja.xml",
                path + "\\saves\\" + saveName, OU, licensePath, instalClass.Version.getVersion());
            // Hidden before the modal dialog, so the list is usable again when it returns.
            wait.setVisible(false);
            // ProtocolForm may already be disposed after construction; then no dialog is shown,
            // but the list is still reloaded.
            if (!protocol.IsDisposed)
            {
                protocol.ShowDialog(this);
            }
            // ShowDialog blocks until the form closes, so this reload picks up the status of the
            // save just edited.
            loadProtocols();
        }
    }
}
