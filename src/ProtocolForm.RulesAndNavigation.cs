/*
 * Builds three things for a multi-step protocol-entry form. It loads the validation rules from an
 * XML definition, builds the signing section from licence files on disk, and switches between the
 * entry steps. getDefinitionLastValidation filters each rule against this protocol's
 * correspondence flag, district type and deleted-candidate count, and expands field templates over
 * the list and candidate counts in countcandidatesoflist. getSignPage derives file-name regex
 * patterns from the saved header and inst, then lists matching active licences in LicencesTable
 * with a sign button column. The click handlers share currentStep, the single handler attached to
 * buttonNext and the visibility of the step panels. Moving forward with buttonNext runs validation
 * first; jumping back through a tab button may need edit() to approve it, and most paths then
 * persist through saves(currentStep).
 */
using System;
using System.Data;
using System.Drawing;
using System.Windows.Forms;
using System.Xml;

namespace Kalkulator1
{
    public partial class ProtocolForm : Form
    {
        /// <summary>
        /// Turns each element child of /validate_info into a ValidationPatern and appends it to
        /// lastValidators. Rules that do not apply to this protocol are skipped with continue.
        /// Nothing here clears lastValidators, so each call appends to what is already there. If
        /// parsing fails partway, the rules added before the failure stay in the list.
        /// </summary>
        private void getDefinitionLastValidation()
        {
            wait.setWaitPanel("Trwa ładowanie definicji walidacji", "Proszę czekać");
            try
            {
                // If the document has no /validate_info node, this returns null and SelectNodes
                // throws NullReferenceException. The catch below reports that as a different XML
                // having been supplied. Only element children are rules; comments are skipped.
                XmlNode validateInfo = this.validateDefinition.SelectSingleNode("/validate_info");
                foreach (XmlNode validateNode in validateInfo.SelectNodes("*"))
                {
                    // These defaults survive when a rule lacks the matching child or attribute. A
                    // rule with no operation child keeps Operation.Null, and a rule with an
                    // unknown type value keeps ErrorType.Null.
                    string leftItem = "";
                    string rightItem = "";
                    string note = "";
                    string forValue = "";
                    string errorFormId = "";
                    Operation operation = Operation.Null;
                    ErrorType errorType = ErrorType.Null;

                    // The comparison ignores case. A missing attribute or "BOTH" keeps the rule.
                    // "TRUE" keeps it only when this.correspondence is set, "FALSE" only when it
                    // is not, and any other value keeps it.
                    XmlNode correspondenceAttr = validateNode.Attributes.GetNamedItem("correspondence");
                    if (correspondenceAttr != null && correspondenceAttr.Value.ToUpper() != "BOTH")
                    {
                        if (correspondenceAttr.Value.ToUpper() == "TRUE" && !this.correspondence)
                            continue;
                        if (correspondenceAttr.Value.ToUpper() == "FALSE" && this.correspondence)
                            continue;
                    }

                    // Regex.IsMatch finds "ONLY:" or "EXCLUDE:" anywhere in the value, not only at
                    // its start, and Replace strips every occurrence before the rest is compared
                    // with typeObw, ignoring case. For example, "only:abc" becomes "ABC": the rule
                    // is kept only when typeObw is "abc" in any case. "EXCLUDE:ABC" drops the rule
                    // for that same district type. A missing attribute or "ALL" keeps the rule.
                    XmlNode districtAttr = validateNode.Attributes.GetNamedItem("district");
                    if (districtAttr != null && districtAttr.Value.ToUpper() != "ALL")
                    {
                        if (System.Text.RegularExpressions.Regex.IsMatch(districtAttr.Value.ToUpper(), "ONLY:"))
                        {
                            string district = districtAttr.Value.ToUpper().Replace("ONLY:", "");
                            if (district != this.typeObw.ToUpper())
                                continue;
                        }
                        if (System.Text.RegularExpressions.Regex.IsMatch(districtAttr.Value.ToUpper(), "EXCLUDE:"))
                        {
                            string district = districtAttr.Value.ToUpper().Replace("EXCLUDE:", "");
                            if (district == this.typeObw.ToUpper())
                                continue;
                        }
                    }

                    // "0" keeps the rule only when deletedCandidates is zero, and "1" only when it
                    // is nonzero. A missing attribute or any other value keeps it. ToUpper has no
                    // effect on these digits.
                    XmlNode deletedCandidateAttr = validateNode.Attributes.GetNamedItem("deletedCandidate");
                    if (deletedCandidateAttr != null && deletedCandidateAttr.Value.ToUpper() == "0" && this.deletedCandidates != 0)
                        continue;
                    if (deletedCandidateAttr != null && deletedCandidateAttr.Value.ToUpper() == "1" && this.deletedCandidates == 0)
                        continue;

                    XmlNode typeAttr = validateNode.Attributes.GetNamedItem("type");
                    XmlNode forAttr = validateNode.Attributes.GetNamedItem("for");
                    XmlNode idAttr = validateNode.Attributes.GetNamedItem("id");
                    // Unlike the attribute filters above, the type values are compared
                    // case-sensitively. A value other than the three listed leaves ErrorType.Null.
                    if (typeAttr != null)
                    {
                        if (typeAttr.Value == "twardy")
                            errorType = ErrorType.HardError;
                        if (typeAttr.Value == "miekki")
                            errorType = ErrorType.Soft;
                        if (typeAttr.Value == "twarde_ostrzezenie")
                            errorType = ErrorType.HardWarning;
                    }
                    if (forAttr != null)
                        forValue = forAttr.Value;
                    if (idAttr != null)
                        errorFormId = idAttr.Value;

                    ValidationPatern validationPatern = new ValidationPatern();
                    // Walks every child node of the rule. If a child name appears twice, the later
                    // one overwrites the earlier. The operation text is matched exactly, so any
                    // text other than the six forms keeps the previous value.
                    foreach (XmlNode item in validateNode)
                    {
                        if (item.Name == "left")
                            leftItem = item.InnerText;
                        if (item.Name == "right")
                            rightItem = item.InnerText;
                        if (item.Name == "note")
                            note = item.InnerText;
                        if (item.Name == "operation")
                        {
                            if (item.InnerText == "==")
                                operation = Operation.Equal;
                            if (item.InnerText == "!=")
                                operation = Operation.Different;
                            if (item.InnerText == "less")
                                operation = Operation.Less;
                            if (item.InnerText == "less=")
                                operation = Operation.LessOrEqual;
                            if (item.InnerText == "more")
                                operation = Operation.More;
                            if (item.InnerText == "more=")
                                operation = Operation.MoreOrEqual;
                        }
                        // Each child of fields describes one field in one of three shapes. With
                        // two non-empty variables, it is expanded over lists and candidates. With
                        // one variable, where the variable2 attributes are both absent or both
                        // empty, it is expanded over one dimension. Otherwise it is taken
                        // literally when name and from exist. Expanded fields go through the
                        // three-argument addField with true, after addVariable has recorded the
                        // template name.
                        if (item.Name == "fields")
                        {
                            foreach (XmlNode field in item)
                            {
                                // Every child of fields must be an element, since Attributes is
                                // null for other node types. A null here ends the whole load in
                                // the NullReferenceException handler below.
                                XmlNode formFieldID = field.Attributes.GetNamedItem("name");
                                XmlNode fromAttr = field.Attributes.GetNamedItem("from");
                                XmlNode variable1 = field.Attributes.GetNamedItem("variable1");
                                XmlNode variable1Mean = field.Attributes.GetNamedItem("variable1Mean");
                                XmlNode variable2 = field.Attributes.GetNamedItem("variable2");
                                XmlNode variable2Mean = field.Attributes.GetNamedItem("variable2Mean");
                                if (formFieldID != null && fromAttr != null && variable1 != null && variable1Mean != null && variable2 != null && variable2Mean != null &&
                                    variable1.Value != "" && variable1Mean.Value != "" && variable2.Value != "" && variable2Mean.Value != "")
                                {
                                    // Loop bounds read countcandidatesoflist[i][1] as the
                                    // candidate count of entry i. For template "fX_Y" with
                                    // variable1 "X" and variable2 "Y" over lists of 3 and 2
                                    // candidates, this adds f1_1, f2_1, f3_1, f1_2, f2_2. Replace
                                    // swaps every occurrence, so the variable text must not appear
                                    // elsewhere in the name. Two non-empty means that match
                                    // neither branch add nothing.
                                    if (variable1Mean.Value == "kandydat" && variable2Mean.Value == "lista")
                                    {
                                        validationPatern.addVariable(formFieldID.Value);
                                        int index1 = 0;
                                        while (index1 < countcandidatesoflist.Count)
                                        {
                                            int index2 = 0;
                                            while (index2 < countcandidatesoflist[index1][1])
                                            {
                                                string formId = formFieldID.Value.Replace(variable1.Value, (index2 + 1).ToString())
                                                                                   .Replace(variable2.Value, (index1 + 1).ToString());
                                                validationPatern.addField(formId, fromAttr.Value, true);
                                                ++index2;
                                            }
                                            ++index1;
                                        }
                                    }
                                    else if (variable1Mean.Value == "lista" && variable2Mean.Value == "kandydat")
                                    {
                                        // Same expansion with the roles swapped and one-based
                                        // counters. variable1 takes the list number and variable2
                                        // the candidate number. For "fX_Y" over lists of 3 and 2
                                        // candidates, this gives f1_1, f1_2, f1_3, f2_1, f2_2,
                                        // again in list-major order.
                                        validationPatern.addVariable(formFieldID.Value);
                                        int index1 = 1;
                                        while (index1 <= countcandidatesoflist.Count)
                                        {
                                            int index2 = 1;
                                            while (index2 <= countcandidatesoflist[index1 - 1][1])
                                            {
                                                string formId = formFieldID.Value.Replace(variable1.Value, index1.ToString())
                                                                                   .Replace(variable2.Value, index2.ToString());
                                                validationPatern.addField(formId, fromAttr.Value, true);
                                                ++index2;
                                            }
                                            ++index1;
                                        }
                                    }
                                }
                                else
                                {
                                    // && binds tighter than ||, so this has two alternatives.
                                    // Either both variable2 attributes are absent, or both are
                                    // present and empty while variable1 is non-empty. A mix of one
                                    // absent and one empty attribute falls through to the
                                    // literal-field branch.
                                    if (formFieldID != null && fromAttr != null && variable1 != null && variable1Mean != null && variable2 == null && variable2Mean == null ||
                                        formFieldID != null && fromAttr != null && variable1 != null && variable1Mean != null && variable2 != null && variable2Mean != null && variable1.Value != "" && variable1Mean.Value != "" && variable2.Value == "" && variable2Mean.Value == "")
                                    {
                                        // addVariable runs before the count checks. A mean that
                                        // matches no case below, or whose count condition fails,
                                        // records the template but adds no fields.
                                        validationPatern.addVariable(formFieldID.Value);
                                        // "kandydat" expands only when there is exactly one list,
                                        // using that list's candidate count. For example, 4
                                        // candidates and template "gN" with variable1 "N" give g1
                                        // to g4.
                                        if (variable1Mean.Value == "kandydat" && countcandidatesoflist.Count == 1)
                                        {
                                            int index2 = 1;
                                            while (index2 <= countcandidatesoflist[0][1])
                                            {
                                                string formId = formFieldID.Value.Replace(variable1.Value, index2.ToString());
                                                validationPatern.addField(formId, fromAttr.Value, true);
                                                ++index2;
                                            }
                                        }
                                        // "lista" adds one field per list whenever at least one
                                        // list exists. With 3 lists, template "gN" gives g1, g2,
                                        // g3.
                                        if (variable1Mean.Value == "lista" && countcandidatesoflist.Count != 0)
                                        {
                                            int index1 = 1;
                                            while (index1 <= countcandidatesoflist.Count)
                                            {
                                                string formId = formFieldID.Value.Replace(variable1.Value, index1.ToString());
                                                validationPatern.addField(formId, fromAttr.Value, true);
                                                ++index1;
                                            }
                                        }
                                        // "kandydatZa" and "kandydatPrzeciw" expand only when
                                        // countcandidatesoflist has exactly three entries. They
                                        // use the candidate counts of entries 1 and 2
                                        // respectively.
                                        if (variable1Mean.Value == "kandydatZa" && countcandidatesoflist.Count == 3)
                                        {
                                            int index2 = 1;
                                            while (index2 <= countcandidatesoflist[1][1])
                                            {
                                                string formId = formFieldID.Value.Replace(variable1.Value, index2.ToString());
                                                validationPatern.addField(formId, fromAttr.Value, true);
                                                ++index2;
                                            }
                                        }
                                        if (variable1Mean.Value == "kandydatPrzeciw" && countcandidatesoflist.Count == 3)
                                        {
                                            int index2 = 1;
                                            while (index2 <= countcandidatesoflist[2][1])
                                            {
                                                string formId = formFieldID.Value.Replace(variable1.Value, index2.ToString());
                                                validationPatern.addField(formId, fromAttr.Value, true);
                                                ++index2;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        // A field that carries no usable variables is added by its
                                        // literal name. One missing name or from is skipped
                                        // without notice.
                                        if (formFieldID != null && fromAttr != null)
                                        {
                                            validationPatern.addField(formFieldID.Value, fromAttr.Value);
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // The pattern is stored even when it gained no fields or has no operation.
                    validationPatern.SetValidationPatern(forValue, leftItem, rightItem, note, errorFormId, operation, errorType);
                    lastValidators.Add(validationPatern);
                }
            }
            catch (System.Xml.XmlException)
            {
                MessageBox.Show("Nieprawidłowy XML", "Błąd");
            }
            catch (System.NullReferenceException)
            {
                MessageBox.Show("Podanno inny xml niz definicja walidacji", "Błąd");
            }
        }

        /// <summary>
        /// Adds an instruction label to signPanel and places LicencesTable below it. When a
        /// Licenses folder exists under path, it reloads the save file and builds patterns from its
        /// header. It then fills a table with the active .pem licences whose file names match. When
        /// the folder is missing, LicencesTable keeps whatever data source it already had and is
        /// only repositioned and shown.
        /// </summary>
        private void getSignPage()
        {
            wait.setWaitPanel("Trwa ładowanie sekcji podpisu protokołu", "Proszę czekać");
            wait.setVisible(true);
            int _locationX = 0;
            int _locationY = 0;
            this.errorPanel.Visible = false;
            #region signPanel
            Label signInfo = new Label();
            signInfo.Text = "Wybierz licencję, którą chcesz podpisać protokół";
            signInfo.AutoSize = true;
            signInfo.MaximumSize = new Size(this.signPanel.Size.Width - 20, 0);
            signInfo.Font = new System.Drawing.Font(this.myfont, 9F, System.Drawing.FontStyle.Bold);
            signInfo.ForeColor = System.Drawing.Color.Black;
            signInfo.Padding = new Padding(10, 0, 10, 0);
            signInfo.Location = new Point(_locationX, _locationY);
            // The table is placed 20 px below the label's current height.
            _locationY = _locationY + signInfo.Height + 20;
            this.signPanel.Controls.Add(signInfo);

            // Columns are added only inside the folder check. Without the folder, this table stays
            // empty and is never bound.
            DataTable licencesTable = new DataTable();
            if (System.IO.Directory.Exists(this.path + "\\Licenses"))
            {
                licencesTable.Columns.Add(new DataColumn("lp", typeof(string)));
                licencesTable.Columns.Add(new DataColumn("Użytkownik", typeof(string)));
                licencesTable.Columns.Add(new DataColumn("Funkcja", typeof(string)));
                licencesTable.Columns.Add(new DataColumn("Licencja", typeof(string)));
                // Each character of zORp is tried in turn as the role letter in the per-file
                // pattern below.
                char[] chars = zORp.ToCharArray();
                try
                {
                    // The header is read from the file on disk, so the patterns reflect the last
                    // saved state.
                    save.Load(savePath);
                    string jns_kod = "";
                    string def = "";
                    string nrObwodu = "";
                    XmlNode jns_kod_node = this.save.SelectSingleNode("/save/header/jns_kod");
                    if (jns_kod_node != null && jns_kod_node.InnerText != "")
                    {
                        jns_kod = jns_kod_node.InnerText;
                    }

                    XmlNode def_node = this.save.SelectSingleNode("/save/header/defklk");
                    if (def_node != null && def_node.FirstChild != null)
                    {
                        XmlNode def_name = def_node.FirstChild.Attributes.GetNamedItem("name");
                        if (def_name != null && def_name.Value != "")
                        {
                            // Keeps the text before the first '-' and turns '/' into '_'. For
                            // example, "AB/CD-x" becomes "AB_CD". A name without '-' is used
                            // whole.
                            def = def_name.Value.Split('-')[0].Replace("/", "_");
                        }
                    }
                    XmlNode nrObwodu_node = this.save.SelectSingleNode("/save/header/nrObwodu");
                    if (nrObwodu_node != null && nrObwodu_node.InnerText != "")
                    {
                        nrObwodu = nrObwodu_node.InnerText;
                    }

                    string innRDP = "";
                    string innRDA = "";
                    // temp_teryt is the code left-padded with zeros to six characters for digit
                    // tests, while jns_kod goes through int to lose leading zeros. "020101" and
                    // "20101" both yield temp_teryt "020101" and jns_kod "20101". An empty or
                    // non-numeric code throws FormatException, which the outer catch reports,
                    // leaving the table empty. Codes longer than six characters are not shortened.
                    string temp_teryt = jns_kod;
                    jns_kod = Convert.ToInt32(jns_kod).ToString();
                    while (temp_teryt.Length < 6)
                    {
                        temp_teryt = '0' + temp_teryt;
                    }
                    // innRDP matches a broader licence keyed on the first four digits followed by
                    // "00". For prefix 1465 this applies to inst RDP or RDW and the text is fixed.
                    // Otherwise it applies to RDP, RDW or WBP, and the prefix goes through int.
                    // For example, temp_teryt "020101" gives Convert.ToInt32("0201") = 201 and
                    // pattern "^def-20100-A_", in the same zero-stripped form as jns_kod.
                    if (temp_teryt.Substring(0, 4) == "1465")
                    {
                        if (this.inst == "RDP" || this.inst == "RDW")
                        {
                            innRDP = "^" + def + "-146500-A_";
                        }
                    }
                    else
                    {
                        if (this.inst == "RDP" || this.inst == "RDW" || this.inst == "WBP")
                        {
                            innRDP = "^" + def + "-" + Convert.ToInt32(temp_teryt.Substring(0, 4)) + "00-A_";
                        }
                    }
                    // innRDA matches a licence keyed on the full code. Under prefix 1465 it
                    // applies only to inst RDA, and only when the last two digits are not both
                    // '0'. Elsewhere it depends on the third digit: '7' or '6' allows RDA, RDW and
                    // WBP, and any other digit allows RDA and WBP. An empty innRDA or innRDP is
                    // never tested.
                    if (temp_teryt.Substring(0, 4) == "1465")
                    {
                        if (temp_teryt[4] != '0' || temp_teryt[5] != '0')
                        {
                            if (this.inst == "RDA")
                            {
                                innRDA = "^" + def + "-" + jns_kod + "-A_";
                            }
                        }
                    }
                    else
                    {
                        if (temp_teryt[2] == '7' || temp_teryt[2] == '6')
                        {
                            if (this.inst == "RDA" || this.inst == "RDW"
                                || this.inst == "WBP")
                            {
                                innRDA = "^" + def + "-" + jns_kod + "-A_";
                            }
                        }
                        else
                        {
                            if (this.inst == "RDA" || this.inst == "WBP")
                            {
                                innRDA = "^" + def + "-" + jns_kod + "-A_";
                            }
                        }
                    }
                    var certificate = new Certificate();

                    // Each .pem file in the folder is checked. Files that isActiveLicense rejects
                    // are skipped before any name matching.
                    foreach (var fileName in (System.IO.Directory.EnumerateFiles(this.path + "\\Licenses", "*.pem")))
                    {
                        certificate = new Certificate(fileName);
                        if (!certificate.isActiveLicense())
                            continue;
                        string[] pathSegments = fileName.Split('\\');
                        bool licenseMatched = false;
                        string inn = "";
                        // Builds one pattern per role letter: "^def-jns_kod-c_", or for P and Z
                        // "^def-jns_kod-c-nrObwodu_". For example, with def "X", jns_kod "20101",
                        // nrObwodu "5" and zORp "OP", the file name is tested against
                        // "^X-20101-O_" and "^X-20101-P-5_". Because the innRDA and innRDP tests
                        // sit inside this loop, an empty zORp lets no file match.
                        for (int i = 0; i < chars.Length; i++)
                        {
                            inn = "^" + def + "-" + jns_kod + "-" + chars[i] + "_";

                            if (chars[i].ToString() == "P" || chars[i].ToString() == "Z")
                            {
                                inn = "^" + def + "-" + jns_kod + "-" + chars[i] + "-" + nrObwodu+"_";
                            }
                            string temp = pathSegments[pathSegments.Length - 1];
                            if (System.Text.RegularExpressions.Regex.IsMatch(temp, inn))
                                licenseMatched = true;
                            if (innRDA != "" && System.Text.RegularExpressions.Regex.IsMatch(temp, innRDA))
                                licenseMatched = true;
                            if (innRDP != "" && System.Text.RegularExpressions.Regex.IsMatch(temp, innRDP))
                                licenseMatched = true;
                        }
                        if (licenseMatched)
                        {
                            DataRow licenseRow = licencesTable.NewRow();
                            // lp is the one-based running number of the rows added so far.
                            licenseRow[0] = licencesTable.Rows.Count + 1;
                            try
                            {
                                // The certificate subject is split on ", ". The CN part gives the
                                // user name. The third '-'-separated segment of OU gives the role
                                // letter: O, P and Z become readable names, and any other letter
                                // is shown as is. For example, OU "A-B-P" shows "Przewodniczący".
                                // The scan stops once both have been found. An OU with fewer than
                                // three segments throws, and the catch then blanks both cells,
                                // even a CN already filled.
                                string[] splitedSubject = certificate.getSubject().Split(new string[] { ", " }, StringSplitOptions.None);
                                int overallCount = 0;
                                for (int i = 0; i < splitedSubject.Length; i++)
                                {
                                    if (System.Text.RegularExpressions.Regex.IsMatch(splitedSubject[i], "^CN="))
                                    {
                                        licenseRow[1] = splitedSubject[i].Replace("CN=", "");
                                        overallCount++;
                                    }
                                    if (System.Text.RegularExpressions.Regex.IsMatch(splitedSubject[i], "^OU="))
                                    {
                                        string[] ouArray = splitedSubject[i].Replace("OU=", "").Split('-');
                                        if (ouArray[2] == "O")
                                        {
                                            licenseRow[2] = "Operator";
                                        }
                                        else if (ouArray[2] == "P")
                                        {
                                            licenseRow[2] = "Przewodniczący";
                                        }
                                        else if (ouArray[2] == "Z")
                                        {
                                            licenseRow[2] = "Zastępca";
                                        }
                                        else
                                        {
                                            licenseRow[2] = ouArray[2];
                                        }
                                        overallCount++;
                                    }
                                    if (overallCount >= 2)
                                        break;
                                }
                            }
                            catch (Exception)
                            {
                                licenseRow[1] = "";
                                licenseRow[2] = "";
                            }
                            // The file name alone, without its folder, is stored in the Licencja
                            // column, which is hidden below.
                            licenseRow[3] = pathSegments[pathSegments.Length - 1];
                            licencesTable.Rows.Add(licenseRow);
                        }
                    }
                }
                catch (Exception ex)
                {
                    MessageBox.Show("Nie można wyswietlic licencji do podpisu dla tego protokolu. " + ex.Message, "Error");
                }

                // Column order becomes lp, user, function, the action button, then the hidden
                // licence name. The button column is inserted only when no "action" column exists
                // yet, so repeated calls reposition it and do not duplicate it.
                if (licencesTable.Rows.Count > 0)
                {
                    this.LicencesTable.DataSource = licencesTable;
                    this.LicencesTable.Columns["lp"].DisplayIndex = 0;
                    this.LicencesTable.Columns["Użytkownik"].DisplayIndex = 1;
                    this.LicencesTable.Columns["Funkcja"].DisplayIndex = 2;
                    DataGridViewButtonColumn buttonColumn = new DataGridViewButtonColumn();
                    buttonColumn.HeaderText = "Akcje";
                    buttonColumn.Text = "Podpisz";
                    buttonColumn.Name = "action";
                    buttonColumn.UseColumnTextForButtonValue = true;
                    if (this.LicencesTable.Columns["action"] == null)
                    {
                        this.LicencesTable.Columns.Insert(3, buttonColumn);
                    }
                    else
                    {
                        this.LicencesTable.Columns["action"].DisplayIndex = 3;
                    }
                    this.LicencesTable.Columns["Licencja"].DisplayIndex = 4;
                    this.LicencesTable.Columns["Licencja"].Visible = false;
                }
            }
            this.LicencesTable.Visible = true;
            this.LicencesTable.Location = new System.Drawing.Point(_locationX, _locationY);
            this.LicencesTable.MaximumSize = new Size(this.signPanel.Size.Width - 20, 0);
            // The height starts at 20 px per row before AutoSize takes over. MaximumSize keeps the
            // width 20 px inside signPanel.
            this.LicencesTable.Size = new Size(0, this.LicencesTable.Rows.Count * 20);
            this.LicencesTable.AutoSize = true;
            wait.setVisible(false);
            #endregion
        }

        private void personList_RowsAdded(object sender, DataGridViewRowsAddedEventArgs e)
        {
            // Handles only single-row additions. It writes e.RowIndex into the Lp cell of the row
            // before the added index, which is that row's one-based number: an addition at index 4
            // sets row 3's Lp to "4". At index 0 the lookup of row -1 throws
            // ArgumentOutOfRangeException, an ArgumentException, which is swallowed.
            // currentCommittee is then left unchanged.
            if (e.RowCount == 1)
            {
                try
                {
                    (sender as DataGridView).Rows[e.RowIndex - 1].Cells["Lp"].Value = e.RowIndex.ToString();
                    currentCommittee = false;
                }
                catch (ArgumentException)
                {

                }
            }
        }

        private void personList_UserAddedRow(object sender, DataGridViewRowEventArgs e)
        {
            // Keeps bottomPanel directly under committeePanel as rows are added.
            bottomPanel.Location = new Point(committeePanel.Location.X, committeePanel.Location.Y + committeePanel.Size.Height);
        }

        /// <summary>
        /// Handles the step-1 tab. From step 0 or from step 3 onward, returning needs edit() to
        /// approve it; the step then resets to 1 and Next is rewired to protocolForm2_Click. From
        /// steps 1 and 2, it shows Form1panel and persists the current step.
        /// </summary>
        private void protocolForm1_Click(object sender, EventArgs e)
        {
            if (this.currentStep >= 3 || this.currentStep == 0)
            {
                if (this.edit())
                {
                    this.currentStep = 1;
                    this.buttonNext.Text = "Dalej";
                    // Removing a handler that is not attached does nothing, so removing all five
                    // before adding one leaves exactly one of these five handlers on buttonNext.
                    // Without this, a click could fire several steps at once.
                    this.buttonNext.Click -= new EventHandler(protocolForm2_Click);
                    this.buttonNext.Click -= new EventHandler(protocolSummation_Click);
                    this.buttonNext.Click -= new EventHandler(committee_Click);
                    this.buttonNext.Click -= new EventHandler(committeeValid_Click);
                    this.buttonNext.Click -= new EventHandler(signProtocol_Click);
                    this.buttonNext.Click += new EventHandler(protocolForm2_Click);
                    this.buttonNext.Enabled = true;
                    this.bottomPanel.Location = new Point(Form1panel.Location.X, Form1panel.Location.Y + Form1panel.Size.Height);
                }
            }
            else
            {
                this.buttonNext.Visible = true;
                unlockHeader();
                // Header text boxes are numbered from 1 in the order of Controls. MaskedTextBox is
                // not a TextBox, so each control is counted by only one of the two tests.
                int tabIndex = 1;//tab order z poziomu głownego do calej aplikacji
                foreach (Control control in this.protocolHeader.Controls)
                {
                    if (control is TextBox)
                    {
                        control.TabIndex = tabIndex;
                        tabIndex++;
                    }
                    if (control is MaskedTextBox)
                    {
                        control.TabIndex = tabIndex;
                        tabIndex++;
                    }
                }
                this.protocolHeader.TabIndex = 2;
                this.Form1panel.TabIndex = 3;
                this.Form1panel.Visible = true;
                this.Form2panel.Visible = false;
                this.committeePanel.Visible = false;
                this.SummationPanel.Visible = false;
                this.signPanel.Visible = false;
                this.protocolForm2.BackColor = SystemColors.Control;
                this.protocolForm1.BackColor = SystemColors.GradientInactiveCaption;
                this.protocolSummation.BackColor = SystemColors.Control;
                this.protocolCommittee.BackColor = SystemColors.Control;
                this.signProtocol.BackColor = SystemColors.Control;
                raportPanel.Visible = false;
                // In this branch currentStep is 1 or 2. When step 2 has already been reached, Next
                // stays disabled on this tab. At step 1, Next is wired to validate and advance
                // with protocolForm2_Click.
                if (this.currentStep != 1)
                {
                    this.buttonNext.Text = "Dalej";
                    this.buttonNext.Enabled = false;
                }
                else
                {
                    this.buttonNext.Text = "Dalej";
                    this.buttonNext.Click -= new EventHandler(protocolForm2_Click);
                    this.buttonNext.Click -= new EventHandler(protocolSummation_Click);
                    this.buttonNext.Click -= new EventHandler(committee_Click);
                    this.buttonNext.Click -= new EventHandler(committeeValid_Click);
                    this.buttonNext.Click -= new EventHandler(signProtocol_Click);
                    this.buttonNext.Click += new EventHandler(protocolForm2_Click);
                    this.buttonNext.Enabled = true;
                }
                setFirstFocus();
                this.bottomPanel.Location = new Point(Form1panel.Location.X, Form1panel.Location.Y + Form1panel.Size.Height);
                // Persists the form at the current step after each visit to this tab.
                this.saves(this.currentStep);
            }
        }

        /// <summary>
        /// Serves two callers. A click from buttonNext validates step 1 and moves to step 2. A
        /// click from the step-2 tab only displays Form2panel, with the same edit() gate as the
        /// step-1 tab.
        /// </summary>
        private void protocolForm2_Click(object sender, EventArgs e)
        {
            this.buttonNext.Visible = true;
            if ((sender as Button).Name == "buttonNext")
            {
                // While validation runs, clicNext is set and only the step-1 tab stays enabled. If
                // validation fails, the tabs remain in that state.
                this.clicNext = true;
                this.protocolForm1.Enabled = true;
                this.protocolForm2.Enabled = false;
                this.protocolSummation.Enabled = false;
                this.protocolCommittee.Enabled = false;
                this.signProtocol.Enabled = false;

                wait.setVisible(true);
                // Range and emptiness checks and the loaded rules all run against Form1panel.
                // Exceptions from lastValidation are swallowed, so IsValid alone decides whether
                // to advance.
                this.rangeValidation(Form1panel);
                this.isNotEmpty(Form1panel);
                try
                {
                    this.lastValidation(Form1panel);
                }
                catch (Exception)
                {
                }
                wait.setVisible(false);
                if (this.IsValid())
                {
                    this.error = false;
                }
                else
                {
                    this.error = true;
                }

                // Warnings do not block moving on: they are printed, and the form still advances
                // to step 2. getCalculator2 runs before Form2panel is shown.
                if (!this.error)
                {
                    this.clicNext = false;
                    if (errorProvider1.hasHardWarning() || errorProvider1.hasWarning())
                    {
                        printErrors(this.currentStep);
                    }
                    else
                    {
                        this.errorPanel.Visible = false;
                        this.warningPanel.Visible = false;
                        this.errorWarningPanel.Visible = false;
                    }
                    this.protocolForm1.Enabled = true;
                    this.protocolForm2.Enabled = true;
                    this.protocolSummation.Enabled = false;
                    this.protocolCommittee.Enabled = false;
                    this.signProtocol.Enabled = false;
                    this.currentStep = 2;
                    this.getCalculator2();
                    this.errorPanel.Visible = false;
                    this.Form1panel.Visible = false;
                    this.Form2panel.Visible = true;
                    this.committeePanel.Visible = false;
                    this.SummationPanel.Visible = false;
                    this.signPanel.Visible = false;
                    this.setLastFocus();
                    this.protocolForm1.BackColor = SystemColors.Control;
                    this.protocolForm2.BackColor = SystemColors.GradientInactiveCaption;
                    this.protocolSummation.BackColor = SystemColors.Control;
                    this.protocolCommittee.BackColor = SystemColors.Control;
                    this.signProtocol.BackColor = SystemColors.Control;
                }
                else
                {
                    this.setFirstFocus();
                    printErrors(this.currentStep);
                }

                // error is cleared on both outcomes, so it only carries the result within this
                // call.
                this.error = false;
            }
            else
            {
                // Same gate as the step-1 tab. After approval the step resets to 1 and Next
                // advances from step 1, but bottomPanel is placed under Form2panel.
                if (this.currentStep >= 3 || this.currentStep == 0)
                {
                    if (this.edit())
                    {
                        this.currentStep = 1;
                        this.buttonNext.Text = "Dalej";
                        this.buttonNext.Click -= new EventHandler(protocolForm2_Click);
                        this.buttonNext.Click -= new EventHandler(protocolSummation_Click);
                        this.buttonNext.Click -= new EventHandler(committee_Click);
                        this.buttonNext.Click -= new EventHandler(committeeValid_Click);
                        this.buttonNext.Click -= new EventHandler(signProtocol_Click);
                        this.buttonNext.Click += new EventHandler(protocolForm2_Click);
                        this.buttonNext.Enabled = true;
                        this.bottomPanel.Location = new Point(Form2panel.Location.X, Form2panel.Location.Y + Form2panel.Size.Height);
                    }
                }
                else
                {
                    this.raportPanel.Visible = false;
                    unlockHeader();
                    // Header indices count down from twice the number of Form1panel controls. For
                    // example, 10 controls and three header text boxes give 20, 19 and 18. The
                    // header then comes after Form2panel in the tab order, 3 against 2.
                    int tabIndex = this.Form1panel.Controls.Count * 2;//tab order z poziomu głownego do calej aplikacji
                    foreach (Control control in this.protocolHeader.Controls)
                    {
                        if (control is TextBox)
                        {
                            control.TabIndex = tabIndex;
                            tabIndex--;
                        }
                        if (control is MaskedTextBox)
                        {
                            control.TabIndex = tabIndex;
                            tabIndex--;
                        }
                    }
                    this.Form2panel.TabIndex = 2;
                    this.protocolHeader.TabIndex = 3;
                    this.Form1panel.Visible = false;
                    this.Form2panel.Visible = true;
                    this.committeePanel.Visible = false;
                    this.SummationPanel.Visible = false;
                    this.protocolForm1.BackColor = SystemColors.Control;
                    this.protocolForm2.BackColor = SystemColors.GradientInactiveCaption;
                    this.protocolSummation.BackColor = SystemColors.Control;
                    this.protocolCommittee.BackColor = SystemColors.Control;
                    this.signProtocol.BackColor = SystemColors.Control;
                    // At step 1, Next is disabled on this tab because step 1 has not passed
                    // validation. At step 2, Next is wired to protocolSummation_Click.
                    if (this.currentStep != 2)
                    {
                        this.buttonNext.Text = "Dalej";
                        this.buttonNext.Enabled = false;
                    }
                    else
                    {
                        this.buttonNext.Text = "Dalej";
                        this.buttonNext.Click -= new EventHandler(protocolForm2_Click);
                        this.buttonNext.Click -= new EventHandler(protocolSummation_Click);
                        this.buttonNext.Click -= new EventHandler(committee_Click);
                        this.buttonNext.Click -= new EventHandler(committeeValid_Click);
                        this.buttonNext.Click -= new EventHandler(signProtocol_Click);
                        this.buttonNext.Click += new EventHandler(protocolSummation_Click);
                        this.buttonNext.Enabled = true;
                    }
                    this.bottomPanel.Location = new Point(Form2panel.Location.X, Form2panel.Location.Y + Form2panel.Size.Height);
                    this.setLastFocus();
                    this.saves(this.currentStep);
                }
            }
        }

        /// <summary>
        /// Handles the summary tab in the same two ways. From buttonNext at step 2, it validates
        /// both entry panels, builds the summation, locks the header and moves to step 3. From the
        /// tab button, it only displays the summary, with no edit() gate.
        /// </summary>
        private void protocolSummation_Click(object sender, EventArgs e)
        {
            this.buttonNext.Visible = true;
            if ((sender as Button).Name == "buttonNext")
            {
                this.clicNext = true;
                this.protocolForm1.Enabled = true;
                this.protocolForm2.Enabled = true;
                this.protocolSummation.Enabled = false;
                this.protocolCommittee.Enabled = false;
                this.signProtocol.Enabled = false;

                wait.setWaitPanel("Trwa walidacja protokołu", "Proszę czekać");
                wait.setVisible(true);
                // Range checks cover only Form2panel, while emptiness is checked on both panels.
                // checkFieldValidation and the loaded rules then run. As on step 1, exceptions
                // from lastValidation are swallowed.
                this.rangeValidation(Form2panel);
                this.isNotEmpty(Form1panel);
                this.isNotEmpty(Form2panel);
                this.checkFieldValidation();
                try
                {
                    this.lastValidation(Form2panel);
                }
                catch (Exception)
                {
                }
                wait.setVisible(false);
                if (this.IsValid())
                {
                    this.error = false;
                }
                else
                {
                    this.error = true;
                }
                if (!this.error)
                {
                    this.clicNext = false;
                    if (errorProvider1.hasHardWarning() || errorProvider1.hasWarning())
                    {
                        printErrors(this.currentStep);
                    }
                    else
                    {
                        this.errorPanel.Visible = false;
                        this.warningPanel.Visible = false;
                        this.errorWarningPanel.Visible = false;
                    }
                    this.protocolForm1.Enabled = true;
                    this.protocolForm2.Enabled = true;
                    this.protocolSummation.Enabled = true;
                    this.protocolCommittee.Enabled = false;
                    this.signProtocol.Enabled = false;
                    this.Summation();
                    this.lockHeader();
                    this.currentStep = 3;
                    this.errorPanel.Visible = false;
                    this.Form1panel.Visible = false;
                    this.Form2panel.Visible = false;
                    this.committeePanel.Visible = false;
                    this.SummationPanel.Visible = true;
                    this.signPanel.Visible = false;
                    this.setFirstFocus(this.SummationPanel);
                    this.protocolForm2.BackColor = SystemColors.Control;
                    this.protocolForm1.BackColor = SystemColors.Control;
                    this.protocolSummation.BackColor = SystemColors.GradientInactiveCaption;
                    this.protocolCommittee.BackColor = SystemColors.Control;
                    this.signProtocol.BackColor = SystemColors.Control;
                    // When any warning or hard warning exists, raportPanel goes 50 px below the
                    // summary and bottomPanel under it. Otherwise bottomPanel takes that 50 px
                    // slot.
                    if (errorProvider1.hasHardWarning() || errorProvider1.hasWarning())
                    {
                        this.raportPanel.Location = new Point(SummationPanel.Location.X, SummationPanel.Location.Y + SummationPanel.Size.Height + 50);
                        this.bottomPanel.Location = new Point(raportPanel.Location.X, raportPanel.Location.Y + raportPanel.Size.Height);
                    }
                    else
                    {
                        this.bottomPanel.Location = new Point(SummationPanel.Location.X, SummationPanel.Location.Y + SummationPanel.Size.Height + 50);
                    }
                }
                else
                {
                    this.setFirstFocus();
                    printErrors(this.currentStep);
                }
                this.error = false;
            }
            else
            {
                // raportPanel is shown and the header locked on every visit to this tab.
                this.raportPanel.Visible = true;
                this.lockHeader();
                this.setFirstFocus(this.SummationPanel);
                this.Form1panel.Visible = false;
                this.Form2panel.Visible = false;
                this.committeePanel.Visible = false;
                this.signPanel.Visible = false;
                this.SummationPanel.Visible = true;
                this.protocolForm2.BackColor = SystemColors.Control;
                this.protocolForm1.BackColor = SystemColors.Control;
                this.protocolSummation.BackColor = SystemColors.GradientInactiveCaption;
                this.protocolCommittee.BackColor = SystemColors.Control;
                this.signProtocol.BackColor = SystemColors.Control;

                // Next is wired to committee_Click only at step 3. At any other step it is
                // disabled here.
                if (this.currentStep != 3)
                {
                    this.buttonNext.Text = "Dalej";
                    this.buttonNext.Enabled = false;
                }
                else
                {
                    this.buttonNext.Text = "Dalej";
                    this.buttonNext.Click -= new EventHandler(protocolForm2_Click);
                    this.buttonNext.Click -= new EventHandler(protocolSummation_Click);
                    this.buttonNext.Click -= new EventHandler(committee_Click);
                    this.buttonNext.Click -= new EventHandler(committeeValid_Click);
                    this.buttonNext.Click -= new EventHandler(signProtocol_Click);
                    this.buttonNext.Click += new EventHandler(committee_Click);
                    this.buttonNext.Enabled = true;
                }
                this.setFirstFocus(this.SummationPanel);
                if (errorProvider1.hasHardWarning() || errorProvider1.hasWarning())
                {
                    this.raportPanel.Location = new Point(SummationPanel.Location.X, SummationPanel.Location.Y + SummationPanel.Size.Height + 50);
                    this.bottomPanel.Location = new Point(raportPanel.Location.X, raportPanel.Location.Y + raportPanel.Size.Height);
                }
                else
                {
                    this.bottomPanel.Location = new Point(SummationPanel.Location.X, SummationPanel.Location.Y + SummationPanel.Size.Height + 50);
                }
            }
            // Runs on both paths, including after a failed validation, which saves with the step
            // unchanged.
            this.saves(this.currentStep);
        }
    }
}
