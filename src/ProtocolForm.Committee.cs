/*
 * Runs the committee step of the protocol form: it validates the form's panels, switches the form
 * to the committee page, checks the committee member grid and, once that grid passes, moves on to
 * the signing page. committee_Click handles both the Next button and the committee navigation
 * button. On Next it runs the panel validations and, if hard warnings remain, first opens the
 * EnteringCodes dialog; it then shows committeePanel and wires buttonNext to committeeValid_Click.
 * committeeValid_Click reads the required and minimum member counts from the committee XML, checks
 * each row of personList and the chair, deputy, size and quorum rules, and reports through
 * errorProvider1 before calling signProtocol_Click. committeeValid applies the same rules without
 * touching the UI, collecting error codes into the dictionary it is given, and the two text
 * pattern methods check free text against a fixed set of allowed characters.
 */
namespace Kalkulator1
{
	using Kalkulator1.AdditionalClass;
	using Kalkulator1.validation;
	using System;
	using System.Collections.Generic;
	using System.Drawing;
	using System.Resources;
	using System.Text.RegularExpressions;
    using System.Windows.Forms;
    using System.Xml;

    public partial class ProtocolForm : Form
    {
        /// <summary>
        /// Handles clicks from buttonNext and from the committee navigation button, told apart by
        /// the sender's Name. From buttonNext it validates and, if there is no error, moves to step
        /// 4. From any other button it only shows the committee page and wires Next according to
        /// currentStep. The sender must be a Button, since its Name is read through an as-cast with
        /// no null check.
        /// </summary>
        private void committee_Click(object sender, EventArgs e)
        {
            // Next is made visible on both paths because signProtocol_Click hides it when the
            // signing page is shown.
            buttonNext.Visible = true;
            if ((sender as Button).Name == "buttonNext")
            {
                // Next, committee and sign stay disabled while validation runs and the dialog may
                // be open, so only the first three steps remain reachable during that time.
                buttonNext.Enabled = false;
                // clicNext is cleared again only when validation finds no error, so after a failed
                // run it stays true.
                clicNext = true;
                protocolForm1.Enabled = true;
                protocolForm2.Enabled = true;
                protocolSummation.Enabled = true;
                protocolCommittee.Enabled = false; 
				signProtocol.Enabled = false;
				// The wait panel covers only the checks below; it is hidden before any dialog
				// opens or the page changes.
				wait.setWaitPanel("Trwa walidacja protokołu", "Proszę czekać");
                wait.setVisible(true);

                // IsValid is read only after all seven checks have run, so its answer reflects
                // every one of them.
                rangeValidation(Form2panel);
                checkFieldValidation();
                isNotEmpty(Form2panel);
                isNotEmpty(raportPanel);
                lastValidation(Form2panel);
                isNotEmpty(SummationPanel);
                checkadnotation();


                wait.setVisible(false);
                // error becomes the opposite of IsValid(), is read once below, and is reset to
                // false at the end of this branch.
                if (IsValid())
                {
                    error = false;
                }
                else
                {
                   error = true;
                }

                // The current step is saved before the outcome is acted on, so the entered data is
                // kept even when validation fails.
                saves(currentStep);

                if (!error)
                {
                    clicNext = false;
                    // Warnings that do not block moving on are still listed through printErrors;
                    // with none, all three error and warning panels are hidden.
                    if (errorProvider1.hasHardWarning() || errorProvider1.hasWarning())
                    {
                        printErrors(currentStep);
                    }
                    else
                    {
                        errorPanel.Visible = false;
                        warningPanel.Visible = false;
                        errorWarningPanel.Visible = false; 
                    }
                    // With hard warnings the step can only be left through the EnteringCodes
                    // dialog, and goodcertificate decides whether the page changes.
                    if(errorProvider1.hasHardWarning())
                    {
                        // validateExportedXml runs for the same step before the dialog is opened.
                        validateExportedXml(currentStep); 
                        
                        // The dialog gets the saved file's name without folder or extension. For
                        // savePath dir\sub\name.xml, splitting on backslash gives name.xml as the
                        // last segment, and Replace yields name. Replace removes every ".xml" in
                        // that name, not only the ending.
                        string[] pathSegments = savePath.Split('\\');
                        EnteringCodes enteringCodes = new EnteringCodes(pathSegments[pathSegments.Length - 1].Replace(".xml", ""), savePath, OU, licensePath,this);
                        // ShowDialog blocks until the dialog closes, so goodcertificate is read
                        // only after the user is done there; the form itself is passed to the
                        // dialog as the last argument.
                        enteringCodes.ShowDialog(); 
                        // Only when goodcertificate is true does the form move to step 4.
                        // Otherwise it stays on the current page, and Next is enabled again below.
                        if (goodcertificate)
                        {
                            raportPanel.Visible = false;
                            // Step 4 is the committee page. Later clicks on the committee
                            // navigation button check for 4 before wiring Next to
                            // committeeValid_Click.
                            currentStep = 4;
                            protocolForm1.Enabled = true;
                            protocolForm2.Enabled = true;
                            protocolSummation.Enabled = true;
                            protocolCommittee.Enabled = true;
                            signProtocol.Enabled = false;

                            committeePanel.Visible = true;
				            errorPanel.Visible = false;
				            Form1panel.Visible = false;
				            Form2panel.Visible = false;
				            personList.Visible = true;
                            signPanel.Visible = false;
                            SummationPanel.Visible = false;

                            // The width is fixed to the current width, and a maximum height of 0
                            // means no height limit in WinForms, so with AutoSize the panel grows
                            // only downwards to fit its content.
                            committeePanel.MaximumSize = new Size(committeePanel.Size.Width, 0);
				            // The panel sits directly below the header: a header at Y 10 with
				            // height 120 puts it at Y 130.
				            committeePanel.Location = new Point(0, protocolHeader.Size.Height + protocolHeader.Location.Y);
				            committeePanel.AutoSize = true;

				            protocolForm2.BackColor = SystemColors.Control;
				            protocolForm1.BackColor = SystemColors.Control;
				            protocolSummation.BackColor = SystemColors.Control;
				            // The highlight colour marks the active step; every other navigation
				            // button gets the plain Control colour.
				            protocolCommittee.BackColor = SystemColors.GradientInactiveCaption;
				            signProtocol.BackColor = SystemColors.Control;
                        
                            // getCommitee is called after the panel is visible and sized, and
                            // before focus is set and bottomPanel is moved.
                            getCommitee(); 

				            // Removing all five possible handlers before adding one keeps exactly
				            // one subscription. Removing a handler that isn't attached does
				            // nothing, and without these removals a second visit would attach
				            // committeeValid_Click twice, so it would run twice per click.
				            buttonNext.Click -= protocolForm2_Click;
                            buttonNext.Click -= protocolSummation_Click;
                            buttonNext.Click -= committee_Click;
			                buttonNext.Click -= committeeValid_Click;
                            buttonNext.Click -= signProtocol_Click;
                            buttonNext.Click += committeeValid_Click;
                        
                            // bottomPanel is placed right under the auto-sized committee panel: at
                            // Y 130 with a height of 400 it lands at Y 530. It has to come after
                            // the panel has been filled and resized.
                            bottomPanel.Location = new Point(committeePanel.Location.X, committeePanel.Location.Y + committeePanel.Size.Height);
                        
                            setFirstFocus(committeePanel);
                            saves(currentStep); 
                        }
                        // goodcertificate is reset whatever the outcome, so the next pass through
                        // the dialog starts from false.
                        this.goodcertificate = false;
                    }
                    else
                    {
                        // Without hard warnings the page changes at once, with no dialog. This
                        // path sets up the same page but does not change buttonNext's handlers or
                        // bottomPanel's position.
                        currentStep = 4;
                        protocolForm1.Enabled = true;
                        protocolForm2.Enabled = true;
                        protocolSummation.Enabled = true;
                        protocolCommittee.Enabled = true;
                        signProtocol.Enabled = false;

                        committeePanel.Visible = true;
                        errorPanel.Visible = false;
                        Form1panel.Visible = false;
                        Form2panel.Visible = false;
                        personList.Visible = true;
                        signPanel.Visible = false;
                        SummationPanel.Visible = false;

                        committeePanel.MaximumSize = new Size(committeePanel.Size.Width, 0);
                        committeePanel.Location = new Point(0, protocolHeader.Size.Height + protocolHeader.Location.Y);
                        committeePanel.AutoSize = true;

                        protocolForm2.BackColor = SystemColors.Control;
                        protocolForm1.BackColor = SystemColors.Control;
                        protocolSummation.BackColor = SystemColors.Control;
                        protocolCommittee.BackColor = SystemColors.GradientInactiveCaption;
                        signProtocol.BackColor = SystemColors.Control;

                        getCommitee();
                        setFirstFocus(committeePanel);
                        saves(currentStep); 
                    }   
                }
                else
                {
                    // On errors the form stays on the current page; focus goes to the first field,
                    // and printErrors lists what failed for this step.
                    setFirstFocus();
                    printErrors(currentStep);
                }
                // error is shared with text_Validated, which sets it on bad input; it is cleared
                // here after use.
                error = false;
                // Next, disabled while validating, is enabled again on every path of this branch.
                buttonNext.Enabled = true;
            }
            else
            {
                // Reached from the committee navigation button, this path shows the page without
                // running any validation.
                this.raportPanel.Visible = false;
				// lockHeader is called only on this path, before the page is shown.
				lockHeader();
                setFirstFocus(committeePanel);
                committeePanel.Visible = true;
                errorPanel.Visible = false;
                Form1panel.Visible = false;
                Form2panel.Visible = false;
                personList.Visible = true;
                signPanel.Visible = false;
                SummationPanel.Visible = false;

                committeePanel.MaximumSize = new Size(committeePanel.Size.Width, 0);
			    committeePanel.Location = new Point(0, protocolHeader.Size.Height + protocolHeader.Location.Y);
			    committeePanel.AutoSize = true;

			    protocolForm2.BackColor = SystemColors.Control;
			    protocolForm1.BackColor = SystemColors.Control;
			    protocolSummation.BackColor = SystemColors.Control;
			    protocolCommittee.BackColor = SystemColors.GradientInactiveCaption;
			    signProtocol.BackColor = SystemColors.Control;

                // Before step 4, Next is disabled on this page. At step 4 it is rewired to
                // committeeValid_Click, with the same remove-all-then-add order as on the Next
                // path.
                if (currentStep != 4)
                {
					buttonNext.Text = "Dalej";
					buttonNext.Enabled = false;
                }
                else
                {
					buttonNext.Text = "Dalej";
					buttonNext.Click -= protocolForm2_Click;
					buttonNext.Click -= protocolSummation_Click;
					buttonNext.Click -= committee_Click;
					buttonNext.Click -= committeeValid_Click;
					buttonNext.Click -= signProtocol_Click;

					buttonNext.Click += committeeValid_Click;
					buttonNext.Enabled = true;
                }
                setFirstFocus();
                // Same bottomPanel placement as on the Next path, done after the panel is shown
                // and auto-sized.
                bottomPanel.Location = new Point(committeePanel.Location.X, committeePanel.Location.Y + committeePanel.Size.Height);
               	// This saves under currentStep, not 4, so visiting the page from an earlier step
               	// saves under that step.
               	saves(currentStep);
            }
        }

