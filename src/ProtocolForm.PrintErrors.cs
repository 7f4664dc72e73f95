/*
 * Builds the validation summary for the protocol form from three collections of messages: errors,
 * warnings and print-blocking warnings, each read from errorProvider1. For each collection it
 * sorts every message by the step string of its SOLLATECValue into a header group, a steps
 * one-and-two group, a step three group and a committee group. It stacks those groups as labels on
 * one of three panels (errorPanel, warningPanel, errorWarningPanel). It also joins each field's
 * messages into a tooltip on the matching input control. The three panels are then placed one
 * under another, with hidden ones skipped. A menu handler saves the protocol through
 * saves(currentStep) and reports the result in a message box.
 */
using Kalkulator1.AdditionalClass;
using Kalkulator1.validation;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace Kalkulator1
{
    public partial class ProtocolForm : Form
    {
        /// <summary>
        /// Runs three passes that share one shape, for errors, then warnings, then print-blocking
        /// warnings. Each pass makes four heading labels, groups messages under them, sets field
        /// tooltips, lays out the non-empty groups and shows or hides its panel. The panels are
        /// positioned last, from the visibility and height of the ones above them. A step of 1
        /// changes only the heading text. A step of 2 additionally sets tooltips on Form2panel
        /// controls.
        /// </summary>
        void printErrors(int step)
        {
            // All tooltips are dropped first, so a field that no longer has a message does not
            // keep the text from an earlier run.
            tooltipErrors.RemoveAll();
            // Only the text of the second heading in each pass depends on step. A step of 1 gives
            // "Krok 1"; any other value, 2 or otherwise, keeps the combined "Krok 1 i 2".
            string errorStep = "Krok 1 i 2";
            if(step == 1)
            {
                errorStep = "Krok 1";
            }
            // The wait panel stays up while labels are built and is hidden at the very end of the
            // method.
            wait.setWaitPanel("Trwa wypisywanie błędów", "Proszę czekać");
            wait.setVisible(true);
            // clearErrors runs before the panels are refilled, and each panel's visibility is
            // later decided by its Controls.Count, so that count should only reflect labels added
            // in this run.
            clearErrors();
            // Each collection maps a field key to an inner dictionary of SOLLATECValue entries.
            // The outer key is also used as a control name for the tooltip lookups below.
            var errors = errorProvider1.getErrors();
            var warnings = errorProvider1.getWarnings();
            var hardwarnings = errorProvider1.getHardWarnings();

            // x never changes, so every label sits at the panel's left edge. The error panel's
            // first group starts 20 pixels down.
            int x = 0;
            int y = 20;

            // The header-group heading is bold 9pt red, while messages are 8pt. MaximumSize has
            // width panel minus 20 and height 0, and 0 leaves height unbounded, so an AutoSize
            // label wraps long text and grows taller instead of being cut off.
            Label Heading = new Label();
            Heading.Text = "Błędy (Nagłówek)";
            Heading.AutoSize = true;
            Heading.MaximumSize = new Size(errorPanel.Size.Width - 20, 0);
            Heading.Font = new Font(myfont, 9f, System.Drawing.FontStyle.Bold);
            Heading.ForeColor = System.Drawing.Color.Red;
            Heading.Padding = new Padding(10, 0, 10, 0);

            // The heading is always element 0 of its list. The layout below therefore treats a
            // Count above 1 as "this group has messages" and gives index 0 the larger gap.
            List<Label> errorLabelsNaglowek = new List<Label>();
            errorLabelsNaglowek.Add(Heading);

            // With step 1 this heading reads "Błędy (Krok 1)"; with step 2 it reads "Błędy (Krok 1
            // i 2)".
            Label Heading2 = new Label();
            Heading2.Text = "Błędy (" + errorStep + ")";
            Heading2.AutoSize = true;
            Heading2.MaximumSize = new Size(errorPanel.Size.Width - 20, 0);
            Heading2.Font = new Font(myfont, 9f, System.Drawing.FontStyle.Bold);
            Heading2.ForeColor = System.Drawing.Color.Red;
            Heading2.Padding = new Padding(10, 0, 10, 0);

            // Collects messages whose step is "1" or "2", since both steps share one group.
            List<Label> errorLabels1_2 = new List<Label>();
            errorLabels1_2.Add(Heading2);

            // The step three heading has fixed text whatever step is passed in.
            Label Heading3 = new Label();
            Heading3.Text = "Błędy (Krok 3)";
            Heading3.AutoSize = true;
            Heading3.MaximumSize = new Size(errorPanel.Size.Width - 20, 0);
            Heading3.Font = new Font(myfont, 9f, System.Drawing.FontStyle.Bold);
            Heading3.ForeColor = System.Drawing.Color.Red;
            Heading3.Padding = new Padding(10, 0, 10, 0);

            List<Label> errorLabels3 = new List<Label>();
            errorLabels3.Add(Heading3);

            // The committee group is filled from step "4" messages, which produce labels but no
            // tooltip.
            Label Heading4 = new Label();
            Heading4.Text = "Błędy (Komisja)";
            Heading4.AutoSize = true;
            Heading4.MaximumSize = new Size(errorPanel.Size.Width - 20, 0);
            Heading4.Font = new Font(myfont, 9f, System.Drawing.FontStyle.Bold);
            Heading4.ForeColor = System.Drawing.Color.Red;
            Heading4.Padding = new Padding(10, 0, 10, 0);

            List<Label> errorLabelsKomisja = new List<Label>();
            errorLabelsKomisja.Add(Heading4);

            // Each iteration handles one field key, gathering its messages into labels and three
            // tooltip strings, then attaching those strings to that key's controls.
            foreach (KeyValuePair<string, Dictionary<string, SOLLATECValue>> error in errors)
            {

                var outerDictionary = error;
                // hr, mr and mrk are reset for every key, so a tooltip holds only that field's
                // messages. They receive step "-1", step "1"/"2" and step "3" messages
                // respectively.
                String hr = "";
                String mr = "";
                String mrk = "";
                foreach (KeyValuePair<string, SOLLATECValue> error2 in outerDictionary.Value)
                {
                    var dictionary = error2;

                    // Looking the value up again through errors by both keys reaches the same
                    // entry that dictionary.Value already holds.
                    String tmpMessage = errors[outerDictionary.Key][dictionary.Key].getMessage();
              
                    // A label is built for every message, even one that turns out to be a repeat.
                    // A repeated label is just never added to a list and so never shown.
                    Label tmpLabel = new Label();
                    tmpLabel.Text = tmpMessage;
                    tmpLabel.AutoSize = true;
                    tmpLabel.MaximumSize = new Size(errorPanel.Size.Width - 20, 0);
                    tmpLabel.Font = new Font(myfont, 8f);
                    tmpLabel.ForeColor = System.Drawing.Color.Red;
                    tmpLabel.Padding = new Padding(10, 0, 10, 0);

                    // Steps are compared as strings. A single value can match at most one of the
                    // four branches, and any step other than "-1", "1", "2", "3" or "4" is dropped
                    // from both labels and tooltips.
                    if (dictionary.Value.getStep() == "-1")
                    {
                        // The label is added only when isDoubled returns false for this list and
                        // text, but the message still goes into hr below. This means a tooltip can
                        // repeat text that the panel shows only once.
                        if (!isDoubled(errorLabelsNaglowek, tmpMessage))
                        {
                            errorLabelsNaglowek.Add(tmpLabel);
                        }
                        // Messages are joined with a newline. For example, "A" then "B" makes hr
                        // go from "" to "A" to "A\nB"; the empty check prevents a leading newline.
                        if (hr != "")
                        {
                            hr = hr + '\n' + tmpMessage;
                        }
                        else
                        {
                            hr = hr + tmpMessage;
                        }

                    }
                    // Steps "1" and "2" feed both the same label group and the same tooltip string
                    // mr.
                    if (dictionary.Value.getStep() == "1" || dictionary.Value.getStep() == "2")
                    {
                       
                        if (!isDoubled(errorLabels1_2, tmpMessage))
                        {
                            errorLabels1_2.Add(tmpLabel);
                        }
                        if (mr != "")
                        {
                            mr = mr + '\n' + tmpMessage;
                        }
                        else
                        {
                            mr = mr + tmpMessage;
                        }
                    }
                    // Step "3" text goes to mrk, which targets SummationPanel or raportPanel
                    // rather than the step forms.
                    if (dictionary.Value.getStep() == "3")
                    {
                       
                        if (!isDoubled(errorLabels3, tmpMessage))
                        {
                            errorLabels3.Add(tmpLabel);
                        }
                        if (mrk != "")
                        {
                            mrk = mrk + '\n' + tmpMessage;
                        }
                        else
                        {
                            mrk = mrk + tmpMessage;
                        }
                    }
                    // Committee messages only get labels; no tooltip string is built for them.
                    if (dictionary.Value.getStep() == "4")
                    {
                        
                        if (!isDoubled(errorLabelsKomisja, tmpMessage))
                        {
                            errorLabelsKomisja.Add(tmpLabel);
                        }
                    }

                }
                // Controls[key] on a control collection returns null when no child has that name.
                // Reading Enabled then throws, and the empty catch skips only this field's header
                // tooltip.
                try {

                    if (hr != "")
                    {
                        // A disabled control is left without a tooltip even when it has messages.
                        if (protocolHeader.Controls[outerDictionary.Key].Enabled) {
                            tooltipErrors.SetToolTip(protocolHeader.Controls[outerDictionary.Key], hr);
                           }
                    }
                } catch (Exception ex)
                {

                }
                // Both step-form panels share one try. If the key names no control in Form1panel,
                // the exception also skips the Form2panel tooltip for this key.
                try {
                    if (mr != "")
                    {
                        if (Form1panel.Controls[outerDictionary.Key].Enabled) {
                            tooltipErrors.SetToolTip(Form1panel.Controls[outerDictionary.Key], mr);
                           }
                        // Form2panel is used only when step is 2. For step 1, only Form1panel gets
                        // the mr text.
                        if (step == 2)
                        {
                            if (Form2panel.Controls[outerDictionary.Key].Enabled) {
                                tooltipErrors.SetToolTip(Form2panel.Controls[outerDictionary.Key], mr);
                              }
                        }
                    }
                } catch (Exception ex) { }
                try
                {
                    if (mrk != "")
                    {

                        // SummationPanel is tried first. raportPanel is consulted only when that
                        // lookup throws, so a disabled control found on SummationPanel ends the
                        // search without a fallback.
                        try
                        {
                            if (SummationPanel.Controls[outerDictionary.Key].Enabled)
                            {
                                tooltipErrors.SetToolTip(SummationPanel.Controls[outerDictionary.Key], mrk);
                            
                            }
                        }
                        catch (Exception ex4)
                        {
                            try
                            {
                                if (raportPanel.Controls[outerDictionary.Key].Enabled)
                                {
                                    tooltipErrors.SetToolTip(raportPanel.Controls[outerDictionary.Key], mrk);

                                }
                            }
                            catch (Exception ex2)
                            {

                            }
                        }
                    }
                }
                catch (Exception ex2)
                {

                }

            }

            // A group is drawn only if it holds more than its heading. Labels go down the panel by
            // their own Height plus a gap.
            if (errorLabelsNaglowek.Count > 1)
            {
                for (int i = 0; i < errorLabelsNaglowek.Count(); i++)
                {
                    // The heading is followed by a 20-pixel gap and each message by 5. For
                    // example, with y at 20, a 15-pixel heading puts the first message at y 55. A
                    // 13-pixel message then moves y to 73, and the closing 20 after the loop
                    // separates this group from the next.
                    if (i == 0)
                    {
                        errorLabelsNaglowek[i].Location = new System.Drawing.Point(x, y);
                        errorPanel.Controls.Add(errorLabelsNaglowek[i]);
                        y = y + errorLabelsNaglowek[i].Height + 20;
                    }
                    else
                    {
                        errorLabelsNaglowek[i].Location = new System.Drawing.Point(x, y);
                        errorPanel.Controls.Add(errorLabelsNaglowek[i]);
                        y = y + errorLabelsNaglowek[i].Height + 5;
                    }
                }
                y = y + 20;
            }

            // The steps one-and-two group continues from the y left by the header group, or from
            // 20 if that group was empty.
            if (errorLabels1_2.Count > 1)
            {
                for (int i = 0; i < errorLabels1_2.Count(); i++)
                {
                    if (i == 0)
                    {
                        errorLabels1_2[i].Location = new System.Drawing.Point(x, y);
                        errorPanel.Controls.Add(errorLabels1_2[i]);
                        y = y + errorLabels1_2[i].Height + 20;
                    }
                    else
                    {
                        errorLabels1_2[i].Location = new System.Drawing.Point(x, y);
                        errorPanel.Controls.Add(errorLabels1_2[i]);
                        y = y + errorLabels1_2[i].Height + 5;
                    }
                }
                y = y + 20;
            }

            // The step three group stacks below whatever groups above it were drawn.
            if (errorLabels3.Count > 1)
            {
                for (int i = 0; i < errorLabels3.Count(); i++)
                {
                    if (i == 0)
                    {
                        errorLabels3[i].Location = new System.Drawing.Point(x, y);
                        errorPanel.Controls.Add(errorLabels3[i]);
                        y = y + errorLabels3[i].Height + 20;
                    }
                    else
                    {
                        errorLabels3[i].Location = new System.Drawing.Point(x, y);
                        errorPanel.Controls.Add(errorLabels3[i]);
                        y = y + errorLabels3[i].Height + 5;
                    }
                }
                y = y + 20;
            }

            // The committee group is last in the error panel.
            if (errorLabelsKomisja.Count > 1)
            {
                for (int i = 0; i < errorLabelsKomisja.Count(); i++)
                {
                    if (i == 0)
                    {
                        errorLabelsKomisja[i].Location = new System.Drawing.Point(x, y);
                        errorPanel.Controls.Add(errorLabelsKomisja[i]);
                        y = y + errorLabelsKomisja[i].Height + 20;
                    }
                    else
                    {
                        errorLabelsKomisja[i].Location = new System.Drawing.Point(x, y);
                        errorPanel.Controls.Add(errorLabelsKomisja[i]);
                        y = y + errorLabelsKomisja[i].Height + 5;
                    }
                }
                y = y + 20;
            }

            // The error panel is shown only when at least one label was added. Its visibility is
            // read later to position the panels below it.
            errorPanel.Visible = true;

            if (errorPanel.Controls.Count == 0)
            {
                errorPanel.Visible = false;
            }

            // The warning panel restarts the vertical position at its own top.
            x = 0;
            y = 0;

            // Only this heading gets a location at creation; the layout loop overwrites it anyway.
            Label HeadingW = new Label();
            HeadingW.Text = "Ostrzeżenia (Nagłówek)";
            HeadingW.AutoSize = true;
            HeadingW.MaximumSize = new Size(errorPanel.Size.Width - 20, 0);
            HeadingW.Font = new Font(myfont, 9f, System.Drawing.FontStyle.Bold);
            HeadingW.ForeColor = System.Drawing.Color.DodgerBlue;
            HeadingW.Padding = new Padding(10, 0, 10, 0);
            HeadingW.Location = new System.Drawing.Point(x, y);
            // y is advanced by this heading's height plus 20 before any warning label is placed.
            // The first drawn warning group therefore starts that far down, not at the panel's
            // top.
            y = y + HeadingW.Height + 20;

            List<Label> warningLabelsNaglowek = new List<Label>();
            warningLabelsNaglowek.Add(HeadingW);

            Label HeadingW2 = new Label();
            HeadingW2.Text = "Ostrzeżenia (" + errorStep+")";
            HeadingW2.AutoSize = true;
            HeadingW2.MaximumSize = new Size(errorPanel.Size.Width - 20, 0);
            HeadingW2.Font = new Font(myfont, 9f, System.Drawing.FontStyle.Bold);
            HeadingW2.ForeColor = System.Drawing.Color.DodgerBlue;
            HeadingW2.Padding = new Padding(10, 0, 10, 0);

            // The warning headings mirror the error ones in a blue colour, with the same
            // step-dependent text in the second heading.
            List<Label> warningLabels1_2 = new List<Label>();
            warningLabels1_2.Add(HeadingW2);

            Label HeadingW3 = new Label();
            HeadingW3.Text = "Ostrzeżenia (Krok 3)";
            HeadingW3.AutoSize = true;
            HeadingW3.MaximumSize = new Size(errorPanel.Size.Width - 20, 0);
            HeadingW3.Font = new Font(myfont, 9f, System.Drawing.FontStyle.Bold);
            HeadingW3.ForeColor = System.Drawing.Color.DodgerBlue;
            HeadingW3.Padding = new Padding(10, 0, 10, 0);

            List<Label> warningLabels3 = new List<Label>();
            warningLabels3.Add(HeadingW3);

            Label HeadingW4 = new Label();
            HeadingW4.Text = "Ostrzeżenia (Komisja)";
            HeadingW4.AutoSize = true;
            HeadingW4.MaximumSize = new Size(errorPanel.Size.Width - 20, 0);
            HeadingW4.Font = new Font(myfont, 9f, System.Drawing.FontStyle.Bold);
            HeadingW4.ForeColor = System.Drawing.Color.DodgerBlue;
            HeadingW4.Padding = new Padding(10, 0, 10, 0);

            List<Label> warningLabelsKomisja = new List<Label>();
            warningLabelsKomisja.Add(HeadingW4);

            // This loop follows the same grouping as the error loop, and as there a key that
            // names no control in a panel skips only that field's tooltip.
            foreach (KeyValuePair<string, Dictionary<string, SOLLATECValue>> warning in warnings)
            {

                // The same per-key grouping and tooltip attachment as the error pass, but using
                // blue labels from the warnings collection.
                var outerDictionary = warning;
                String hr = "";
                String mr = "";
                String mrk = "";
                foreach (KeyValuePair<string, SOLLATECValue> warning2 in outerDictionary.Value)
                {
                    var dictionary = warning2;
                    Label tmpLabel = new Label();

                    // Warning labels are sized against errorPanel's width, as error labels are.
                    String tmpMessage = warnings[outerDictionary.Key][dictionary.Key].getMessage();
                    tmpLabel.Text = tmpMessage;
                    tmpLabel.AutoSize = true;
                    tmpLabel.MaximumSize = new Size(errorPanel.Size.Width - 20, 0);
                    tmpLabel.Font = new Font(myfont, 8f);
                    tmpLabel.ForeColor = System.Drawing.Color.DodgerBlue;
                    tmpLabel.Padding = new Padding(10, 0, 10, 0);
                    // Step values route warnings exactly as they route errors. Unknown steps are
                    // dropped, and step "4" produces labels only.
                    if (dictionary.Value.getStep() == "-1")
                    {
                        // The isDoubled check here is made only within the warning header list, so
                        // a text already shown as an error can still appear as a warning.
                        if (!isDoubled(warningLabelsNaglowek, tmpMessage))
                        {
                            warningLabelsNaglowek.Add(tmpLabel);
                        }
                        if (hr != "")
                        {
                            hr = hr + '\n' + tmpMessage;
                        }
                        else
                        {
                            hr = hr + tmpMessage;
                        }
                    }
                    if (dictionary.Value.getStep() == "1" || dictionary.Value.getStep() == "2")
                    {
                        
                        if (!isDoubled(warningLabels1_2, tmpMessage))
                        {
                            warningLabels1_2.Add(tmpLabel);
                        }
                        if (mr != "")
                        {
                            mr = mr + '\n' + tmpMessage;
                        }
                        else
                        {
                            mr = mr + tmpMessage;
                        }
                    }
                    if (dictionary.Value.getStep() == "3")
                    {
                       
                        if (!isDoubled(warningLabels3, tmpMessage))
                        {
                            warningLabels3.Add(tmpLabel);
                        }
                        if (mrk != "")
                        {
                            mrk = mrk + '\n' + tmpMessage;
                        }
                        else
                        {
                            mrk = mrk + tmpMessage;
                        }
                    }
                    if (dictionary.Value.getStep() == "4")
                    {
                      
                        if (!isDoubled(warningLabelsKomisja, tmpMessage))
                        {
                            warningLabelsKomisja.Add(tmpLabel);
                        }
                    }

                }
                // A missing header control makes the indexer return null and the resulting
                // exception is swallowed, skipping only this tooltip.
                try {
                    if (hr != "")
                    {
                        // SetToolTip replaces any text this same ToolTip set on the control
                        // earlier in the method. A field with both errors and warnings in the same
                        // group therefore ends up showing only the warning text.
                        if (protocolHeader.Controls[outerDictionary.Key].Enabled) {
                            tooltipErrors.SetToolTip(protocolHeader.Controls[outerDictionary.Key], hr);
                          }
                    }
                } catch (Exception ex) { }
                // As in the error pass, a failed Form1panel lookup also prevents the Form2panel
                // tooltip.
                try {
                    if (mr != "")
                    {
                        if (Form1panel.Controls[outerDictionary.Key].Enabled) {
                            tooltipErrors.SetToolTip(Form1panel.Controls[outerDictionary.Key], mr);
                          }
                        if (step == 2)
                        {
                            if (Form2panel.Controls[outerDictionary.Key].Enabled) {
                                tooltipErrors.SetToolTip(Form2panel.Controls[outerDictionary.Key], mr);
                            }

                        }
                    }
                } catch (Exception ex) { }
                // A step three warning goes to SummationPanel when that panel has the key,
                // otherwise to raportPanel.
                try
                {
                    if (mrk != "")
                    {

                        try
                        {
                            if (SummationPanel.Controls[outerDictionary.Key].Enabled)
                            {
                                tooltipErrors.SetToolTip(SummationPanel.Controls[outerDictionary.Key], mrk);
                          
                            }
                        }
                        catch (Exception ex3)
                        {
                            try
                            {
                                if (raportPanel.Controls[outerDictionary.Key].Enabled)
                                {
                                    tooltipErrors.SetToolTip(raportPanel.Controls[outerDictionary.Key], mrk);

                                }
                            }
                            catch (Exception ex)
                            {

                            }
                        }
                    }
                }
                catch (Exception ex2)
                {

                }

            }


            // Warning groups are stacked on warningPanel with the same 20/5/20 spacing as the
            // error groups.
            if (warningLabelsNaglowek.Count > 1)
            {
                for (int i = 0; i < warningLabelsNaglowek.Count(); i++)
                {
                    if (i == 0)
                    {
                        warningLabelsNaglowek[i].Location = new System.Drawing.Point(x, y);
                        warningPanel.Controls.Add(warningLabelsNaglowek[i]);
                        y = y + warningLabelsNaglowek[i].Height + 20;
                    }
                    else
                    {
                        warningLabelsNaglowek[i].Location = new System.Drawing.Point(x, y);
                        warningPanel.Controls.Add(warningLabelsNaglowek[i]);
                        y = y + warningLabelsNaglowek[i].Height + 5;
                    }
                }
                y = y + 20;
            }

            if (warningLabels1_2.Count > 1)
            {
                for (int i = 0; i < warningLabels1_2.Count(); i++)
                {
                    if (i == 0)
                    {
                        warningLabels1_2[i].Location = new System.Drawing.Point(x, y);
                        warningPanel.Controls.Add(warningLabels1_2[i]);
                        y = y + warningLabels1_2[i].Height + 20;
                    }
                    else
                    {
                        warningLabels1_2[i].Location = new System.Drawing.Point(x, y);
                        warningPanel.Controls.Add(warningLabels1_2[i]);
                        y = y + warningLabels1_2[i].Height + 5;
                    }
                }
                y = y + 20;
            }

            if (warningLabels3.Count > 1)
            {
                for (int i = 0; i < warningLabels3.Count(); i++)
                {
                    if (i == 0)
                    {
                        warningLabels3[i].Location = new System.Drawing.Point(x, y);
                        warningPanel.Controls.Add(warningLabels3[i]);
                        y = y + warningLabels3[i].Height + 20;
                    }
                    else
                    {
                        warningLabels3[i].Location = new System.Drawing.Point(x, y);
                        warningPanel.Controls.Add(warningLabels3[i]);
                        y = y + warningLabels3[i].Height + 5;
                    }
                }
                y = y + 20;
            }

            if (warningLabelsKomisja.Count > 1)
            {
                for (int i = 0; i < warningLabelsKomisja.Count(); i++)
                {
                    if (i == 0)
                    {
                        warningLabelsKomisja[i].Location = new System.Drawing.Point(x, y);
                        warningPanel.Controls.Add(warningLabelsKomisja[i]);
                        y = y + warningLabelsKomisja[i].Height + 20;
                    }
                    else
                    {
                        warningLabelsKomisja[i].Location = new System.Drawing.Point(x, y);
                        warningPanel.Controls.Add(warningLabelsKomisja[i]);
                        y = y + warningLabelsKomisja[i].Height + 5;
                    }
                }
                y = y + 20;
            }

            // The warning panel is hidden when no warning label was added.
            warningPanel.Visible = true;

            if (warningPanel.Controls.Count == 0)
            {
                warningPanel.Visible = false;
            }

            // With errors shown, warnings start 10 pixels below the error panel's current height.
            // Without them, warnings take the top spot at (4, 3).
            if (errorPanel.Visible)
            {
                warningPanel.Location = new System.Drawing.Point(errorPanel.Location.X, errorPanel.Location.Y + errorPanel.Size.Height + 10);
            }
            else
            {
                warningPanel.Location = new System.Drawing.Point(4, 3);
            }

            // The print-blocking panel also lays out from its own top, without the heading offset
            // used for warnings.
            x = 0;
            y = 0;

            // The print-blocking headings are sized against errorWarningPanel's width.
            Label HeadingWH = new Label();
            HeadingWH.Text = "Ostrzeżenia blokujące wydruk (Nagłówek)";
            HeadingWH.AutoSize = true;
            HeadingWH.MaximumSize = new Size(errorWarningPanel.Size.Width - 20, 0);
            HeadingWH.Font = new Font(myfont, 9f, System.Drawing.FontStyle.Bold);
            HeadingWH.ForeColor = System.Drawing.Color.DodgerBlue;
            HeadingWH.Padding = new Padding(10, 0, 10, 0);
         

            // The header group for print-blocking warnings follows the same rule: its heading is
            // at index 0, and the group is shown only if Count is above 1.
            List<Label> HwarningLabelsNaglowek = new List<Label>();
            HwarningLabelsNaglowek.Add(HeadingWH);

            // With step 1 this heading ends in "(Krok 1)"; otherwise it ends in "(Krok 1 i 2)".
            Label HeadingWX2 = new Label();
            HeadingWX2.Text = "Ostrzeżenia blokujące wydruk (" + errorStep + ")";
            HeadingWX2.AutoSize = true;
            HeadingWX2.MaximumSize = new Size(errorWarningPanel.Size.Width - 20, 0);
            HeadingWX2.Font = new Font(myfont, 9f, System.Drawing.FontStyle.Bold);
            HeadingWX2.ForeColor = System.Drawing.Color.DodgerBlue;
            HeadingWX2.Padding = new Padding(10, 0, 10, 0);

            List<Label> HwarningLabels1_2 = new List<Label>();
            HwarningLabels1_2.Add(HeadingWX2);

            Label HeadingWX3 = new Label();
            HeadingWX3.Text = "Ostrzeżenia blokujące wydruk (Krok 3)";
            HeadingWX3.AutoSize = true;
            HeadingWX3.MaximumSize = new Size(errorWarningPanel.Size.Width - 20, 0);
            HeadingWX3.Font = new Font(myfont, 9f, System.Drawing.FontStyle.Bold);
            HeadingWX3.ForeColor = System.Drawing.Color.DodgerBlue;
            HeadingWX3.Padding = new Padding(10, 0, 10, 0);
           

            List<Label> HwarningLabels3 = new List<Label>();
            HwarningLabels3.Add(HeadingWX3);
          

            Label HeadingWX4 = new Label();
            HeadingWX4.Text = "Ostrzeżenia blokujące wydruk (Komisja)";
            HeadingWX4.AutoSize = true;
            HeadingWX4.MaximumSize = new Size(errorWarningPanel.Size.Width - 20, 0);
            HeadingWX4.Font = new Font(myfont, 9f, System.Drawing.FontStyle.Bold);
            HeadingWX4.ForeColor = System.Drawing.Color.DodgerBlue;
            HeadingWX4.Padding = new Padding(10, 0, 10, 0);
            
            List<Label> HwarningLabelsKomisja = new List<Label>();
            HwarningLabelsKomisja.Add(HeadingWX4);

            // Print-blocking warnings are grouped like the others, with the same guarded lookups
            // and the same raportPanel fallback for step three keys.
            foreach (KeyValuePair<string, Dictionary<string, SOLLATECValue>> hardwarning in hardwarnings)
            {

                // The third pass reads hardwarnings and feeds the same four groups and three
                // tooltip strings.
                var outerDictionary = hardwarning;
                String hr = "";
                String mr = "";
                String mrk = "";
                foreach (KeyValuePair<string, SOLLATECValue> warning2 in outerDictionary.Value)
                {
                    var dictionary = warning2;
                    Label tmpLabel = new Label();

                    String tmpMessage = hardwarnings[outerDictionary.Key][dictionary.Key].getMessage();
                    tmpLabel.Text = tmpMessage;
                    tmpLabel.AutoSize = true;
                    // The message labels here take their maximum width from errorPanel while the
                    // headings use errorWarningPanel, so wrapping follows errorPanel's width.
                    tmpLabel.MaximumSize = new Size(errorPanel.Size.Width - 20, 0);
                    tmpLabel.Font = new Font(myfont, 8f);
                    tmpLabel.ForeColor = System.Drawing.Color.DodgerBlue;
                    tmpLabel.Padding = new Padding(10, 0, 10, 0);
                    // Step routing matches the two earlier passes.
                    if (dictionary.Value.getStep() == "-1")
                    {
                        if (!isDoubled(HwarningLabelsNaglowek, tmpMessage))
                        {
                            HwarningLabelsNaglowek.Add(tmpLabel);
                        }
                        if (hr != "")
                        {
                            hr = hr + '\n' + tmpMessage;
                        }
                        else
                        {
                            hr = hr + tmpMessage;
                        }
                    }
                    if (dictionary.Value.getStep() == "1" || dictionary.Value.getStep() == "2")
                    {
                        
                        if (!isDoubled(HwarningLabels1_2, tmpMessage))
                        {
                            HwarningLabels1_2.Add(tmpLabel);
                        }
                        if (mr != "")
                        {
                            mr = mr + '\n' + tmpMessage;
                        }
                        else
                        {
                            mr = mr + tmpMessage;
                        }
                    }
                    if (dictionary.Value.getStep() == "3")
                    {
                   
                        if (!isDoubled(HwarningLabels3, tmpMessage))
                        {
                            HwarningLabels3.Add(tmpLabel);
                        }
                        if (mrk != "")
                        {
                            mrk = mrk + '\n' + tmpMessage;
                        }
                        else
                        {
                            mrk = mrk + tmpMessage;
                        }
                    }
                    if (dictionary.Value.getStep() == "4")
                    {
                       
                        if (!isDoubled(HwarningLabelsKomisja, tmpMessage))
                        {
                            HwarningLabelsKomisja.Add(tmpLabel);
                        }
                    }

                }
                // The header tooltip is set only if the key names an enabled control in
                // protocolHeader. A later SetToolTip on the same control replaces the earlier
                // warning or error text.
                try {
                    if (hr != "")
                    {
                        if (protocolHeader.Controls[outerDictionary.Key].Enabled) {
                            tooltipErrors.SetToolTip(protocolHeader.Controls[outerDictionary.Key], hr);
                          }
                    }
                } catch (Exception ex) { }
                // Form2panel is again reached only when step is 2 and the Form1panel lookup did
                // not throw.
                try {
                    if (mr != "")
                    {
                        if (Form1panel.Controls[outerDictionary.Key].Enabled) {
                            tooltipErrors.SetToolTip(Form1panel.Controls[outerDictionary.Key], mr);
                          }
                        if (step == 2)
                        {
                            if(Form2panel.Controls[outerDictionary.Key].Enabled)
                            {
                                tooltipErrors.SetToolTip(Form2panel.Controls[outerDictionary.Key], mr);
                            }
                       
                        }
                    }
                } catch (Exception ex) { }
                // Here no outer try wraps the block. Each panel lookup still has its own catch, so
                // a key found in neither panel is skipped quietly.
                if (mrk != "")
                {
                    try {
                        if (SummationPanel.Controls[outerDictionary.Key].Enabled) {
                            tooltipErrors.SetToolTip(SummationPanel.Controls[outerDictionary.Key], mrk);
                           }
                    } catch (Exception ex) {
                        try {
                            if (raportPanel.Controls[outerDictionary.Key].Enabled) {
                                tooltipErrors.SetToolTip(raportPanel.Controls[outerDictionary.Key], mrk);
                            }
                        } catch (Exception ex2) { }
                    }
                }
            }

            // The print-blocking groups are laid out on errorWarningPanel with the same spacing
            // rules.
            if (HwarningLabelsNaglowek.Count > 1)
            {
                for (int i = 0; i < HwarningLabelsNaglowek.Count(); i++)
                {
                    if (i == 0)
                    {
                        HwarningLabelsNaglowek[i].Location = new System.Drawing.Point(x, y);
                        errorWarningPanel.Controls.Add(HwarningLabelsNaglowek[i]);
                        y = y + HwarningLabelsNaglowek[i].Height + 20;
                    }
                    else
                    {
                        HwarningLabelsNaglowek[i].Location = new System.Drawing.Point(x, y);
                        errorWarningPanel.Controls.Add(HwarningLabelsNaglowek[i]);
                        y = y + HwarningLabelsNaglowek[i].Height + 5;
                    }
                }
                y = y + 20;
            }

            // The steps one-and-two group of print-blocking warnings follows the header group.
            if (HwarningLabels1_2.Count > 1)
            {
                for (int i = 0; i < HwarningLabels1_2.Count(); i++)
                {
                    if (i == 0)
                    {
                        HwarningLabels1_2[i].Location = new System.Drawing.Point(x, y);
                        errorWarningPanel.Controls.Add(HwarningLabels1_2[i]);
                        y = y + HwarningLabels1_2[i].Height + 20;
                    }
                    else
                    {
                        HwarningLabels1_2[i].Location = new System.Drawing.Point(x, y);
                        errorWarningPanel.Controls.Add(HwarningLabels1_2[i]);
                        y = y + HwarningLabels1_2[i].Height + 5;
                    }
                }
                y = y + 20;
            }

            // The step three group of print-blocking warnings continues the same stack.
            if (HwarningLabels3.Count > 1)
            {
                for (int i = 0; i < HwarningLabels3.Count(); i++)
                {
                    if (i == 0)
                    {
                        HwarningLabels3[i].Location = new System.Drawing.Point(x, y);
                        errorWarningPanel.Controls.Add(HwarningLabels3[i]);
                        y = y + HwarningLabels3[i].Height + 20;
                    }
                    else
                    {
                        HwarningLabels3[i].Location = new System.Drawing.Point(x, y);
                        errorWarningPanel.Controls.Add(HwarningLabels3[i]);
                        y = y + HwarningLabels3[i].Height + 5;
                    }
                }
                y = y + 20;
            }


            // The committee group closes the print-blocking panel.
            if (HwarningLabelsKomisja.Count > 1)
            {
                for (int i = 0; i < HwarningLabelsKomisja.Count(); i++)
                {
                    if (i == 0)
                    {
                        HwarningLabelsKomisja[i].Location = new System.Drawing.Point(x, y);
                        errorWarningPanel.Controls.Add(HwarningLabelsKomisja[i]);
                        y = y + HwarningLabelsKomisja[i].Height + 20;
                    }
                    else
                    {
                        HwarningLabelsKomisja[i].Location = new System.Drawing.Point(x, y);
                        errorWarningPanel.Controls.Add(HwarningLabelsKomisja[i]);
                        y = y + HwarningLabelsKomisja[i].Height + 5;
                    }
                }
                y = y + 20;
            }

            // The print-blocking panel is shown only when it received at least one label.
            errorWarningPanel.Visible = true;

            if (errorWarningPanel.Controls.Count == 0)
            {
                errorWarningPanel.Visible = false;
            }


            // The print-blocking panel is placed 10 pixels under the nearest visible panel above
            // it: first warningPanel, then errorPanel. If neither is visible, it goes at (4, 3).
            if (warningPanel.Visible)
            {
                errorWarningPanel.Location = new System.Drawing.Point(warningPanel.Location.X, warningPanel.Location.Y + warningPanel.Size.Height + 10);
            }
            else
            {
                if (errorPanel.Visible)
                {
                    errorWarningPanel.Location = new System.Drawing.Point(errorPanel.Location.X, errorPanel.Location.Y + errorPanel.Size.Height + 10);
                }
                else
                {
                    errorWarningPanel.Location = new System.Drawing.Point(4, 3);
                }
            }
            // Hiding the wait panel is the last step, after all three panels are placed.
            wait.setVisible(false);

        }

        /// <summary>
        /// This menu handler saves the protocol for the current step and confirms success with a
        /// message box.
        /// </summary>
        private void plikiToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // A currentStep of 0 skips saving entirely and only shows the message below.
            if (currentStep != 0)
            {
                // The status is read from the /save/form/status node of the save XML document.
                XmlNode xnode = save.SelectSingleNode("/save/form/status");
                // Both branches call saves(currentStep) and show the same confirmation, so the
                // status value, or a missing node, does not change what happens.
                if ((xnode != null && !(xnode.InnerText == "podpisany" || xnode.InnerText == "wysłany")))
                {
                    // The confirmation appears only when saves returns true; on false, nothing is
                    // shown.
                    if (saves(currentStep))
                    {
                        MessageBox.Show("Protokół został zapisany", "Autozapis");
                    }
                    
                }
                else
                {
                    // This path covers a missing status node as well as the two named status
                    // values.
                    if (saves(currentStep))
                    {
                        MessageBox.Show("Protokół został zapisany", "Autozapis");
                    }
                }
            }
            else
            {
                // This message, saying the protocol cannot be overwritten because it is already
                // signed, is tied only to currentStep being 0.
                MessageBox.Show("Protokół nie można nadpisać, ponieważ został już podpisany", "Autozapis");
            }
        }
    }
}
