using System;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;
using Kalkulator1.AdditionalClass;

namespace Kalkulator1
{
    public partial class ProtocolForm : Form
    {
        /// <summary>
        /// Asks whether to go back to editing, with a warning that the signature is lost when the
        /// protocol is signed. On Yes step 1 is shown again with only its tab enabled, the header
        /// is unlocked, and the errors, the hard-warning code and the signature are reset. The
        /// caller then sets currentStep and rebinds Next.
        /// </summary>
        private bool edit()
        {
            string question = "Czy chcesz wrócić do edycji protokołu?";
            if (currentStep == 0)
            {
                question += "\nProtokół został już podpisany. Powrót do edycji spowoduje utratę podpisu.";
            }
            if (MessageBox.Show(question, "Uwaga", MessageBoxButtons.YesNo, MessageBoxIcon.Question) != DialogResult.Yes)
            {
                return false;
            }
            Form1panel.Visible = true;
            Form2panel.Visible = false;
            SummationPanel.Visible = false;
            committeePanel.Visible = false;
            signPanel.Visible = false;
            raportPanel.Visible = false;
            errorPanel.Visible = false;
            warningPanel.Visible = false;
            errorWarningPanel.Visible = false;
            protocolForm1.BackColor = SystemColors.GradientInactiveCaption;
            protocolForm2.BackColor = SystemColors.Control;
            protocolSummation.BackColor = SystemColors.Control;
            protocolCommittee.BackColor = SystemColors.Control;
            signProtocol.BackColor = SystemColors.Control;
            protocolForm1.Enabled = true;
            protocolForm2.Enabled = false;
            protocolSummation.Enabled = false;
            protocolCommittee.Enabled = false;
            signProtocol.Enabled = false;
            unlockHeader();
            buttonNext.Visible = true;
            clicNext = false;
            errorProvider1.clearErrors();
            clearErrors();
            goodcertificate = false;
            codeWarning = "";
            codeBarText = "";
            codeBarCode = "";
            // getSignPage adds its caption label on every visit, so the old one goes.
            for (int i = signPanel.Controls.Count - 1; i >= 0; i--)
            {
                if (signPanel.Controls[i] is Label)
                {
                    signPanel.Controls.RemoveAt(i);
                }
            }
            setFirstFocus();
            return true;
        }

        /// <summary>
        /// Builds step 2, the second (blind) entry, as a replica of Form1panel: the same labels and
        /// boxes under the same Names and places, in reverse tab order. Enabled boxes take the values
        /// saved in /save/step2 (save steps 2, 3) or /save/form (0, 4); disabled boxes copy step 1.
        /// Next is bound to the summation.
        /// </summary>
        private void getCalculator2()
        {
            wait.setWaitPanel("Trwa ładowanie drugiego kroku protokołu", "Proszę czekać");
            wait.setVisible(true);
            Form2panel.Controls.Clear();
            string saveType = "";
            if (isSave() == 2 || isSave() == 3) { saveType = "/save/step2"; }
            if (isSave() == 0 || isSave() == 4) { saveType = "/save/form"; }
            int n = Form1panel.Controls.Count;
            for (int i = 0; i < n; i++)
            {
                Control c = Form1panel.Controls[i];
                if (c is Label)
                {
                    Label la = new Label();
                    la.Name = c.Name;
                    la.Text = c.Text;
                    la.AutoSize = c.AutoSize;
                    la.MaximumSize = c.MaximumSize;
                    la.MinimumSize = c.MinimumSize;
                    la.Font = c.Font;
                    la.Padding = c.Padding;
                    la.Size = c.Size;
                    la.Location = c.Location;
                    Form2panel.Controls.Add(la);
                }
                if (c is TextBox)
                {
                    TextBox te = new TextBox();
                    te.Name = c.Name;
                    te.Size = c.Size;
                    te.Location = c.Location;
                    te.Enabled = c.Enabled;
                    te.CausesValidation = true;
                    // Descending from the top, so Enter and Up move upward from the last box.
                    te.TabIndex = n - i;
                    if (!c.Enabled)
                    {
                        te.Text = c.Text;
                    }
                    else if (saveType != "")
                    {
                        XmlNode exists = save.SelectSingleNode(saveType + "/" + c.Name);
                        if (exists != null)
                        {
                            te.Text = exists.InnerText;
                        }
                    }
                    string type;
                    typeValidation.TryGetValue(c.Name, out type);
                    if (type == "number")
                    {
                        te.Validated += number_Validated;
                    }
                    if (type == "text")
                    {
                        te.Validated += text_Validated;
                    }
                    te.MouseClick += Control_S2_MouseClick;
                    te.LostFocus += LostFocus;
                    Form2panel.Controls.Add(te);
                }
            }

            // Form2panel takes Form1panel's place and size, since it holds the same content.
            Form2panel.Location = new Point(protocolHeader.Location.X, protocolHeader.Location.Y + protocolHeader.Size.Height + 50);
            Form2panel.Size = Form1panel.Size;
            Form2panel.TabIndex = 2; protocolHeader.TabIndex = 3;

            buttonNext.Text = "Dalej";
            buttonNext.Click -= protocolForm2_Click;
            buttonNext.Click -= protocolSummation_Click;
            buttonNext.Click -= committee_Click;
            buttonNext.Click -= committeeValid_Click;
            buttonNext.Click -= signProtocol_Click;
            buttonNext.Click += protocolSummation_Click;
            bottomPanel.Location = new Point(Form2panel.Location.X, Form2panel.Location.Y + Form2panel.Size.Height);
            bottomPanel.Visible = true;
            buttonNext.Enabled = true;
            wait.setVisible(false);
        }

