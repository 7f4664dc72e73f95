namespace Kalkulator1
{
    partial class ProtocolForm
    {
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.menuStrip1 = new System.Windows.Forms.MenuStrip();
            this.plikiToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importujToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.eksportToolStripMenuItem1 = new System.Windows.Forms.ToolStripMenuItem();
            this.drukToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.importujZSieciToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.eksportujZSieciToolStripMenuItem = new System.Windows.Forms.ToolStripMenuItem();
            this.steps = new System.Windows.Forms.Panel();
            this.protocolForm1 = new System.Windows.Forms.Button();
            this.protocolForm2 = new System.Windows.Forms.Button();
            this.protocolSummation = new System.Windows.Forms.Button();
            this.protocolCommittee = new System.Windows.Forms.Button();
            this.signProtocol = new System.Windows.Forms.Button();
            this.panel3 = new System.Windows.Forms.Panel();
            this.errorPanel = new System.Windows.Forms.Panel();
            this.warningPanel = new System.Windows.Forms.Panel();
            this.errorWarningPanel = new System.Windows.Forms.Panel();
            this.protocolContent = new System.Windows.Forms.Panel();
            this.protocolHeader = new System.Windows.Forms.Panel();
            this.Form1panel = new System.Windows.Forms.Panel();
            this.Form2panel = new System.Windows.Forms.Panel();
            this.SummationPanel = new System.Windows.Forms.Panel();
            this.raportPanel = new System.Windows.Forms.Panel();
            this.committeePanel = new System.Windows.Forms.Panel();
            this.komisja1 = new System.Windows.Forms.Label();
            this.komisjaL1 = new System.Windows.Forms.Label();
            this.komisjaL2 = new System.Windows.Forms.Label();
            this.komisjaL3 = new System.Windows.Forms.Label();
            this.personList = new System.Windows.Forms.DataGridView();
            this.signPanel = new System.Windows.Forms.Panel();
            this.LicencesTable = new System.Windows.Forms.DataGridView();
            this.bottomPanel = new System.Windows.Forms.Panel();
            this.buttonPanel = new System.Windows.Forms.Panel();
            this.buttonNext = new System.Windows.Forms.Button();
            this.backgroundWorker1 = new System.ComponentModel.BackgroundWorker();
            this.menuStrip1.SuspendLayout();
            this.steps.SuspendLayout();
            this.panel3.SuspendLayout();
            this.protocolContent.SuspendLayout();
            this.committeePanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.personList)).BeginInit();
            this.signPanel.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.LicencesTable)).BeginInit();
            this.bottomPanel.SuspendLayout();
            this.buttonPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // menuStrip1
            // 
            this.menuStrip1.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this.plikiToolStripMenuItem,
            this.importujToolStripMenuItem,
            this.eksportToolStripMenuItem1,
            this.drukToolStripMenuItem,
            this.importujZSieciToolStripMenuItem,
            this.eksportujZSieciToolStripMenuItem});
            this.menuStrip1.Location = new System.Drawing.Point(0, 0);
            this.menuStrip1.Name = "menuStrip1";
            this.menuStrip1.Size = new System.Drawing.Size(1120, 24);
            this.menuStrip1.Text = "menuStrip1";
            // 
            // plikiToolStripMenuItem
            // 
            this.plikiToolStripMenuItem.Name = "plikiToolStripMenuItem";
            this.plikiToolStripMenuItem.Text = "Zapisz";
            this.plikiToolStripMenuItem.Click += new System.EventHandler(this.plikiToolStripMenuItem_Click);
            // 
            // importujToolStripMenuItem
            // 
            this.importujToolStripMenuItem.Name = "importujToolStripMenuItem";
            this.importujToolStripMenuItem.Text = "Importuj";
            this.importujToolStripMenuItem.Click += new System.EventHandler(this.importujToolStripMenuItem_Click);
            // 
            // eksportToolStripMenuItem1
            // 
            this.eksportToolStripMenuItem1.Name = "eksportToolStripMenuItem1";
            this.eksportToolStripMenuItem1.Text = "Eksport";
            this.eksportToolStripMenuItem1.Click += new System.EventHandler(this.eksportToolStripMenuItem1_Click);
            // 
            // drukToolStripMenuItem
            // 
            this.drukToolStripMenuItem.Name = "drukToolStripMenuItem";
            this.drukToolStripMenuItem.Text = "Drukuj";
            this.drukToolStripMenuItem.Click += new System.EventHandler(this.drukToolStripMenuItem_Click);
            // 
            // importujZSieciToolStripMenuItem
            // 
            this.importujZSieciToolStripMenuItem.Name = "importujZSieciToolStripMenuItem";
            this.importujZSieciToolStripMenuItem.Text = "Importuj z sieci";
            this.importujZSieciToolStripMenuItem.Click += new System.EventHandler(this.importujZSieciToolStripMenuItem_Click);
            // 
            // eksportujZSieciToolStripMenuItem
            // 
            this.eksportujZSieciToolStripMenuItem.Name = "eksportujZSieciToolStripMenuItem";
            this.eksportujZSieciToolStripMenuItem.Text = "Eksportuj z sieci";
            this.eksportujZSieciToolStripMenuItem.Click += new System.EventHandler(this.eksportujZSieciToolStripMenuItem_Click);
            // 
            // steps
            // 
            this.steps.Controls.Add(this.protocolForm1);
            this.steps.Controls.Add(this.protocolForm2);
            this.steps.Controls.Add(this.protocolSummation);
            this.steps.Controls.Add(this.protocolCommittee);
            this.steps.Controls.Add(this.signProtocol);
            this.steps.Dock = System.Windows.Forms.DockStyle.Top;
            this.steps.Location = new System.Drawing.Point(0, 24);
            this.steps.Name = "steps";
            this.steps.Size = new System.Drawing.Size(1120, 36);
            // 
            // protocolForm1
            // 
            this.protocolForm1.BackColor = System.Drawing.SystemColors.GradientInactiveCaption;
            this.protocolForm1.Location = new System.Drawing.Point(4, 5);
            this.protocolForm1.Name = "protocolForm1";
            this.protocolForm1.Size = new System.Drawing.Size(110, 26);
            this.protocolForm1.Text = "Krok 1";
            this.protocolForm1.UseVisualStyleBackColor = false;
            this.protocolForm1.Click += new System.EventHandler(this.protocolForm1_Click);
            // 
            // protocolForm2
            // 
            this.protocolForm2.BackColor = System.Drawing.SystemColors.Control;
            this.protocolForm2.Enabled = false;
            this.protocolForm2.Location = new System.Drawing.Point(118, 5);
            this.protocolForm2.Name = "protocolForm2";
            this.protocolForm2.Size = new System.Drawing.Size(110, 26);
            this.protocolForm2.Text = "Krok 2";
            this.protocolForm2.UseVisualStyleBackColor = false;
            this.protocolForm2.Click += new System.EventHandler(this.protocolForm2_Click);
            // 
            // protocolSummation
            // 
            this.protocolSummation.BackColor = System.Drawing.SystemColors.Control;
            this.protocolSummation.Enabled = false;
            this.protocolSummation.Location = new System.Drawing.Point(232, 5);
            this.protocolSummation.Name = "protocolSummation";
            this.protocolSummation.Size = new System.Drawing.Size(110, 26);
            this.protocolSummation.Text = "Podsumowanie";
            this.protocolSummation.UseVisualStyleBackColor = false;
            this.protocolSummation.Click += new System.EventHandler(this.protocolSummation_Click);
            // 
            // protocolCommittee
            // 
            this.protocolCommittee.BackColor = System.Drawing.SystemColors.Control;
            this.protocolCommittee.Enabled = false;
            this.protocolCommittee.Location = new System.Drawing.Point(346, 5);
            this.protocolCommittee.Name = "protocolCommittee";
            this.protocolCommittee.Size = new System.Drawing.Size(110, 26);
            this.protocolCommittee.Text = "Komisja";
            this.protocolCommittee.UseVisualStyleBackColor = false;
            this.protocolCommittee.Click += new System.EventHandler(this.committee_Click);
            // 
            // signProtocol
            // 
            this.signProtocol.BackColor = System.Drawing.SystemColors.Control;
            this.signProtocol.Enabled = false;
            this.signProtocol.Location = new System.Drawing.Point(460, 5);
            this.signProtocol.Name = "signProtocol";
            this.signProtocol.Size = new System.Drawing.Size(110, 26);
            this.signProtocol.Text = "Podpisz";
            this.signProtocol.UseVisualStyleBackColor = false;
            this.signProtocol.Click += new System.EventHandler(this.signProtocol_Click);
            // 
            // panel3
            // 
            this.panel3.AutoScroll = true;
            this.panel3.Controls.Add(this.errorPanel);
            this.panel3.Controls.Add(this.warningPanel);
            this.panel3.Controls.Add(this.errorWarningPanel);
            this.panel3.Dock = System.Windows.Forms.DockStyle.Right;
            this.panel3.Location = new System.Drawing.Point(820, 60);
            this.panel3.Name = "panel3";
            this.panel3.Size = new System.Drawing.Size(300, 700);
            // 
            // errorPanel
            // 
            this.errorPanel.AutoSize = true;
            this.errorPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowOnly;
            this.errorPanel.Location = new System.Drawing.Point(4, 3);
            this.errorPanel.Name = "errorPanel";
            this.errorPanel.Size = new System.Drawing.Size(280, 10);
            this.errorPanel.Visible = false;
            // 
            // warningPanel
            // 
            this.warningPanel.AutoSize = true;
            this.warningPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowOnly;
            this.warningPanel.Location = new System.Drawing.Point(4, 23);
            this.warningPanel.Name = "warningPanel";
            this.warningPanel.Size = new System.Drawing.Size(280, 10);
            this.warningPanel.Visible = false;
            // 
            // errorWarningPanel
            // 
            this.errorWarningPanel.AutoSize = true;
            this.errorWarningPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowOnly;
            this.errorWarningPanel.Location = new System.Drawing.Point(4, 43);
            this.errorWarningPanel.Name = "errorWarningPanel";
            this.errorWarningPanel.Size = new System.Drawing.Size(280, 10);
            this.errorWarningPanel.Visible = false;
            // 
            // protocolContent
            // 
            this.protocolContent.AutoScroll = true;
            this.protocolContent.Controls.Add(this.protocolHeader);
            this.protocolContent.Controls.Add(this.Form1panel);
            this.protocolContent.Controls.Add(this.Form2panel);
            this.protocolContent.Controls.Add(this.SummationPanel);
            this.protocolContent.Controls.Add(this.raportPanel);
            this.protocolContent.Controls.Add(this.committeePanel);
            this.protocolContent.Controls.Add(this.signPanel);
            this.protocolContent.Controls.Add(this.bottomPanel);
            this.protocolContent.Dock = System.Windows.Forms.DockStyle.Fill;
            this.protocolContent.Location = new System.Drawing.Point(0, 60);
            this.protocolContent.Name = "protocolContent";
            this.protocolContent.Size = new System.Drawing.Size(820, 700);
            // 
            // protocolHeader
            // 
            this.protocolHeader.AutoSize = true;
            this.protocolHeader.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowOnly;
            this.protocolHeader.Location = new System.Drawing.Point(0, 0);
            this.protocolHeader.Name = "protocolHeader";
            this.protocolHeader.Size = new System.Drawing.Size(776, 20);
            // 
            // Form1panel
            // 
            this.Form1panel.AutoSize = true;
            this.Form1panel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowOnly;
            this.Form1panel.Location = new System.Drawing.Point(0, 70);
            this.Form1panel.Name = "Form1panel";
            this.Form1panel.Size = new System.Drawing.Size(776, 20);
            // 
            // Form2panel
            // 
            this.Form2panel.AutoSize = true;
            this.Form2panel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowOnly;
            this.Form2panel.Location = new System.Drawing.Point(0, 70);
            this.Form2panel.Name = "Form2panel";
            this.Form2panel.Size = new System.Drawing.Size(776, 20);
            this.Form2panel.Visible = false;
            // 
            // SummationPanel
            // 
            this.SummationPanel.AutoSize = true;
            this.SummationPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowOnly;
            this.SummationPanel.Location = new System.Drawing.Point(0, 70);
            this.SummationPanel.Name = "SummationPanel";
            this.SummationPanel.Size = new System.Drawing.Size(776, 20);
            this.SummationPanel.Visible = false;
            // 
            // raportPanel
            // 
            this.raportPanel.Location = new System.Drawing.Point(0, 90);
            this.raportPanel.Name = "raportPanel";
            this.raportPanel.Size = new System.Drawing.Size(776, 20);
            this.raportPanel.Visible = false;
            // 
            // committeePanel
            // 
            this.committeePanel.Controls.Add(this.komisja1);
            this.committeePanel.Controls.Add(this.komisjaL1);
            this.committeePanel.Controls.Add(this.komisjaL2);
            this.committeePanel.Controls.Add(this.komisjaL3);
            this.committeePanel.Controls.Add(this.personList);
            this.committeePanel.Location = new System.Drawing.Point(0, 20);
            this.committeePanel.Name = "committeePanel";
            this.committeePanel.Size = new System.Drawing.Size(776, 140);
            this.committeePanel.Visible = false;
            // 
            // komisja1
            // 
            this.komisja1.AutoSize = true;
            this.komisja1.Location = new System.Drawing.Point(3, 6);
            this.komisja1.Name = "komisja1";
            this.komisja1.Text = "Skład komisji";
            // 
            // komisjaL1
            // 
            this.komisjaL1.Location = new System.Drawing.Point(120, 6);
            this.komisjaL1.Name = "komisjaL1";
            this.komisjaL1.Size = new System.Drawing.Size(1, 13);
            // 
            // komisjaL2
            // 
            this.komisjaL2.Location = new System.Drawing.Point(140, 6);
            this.komisjaL2.Name = "komisjaL2";
            this.komisjaL2.Size = new System.Drawing.Size(1, 13);
            // 
            // komisjaL3
            // 
            this.komisjaL3.Location = new System.Drawing.Point(160, 6);
            this.komisjaL3.Name = "komisjaL3";
            this.komisjaL3.Size = new System.Drawing.Size(1, 13);
            // 
            // personList
            // 
            this.personList.AllowUserToAddRows = true;
            this.personList.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.personList.Location = new System.Drawing.Point(0, 30);
            this.personList.Name = "personList";
            this.personList.Size = new System.Drawing.Size(776, 100);
            this.personList.Visible = false;
            // 
            // signPanel
            // 
            this.signPanel.AutoSize = true;
            this.signPanel.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowOnly;
            this.signPanel.Controls.Add(this.LicencesTable);
            this.signPanel.Location = new System.Drawing.Point(0, 70);
            this.signPanel.Name = "signPanel";
            this.signPanel.Size = new System.Drawing.Size(776, 140);
            this.signPanel.Visible = false;
            // 
            // LicencesTable
            // 
            this.LicencesTable.AllowUserToAddRows = false;
            this.LicencesTable.ColumnHeadersHeightSizeMode = System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
            this.LicencesTable.Location = new System.Drawing.Point(0, 40);
            this.LicencesTable.Name = "LicencesTable";
            this.LicencesTable.Size = new System.Drawing.Size(756, 90);
            // 
            // bottomPanel
            // 
            this.bottomPanel.Controls.Add(this.buttonPanel);
            this.bottomPanel.Location = new System.Drawing.Point(0, 120);
            this.bottomPanel.Name = "bottomPanel";
            this.bottomPanel.Size = new System.Drawing.Size(776, 40);
            // 
            // buttonPanel
            // 
            this.buttonPanel.Controls.Add(this.buttonNext);
            this.buttonPanel.Dock = System.Windows.Forms.DockStyle.Right;
            this.buttonPanel.Location = new System.Drawing.Point(656, 0);
            this.buttonPanel.Name = "buttonPanel";
            this.buttonPanel.Size = new System.Drawing.Size(120, 40);
            // 
            // buttonNext
            // 
            this.buttonNext.Location = new System.Drawing.Point(10, 7);
            this.buttonNext.Name = "buttonNext";
            this.buttonNext.Size = new System.Drawing.Size(100, 26);
            this.buttonNext.Text = "Dalej";
            this.buttonNext.UseVisualStyleBackColor = true;
            // 
            // ProtocolForm
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.ClientSize = new System.Drawing.Size(1120, 760);
            this.Controls.Add(this.protocolContent);
            this.Controls.Add(this.panel3);
            this.Controls.Add(this.steps);
            this.Controls.Add(this.menuStrip1);
            this.KeyPreview = true;
            this.MainMenuStrip = this.menuStrip1;
            this.Name = "ProtocolForm";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Protokół";
            this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.ProtocolForm_KeyDown);
            this.menuStrip1.ResumeLayout(false);
            this.menuStrip1.PerformLayout();
            this.steps.ResumeLayout(false);
            this.panel3.ResumeLayout(false);
            this.panel3.PerformLayout();
            this.protocolContent.ResumeLayout(false);
            this.protocolContent.PerformLayout();
            this.committeePanel.ResumeLayout(false);
            this.committeePanel.PerformLayout();
            ((System.ComponentModel.ISupportInitialize)(this.personList)).EndInit();
            this.signPanel.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.LicencesTable)).EndInit();
            this.bottomPanel.ResumeLayout(false);
            this.buttonPanel.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion
    }
}