        /// <summary>
        /// Switches the form to the signing page. Every navigation button except signProtocol is
        /// disabled, so none of them leads back from here. It does not read sender or e, which lets
        /// committeeValid_Click call it directly with its own arguments.
        /// </summary>
        private void signProtocol_Click(object sender, EventArgs e)
		{
			protocolForm1.Enabled = false;
			protocolForm2.Enabled = false;
			protocolSummation.Enabled = false;
			protocolCommittee.Enabled = false;
			signProtocol.Enabled = true;

			protocolForm2.BackColor = SystemColors.Control;
			protocolForm1.BackColor = SystemColors.Control;
			protocolSummation.BackColor = SystemColors.Control;
			protocolCommittee.BackColor = SystemColors.Control;
			signProtocol.BackColor = SystemColors.GradientInactiveCaption;
            errorPanel.Visible = false;
            Form1panel.Visible = false;
			Form2panel.Visible = false;
			committeePanel.Visible = false;
			SummationPanel.Visible = false;
            signPanel.Visible = true;
            // Placed under the header as the committee page is, since the header grows with its fields.
            signPanel.Location = new Point(0, protocolHeader.Size.Height + protocolHeader.Location.Y);

			setFirstFocus();
			// Next is hidden on this page; committee_Click makes it visible again.
			buttonNext.Visible = false;
            // Saves under step 4 explicitly, since this method never changes currentStep.
            saves(4); 
			// getSignPage runs after the save.
			getSignPage();
		}

