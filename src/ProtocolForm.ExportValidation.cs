/*
 * Checks the values typed into the protocol form's panels for a given step, collects coded
 * problems per field, and passes them to saves as one XML fragment. Steps 1, 2 and 3 build on each
 * other: step 1 checks the enabled text boxes of Form1panel; step 2 also checks the same-named
 * boxes of Form2panel and that both copies are equal; step 3 then adds SummationPanel. Steps 4 and
 * 0 run only committeeValid. Results live in a dictionary keyed by a step prefix plus the control
 * name, where each entry is an Errors object that lastValidation and committeeValid receive and
 * may return changed. The method relies on the form's typeValidation and range dictionaries, the
 * *_isValid helpers and the wait panel, which it shows first and hides last.
 */
using System.Collections.Generic;
using Kalkulator1.validation;
using System.Text.RegularExpressions;
using System;
using System.Windows.Forms;
using System.Drawing.Printing;
using Kalkulator1.AdditionalClass;

namespace Kalkulator1
{
    public partial class ProtocolForm : Form
    {
        /// <summary>
        /// Runs the checks for the given step and always ends with saves(step, xml) unless
        /// something throws out of the method. A step value outside 0 to 4 skips every check, so
        /// saves gets an empty string. The error dictionary is created fresh on each call, so codes
        /// from an earlier run of this method are not in it.
        /// </summary>
        private void validateExportedXml(int step)
        {
            // The wait panel gets its title and message and is shown before any checking starts.
            // It is hidden only at the very end, after saves has returned.
            wait.setWaitPanel("Trwa walidacja protokołu", "Proszę czekać");
            wait.setVisible(true);
            // Maps keys such as "step1_" plus a control name to that field's Errors. An entry is
            // created only when the first code for that field is recorded, so fields with no
            // problems never appear in the dictionary.
            Dictionary<string, Errors> error = new Dictionary<string, Errors>();
            // Only these characters are removed, and only from the two ends, for the emptiness
            // test. For example, "  -.  " trims to "" and counts as empty, while "1 - 2" keeps its
            // inner characters and is not empty. Tabs are not in the set. The trimmed text is used
            // only for this test; the type and range checks read the raw text.
            char[] charsToTrim = { ' ', '.', '-', ':', ',', '_', '\n' };
            // Step 1 covers Form1panel alone, and every key it records uses the prefix step1_.
            if (step == 1)
            {
                // Only enabled TextBox controls are checked. Other control types and disabled
                // boxes are skipped entirely and never get a key.
                foreach (Control control in Form1panel.Controls)
                {
                    if (control is TextBox && control.Enabled)
                    {
                        // The trimmed copy is kept in test only for the comparison below;
                        // control.Text itself is not changed.
                        string test = control.Text.Trim(charsToTrim);
                        // An empty value gets ErrorNull and nothing else, because every type and
                        // range check sits in the else branch.
                        if (test == "")
                        {
                            // This add-or-create pattern repeats throughout. The indexer throws
                            // KeyNotFoundException when the field has no entry yet, and the catch
                            // then adds a new Errors and records the same code. Later codes for
                            // the same key go into the existing entry, so one field can collect
                            // several codes.
                            try
                            {
                                error["step1_" + control.Name].addHardError("ErrorNull");
                            }
                            catch (KeyNotFoundException)
                            {
                                // Reached only when the key is absent, so this Add cannot meet an
                                // existing key.
                                error.Add("step1_" + control.Name, new Errors());
                                error["step1_" + control.Name].addHardError("ErrorNull");
                            }
                        }
                        else
                        {
                            // The typeValidation lookup sits outside the small try blocks. A
                            // control whose name has no entry in typeValidation therefore throws
                            // to the catch (Exception) that closes this branch, and gets no type
                            // or range check at all. Its ErrorNull check has already run by then,
                            // since that is decided above.
                            try
                            {
                                // The type tests are separate ifs rather than else-ifs. A name
                                // maps to one type string, so at most one of them applies. A type
                                // string that matches none of the six records nothing.
                                if (typeValidation[control.Name] == "text")
                                {
                                    // text_isValid alone decides whether the format is right. A
                                    // false result is stored as ErrorType on this field's step1_
                                    // key.
                                    if (!text_isValid(control.Text))
                                    {
                                        try
                                        {
                                            // ErrorType is the same code for every type, so the
                                            // stored code does not say which format was expected;
                                            // that follows only from the field's entry in
                                            // typeValidation.
                                            error["step1_" + control.Name].addHardError("ErrorType");
                                        }
                                        catch (KeyNotFoundException)
                                        {
                                            error.Add("step1_" + control.Name, new Errors());
                                            error["step1_" + control.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                // normalText fields follow the same pattern as text fields, but
                                // the value goes through normalText_isValid instead.
                                if (typeValidation[control.Name] == "normalText")
                                {
                                    if (!normalText_isValid(control.Text))
                                    {
                                        try
                                        {
                                            // A value that fails normalText_isValid gets ErrorType
                                            // under the same step1_ key that any ErrorNull or
                                            // range code for this field would use.
                                            error["step1_" + control.Name].addHardError("ErrorType");
                                        }
                                        catch (KeyNotFoundException)
                                        {
                                            error.Add("step1_" + control.Name, new Errors());
                                            error["step1_" + control.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                // dateTime, time and date each have their own helper, checked in
                                // that order. Each failure is recorded as ErrorType.
                                if (typeValidation[control.Name] == "dateTime")
                                {
                                    if (!dateTime_isValid(control.Text))
                                    {
                                        try
                                        {
                                            // The full raw text goes to dateTime_isValid,
                                            // including any spaces or punctuation at the ends that
                                            // the emptiness test ignored.
                                            error["step1_" + control.Name].addHardError("ErrorType");
                                        }
                                        catch (KeyNotFoundException)
                                        {
                                            error.Add("step1_" + control.Name, new Errors());
                                            error["step1_" + control.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                // time values go through time_isValid on the untrimmed text.
                                if (typeValidation[control.Name] == "time")
                                {
                                    if (!time_isValid(control.Text))
                                    {
                                        try
                                        {
                                            error["step1_" + control.Name].addHardError("ErrorType");
                                        }
                                        catch (KeyNotFoundException)
                                        {
                                            error.Add("step1_" + control.Name, new Errors());
                                            error["step1_" + control.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                // date values go through date_isValid, which is a separate helper
                                // from dateTime_isValid.
                                if (typeValidation[control.Name] == "date")
                                {
                                    if (!date_isValid(control.Text))
                                    {
                                        try
                                        {
                                            error["step1_" + control.Name].addHardError("ErrorType");
                                        }
                                        catch (KeyNotFoundException)
                                        {
                                            error.Add("step1_" + control.Name, new Errors());
                                            error["step1_" + control.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                // A number field must be all digits and, unless its range is 0..0,
                                // lie within the range stored for its name.
                                if (typeValidation[control.Name] == "number")
                                {
                                    // The pattern accepts one or more ASCII digits and nothing
                                    // else, and it is applied to the untrimmed text. So "12 " or
                                    // "-5" fails it and is recorded as ErrorType, not SNT01.
                                    string pattern = "^[0-9]+$";
                                    try
                                    {
                                        // The range is fetched before the format test. A number
                                        // field with no entry in range throws KeyNotFoundException
                                        // into the empty catch below, so it gets neither a format
                                        // check nor a range check; only the emptiness test applies
                                        // to it.
                                        ValidationRange tempRange = range[control.Name];
                                        Match match = Regex.Match(control.Text, pattern);
                                        if (match.Success)
                                        {
                                            try
                                            {
                                                // All-digit text can still be too large for Int32.
                                                // For example, "3000000000" matches the pattern, but
                                                // Convert.ToInt32 throws OverflowException, which
                                                // the catch below records as SNT01. Leading zeros
                                                // parse normally: "007" becomes 7.
                                                int wartosc = Convert.ToInt32(control.Text);
                                                // A value is out of range when it is below getMin or
                                                // above getMax; both bounds are valid values. With
                                                // min 10 and max 500, both 10 and 500 pass, while 9
                                                // and 501 fail.
                                                if (wartosc < tempRange.getMin() || wartosc > tempRange.getMax())
                                                {
                                                    // A range whose min and max are both 0 disables the
                                                    // limit. With 0..0, the value 600 fails the test
                                                    // above, but no SNT01 is recorded. Any other pair is
                                                    // enforced; for example, 0..500 rejects 600.
                                                    if (tempRange.getMin() != 0 || tempRange.getMax() != 0)
                                                    {
                                                        try
                                                        {
                                                            // The out-of-range code is SNT01, stored under the
                                                            // same step1_ key as the other codes for this field.
                                                            error["step1_" + control.Name].addHardError("SNT01");
                                                        }
                                                        catch (KeyNotFoundException)
                                                        {
                                                            error.Add("step1_" + control.Name, new Errors());
                                                            error["step1_" + control.Name].addHardError("SNT01");
                                                        }
                                                    }
                                                }
                                            }
                                            catch (System.OverflowException)
                                            {
                                                // An overflowing value counts as out of range and
                                                // gets SNT01, even for a field whose range is 0..0,
                                                // because this path never looks at the bounds.
                                                try
                                                {
                                                    error["step1_" + control.Name].addHardError("SNT01");
                                                }
                                                catch (KeyNotFoundException)
                                                {
                                                    error.Add("step1_" + control.Name, new Errors());
                                                    error["step1_" + control.Name].addHardError("SNT01");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Text that is not made only of digits, such as "1.5"
                                            // or "12a", gets ErrorType here and is never
                                            // converted.
                                            try
                                            {
                                                error["step1_" + control.Name].addHardError("ErrorType");
                                            }
                                            catch (KeyNotFoundException)
                                            {
                                                error.Add("step1_" + control.Name, new Errors());
                                                error["step1_" + control.Name].addHardError("ErrorType");
                                            }
                                        }
                                    }
                                    catch (KeyNotFoundException)
                                    {

                                    }
                                }
                            }
                            catch (Exception e)
                            {

                            }
                        }
                    }
                }
                // lastValidation receives the whole panel and the dictionary built so far, and its
                // return value replaces error. If it throws, the assignment never happens and
                // error keeps the per-field results from the loop above.
                try { error = lastValidation(Form1panel, error, true); } catch (Exception) { }
            }
            // Step 2 repeats the step 1 checks for Form1panel, still under step1_ keys. For each
            // enabled box it also checks the Form2panel control with the same name, under step2_
            // keys.
            if (step == 2)
            {
                // Form2panel is never looped over itself. Its controls are reached only through
                // the names of enabled TextBoxes in Form1panel, so the second panel's own Enabled
                // flags and any controls it has beyond those names are not looked at.
                foreach (Control control in Form1panel.Controls)
                {
                    if (control is TextBox && control.Enabled)
                    {
                        string test = control.Text.Trim(charsToTrim);
                        // The first copy's emptiness test is the same as in step 1: a value made
                        // only of trim characters gets ErrorNull under step1_.
                        if (test == "")
                        {
                            try
                            {
                                error["step1_" + control.Name].addHardError("ErrorNull");
                            }
                            catch (KeyNotFoundException)
                            {
                                // Even inside step 2, the Form1panel copy's codes go to step1_
                                // keys, so the two copies of a field stay apart in the output.
                                error.Add("step1_" + control.Name, new Errors());
                                error["step1_" + control.Name].addHardError("ErrorNull");
                            }
                        }
                        else
                        {
                            try
                            {
                                // The type dispatch for the first copy matches step 1 line for
                                // line. A missing typeValidation entry again ends in the closing
                                // catch (Exception).
                                if (typeValidation[control.Name] == "text")
                                {
                                    if (!text_isValid(control.Text))
                                    {
                                        try
                                        {
                                            error["step1_" + control.Name].addHardError("ErrorType");
                                        }
                                        catch (KeyNotFoundException)
                                        {
                                            error.Add("step1_" + control.Name, new Errors());
                                            error["step1_" + control.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                // normalText for the first copy, recorded under step1_.
                                if (typeValidation[control.Name] == "normalText")
                                {
                                    if (!normalText_isValid(control.Text))
                                    {
                                        try
                                        {
                                            error["step1_" + control.Name].addHardError("ErrorType");
                                        }
                                        catch (KeyNotFoundException)
                                        {
                                            error.Add("step1_" + control.Name, new Errors());
                                            error["step1_" + control.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                // dateTime for the first copy; ErrorType on failure.
                                if (typeValidation[control.Name] == "dateTime")
                                {
                                    if (!dateTime_isValid(control.Text))
                                    {
                                        try
                                        {
                                            error["step1_" + control.Name].addHardError("ErrorType");
                                        }
                                        catch (KeyNotFoundException)
                                        {
                                            error.Add("step1_" + control.Name, new Errors());
                                            error["step1_" + control.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                // time for the first copy; ErrorType on failure.
                                if (typeValidation[control.Name] == "time")
                                {
                                    if (!time_isValid(control.Text))
                                    {
                                        try
                                        {
                                            error["step1_" + control.Name].addHardError("ErrorType");
                                        }
                                        catch (KeyNotFoundException)
                                        {
                                            error.Add("step1_" + control.Name, new Errors());
                                            error["step1_" + control.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                // date for the first copy; ErrorType on failure.
                                if (typeValidation[control.Name] == "date")
                                {
                                    if (!date_isValid(control.Text))
                                    {
                                        try
                                        {
                                            error["step1_" + control.Name].addHardError("ErrorType");
                                        }
                                        catch (KeyNotFoundException)
                                        {
                                            error.Add("step1_" + control.Name, new Errors());
                                            error["step1_" + control.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                if (typeValidation[control.Name] == "number")
                                {
                                    string pattern = "^[0-9]+$";
                                    try
                                    {
                                        // As in step 1, a name missing from range skips the digit
                                        // and range checks for this copy.
                                        ValidationRange tempRange = range[control.Name];
                                        Match match = Regex.Match(control.Text, pattern);
                                        if (match.Success)
                                        {
                                            try
                                            {
                                                // Example: the text "250" with range 100..200 parses
                                                // to 250, which is above 200. The range is not 0..0,
                                                // so step1_ plus the name gets SNT01.
                                                int wartosc = Convert.ToInt32(control.Text);
                                                if (wartosc < tempRange.getMin() || wartosc > tempRange.getMax())
                                                {
                                                    if (tempRange.getMin() != 0 || tempRange.getMax() != 0)
                                                    {
                                                        try
                                                        {
                                                            // SNT01 for the first copy stays under step1_. A
                                                            // range failure on the second copy is recorded
                                                            // separately below under step2_.
                                                            error["step1_" + control.Name].addHardError("SNT01");
                                                        }
                                                        catch (KeyNotFoundException)
                                                        {
                                                            error.Add("step1_" + control.Name, new Errors());
                                                            error["step1_" + control.Name].addHardError("SNT01");
                                                        }
                                                    }
                                                }
                                            }
                                            catch (System.OverflowException)
                                            {
                                                try
                                                {
                                                    // Overflow of the first copy is recorded as SNT01,
                                                    // as in step 1.
                                                    error["step1_" + control.Name].addHardError("SNT01");
                                                }
                                                catch (KeyNotFoundException)
                                                {
                                                    error.Add("step1_" + control.Name, new Errors());
                                                    error["step1_" + control.Name].addHardError("SNT01");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            try
                                            {
                                                // A first copy that is not all digits gets ErrorType
                                                // under step1_.
                                                error["step1_" + control.Name].addHardError("ErrorType");
                                            }
                                            catch (KeyNotFoundException)
                                            {
                                                error.Add("step1_" + control.Name, new Errors());
                                                error["step1_" + control.Name].addHardError("ErrorType");
                                            }
                                        }
                                    }
                                    catch (KeyNotFoundException)
                                    {

                                    }
                                }
                            }
                            catch (Exception e)
                            {

                            }
                        }
                        // The counterpart box is looked up by the Form1panel control's name. The
                        // same trim set and emptiness rule apply to it, and an empty copy gets
                        // ErrorNull under step2_.
                        test = Form2panel.Controls[control.Name].Text.Trim(charsToTrim);
                        if (test == "")
                        {
                            try
                            {
                                // ErrorNull for the second copy is independent of the first. If
                                // both copies are blank, each key gets its own ErrorNull.
                                error["step2_" + control.Name].addHardError("ErrorNull");
                            }
                            catch (KeyNotFoundException)
                            {
                                error.Add("step2_" + control.Name, new Errors());
                                error["step2_" + control.Name].addHardError("ErrorNull");
                            }
                        }
                        else
                        {
                            // The type and range checks for the second copy use the typeValidation
                            // and range entries of the shared name, so both copies are judged by
                            // the same rules.
                            try
                            {
                                if (typeValidation[control.Name] == "text")
                                {
                                    // Each check in this branch reads the Form2panel text again
                                    // through the name lookup instead of keeping it in a local
                                    // variable.
                                    if (!text_isValid(Form2panel.Controls[control.Name].Text))
                                    {
                                        try
                                        {
                                            // A text-format failure of the second copy is stored
                                            // under step2_ plus the name.
                                            error["step2_" + control.Name].addHardError("ErrorType");
                                        }
                                        catch (KeyNotFoundException)
                                        {
                                            error.Add("step2_" + control.Name, new Errors());
                                            error["step2_" + control.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                // normalText for the second copy, checked with normalText_isValid.
                                if (typeValidation[control.Name] == "normalText")
                                {
                                    if (!normalText_isValid(Form2panel.Controls[control.Name].Text))
                                    {
                                        try
                                        {
                                            error["step2_" + control.Name].addHardError("ErrorType");
                                        }
                                        catch (KeyNotFoundException)
                                        {
                                            error.Add("step2_" + control.Name, new Errors());
                                            error["step2_" + control.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                // dateTime for the second copy.
                                if (typeValidation[control.Name] == "dateTime")
                                {
                                    if (!dateTime_isValid(Form2panel.Controls[control.Name].Text))
                                    {
                                        try
                                        {
                                            error["step2_" + control.Name].addHardError("ErrorType");
                                        }
                                        catch (KeyNotFoundException)
                                        {
                                            error.Add("step2_" + control.Name, new Errors());
                                            error["step2_" + control.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                // time for the second copy.
                                if (typeValidation[control.Name] == "time")
                                {
                                    if (!time_isValid(Form2panel.Controls[control.Name].Text))
                                    {
                                        try
                                        {
                                            error["step2_" + control.Name].addHardError("ErrorType");
                                        }
                                        catch (KeyNotFoundException)
                                        {
                                            error.Add("step2_" + control.Name, new Errors());
                                            error["step2_" + control.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                // date for the second copy.
                                if (typeValidation[control.Name] == "date")
                                {
                                    if (!date_isValid(Form2panel.Controls[control.Name].Text))
                                    {
                                        try
                                        {
                                            error["step2_" + control.Name].addHardError("ErrorType");
                                        }
                                        catch (KeyNotFoundException)
                                        {
                                            error.Add("step2_" + control.Name, new Errors());
                                            error["step2_" + control.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                // Number checks for the second copy have the same rules as for the
                                // first: the range lookup comes first, then the digits-only
                                // pattern, then conversion and the bounds test.
                                if (typeValidation[control.Name] == "number")
                                {
                                    try
                                    {
                                        // If range has no entry for this name, the empty catch
                                        // below skips both the pattern and the bounds test for
                                        // this copy.
                                        ValidationRange tempRange = range[control.Name];
                                        string pattern = "^[0-9]+$";
                                        // Example: a second copy of "0042" matches the pattern and
                                        // parses to 42, so it passes a 0..100 range even when the
                                        // first copy reads "42". The equality check below still
                                        // flags the difference.
                                        Match match = Regex.Match(Form2panel.Controls[control.Name].Text, pattern);
                                        if (match.Success)
                                        {
                                            try
                                            {
                                                // This copy is converted from its own text, so the
                                                // two copies can land on different sides of a bound,
                                                // and each is then flagged only under its own key.
                                                int wartosc = Convert.ToInt32(Form2panel.Controls[control.Name].Text);
                                                if (wartosc < tempRange.getMin() || wartosc > tempRange.getMax())
                                                {
                                                    if (tempRange.getMin() != 0 || tempRange.getMax() != 0)
                                                    {
                                                        try
                                                        {
                                                            // An out-of-range second copy gets SNT01 under
                                                            // step2_.
                                                            error["step2_" + control.Name].addHardError("SNT01");
                                                        }
                                                        catch (KeyNotFoundException)
                                                        {
                                                            error.Add("step2_" + control.Name, new Errors());
                                                            error["step2_" + control.Name].addHardError("SNT01");
                                                        }
                                                    }
                                                }
                                            }
                                            catch (System.OverflowException)
                                            {
                                                try
                                                {
                                                    // An overflowing second copy also gets SNT01 under
                                                    // step2_.
                                                    error["step2_" + control.Name].addHardError("SNT01");
                                                }
                                                catch (KeyNotFoundException)
                                                {
                                                    error.Add("step2_" + control.Name, new Errors());
                                                    error["step2_" + control.Name].addHardError("SNT01");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            try
                                            {
                                                // A second copy that is not all digits gets
                                                // ErrorType under step2_.
                                                error["step2_" + control.Name].addHardError("ErrorType");
                                            }
                                            catch (KeyNotFoundException)
                                            {
                                                error.Add("step2_" + control.Name, new Errors());
                                                error["step2_" + control.Name].addHardError("ErrorType");
                                            }
                                        }
                                    }
                                    catch (KeyNotFoundException)
                                    {

                                    }
                                }
                            }
                            catch (Exception e)
                            {

                            }
                        }
                        // Equality is tested on the raw texts, not the trimmed ones, and it runs
                        // whether or not either copy failed the earlier checks. The comparison is
                        // ordinal and case-sensitive. For example, "12" and "12 " differ and
                        // produce ErrorEqual, which is recorded only under the step2_ key.
                        if (Form2panel.Controls[control.Name].Text != control.Text)
                        {
                            try
                            {
                                // A field can therefore hold ErrorNull or ErrorType together with
                                // ErrorEqual under the same step2_ key.
                                error["step2_" + control.Name].addHardError("ErrorEqual");
                            }
                            catch (KeyNotFoundException)
                            {
                                error.Add("step2_" + control.Name, new Errors());
                                error["step2_" + control.Name].addHardError("ErrorEqual");
                            }
                        }
                    }
                }
                // Both panels go through lastValidation in turn, Form1panel first. Each call
                // receives the result of the one before, and a throw in the first call does not
                // stop the second.
                try { error = lastValidation(Form1panel, error, true); } catch (Exception) { }
                try { error = lastValidation(Form2panel, error, true); } catch (Exception) { }
            }
            // Step 3 repeats step 2 in full, then checks SummationPanel, whose fields use step3_
            // keys.
            if (step == 3)
            {
                // This loop, including its Form2panel part and the equality test, matches step 2.
                foreach (Control control in Form1panel.Controls)
                {
                    if (control is TextBox && control.Enabled)
                    {
                        // As before, a blank or punctuation-only Form1panel value gets ErrorNull
                        // under step1_.
                        string test = control.Text.Trim(charsToTrim);
                        if (test == "")
                        {
                            try
                            {
                                error["step1_" + control.Name].addHardError("ErrorNull");
                            }
                            catch (KeyNotFoundException)
                            {
                                error.Add("step1_" + control.Name, new Errors());
                                error["step1_" + control.Name].addHardError("ErrorNull");
                            }
                        }
                        else
                        {
                            // Type dispatch for the first copy; a name with no typeValidation
                            // entry falls to the closing catch (Exception).
                            try
                            {
                                if (typeValidation[control.Name] == "text")
                                {
                                    if (!text_isValid(control.Text))
                                    {
                                        try
                                        {
                                            error["step1_" + control.Name].addHardError("ErrorType");
                                        }
                                        catch (KeyNotFoundException)
                                        {
                                            error.Add("step1_" + control.Name, new Errors());
                                            error["step1_" + control.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                if (typeValidation[control.Name] == "normalText")
                                {
                                    if (!normalText_isValid(control.Text))
                                    {
                                        try
                                        {
                                            error["step1_" + control.Name].addHardError("ErrorType");
                                        }
                                        catch (KeyNotFoundException)
                                        {
                                            error.Add("step1_" + control.Name, new Errors());
                                            error["step1_" + control.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                if (typeValidation[control.Name] == "dateTime")
                                {
                                    if (!dateTime_isValid(control.Text))
                                    {
                                        try
                                        {
                                            error["step1_" + control.Name].addHardError("ErrorType");
                                        }
                                        catch (KeyNotFoundException)
                                        {
                                            error.Add("step1_" + control.Name, new Errors());
                                            error["step1_" + control.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                if (typeValidation[control.Name] == "time")
                                {
                                    if (!time_isValid(control.Text))
                                    {
                                        try
                                        {
                                            error["step1_" + control.Name].addHardError("ErrorType");
                                        }
                                        catch (KeyNotFoundException)
                                        {
                                            error.Add("step1_" + control.Name, new Errors());
                                            error["step1_" + control.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                if (typeValidation[control.Name] == "date")
                                {
                                    if (!date_isValid(control.Text))
                                    {
                                        try
                                        {
                                            error["step1_" + control.Name].addHardError("ErrorType");
                                        }
                                        catch (KeyNotFoundException)
                                        {
                                            error.Add("step1_" + control.Name, new Errors());
                                            error["step1_" + control.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                // Number rules for the first copy are the same as in steps 1 and
                                // 2: the range must exist, the text must be all digits, and the
                                // bounds apply unless the range is 0..0.
                                if (typeValidation[control.Name] == "number")
                                {
                                    string pattern = "^[0-9]+$";
                                    try
                                    {
                                        ValidationRange tempRange = range[control.Name];
                                        Match match = Regex.Match(control.Text, pattern);
                                        if (match.Success)
                                        {
                                            try
                                            {
                                                // Example: "501" with range 1..500 gives 501 > 500,
                                                // so SNT01 is recorded under step1_.
                                                int wartosc = Convert.ToInt32(control.Text);
                                                if (wartosc < tempRange.getMin() || wartosc > tempRange.getMax())
                                                {
                                                    if (tempRange.getMin() != 0 || tempRange.getMax() != 0)
                                                    {
                                                        try
                                                        {
                                                            error["step1_" + control.Name].addHardError("SNT01");
                                                        }
                                                        catch (KeyNotFoundException)
                                                        {
                                                            error.Add("step1_" + control.Name, new Errors());
                                                            error["step1_" + control.Name].addHardError("SNT01");
                                                        }
                                                    }
                                                }
                                            }
                                            catch (System.OverflowException)
                                            {
                                                try
                                                {
                                                    error["step1_" + control.Name].addHardError("SNT01");
                                                }
                                                catch (KeyNotFoundException)
                                                {
                                                    error.Add("step1_" + control.Name, new Errors());
                                                    error["step1_" + control.Name].addHardError("SNT01");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Non-digit text in the first copy gets ErrorType.
                                            try
                                            {
                                                error["step1_" + control.Name].addHardError("ErrorType");
                                            }
                                            catch (KeyNotFoundException)
                                            {
                                                error.Add("step1_" + control.Name, new Errors());
                                                error["step1_" + control.Name].addHardError("ErrorType");
                                            }
                                        }
                                    }
                                    catch (KeyNotFoundException)
                                    {

                                    }
                                }
                            }
                            catch (Exception e)
                            {

                            }
                        }
                        // The second copy is found by name in Form2panel and its codes use step2_
                        // keys, exactly as in step 2.
                        test = Form2panel.Controls[control.Name].Text.Trim(charsToTrim);
                        if (test == "")
                        {
                            try
                            {
                                // Blank second copy gets ErrorNull under step2_.
                                error["step2_" + control.Name].addHardError("ErrorNull");
                            }
                            catch (KeyNotFoundException)
                            {
                                error.Add("step2_" + control.Name, new Errors());
                                error["step2_" + control.Name].addHardError("ErrorNull");
                            }
                        }
                        else
                        {
                            try
                            {
                                // Type checks for the second copy use the shared name's
                                // typeValidation entry.
                                if (typeValidation[control.Name] == "text")
                                {
                                    if (!text_isValid(Form2panel.Controls[control.Name].Text))
                                    {
                                        try
                                        {
                                            error["step2_" + control.Name].addHardError("ErrorType");
                                        }
                                        catch (KeyNotFoundException)
                                        {
                                            error.Add("step2_" + control.Name, new Errors());
                                            error["step2_" + control.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                if (typeValidation[control.Name] == "normalText")
                                {
                                    if (!normalText_isValid(Form2panel.Controls[control.Name].Text))
                                    {
                                        try
                                        {
                                            error["step2_" + control.Name].addHardError("ErrorType");
                                        }
                                        catch (KeyNotFoundException)
                                        {
                                            error.Add("step2_" + control.Name, new Errors());
                                            error["step2_" + control.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                if (typeValidation[control.Name] == "dateTime")
                                {
                                    if (!dateTime_isValid(Form2panel.Controls[control.Name].Text))
                                    {
                                        try
                                        {
                                            error["step2_" + control.Name].addHardError("ErrorType");
                                        }
                                        catch (KeyNotFoundException)
                                        {
                                            error.Add("step2_" + control.Name, new Errors());
                                            error["step2_" + control.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                if (typeValidation[control.Name] == "time")
                                {
                                    if (!time_isValid(Form2panel.Controls[control.Name].Text))
                                    {
                                        try
                                        {
                                            error["step2_" + control.Name].addHardError("ErrorType");
                                        }
                                        catch (KeyNotFoundException)
                                        {
                                            error.Add("step2_" + control.Name, new Errors());
                                            error["step2_" + control.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                if (typeValidation[control.Name] == "date")
                                {
                                    if (!date_isValid(Form2panel.Controls[control.Name].Text))
                                    {
                                        try
                                        {
                                            error["step2_" + control.Name].addHardError("ErrorType");
                                        }
                                        catch (KeyNotFoundException)
                                        {
                                            error.Add("step2_" + control.Name, new Errors());
                                            error["step2_" + control.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                // Number checks for the second copy; the range entry of the shared
                                // name applies.
                                if (typeValidation[control.Name] == "number")
                                {
                                    try
                                    {
                                        ValidationRange tempRange = range[control.Name];
                                        string pattern = "^[0-9]+$";
                                        Match match = Regex.Match(Form2panel.Controls[control.Name].Text, pattern);
                                        if (match.Success)
                                        {
                                            try
                                            {
                                                // Example: the value "3000000000" in the second copy
                                                // overflows Int32, and the catch below records SNT01
                                                // under step2_.
                                                int wartosc = Convert.ToInt32(Form2panel.Controls[control.Name].Text);
                                                if (wartosc < tempRange.getMin() || wartosc > tempRange.getMax())
                                                {
                                                    if (tempRange.getMin() != 0 || tempRange.getMax() != 0)
                                                    {
                                                        try
                                                        {
                                                            error["step2_" + control.Name].addHardError("SNT01");
                                                        }
                                                        catch (KeyNotFoundException)
                                                        {
                                                            error.Add("step2_" + control.Name, new Errors());
                                                            error["step2_" + control.Name].addHardError("SNT01");
                                                        }
                                                    }
                                                }
                                            }
                                            catch (System.OverflowException)
                                            {
                                                try
                                                {
                                                    error["step2_" + control.Name].addHardError("SNT01");
                                                }
                                                catch (KeyNotFoundException)
                                                {
                                                    error.Add("step2_" + control.Name, new Errors());
                                                    error["step2_" + control.Name].addHardError("SNT01");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Non-digit second copy gets ErrorType under step2_.
                                            try
                                            {
                                                error["step2_" + control.Name].addHardError("ErrorType");
                                            }
                                            catch (KeyNotFoundException)
                                            {
                                                error.Add("step2_" + control.Name, new Errors());
                                                error["step2_" + control.Name].addHardError("ErrorType");
                                            }
                                        }
                                    }
                                    catch (KeyNotFoundException)
                                    {

                                    }
                                }
                            }
                            catch (Exception e)
                            {

                            }
                        }
                        // The same raw-text, case-sensitive equality rule as in step 2, recorded
                        // under step2_.
                        if (Form2panel.Controls[control.Name].Text != control.Text)
                        {
                            try
                            {
                                error["step2_" + control.Name].addHardError("ErrorEqual");
                            }
                            catch (KeyNotFoundException)
                            {
                                error.Add("step2_" + control.Name, new Errors());
                                error["step2_" + control.Name].addHardError("ErrorEqual");
                            }
                        }
                    }
                }
                // lastValidation runs on the two input panels only, before the summation loop, so
                // the SummationPanel codes recorded below are not passed to it.
                try { error = lastValidation(Form1panel, error, true); } catch (Exception) { }
                try { error = lastValidation(Form2panel, error, true); } catch (Exception) { }
                // SummationPanel boxes are checked on their own, with no counterpart panel and no
                // equality test, and only the enabled TextBoxes among them.
                foreach (Control control in SummationPanel.Controls)
                {
                    if (control is TextBox && control.Enabled)
                    {
                        string test = control.Text.Trim(charsToTrim);
                        // An empty summation value, after the same trim, gets ErrorNull under
                        // step3_.
                        if (test == "")
                        {
                            try
                            {
                                // Summation fields follow the same add-or-create pattern with the
                                // step3_ prefix.
                                error["step3_" + control.Name].addHardError("ErrorNull");
                            }
                            catch (KeyNotFoundException)
                            {
                                error.Add("step3_" + control.Name, new Errors());
                                error["step3_" + control.Name].addHardError("ErrorNull");
                            }
                        }
                        else
                        {
                            try
                            {
                                // text, normalText, dateTime, time and date summation fields use
                                // the same helpers as the input panels and record ErrorType on
                                // failure.
                                if (typeValidation[control.Name] == "text")
                                {
                                    if (!text_isValid(control.Text))
                                    {
                                        try
                                        {
                                            error["step3_" + control.Name].addHardError("ErrorType");
                                        }
                                        catch (KeyNotFoundException)
                                        {
                                            error.Add("step3_" + control.Name, new Errors());
                                            error["step3_" + control.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                // normalText summation values go through normalText_isValid.
                                if (typeValidation[control.Name] == "normalText")
                                {
                                    if (!normalText_isValid(control.Text))
                                    {
                                        try
                                        {
                                            error["step3_" + control.Name].addHardError("ErrorType");
                                        }
                                        catch (KeyNotFoundException)
                                        {
                                            error.Add("step3_" + control.Name, new Errors());
                                            error["step3_" + control.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                // dateTime summation values go through dateTime_isValid.
                                if (typeValidation[control.Name] == "dateTime")
                                {
                                    if (!dateTime_isValid(control.Text))
                                    {
                                        try
                                        {
                                            error["step3_" + control.Name].addHardError("ErrorType");
                                        }
                                        catch (KeyNotFoundException)
                                        {
                                            error.Add("step3_" + control.Name, new Errors());
                                            error["step3_" + control.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                // time summation values go through time_isValid.
                                if (typeValidation[control.Name] == "time")
                                {
                                    if (!time_isValid(control.Text))
                                    {
                                        try
                                        {
                                            error["step3_" + control.Name].addHardError("ErrorType");
                                        }
                                        catch (KeyNotFoundException)
                                        {
                                            error.Add("step3_" + control.Name, new Errors());
                                            error["step3_" + control.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                // date summation values go through date_isValid.
                                if (typeValidation[control.Name] == "date")
                                {
                                    if (!date_isValid(control.Text))
                                    {
                                        try
                                        {
                                            error["step3_" + control.Name].addHardError("ErrorType");
                                        }
                                        catch (KeyNotFoundException)
                                        {
                                            error.Add("step3_" + control.Name, new Errors());
                                            error["step3_" + control.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                if (typeValidation[control.Name] == "number")
                                {

                                }
                            }
                            catch (Exception e)
                            {

                            }
                        }
                    }
                }
            }
            // Committee data is checked only at step 4 or 0. At those steps nothing above runs, so
            // committeeValid starts from an empty dictionary.
            if (step == 4 || step == 0)
            {
                // committeeValid's return value replaces error. Unlike the lastValidation calls,
                // this call has no try around it, so an exception from it propagates to the
                // caller.
                error = committeeValid(error);
            }
            // There is one accumulator per severity, and each is filled from every Errors entry.
            string errorsStringXml = "";
            string warningsStringXml = "";
            string softErrorsStringXml = "";
            // Entries are visited in the dictionary's enumeration order. The three severity
            // strings are built independently, so a field with both hard errors and soft errors
            // appears in both groups.
            foreach (KeyValuePair<string, Errors> field in error)
            {
                // Each Errors object renders its codes for one severity as XML text. An empty
                // string means it has none, and then no element is written for that key. Example:
                // for key step2_X with hard-error text E, the result is <step2_X>E</step2_X>.
                string tempError = field.Value.getHardErrorXml();
                if (tempError != "")
                {
                    // The dictionary key becomes the element name, so the step prefix and the
                    // control name together form the tag.
                    errorsStringXml = errorsStringXml + "<" + field.Key + ">" + tempError + "</" + field.Key + ">";
                }
                // Hard warnings are rendered the same way, through getHardWarningXml, into their
                // own accumulator.
                tempError = field.Value.getHardWarningXml();
                if (tempError != "")
                {
                    warningsStringXml = warningsStringXml + "<" + field.Key + ">" + tempError + "</" + field.Key + ">";
                }
                // Soft errors come from getSoftErrorXml and go to the third accumulator.
                tempError = field.Value.getSoftErrorXml();
                if (tempError != "")
                {
                    softErrorsStringXml = softErrorsStringXml + "<" + field.Key + ">" + tempError + "</" + field.Key + ">";
                }
            }
            // The groups are appended in a fixed order: hardError, hardWarning, softError. A group
            // with nothing in it is left out, and when all three are empty concatXml stays an
            // empty string.
            string concatXml = "";
            if (errorsStringXml != "")
            {
                // Example: if step1_A has one hard error rendering as a and step3_B has one soft
                // error rendering as b, the result is
                // <hardError><step1_A>a</step1_A></hardError><softError><step3_B>b</step3_B></softError>,
                // with no hardWarning element.
                concatXml = concatXml + "<hardError>" + errorsStringXml + "</hardError>";
            }
            if (warningsStringXml != "")
            {
                concatXml = concatXml + "<hardWarning>" + warningsStringXml + "</hardWarning>";
            }
            if (softErrorsStringXml != "")
            {
                concatXml = concatXml + "<softError>" + softErrorsStringXml + "</softError>";
            }
            // saves receives the step number with the fragment. The fragment has no single root
            // element, only up to three sibling groups, and it is an empty string when no field
            // has any code.
            saves(step, concatXml);
            // The wait panel shown at the start is hidden once saves has returned.
            wait.setVisible(false);

        }

    }
}
