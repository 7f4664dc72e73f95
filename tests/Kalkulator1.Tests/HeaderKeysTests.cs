/*
 * Covers moving between protocol fields with the keyboard and the lock state of the hand-filled
 * header field. Keys are delivered by calling the form's protected OnKeyDown directly rather than
 * through the message loop. Edit buttons are clicked with PerformClick, and the fields' Enabled
 * state is checked after each step.
 */
using System.Windows.Forms;
using Xunit;

namespace Kalkulator1.Tests
{
    public class HeaderKeysTests
    {
        /// <summary>A key pressed in the active field, as the form sees it first (KeyPreview).</summary>
        private static void key(ProtocolForm form, Keys key)
        {
            Ui.Call(form, "OnKeyDown", new KeyEventArgs(key));
        }

        [Fact]
        public void HandFieldIsEditedThroughItsButtonAndTheHeaderLocksAtTheSummation()
        {
            Ui.Open(form =>
            {
                Control field = Ui.Find<Control>(form, "siedziba");
                Button edit = Ui.Find<Button>(form, "btn_siedziba");
                Control date = Ui.Find<Control>(form, "dataGlos");
                Assert.Equal("Edytuj", edit.Text);
                // A layout check: the edit button must end at or before the left edge of the date
                // label beside it.
                Assert.True(edit.Right <= Ui.Find<Control>(form, "Lab_dataGlos").Left, "the button covers the next item");
                Assert.False(field.Enabled);
                edit.PerformClick();
                Assert.True(field.Enabled);
                edit.PerformClick();
                Assert.False(field.Enabled);
                Ui.Fill(form, "Form1panel");
                Ui.Next(form);
                // On step two the header field can still be unlocked through its button.
                edit.PerformClick();
                Assert.True(field.Enabled);
                Ui.Fill(form, "Form2panel");
                Ui.Next(form);
                // Reaching step three, the summation, locks the field, its button and the date
                // together; on failure the messages show why Next stopped.
                Assert.True(3 == (int)Ui.Get(form, "currentStep"), string.Join(" | ", Ui.Messages));
                Assert.False(field.Enabled || edit.Enabled || date.Enabled);
                Ui.Replies.Enqueue(DialogResult.Yes);
                // Once Yes answers its question, the protocolForm1 button makes the header
                // editable again.
                Ui.Find<Button>(form, "protocolForm1").PerformClick();
                Assert.True(edit.Enabled && date.Enabled);
                edit.PerformClick();
                Assert.True(field.Enabled);
            });
        }

        [Fact]
        public void EnterAndArrowsMoveBetweenFieldsButNotOutOfAnEmptyOneAndStepTwoSwapsUpAndDown()
        {
            Ui.Open(form =>
            {
                Panel step1 = Ui.Find<Panel>(form, "Form1panel");
                form.ActiveControl = step1.Controls["field_1_1"];
                // An empty field keeps the focus on Enter; once it holds a value, Enter moves to
                // the next field.
                key(form, Keys.Enter);
                Assert.Same(step1.Controls["field_1_1"], form.ActiveControl);
                form.ActiveControl.Text = "100";
                key(form, Keys.Enter);
                Assert.Same(step1.Controls["field_1_2"], form.ActiveControl);
                form.ActiveControl.Text = "80";
                key(form, Keys.Up);
                Assert.Same(step1.Controls["field_1_1"], form.ActiveControl);
                key(form, Keys.Down);
                Assert.Same(step1.Controls["field_1_2"], form.ActiveControl);

                Ui.Fill(form, "Form1panel");
                Ui.Next(form);
                Ui.Fill(form, "Form2panel");
                Panel step2 = Ui.Find<Panel>(form, "Form2panel");
                form.ActiveControl = step2.Controls["field_1_2"];
                // In step two, Down from field_1_2 moves to field_1_3 and Up comes back, but Enter
                // moves to field_1_1, the field before it.
                key(form, Keys.Down);
                Assert.Same(step2.Controls["field_1_3"], form.ActiveControl);
                key(form, Keys.Up);
                Assert.Same(step2.Controls["field_1_2"], form.ActiveControl);
                key(form, Keys.Enter);
                Assert.Same(step2.Controls["field_1_1"], form.ActiveControl);
            });
        }
    }
}