        /// <summary>
        /// Wired to buttonNext once the form is at step 4. It validates the committee grid, reports
        /// each problem through errorProvider1 against komisjaL1, komisjaL2 or komisjaL3 for step
        /// "4", and then either moves to the signing page or falls through to printErrors. Each
        /// error is set and cleared by its own key, so fixing one row clears only that row's
        /// message.
        /// </summary>
        private void committeeValid_Click(object sender, EventArgs e)
        {
            try
            {
                // The committee document must have komisja_sklad as its root element. Another root
                // makes SelectSingleNode return null, and a missing attribute makes GetNamedItem
                // return null; either way the next line throws NullReferenceException, which is
                // caught below.
                XmlNode nodeKomisja_sklad = committee.SelectSingleNode("/komisja_sklad");
                // wymaganaLPCO is the upper bound and minLPCO the lower bound of the allowed
                // number of listed members.
                int wymaganaLPCO = Convert.ToInt32((nodeKomisja_sklad.Attributes.GetNamedItem("l_wymaganych").Value));
                int minLPCO = Convert.ToInt32((nodeKomisja_sklad.Attributes.GetNamedItem("min_l_wymaganych").Value));
                int przewodniczacy = 0;
                int zastepca = 0;
                int obecni = 0;
                int errorCount = 0;
                // A name must have one or more characters, none of them a digit, <, >, &, ;, : or
                // a double quote. For example, "Anna-Maria" passes, while "Jan2" and an empty
                // string do not.
                string regexString = "^[^0-9<>&;:" + '"' +  "]+$";

                int liczenie = 0;
                // Every row except the last is checked, and the same Rows.Count - 1 is used as the
                // member count below.
                for(int x=0; x<personList.Rows.Count-1 ;x++)
                {

                    // action3 counts as ticked only when its text, lowercased, is "true"; a null
                    // cell or a false value counts as absent.
                    if (personList.Rows[x].Cells["action3"].Value != null && personList.Rows[x].Cells["action3"].Value.ToString().ToLower() == "true")
                    {
                        obecni++;
                    }
                    // A chair or deputy counts only when the row is also ticked in action3, so an
                    // unticked chair leaves przewodniczacy at 0 and is treated as missing. ToUpper
                    // lets lowercase role entries match too.
                    if (personList.Rows[x].Cells["Funkcja"].Value != null && personList.Rows[x].Cells["Funkcja"].Value.ToString().ToUpper() == "PRZEWODNICZĄCY" && personList.Rows[x].Cells["action3"].Value != null && personList.Rows[x].Cells["action3"].Value.ToString().ToLower() == "true")
                    {
                        przewodniczacy++;
                    }

                    if (personList.Rows[x].Cells["Funkcja"].Value != null && personList.Rows[x].Cells["Funkcja"].Value.ToString().ToUpper() == "ZASTĘPCA" && personList.Rows[x].Cells["action3"].Value != null && personList.Rows[x].Cells["action3"].Value.ToString().ToLower() == "true")
                    {
                        zastepca++;
                    }
                    // Each error key carries the row index (FNW0 for the first row, FNW1 for the
                    // second), so rows are tracked apart; setting an empty message under the same
                    // key clears that row's earlier error.
                    if (personList.Rows[x].Cells["Funkcja"].Value==null || (personList.Rows[x].Cells["Funkcja"].Value!=null && personList.Rows[x].Cells["Funkcja"].Value.ToString()==""))
                    {
                        errorProvider1.SetErrorWithCount(komisjaL1, "Nie wypełnione pole/a \"Funkcja\"", "FNW" + x.ToString(), "4");
                        errorCount++;
                    }
                    else
                    {
                        errorProvider1.SetErrorWithCount(komisjaL1, "", "FNW" + x.ToString(), "4");
                    }
                    if (personList.Rows[x].Cells["Imię"].Value==null || (personList.Rows[x].Cells["Imię"].Value!=null && personList.Rows[x].Cells["Imię"].Value.ToString()==""))
                    {
                        errorProvider1.SetErrorWithCount(komisjaL1, "Nie wypełnione pole/a \"Imię\"" , "INW" + x.ToString(), "4");
                        errorCount++;
                    }
                    else
                    {
                        errorProvider1.SetErrorWithCount(komisjaL1, "", "INW" + x.ToString(), "4");
                        // The pattern is applied only to a non-empty first name, so an empty one
                        // gives INW alone and never F-INW as well.
                        if (!Regex.IsMatch(personList.Rows[x].Cells["Imię"].Value.ToString(), regexString))
                        {
                            errorProvider1.SetErrorWithCount(komisjaL1, "Nieprawidłowo wypełnione pole/a \"Imię\"", "F-INW" + x.ToString(), "4");
                            errorCount++;
                        }
                        else
                        {
                            errorProvider1.SetErrorWithCount(komisjaL1, "", "F-INW" + x.ToString(), "4");
                        }
                    }
                    // The second name is optional: a null or empty value clears F-I2NW for the
                    // row, and only a filled value is checked against the pattern.
                    if (personList.Rows[x].Cells["Drugie imię"].Value != null && personList.Rows[x].Cells["Drugie imię"].Value.ToString()!="")
                    {
                        if (!Regex.IsMatch(personList.Rows[x].Cells["Drugie imię"].Value.ToString(), regexString))
                        {
                            errorProvider1.SetErrorWithCount(komisjaL1, "Nieprawidłowo wypełnione pole/a \"Drugie imię\"", "F-I2NW" + x.ToString(), "4");
                            errorCount++;
                        }
                        else
                        {
                            errorProvider1.SetErrorWithCount(komisjaL1, "", "F-I2NW" + x.ToString(), "4");
                        }
                    }
                    else
                    {
                        errorProvider1.SetErrorWithCount(komisjaL1, "", "F-I2NW" + x.ToString(), "4"); 
                    }
                    if (personList.Rows[x].Cells["Nazwisko"].Value == null || (personList.Rows[x].Cells["Nazwisko"].Value!=null && personList.Rows[x].Cells["Nazwisko"].Value.ToString() == ""))
                    {
                        errorProvider1.SetErrorWithCount(komisjaL1, "Nie wypełnione pole/a \"Nazwisko\"", "NNW" + x.ToString(), "4");
                        errorCount++;
                    }
                    else
                    {
                        errorProvider1.SetErrorWithCount(komisjaL1, "", "NNW" + x.ToString(), "4");
                        if (!Regex.IsMatch(personList.Rows[x].Cells["Nazwisko"].Value.ToString(), regexString))
                        {
                            errorProvider1.SetErrorWithCount(komisjaL1, "Nieprawidłowo wypełnione pole/a \"Nazwisko\"", "F-NNW" + x.ToString(), "4");
                            errorCount++;
                        }
                        else
                        {
                            errorProvider1.SetErrorWithCount(komisjaL1, "", "F-NNW" + x.ToString(), "4");
                        }
                    }
                }
                // liczenie counts every listed row, present or not, while obecni counts only
                // ticked rows. kworum is half of liczenie rounded up: 7 rows give 4, 6 rows give
                // 3, and 0 rows give 0.
                liczenie = personList.Rows.Count - 1;
                int kworum = Convert.ToInt32(Math.Ceiling(Convert.ToDouble(liczenie) / 2d));
                // The role rules are exactly one present chair, or, with no chair, exactly one
                // present deputy, and in either case at most one deputy.
                if (przewodniczacy > 0)
                {
                    // A present chair clears both missing-role errors, SNM11 and SNM12.
                    errorProvider1.SetErrorWithCount(komisjaL3, "", "SNM11", "4");
                    errorProvider1.SetErrorWithCount(komisjaL3, "", "SNM12", "4");
                    if (przewodniczacy == 1)
                    {
                        errorProvider1.SetErrorWithCount(komisjaL3, "", "SNM11a", "4");
                        // The member count must lie in the closed range from minLPCO to
                        // wymaganaLPCO. With 5 and 9, a count of 4 or 10 fails and 5 to 9 passes.
                        // The quorum is checked only when the count passes.
                        if (liczenie < minLPCO || liczenie > wymaganaLPCO)
                        {
                            if (minLPCO == wymaganaLPCO)
                            {
                                errorProvider1.SetErrorWithCount(komisjaL2, "Liczba osób w komisji powinna mieścić się w przedziale <" + minLPCO.ToString() + ", " + wymaganaLPCO + ">", "SNM10", "4");
                            }
                            else
                            {
                                errorProvider1.SetErrorWithCount(komisjaL2, "Liczba osób w komisji powinna mieścić się w przedziale <" + minLPCO.ToString() + ", " + wymaganaLPCO + ">", "SNM10", "4");
                            }
                            errorCount++;
                        }
                        else
                        {
                            // Only rows whose action3 cell reads "true" count as present, and that
                            // count must reach the quorum; unlike the other checks, a missed
                            // quorum here does not increment errorCount.
                            if (obecni < kworum)
                            {
                                errorProvider1.SetErrorWithCount(komisjaL2, "Nie zebrało się kworum.", "SNM10a", "4");
                            }
                            else
                            {
                                errorProvider1.SetErrorWithCount(komisjaL2, "", "SNM10a", "4");
                                errorProvider1.SetErrorWithCount(komisjaL2, "", "SNM10", "4");
                                // The page moves on only if no row or size error was counted in
                                // this run; errorCount starts at 0 on every click.
                                if (errorCount == 0)
                                {
                                    // zORp is "P" with the chair alone and "ZP" when a present
                                    // deputy is there as well.
                                    zORp = "P";
                                    if (zastepca > 0)
                                    {
                                        zORp = "ZP";
                                    }

                                    // Zero or one deputy is accepted alongside the chair.
                                    if (zastepca == 1 || zastepca == 0)
                                    {

                                        errorProvider1.SetErrorWithCount(komisjaL3, "", "SNM12a", "4");
                                        errorProvider1.SetErrorWithCount(komisjaL2, "", "SNM10", "4");
                                        errorPanel.Visible = false;
                                        // signProtocol_Click is called with this method's own
                                        // arguments, and the return skips printErrors at the end,
                                        // since the error panel has just been hidden.
                                        signProtocol_Click(sender, e);
                                        return;
                                    }
                                    else
                                    {
                                        errorProvider1.SetErrorWithCount(komisjaL3, "Jest więcej niż jeden zastępca", "SNM12a", "4");
                                        errorCount++;
                                    }
                                }
                            }
                        }
                    }
                    else
                    {
                        // Two or more present chairs are reported under SNM11a, and size and
                        // quorum are not checked on this path.
                        errorProvider1.SetErrorWithCount(komisjaL3, "Jest więcej niż jeden przewodniczący", "SNM11a", "4");
                        errorCount++;
                    }
                }
                else
                {
                    // Without a present chair, exactly one present deputy can stand in, and the
                    // same size and quorum checks then apply.
                    if (zastepca > 0)
                    {
                        errorProvider1.SetErrorWithCount(komisjaL3, "", "SNM11", "4");
                        errorProvider1.SetErrorWithCount(komisjaL3, "", "SNM12", "4");
                        if (zastepca == 1)
                        {
                            errorProvider1.SetErrorWithCount(komisjaL3, "", "SNM12a", "4");
                            if (liczenie < minLPCO || liczenie > wymaganaLPCO)
                            {
                                if (minLPCO == wymaganaLPCO)
                                {
                                    errorProvider1.SetErrorWithCount(komisjaL2, "Liczba osób w komisji powinna mieścić się w przedziale <" + minLPCO.ToString() + ", " + wymaganaLPCO + ">", "SNM10", "4");
                                }
                                else
                                {
                                    errorProvider1.SetErrorWithCount(komisjaL2, "Liczba osób w komisji powinna mieścić się w przedziale <" + minLPCO.ToString() + ", " + wymaganaLPCO + ">", "SNM10", "4");
                                }
                                errorCount++;
                            }
                            else
                            {
                                if (obecni < kworum)
                                {
                                    errorProvider1.SetErrorWithCount(komisjaL2, "Nie zebrało się kworum.", "SNM10a", "4");
                                }
                                else
                                {
                                    
                                    errorProvider1.SetErrorWithCount(komisjaL2, "", "SNM10a", "4");
                                    errorProvider1.SetErrorWithCount(komisjaL2, "", "SNM10", "4");
                                    if (errorCount == 0)
                                    {
                                        // "Z" marks a present deputy with no chair.
                                        zORp = "Z";
                                        errorProvider1.SetErrorWithCount(komisjaL2, "", "SNM10", "4");
                                        errorPanel.Visible = false;
                                        signProtocol_Click(sender, e);
                                        return;
                                    }
                                }
                            }
                        }
                        else
                        {
                            // With more than one present deputy and no chair, only SNM12a is set
                            // here; size and quorum are not checked on this path.
                            errorProvider1.SetErrorWithCount(komisjaL3, "Jest więcej niż jeden zastępca", "SNM12a", "4");
                        }
                    }
                    else
                    {
                        // With neither a chair nor a deputy, both role errors are raised together
                        // and errorCount is incremented once for the pair; the count and quorum checks
                        // still run so that all problems are shown at the same time.
                        errorProvider1.SetErrorWithCount(komisjaL3, "Brakuje osoby o funkcji \"PRZEWODNICZĄCY\"", "SNM11", "4");
                        errorProvider1.SetErrorWithCount(komisjaL3, "Brakuje osoby o funkcji \"ZASTĘPCA\"", "SNM12", "4");
                        errorCount++;
                        if (liczenie < minLPCO || liczenie > wymaganaLPCO)
                        {
                            if (minLPCO == wymaganaLPCO)
                            {
                                errorProvider1.SetErrorWithCount(komisjaL2, "Liczba osób w komisji powinna mieścić się w przedziale <" + minLPCO.ToString() + ", " + wymaganaLPCO + ">", "SNM10", "4");
                            }
                            else
                            {
                                errorProvider1.SetErrorWithCount(komisjaL2, "Liczba osób w komisji powinna mieścić się w przedziale <" + minLPCO.ToString() + ", " + wymaganaLPCO + ">", "SNM10", "4");
                            }
                            errorCount++;
                        }
                        else
                        {
                            if (obecni < kworum)
                            {
                                errorProvider1.SetErrorWithCount(komisjaL2, "Nie zebrało się kworum.", "SNM10a", "4");
                            }
                            else
                            {
                                errorProvider1.SetErrorWithCount(komisjaL2, "", "SNM10a", "4");
                                errorProvider1.SetErrorWithCount(komisjaL2, "", "SNM10", "4");
                            }
                        }
                    }
                }
            }
            catch (XmlException)
            {
                // Both catch blocks show a message and fall through to printErrors, so any errors
                // set before the exception are still listed.
                MessageBox.Show("Nieprawidłowy XML", "Błąd");
            }
            catch(NullReferenceException)
            {
                MessageBox.Show("Podanno inny xml niz header", "Błąd");
            }
            // printErrors runs after every click that did not move on to the signing page.
            printErrors(currentStep);
        }

