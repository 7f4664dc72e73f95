using System;
using System.Collections.Generic;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using Kalkulator1.validation;

namespace Kalkulator1
{
    public partial class ProtocolForm : Form
    {
        /// <summary>
        /// Checks every enabled TextBox of p that has an entry in range. Non-digit text gets
        /// ErrorType; a number outside min..max (0..0 means no limit) or too large for int gets
        /// SNT01, the code the export uses.
        /// </summary>
        private void rangeValidation(Panel p)
        {
            string step = stepControl(p);
            foreach (Control c in p.Controls)
            {
                ValidationRange r;
                if (!(c is TextBox) || !c.Enabled || !range.TryGetValue(c.Name, out r))
                {
                    continue;
                }
                string message = "";
                if (c.Text != "")
                {
                    if (!Regex.IsMatch(c.Text, @"^[0-9]+$"))
                    {
                        markField(c, "Dozwolone tylko cyfry (liczby nie ujemne)", "ErrorType", step);
                    }
                    else
                    {
                        markField(c, "", "ErrorType", step);
                        int v;
                        if (!int.TryParse(c.Text, out v))
                        {
                            message = "Wartość jest za duża";
                        }
                        else if ((v < r.getMin() || v > r.getMax()) && !(r.getMin() == 0 && r.getMax() == 0))
                        {
                            message = "Wartość powinna mieścić się w przedziale <" + r.getMin().ToString() + ", " + r.getMax().ToString() + ">";
                        }
                    }
                }
                markField(c, message, "SNT01", step);
            }
        }

        /// <summary>
        /// Marks every enabled TextBox and MaskedTextBox of p that may not be empty (canBeNull)
        /// and holds nothing but separators with ErrorNull, and clears it on the others.
        /// </summary>
        private void isNotEmpty(Panel p)
        {
            string step = stepControl(p);
            char[] charsToTrim = { ' ', '.', '-', ':', ',', '_', '\n' };
            foreach (Control c in p.Controls)
            {
                if (!(c is TextBox || c is MaskedTextBox) || !c.Enabled || canBeNull(c.Name))
                {
                    continue;
                }
                markField(c, c.Text.Trim(charsToTrim) == "" ? "Pole wymagane" : "", "ErrorNull", step);
            }
        }

        /// <summary>
        /// Double entry check: each enabled TextBox of Form1panel is compared by raw text with the
        /// box of the same name on Form2panel, which gets ErrorEqual (step 2) when they differ.
        /// </summary>
        private void checkFieldValidation()
        {
            foreach (Control c1 in Form1panel.Controls)
            {
                if (!(c1 is TextBox) || !c1.Enabled)
                {
                    continue;
                }
                Control c2 = Form2panel.Controls[c1.Name];
                if (c2 == null)
                {
                    continue;
                }
                markField(c2, c2.Text != c1.Text ? "Wartość różni się od wartości wprowadzonej w kroku 1" : "", "ErrorEqual", "2");
            }
        }

        /// <summary>
        /// Sets the entry key of c to message, or clears it when message is "", and colours an
        /// enabled c red, or back to normal once it holds no entry at all.
        /// </summary>
        private void markField(Control c, string message, string key, string step)
        {
            errorProvider1.SetErrorWithCount(c, message, key, step);
            if (!c.Enabled)
            {
                return;
            }
            if (message != "")
            {
                c.ForeColor = Color.Red;
                c.BackColor = SystemColors.Info;
            }
            else if (!errorProvider1.hasError(c))
            {
                c.ForeColor = Color.Black;
                c.BackColor = SystemColors.Window;
            }
        }

        /// <summary>
        /// True when errorProvider1 holds no hard error; warnings never block.
        /// </summary>
        private bool IsValid()
        {
            return errorProvider1.getErrors().Count == 0;
        }

        /// <summary>
        /// Removes and disposes the labels of the previous printErrors run. The provider's
        /// entries stay.
        /// </summary>
        private void clearErrors()
        {
            foreach (Panel panel in new Panel[] { errorPanel, warningPanel, errorWarningPanel })
            {
                if (panel == null)
                {
                    continue;
                }
                Control[] old = new Control[panel.Controls.Count];
                panel.Controls.CopyTo(old, 0);
                panel.Controls.Clear();
                foreach (Control c in old)
                {
                    c.Dispose();
                }
            }
        }

        /// <summary>
        /// Export twin of lastValidation(Panel): for every rule of lastValidators that fails on
        /// panel p, its id is added to errors["step" + step + "_" + name] of each field involved.
        /// No control or errorProvider1 is touched; on any exception the findings so far are kept.
        /// Returns the same dictionary.
        /// </summary>
        private Dictionary<string, Errors> lastValidation(Panel p, Dictionary<string, Errors> errors, bool flag)
        {
            try
            {
                string prefix = "step" + stepControl(p) + "_";
                for (int nom = 0; nom < lastValidators.Count; nom++)
                {
                    ValidationPatern v = lastValidators[nom];
                    List<string[]> fields = collectRuleFields(v, p, true);
                    if (v.valid(fields))
                    {
                        continue;
                    }
                    // The same fields lastValidation(Panel) marks, each once.
                    List<string> names = new List<string>();
                    for (int c = 0; c < v.getFieldsCount(); c++)
                    {
                        if (!v.containVariables(c))
                        {
                            string name = v.getNameField(c);
                            if (p.Controls[name] != null && !names.Contains(name))
                            {
                                names.Add(name);
                            }
                        }
                        else
                        {
                            for (int i = 0; i < fields.Count; i++)
                            {
                                if (p.Controls[fields[i][0]] != null && !names.Contains(fields[i][0]))
                                {
                                    names.Add(fields[i][0]);
                                }
                            }
                        }
                    }
                    foreach (string name in names)
                    {
                        Errors e;
                        if (!errors.TryGetValue(prefix + name, out e))
                        {
                            e = new Errors();
                            errors.Add(prefix + name, e);
                        }
                        if (v.getErrorType() == ErrorType.HardError || v.getErrorType() == ErrorType.Null)
                        {
                            e.addHardError(v.getId());
                        }
                        if (v.getErrorType() == ErrorType.HardWarning)
                        {
                            e.addHardWarning(v.getId());
                        }
                        if (v.getErrorType() == ErrorType.Soft)
                        {
                            e.addSoftError(v.getId());
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
            return errors;
        }
    }
}
