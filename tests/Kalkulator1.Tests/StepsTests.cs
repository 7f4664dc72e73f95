/*
 * Tests steps 1 and 2 and the summation page of the sample protocol through the real form, typing
 * into named controls and pressing Next. Step 2 is a second entry of the same numbers, compared
 * with step 1. For that reason the helpers fill both panels with Ui.Happy followed by each test's
 * name/value changes, and later pairs overwrite earlier ones. Errors are read three ways: from the
 * form's SOLLATECErrorProvider by reflection, from the texts listed in the error and warning
 * panels, and from the tooltips on fields. Ui's timer answers message boxes, and tests that go
 * back queue No or Yes in Ui.Replies beforehand.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Kalkulator1.validation;
using Xunit;

namespace Kalkulator1.Tests
{
    /// <summary>
    /// Steps 1 and 2 and the summation of the sample protocol: entry, checks, the error panel
    /// and going back.
    /// </summary>
    public class StepsTests
    {
        /// <summary>
        /// Presses Next and lets the message loop run for 50 ms, so a message box raised by Next is
        /// answered and posted events are handled before the test looks at the form.
        /// </summary>
        private static void next(Form form)
        {
            Ui.Next(form);
            Ui.Pump(50);
        }

        /// <summary>Steps 1 and 2 with the same values, Next on each.</summary>
        private static void toSummation(Form form, params string[] changes)
        {
            // The same changes go into both steps, so step 2 agrees with step 1 and only the rules
            // themselves can hold the walk.
            Ui.Fill(form, "Form1panel", changes);
            next(form);
            Ui.Fill(form, "Form2panel", changes);
            next(form);
            // The assert message lists the error panel's texts, so a failure shows which rule
            // stopped the walk before summation.
            Assert.True(Ui.Find<Panel>(form, "SummationPanel").Visible, string.Join(" | ", texts(form, "errorPanel")));
        }

        /// <summary>
        /// Returns the provider's errors keyed by field name, then by error key such as "ErrorNull"
        /// or "W01", each with its message and step.
        /// </summary>
        private static Dictionary<string, Dictionary<string, SOLLATECValue>> errors(Form form)
        {
            return ((SOLLATECErrorProvider)Ui.Get(form, "errorProvider1")).getErrors();
        }

        /// <summary>
        /// Texts of the panel's direct child controls in control order; headings such as "Błędy
        /// (Krok 1)" appear as items next to the messages under them.
        /// </summary>
        private static List<string> texts(Form form, string panel)
        {
            return Ui.Find<Panel>(form, panel).Controls.Cast<Control>().Select(c => c.Text).ToList();
        }

        /// <summary>
        /// Reads the text that the form's tooltipErrors shows on a field.
        /// </summary>
        private static string tooltip(Form form, Control c)
        {
            return ((ToolTip)Ui.Get(form, "tooltipErrors")).GetToolTip(c);
        }

        [Fact]
        public void HappyWalkFromHeaderToSummation()
        {
            Ui.Open(form =>
            {
                // The header shows 120101, the same code that appears in the OU and the save name.
                Assert.Equal("120101", Ui.Find<Control>(form, "jns_kod").Text);
                // A click on the form itself is no step.
                Ui.Call(form, "OnClick", System.EventArgs.Empty);
                Ui.Fill(form, "Form1panel");
                next(form);
                Panel step2 = Ui.Find<Panel>(form, "Form2panel");
                Assert.True(step2.Visible && !Ui.Find<Panel>(form, "Form1panel").Visible);
                // currentStep counts the pages: 2 here, 3 on summation.
                Assert.Equal(2, Ui.Get(form, "currentStep"));
                Ui.Fill(form, "Form2panel");
                next(form);
                Panel sum = Ui.Find<Panel>(form, "SummationPanel");
                Assert.True(sum.Visible && !step2.Visible);
                Assert.Equal(3, Ui.Get(form, "currentStep"));
                // dataGlos is disabled on summation; going back to step 1 enables it again.
                Assert.False(Ui.Find<Control>(form, "dataGlos").Enabled);
                Assert.Empty(errors(form));
                Assert.False(Ui.Find<Panel>(form, "errorPanel").Visible);
                Assert.False(Ui.Find<Panel>(form, "raportPanel").Visible);
                // Happy is a flat list of name/value pairs, so i steps by 2; summation shows every
                // value as typed and read-only.
                for (int i = 0; i < Ui.Happy.Length; i += 2)
                {
                    Assert.Equal(Ui.Happy[i + 1], sum.Controls[Ui.Happy[i]].Text);
                    Assert.False(sum.Controls[Ui.Happy[i]].Enabled);
                }
                // With the happy values, notes 14 to 16 read "brak uwag".
                foreach (string note in new[] { "field_3_14", "field_3_15", "field_3_16" })
                    Assert.Equal("brak uwag", sum.Controls[note].Text);
                Assert.Empty(Ui.Messages);
            });
        }

        /// <summary>
        /// Each row gives a field, the typed value, the provider key and the expected message. "8o"
        /// holds a letter; 5001 is above 5000; 99999999999 is also above 5000 but expects another
        /// text under the same SNT01 key; 101 voters given cards is more than the happy 100
        /// entitled, which is W01.
        /// </summary>
        [Theory]
        [InlineData("field_1_1", "", "ErrorNull", "Pole wymagane")]
        [InlineData("field_1_2", "8o", "ErrorType", "Dozwolone tylko cyfry (liczby nie ujemne)")]
        [InlineData("field_1_1", "5001", "SNT01", "Wartość powinna mieścić się w przedziale <0, 5000>")]
        [InlineData("field_1_1", "99999999999", "SNT01", "Wartość jest za duża")]
        [InlineData("field_1_2", "101", "W01", "Liczba wyborców, którym wydano karty (pkt 2), nie może być większa od liczby uprawnionych (pkt 1).")]
        public void StepOneErrorIsListedAndHoldsTheStep(string field, string value, string key, string message)
        {
            Ui.Open(form =>
            {
                // Fill types the happy values first and then the one bad value, so only that field
                // breaks.
                Panel step1 = Ui.Fill(form, "Form1panel", field, value);
                // Setting Text raises no Validated event, so the test calls the field's
                // OnValidated itself.
                Ui.Call(step1.Controls[field], "OnValidated", System.EventArgs.Empty);
                next(form);
                Assert.True(step1.Visible);
                Assert.False(Ui.Find<Panel>(form, "Form2panel").Visible);
                Assert.Equal(message, errors(form)[field][key].getMessage());
                Assert.True(Ui.Find<Panel>(form, "errorPanel").Visible);
                List<string> listed = texts(form, "errorPanel");
                // The message must come right after the "Błędy (Krok 1)" heading in the error
                // panel.
                Assert.Equal(new[] { "Błędy (Krok 1)", message }, listed.Skip(listed.IndexOf("Błędy (Krok 1)")).Take(2));
                Assert.Contains(message, tooltip(form, step1.Controls[field]));

                // Typing the happy values again and pressing Next clears every error and opens
                // step 2.
                Ui.Fill(form, "Form1panel");
                next(form);
                Assert.True(Ui.Find<Panel>(form, "Form2panel").Visible);
                Assert.Empty(errors(form));
            });
        }

        [Fact]
        public void AnEmptyFieldKeepsTheFocusWhenAnotherEmptyFieldIsEntered()
        {
            Ui.Open(form =>
            {
                Panel step1 = Ui.Find<Panel>(form, "Form1panel");
                Control first = step1.Controls["field_1_1"], other = step1.Controls["field_1_3"];
                // Both fields start empty on a freshly opened protocol.
                Assert.Equal("", first.Text + other.Text);
                first.Focus();
                other.Focus();
                Ui.Pump(50);
                // After focus moves to the other empty field and the loop runs, the focus is on
                // field_1_1 again.
                Assert.True(first.Focused);
            });
        }

        [Fact]
        public void WarningsAdvanceAndTheirExplanationsMustBeFilled()
        {
            Ui.Open(form =>
            {
                // W03 (miekki): 3 > 4; W02 (twarde_ostrzezenie): the candidates sum to 76, not 75.
                string[] broken = { "field_1_3", "76", "Kandydtat1_1", "31" };
                Panel step1 = Ui.Fill(form, "Form1panel", broken);
                next(form);
                // Warnings do not hold the step: step 2 opens.
                Assert.True(Ui.Find<Panel>(form, "Form2panel").Visible);
                // The soft warning is listed in warningPanel, and the hard one in
                // errorWarningPanel under the heading about blocking the printout.
                Assert.Contains("Liczba głosów nieważnych (pkt 3) jest większa od liczby głosów ważnych (pkt 4).", texts(form, "warningPanel"));
                Assert.Contains("Ostrzeżenia (Krok 1)", texts(form, "warningPanel"));
                Assert.Contains("Suma głosów oddanych na kandydatów musi być równa liczbie głosów ważnych (pkt 4).", texts(form, "errorWarningPanel"));
                Assert.Contains("Ostrzeżenia blokujące wydruk (Krok 1)", texts(form, "errorWarningPanel"));
                Assert.Contains("pkt 3", tooltip(form, step1.Controls["field_1_3"]));

                // Step 2 gets the same broken values, so it still agrees with step 1.
                Ui.Fill(form, "Form2panel", broken);
                next(form);
                Panel sum = Ui.Find<Panel>(form, "SummationPanel");
                Assert.True(sum.Visible);
                Panel report = Ui.Find<Panel>(form, "raportPanel");
                // On summation the report panel asks for an explanation of each warning; both
                // boxes start empty.
                Assert.True(report.Visible);
                Assert.Equal("", report.Controls["W02_explain"].Text);
                Assert.Equal("", report.Controls["W03_explain"].Text);

                // 2 = 80 is not 3 + 4 = 151, so note 14 is explained and only the report boxes are left.
                sum.Controls["field_3_14"].Text = "Pomyłka przy liczeniu kart";
                // Next stays on summation while the explanation boxes are empty.
                next(form);
                Assert.True(sum.Visible);
                // The keys are sorted so the comparison does not depend on the provider's order.
                Assert.Equal(new[] { "W02_explain", "W03_explain" }, errors(form).Keys.OrderBy(k => k));
                Assert.Contains("Błędy (Krok 3)", texts(form, "errorPanel"));
            });
        }

        [Fact]
        public void StepTwoIsEnteredAgainAndComparedWithStepOne()
        {
            Ui.Open(form =>
            {
                Panel step1 = Ui.Fill(form, "Form1panel");
                // A field the definition disables carries step 1's value.
                step1.Controls["field_1_9"].Enabled = false;
                next(form);
                Panel step2 = Ui.Find<Panel>(form, "Form2panel");
                Assert.True(step2.Visible);
                // In step 2 the disabled field is still disabled and shows step 1's "0", while
                // entered fields start empty.
                Assert.False(step2.Controls["field_1_9"].Enabled);
                Assert.Equal("0", step2.Controls["field_1_9"].Text);
                Assert.Equal("", step2.Controls["field_1_1"].Text);
                Assert.Equal("", step2.Controls["Kandydtat2_2"].Text);
                // Step 2's tab order runs Kandydtat2_2, then field_1_2, then field_1_1, as the
                // TabIndex values rise in that order.
                Assert.True(step2.Controls["field_1_1"].TabIndex > step2.Controls["field_1_2"].TabIndex);
                Assert.True(step2.Controls["field_1_2"].TabIndex > step2.Controls["Kandydtat2_2"].TabIndex);

                // 81 in step 2 against 80 in step 1 gives ErrorEqual on field_1_8 only, reported
                // for step "2" under the heading "Błędy (Krok 1 i 2)".
                Ui.Fill(form, "Form2panel", "field_1_8", "81");
                next(form);
                Assert.True(step2.Visible);
                Assert.Equal(new[] { "field_1_8" }, errors(form).Keys);
                Assert.Equal("2", errors(form)["field_1_8"]["ErrorEqual"].getStep());
                Assert.Contains("Błędy (Krok 1 i 2)", texts(form, "errorPanel"));

                // With 80 typed again, both entries agree and summation opens.
                step2.Controls["field_1_8"].Text = "80";
                next(form);
                Assert.True(Ui.Find<Panel>(form, "SummationPanel").Visible);
            });
        }

        [Fact]
        public void SumsThatDoNotAddUpNeedNoteFourteen()
        {
            Ui.Open(form =>
            {
                // 2 = 80 is not 3 + 4 = 81.
                toSummation(form, "field_1_3", "6");
                Panel sum = Ui.Find<Panel>(form, "SummationPanel");
                // Next on summation holds the page with error AD14 on field_3_14.
                next(form);
                Assert.True(sum.Visible);
                Assert.Equal("W polu 14 musi zostać podane wyjaśnienie.", errors(form)["field_3_14"]["AD14"].getMessage());
                Assert.Contains("Błędy (Krok 3)", texts(form, "errorPanel"));

                // Once note 14 is explained there are no errors, and Next leaves summation.
                sum.Controls["field_3_14"].Text = "Jedna karta doliczona omyłkowo";
                next(form);
                Assert.Empty(errors(form));
                Assert.False(sum.Visible);
            });
        }

        [Fact]
        public void StepOneFromSummationAsksBeforeGoingBack()
        {
            Ui.Open(form =>
            {
                toSummation(form);
                Panel sum = Ui.Find<Panel>(form, "SummationPanel");
                // No to the question keeps summation at step 3.
                Ui.Replies.Enqueue(DialogResult.No);
                Ui.Find<Button>(form, "protocolForm1").PerformClick();
                Ui.Pump(100);
                Assert.Contains("Czy chcesz wrócić do edycji protokołu?", Ui.Messages);
                Assert.True(sum.Visible);
                Assert.Equal(3, Ui.Get(form, "currentStep"));

                // Yes goes back to step 1 with the entered values kept and dataGlos enabled again,
                // while the step 2 and summation buttons are disabled.
                Ui.Replies.Enqueue(DialogResult.Yes);
                Ui.Find<Button>(form, "protocolForm1").PerformClick();
                Ui.Pump(100);
                Panel step1 = Ui.Find<Panel>(form, "Form1panel");
                Assert.True(step1.Visible && !sum.Visible);
                Assert.Equal(1, Ui.Get(form, "currentStep"));
                Assert.Equal("100", step1.Controls["field_1_1"].Text);
                Assert.True(Ui.Find<Control>(form, "dataGlos").Enabled);
                Assert.False(Ui.Find<Button>(form, "protocolForm2").Enabled);
                Assert.False(Ui.Find<Button>(form, "protocolSummation").Enabled);

                // After going back, step 2 is empty again and has to be entered anew.
                next(form);
                Panel step2 = Ui.Find<Panel>(form, "Form2panel");
                Assert.True(step2.Visible);
                Assert.Equal("", step2.Controls["field_1_1"].Text);
            });
        }
    }
}