        /// <summary>
        /// Applies the grid and role rules of committeeValid_Click without touching errorProvider1
        /// or the page. Each failure adds a hard error code to the "gridKomisja" entry of errorsD,
        /// and the same dictionary instance is returned. Row codes carry the row index, as in the
        /// click handler. Here size, quorum, chair count and deputy count are checked
        /// independently, so several role codes can come from one call, and a missed quorum is a
        /// hard error.
        /// </summary>
        private Dictionary<string, Errors> committeeValid(Dictionary<string, Errors> errorsD)
        {
            try
            {
                XmlNode nodeKomisja_sklad = committee.SelectSingleNode("/komisja_sklad");
                int wymaganaLPCO = Convert.ToInt32((nodeKomisja_sklad.Attributes.GetNamedItem("l_wymaganych").Value));
                int minLPCO = Convert.ToInt32((nodeKomisja_sklad.Attributes.GetNamedItem("min_l_wymaganych").Value));
                int przewodniczacy = 0;
                int zastepca = 0;
                int obecni = 0;
                string regexString = "^[^0-9<>&;:" + '"' + "]+$";

                int liczenie = 0;
                for (int x = 0; x < personList.Rows.Count - 1; x++)
                {

                    if (personList.Rows[x].Cells["action3"].Value != null && personList.Rows[x].Cells["action3"].Value.ToString().ToLower() == "true")
                    {
                        obecni++;
                    }
                    if (personList.Rows[x].Cells["Funkcja"].Value != null && personList.Rows[x].Cells["Funkcja"].Value.ToString().ToUpper() == "PRZEWODNICZĄCY" && personList.Rows[x].Cells["action3"].Value != null && personList.Rows[x].Cells["action3"].Value.ToString().ToLower() == "true")
                    {
                        przewodniczacy++;
                    }

                    if (personList.Rows[x].Cells["Funkcja"].Value != null && personList.Rows[x].Cells["Funkcja"].Value.ToString().ToUpper() == "ZASTĘPCA" && personList.Rows[x].Cells["action3"].Value != null && personList.Rows[x].Cells["action3"].Value.ToString().ToLower() == "true")
                    {
                        zastepca++;
                    }
                    if (personList.Rows[x].Cells["Funkcja"].Value == null || (personList.Rows[x].Cells["Funkcja"].Value != null && personList.Rows[x].Cells["Funkcja"].Value.ToString() == ""))
                    {
                        // The "gridKomisja" entry is created on first use: the indexer throws
                        // KeyNotFoundException when the entry is missing, and the catch adds an
                        // empty Errors and records the code there. Later codes in the same call go
                        // through the try, and an entry already present in errorsD is appended to.
                        try
                        {
                            errorsD["gridKomisja"].addHardError("FNW" + x.ToString());
                        }
                        catch(KeyNotFoundException)
                        {
                            errorsD.Add("gridKomisja", new Errors());
                            errorsD["gridKomisja"].addHardError("FNW" + x.ToString()); 
                        }
                    }
                    
                    if (personList.Rows[x].Cells["Imię"].Value == null || (personList.Rows[x].Cells["Imię"].Value != null && personList.Rows[x].Cells["Imię"].Value.ToString() == ""))
                    {
                        try
                        {
                            errorsD["gridKomisja"].addHardError("INW" + x.ToString());
                        }
                        catch(KeyNotFoundException)
                        {
                            errorsD.Add("gridKomisja", new Errors());
                            errorsD["gridKomisja"].addHardError("INW" + x.ToString()); 
                        }
                    }
                    else
                    {
                        if (!Regex.IsMatch(personList.Rows[x].Cells["Imię"].Value.ToString(), regexString))
                        {
                            try
                            {
                                errorsD["gridKomisja"].addHardError("F-INW" + x.ToString());
                            }
                            catch (KeyNotFoundException)
                            {
                                errorsD.Add("gridKomisja", new Errors());
                                errorsD["gridKomisja"].addHardError("F-INW" + x.ToString());
                            }
                        }
                    }
                    if (personList.Rows[x].Cells["Drugie imię"].Value != null && personList.Rows[x].Cells["Drugie imię"].Value.ToString() != "")
                    {
                        if (!Regex.IsMatch(personList.Rows[x].Cells["Drugie imię"].Value.ToString(), regexString))
                        {
                            try
                            {
                                errorsD["gridKomisja"].addHardError("F-I2NW" + x.ToString());
                            }
                            catch (KeyNotFoundException)
                            {
                                errorsD.Add("gridKomisja", new Errors());
                                errorsD["gridKomisja"].addHardError("F-I2NW" + x.ToString());
                            }
                        }
                    }
                    if (personList.Rows[x].Cells["Nazwisko"].Value == null || (personList.Rows[x].Cells["Nazwisko"].Value != null && personList.Rows[x].Cells["Nazwisko"].Value.ToString() == ""))
                    {
                        try
                        {
                            errorsD["gridKomisja"].addHardError("NNW" + x.ToString());
                        }
                        catch(KeyNotFoundException)
                        {
                            errorsD.Add("gridKomisja", new Errors());
                            errorsD["gridKomisja"].addHardError("NNW" + x.ToString()); 
                        }
                    }
                    else
                    {
                        
                        if (!Regex.IsMatch(personList.Rows[x].Cells["Nazwisko"].Value.ToString(), regexString))
                        {
                            try
                            {
                                errorsD["gridKomisja"].addHardError("F-NNW" + x.ToString());
                            }
                            catch(KeyNotFoundException)
                            {
                                errorsD.Add("gridKomisja", new Errors());
                                errorsD["gridKomisja"].addHardError("F-NNW" + x.ToString()); 
                            }
                        }
                    }
                }
                liczenie = personList.Rows.Count - 1;
                int kworum = Convert.ToInt32(Math.Ceiling(Convert.ToDouble(liczenie) / 2d));
                if (przewodniczacy > 0)
                {
                    // With at least one present chair, the size range and the quorum are each
                    // checked on their own, so both SNM10 and SNM10a can be added together.
                    if (liczenie < minLPCO || liczenie > wymaganaLPCO)
                    {
                        try
                        {
                            errorsD["gridKomisja"].addHardError("SNM10");
                        }
                        catch(KeyNotFoundException)
                        {
                            errorsD.Add("gridKomisja", new Errors());
                            errorsD["gridKomisja"].addHardError("SNM10"); 
                        }
                    }
                    if (obecni < kworum)
                    {
                        try
                        {
                            errorsD["gridKomisja"].addHardError("SNM10a");
                        }
                        catch(KeyNotFoundException)
                        {
                            errorsD.Add("gridKomisja", new Errors());
                            errorsD["gridKomisja"].addHardError("SNM10a"); 
                        }
                    }
                    // Two or more present deputies add SNM12a; zero or one is accepted.
                    if (zastepca>0 && zastepca != 1)
                    {
                        try
                        {
                            errorsD["gridKomisja"].addHardError("SNM12a");
                        }
                        catch(KeyNotFoundException)
                        {
                            errorsD.Add("gridKomisja", new Errors());
                            errorsD["gridKomisja"].addHardError("SNM12a"); 
                        }
                    }
                    // przewodniczacy is at least 1 here, so SNM11a is added only for two or more
                    // present chairs.
                    if (przewodniczacy != 1)
                    {
                        try
                        {
                            errorsD["gridKomisja"].addHardError("SNM11a");
                        }
                        catch(KeyNotFoundException)
                        {
                            errorsD.Add("gridKomisja", new Errors());
                            errorsD["gridKomisja"].addHardError("SNM11a"); 
                        }
                    }
                }
                else
                {
                    // Without a chair, any present deputy leads to the size and quorum checks, and
                    // a deputy count above one adds SNM12a as well.
                    if (zastepca > 0)
                    {
                        if (zastepca != 1)
                        {
                            try
                            {
                                errorsD["gridKomisja"].addHardError("SNM12a");
                            }
                            catch(KeyNotFoundException)
                            {
                                errorsD.Add("gridKomisja", new Errors());
                                errorsD["gridKomisja"].addHardError("SNM12a"); 
                            }
                        }
                        if (liczenie < minLPCO || liczenie > wymaganaLPCO)
                        {
                            try
                            {
                                errorsD["gridKomisja"].addHardError("SNM10");
                            }
                            catch(KeyNotFoundException)
                            {
                                errorsD.Add("gridKomisja", new Errors());
                                errorsD["gridKomisja"].addHardError("SNM10"); 
                            }
                        }
                        if (obecni < kworum)
                        {
                            try
                            {
                                errorsD["gridKomisja"].addHardError("SNM10a");
                            }
                            catch(KeyNotFoundException)
                            {
                                errorsD.Add("gridKomisja", new Errors());
                                errorsD["gridKomisja"].addHardError("SNM10a"); 
                            }
                        }
                    }
                    else
                    {
                        // With neither a present chair nor a present deputy, both SNM11 and SNM12
                        // are added, and size and quorum are still checked.
                        try
                        {
                            errorsD["gridKomisja"].addHardError("SNM11");
                        }
                        catch(KeyNotFoundException)
                        {
                            errorsD.Add("gridKomisja", new Errors());
                            errorsD["gridKomisja"].addHardError("SNM11"); 
                        }
                        try
                        {
                            errorsD["gridKomisja"].addHardError("SNM12");
                        }
                        catch(KeyNotFoundException)

                        {
                            errorsD.Add("gridKomisja", new Errors());
                            errorsD["gridKomisja"].addHardError("SNM12"); 
                        }
                        if (liczenie < minLPCO || liczenie > wymaganaLPCO)
                        {
                            try
                            {
                                errorsD["gridKomisja"].addHardError("SNM10");
                            }
                            catch(KeyNotFoundException)
                            {
                                errorsD.Add("gridKomisja", new Errors());
                                errorsD["gridKomisja"].addHardError("SNM10"); 
                            }
                        }
                        if (obecni < kworum)
                        {
                            try
                            {
                                errorsD["gridKomisja"].addHardError("SNM10a");
                            }
                            catch(KeyNotFoundException)
                            {
                                errorsD.Add("gridKomisja", new Errors());
                                errorsD["gridKomisja"].addHardError("SNM10a"); 
                            }
                        }
                    }
                }
            }
            catch (XmlException)
            {
                // After an XML error or a null node, a message is shown and errorsD is returned
                // with whatever codes were added before the exception.
                MessageBox.Show("Nieprawidłowy XML", "Błąd");
            }
            catch(NullReferenceException)
            {
                MessageBox.Show("Podanno inny xml niz header", "Błąd");
            }
            return errorsD;
        }
        /// <summary>
        /// Validated handler for a TextBox. A non-empty text outside the allowed characters sets an
        /// "ErrorType" message on the box for the step that stepControl returns, turns the box red
        /// on the info background, and sets error. An empty text does nothing, so it neither raises
        /// nor clears the message.
        /// </summary>
        private void text_Validated(object sender, EventArgs e)
		{
			// Allowed characters are digits, Latin letters and Polish letters plus Ä Ö Ü Ë in both
			// cases, parentheses, space, comma, period, colon, hyphen, en dash and underscore, and
			// the + requires at least one of them. "Nr 5 (A)" passes, while "a;b" and "x/y" fail.
			string Pattern = "^[0-9a-ząćęłńóśźżA-ZĄĆĘŁŃÓŚŹŻÄÖÜËäöüë() ,\\.:\\-–_]+$";
			if ((sender as TextBox).Text != "")
			{
				if (!Regex.IsMatch((sender as TextBox).Text, Pattern))
				{
                    errorProvider1.SetErrorWithCount((sender as TextBox), "Dozwolone tylko litery, cyfry, spacja, przecinek, kropka, dwukropek, myslnik, podłoga i nawiasy okrągłe", "ErrorType", stepControl(sender));
					(sender as TextBox).ForeColor = Color.Red;
					(sender as TextBox).BackColor = SystemColors.Info;
					error = true;
				}
				else
				{
                    errorProvider1.SetErrorWithCount((sender as TextBox), "", "ErrorType", stepControl(sender));
                    // Colours go back to normal only when hasError reports nothing else on the
                    // box, since the message cleared just above is only the one under the
                    // "ErrorType" key.
                    if (!errorProvider1.hasError((sender as TextBox)))
					{
						(sender as TextBox).ForeColor = Color.Black;
						(sender as TextBox).BackColor = SystemColors.Window;
					}
				}
			}
		}
        /// <summary>
        /// Uses the same pattern as text_Validated but has no side effects. Unlike that handler, it
        /// reports an empty string as invalid.
        /// </summary>
        private bool text_isValid(string value)
        {
            string Pattern = "^[0-9a-ząćęłńóśźżA-ZĄĆĘŁŃÓŚŹŻÄÖÜËäöüë() ,\\.:\\-–_]+$";
            if (value != "")
            {
                if (!Regex.IsMatch(value, Pattern))
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            return false;
        }
    }
}
