/*
 * Checks what the user types into the protocol form's fields and marks failures on the shared
 * errorProvider1. Per-field Validated handlers test text, non-negative numbers, dates, times and
 * date-times with an anchored regex; for date and time values they then build a DateTime so that
 * range errors are caught. Each failure sets a message, red text and an info background, and
 * several branches also set the form-wide error flag. Matching *_isValid methods run the same
 * tests on a plain string and return a bool without touching any control. lastValidation runs each
 * rule in lastValidators against a panel: collectRuleFields gathers the name/value pairs the rule
 * reads, the rule decides validity, and the result is written back to the rule's controls under
 * the rule's id and severity. Colours return to normal only once errorProvider1.hasError reports
 * no error left on a control.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using System.Xml;
using System.Xml.Xsl;
using Kalkulator1.validation;

namespace Kalkulator1
{
    public partial class ProtocolForm : Form
    {
        #region eventy pomocnicze do walidacji

        //tekst ważny
        private void normalText_Validated(object sender, EventArgs e)
        {
            // Anchored whitelist of digits, Latin and Polish letters, a few German umlauts and ë,
            // parentheses, space, comma, dot, colon, hyphen, en dash, underscore, CR and LF. The +
            // requires at least one character.
            string validation = @"^[0-9a-ząćęłńóśźżA-ZĄĆĘŁŃÓŚŹŻÄÖÜËäöüë() ,\.:\-–_" + "\r\n]+$";
            bool isValid;
            // Filler characters: text made only of these counts as empty even though the whitelist
            // accepts it.
            char[] space = { ' ', '.', '-', '–', ':', ',', '_', '\n' };
            if ((sender as TextBox).Text != "")
            {
                isValid = Regex.IsMatch((sender as TextBox).Text, validation);
                if (!isValid)
                {
                    // A character outside the whitelist, e.g. "a@b", flags the field under the
                    // "ErrorType" key. In this handler only this failure sets the form-wide error
                    // flag.
                    errorProvider1.SetErrorWithCount(sender as TextBox, "Dozwolone tylko litery, cyfry, spacja, przecinek, kropka, dwukropek, myslnik, podłoga i nawiasy okrągłe", "ErrorType", stepControl(sender));
                    (sender as TextBox).ForeColor = System.Drawing.Color.Red;
                    (sender as TextBox).BackColor = SystemColors.Info;
                    error = true;
                }
                else
                {
                    // The text passes the whitelist but holds only filler, e.g. " - . " trims to
                    // empty, so it is reported as an empty field.
                    if ((sender as TextBox).Text.Trim(space) == "")
                    {
                        errorProvider1.SetErrorWithCount(sender as TextBox, "Pole nie moze byc puste", "ErrorType", stepControl(sender));
                        (sender as TextBox).ForeColor = Color.Red;
                        (sender as TextBox).BackColor = SystemColors.Info;
                    }
                    else
                    {
                        // On success the "ErrorType" message is set to empty. Colours go back to
                        // normal only if hasError finds nothing left on the control, so an error
                        // set by another rule keeps the highlight.
                        errorProvider1.SetErrorWithCount(sender as TextBox, "", "ErrorType", stepControl(sender));
                        if (!errorProvider1.hasError(sender as TextBox))
                        {
                            (sender as TextBox).ForeColor = System.Drawing.Color.Black;
                            (sender as TextBox).BackColor = SystemColors.Window;
                        }
                    }
                }
            }
            else
            {
                // Text is empty in this branch, so the trim always yields empty and the field is
                // always reported as empty. The filler set here is the same as in space above.
                char[] space1 = { ' ', '.', '-', '–', ':', ',', '_', '\n' };
                if ((sender as TextBox).Text.Trim(space1) == "")
                {
                    errorProvider1.SetErrorWithCount(sender as TextBox, "Pole nie moze byc puste", "ErrorType", stepControl(sender));
                    (sender as TextBox).ForeColor = Color.Red;
                    (sender as TextBox).BackColor = SystemColors.Info;
                }
            }
        }

        /// <summary>
        /// Performs the same whitelist and filler tests as normalText_Validated but has no side
        /// effects; empty text returns false. For example, "Ala, 12" gives true, while "--" matches
        /// the whitelist but trims to empty and gives false.
        /// </summary>
        private bool normalText_isValid(string value)
        {
            string validation = @"^[0-9a-ząćęłńóśźżA-ZĄĆĘŁŃÓŚŹŻÄÖÜËäöüë() ,\.:\-–_" + "\r\n]+$";
            if (value != "")
            {
                bool isValid = Regex.IsMatch(value, validation);
                if (!isValid)
                {
                    return false;
                }
                else
                {
                    char[] space = { ' ', '.', '-', '–', ':', ',', '_', '\n' };
                    if (value.Trim(space) == "")
                    {
                        return false;
                    }
                    else
                    {
                        return true;
                    }
                }
            }
            else
                return false;
        }

        //liba nie ujemne
        private void number_Validated(object sender, EventArgs e)
        {
            // Only digits are allowed, so a sign, space or decimal point fails: "-5" and "1.5" are
            // both rejected.
            string validation = @"^[0-9]+$";
            if ((sender as TextBox).Text != "")
            {
                bool isValid = Regex.IsMatch((sender as TextBox).Text, validation);
                if (!isValid)
                {
                    // Number failures mark the field but leave the form-wide error flag untouched.
                    errorProvider1.SetErrorWithCount(sender as TextBox, "Dozwolone tylko cyfry (liczby nie ujemne)", "ErrorType", stepControl(sender));
                    (sender as TextBox).ForeColor = System.Drawing.Color.Red;
                    (sender as TextBox).BackColor = SystemColors.Info;
                }
                else
                {
                    errorProvider1.SetErrorWithCount(sender as TextBox, "", "ErrorType", stepControl(sender));
                    if (!errorProvider1.hasError(sender as TextBox))
                    {
                        (sender as TextBox).ForeColor = System.Drawing.Color.Black;
                        (sender as TextBox).BackColor = SystemColors.Window;
                    }
                    // A number too large for int keeps its text; the range check reports it.
                    int number;
                    // Normalises leading zeros, e.g. "007" becomes "7".
                    if (int.TryParse((sender as TextBox).Text, out number))
                        (sender as TextBox).Text = number.ToString();
                }
            }
            else
            {
                // An empty number field is allowed: the "ErrorType" message is cleared, colours
                // are reset if no other error remains, and the text is set to empty.
                errorProvider1.SetErrorWithCount(sender as TextBox, "", "ErrorType", stepControl(sender));
                if (!errorProvider1.hasError(sender as TextBox))
                {
                    (sender as TextBox).ForeColor = System.Drawing.Color.Black;
                    (sender as TextBox).BackColor = SystemColors.Window;
                }
                (sender as TextBox).Text = "";
            }
        }

        //data
        private void date_Validated(object sender, EventArgs e)
        {
            // Expects dd-MM-yyyy with a two-digit day and month and a four-digit year. The regex
            // alone still admits impossible values such as month 13.
            string validation = @"^[0-9]{2}-[0-9]{2}-[0-9]{4}$";
            if ((sender as MaskedTextBox).Text != "")
            {
                bool isValid = Regex.IsMatch((sender as MaskedTextBox).Text, validation);
                if (!isValid)
                {
                    errorProvider1.SetErrorWithCount(sender as MaskedTextBox, "Zły format daty", "ErrorType", stepControl(sender));
                    (sender as MaskedTextBox).ForeColor = Color.Red;
                    (sender as MaskedTextBox).BackColor = SystemColors.Info;
                    error = true;
                }
                else
                {
                    // Because the regex guarantees digits, Convert.ToInt32 cannot fail on format
                    // here. The DateTime constructor does the range check and throws
                    // ArgumentOutOfRangeException for day 31 in month 02, for month 13, or for
                    // year 0000.
                    try
                    {
                        // spl[0] is the day, spl[1] the month and spl[2] the year, which is why
                        // the constructor reads them in reverse.
                        string[] spl = (sender as MaskedTextBox).Text.Split('-');
                        DateTime Data = new DateTime(Convert.ToInt32(spl[2]), Convert.ToInt32(spl[1]), Convert.ToInt32(spl[0]));
                        errorProvider1.SetErrorWithCount(sender as MaskedTextBox, "", "ErrorType", stepControl(sender));
                        if (!errorProvider1.hasError(sender as MaskedTextBox))
                        {
                            (sender as MaskedTextBox).ForeColor = System.Drawing.Color.Black;
                            (sender as MaskedTextBox).BackColor = SystemColors.Window;
                        }
                    }
                    catch (ArgumentOutOfRangeException exception)
                    {
                        errorProvider1.SetErrorWithCount(sender as MaskedTextBox, "Nieprawidłowa data", "ErrorType", stepControl(sender));
                        (sender as MaskedTextBox).ForeColor = System.Drawing.Color.Red;
                        (sender as MaskedTextBox).BackColor = SystemColors.Info;
                        error = true;
                    }
                }
            }
            else
            {
                // Unlike a number field, an empty date is an error. It is stored under the
                // "ErrorNull" key rather than "ErrorType".
                errorProvider1.SetErrorWithCount(sender as MaskedTextBox, "Pole wymagane", "ErrorNull", stepControl(sender));
                (sender as MaskedTextBox).ForeColor = Color.Red;
                (sender as MaskedTextBox).BackColor = SystemColors.Info;
                error = true;
            }
        }

        //czas
        private void time_Validated(object sender, EventArgs e)
        {
            // Expects HH:mm with two digits each. "9:05" fails the format; "24:00" passes it and
            // is rejected by the range check below.
            string validation = @"^[0-9]{2}:[0-9]{2}$";
            if ((sender as MaskedTextBox).Text != "")
            {
                bool isValid = Regex.IsMatch((sender as MaskedTextBox).Text, validation);
                if (!isValid)
                {
                    errorProvider1.SetErrorWithCount(sender as MaskedTextBox, "Zły format czasu", "ErrorType", stepControl(sender));
                    (sender as MaskedTextBox).ForeColor = Color.Red;
                    (sender as MaskedTextBox).BackColor = SystemColors.Info;
                    error = true;
                }
                else
                {
                    try
                    {
                        string[] spl = (sender as MaskedTextBox).Text.Split(':');
                        // The fixed calendar day only serves to let DateTime check hour 0-23 and
                        // minute 0-59, so 24:00 or 12:60 throws.
                        DateTime Data = new DateTime(2014, 1, 1, Convert.ToInt32(spl[0]), Convert.ToInt32(spl[1]), 0);
                        errorProvider1.SetErrorWithCount(sender as MaskedTextBox, "", "ErrorType", stepControl(sender));
                        if (!errorProvider1.hasError(sender as MaskedTextBox))
                        {
                            (sender as MaskedTextBox).ForeColor = System.Drawing.Color.Black;
                            (sender as MaskedTextBox).BackColor = SystemColors.Window;
                        }
                    }
                    catch (ArgumentOutOfRangeException exception)
                    {
                        errorProvider1.SetErrorWithCount(sender as MaskedTextBox, "Nieprawidłowy czas", "ErrorType", stepControl(sender));
                        (sender as MaskedTextBox).ForeColor = System.Drawing.Color.Red;
                        (sender as MaskedTextBox).BackColor = SystemColors.Info;
                        error = true;
                    }
                }
            }
            else
            {
                // An empty time is reported as a required field under "ErrorNull" and sets the
                // error flag.
                errorProvider1.SetErrorWithCount(sender as MaskedTextBox, "Pole wymagane", "ErrorNull", stepControl(sender));
                (sender as MaskedTextBox).ForeColor = Color.Red;
                (sender as MaskedTextBox).BackColor = SystemColors.Info;
                error = true;
            }
        }

        //data i czas
        private void dateTime_Validated(object sender, EventArgs e)
        {
            // A date and a time joined by exactly one space, e.g. day, month and year followed by
            // " 14:30".
            string validation = @"^[0-9]{2}-[0-9]{2}-[0-9]{4} [0-9]{2}:[0-9]{2}$";
            if ((sender as MaskedTextBox).Text != "")
            {
                bool isValid = Regex.IsMatch((sender as MaskedTextBox).Text, validation);
                if (!isValid)
                {
                    errorProvider1.SetErrorWithCount(sender as MaskedTextBox, "Zły format daty i czasu", "ErrorType", stepControl(sender));
                    (sender as MaskedTextBox).ForeColor = Color.Red;
                    (sender as MaskedTextBox).BackColor = SystemColors.Info;
                    error = true;
                }
                else
                {
                    try
                    {
                        // Splitting on '-', ' ' and ':' gives five parts, indexed in this order:
                        // day, month, year, hour, minute.
                        string[] spl = (sender as MaskedTextBox).Text.Split('-', ' ', ':');
                        // The parts are reordered into year, month, day, hour, minute. Any
                        // out-of-range part throws and is reported as an invalid date or time.
                        DateTime Data = new DateTime(Convert.ToInt32(spl[2]), Convert.ToInt32(spl[1]), Convert.ToInt32(spl[0]), Convert.ToInt32(spl[3]), Convert.ToInt32(spl[4]), 0);
                        errorProvider1.SetErrorWithCount(sender as MaskedTextBox, "", "ErrorType", stepControl(sender));
                        if (!errorProvider1.hasError(sender as MaskedTextBox))
                        {
                            (sender as MaskedTextBox).ForeColor = System.Drawing.Color.Black;
                            (sender as MaskedTextBox).BackColor = SystemColors.Window;
                        }
                    }
                    catch (ArgumentOutOfRangeException exception)
                    {
                        errorProvider1.SetErrorWithCount(sender as MaskedTextBox, "Nieprawidłowa data lub czas", "ErrorType", stepControl(sender));
                        (sender as MaskedTextBox).ForeColor = System.Drawing.Color.Red;
                        (sender as MaskedTextBox).BackColor = SystemColors.Info;
                        error = true;
                    }
                }
            }
            else
            {
                // An empty date-time is a required-field error under "ErrorNull", the same as the
                // date-only and time-only handlers.
                errorProvider1.SetErrorWithCount(sender as MaskedTextBox, "Pole wymagane", "ErrorNull", stepControl(sender));
                (sender as MaskedTextBox).ForeColor = Color.Red;
                (sender as MaskedTextBox).BackColor = SystemColors.Info;
                error = true;
            }
        }

        //data sprawdzanie
        private bool date_isValid(string value)
        {
            // Applies the same rules as date_Validated without touching any control: empty text, a
            // wrong format or an impossible day all return false.
            string validation = @"^[0-9]{2}-[0-9]{2}-[0-9]{4}$";
            if (value != "")
            {
                bool isValid = Regex.IsMatch(value, validation);
                if (!isValid)
                {
                    return false;
                }
                else
                {
                    try
                    {
                        // The regex guarantees three numeric parts, so only the DateTime range
                        // check below can fail.
                        string[] spl = value.Split('-');
                        DateTime Data = new DateTime(Convert.ToInt32(spl[2]), Convert.ToInt32(spl[1]), Convert.ToInt32(spl[0]));
                        return true;
                    }
                    catch (ArgumentOutOfRangeException exception)
                    {
                        return false;
                    }
                }
            }
            else
                return false;
        }

        //czas sprawdzanie
        private bool time_isValid(string value)
        {
            // Applies the same rules as time_Validated as a pure check: "07:45" returns true,
            // while "24:00" and "" return false.
            string validation = @"^[0-9]{2}:[0-9]{2}$";
            if (value != "")
            {
                bool isValid = Regex.IsMatch(value, validation);
                if (!isValid)
                {
                    return false;
                }
                else
                {
                    try
                    {
                        string[] spl = value.Split(':');
                        DateTime Data = new DateTime(2014, 1, 1, Convert.ToInt32(spl[0]), Convert.ToInt32(spl[1]), 0);
                        return true;
                    }
                    catch (ArgumentOutOfRangeException exception)
                    {
                        return false;
                    }
                }
            }
            else
                return false;
        }

        //data i czas sprawdzanie
        private bool dateTime_isValid(string value)
        {
            // Applies the same rules as dateTime_Validated as a pure check. The same Split order
            // feeds the constructor as year, month, day, hour, minute.
            string validation = @"^[0-9]{2}-[0-9]{2}-[0-9]{4} [0-9]{2}:[0-9]{2}$";
            if (value != "")
            {
                bool isValid = Regex.IsMatch(value, validation);
                if (!isValid)
                {
                    return false;
                }
                else
                {
                    try
                    {
                        string[] spl = value.Split('-', ' ', ':');
                        DateTime Data = new DateTime(Convert.ToInt32(spl[2]), Convert.ToInt32(spl[1]), Convert.ToInt32(spl[0]), Convert.ToInt32(spl[3]), Convert.ToInt32(spl[4]), 0);
                        return true;
                    }
                    catch (ArgumentOutOfRangeException exception)
                    {
                        return false;
                    }
                }
            }
            else
                return false;
        }

        //liba nie ujemne sprawdzanie
        private bool number_isValid(string value)
        {
            // Accepts any run of digits, including leading zeros, with no upper bound, so a value
            // longer than int can hold still returns true. Empty returns false, whereas
            // number_Validated accepts an empty field.
            string validation = @"^[0-9]+$";
            if (value != "")
            {
                bool isValid = Regex.IsMatch(value, validation);
                if (!isValid)
                {
                    return false;
                }
                else
                {
                    return true;
                }
            }
            else
                return false;
        }

        #endregion

        /// <summary>
        /// Runs every rule in lastValidators against panel p and writes each rule's single verdict
        /// onto the controls that rule names.
        /// </summary>
        private void lastValidation(Panel p)
        {
            // The try wraps the whole loop, so an XmlException or NullReferenceException raised by
            // one rule stops every later rule in this pass and shows one message.
            try
            {
                for (int nom = 0; nom < lastValidators.Count; nom++)
                {
                    string lastTextBox;
                    // The number of names the rule declares. The collected fields list can be
                    // shorter when a name matches neither a control on p nor a known variable.
                    int lastcount = lastValidators[nom].getFieldsCount();
                    // quiet is false here, so a failing naklad conversion shows a message box
                    // during this pass.
                    List<string[]> fields = collectRuleFields(lastValidators[nom], p, false);
                    // One verdict per rule: every control the rule touches below is marked the
                    // same way.
                    bool isValid = lastValidators[nom].valid(fields);
                    for (int c = 0; c < lastcount; c++)
                    {
                        // Names without variables are marked one at a time. For a name with
                        // variables, the else branch marks the collected fields instead.
                        if (!lastValidators[nom].containVariables(c))
                        {
                            lastTextBox = lastValidators[nom].getNameField(c);
                            // Names that are not controls on p, such as the variable names read
                            // from form fields, are skipped.
                            if (p.Controls[lastTextBox] != null)
                            {
                                // Passed as text to SetErrorWithCount: "1" for ordinary marking,
                                // and "2" for the Form2panel control after its Form1panel
                                // counterpart has been written.
                                int type = 1;

                                #region zmienna - spr

                                // When checking Form2panel, the result is first mirrored onto the
                                // control of the same name on Form1panel. A name missing there
                                // leads to the NullReferenceException handler below.
                                if (p.Name == "Form2panel") //czy to sprawdzanie "zmienne spr"
                                {
                                    if (isValid)
                                    {
                                        // Severity picks the call: HardError and Null use the
                                        // overload without a level, HardWarning passes 2 and Soft
                                        // passes 3. The rule's id is passed as the key in every
                                        // case.
                                        if (lastValidators[nom].getErrorType() == ErrorType.HardError || lastValidators[nom].getErrorType() == ErrorType.Null)
                                        {
                                            errorProvider1.SetErrorWithCount(Form1panel.Controls[lastTextBox], "", lastValidators[nom].getId(), type.ToString());
                                        }
                                        if (lastValidators[nom].getErrorType() == ErrorType.HardWarning)
                                        {
                                            errorProvider1.SetErrorWithCount(Form1panel.Controls[lastTextBox], "", 2, lastValidators[nom].getId(), type.ToString());
                                        }
                                        if (lastValidators[nom].getErrorType() == ErrorType.Soft)
                                        {
                                            errorProvider1.SetErrorWithCount(Form1panel.Controls[lastTextBox], "", 3, lastValidators[nom].getId(), type.ToString());
                                        }
                                        // Disabled controls keep their colours. An enabled one
                                        // turns normal only if hasError reports no error from any
                                        // rule.
                                        if (Form1panel.Controls[lastTextBox].Enabled)
                                        {
                                            if (!errorProvider1.hasError(Form1panel.Controls[lastTextBox]))
                                            {
                                                Form1panel.Controls[lastTextBox].ForeColor = System.Drawing.Color.Black;
                                                Form1panel.Controls[lastTextBox].BackColor = SystemColors.Window;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (lastValidators[nom].getErrorType() == ErrorType.HardError || lastValidators[nom].getErrorType() == ErrorType.Null)
                                        {
                                            // On failure the rule's note becomes the message shown
                                            // for the control.
                                            errorProvider1.SetErrorWithCount(Form1panel.Controls[lastTextBox], lastValidators[nom].getNote(), lastValidators[nom].getId(), type.ToString());
                                        }
                                        if (lastValidators[nom].getErrorType() == ErrorType.HardWarning)
                                        {
                                            errorProvider1.SetErrorWithCount(Form1panel.Controls[lastTextBox], lastValidators[nom].getNote(), 2, lastValidators[nom].getId(), type.ToString());
                                        }
                                        if (lastValidators[nom].getErrorType() == ErrorType.Soft)
                                        {
                                            errorProvider1.SetErrorWithCount(Form1panel.Controls[lastTextBox], lastValidators[nom].getNote(), 3, lastValidators[nom].getId(), type.ToString());
                                        }
                                        if (Form1panel.Controls[lastTextBox].Enabled)
                                        {
                                            Form1panel.Controls[lastTextBox].ForeColor = System.Drawing.Color.Red;
                                            Form1panel.Controls[lastTextBox].BackColor = SystemColors.Info;
                                        }
                                    }
                                    // From here on, the Form2panel control itself is marked with
                                    // type 2.
                                    type = 2;
                                }

                                #endregion

                                #region normalne walidacje

                                // Ordinary marking on p runs for every panel, including Form2panel
                                // after the mirror step.
                                if (isValid)
                                {
                                    if (lastValidators[nom].getErrorType() == ErrorType.HardError || lastValidators[nom].getErrorType() == ErrorType.Null)
                                    {
                                        errorProvider1.SetErrorWithCount(p.Controls[lastTextBox], "", lastValidators[nom].getId(), type.ToString());
                                    }
                                    if (lastValidators[nom].getErrorType() == ErrorType.HardWarning)
                                    {
                                        errorProvider1.SetErrorWithCount(p.Controls[lastTextBox], "", 2, lastValidators[nom].getId(), type.ToString());
                                    }
                                    if (lastValidators[nom].getErrorType() == ErrorType.Soft)
                                    {
                                        errorProvider1.SetErrorWithCount(p.Controls[lastTextBox], "", 3, lastValidators[nom].getId(), type.ToString());
                                    }
                                    if (p.Controls[lastTextBox].Enabled)
                                    {
                                        if (!errorProvider1.hasError(p.Controls[lastTextBox]))
                                        {
                                            p.Controls[lastTextBox].ForeColor = System.Drawing.Color.Black;
                                            p.Controls[lastTextBox].BackColor = SystemColors.Window;
                                        }
                                    }
                                }
                                else
                                {
                                    if (lastValidators[nom].getErrorType() == ErrorType.HardError || lastValidators[nom].getErrorType() == ErrorType.Null)
                                    {
                                        errorProvider1.SetErrorWithCount(p.Controls[lastTextBox], lastValidators[nom].getNote(), lastValidators[nom].getId(), type.ToString());
                                    }
                                    if (lastValidators[nom].getErrorType() == ErrorType.HardWarning)
                                    {
                                        errorProvider1.SetErrorWithCount(p.Controls[lastTextBox], lastValidators[nom].getNote(), 2, lastValidators[nom].getId(), type.ToString());
                                    }
                                    if (lastValidators[nom].getErrorType() == ErrorType.Soft)
                                    {
                                        errorProvider1.SetErrorWithCount(p.Controls[lastTextBox], lastValidators[nom].getNote(), 3, lastValidators[nom].getId(), type.ToString());
                                    }
                                    // A failure turns an enabled control red whatever the
                                    // severity, including Soft.
                                    if (p.Controls[lastTextBox].Enabled)
                                    {
                                        p.Controls[lastTextBox].ForeColor = System.Drawing.Color.Red;
                                        p.Controls[lastTextBox].BackColor = SystemColors.Info;
                                    }
                                }
                                #endregion
                            }
                        }
                        else//jest zmienna
                        {
                            // Every entry of the collected list is marked, including entries from
                            // the rule's other names. This repeats once for each name that
                            // contains variables.
                            for (int i = 0; i < fields.Count; i++)
                            {
                                lastTextBox = fields[i][0];
                                // Entries for variables such as lwyb have no control on p and are
                                // skipped here.
                                if (p.Controls[lastTextBox] != null)
                                {
                                    int type = 1;

                                    #region zmienna - spr

                                    // Same Form1panel mirroring as for plain names, applied to
                                    // each collected field name.
                                    if (p.Name == "Form2panel") //czy to sprawdzanie "zmienne spr"
                                    {
                                        if (isValid)
                                        {
                                            if (lastValidators[nom].getErrorType() == ErrorType.HardError || lastValidators[nom].getErrorType() == ErrorType.Null)
                                            {
                                                errorProvider1.SetErrorWithCount(Form1panel.Controls[lastTextBox], "", lastValidators[nom].getId(), type.ToString());
                                            }
                                            if (lastValidators[nom].getErrorType() == ErrorType.HardWarning)
                                            {
                                                errorProvider1.SetErrorWithCount(Form1panel.Controls[lastTextBox], "", 2, lastValidators[nom].getId(), type.ToString());
                                            }
                                            if (lastValidators[nom].getErrorType() == ErrorType.Soft)
                                            {
                                                errorProvider1.SetErrorWithCount(Form1panel.Controls[lastTextBox], "", 3, lastValidators[nom].getId(), type.ToString());
                                            }
                                            if (Form1panel.Controls[lastTextBox].Enabled)
                                            {
                                                if (!errorProvider1.hasError(Form1panel.Controls[lastTextBox]))
                                                {
                                                    Form1panel.Controls[lastTextBox].ForeColor = System.Drawing.Color.Black;
                                                    Form1panel.Controls[lastTextBox].BackColor = SystemColors.Window;
                                                }
                                            }
                                        }
                                        else
                                        {
                                            if (lastValidators[nom].getErrorType() == ErrorType.HardError || lastValidators[nom].getErrorType() == ErrorType.Null)
                                            {
                                                errorProvider1.SetErrorWithCount(Form1panel.Controls[lastTextBox], lastValidators[nom].getNote(), lastValidators[nom].getId(), type.ToString());
                                            }
                                            if (lastValidators[nom].getErrorType() == ErrorType.HardWarning)
                                            {
                                                errorProvider1.SetErrorWithCount(Form1panel.Controls[lastTextBox], lastValidators[nom].getNote(), 2, lastValidators[nom].getId(), type.ToString());
                                            }
                                            if (lastValidators[nom].getErrorType() == ErrorType.Soft)
                                            {
                                                errorProvider1.SetErrorWithCount(Form1panel.Controls[lastTextBox], lastValidators[nom].getNote(), 3, lastValidators[nom].getId(), type.ToString());
                                            }
                                            if (Form1panel.Controls[lastTextBox].Enabled)
                                            {
                                                Form1panel.Controls[lastTextBox].ForeColor = System.Drawing.Color.Red;
                                                Form1panel.Controls[lastTextBox].BackColor = SystemColors.Info;
                                            }
                                        }
                                        // After mirroring, the Form2panel copy of this field is
                                        // marked with type 2.
                                        type = 2;
                                    }

                                    #endregion

                                    #region normalne walidacje

                                    // Same severity-to-call mapping as above, now on the control
                                    // in p.
                                    if (isValid)
                                    {
                                        if (lastValidators[nom].getErrorType() == ErrorType.HardError || lastValidators[nom].getErrorType() == ErrorType.Null)
                                        {
                                            errorProvider1.SetErrorWithCount(p.Controls[lastTextBox], "", lastValidators[nom].getId(), type.ToString());
                                        }
                                        if (lastValidators[nom].getErrorType() == ErrorType.HardWarning)
                                        {
                                            errorProvider1.SetErrorWithCount(p.Controls[lastTextBox], "", 2, lastValidators[nom].getId(), type.ToString());
                                        }
                                        if (lastValidators[nom].getErrorType() == ErrorType.Soft)
                                        {
                                            errorProvider1.SetErrorWithCount(p.Controls[lastTextBox], "", 3, lastValidators[nom].getId(), type.ToString());
                                        }
                                        if (p.Controls[lastTextBox].Enabled)
                                        {
                                            if (!errorProvider1.hasError(p.Controls[lastTextBox]))
                                            {
                                                p.Controls[lastTextBox].ForeColor = System.Drawing.Color.Black;
                                                p.Controls[lastTextBox].BackColor = SystemColors.Window;
                                            }
                                        }
                                    }
                                    else
                                    {
                                        if (lastValidators[nom].getErrorType() == ErrorType.HardError || lastValidators[nom].getErrorType() == ErrorType.Null)
                                        {
                                            errorProvider1.SetErrorWithCount(p.Controls[lastTextBox], lastValidators[nom].getNote(), lastValidators[nom].getId(), type.ToString());
                                        }
                                        if (lastValidators[nom].getErrorType() == ErrorType.HardWarning)
                                        {
                                            errorProvider1.SetErrorWithCount(p.Controls[lastTextBox], lastValidators[nom].getNote(), 2, lastValidators[nom].getId(), type.ToString());
                                        }
                                        if (lastValidators[nom].getErrorType() == ErrorType.Soft)
                                        {
                                            errorProvider1.SetErrorWithCount(p.Controls[lastTextBox], lastValidators[nom].getNote(), 3, lastValidators[nom].getId(), type.ToString());
                                        }
                                        if (p.Controls[lastTextBox].Enabled)
                                        {
                                            p.Controls[lastTextBox].ForeColor = System.Drawing.Color.Red;
                                            p.Controls[lastTextBox].BackColor = SystemColors.Info;
                                        }
                                    }
                                    #endregion
                                }
                            }
                        }
                    }
                }
            }
            catch (XmlException exception)
            {
                // The parser's message is shown so that a broken XML can be located.
                MessageBox.Show("Nieprawidłowy XML: " + exception.Message, "Error");
            }
            catch (NullReferenceException exception2)
            {
                // The message treats a missing control as a sign that the layout XML does not
                // match this form.
                MessageBox.Show("Podanno inny xml definicje wygladu", "Error");
            }
        }

        /// <summary>
        /// Collects the fields rule v reads as name and value pairs: the controls of panel p it
        /// names and the named variables (lwyb, lwybA, lwybB, plusminus, plus, minus, naklad,
        /// naklad%). With quiet set, a failed naklad conversion shows no message.
        /// </summary>
        private List<string[]> collectRuleFields(ValidationPatern v, Panel p, bool quiet)
        {
            string lastTextBox;
            int lastcount = v.getFieldsCount();
            List<string[]> fields = new List<string[]>();
            // Walks the names in the rule's order, so the returned list keeps that order.
            for (int c = 0; c < lastcount; c++)
            {
                lastTextBox = v.getNameField(c);

                // A name that is both a control on p and one of the variable names below yields
                // two pairs.
                if (p.Controls[lastTextBox] != null)
                {
                    fields.Add(new string[] { lastTextBox, p.Controls[lastTextBox].Text });
                }
                // Known variable names take their value from the form's string fields of the same
                // name, not from any control.
                if (lastTextBox == "lwyb")
                {
                    fields.Add(new string[] { lastTextBox, lwyb });
                }
                if (lastTextBox == "lwybA")
                {
                    fields.Add(new string[] { lastTextBox, lwybA });
                }
                if (lastTextBox == "lwybB")
                {
                    fields.Add(new string[] { lastTextBox, lwybB });
                }
                if (lastTextBox == "plusminus")
                {
                    fields.Add(new string[] { lastTextBox, plusminus });
                }
                if (lastTextBox == "plus")
                {
                    fields.Add(new string[] { lastTextBox, plus });
                }
                if (lastTextBox == "minus")
                {
                    fields.Add(new string[] { lastTextBox, minus });
                }
                if (lastTextBox == "naklad")
                {
                    // The percent sign is dropped first, so "30%" and "30" behave the same. Values
                    // that end up with 0 or 3 or more characters, such as "100%", add no naklad
                    // pair.
                    string nakladValue = naklad.Replace("%", "");
                    if (nakladValue.Length == 2)
                    {
                        try
                        {
                            // Integer division: 100 / 30 gives 3, not 3.33, so naklad
                            // "30%" with lwyb 50 yields 50 * 3 = 150. A value of "00" or
                            // "00%" throws DivideByZeroException, which is caught and shown
                            // here.
                            double naklad1 = 100 / Convert.ToInt32(nakladValue);
                            double naklad1wynik = Convert.ToDouble(lwyb) * naklad1;
                            fields.Add(new string[] { lastTextBox, (naklad1wynik).ToString() });
                        }
                        catch (Exception ex)
                        {
                            // quiet only silences the message; the naklad pair is left out either
                            // way.
                            if (!quiet)
                            {
                                System.Windows.Forms.MessageBox.Show("Komunikat błedu: ProtocolForm.lastValidation: " + ex.Message, "Uwaga");
                            }
                        }
                    }
                    // One-character values use the same formula outside a try. For example, "5"
                    // gives 100 / 5 = 20, and with lwyb "10" the pair value is 200.
                    if (nakladValue.Length == 1)
                    {
                        double naklad1 = 100 / Convert.ToInt32(nakladValue);
                        double naklad1wynik = Convert.ToDouble(lwyb) * naklad1;
                        fields.Add(new string[] { lastTextBox, (naklad1wynik).ToString() });
                    }
                }
                // naklad% passes the percentage itself rather than an amount derived from lwyb.
                if (lastTextBox == "naklad%")
                {
                    string nakladValue = naklad.Replace("%", "");
                    // Accepts 1 to 3 characters after dropping %, e.g. "100%" gives "100". The
                    // text is not checked to be numeric.
                    if (nakladValue.Length > 0 && nakladValue.Length <= 3)
                    {
                        try
                        {
                            fields.Add(new string[] { lastTextBox, nakladValue });
                        }
                        catch (Exception ex)
                        {
                            if (!quiet)
                            {
                                System.Windows.Forms.MessageBox.Show("Komunikat błedu: ProtocolForm.lastValidation: " + ex.Message, "Uwaga");
                            }
                        }
                    }
                }
            }
            // Each entry holds the name at index 0 and its text value at index 1.
            return fields;
        }
    }
}
