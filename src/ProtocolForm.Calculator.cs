/*
 * Builds the first protocol step by turning the typed sections of protocolDefinition into labels
 * and text boxes stacked down Form1panel. getCalculator first cuts obw, inst and okr out of
 * savePath. It then walks the sections in order: plain calculator fields, candidate grids driven
 * by the candidates document, and additional-table rows whose defaults can come from the header
 * document or from controls built earlier. Boxes take earlier values from the save document and
 * have their names recorded in typeValidation, range, candidatesRule or controlsCanBeNull.
 * Candidates marked S get XML placeholders appended to xmlKandydaci instead of controls. Finally
 * it positions the panels, attaches protocolForm2_Click to buttonNext and hides the wait panel.
 */
#define TRACE
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Xml;
using System.Collections.Generic;


namespace Kalkulator1 {
    public partial class ProtocolForm : System.Windows.Forms.Form {
        /// <summary>
        /// Builds the whole step in one synchronous pass and returns nothing. It expects
        /// protocolDefinition, candidates, header and save to be loaded XML and savePath to hold
        /// the save file name. It only appends: Form1panel, xmlKandydaci and the shared registries
        /// are never cleared here, so a second call adds to what the first one left. An
        /// XmlException or NullReferenceException stops the section walk, but the layout and button
        /// wiring at the end still run.
        /// </summary>
        private void getCalculator() {
            // The wait panel is shown before any parsing and stays visible until the last line of
            // the method. Its message is replaced as the section walk moves from calculator fields
            // to the candidate stage.
            wait.setWaitPanel("Trwa ładowanie pierwszego kroku protokołu","Proszę czekać");
            wait.setVisible(true);
            // The header gets tab index 2 and Form1panel gets 3, so keyboard focus passes through
            // the header fields before it reaches the calculator fields built below.
            Form1panel.TabIndex = 3; protocolHeader.TabIndex = 2;
            // Next stays disabled while controls are being created. It is enabled again only at
            // the very end, after the catch blocks, so it also comes back when building stops on
            // one of the two caught exception kinds.
            buttonNext.Enabled = false;
			// x_sum is the right-hand reference for row layout. With saveWidth 105, a name label
			// wraps at 760 - 105 = 655 px, and its 85 px box starts at 760 - 95 = 665 px and ends
			// at 750. Text fields in the additional table use twice saveWidth instead: a 550 px
			// label and a 170 px box at 570.
			int x_sum = 760;
            int saveWidth = 105;   					// Wielkosc pola na input z prawej 105

            try {

                //*************************************
                // wczytywanie danych z savefile
                string saveType = "";
                // saveType selects the root under which earlier values are looked up in save.
                // isSave() of 0 or 4 reads /save/form, and 1 to 3 read /save/step1. Any other
                // value leaves it empty, so lookups become "/" plus the control name and only
                // match a document element of that name.
                if (isSave() == 0 || isSave() == 4) { saveType = "/save/form"; }
                if (isSave() == 1 || isSave() == 2 || isSave() == 3) { saveType = "/save/step1"; }
                //*************************************

                string obw="";
                string inst="";
                string okr="";
                // The save file name is cut at every '-'. The three identifiers come from fixed
                // positions, with "Obw", "Inst", "Okr" and ".xml" removed wherever they occur. For
                // a-b-Obw12-Inst3-c-Okr7.xml, which has six parts, obw is "12", inst is "3" and
                // okr is "7". These strings are later compared with nr and kod attributes in the
                // header document.
                string[] kompData=savePath.Split('-');
                if (kompData.Length == 6)
                {
                    obw = kompData[2].Replace("Obw", "");
                    inst = kompData[3].Replace("Inst", "");
                    okr = kompData[5].Replace("Okr", "");
                    okr = okr.Replace(".xml", ""); 
                }
                else
                {
                    // For any other part count, the positions are taken from the end: fourth from
                    // last, third from last and last. Extra '-' characters earlier in the path
                    // therefore do not shift them. With fewer than four parts the index is
                    // negative, and the resulting IndexOutOfRangeException is not one of the two
                    // kinds caught below.
                    obw = kompData[kompData.Length-4].Replace("Obw", "");
                    inst = kompData[kompData.Length - 3].Replace("Inst", "");
                    okr = kompData[kompData.Length - 1].Replace("Okr", "");
                    okr = okr.Replace(".xml", "");
                }
              
                //***** Podstawowe *****
                XmlNode CLroot = protocolDefinition.SelectSingleNode("/protokol_info"); ;
                // cand is the /listy element of the candidates document. In the flat patternrows
                // case each of its children is one candidate line. In the patternlist case each
                // child is one list, and that list's own children are the candidates.
                XmlNode cand = candidates.SelectSingleNode("/listy");
                // xx and yy are the layout cursor for Form1panel. yy only grows: every title, note
                // and row adds its height plus a gap. The running value carries from one section
                // into the next, so all sections stack on one panel in definition order.
                int xx = 0;
                int yy = 0;
                //***** Podstawowe *****

                foreach(XmlNode section in CLroot) {

                    // Attributes is null for non-element children such as XML comments. On such a
                    // child this line throws NullReferenceException, which ends the walk in the
                    // second catch with whatever has been built so far.
                    XmlNode typ = section.Attributes.GetNamedItem("type");
                    if (typ != null) {
						// This message is set for every typed section, and it is replaced again
						// just below for the candidate stage. Which text the user sees depends on
						// how far the walk has got.
						wait.setWaitPanel("Trwa ładowanie pierwszego kroku protokołu - ładowanie pol kalkulatora","Proszę czekać");
						
							// A calculator section starts its rows at the left margin and adds a
							// 50 px gap after them. Rows are built only when the section element
							// is named fields; under any other name only the gap is added.
							if (typ.Value == "calculator") {

								xx = 10;

								//*************************************
								// CALCULATOR
								//*************************************
								if (section.Name == "fields") {
									// Children are dispatched by element name: title, description,
									// note and field each produce their own rows, and any other
									// name is skipped. Rows appear in the same order as in the
									// definition.
									foreach(XmlNode field in section) {
										if (field.Name == "title") {
											Label la = new Label();
											la.Text = field.InnerText;
											la.AutoSize = true;
											// AutoSize with a maximum width and a zero maximum
											// height lets the label wrap at the panel width minus
											// 20 px and grow as tall as its text needs. The
											// la.Height read right after Add therefore already
											// reflects the wrapped lines.
											la.MaximumSize = new Size(Form1panel.Size.Width - 20, 0);
											la.Font = new Font(myfont, 10, FontStyle.Bold);
											la.Location = new Point(xx, yy);
											Form1panel.Controls.Add(la);
											// A title moves the cursor by its height plus 30 px, a
											// larger gap than other rows get, to leave room for an
											// optional description.
											yy = yy + la.Height + 30;
										}
										if (field.Name == "description") {
											xx = 10;
											Label la = new Label();
											la.Text = field.InnerText;
											la.AutoSize = true;
											la.MaximumSize = new Size(Form1panel.Size.Width - 20, 0);
											la.Font = new Font(myfont, 9, FontStyle.Bold);
											// The description is drawn 15 px above the cursor.
											// Right after a title it sits 15 px below that title
											// rather than 30, and it then moves the cursor by its
											// own height plus 25.
											la.Location = new Point(xx, yy - 15);
											Form1panel.Controls.Add(la);
											yy = yy + la.Height + 25;
										}
										// A note row puts a bold "Uwaga" label at the margin and
										// the note text 5 px to its right, wrapping 120 px short
										// of the panel width. The cursor moves by the height of
										// the note text label only.
										if (field.Name == "note") {
											xx = 10;
											Label la2 = new Label();
											la2.Text = "Uwaga";
											la2.AutoSize = true;
											la2.MaximumSize = new Size(100, 0);
											la2.Font = new Font(myfont, 9, FontStyle.Bold);
											la2.Location = new Point(xx, yy);
											Form1panel.Controls.Add(la2);
											xx += la2.Width + 5;
											Form1panel.Controls.Add(la2);
	
											Label la = new Label();
											la.Text = field.InnerText;
											la.AutoSize = true;
											la.MaximumSize = new Size(Form1panel.Size.Width - 120, 0);
											la.Font = new Font(myfont, 9, FontStyle.Regular);
											la.Location = new Point(xx, yy);
											Form1panel.Controls.Add(la);
											yy = yy + la.Height + 25;
										}
										// A field row is one label plus one text box. Its enabled
										// state and default text are decided first, from the
										// correspondence and district attributes. The name and
										// save_as children then fill in the label and the box.
										if (field.Name == "field" ){											
											string corre = "";
											bool enabledField = true;
											XmlNode correspondence = field.Attributes.GetNamedItem("correspondence");
											XmlNode elseCorrespondence = field.Attributes.GetNamedItem("elseCorrespondenceDefault");
											if (correspondence != null) {
												// && binds tighter than ||, so the field is disabled
												// when the attribute is "false" while
												// this.correspondence is true, or "true" while it is
												// false. The attribute value is compared
												// case-insensitively. When it agrees with the form's
												// flag, the field stays enabled and corre stays
												// empty.
												if (correspondence.Value.ToLower() == "false" && this.correspondence || correspondence.Value.ToLower() == "true" && !this.correspondence) {
													enabledField = false;
													// A field disabled this way takes its default text
													// from elseCorrespondenceDefault. Without that
													// attribute the box stays empty.
													if (elseCorrespondence != null) {

														// The value "pakiet" means the default is looked up
														// in the header. The code takes the obw element
														// whose nr equals obw, then its inst child with kod
														// equal to inst and inst_jns equal to instJNS, then
														// its okr child with nr equal to okr. That okr
														// element's koresp attribute becomes corre. If
														// several match, the last one read wins; if none
														// match, corre stays empty.
														if(elseCorrespondence.Value== "pakiet") {

															XmlNode pak2 = header.SelectSingleNode("/akcja_wyborcza/jns");
															foreach(XmlNode jns in pak2) {
																if (jns.Name == "obw" && jns.Attributes.GetNamedItem("nr") != null && jns.Attributes.GetNamedItem("nr").Value == obw) {
																	foreach(XmlNode instyt in jns) {
																		if (instyt.Name == "inst" && instyt.Attributes.GetNamedItem("kod") != null  && instyt.Attributes.GetNamedItem("kod").Value == inst && instyt.Attributes.GetNamedItem("inst_jns") != null && instyt.Attributes.GetNamedItem("inst_jns").Value == instJNS) {
																			foreach(XmlNode okreg in instyt) {
																				if (okreg.Name == "okr" && okreg.Attributes.GetNamedItem("nr") != null && okreg.Attributes.GetNamedItem("nr").Value == okr) {
																					if (okreg.Attributes.GetNamedItem("koresp") != null) {		
																						corre = okreg.Attributes.GetNamedItem("koresp").Value;
																					}
																				}
																			}
																		}
																	}
																}
															}

														} else {
															// Any other elseCorrespondenceDefault value is used
															// literally as the box text.
															corre = elseCorrespondence.Value;
														}

													}
												}
											}



											XmlNode district = field.Attributes.GetNamedItem("district");
											XmlNode districtDefault = field.Attributes.GetNamedItem("districtDefault");
											// The district attribute can disable a field according
											// to typeObw. A missing attribute, or the value ALL in
											// any case, leaves the field alone. Otherwise the
											// upper-cased value is searched anywhere for ONLY: and
											// EXCLUDE:. The text with the marker removed is then
											// compared with typeObw, both upper-cased.
											if (district != null && district.Value.ToUpper() != "ALL") {
												if (System.Text.RegularExpressions.Regex.IsMatch(district.Value.ToUpper(), "ONLY:")) {
													string districtType = district.Value.ToUpper().Replace("ONLY:", "");
													// Under ONLY: the field is disabled when the named
													// type equals typeObw; ONLY:abc with typeObw "ABC"
													// disables it. Because this check runs after the
													// correspondence check, a present districtDefault
													// replaces any default that check set.
													if (districtType == typeObw.ToUpper()) {
														enabledField = false;
														if (districtDefault != null) {
															corre = districtDefault.Value;
														}
													}
												}
												if (System.Text.RegularExpressions.Regex.IsMatch(district.Value.ToUpper(), "EXCLUDE:")) {
													string districtType = district.Value.ToUpper().Replace("EXCLUDE:", "");
													// Under EXCLUDE: the field is disabled when the
													// named type differs from typeObw, again taking
													// districtDefault as its text when given. The two
													// checks are independent, so a value containing both
													// markers is tested against each.
													if (districtType != typeObw.ToUpper()) {
														enabledField = false;
														if (districtDefault != null) {
															corre = districtDefault.Value;
														}
													}
												}
											}
											xx = 10;
											Label la = new Label();
											// The label and the box are created once per field and
											// filled by its children. Both are added to the panel
											// after the loop even if a child is missing, which
											// leaves an empty label or an unnamed box.
											TextBox te = new TextBox();
											foreach(XmlNode fields in field) {

												if (fields.Name == "name") {
													// This line reads the lp attribute of the field
													// element without a null check. A field without lp
													// makes GetNamedItem return null, and .Value then
													// throws NullReferenceException, ending the build
													// through the second catch. Unlike in the additional
													// table, lp is required here.
													la.Text = fields.ParentNode.Attributes.GetNamedItem("lp").Value + " " + fields.InnerText;
													la.AutoSize = true;
													la.MaximumSize = new Size(x_sum - saveWidth, 0);
													la.Font = new Font(myfont, 9 );
													la.Location = new Point(xx, yy);
													// Moving xx to the right-hand column is what
													// positions the text box. The name child therefore
													// has to come before save_as; otherwise the box is
													// placed at the left margin, on top of the label.
													xx = (x_sum - 95);
												}
												if (fields.Name == "save_as") {
													te.Size = new Size(85, 20);
													te.Name = fields.InnerText;
													te.Enabled = enabledField;
													// The box first receives corre, which is empty
													// unless a correspondence or district rule supplied
													// a default.
													te.Text = corre;

													XmlNode exists = save.SelectSingleNode(saveType + "/" + fields.InnerText);
													// A saved value replaces the default only when the
													// field is enabled. A disabled field always shows
													// its computed default, even when the save document
													// holds a different value under its name.
													if (exists != null && enabledField) {
														te.Text = exists.InnerText;
													}
													
													// Every box gets the form's shared click and
													// focus-loss handlers. Validated handlers are
													// attached only for the declared data types below.
													te.MouseClick += Control_S1_MouseClick;
													te.LostFocus += LostFocus;
													te.Location = new Point(xx, yy);
													te.CausesValidation = true;

													XmlNode datatype = fields.ParentNode.Attributes.GetNamedItem("data");
													// In this section, data="number" and data="text"
													// both attach number_Validated, while typeValidation
													// records which of the two was declared. A field
													// without a data attribute gets no Validated handler
													// and no typeValidation entry. An ArgumentException
													// from Add is swallowed, so building carries on.
													if (datatype != null && datatype.Value == "number") {
														te.Validated  += number_Validated;
														try {
															typeValidation.Add(te.Name, "number");
														} catch (System.ArgumentException) { };
													}
													if (datatype != null && datatype.Value == "text") {
														te.Validated  += number_Validated;
														try {
															typeValidation.Add(te.Name, "text");
														} catch (System.ArgumentException) { };
													}
													// The label is named Lab_ followed by the save name,
													// so it can be found in Form1panel.Controls under a
													// key derived from its box's name.
													la.Name = "Lab_" + fields.InnerText;

													XmlNode min  = fields.ParentNode.Attributes.GetNamedItem("min");
													XmlNode max  = fields.ParentNode.Attributes.GetNamedItem("max");
													// Range limits come from min and max on the field
													// element and must be whole numbers; otherwise
													// Convert.ToInt32 throws FormatException, which this
													// method does not catch. With both attributes a
													// two-bound ValidationRange is stored, and with only
													// min the one-argument constructor is used. With
													// only max no range is stored.
													if (min != null && max != null){
														range.Add(te.Name, new ValidationRange(te.Name, Convert.ToInt32(min.Value), Convert.ToInt32(max.Value)));
													}
													if (min != null && max == null){
														range.Add(te.Name, new ValidationRange(te.Name, Convert.ToInt32(min.Value)));
													}
												}
											}
											// Label and box are added only after all children have
											// been read, so their text, size and location are
											// final when they enter the panel.
											Form1panel.Controls.Add(la);
											Form1panel.Controls.Add(te);
											// A label taller than 20 px has wrapped, so the next
											// row starts 5 px below its bottom. A single-line
											// label gives a fixed 25 px step. For example, a label
											// that wraps to 45 px moves the cursor 50 px.
											if (la.Height > 20) {
												yy = yy + la.Height + 5;
											} else {
												yy = yy + 25;
											}

										}

									}
								}
								// This 50 px gap closes every calculator section, whether or not
								// its element was named fields.
								yy = yy + 50;
							}
                        wait.setWaitPanel("Trwa ładowanie pierwszego kroku protokołu - ładowanie kandydatów","Proszę czekać");
						// An additional-calculator section builds the candidate grids. Only field
						// children with data="kandydaci" are read. Their name, note, patternrows,
						// patternrow and patternlist children are handled in document order, all
						// into Form1panel.
						if (typ != null && typ.Value == "additional-calculator") {
                            // ***************
                            //ADDITIONAL 
                            foreach(XmlNode field1 in section) {
                                if (field1.Name == "field") {

                                    XmlNode typ1 = field1.Attributes.GetNamedItem("data");
                                    if (typ1 != null && typ1.Value == "kandydaci") {
                                        foreach(XmlNode fields in field1) {
                                            if (fields.Name == "name") {
                                                xx = 10;
                                                Label la = new Label();
                                                // This name row also requires an lp attribute on the
                                                // field. The label takes Form2panel's width as both
                                                // its minimum and maximum, so it fills a whole row,
                                                // then moves the cursor by its height plus 30 px.
                                                la.Text = fields.ParentNode.Attributes.GetNamedItem("lp").Value + " " + fields.InnerText;
                                                la.AutoSize = true;
                                                la.MaximumSize = new Size(Form2panel.Width, 0);
                                                la.MinimumSize = new Size(Form2panel.Width, 0);
                                                la.Font = new Font(myfont, 9 );
                                                la.Location = new Point(xx, yy);
                                                Form1panel.Controls.Add(la);
                                                yy = yy + la.Size.Height + 30;
                                            }

                                            // A note child of the field shows its text after an
                                            // "Uwaga" label.
                                            if (fields.Name == "note") {
                                                xx = 10;

                                                Label la2 = new Label();
                                                la2.Text = "Uwaga";
                                                la2.AutoSize = true;
                                                la2.MaximumSize = new Size(100, 0);
                                                la2.Font = new Font(myfont, 9, FontStyle.Bold);
                                                la2.Location = new Point(xx, yy);
                                                Form2panel.Controls.Add(la2);
                                                xx += la2.Width + 5;
                                                // la2 is first added to Form2panel and then to
                                                // Form1panel. A WinForms control has only one
                                                // parent, so the second Add moves it, and it is
                                                // shown in Form1panel beside the note text.
                                                Form1panel.Controls.Add(la2);

                                                Label la = new Label();
                                                la.Text = fields.InnerText;
                                                la.AutoSize = true;
                                                // The note text here wraps at a fixed 700 px rather
                                                // than at a width taken from a panel.
                                                la.MaximumSize = new Size(700, 0);
                                                la.Font = new Font(myfont, 9, FontStyle.Regular);
                                                la.Location = new Point(xx, yy);
                                                Form1panel.Controls.Add(la);
                                                yy = yy + la.Height + 25;
                                            }

                                            // patternrows makes one row per child of /listy.
                                            // readPatternCandidate turns the pattern element into
                                            // a list of Field descriptions, and each Field is
                                            // applied to every candidate line. A Field's status
                                            // decides whether the line becomes a visible row with
                                            // a vote box or only an XML placeholder.
                                            if (fields.Name == "patternrows") {

                                                List<Field> listaPola = new List<Field>();
                                                listaPola = readPatternCandidate(fields,listaPola);
                                                // ii2 numbers visible candidates from 1 and fills
                                                // the X in box names. kandQ counts every line, shown
                                                // or not, and numbers the placeholders. candidateId
                                                // is declared outside the line loop, so a value set
                                                // for one line stays until it is cleared.
                                                int ii2 = 1;
                                                string candidateId = "" ;
                                                int kandQ=0;

                                                foreach(XmlNode linie in cand) {
                                                    kandQ++;
                                                    Label la = new Label();
                                                    TextBox te = new TextBox();
                                                    // wyswietlMain ends up holding the status of the
                                                    // last Field applied to the line, and only that
                                                    // status decides whether ii2 moves on. A pattern
                                                    // with no Fields keeps "A", so every line then
                                                    // advances ii2 without producing a row.
                                                    string wyswietlMain = "A";
                                                    for (int pp=0;pp<listaPola.Count;pp++) {

                                                        string wyswietl = "";
                                                        // Each Field key is read either from the line's
                                                        // first child or from the line itself. A key without
                                                        // "parent:" is unchanged by Replace and is looked up
                                                        // on linie.FirstChild. A key such as parent:abc is
                                                        // looked up as abc on linie. A missing attribute
                                                        // means status "A", so unmarked candidates are
                                                        // shown. The line must have an element as its first
                                                        // child, because FirstChild.Attributes is read
                                                        // directly.
                                                        if (listaPola[pp].getStatus() == listaPola[pp].getStatus().Replace("parent:","") ) {
                                                            if (linie.FirstChild.Attributes.GetNamedItem(listaPola[pp].getStatus()) != null) {
                                                                wyswietl = linie.FirstChild.Attributes.GetNamedItem(listaPola[pp].getStatus()).Value ;
                                                            } else {
                                                                wyswietl = "A" ;
                                                            }
                                                        } else {			
                                                            string parent = listaPola[pp].getStatus().Replace("parent:","");
                                                            if (linie.Attributes.GetNamedItem(parent) != null) {
                                                                wyswietl = linie.Attributes.GetNamedItem(parent).Value ;
                                                            } else {
                                                                wyswietl = "A" ;
                                                            }	
                                                        }
                                                        wyswietlMain = wyswietl;

                                                        // Status "A" builds a visible row. The name parts,
                                                        // committee, list and sex values are read with the
                                                        // same first-child-or-parent rule, and each stays
                                                        // empty when its attribute is missing.
                                                        if (wyswietl == "A") {
                                                            string Imie_1="";
                                                            string Imie_2="";
                                                            string Nazwisko="";
                                                            string Komitet="";
                                                            string PlecTxt="";
                                                            string ListaTxt="";
                                                            string Display = "";

                                                            if (listaPola[pp].getDisplay() == listaPola[pp].getDisplay().Replace("parent:","")) {
                                                                if (linie.FirstChild.Attributes.GetNamedItem(listaPola[pp].getDisplay()) != null) {


                                                                    Display = linie.FirstChild.Attributes.GetNamedItem(listaPola[pp].getDisplay()).Value ;
                                                                }
                                                            } else {
                                                                string parent = listaPola[pp].getDisplay().Replace("parent:","");
                                                                if (linie.Attributes.GetNamedItem(parent) != null) {
                                                                    Display = linie.Attributes.GetNamedItem(parent).Value ;
                                                                }
                                                            }

                                                            // The candidate id read here belongs to the vote box
                                                            // created further down in this branch. It is linked
                                                            // to that box's name in candidatesRule.
                                                            if (listaPola[pp].getIdCandidate() == listaPola[pp].getIdCandidate().Replace("parent:","")) {
                                                                if (linie.FirstChild.Attributes.GetNamedItem(listaPola[pp].getIdCandidate()) != null) {
                                                                    candidateId = linie.FirstChild.Attributes.GetNamedItem(listaPola[pp].getIdCandidate()).Value ;
                                                                }
                                                            } else {
                                                                string parent = listaPola[pp].getIdCandidate().Replace("parent:","");
                                                                if (linie.Attributes.GetNamedItem(parent) != null) {
                                                                    candidateId = linie.Attributes.GetNamedItem(parent).Value ;
                                                                }
                                                            }
														

                                                            if (listaPola[pp].getImie2() == listaPola[pp].getImie2().Replace("parent:","")) {
                                                                if (linie.FirstChild.Attributes.GetNamedItem(listaPola[pp].getImie2()) != null) {
                                                                    Imie_2 =linie.FirstChild.Attributes.GetNamedItem(listaPola[pp].getImie2()).Value ;
                                                                }
                                                            } else {
                                                                string parent = listaPola[pp].getImie2().Replace("parent:","");
                                                                if (linie.Attributes.GetNamedItem(parent) != null) {
                                                                    Imie_2 = linie.Attributes.GetNamedItem(parent).Value ;
                                                                }
                                                            }
														
                                                            if (listaPola[pp].getImie1() == listaPola[pp].getImie1().Replace("parent:","")) {
                                                                if (linie.FirstChild.Attributes.GetNamedItem(listaPola[pp].getImie1()) != null) {
                                                                    Imie_1 = linie.FirstChild.Attributes.GetNamedItem(listaPola[pp].getImie1()).Value ;
                                                                }
                                                            } else {
                                                                string parent = listaPola[pp].getImie1().Replace("parent:","");
                                                                if (linie.Attributes.GetNamedItem(parent) != null) {
                                                                    Imie_1 = linie.Attributes.GetNamedItem(parent).Value ;
                                                                }
                                                            }
														
                                                            if (listaPola[pp].getNazwisko() == listaPola[pp].getNazwisko().Replace("parent:","")) {
                                                                if (linie.FirstChild.Attributes.GetNamedItem(listaPola[pp].getNazwisko()) != null) {
                                                                    Nazwisko = linie.FirstChild.Attributes.GetNamedItem(listaPola[pp].getNazwisko()).Value ;
                                                                }
                                                            } else {
                                                                string parent = listaPola[pp].getNazwisko().Replace("parent:","");
                                                                if (linie.Attributes.GetNamedItem(parent) != null) {
                                                                    Nazwisko = linie.Attributes.GetNamedItem(parent).Value ;
                                                                }
                                                            }

                                                            if (listaPola[pp].getKomitet() == listaPola[pp].getKomitet().Replace("parent:","")) {
                                                                if (linie.FirstChild.Attributes.GetNamedItem(listaPola[pp].getKomitet()) != null) {
                                                                    Komitet = linie.FirstChild.Attributes.GetNamedItem(listaPola[pp].getKomitet()).Value ;
                                                                }
                                                            } else {
                                                                string parent = listaPola[pp].getKomitet().Replace("parent:","");
                                                                if (linie.Attributes.GetNamedItem(parent) != null) {
                                                                    Komitet = linie.Attributes.GetNamedItem(parent).Value ;
                                                                }
                                                            }
                                                            string Komitetlist = "";
                                                            if (listaPola[pp].getLista() == listaPola[pp].getLista().Replace("parent:","")) {
                                                                if (linie.FirstChild.Attributes.GetNamedItem(listaPola[pp].getLista()) != null) {
                                                                    Komitetlist = linie.FirstChild.Attributes.GetNamedItem(listaPola[pp].getLista()).Value ;
                                                                }
                                                            } else {
                                                                string parent = listaPola[pp].getLista().Replace("parent:","");
                                                                if (linie.Attributes.GetNamedItem(parent) != null) {
                                                                    Komitetlist = linie.Attributes.GetNamedItem(parent).Value ;
                                                                }
                                                            }
                                                            // The list text is the Field's getName3 prefix
                                                            // followed by the list value. It is left out
                                                            // entirely when the line has no list value.
                                                            if (Komitetlist != "") {
                                                                ListaTxt = listaPola[pp].getName3() + Komitetlist ;
                                                            }
                                                            // The sex value selects getName2 when it is M or m,
                                                            // and getName2v2 for any other value. When the
                                                            // attribute is missing, PlecTxt stays empty.
                                                            if (listaPola[pp].getPlec() == listaPola[pp].getPlec().Replace("parent:","")) {
                                                                if (linie.FirstChild.Attributes.GetNamedItem(listaPola[pp].getPlec()) != null) {
                                                                    if (linie.FirstChild.Attributes.GetNamedItem(listaPola[pp].getPlec()).Value.ToUpper() == "M") {
                                                                        PlecTxt = listaPola[pp].getName2();
                                                                    } else {
                                                                        PlecTxt= listaPola[pp].getName2v2();
                                                                    }
                                                                }
                                                            } else {
                                                                string parent = listaPola[pp].getPlec().Replace("parent:","");
                                                                if (linie.Attributes.GetNamedItem(parent) != null) {
                                                                    if (linie.Attributes.GetNamedItem(parent).Value.ToUpper() == "M"){
                                                                        PlecTxt = listaPola[pp].getName2();
                                                                    } else {
                                                                        PlecTxt= listaPola[pp].getName2v2();
                                                                    }
                                                                }
                                                            }
															
                                                            // The label text joins name1, surname, both first
                                                            // names, sex text and committee with single spaces,
                                                            // then appends ListaTxt with no separator. Empty
                                                            // parts keep their spaces: with name1 "1." and only
                                                            // the surname "Abc" set, the text is "1. Abc"
                                                            // followed by four spaces.
                                                            string ima = listaPola[pp].getName1() + " " + Nazwisko + " " + Imie_1 + " " + Imie_2 + " " + PlecTxt + " " + Komitet + ListaTxt;
   
                                                            // A text Field with an empty save name creates the
                                                            // label and moves xx to the box column, but it does
                                                            // not advance yy. The row step comes from the number
                                                            // Field that follows it, so a pattern needs a number
                                                            // Field after the text one for rows to stack.
                                                            if (listaPola[pp].getDataType() == "text" && listaPola[pp].getSave() == "") {
                                                                xx = 10;
                                                                la.Text = ima;
                                                                la.AutoSize = true;
                                                                la.MaximumSize =  new Size(x_sum - saveWidth, 0);
                                                                la.Font = new Font(myfont, 9);
                                                                la.Location = new Point(xx, yy);
                                                                xx = (x_sum - 95);
                                                                Form1panel.Controls.Add(la);
                                                            }

                                                            //Glosy
                                                            if (listaPola[pp].getDataType() == "number" && listaPola[pp].getSave() != "") {

                                                                te.Size = new Size(85, 20);
                                                                // Every X in the save pattern is replaced with the
                                                                // visible-candidate number. With pattern gX and ii2
                                                                // equal to 3 the box is named g3. Any other capital
                                                                // X in the pattern is replaced too.
                                                                te.Name = listaPola[pp].getSave().Replace("X", ii2.ToString());
                                                                te.Location = new Point(xx, yy);
                                                                te.Validated  += number_Validated;
                                                                te.MouseClick += Control_S1_MouseClick;
                                                                te.LostFocus += LostFocus;
                                                                try {
                                                                    typeValidation.Add(te.Name,"number");
                                                                } catch (System.ArgumentException) { };

                                                                // Here the saved value is restored unconditionally,
                                                                // because these boxes carry no enabled rule.
                                                                XmlNode exists = save.SelectSingleNode(saveType + "/" + te.Name);
                                                                if(exists != null) {
                                                                    te.Text = exists.InnerText; //save
                                                                }

                                                                // A Field whose display value is false, in any case,
                                                                // still gets a named box. That box is registered for
                                                                // type, range and candidate id, but it is never
                                                                // placed on the panel.
                                                                if (!(listaPola[pp].getDisplay().ToLower() == "false") ) {
                                                                    Form1panel.Controls.Add(te);
                                                                }
                                                                if (la.Height > 20) {
                                                                    yy = yy + la.Height + 5;
                                                                } else {
                                                                    yy = yy + 25;
                                                                }

                                                                // Anything thrown by getRange or Add is ignored, so
                                                                // the box simply ends up without a new range entry.
                                                                try {
                                                                    range.Add(te.Name,listaPola[pp].getRange(te.Name));
                                                                } catch (System.Exception) { }
                                                                // candidatesRule maps each vote box name to its
                                                                // candidate id. candidateId is then cleared, so the id
                                                                // cannot carry over to the next line.
                                                                candidatesRule[te.Name] = candidateId;
                                                                candidateId = "";

                                                                

                                                            }
                                                        }

                                                        // Status "S" creates no control. The candidate id is
                                                        // read, and for a number Field with a save pattern
                                                        // an element named from the pattern is appended to
                                                        // xmlKandydaci. That element carries the id in
                                                        // id_kand and the text X.
                                                        if (wyswietl == "S") {
                                                            if (listaPola[pp].getIdCandidate() == listaPola[pp].getIdCandidate().Replace("parent:","")) {
                                                                if (linie.FirstChild.Attributes.GetNamedItem(listaPola[pp].getIdCandidate()) != null) {
                                                                    candidateId = linie.FirstChild.Attributes.GetNamedItem(listaPola[pp].getIdCandidate()).Value ;
                                                                }
                                                            } else {
                                                                string parent = listaPola[pp].getIdCandidate().Replace("parent:","");
                                                                if (linie.Attributes.GetNamedItem(parent) != null) {
                                                                    candidateId = linie.Attributes.GetNamedItem(parent).Value ;
                                                                }
                                                            }

                                                            if (listaPola[pp].getDataType() == "number" && listaPola[pp].getSave() != "") {
                                                                // Placeholders use kandQ, the count of all lines so
                                                                // far, not ii2. For lines A, S, A the two boxes get
                                                                // X = 1 and X = 2, the S line's placeholder gets S2,
                                                                // and countcandidatesoflist receives {0, 2}.
                                                                string f = listaPola[pp].getSave().Replace("X","S"+kandQ);

                                                                // The pattern and the id are inserted as they are,
                                                                // without XML escaping. They must therefore already
                                                                // be valid as an element name and as an attribute
                                                                // value.
                                                                xmlKandydaci = xmlKandydaci + "<"+f+" id_kand=\""+candidateId+"\">X</"+f+">";
                                                                candidateId = "";
                                                            }
                                                        }
                                                    }
                                                    if (wyswietlMain == "A") {
                                                        ii2++;
                                                    }
                                                }
                                                // The pair stores 0 where a list number would go,
                                                // and the count of visible candidates, ii2 - 1.
                                                countcandidatesoflist.Add(new int[2]{0,ii2-1});
                                            }

                                            // patternrow adds fixed rows that do not depend on
                                            // candidate data. Each Field whose needImportData is
                                            // false gets a label from getName1 and a number box
                                            // named exactly getSave(), with no placeholder
                                            // replaced. Fields that need import data are skipped.
                                            if (fields.Name == "patternrow") {
                                                List<Field> listaPola = new List<Field>();
                                                listaPola = readPatternCandidate(fields,listaPola);
                                                for (int pp=0;pp<listaPola.Count;pp++) {
                                                    if (listaPola[pp].needImportData() == false) {
                                                        xx = 10;
                                                        Label la = new Label();
                                                        la.Text = listaPola[pp].getName1();
                                                        la.AutoSize = true;
                                                        la.MaximumSize =  new Size(x_sum - saveWidth, 0);
                                                        la.Font = new Font(myfont, 9);
                                                        la.Location = new Point(xx, yy);
                                                        xx = (x_sum - 95);
                                                        Form1panel.Controls.Add(la);

                                                        TextBox te = new TextBox();
                                                        te.Size = new Size(85, 20);
                                                        te.Name = listaPola[pp].getSave();
                                                        te.Location = new Point(xx, yy);
                                                        te.MouseClick += Control_S1_MouseClick;
                                                        te.LostFocus += LostFocus;
                                                        te.Validated  += number_Validated;

                                                        XmlNode exists = save.SelectSingleNode(saveType + "/" + te.Name);
                                                        if(exists != null) {
                                                            te.Text = exists.InnerText;
                                                        }																						

                                                        try {
                                                            typeValidation.Add(te.Name,"number");
                                                        } catch (System.ArgumentException) { };
                                                        // These boxes are always added; display is not
                                                        // checked for fixed rows.
                                                        Form1panel.Controls.Add(te);

                                                        if (la.Height > 20) {
                                                            yy = yy + la.Height + 5;
                                                        } else {
                                                            yy = yy + 25;
                                                        }
                                                        // This range Add has no try block, unlike the ones
                                                        // in the candidate branches. Whatever it throws
                                                        // propagates past this method's two catch clauses.
                                                        range.Add(te.Name,listaPola[pp].getRange(te.Name) );
                                                    }
                                                }
                                            }

                                            if (fields.Name =="patternlist"){

                                                // nr is the list number put in place of "Y" in save
                                                // names. It moves on after each list with status "R"
                                                // or "U".
                                                int nr=1;
                                                // ii2 is reset to 1 at every patternrows inside a
                                                // list, so visible candidates are numbered per list.
                                                int ii2 = 1;
                                            
                                                foreach(XmlNode linie in cand){
                                                    // Only lines whose lista_status is R or U are
                                                    // processed. Any other or missing status skips the
                                                    // line without moving nr.
                                                    XmlNode listStatus = linie.Attributes.GetNamedItem("lista_status");

                                                    // An R list is drawn by applying each child of the
                                                    // patternlist element to this line in order. title
                                                    // children become headings, patternrow children
                                                    // become fixed rows and patternrows children become
                                                    // candidate rows.
                                                    if (listStatus != null && listStatus.Value=="R") {
                                                        foreach(XmlNode title in fields){

                                                            if ( title.Name == "title") {
                                                                // Titles start at x = 0 rather than 10; their 10 px
                                                                // left padding brings the text back in line with the
                                                                // other rows.
                                                                xx = 0;
                                                                XmlNode bold = title.Attributes.GetNamedItem("bold") ;
                                                                XmlNode nrList = title.Attributes.GetNamedItem("nr") ;
                                                                // The title's komitet and lista attributes name
                                                                // attributes of the list line whose values are
                                                                // shown. A missing name, a missing attribute or an
                                                                // empty value leaves that part empty.
                                                                XmlNode Komitet = title.Attributes.GetNamedItem("komitet");
                                                                XmlNode List = title.Attributes.GetNamedItem("lista");
                                                                string ima = "";
                                                                if(Komitet != null) {
                                                                    XmlNode lis = linie.Attributes.GetNamedItem(Komitet.Value);
                                                                    if (lis != null) {
                                                                        if (lis.Value != "") {
                                                                            ima = lis.Value;
                                                                        }
                                                                    }
                                                                }
                                                                string Listnumb = "";
                                                                if(List != null) {
                                                                    XmlNode lis = linie.Attributes.GetNamedItem(List.Value);
                                                                    if (lis != null) {
                                                                        if (lis.Value != "") {
                                                                            Listnumb = lis.Value;
                                                                        }
                                                                    }
                                                                }
                            
                                                                // With an nr attribute, the text is that attribute's
                                                                // own value, the list number, the title text and the
                                                                // committee name, with the last two joined without a
                                                                // space. For nr "1", list "5", title "List " and
                                                                // committee "ABC" this gives "1 5 List ABC". Without
                                                                // nr, only the title text is shown.
                                                                if (nrList != null) {
                                                                    ima = nrList.Value+ " " + Listnumb +" " +title.InnerText+ ima;
                                                                } else {
                                                                    ima = title.InnerText;
                                                                }
                                                                Label la = new Label();
                                                                la.Text = ima;
                                                                la.AutoSize = true;
                                                                la.MaximumSize =  new Size(Form1panel.Size.Width, 0);
                                                                la.Font = new Font(myfont, 10 );
                                                                la.Padding = new System.Windows.Forms.Padding(10,0,10,0);
                                                                // Bold is applied only for the exact value true.
                                                                if (bold !=null ){
			    
                                                                    if (bold.Value == "true") {
                                                                        la.Font = new Font(myfont, 10 ,FontStyle.Bold); 
                                                                    }
                                                                }

                                                                la.Location = new Point(xx, yy);
                                                                Form1panel.Controls.Add(la);
                                                                // A list heading moves the cursor by its height plus
                                                                // 30 px before that list's rows.
                                                                yy = yy + la.Size.Height + 30;
                                                            }
			 
                                                            // Fixed rows inside a list work like the patternrow
                                                            // case, but every Y in the save name is replaced
                                                            // with nr, so one pattern gives one box per list.
                                                            // With pattern tY, the second counted list gets t2.
                                                            // Layout widths here come from Form2panel rather
                                                            // than x_sum, while the controls still go into
                                                            // Form1panel.
                                                            if (title.Name == "patternrow") {

                                                                List<Field> listaPola = new List<Field>();
                                                                listaPola = readPatternCandidate(title,listaPola);
                                                                for (int pp=0;pp<listaPola.Count;pp++) {
                                                                    if (listaPola[pp].needImportData() == false) {

                                                                        xx = 10;
                                                                        Label la = new Label();
                                                                        la.Text = listaPola[pp].getName1();
                                                                        la.AutoSize = true;
                                                                        la.MaximumSize =  new Size(Form2panel.Width - saveWidth, 0);
                                                                        la.Font = new Font(myfont, 9);
                                                                        la.Location = new Point(xx, yy);
                                                                        xx = (Form2panel.Width  - 95);
                                                                        Form1panel.Controls.Add(la);

                                                                        TextBox te = new TextBox();
                                                                        te.Size = new Size(85, 20);
                                                                        te.Name = listaPola[pp].getSave().Replace("Y",nr.ToString());
                                                                        te.MouseClick += Control_S1_MouseClick;
                                                                        te.LostFocus += LostFocus;

                                                                        XmlNode exists = save.SelectSingleNode(saveType + "/" + te.Name);
                                                                        if(exists != null) {
                                                                            te.Text = exists.InnerText;
                                                                        }																														
																						
                                                                        te.Location = new Point(xx, yy);
                                                                        te.Validated  += number_Validated;
                                                                        // Each registration here, including adding the box
                                                                        // to the panel, sits in a try that ignores any
                                                                        // exception. A failure for one row leaves that row
                                                                        // partly registered, and building goes on.
                                                                        try {
                                                                            typeValidation.Add(te.Name,"number");
                                                                        } catch (System.Exception) { };
                                                                        try {
                                                                            Form1panel.Controls.Add(te);
                                                                        } catch (System.Exception) { }
                                                                        if (la.Height > 20) {
                                                                            yy = yy + la.Height + 5;
                                                                        } else {
                                                                            yy = yy + 25;
                                                                        }
                                                                        try {
                                                                            range.Add(te.Name,listaPola[pp].getRange(te.Name) );
                                                                        } catch (System.Exception) { }
                                                                    }

                                                                }
                                                            }
                         
                                                            // Candidate rows of a list read the list line's own
                                                            // children by index, one candidate per child. Here
                                                            // the parent: rule refers to the list line, not to
                                                            // /listy.
                                                            if (title.Name =="patternrows") {
                                                                List<Field> listaPola = new List<Field>();
                                                                listaPola = readPatternCandidate(title,listaPola);
                                                                ii2=1;
                                                                // Every child of the list line is treated as a
                                                                // candidate, so each must be an element. Attributes
                                                                // is null for text or comment nodes, and reading
                                                                // from it throws.
                                                                for (int pp1=0;pp1<linie.ChildNodes.Count;pp1++) {

                                                                    // Unlike the flat patternrows case, candidateId is
                                                                    // declared per child, so it starts empty for each
                                                                    // candidate.
                                                                    string candidateId = "" ;

                                                                    Label la = new Label();
                                                                    TextBox te = new TextBox();

                                                                    string wyswietlMain = "A";
                                                                    for (int pp=0;pp<listaPola.Count;pp++) {

                                                                        string wyswietl = "";
                                                                        if (listaPola[pp].getStatus() == listaPola[pp].getStatus().Replace("parent:","") ) {
                                                                            if (linie.ChildNodes[pp1].Attributes.GetNamedItem(listaPola[pp].getStatus()) != null) {
                                                                                wyswietl = linie.ChildNodes[pp1].Attributes.GetNamedItem(listaPola[pp].getStatus()).Value ;
                                                                            } else {
                                                                                wyswietl = "A";
                                                                            }
                                                                        } else {
                                                                            string parent = listaPola[pp].getStatus().Replace("parent:","");
                                                                            if (linie.Attributes.GetNamedItem(parent) != null) {
                                                                                wyswietl = linie.Attributes.GetNamedItem(parent).Value ;
                                                                            } else {
                                                                                wyswietl = "A";
                                                                            }
                                                                        }
                                                                        wyswietlMain = wyswietl;
                                                                        if (wyswietl == "A") {

                                                                            string Imie_1="";
                                                                            string Imie_2="";
                                                                            string Nazwisko="";
                                                                            string Komitet="";
                                                                            string PlecTxt="";
                                                                            string Display = "";

                                                                            if (listaPola[pp].getDisplay() == listaPola[pp].getDisplay().Replace("parent:","")) {
                                                                                if (linie.ChildNodes[pp1].Attributes.GetNamedItem(listaPola[pp].getDisplay()) != null) {
                                                                                    Display = linie.ChildNodes[pp1].Attributes.GetNamedItem(listaPola[pp].getDisplay()).Value ;
                                                                                }
                                                                            } else {
                                                                                string parent = listaPola[pp].getDisplay().Replace("parent:","");
                                                                                if (linie.Attributes.GetNamedItem(parent) != null) {
                                                                                    Display = linie.Attributes.GetNamedItem(parent).Value ;
                                                                                }
                                                                            }
															

                                                                            if (listaPola[pp].getIdCandidate() == listaPola[pp].getIdCandidate().Replace("parent:","")) {
                                                                                if (linie.ChildNodes[pp1].Attributes.GetNamedItem(listaPola[pp].getIdCandidate()) != null) {
                                                                                    candidateId = linie.ChildNodes[pp1].Attributes.GetNamedItem(listaPola[pp].getIdCandidate()).Value ;
                                                                                }
                                                                            } else {
                                                                                string parent = listaPola[pp].getIdCandidate().Replace("parent:","");
                                                                                if (linie.Attributes.GetNamedItem(parent) != null) {
                                                                                    candidateId = linie.Attributes.GetNamedItem(parent).Value ;
                                                                                }
                                                                            }

                                                                            if (listaPola[pp].getImie2() == listaPola[pp].getImie2().Replace("parent:","")) {
                                                                                if (linie.ChildNodes[pp1].Attributes.GetNamedItem(listaPola[pp].getImie2()) != null) {
                                                                                    Imie_2 =linie.ChildNodes[pp1].Attributes.GetNamedItem(listaPola[pp].getImie2()).Value ;
                                                                                }
                                                                            } else {
                                                                                string parent = listaPola[pp].getImie2().Replace("parent:","");
                                                                                if (linie.Attributes.GetNamedItem(parent) != null) {
                                                                                    Imie_2 = linie.Attributes.GetNamedItem(parent).Value ;
                                                                                }
                                                                            }
                                                                            if (listaPola[pp].getImie1() == listaPola[pp].getImie1().Replace("parent:","")) {
                                                                                if (linie.ChildNodes[pp1].Attributes.GetNamedItem(listaPola[pp].getImie1()) != null) {
                                                                                    Imie_1 = linie.ChildNodes[pp1].Attributes.GetNamedItem(listaPola[pp].getImie1()).Value ;
                                                                                }
                                                                            } else {
                                                                                string parent = listaPola[pp].getImie1().Replace("parent:","");
                                                                                if (linie.Attributes.GetNamedItem(parent) != null) {
                                                                                    Imie_1 = linie.Attributes.GetNamedItem(parent).Value ;
                                                                                }
                                                                            }
                                                                            if (listaPola[pp].getNazwisko() == listaPola[pp].getNazwisko().Replace("parent:","")) {
                                                                                if (linie.ChildNodes[pp1].Attributes.GetNamedItem(listaPola[pp].getNazwisko()) != null) {
                                                                                    Nazwisko = linie.ChildNodes[pp1].Attributes.GetNamedItem(listaPola[pp].getNazwisko()).Value ;
                                                                                }
                                                                            } else {
                                                                                string parent = listaPola[pp].getNazwisko().Replace("parent:","");
                                                                                if (linie.Attributes.GetNamedItem(parent) != null) {
                                                                                    Nazwisko = linie.Attributes.GetNamedItem(parent).Value ;
                                                                                }
                                                                            }

                                                                            if (listaPola[pp].getKomitet() == listaPola[pp].getKomitet().Replace("parent:","")) {
                                                                                if (linie.ChildNodes[pp1].Attributes.GetNamedItem(listaPola[pp].getKomitet()) != null) {
                                                                                    Komitet = linie.ChildNodes[pp1].Attributes.GetNamedItem(listaPola[pp].getKomitet()).Value ;
                                                                                }
                                                                            } else {
                                                                                string parent = listaPola[pp].getKomitet().Replace("parent:","");
                                                                                if (linie.Attributes.GetNamedItem(parent) != null) {
                                                                                    Komitet = linie.Attributes.GetNamedItem(parent).Value ;
                                                                                }
                                                                            }

                                                                            if (listaPola[pp].getPlec() == listaPola[pp].getPlec().Replace("parent:","")) {
                                                                                if (linie.ChildNodes[pp1].Attributes.GetNamedItem(listaPola[pp].getPlec()) != null) {
                                                                                    if (linie.ChildNodes[pp1].Attributes.GetNamedItem(listaPola[pp].getPlec()).Value.ToUpper() == "M") {
                                                                                        PlecTxt = listaPola[pp].getName2();
                                                                                    } else {
                                                                                        PlecTxt = listaPola[pp].getName2v2();
                                                                                    }
                                                                                }
                                                                            } else {
                                                                                string parent = listaPola[pp].getPlec().Replace("parent:","");
                                                                                if (linie.Attributes.GetNamedItem(parent) != null) {
                                                                                    if (linie.Attributes.GetNamedItem(parent).Value.ToUpper() == "M" ){
                                                                                        PlecTxt = listaPola[pp].getName2();
                                                                                    } else {
                                                                                        PlecTxt = listaPola[pp].getName2v2();
                                                                                    }
                                                                                }
                                                                            }
															

                                                                            // Candidate labels inside a list have no list part;
                                                                            // the text ends with the committee value.
                                                                            string ima = listaPola[pp].getName1() + " " + Nazwisko + " " + Imie_1 + " " + Imie_2 + " " + PlecTxt + " " + Komitet;
   
                                                                            if (listaPola[pp].getDataType() == "text" && listaPola[pp].getSave() == "") {
                                                                                xx = 10;
                                                                                la.Text = ima;
                                                                                la.AutoSize = true;
                                                                                la.MaximumSize =  new Size(Form2panel.Width - saveWidth, 0);
                                                                                la.Font = new Font(myfont, 9);
                                                                                la.Location = new Point(xx, yy);
                                                                                xx = (Form2panel.Width  - 95);
                                                                                Form1panel.Controls.Add(la);
                                                                            }

                                                                            //Glosy
                                                                            if (listaPola[pp].getDataType() == "number" && listaPola[pp].getSave() != "") {
                                                                                te.Size = new Size(85, 20);
                                                                                // X is replaced first with the visible-candidate
                                                                                // number within this list, then Y with nr. With
                                                                                // pattern vX_Y, the third shown candidate of list 2
                                                                                // becomes v3_2.
                                                                                te.Name = listaPola[pp].getSave().Replace("X",ii2.ToString()).Replace("Y",nr.ToString());
                                                                                XmlNode exists = save.SelectSingleNode(saveType + "/" + te.Name);
                                                                                if(exists != null) {
                                                                                    te.Text = exists.InnerText;
                                                                                }																				
                                                                                te.Location = new Point(xx, yy);
																							
                                                                                te.MouseClick += Control_S1_MouseClick;
                                                                                te.LostFocus += LostFocus;
                                                                                te.Validated  += number_Validated;


                                                                                try {
                                                                                    typeValidation.Add(te.Name,"number");
                                                                                } catch (System.Exception) { };
                                                                                // As in the flat case, display false keeps the box
                                                                                // registered but leaves it off the panel.
                                                                                if (!(listaPola[pp].getDisplay().ToLower() == "false")) {
                                                                                    try {
                                                                                        Form1panel.Controls.Add(te);
                                                                                    } catch (System.Exception) { }
                                                                                }
                                                                                if (la.Height > 20) {
                                                                                    yy = yy + la.Height + 5;
                                                                                } else {
                                                                                    yy = yy + 25;
                                                                                }
                                                                                try {
                                                                                    range.Add(te.Name,listaPola[pp].getRange(te.Name) );
                                                                                } catch (System.Exception) { }
                                                                                candidatesRule[te.Name] = candidateId;
                                                                                candidateId = "";
                                                                            }
                                                                        }
                                                                        if (wyswietl == "S") {
                                                                            if (listaPola[pp].getIdCandidate() == listaPola[pp].getIdCandidate().Replace("parent:","")) {
                                                                                if (linie.ChildNodes[pp1].Attributes.GetNamedItem(listaPola[pp].getIdCandidate()) != null) {
                                                                                    candidateId = linie.ChildNodes[pp1].Attributes.GetNamedItem(listaPola[pp].getIdCandidate()).Value ;
                                                                                }
                                                                            } else {
                                                                                string parent = listaPola[pp].getIdCandidate().Replace("parent:","");
                                                                                if (linie.Attributes.GetNamedItem(parent) != null) {
                                                                                    candidateId = linie.Attributes.GetNamedItem(parent).Value ;
                                                                                }
                                                                            }

                                                                            if (listaPola[pp].getDataType() == "number" && listaPola[pp].getSave() != "") {
                                                                                // Placeholders inside a list use the zero-based
                                                                                // child index pp1 rather than a running count. The
                                                                                // third child of list 2 with pattern vX_Y gives
                                                                                // vS2_2, whereas the flat case counts lines from 1.
                                                                                string f = listaPola[pp].getSave().Replace("X","S"+pp1).Replace("Y",nr.ToString());

                                                                                f = "<"+f+" id_kand=\""+candidateId+"\">X</"+f+">";
                                                                        
                                                                                xmlKandydaci = xmlKandydaci + f;
                                        
                                                                        
                                                                                candidateId = "";
                                                                            }
                                                                        }
                                                                    }
                                                                    if (wyswietlMain == "A") {
                                                                        ii2++;
                                                                    }
                                                                }
                                                                // Each patternrows in an R list adds the pair {nr,
                                                                // number of visible candidates} to
                                                                // countcandidatesoflist.
                                                                countcandidatesoflist.Add(new int[2]{nr,ii2-1});
                                                            }
                                                        }
                                                        // The extra 30 px gap is only for "R" lists; nr
                                                        // also moves on after a "U" list, below.
                                                        nr++;
                                                        yy = yy + 30;
                                                    }
                                                
		    
                                                    // "U" lists build no visible controls. Their
                                                    // placeholders use the current nr, which then
                                                    // moves on, so the next "R" list gets its own Y.
                                                    if (listStatus!=null && listStatus.Value=="U") {
                                                        // In a U list, title children are ignored.
                                                        // patternrow Fields and patternrows candidates only
                                                        // append text to xmlKandydaci.
                                                        foreach(XmlNode title in fields) {
                                                            if (title.Name == "patternrow") {
                                                                List<Field> listaPola = new List<Field>();
                                                                listaPola = readPatternCandidate(title,listaPola);
                                                                for (int pp=0;pp<listaPola.Count;pp++) {
                                                                    if (listaPola[pp].needImportData() == false) {

                                                                        // A fixed-row placeholder has Y replaced with nr.
                                                                        // Unlike candidate placeholders, it carries no
                                                                        // id_kand attribute.
                                                                        string nz = listaPola[pp].getSave().Replace("Y",nr.ToString());

                                                                        xmlKandydaci = xmlKandydaci + "<"+nz+">X</"+nz+">";
                                                                    }
                                                                }
                                                            }
                         
                                                            if (title.Name =="patternrows") {
                                                                List<Field> listaPola = new List<Field>();
                                                                listaPola = readPatternCandidate(title,listaPola);
                                                                ii2=1;
                                                                // Candidates are read here with the same rules as in
                                                                // an R list, and ii2 is still counted.
                                                                // countcandidatesoflist gets no entry for a U list,
                                                                // however.
                                                                for (int pp1=0;pp1<linie.ChildNodes.Count;pp1++) {

                                                                    string candidateId = "" ;

                                                                    Label la = new Label();
                                                                    TextBox te = new TextBox();

                                                                    string wyswietlMain = "A";
                                                                    for (int pp=0;pp<listaPola.Count;pp++) {

                                                                        string wyswietl = "";

                                                                        if (listaPola[pp].getStatus() == listaPola[pp].getStatus().Replace("parent:","") ) {
                                                                            if (linie.ChildNodes[pp1].Attributes.GetNamedItem(listaPola[pp].getStatus()) != null) {
                                                                                wyswietl = linie.ChildNodes[pp1].Attributes.GetNamedItem(listaPola[pp].getStatus()).Value ;
                                                                            } else {
                                                                                wyswietl = "A" ;
                                                                            }
                                                                        } else {
                                                                            string parent = listaPola[pp].getStatus().Replace("parent:","");
                                                                            if (linie.Attributes.GetNamedItem(parent) != null) {
                                                                                wyswietl = linie.Attributes.GetNamedItem(parent).Value ;
                                                                            } else {
                                                                                wyswietl = "A" ;
                                                                            }
                                                                        }

                                                                        wyswietlMain = wyswietl;

                                                                        // For status A in a U list, the candidate's values
                                                                        // are read into locals, but no label, box or
                                                                        // registry entry is made.
                                                                        if (wyswietl == "A") {


                                                                            string Imie_1="";
                                                                            string Imie_2="";
                                                                            string Nazwisko="";
                                                                            string Komitet="";
                                                                            string PlecTxt="";
                                                                            string Display="";

                                                                            if (listaPola[pp].getDisplay() == listaPola[pp].getDisplay().Replace("parent:","")) {
                                                                                if (linie.ChildNodes[pp1].Attributes.GetNamedItem(listaPola[pp].getDisplay()) != null) {
                                                                                    Display = linie.ChildNodes[pp1].Attributes.GetNamedItem(listaPola[pp].getDisplay()).Value ;
                                                                                }
                                                                            } else {
                                                                                string parent = listaPola[pp].getDisplay().Replace("parent:","");
                                                                                if (linie.Attributes.GetNamedItem(parent) != null) {
                                                                                    Display = linie.Attributes.GetNamedItem(parent).Value ;
                                                                                }
                                                                            }

                                                                            if (listaPola[pp].getIdCandidate() == listaPola[pp].getIdCandidate().Replace("parent:","")) {
                                                                                if (linie.ChildNodes[pp1].Attributes.GetNamedItem(listaPola[pp].getIdCandidate()) != null) {
                                                                                    candidateId = linie.ChildNodes[pp1].Attributes.GetNamedItem(listaPola[pp].getIdCandidate()).Value ;
                                                                                }
                                                                            } else {
                                                                                string parent = listaPola[pp].getIdCandidate().Replace("parent:","");
                                                                                if (linie.Attributes.GetNamedItem(parent) != null) {
                                                                                    candidateId = linie.Attributes.GetNamedItem(parent).Value ;
                                                                                }
                                                                            }

                                                                            if (listaPola[pp].getImie2() == listaPola[pp].getImie2().Replace("parent:","")) {
                                                                                if (linie.ChildNodes[pp1].Attributes.GetNamedItem(listaPola[pp].getImie2()) != null) {
                                                                                    Imie_2 =linie.ChildNodes[pp1].Attributes.GetNamedItem(listaPola[pp].getImie2()).Value ;
                                                                                }
                                                                            } else {
                                                                                string parent = listaPola[pp].getImie2().Replace("parent:","");
                                                                                if (linie.Attributes.GetNamedItem(parent) != null) {
                                                                                    Imie_2 = linie.Attributes.GetNamedItem(parent).Value ;
                                                                                }
                                                                            }
                                                                            if (listaPola[pp].getImie1() == listaPola[pp].getImie1().Replace("parent:","")) {
                                                                                if (linie.ChildNodes[pp1].Attributes.GetNamedItem(listaPola[pp].getImie1()) != null) {
                                                                                    Imie_1 = linie.ChildNodes[pp1].Attributes.GetNamedItem(listaPola[pp].getImie1()).Value ;
                                                                                }
                                                                            } else {
                                                                                string parent = listaPola[pp].getImie1().Replace("parent:","");
                                                                                if (linie.Attributes.GetNamedItem(parent) != null) {
                                                                                    Imie_1 = linie.Attributes.GetNamedItem(parent).Value ;
                                                                                }
                                                                            }
                                                                            if (listaPola[pp].getNazwisko() == listaPola[pp].getNazwisko().Replace("parent:","")) {
                                                                                if (linie.ChildNodes[pp1].Attributes.GetNamedItem(listaPola[pp].getNazwisko()) != null) {
                                                                                    Nazwisko = linie.ChildNodes[pp1].Attributes.GetNamedItem(listaPola[pp].getNazwisko()).Value ;
                                                                                }
                                                                            } else {
                                                                                string parent = listaPola[pp].getNazwisko().Replace("parent:","");
                                                                                if (linie.Attributes.GetNamedItem(parent) != null) {
                                                                                    Nazwisko = linie.Attributes.GetNamedItem(parent).Value ;
                                                                                }
                                                                            }

                                                                            if (listaPola[pp].getKomitet() == listaPola[pp].getKomitet().Replace("parent:","")) {
                                                                                if (linie.ChildNodes[pp1].Attributes.GetNamedItem(listaPola[pp].getKomitet()) != null) {
                                                                                    Komitet = linie.ChildNodes[pp1].Attributes.GetNamedItem(listaPola[pp].getKomitet()).Value ;
                                                                                }
                                                                            } else {
                                                                                string parent = listaPola[pp].getKomitet().Replace("parent:","");
                                                                                if (linie.Attributes.GetNamedItem(parent) != null) {
                                                                                    Komitet = linie.Attributes.GetNamedItem(parent).Value ;
                                                                                }
                                                                            }

                                                                            if (listaPola[pp].getPlec() == listaPola[pp].getPlec().Replace("parent:","")) {
                                                                                if (linie.ChildNodes[pp1].Attributes.GetNamedItem(listaPola[pp].getPlec()) != null) {
                                                                                    if (linie.ChildNodes[pp1].Attributes.GetNamedItem(listaPola[pp].getPlec()).Value.ToUpper() == "M") {
                                                                                        PlecTxt = listaPola[pp].getName2();
                                                                                    } else {
                                                                                        PlecTxt = listaPola[pp].getName2v2();
                                                                                    }
                                                                                }
                                                                            } else {
                                                                                string parent = listaPola[pp].getPlec().Replace("parent:","");
                                                                                if (linie.Attributes.GetNamedItem(parent) != null) {
                                                                                    if (linie.Attributes.GetNamedItem(parent).Value.ToUpper() == "M" ){
                                                                                        PlecTxt = listaPola[pp].getName2();
                                                                                    } else {
                                                                                        PlecTxt = listaPola[pp].getName2v2();
                                                                                    }
                                                                                }
                                                                            }
                                                                            string ima = listaPola[pp].getName1() + " " + Nazwisko + " " + Imie_1 + " " + Imie_2 + " " + PlecTxt + " " + Komitet;
                                                                        }

                                                                        // Status S in a U list appends the same id_kand
                                                                        // placeholder as in an R list, numbered with pp1 and
                                                                        // nr.
                                                                        if (wyswietl == "S") {
                                                                            if (listaPola[pp].getIdCandidate() == listaPola[pp].getIdCandidate().Replace("parent:","")) {
                                                                                if (linie.ChildNodes[pp1].Attributes.GetNamedItem(listaPola[pp].getIdCandidate()) != null) {
                                                                                    candidateId = linie.ChildNodes[pp1].Attributes.GetNamedItem(listaPola[pp].getIdCandidate()).Value ;
                                                                                }
                                                                            } else {
                                                                                string parent = listaPola[pp].getIdCandidate().Replace("parent:","");
                                                                                if (linie.Attributes.GetNamedItem(parent) != null) {
                                                                                    candidateId = linie.Attributes.GetNamedItem(parent).Value ;
                                                                                }
                                                                            }

                                                                            if (listaPola[pp].getDataType() == "number" && listaPola[pp].getSave() != "") {

                                                                                string f = listaPola[pp].getSave().Replace("X","S"+pp1).Replace("Y",nr.ToString());

                                                                                xmlKandydaci = xmlKandydaci + "<"+f+" id_kand=\""+candidateId+"\">X</"+f+">";
                                        
                                                                                candidateId = "";
                                                                            }
                                                                        }
                                                                    }
                                                                    if (wyswietlMain == "A") {
                                                                        ii2++;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                        nr++;
                                                    }
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                        // additional-table builds the table rows. It first moves the cursor 30 px
                        // down and, like calculator sections, needs the section element to be
                        // named fields and adds 50 px at the end. Its boxes can take defaults from
                        // the header document or from controls built earlier.
                        if (typ.Value == "additional-table") {
                            
                            xx = 10;
                            yy = yy + 30;

                            if (section.Name == "fields") {
								foreach(XmlNode field in section) {
                                    // Every child, including title, description and note, runs
                                    // through the attribute rules before its name is tested. Only
                                    // field children use the resulting corre and enabledField.
                                    string corre = "";
                                    bool enabledField = true;
                                    bool controlsCanBeNull1 = false;
                                    // enabled="false" disables the box and also records its name
                                    // in controlsCanBeNull. A box disabled only by the
                                    // correspondence or district rules is not recorded there.
                                    XmlNode enabledType = field.Attributes.GetNamedItem("enabled");
                                    if (enabledType != null) {
                                        if (enabledType.Value == "false") {
                                            enabledField = false;
                                            controlsCanBeNull1 = true;
                                        }
                                    }
                                    XmlNode correspondence = field.Attributes.GetNamedItem("correspondence");
                                    XmlNode elseCorrespondence = field.Attributes.GetNamedItem("elseCorrespondenceDefault");
                                    if (correspondence != null) {
                                        // The correspondence rule matches the calculator one,
                                        // except that elseCorrespondenceDefault is always used
                                        // literally; the pakiet header lookup is not done here.
                                        if (correspondence.Value.ToLower() == "false" && this.correspondence || correspondence.Value.ToLower() == "true" && !this.correspondence) {
                                            enabledField = false;
                                            if (elseCorrespondence != null) {
                                                corre = elseCorrespondence.Value;
                                            }
                                        }
                                    }



                                    XmlNode district = field.Attributes.GetNamedItem("district");
                                    XmlNode districtDefault = field.Attributes.GetNamedItem("districtDefault");
                                    // The district rules match the calculator ones: ONLY: disables
                                    // the box when the type equals typeObw, EXCLUDE: when it
                                    // differs, and districtDefault supplies the text.
                                    if (district != null && district.Value.ToUpper() != "ALL") {
                                        if (System.Text.RegularExpressions.Regex.IsMatch(district.Value.ToUpper(), "ONLY:")) {
                                            string districtType = district.Value.ToUpper().Replace("ONLY:", "");
                                            if (districtType == typeObw.ToUpper()) {
                                                enabledField = false;
                                                if (districtDefault != null) {
                                                    corre = districtDefault.Value;
                                                }
                                            }
                                        }
                                        if (System.Text.RegularExpressions.Regex.IsMatch(district.Value.ToUpper(), "EXCLUDE:")) {
                                            string districtType = district.Value.ToUpper().Replace("EXCLUDE:", "");
                                            if (districtType != typeObw.ToUpper()) {
                                                enabledField = false;
                                                if (districtDefault != null) {
                                                    corre = districtDefault.Value;
                                                }
                                            }
                                        }
                                    }


                                    // pak is the jns element of the header, looked up once per
                                    // child. The two header-based valueName lookups below walk it.
                                    XmlNode pak = header.SelectSingleNode("/akcja_wyborcza/jns");

                                    // valueName sets the default from the header or from obw. It
                                    // runs after the correspondence and district rules and
                                    // replaces their corre only when it finds a value; the value
                                    // nr always finds one. A box disabled by those rules can
                                    // therefore show a header value.
                                    XmlNode vN = field.Attributes.GetNamedItem("valueName");
                                    if (vN != null) {
                                        // algorytmOKW follows obw, inst and okr down the header
                                        // like the pakiet lookup, without the inst_jns check. It
                                        // takes the siedziba attribute of the matching okr
                                        // element.
                                        if (vN.Value == "algorytmOKW") {


                                            foreach(XmlNode jns in pak) {
                                                if (jns.Name == "obw" && jns.Attributes.GetNamedItem("nr") != null && jns.Attributes.GetNamedItem("nr").Value == obw) {
                                                    foreach(XmlNode instyt in jns) {
                                                        if (instyt.Name == "inst" && instyt.Attributes.GetNamedItem("kod") != null  && instyt.Attributes.GetNamedItem("kod").Value == inst) {
                                                            foreach(XmlNode okreg in instyt) {
                                                                if (okreg.Name == "okr" && okreg.Attributes.GetNamedItem("nr") != null && okreg.Attributes.GetNamedItem("nr").Value == okr) {
                                                                    if (okreg.Attributes.GetNamedItem("siedziba") != null) {
                                                                        corre = okreg.Attributes.GetNamedItem("siedziba").Value;
                                                                    }
                                                                }
                                                            }
                                                        }
                                                    }
                                                }
                                            }


                                        }

										// siedzibaObwod takes siedziba from any child of jns whose
										// nr equals obw, whatever its element name. A child
										// without attributes, such as a comment, throws
										// NullReferenceException here.
										if(vN.Value == "siedzibaObwod") {

                                            foreach(XmlNode obwod in pak) {

                                                if (obwod.Attributes.GetNamedItem("nr") != null && obwod.Attributes.GetNamedItem("nr").Value == obw) {
                                                    if (obwod.Attributes.GetNamedItem("siedziba") != null) {
                                                        corre = obwod.Attributes.GetNamedItem("siedziba").Value;
                                                    }
												}
											}

                                        }

										// The value nr shows the obw part of the save file name
										// itself.
										if (vN.Value == "nr") {
											corre = obw;
										}


									}

									// A valueName containing + joins the texts of other controls
									// with a comma and a space, replacing corre completely.
									// Controls are found by Name, so each one must already exist,
									// in the header or in an earlier row. A missing name makes the
									// ControlCollection indexer return null, and .Text then throws
									// NullReferenceException.
									if (vN != null && System.Text.RegularExpressions.Regex.IsMatch(vN.Value, @"\+")) {
										string type = "";
										string value = vN.Value;
										if (System.Text.RegularExpressions.Regex.IsMatch(vN.Value, "header:")) {
											value = vN.Value.Replace("header:", "");
											type = "header";
										}
										// These checks run in this order because calculator: also
										// matches inside additional-calculator:. For
										// additional-calculator:a+b, this check first leaves
										// additional-a+b, and the next one resets the value to a+b
										// with type additional-calculator. Each check starts again
										// from vN.Value, so the last match wins.
										if (System.Text.RegularExpressions.Regex.IsMatch(vN.Value, "calculator:")) {
											value = vN.Value.Replace("calculator:", "");
											type = "calculator";
										}
										if (System.Text.RegularExpressions.Regex.IsMatch(vN.Value, "additional-calculator:")) {
											value = vN.Value.Replace("additional-calculator:", "");
											type = "additional-calculator";
										}
										if (System.Text.RegularExpressions.Regex.IsMatch(vN.Value, "additional-table:")) {
											value = vN.Value.Replace("additional-table:", "");
											type = "additional-table";
										}
										// With no known prefix, type stays empty and only
										// separators are produced; a+b then gives ", ".
										string[] controlNames = value.Split('+');

										corre = "";
										for (int xxs=0;xxs<controlNames.Length;xxs++) {
											if (xxs != 0) {
												corre = corre + ", ";
											}
											if (type == "header") {
												corre = corre + protocolHeader.Controls[controlNames[xxs]].Text;
											}
											//calculator
											if (type == "calculator" || type == "additional-calculator" || type == "additional-table") {
												corre = corre + Form1panel.Controls[controlNames[xxs]].Text;
											}
										}

									}


                                    // Title, description and note rows are laid out exactly as in
                                    // calculator sections.
                                    if (field.Name == "title") {
                                        Label la = new Label();
                                        la.Text = field.InnerText;
                                        la.AutoSize = true;
                                        la.MaximumSize = new Size(Form1panel.Size.Width - 20, 0);
                                        la.Font = new Font(myfont, 10, FontStyle.Bold);
                                        la.Location = new Point(xx, yy);
                                        Form1panel.Controls.Add(la);
                                        yy = yy + la.Height + 30;
                                    }
                                    if (field.Name == "description") {
                                        xx = 10;
                                        Label la = new Label();
                                        la.Text = field.InnerText;
                                        la.AutoSize = true;
                                        la.MaximumSize = new Size(Form1panel.Size.Width - 20, 0);
                                        la.Font = new Font(myfont, 9, FontStyle.Bold);
                                        la.Location = new Point(xx, yy - 15);
                                        Form1panel.Controls.Add(la);
                                        yy = yy + la.Height + 25;
                                    }
                                    if (field.Name == "note") {
                                        // Here an empty note is skipped entirely and takes no
                                        // vertical space.
                                        if (field.InnerText != "") {
                                            xx = 10;
                                            Label la2 = new Label();
                                            la2.Text = "Uwaga";
                                            la2.AutoSize = true;
                                            la2.MaximumSize = new Size(100, 0);
                                            la2.Font = new Font(myfont, 9, FontStyle.Bold);
                                            la2.Location = new Point(xx, yy);
                                            Form1panel.Controls.Add(la2);
                                            xx += la2.Width + 5;
                                            Form1panel.Controls.Add(la2);

                                            Label la = new Label();
                                            la.Text = field.InnerText;
                                            la.AutoSize = true;
                                            la.MaximumSize = new Size(Form1panel.Size.Width - 120, 0);
                                            la.Font = new Font(myfont, 9, FontStyle.Regular);
                                            la.Location = new Point(xx, yy);
                                            Form1panel.Controls.Add(la);
                                            yy = yy + la.Height + 25;
                                        }
                                    }
                                        

									// A table field is one label and one box, as in calculator
									// sections. It differs in lp handling, in the layout of text
									// fields and in how saved values are restored.
									if (field.Name == "field") {
                                        xx = 10;
                                        Label la = new Label();
                                        TextBox te = new TextBox();
                                        foreach(XmlNode fields in field) {

                                            if (fields.Name == "name") {
                                                // lp is optional here; without it, the label shows
                                                // only the name text.
                                                if (fields.ParentNode.Attributes.GetNamedItem("lp") != null) {
                                                    la.Text = fields.ParentNode.Attributes.GetNamedItem("lp").Value + " ";
                                                }
                                                la.Text = la.Text + fields.InnerText;
                                                la.AutoSize = true;
                                                la.MaximumSize = new Size(x_sum - saveWidth, 0);
                                                la.Font = new Font(myfont, 9 );
                                                la.Location = new Point(xx, yy);
                                                xx = (x_sum - 95);
                                            }
                                            if (fields.Name == "save_as") {
                                                // Number boxes are 85 px wide and sit in the
                                                // right-hand column set by the name child.
                                                int widthDefault = 85;
                                                XmlNode datatype = fields.ParentNode.Attributes.GetNamedItem("data");
                                                te.Name = fields.InnerText;
                                                if (datatype != null && datatype.Value == "number") {
                                                    te.Validated  += number_Validated;
                                                    try {
                                                        typeValidation.Add(te.Name, "number");
                                                    } catch (System.ArgumentException) { };
                                                }
                                                // A text field attaches text_Validated, narrows the
                                                // label to 760 - 2 × 105 = 550 px and places a 170
                                                // px box at x = 570, ending at 740. A name child
                                                // that comes after save_as resets the label's
                                                // maximum width to 655.
                                                if (datatype != null && datatype.Value == "text") {
                                                    te.Validated  += text_Validated;
                                                    try {
                                                        typeValidation.Add(te.Name, "text");
                                                    } catch (System.ArgumentException) { };
                                                    la.MaximumSize = new Size(x_sum - 2 * saveWidth, 0);
                                                    widthDefault = 170;
                                                    la.AutoSize = true;
                                                    xx = (x_sum - 2 * saveWidth) + 20;
                                                }
                                                te.Size = new Size(widthDefault, 20);

                                                // A non-empty default is written first. A saved
                                                // value then replaces it whether or not the box is
                                                // enabled, unlike in calculator fields.
                                                if (corre != "") {
                                                    te.Text = corre;
                                                }

                                                XmlNode exists = save.SelectSingleNode(saveType + "/" + fields.InnerText);
                                                if(exists != null) {
                                                    te.Text = exists.InnerText;
                                                }

												te.MouseClick += Control_S1_MouseClick;
												te.LostFocus += LostFocus;

												
                                                // enabledField combines the enabled attribute with
                                                // the correspondence and district rules.
                                                te.Enabled = enabledField;
                                                te.Location = new Point(xx, yy);
                                                te.CausesValidation = true;

                                                la.Name = "Lab_" + fields.InnerText;

                                                XmlNode min  = fields.ParentNode.Attributes.GetNamedItem("min");
                                                XmlNode max  = fields.ParentNode.Attributes.GetNamedItem("max");
                                                // Only a min and max pair is stored as a range here;
                                                // a lone min gives no range. Both values must parse
                                                // as whole numbers.
                                                if (min != null && max != null){
													range.Add(te.Name, new ValidationRange(te.Name, Convert.ToInt32(min.Value), Convert.ToInt32(max.Value)));
												}
                                                if (controlsCanBeNull1) {
                                                    controlsCanBeNull.Add(te.Name);
                                                }
                                            }
                                        }
                                        Form1panel.Controls.Add(la);
                                        Form1panel.Controls.Add(te);
                                        if (la.Height > 20) {
                                            yy = yy + la.Height + 5;
                                        } else {
                                            yy = yy + 25;
                                        }

                                    }

                                }
                            }
                            // This 50 px gap closes the table section.
                            yy = yy + 50;
                        }

                    } else {
						// The first child of protocol_info without a type attribute stops the walk
						// here. Sections after it are never built.
						break;
					}

                }


                // This assignment runs only when the walk finishes. The same text is set again
                // after the catch blocks, so the button reads the same either way.
                buttonNext.Text = "Dalej";

            } catch (System.Xml.XmlException ex) {
                // Both catches only show a message box and then fall through to the layout steps,
                // so a partly built panel is still shown and Next is enabled. Other exception
                // types, such as FormatException from Convert.ToInt32, leave the method with the
                // wait panel visible and Next disabled.
                MessageBox.Show("Nieprawidłowy XML - "+ex.Message,"Error");

            } catch (System.NullReferenceException ex2) {
                // This message is shown for any NullReferenceException. Such exceptions come from
                // attributes, elements or controls that the code above reads without a null check.
                MessageBox.Show("Podanno inny xml definicje wygladu - "+ex2.Message ,"Błąd");
            }



            // Form1panel is placed 50 px below the header's bottom edge, left-aligned with the
            // header.
            Form1panel.Location = new Point(protocolHeader.Location.X, protocolHeader.Location.Y+protocolHeader.Size.Height+50);

            buttonNext.Text = "Dalej";
            // All step handlers are removed before protocolForm2_Click is added. Removing a
            // handler that is not attached does nothing. This detaches handlers left over from
            // other steps and avoids adding a second protocolForm2_Click on top of one already
            // attached.
            buttonNext.Click -= protocolForm2_Click;
            buttonNext.Click -= protocolSummation_Click;
            buttonNext.Click -= committee_Click;
            buttonNext.Click -= committeeValid_Click;
            buttonNext.Click -= signProtocol_Click;
            buttonNext.Click += protocolForm2_Click;
            // bottomPanel sits directly below Form1panel, using the panel's height at this moment.
            bottomPanel.Location = new Point(Form1panel.Location.X, Form1panel.Location.Y+Form1panel.Size.Height);
            bottomPanel.Visible = true;
            // getDefinitionLastValidation is called only while lastValidators is empty.
            if(lastValidators.Count == 0) { getDefinitionLastValidation(); }

			// Next is enabled and the wait panel hidden last, once every control exists and the
			// Next handler is attached.
			buttonNext.Enabled = true;
            wait.setVisible(false);
        }
    }
}