        /// <summary>
        /// "Usuń" removes a member (not the new-entry row), renumbers lp and clears the row errors
        /// of the index that no longer exists. A click on "Obecny" commits the tick at once.
        /// </summary>
        private void committee_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0)
            {
                return;
            }
            string column = personList.Columns[e.ColumnIndex].Name;
            if (column == "action3")
            {
                personList.CommitEdit(DataGridViewDataErrorContexts.Commit);
            }
            if (column == "remove" && !personList.Rows[e.RowIndex].IsNewRow)
            {
                personList.Rows.RemoveAt(e.RowIndex);
                for (int j = 0; j < personList.Rows.Count - 1; j++)
                {
                    personList.Rows[j].Cells["lp"].Value = (j + 1).ToString();
                }
                foreach (string key in new string[] { "FNW", "INW", "F-INW", "F-I2NW", "NNW", "F-NNW" })
                {
                    errorProvider1.SetErrorWithCount(komisjaL1, "", key + (personList.Rows.Count - 1), "4");
                }
                currentCommittee = false;
                bottomPanel.Location = new Point(committeePanel.Location.X, committeePanel.Location.Y + committeePanel.Size.Height);
            }
        }

        /// <summary>
        /// "Pobierz aktualny skład Komisji": puts back the members of the committee file, dropping
        /// the composition of the save. The caption and button are removed first, because
        /// getCommitee adds them again.
        /// </summary>
        private void getCurrentCommitteeKlk_Click(object sender, EventArgs e)
        {
            int oldCount = personList.Rows.Count - 1;
            for (int i = committeePanel.Controls.Count - 1; i >= 0; i--)
            {
                Control c = committeePanel.Controls[i];
                if (c is Button || (c is Label && c.Text.StartsWith("Definicja komisji z pliku klk")))
                {
                    committeePanel.Controls.RemoveAt(i);
                }
            }
            getCommitee(true);
            for (int x = personList.Rows.Count - 1; x < oldCount; x++)
            {
                foreach (string key in new string[] { "FNW", "INW", "F-INW", "F-I2NW", "NNW", "F-NNW" })
                {
                    errorProvider1.SetErrorWithCount(komisjaL1, "", key + x, "4");
                }
            }
            currentCommittee = true;
        }

        /// <summary>
        /// The "Podpisz" button of a listed licence: the licence must load and be active, else a
        /// message and nothing is signed.
        /// </summary>
        private void getLicense_CellClick(object sender, DataGridViewCellEventArgs e)
        {
            if (e.RowIndex < 0 || e.ColumnIndex < 0 || LicencesTable.Columns[e.ColumnIndex].Name != "action")
            {
                return;
            }
            Certificate certificate = new Certificate(path + "\\Licenses\\" + LicencesTable.Rows[e.RowIndex].Cells["Licencja"].Value);
            if (!certificate.isActiveLicense())
            {
                MessageBox.Show("Licencja jest nieaktywna lub nieprawidłowa.", "Uwaga");
                return;
            }
            signCurrentProtocol();
        }

        /// <summary>
        /// Signs the protocol: codeBarText is the save's name and codeBarCode the control sum
        /// (ClassMd5) of the signed sections, joined in the order the print uses. They are taken
        /// from generateSaves(0), the same XML that saves(0) then writes (codeBar, status and report
        /// are not summed), so the sum the print recomputes from the file matches.
        /// </summary>
        private void signCurrentProtocol()
        {
            // signProtocol_Click disabled every tab but signing; this opens the way back to edit().
            protocolForm1.Enabled = true;
            protocolForm2.Enabled = true;
            string[] pathSegments = savePath.Split('\\');
            codeBarText = pathSegments[pathSegments.Length - 1].Replace(".xml", "");
            XmlDocument signed = new XmlDocument();
            try
            {
                signed.LoadXml(generateSaves(0));
            }
            catch (XmlException)
            {
                // generateSaves has already shown why it failed; saves(0) would fail the same way.
                return;
            }
            string content = "";
            foreach (string section in new string[] { "header", "step", "form", "komisja_sklad", "hardWarningCode", "softError", "hardError", "hardWarning" })
            {
                XmlNode node = signed.SelectSingleNode("/save/" + section);
                if (node != null)
                {
                    content += node.OuterXml;
                }
            }
            codeBarCode = new ClassMd5().CreateMD5Hash(content);
            if (saves(0))
            {
                currentStep = 0;
                MessageBox.Show("Protokół został podpisany", "Podpis");
            }
        }
    }
}
