/*
 * Builds three steps of the protocol form at run time from XML: the editable committee member
 * grid, the read-only summary with extra annotation fields, and the boxes for explaining warnings.
 * Each step reads its layout or members from the loaded definition documents. For some save states
 * reported by isSave(), it also restores earlier input from the save document, looking it up by
 * element name. Summation fills its panel, points buttonNext at committee_Click and then calls
 * report, which places the explanation panel under the summary. getCommitee points buttonNext at
 * committeeValid_Click. Each step places bottomPanel under the panel it has just built.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Xml;
using System.Xml.XPath;
using Kalkulator1.validation;
using System.Drawing;
using Kalkulator1.AdditionalClass;
using System.Web;
using System.Data;


namespace Kalkulator1
{
    public partial class ProtocolForm : Form
    {
        /// <summary>
        /// załadowanie składu komisji
        /// </summary>
        /// <param name="fromDefinition">true: the committee file even when the save holds a composition</param>
        private void getCommitee(bool fromDefinition = false)
        {
            // The warning report belongs to the summary step, so it is hidden while the committee
            // grid is shown; the wait panel stays up until the lines after the try/catch.
            raportPanel.Visible = false;
            wait.setWaitPanel("Trwa ładowanie komisji", "Proszę czekać");
            wait.setVisible(true);
            // Removing a delegate that is not attached does nothing, so detaching works on the
            // first call as well as on later ones.
            personList.RowsAdded -= new DataGridViewRowsAddedEventHandler(personList_RowsAdded);
            personList.UserAddedRow -= new DataGridViewRowEventHandler(personList_UserAddedRow);

                try
                {
                    // Any save state other than -1 clears currentCommittee; nothing in this method
                    // sets it back to true.
                    if (isSave() != -1)
                    {
                        currentCommittee = false;
                    }

                    // The committee definition document is the default source of members.
                    XmlNode xmlNode = committee.SelectSingleNode("/komisja_sklad");

                    XmlNode savedCommittee;

                    // For save states 0 and 4, a composition stored in the save replaces the
                    // definition unless the caller asked for the definition. A save without a
                    // komisja_sklad element falls back to the definition.
                    if ((isSave() == 0 || isSave() == 4) && !fromDefinition)
                    {
                        
                        savedCommittee = save.SelectSingleNode("/save/komisja_sklad");
                        if (savedCommittee != null)
                        {
                            xmlNode = savedCommittee;
                        }

                    }
                    // The table only stages decoded member rows before they are copied into the
                    // grid. It is created fresh on each call, so each column check finds the
                    // column missing and adds it.
                    DataTable listaCzlonkow = new DataTable();

                    // startY starts at 30 to leave room above the grid and grows below when a
                    // version label is shown.
                    int startX = 0;
                    int startY = 30;
                    if (listaCzlonkow.Columns["lp"] == null)
                        listaCzlonkow.Columns.Add(new DataColumn("lp", typeof(string)));
                    if (listaCzlonkow.Columns["Imię"] == null)
                        listaCzlonkow.Columns.Add(new DataColumn("Imię", typeof(string)));
                    if (listaCzlonkow.Columns["Drugie imię"] == null)
                        listaCzlonkow.Columns.Add(new DataColumn("Drugie imię", typeof(string)));
                    if (listaCzlonkow.Columns["Nazwisko"] == null)
                        listaCzlonkow.Columns.Add(new DataColumn("Nazwisko", typeof(string)));

                    // Enumerating an XmlNode visits its child nodes in document order. Restoring
                    // function and presence below depends on this, because it matches grid rows to
                    // ChildNodes by position. A child without attributes makes node.Attributes
                    // null, and the NullReferenceException handler catches it.
                    foreach (XmlNode node in xmlNode)
                    {
                        DataRow row = listaCzlonkow.NewRow();

                        string value = "";

                        // lp is the 1-based position, because the row is counted before being
                        // added: the first member gets 1 and the third gets 3.
                        row[0] = listaCzlonkow.Rows.Count + 1;

                        // Each name part is URL-decoded, so an attribute stored as Jan%20Maria or
                        // Jan+Maria shows as Jan Maria. A missing or empty attribute leaves an
                        // empty string in the cell.
                        XmlNode attribute = node.Attributes.GetNamedItem("imie");
                        if (attribute != null && attribute.Value != "")
                        {
                            value = HttpUtility.UrlDecode(attribute.Value);
                            
                        }
                        row[1] = value;
                        // value is reset before each attribute so a missing attribute never takes
                        // the text of the previous name part.
                        value = "";
                        attribute = node.Attributes.GetNamedItem("imie2");
                        if (attribute != null && attribute.Value != "")
                        {
                            value = HttpUtility.UrlDecode(attribute.Value);
                        }
                        row[2] = value;
                        value = "";
                        attribute = node.Attributes.GetNamedItem("nazwisko");
                        if (attribute != null && attribute.Value != "")
                        {
                            value = HttpUtility.UrlDecode(attribute.Value);
                            
                        }
                        row[3] = value;
                        
                        listaCzlonkow.Rows.Add(row);
                    }
                    
                    // Cells can be edited by typing or with F2. The grid's width is capped at the
                    // panel width, and a maximum height of 0 places no limit on its height.
                    personList.EditMode = DataGridViewEditMode.EditOnKeystrokeOrF2;
                    personList.ReadOnly = false;
                    personList.MaximumSize = new System.Drawing.Size(committeePanel.Size.Width, 0);
                    personList.Size = new System.Drawing.Size(committeePanel.Size.Width, 100);
                    

                    
                    // data_wersji is read from whichever node was chosen above. A composition
                    // taken from the save therefore shows the label only if the saved node carries
                    // the attribute.
                    XmlNode dataWersji = xmlNode.Attributes.GetNamedItem("data_wersji");
                    if( dataWersji != null )
                    {
                        Label nameLabel = new Label();
                        nameLabel.Text = "Definicja komisji z pliku klk z dnia " + dataWersji.Value;
                        nameLabel.AutoSize = true;
                        // The label wraps within the width left of the 300-pixel button, which
                        // sits at the panel's right edge.
                        nameLabel.MaximumSize = new System.Drawing.Size(committeePanel.Width-300, 0);
                        nameLabel.Font = new System.Drawing.Font(myfont, 9f);
                        nameLabel.Location = new System.Drawing.Point(startX, startY);
                        committeePanel.Controls.Add(nameLabel);
                        Button button = new Button();
                        button.Size = new System.Drawing.Size(300, 20);
                        button.Text = "Pobierz aktualny skład Komisji";
                        button.Location = new System.Drawing.Point(committeePanel.Width-300, startY);
                        // Each call that finds the attribute adds a new label and a new button
                        // wired to getCurrentCommitteeKlk_Click to committeePanel.
                        button.Click += new System.EventHandler(this.getCurrentCommitteeKlk_Click);
                        committeePanel.Controls.Add(button);
                        
                        // The grid is pushed below the label. A wrapped label 34 high moves startY
                        // from 30 to 30 + 34 + 20 = 84, while a label 20 high or less gives 30 +
                        // 40 = 70.
                        if( nameLabel.Height > 20)
                        {
                            startY += nameLabel.Height + 20;
                        }
                        else 
                        {
                            startY += 40;
                        }
                    }
                    personList.Location = new System.Drawing.Point(startX, startY);

                    // With AllowUserToAddRows the grid keeps an extra new-entry row at the end.
                    // The attribute loops below skip it by stopping before Rows.Count - 1.
                    personList.AllowUserToAddRows = true;
                    personList.AllowUserToDeleteRows = true;
                    personList.AutoSizeRowsMode = DataGridViewAutoSizeRowsMode.AllCells;
                    personList.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;

                    // AutoSize lets the grid grow with its rows. The committee panel and
                    // bottomPanel, placed after the try/catch, then follow its height.
                    personList.AutoSize = true;



                    // The members are copied into unbound rows, since Mono's grid cannot take a
                    // row typed into the new-entry row of a grid bound to a DataTable. Columns
                    // left from an earlier call are kept, the rows are replaced.
                    personList.Rows.Clear();
                    // Grid columns are added by name only when missing. On a second call the
                    // earlier columns, including Funkcja, action3 and remove, stay where they
                    // were.
                    foreach (DataColumn column in listaCzlonkow.Columns)
                    {
                        if (personList.Columns[column.ColumnName] == null)
                            personList.Columns.Add(column.ColumnName, column.ColumnName);
                    }
                    foreach (DataRow member in listaCzlonkow.Rows)
                    {
                        // Rows.Add fills cells by column position. The four text columns are
                        // always created first and the others are inserted at positions 4 to 6, so
                        // lp and the three name parts land in the right columns.
                        personList.Rows.Add(member.ItemArray);
                    }

                    #region poprawienie zachowanie pustej odkrytej komorki 
                    // A repaint after filling, before the columns are reordered and the extra
                    // columns are added.
                    personList.Refresh();
                    #endregion

                    // Setting the display order keeps lp first and the name columns after it even
                    // when the columns were reused. lp gets a narrow fill weight of 30 against the
                    // default of 100.
                    personList.Columns["lp"].DisplayIndex = 0;
                    personList.Columns["lp"].FillWeight = 30;
                    personList.Columns["lp"].SortMode = DataGridViewColumnSortMode.NotSortable;

                    personList.Columns["Imię"].DisplayIndex = 1;
                    personList.Columns["Imię"].SortMode = DataGridViewColumnSortMode.NotSortable;
                    personList.Columns["Drugie imię"].DisplayIndex = 2;
                    personList.Columns["Drugie imię"].SortMode = DataGridViewColumnSortMode.NotSortable;
                    personList.Columns["Nazwisko"].DisplayIndex = 3;
                    personList.Columns["Nazwisko"].SortMode = DataGridViewColumnSortMode.NotSortable;
                    
                    // The three extra columns are built on every call but inserted only when the
                    // grid has no column of that name. Otherwise the existing column is only
                    // reordered and reweighted, and the new instance is not used.
                    DataGridViewComboBoxColumn dataGridViewComboBoxColumn = new DataGridViewComboBoxColumn();
                    dataGridViewComboBoxColumn.HeaderText = "Funkcja";
                    dataGridViewComboBoxColumn.Name = "Funkcja";
                    // Only these three strings are combo items; the restore step below maps saved
                    // function names onto exactly these values.
                    dataGridViewComboBoxColumn.Items.AddRange(new object[] { "CZŁONEK", "PRZEWODNICZĄCY", "ZASTĘPCA" });
                    DataGridViewCheckBoxColumn dataGridViewCheckBoxColumn = new DataGridViewCheckBoxColumn();
                    dataGridViewCheckBoxColumn.HeaderText = "Obecny";
                    // The presence checkbox column is named action3, and every lookup below uses
                    // that name.
                    dataGridViewCheckBoxColumn.Name = "action3";

                    DataGridViewButtonColumn dataGridViewButtonColumn = new DataGridViewButtonColumn();
                    dataGridViewButtonColumn.HeaderText = "";
                    dataGridViewButtonColumn.Text = "Usuń";
                    dataGridViewButtonColumn.Name = "remove";

                    // UseColumnTextForButtonValue makes every button cell show Usuń without a
                    // value in each cell.
                    dataGridViewButtonColumn.UseColumnTextForButtonValue = true;

                    
                    if (personList.Columns["Funkcja"] == null)
                    {
                        personList.Columns.Insert(4, dataGridViewComboBoxColumn);
                        // The fill weights 110, 40 and 50 size the function, presence and remove
                        // columns relative to lp at 30 and the name columns at 100.
                        personList.Columns["Funkcja"].FillWeight = 110;
                        personList.Columns["Funkcja"].SortMode = DataGridViewColumnSortMode.NotSortable;
                    }
                    else
                    {
                        personList.Columns["Funkcja"].DisplayIndex = 4;
                        personList.Columns["Funkcja"].FillWeight = 110;
                        personList.Columns["Funkcja"].SortMode = DataGridViewColumnSortMode.NotSortable;
                    }
                    if (personList.Columns["action3"] == null)
                    {
                        personList.Columns.Insert(5, dataGridViewCheckBoxColumn);
                        personList.Columns["action3"].FillWeight = 40;
                        personList.Columns["action3"].SortMode = DataGridViewColumnSortMode.NotSortable;
                    }
                    else
                    {
                        personList.Columns["action3"].DisplayIndex = 5;
                        personList.Columns["action3"].FillWeight = 40;
                        personList.Columns["action3"].SortMode = DataGridViewColumnSortMode.NotSortable;
                    }
                    if (personList.Columns["remove"] == null)
                    {
                        personList.Columns.Insert(6, dataGridViewButtonColumn);
                        personList.Columns["remove"].FillWeight = 50;
                        personList.Columns["remove"].SortMode = DataGridViewColumnSortMode.NotSortable;
                    }
                    else
                    {
                        personList.Columns["remove"].DisplayIndex = 6;
                        personList.Columns["remove"].FillWeight = 50;
                        personList.Columns["remove"].SortMode = DataGridViewColumnSortMode.NotSortable;
                    }
                    #region przypisanie atrybutow
                    // Presence and function are both restored only for save states 0 and 4; in
                    // other states only the function is restored.
                    if (isSave() == 0 || isSave() == 4)
                    {
                        // j walks the member rows and leaves out the new-entry row, and row j came
                        // from child j. For three members Rows.Count is 4, so j runs from 0 to 2.
                        for (int j = 0; j < personList.Rows.Count - 1; j++)
                        {
                            XmlNode xmlNodeO = xmlNode.ChildNodes[j].Attributes.GetNamedItem("obecny");
                            XmlNode func = xmlNode.ChildNodes[j].Attributes.GetNamedItem("funkcja");
                            if (xmlNodeO != null)
                            {
                                // Convert.ToBoolean accepts true or false in any letter case and
                                // throws FormatException for other text.
                                personList.Rows[j].Cells["action3"].Value = Convert.ToBoolean(xmlNodeO.Value);
                            }
                            if (func != null)
                            {
                                // The saved value is upper-cased and compared with both the ASCII
                                // and the Polish spelling, so czlonek and Członek both become
                                // CZŁONEK. A value that matches none of them leaves the cell
                                // empty.
                                if (func.Value.ToUpper() == "CZLONEK" || func.Value.ToUpper() == "CZŁONEK")
                                {
                                    personList.Rows[j].Cells["Funkcja"].Value = "CZŁONEK";
                                }
                                if (func.Value.ToUpper() == "ZASTEPCA" || func.Value.ToUpper() == "ZASTĘPCA")
                                {
                                    personList.Rows[j].Cells["Funkcja"].Value = "ZASTĘPCA";
                                }
                                if (func.Value.ToUpper() == "PRZEWODNICZACY" || func.Value.ToUpper() == "PRZEWODNICZĄCY")
                                {
                                    personList.Rows[j].Cells["Funkcja"].Value = "PRZEWODNICZĄCY";
                                }
                            }
                            personList.Rows[j].Cells["lp"].ToolTipText = "Kliknij dwukrotnie na komórkę, aby edytować";
                            // These column tooltips are set again on every pass. The assignments
                            // after the loop then overwrite them with the text for adding a
                            // member.
                            personList.Columns["Imię"].ToolTipText = "Kliknij dwukrotnie na komórkę, aby edytować";
                            personList.Columns["Drugie imię"].ToolTipText = "Kliknij dwukrotnie na komórkę, aby edytować";
                            personList.Columns["Nazwisko"].ToolTipText = "Kliknij dwukrotnie na komórkę, aby edytować";
                        }
                        // The last row is the new-entry row and gets the hint for adding a member.
                        // The column header tooltips end with that same text.
                        personList.Rows[personList.Rows.Count - 1].Cells["lp"].ToolTipText = "Kliknij dwukrotnie na komórkę i uzupełnij dane, aby dodać członka komisji";
                        personList.Columns["Imię"].ToolTipText = "Kliknij dwukrotnie na komórkę i uzupełnij dane, aby dodać członka komisji";
                        personList.Columns["Drugie imię"].ToolTipText = "Kliknij dwukrotnie na komórkę i uzupełnij dane, aby dodać członka komisji";
                        personList.Columns["Nazwisko"].ToolTipText = "Kliknij dwukrotnie na komórkę i uzupełnij dane, aby dodać członka komisji";
                    }
                    else 
                    {
                        for (int j = 0; j < personList.Rows.Count - 1; j++)
                        {
                            personList.Rows[j].Cells["lp"].ToolTipText = "Kliknij dwukrotnie na komórkę, aby edytować";
                            personList.Columns["Imię"].ToolTipText = "Kliknij dwukrotnie na komórkę, aby edytować";
                            personList.Columns["Drugie imię"].ToolTipText = "Kliknij dwukrotnie na komórkę, aby edytować";
                            personList.Columns["Nazwisko"].ToolTipText = "Kliknij dwukrotnie na komórkę, aby edytować";

                            // Here the presence checkboxes start unset, and only the function is
                            // taken from the chosen XML node.
                            XmlNode func = xmlNode.ChildNodes[j].Attributes.GetNamedItem("funkcja");
                            if (func != null)
                            {
                                if (func.Value.ToUpper() == "CZLONEK" || func.Value.ToUpper() == "CZŁONEK")
                                {
                                    personList.Rows[j].Cells["Funkcja"].Value = "CZŁONEK";
                                }
                                if (func.Value.ToUpper() == "ZASTEPCA" || func.Value.ToUpper() == "ZASTĘPCA")
                                {
                                    personList.Rows[j].Cells["Funkcja"].Value = "ZASTĘPCA";
                                }
                                if (func.Value.ToUpper() == "PRZEWODNICZACY" || func.Value.ToUpper() == "PRZEWODNICZĄCY")
                                {
                                    personList.Rows[j].Cells["Funkcja"].Value = "PRZEWODNICZĄCY";
                                }
                            }
                        }
                        // In this branch the last row is indexed only when the grid has at least
                        // one row.
                        if (personList.Rows.Count > 0)
                        {
                            personList.Rows[personList.Rows.Count - 1].Cells["lp"].ToolTipText = "Kliknij dwukrotnie na komórkę i uzupełnij dane, aby dodać członka komisji";
                            personList.Columns["Imię"].ToolTipText = "Kliknij dwukrotnie na komórkę i uzupełnij dane, aby dodać członka komisji";
                            personList.Columns["Drugie imię"].ToolTipText = "Kliknij dwukrotnie na komórkę i uzupełnij dane, aby dodać członka komisji";
                            personList.Columns["Nazwisko"].ToolTipText = "Kliknij dwukrotnie na komórkę i uzupełnij dane, aby dodać członka komisji";
                        }
                    }
                    #endregion
                    
                    personList.Visible = true;

                    // The handlers are attached only after the grid is filled, and detached at the
                    // start of each call, so binding and attribute restoration do not run them.
                    personList.RowsAdded += new DataGridViewRowsAddedEventHandler(personList_RowsAdded);

                    // UserAddedRow fires when the user starts typing in the new-entry row, unlike
                    // RowsAdded, which fires for any added row.
                    personList.UserAddedRow += new DataGridViewRowEventHandler(personList_UserAddedRow);

                    // A repaint after the handlers are attached, so the grid shows the restored
                    // function and presence values.
                    personList.Refresh();

                    // Next is rewired to committeeValid_Click. All five known handlers are removed
                    // first, so afterwards committeeValid_Click is the only one of them attached,
                    // whichever step ran before.
                    buttonNext.Text = "Dalej";
                    buttonNext.Click -= new EventHandler(protocolForm2_Click);
                    buttonNext.Click -= new EventHandler(protocolSummation_Click);
                    buttonNext.Click -= new EventHandler(committee_Click);
                    buttonNext.Click -= new EventHandler(committeeValid_Click);
                    buttonNext.Click -= new EventHandler(signProtocol_Click);
                    buttonNext.Click += new EventHandler(committeeValid_Click);

                }
                catch (XmlException exc)
                {
                    // An XML error shows a message and skips the rest of the setup, but the layout
                    // and wait panel lines after the catch still run.
                    MessageBox.Show("Nieprawidłowy XML - " + exc.Message, "Błąd");
                }
                catch (NullReferenceException exc)
                {
                    // A NullReferenceException, for example from a committee document without a
                    // komisja_sklad root, makes foreach run over null. It is reported as a wrong
                    // document and does not propagate.
                    MessageBox.Show("Podanno inny xml niz header - " + exc.Message, "Błąd");
                }
            // bottomPanel goes directly under committeePanel, using the panel's size after the
            // grid and the controls were laid out.
            bottomPanel.Location = new Point(committeePanel.Location.X, committeePanel.Location.Y + committeePanel.Size.Height);
            wait.setVisible(false);
        }
        /// <summary>
        /// Załadowanie zakładki podsumowania - pobranie wszystkich elementow z wypelnionej zakladki - jako elementy nieedytowalne
        /// </summary>
        private void Summation()
        {
            // Text boxes in protocolHeader get consecutive tab indices in Controls order.
            // MaskedTextBox does not derive from TextBox, so each control is counted once.
            int tabIndex = 0;
            foreach (Object obj in protocolHeader.Controls)
            {
                Control c = (Control)obj;
                if (c is TextBox)
                {
                    c.TabIndex = tabIndex;
                    tabIndex++;
                }
                if (c is MaskedTextBox)
                {
                    c.TabIndex = tabIndex;
                    tabIndex++;
                }
            }

            // The panel is cleared first so the step can be rebuilt; the copies and the annotation
            // fields are created again on each call.
            SummationPanel.Controls.Clear();
            wait.setWaitPanel("Trwa ładowanie podsumowania", "Proszę czekać");
            wait.setVisible(true);

            string xmlxPath = "";

            // xmlxPath chooses where saved annotation values live: /save/form for states 0 and 4,
            // /save/step3 for state 3, and an empty string otherwise. With an empty string the
            // lookup path starts at the document root.
            if (isSave() == 0 || isSave() == 4)
            {
                xmlxPath = "/save/form";
            }
            if (isSave() == 3)
            {
                xmlxPath = "/save/step3";
            }

            // startY keeps the lowest bottom edge among the copied controls, so the annotation
            // fields start below all of them.
            int startY = 0;

            // The summary panel gets tab index 2 and the header 3, so the summary comes first in
            // the form's tab order.
            protocolHeader.TabIndex = 3;
            SummationPanel.TabIndex = 2;
            //zasilenie danych logicznych kalkulatora do panel
                foreach (Object obj in Form2panel.Controls)
                {
                    // Only TextBox and Label controls of Form2panel are copied. Each copy keeps
                    // the source's size, position, text and name, and the copied boxes are
                    // disabled, so the summary cannot be edited.
                    Control c = (Control)obj;
                    if (c is TextBox)
                    {
                        TextBox box = new TextBox();
                        box.Size = c.Size;
                        box.Location = c.Location;
                        box.Text = c.Text;
                        box.Name = c.Name;
                        box.Enabled = false;
                        SummationPanel.Controls.Add(box);
                        // Example: a box at Y 200 with height 20 raises startY to 220, unless a
                        // control further down has already set it higher.
                        if (startY <= box.Location.Y + box.Size.Height)
                        {
                            startY = box.Location.Y + box.Size.Height;
                        }
                    }
                    if (c is Label)
                    {
                        Label label = new Label();
                        label.Size = c.Size;
                        label.Location = c.Location;
                        label.Text = c.Text;
                        label.Name = c.Name;

                        // AutoSize, MaximumSize and Font are carried over, so wrapped labels break
                        // their lines as in the source panel.
                        label.AutoSize = c.AutoSize;
                        label.MaximumSize = c.MaximumSize;
                        label.Font = c.Font;
                        if (startY <= label.Location.Y + label.Size.Height)
                        {
                            startY = label.Location.Y + label.Size.Height;
                        }
                        SummationPanel.Controls.Add(label);
                    }

                }

                // A 40-pixel gap separates the copied form from the annotation section.
                startY += 40;

                try
            {
                // Only protokol_info children whose type is additional-calculator add anything.
                // Inside them, title elements become headings and field elements become a label
                // with a text box.
                XmlNode info = protocolDefinition.SelectSingleNode("/protokol_info");
                XmlNode np = candidates.SelectSingleNode("/listy");
                int sX = 0;
                foreach (XmlNode node in info)
                {
                    XmlNode type = node.Attributes.GetNamedItem("type");

                    if (type != null && type.Value == "additional-calculator")
                    {
                        wait.setWaitPanel("Trwa ładowanie podsumowania - ładowanie dodatkowych pól (adnotacji)", "Proszę czekać");

                        foreach (XmlNode recipe in node)
                        {
                            if(recipe.Name == "title")
                            {
                                
                                // Titles start at the left edge; fields are indented by 10 pixels.
                                sX = 0;
                                XmlNode tboldvalue = recipe.Attributes.GetNamedItem("bold");
                                Label tb = new Label();
                                tb.Text = recipe.InnerText;
                                tb.AutoSize = true;
                                tb.MaximumSize = new System.Drawing.Size(SummationPanel.Size.Width, 0);
                                tb.Font = new System.Drawing.Font(myfont, 10.0f);
                                tb.Padding = new Padding(10,0,10,0);
                                // A bold attribute equal to true replaces the font with its bold
                                // variant.
                                if (tboldvalue.Value == "true")
                                {
                                    tb.Font = new System.Drawing.Font(myfont, 10.0f, FontStyle.Bold);
                                }
                                tb.Location = new Point(sX, startY);

                                SummationPanel.Controls.Add(tb);
                                // Each title moves startY down by its height plus 30.
                                startY += tb.Size.Height + 30;
                            }
                            if( recipe.Name == "field")
                            {
                                XmlNode dataField = recipe.Attributes.GetNamedItem("data");
                                // Fields whose data attribute is kandydaci, or that have no data
                                // attribute, are left out of this panel.
                                if (dataField != null && dataField.Value != "kandydaci")
                                {
                                    Label label = new Label();
                                    TextBox textBox = new TextBox();
                                    sX = 10;
                                    // The name child fills the label and the save_as child fills
                                    // the text box. Their order in the XML matters, because the
                                    // text box is placed at whatever startY is when save_as is
                                    // read.
                                    foreach (XmlNode fieldData in recipe)
                                    {
                                        if (fieldData.Name == "name")
                                        {
                                            // The label text is the field's lp attribute, a space
                                            // and the name: lp 3 with name Notes gives 3 Notes.
                                            label.Text = fieldData.ParentNode.Attributes.GetNamedItem("lp").Value + " " + fieldData.InnerText;
                                            label.AutoSize = true;
                                            label.MaximumSize = new System.Drawing.Size(Form2panel.Width-20,0);
                                            label.MinimumSize = new System.Drawing.Size(Form2panel.Width - 20, 0);
                                            label.Font = new System.Drawing.Font(myfont, 9.0f);
                                            label.Location = new Point(sX, startY);

                                            // This reads the label height before the label is
                                            // added to a panel and adds 45, so the text box starts
                                            // that far below the label's top.
                                            startY += label.Size.Height + 45;
                                        }
                                        if (fieldData.Name == "save_as")
                                        {
                                            textBox.Size = new System.Drawing.Size(Form2panel.Width - 20, 100);
                                            // The save_as text is both the control name and the
                                            // element name looked up under xmlxPath to restore the
                                            // value.
                                            textBox.Name = fieldData.InnerText;
                                            textBox.MouseClick += new MouseEventHandler(this.Control_S3_MouseClick);
                                            textBox.LostFocus += new EventHandler(this.LostFocus);

                                            // A saved value, when present, overrides valueDefault;
                                            // with neither, the box starts empty.
                                            XmlNode defaultValue = fieldData.Attributes.GetNamedItem("valueDefault");
                                            if (defaultValue != null)
                                            {
                                                textBox.Text = defaultValue.InnerText;
                                            }
                                            #region Zapis
                                            XmlNode tempNode = save.SelectSingleNode(xmlxPath + "/" + textBox.Name);
                                            if (tempNode != null)
                                            {
                                                textBox.Text = tempNode.InnerText;
                                            }
                                            #endregion                               
                                            textBox.Location = new Point(sX, startY);
                                            textBox.CausesValidation = true;
                                            textBox.Multiline = true;
                                            textBox.ScrollBars = ScrollBars.Vertical;
                                            XmlNode fielddataAtribbute = fieldData.ParentNode.Attributes.GetNamedItem("data");
                                            
                                            // Fields of data type text get normalText_Validated
                                            // and a normalText entry in typeValidation. The
                                            // indexer throwing KeyNotFoundException is the test
                                            // for a missing key, so an existing entry stays
                                            // unchanged.
                                            if( fielddataAtribbute != null && fielddataAtribbute.Value == "text")
                                            {
                                                textBox.Validated += new EventHandler(this.normalText_Validated);
                                                try
                                                {
                                                    String temp = typeValidation[textBox.Name];
                                                }
                                                catch (KeyNotFoundException)
                                                {
                                                    typeValidation.Add(textBox.Name, "normalText");
                                                }
                                            }

                                            // The Lab_ prefix keeps the label's name different
                                            // from the text box's name.
                                            label.Name = "Lab_" + fieldData.InnerText;
                                        }
                                    }
                                    SummationPanel.Controls.Add(label);
                                    SummationPanel.Controls.Add(textBox);
                                    // After both are added, startY moves past the box, with a
                                    // fixed 105 for labels up to 100 high. A field whose label is
                                    // 20 high therefore takes 65 + 105 = 170 pixels in total.
                                    if (label.Height > 100)
                                    {
                                        startY += label.Height + 5;
                                    }
                                    else
                                    {
                                        startY += 105;
                                    }
                                    
                                }
                            }
                        }

                    }


                }
            }
            catch (XmlException exc)
            {
                // On an XML error the remaining annotation fields are skipped, but placement, Next
                // rewiring and the report below still run.
                MessageBox.Show("Nieprawidłowy XML - " + exc.Message, "Błąd");
            }
            catch (NullReferenceException exc)
            {
                // A NullReferenceException is reported as a wrong layout definition. It can come
                // from a missing protokol_info root, a field without an lp attribute or a title
                // without a bold attribute.
                MessageBox.Show("Podanno inny xml definicje wygladu - " + exc.Message, "Błąd");
            }
            

            // SummationPanel sits 50 pixels under protocolHeader. report moves bottomPanel again
            // when warnings exist.
            SummationPanel.Location = new Point(protocolHeader.Location.X, protocolHeader.Location.Y + protocolHeader.Size.Height + 50);

            buttonNext.Text = "Dalej";
            buttonNext.Click -= new EventHandler(protocolForm2_Click);
            buttonNext.Click -= new EventHandler(protocolSummation_Click);
            buttonNext.Click -= new EventHandler(committee_Click);
            buttonNext.Click -= new EventHandler(committeeValid_Click);
            buttonNext.Click -= new EventHandler(signProtocol_Click);
            // Next now leads to committee_Click, again after removing all five known handlers.
            buttonNext.Click += new EventHandler(committee_Click);
            bottomPanel.Location = new Point(SummationPanel.Location.X, SummationPanel.Location.Y + SummationPanel.Size.Height);
            // report runs after SummationPanel is placed, because it positions the warning panel
            // from SummationPanel's location and size. It also hides the wait panel.
            report();
            wait.setVisible(false);
        }

        private void report()
        {
            // The panel is rebuilt from scratch on every call. Its width is capped at 776 and a
            // maximum height of 0 leaves its height unlimited.
            raportPanel.Controls.Clear();
            raportPanel.MaximumSize = new Size(776, 0);
            // The explanation form appears only when the error provider holds hard or soft
            // warnings; otherwise the panel is only hidden.
            if (errorProvider1.hasHardWarning() || errorProvider1.hasWarning())
            {

                raportPanel.Visible = true;
                raportPanel.AutoSize = true;
                wait.setWaitPanel("Trwa ładowanie formularza wyjaśnień dla raportu ostrzeżeń", "Proszę czekać");
                wait.setVisible(true);
                int startX = 0;
                int startY = 0;

                // Tab order puts the report before protocolHeader.
                raportPanel.TabIndex = 3;
                protocolHeader.TabIndex = 4;

                // Both maps are keyed first by an outer key and then by an inner key, which names
                // each explanation box. They are only read here.
                Dictionary<string, Dictionary<string, SOLLATECValue>> warningsData = errorProvider1.getWarnings();
                Dictionary<string, Dictionary<string, SOLLATECValue>> warningsHardData = errorProvider1.getHardWarnings();

                Label nameLabel = new Label();
                nameLabel.Text = "Wyjaśnienia do raportu ostrzeżeń";
                nameLabel.AutoSize = true;
                nameLabel.MaximumSize = new System.Drawing.Size(raportPanel.Size.Width, 0);
                nameLabel.Font = new System.Drawing.Font(myfont, 10.0f);
                nameLabel.Padding = new Padding(10, 0, 10, 0);
                // The second font assignment wins, so the heading is bold at size 10.
                nameLabel.Font = new System.Drawing.Font(myfont, 10.0f, FontStyle.Bold);
                nameLabel.Location = new Point(startX, startY);
                raportPanel.Controls.Add(nameLabel);
                // The heading's height plus 30 sets where the first warning starts.
                startY += nameLabel.Size.Height + 30;

                startX = 0;
                #region error
                if (errorProvider1.hasHardWarning())
                {

                    // field lists the inner keys already shown in this section. A key that appears
                    // under several outer keys gets one label and one box, with the message from
                    // its first occurrence.
                    List<string> field = new List<string>();

                    foreach (KeyValuePair<string, Dictionary<string, SOLLATECValue>> pair in warningsHardData)
                    {
                        foreach (KeyValuePair<string, SOLLATECValue> pairData in pair.Value)
                        {
                            startX = 0;
                            bool warn = true;
                            // A linear scan of field decides whether the key is new in this
                            // section.
                            for (int i = 0; i < field.Count; i++)
                            {
                                if (field[i] == pairData.Key)
                                {
                                    warn = false;
                                    break;
                                }
                            }
                            if (warn)
                            {
                                field.Add(pairData.Key);
                                Label label = new Label();
                                // Indexing back through pair.Key and pairData.Key yields the same
                                // value as pairData.Value.
                                label.Text = warningsHardData[pair.Key][pairData.Key].getMessage();
                                label.AutoSize = true;
                                // The wrapping width comes from errorPanel's width minus 20.
                                label.MaximumSize = new Size(errorPanel.Size.Width - 20 , 0);
                                label.Font = new System.Drawing.Font(myfont, 9.0f);
                                label.Padding = new Padding(10, 0, 10, 0);
                                label.Location = new Point(startX, startY);
                                raportPanel.Controls.Add(label);
                                // The box sits 20 pixels below the label, and the next warning
                                // starts 40 below the 100-high box. A label 15 high moves startY
                                // by 15 + 20 + 100 + 40 = 175.
                                startY += label.Height + 20;
                                startX = 10;
                                TextBox textBox = new TextBox();
                                textBox.Size = new System.Drawing.Size(raportPanel.Width - 20, 100);
                                // The box is named after the inner key plus _explain, and that
                                // name is also the element under /save/report that restores
                                // earlier text.
                                textBox.Name = pairData.Key + "_explain";
                                textBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.Control_S3_MouseClick);
                                textBox.LostFocus += new System.EventHandler(this.LostFocus);
                                textBox.Location = new System.Drawing.Point(startX, startY);
                                textBox.CausesValidation = true;
                                textBox.Multiline = true;
                                textBox.ScrollBars = ScrollBars.Vertical;
                                // Explanations use the same normalText_Validated handler as the
                                // plain text annotation fields.
                                textBox.Validated += new System.EventHandler(this.normalText_Validated);
                                XmlNode tempNode = save.SelectSingleNode("/save/report/" + textBox.Name);

                                if (tempNode != null)
                                {
                                    textBox.Text = tempNode.InnerText;
                                }
                                raportPanel.Controls.Add(textBox);
                                startY += textBox.Height + 40;
                            }
                        }
                    }
                }
                #endregion
                #region warnings
                // Soft warnings follow the hard ones with their own field list. A key present in
                // both sections gets a box in each, and both boxes carry the same name.
                if (errorProvider1.hasWarning())
                {

                   List<string> field = new List<string>();

                    foreach (KeyValuePair<string, Dictionary<string, SOLLATECValue>> pair in warningsData)
                    {
                        foreach (KeyValuePair<string, SOLLATECValue> pairData in pair.Value)
                        {
                            startX = 0;
                            bool warn = true;
                            for (int i = 0; i < field.Count; i++)
                            {
                                if (field[i] == pairData.Key)
                                {
                                    warn = false;
                                    break;
                                }
                            }
                            if (warn)
                            {
                                field.Add(pairData.Key);
                                Label label = new Label();
                                label.Text = warningsData[pair.Key][pairData.Key].getMessage();
                                label.AutoSize = true;
                                label.MaximumSize = new Size(errorPanel.Size.Width - 20, 0);
                                // Soft warning messages use size 8 against 9 for hard ones; the
                                // rest of the layout is the same.
                                label.Font = new System.Drawing.Font(myfont, 8.0f);
                                label.Padding = new Padding(10, 0, 10, 0);
                                label.Location = new Point(startX, startY);
                                raportPanel.Controls.Add(label);
                                startY += label.Height + 20;
                                startX = 10;
                                TextBox textBox = new TextBox();
                                textBox.Size = new System.Drawing.Size(raportPanel.Width - 20, 100);
                                textBox.Name = pairData.Key + "_explain";
                                textBox.MouseClick += new System.Windows.Forms.MouseEventHandler(this.Control_S3_MouseClick);
                                textBox.LostFocus += new System.EventHandler(this.LostFocus);
                                textBox.Location = new System.Drawing.Point(startX, startY);
                                textBox.CausesValidation = true;
                                textBox.Multiline = true;
                                textBox.ScrollBars = ScrollBars.Vertical;
                                textBox.Validated += new System.EventHandler(this.normalText_Validated);
                                XmlNode tempNode = save.SelectSingleNode("/save/report/" + textBox.Name);
                                if (tempNode != null)
                                {
                                    textBox.Text = tempNode.InnerText;
                                }
                                raportPanel.Controls.Add(textBox);
                                startY += textBox.Height + 40;
                            }
                        }
                    }
                }
                #endregion
                // raportPanel goes 50 pixels under SummationPanel and bottomPanel right under the
                // report, so SummationPanel must already be placed when this runs.
                raportPanel.Location = new Point(SummationPanel.Location.X, SummationPanel.Location.Y + SummationPanel.Size.Height + 50);
                bottomPanel.Location = new Point(raportPanel.Location.X, raportPanel.Location.Y + raportPanel.Size.Height);
            }
            else
            {
                raportPanel.Visible = false;
            }
            // The wait panel is hidden in both branches, which also covers the one Summation shows
            // before calling this method.
            wait.setVisible(false);
        }
    }
} 
