/*
 * Validates the protocol's entry fields for one step and returns the problems found as an XML
 * fragment. Step 1 checks the enabled text boxes of Form1panel. Step 2 checks them again together
 * with their same-named counterparts on Form2panel and requires the two copies to be identical.
 * Step 3 does the same and then adds the enabled text boxes of SummationPanel, while steps 4 and 0
 * run only the committee check. Every code goes into one dictionary keyed by a step prefix plus
 * the control name, which lastValidation and committeeValid receive and hand back before the
 * dictionary is turned into hardError, hardWarning and softError sections.
 */
using System;
using System.Windows.Forms;
           
using System.Collections.Generic;
using System.Text.RegularExpressions;

                 
using System.Security.Cryptography;
using System.Drawing.Imaging;
using System.Web;

using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;

using Wp = DocumentFormat.OpenXml.Wordprocessing;
                                           


namespace Kalkulator1
{
    public partial class ProtocolForm : Form
    {
        /// <summary>
        /// Takes a step number and returns a string that is empty when no code of any severity was
        /// collected, otherwise up to three XML sections. Only the branch for the given step runs,
        /// and a value outside 0 to 4 records nothing and yields an empty string. The
        /// typeValidation and range tables, the three panels and the wait panel are form state that
        /// this method reads. A fresh error dictionary is built on every call, so nothing carries
        /// over between calls.
        /// </summary>
        private String validateExportedXmlS(int step)
        {
            // The busy notice is configured and shown before any field is examined and is hidden
            // again just before the result is returned, so it stays up for the whole walk over the
            // panels and helper calls.
            wait.setWaitPanel(
                "Trwa walidacja protokołu", 
                "Proszę czekać"
            );

            wait.setVisible(true);

            // Keys are a step prefix (step1_, step2_ or step3_) followed by a control's Name, so
            // one field can carry separate entries for its Form1, Form2 and summation copies. Each
            // value collects the codes for one key. This method creates an entry only at the
            // moment the first code for that key is recorded, so a field that passes every check
            // has no key at all.
            var errors = new Dictionary<string, validation.Errors>{};
            // Characters stripped from both ends before the emptiness test. A field holding only
            // such characters, for example ' - ' or '__:__', trims to an empty string and is
            // reported as ErrorNull. The type checks further down still receive the untrimmed
            // Text.
            char[] MyChars = { ' ', '.', '-', ':', ',', '_', '\n' };
            // The step branches are separate if blocks with distinct conditions, so at most one of
            // the four runs for a given step value.
            if (step == 1)
            {
                // Only direct children of Form1panel are visited, so a text box placed inside a
                // nested container on the panel is not reached by this loop.
                foreach (var item in Form1panel.Controls)
                {                                                     
                    Control tmp = (Control)item;
                    // Disabled text boxes and non-text controls are skipped entirely. A field that
                    // is turned off on the form therefore produces no code, not even ErrorNull.
                    if (tmp is TextBox && tmp.Enabled == true)
                    {
                        // The trimmed value is used only for the emptiness test. Trimming changes
                        // nothing that the type validators or the later Form1/Form2 comparison
                        // see.
                        var value = tmp.Text.Trim(MyChars);
                        //sprawdzam czy nie nullowe
                        if (value == "")
                        {
                            // Recording pattern used throughout the method: the dictionary indexer
                            // throws KeyNotFoundException when the key has no entry yet. The catch
                            // then creates a fresh Errors object under that key and adds the code
                            // to it. The first code for a key creates the entry, and later codes
                            // for the same key are appended to that entry.
                            try{errors["step1_" + tmp.Name].addHardError("ErrorNull");}
                            catch(System.Collections.Generic.KeyNotFoundException e)
                            {
                                // Add cannot collide with an existing key here, because the
                                // indexer has just failed for this very key. The new Errors object
                                // receives its first code on the next line.
                                errors.Add("step1_" + tmp.Name, new validation.Errors());
                                errors["step1_" + tmp.Name].addHardError("ErrorNull");
                            }
                        }
                        else
                        {
                            try
                            {
                                // The type name comes from typeValidation, keyed by the bare
                                // control name without a step prefix. If the name is absent, the
                                // indexer throws and the catch at the end of this try swallows it.
                                // The field then gets no type code, but the emptiness check has
                                // already run.
                                if (typeValidation[tmp.Name] == "text")
                                {
                                    if (!text_isValid(tmp.Text))
                                    {
                                        // A text_isValid failure is reported as ErrorType, the
                                        // same code used for every type mismatch below. The code
                                        // alone therefore does not tell which type rule was
                                        // broken; that follows only from the field's entry in
                                        // typeValidation.
                                        try{errors["step1_" + tmp.Name].addHardError("ErrorType");}
                                        catch(System.Collections.Generic.KeyNotFoundException e)
                                        {
                                            errors.Add("step1_" + tmp.Name, new validation.Errors());
                                            errors["step1_" + tmp.Name].addHardError("ErrorType");
                                        }
                                    }
                                    
                                }
                                // Each type test is a separate if on the same lookup. Because a
                                // name maps to a single type string, at most one of these branches
                                // can record a code for the field. A type string not listed here
                                // gets no format check at all.
                                if (typeValidation[tmp.Name] == "normalText")
                                {
                                    if (!normalText_isValid(tmp.Text))
                                    {
                                        try{errors["step1_" + tmp.Name].addHardError("ErrorType");}
                                        catch(System.Collections.Generic.KeyNotFoundException e)
                                        {
                                            errors.Add("step1_" + tmp.Name, new validation.Errors());
                                            errors["step1_" + tmp.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                if (typeValidation[tmp.Name] == "dateTime")
                                {
                                    if (!dateTime_isValid(tmp.Text))
                                    {
                                        try{errors["step1_" + tmp.Name].addHardError("ErrorType");}
                                        catch(System.Collections.Generic.KeyNotFoundException e)
                                        {
                                            errors.Add("step1_" + tmp.Name, new validation.Errors());
                                            errors["step1_" + tmp.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                // time_isValid receives the raw Text. Surrounding characters that
                                // the trim ignored for the emptiness test can still make the value
                                // fail here.
                                if (typeValidation[tmp.Name] == "time")
                                {
                                    if (!time_isValid(tmp.Text))
                                    {
                                        try{errors["step1_" + tmp.Name].addHardError("ErrorType");}
                                        catch(System.Collections.Generic.KeyNotFoundException e)
                                        {
                                            errors.Add("step1_" + tmp.Name, new validation.Errors());
                                            errors["step1_" + tmp.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                if (typeValidation[tmp.Name] == "date")
                                {
                                    if (!date_isValid(tmp.Text))
                                    {
                                        try{errors["step1_" + tmp.Name].addHardError("ErrorType");}
                                        catch(System.Collections.Generic.KeyNotFoundException e)
                                        {
                                            errors.Add("step1_" + tmp.Name, new validation.Errors());
                                            errors["step1_" + tmp.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                // Number fields need both a type entry and a range entry. The text
                                // must consist of one or more ASCII digits, so '-5', '+5', '1 000'
                                // and '12a' fail the pattern and get ErrorType. '007' passes and
                                // converts to 7.
                                if (typeValidation[tmp.Name] == "number")
                                {
                                    string pattern = @"^[0-9]+$";
                                    try
                                    {
                                        // The range is fetched before the text is examined. When
                                        // the name has no range entry, the KeyNotFoundException is
                                        // caught by the empty handler that closes this block, so
                                        // the field receives neither a format code nor a range
                                        // code.
                                        ValidationRange r = range[tmp.Name];
                                        if (Regex.IsMatch(tmp.Text, pattern))
                                        {
                                            try
                                            {
                                                // Text made only of digits can still exceed
                                                // Int32.MaxValue. For example, '3000000000' makes
                                                // Convert.ToInt32 throw OverflowException, which the
                                                // handler below reports as SNT01, the same code as
                                                // an ordinary out-of-range value.
                                                int temp = Convert.ToInt32(tmp.Text);
                                                // A value below the minimum or above the maximum is
                                                // out of range, while the bounds themselves are
                                                // accepted. With min 1 and max 100, '0' and '101'
                                                // are out, and '1' and '100' pass.
                                                if (temp < r.getMin() || temp > r.getMax())
                                                {
                                                    // A range whose minimum and maximum are both 0
                                                    // enforces no bound. With min 0 and max 0, the value
                                                    // '5' lies outside the range, yet this test records
                                                    // nothing. With any other range, such as min 0 and
                                                    // max 50, '51' is recorded as SNT01.
                                                    if (r.getMin() != 0 || r.getMax() != 0)
                                                    {
                                                        try{errors["step1_" + tmp.Name].addHardError("SNT01");}
                                                        catch(System.Collections.Generic.KeyNotFoundException e)
                                                        {
                                                            errors.Add("step1_" + tmp.Name, new validation.Errors());
                                                            errors["step1_" + tmp.Name].addHardError("SNT01");
                                                        }
                                                    }
                                                }
                                            }
                                            catch (OverflowException e)
                                            {
                                                // Overflow is reported even when the range is 0..0,
                                                // because this handler does not consult the bounds.
                                                // '99999999999' is therefore SNT01 for every number
                                                // field that has a range entry.
                                                try{errors["step1_" + tmp.Name].addHardError("SNT01");}
                                                catch(System.Collections.Generic.KeyNotFoundException e1)
                                                {
                                                    errors.Add("step1_" + tmp.Name, new validation.Errors());
                                                    errors["step1_" + tmp.Name].addHardError("SNT01");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Text that is not purely digits lands here. For
                                            // example, '12.' survives the trimmed emptiness test
                                            // as '12', but its raw form fails the pattern and is
                                            // reported as ErrorType.
                                            try{errors["step1_" + tmp.Name].addHardError("ErrorType");}
                                            catch(System.Collections.Generic.KeyNotFoundException e1)
                                            {
                                                errors.Add("step1_" + tmp.Name, new validation.Errors());
                                                errors["step1_" + tmp.Name].addHardError("ErrorType");
                                            }
                                        }
                                    }
                                    catch (KeyNotFoundException e){}
                                    
                                }
                            }
                            catch (Exception e){}
                        }
                    }
                }
                // After the per-field checks, lastValidation receives the panel and the dictionary
                // built so far. Its return value replaces the local dictionary, so whatever that
                // call yields is what the XML further down is built from.
                errors = lastValidation(
                    Form1panel, 
                    errors, 
                    true
                );
            }
            // Step 2 walks Form1panel again and, for each enabled text box, also checks the
            // control with the same Name on Form2panel. Form1 codes are still filed under step1_
            // keys, so a step-2 result also reports problems in the first copy.
            if (step == 2)
            {
                foreach (var item in Form1panel.Controls)
                {
                    Control tmpF1 = (Control)item;
                    // Only the Form1 control's Enabled flag and type decide whether the pair is
                    // checked. The Form2 counterpart's own Enabled state is not consulted.
                    if (tmpF1 is TextBox && tmpF1.Enabled == true)
                    {
                        // The trim characters and the emptiness rule are the same as in step 1, so
                        // the Form1 copy is judged identically whichever step runs.
                        var value = tmpF1.Text.Trim(MyChars);
                        //sprawdzam czy nie nullowe
                        if (value == "")
                        {
                            try{errors["step1_" + tmpF1.Name].addHardError("ErrorNull");}
                            catch(System.Collections.Generic.KeyNotFoundException e)
                            {
                                errors.Add("step1_" + tmpF1.Name, new validation.Errors());
                                errors["step1_" + tmpF1.Name].addHardError("ErrorNull");
                            }
                        }
                        else
                        {
                            try
                            {
                                // The type checks for the Form1 copy repeat the step-1 rules,
                                // codes and keys without change.
                                if (typeValidation[tmpF1.Name] == "text")
                                {
                                    if (!text_isValid(tmpF1.Text))
                                    {
                                        try{errors["step1_" + tmpF1.Name].addHardError("ErrorType");}
                                        catch(System.Collections.Generic.KeyNotFoundException e)
                                        {
                                            errors.Add("step1_" + tmpF1.Name, new validation.Errors());
                                            errors["step1_" + tmpF1.Name].addHardError("ErrorType");
                                        }
                                    }
                                    
                                }
                                if (typeValidation[tmpF1.Name] == "normalText")
                                {
                                    if (!normalText_isValid(tmpF1.Text))
                                    {
                                        try{errors["step1_" + tmpF1.Name].addHardError("ErrorType");}
                                        catch(System.Collections.Generic.KeyNotFoundException e)
                                        {
                                            errors.Add("step1_" + tmpF1.Name, new validation.Errors());
                                            errors["step1_" + tmpF1.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                if (typeValidation[tmpF1.Name] == "dateTime")
                                {
                                    if (!dateTime_isValid(tmpF1.Text))
                                    {
                                        try{errors["step1_" + tmpF1.Name].addHardError("ErrorType");}
                                        catch(System.Collections.Generic.KeyNotFoundException e)
                                        {
                                            errors.Add("step1_" + tmpF1.Name, new validation.Errors());
                                            errors["step1_" + tmpF1.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                if (typeValidation[tmpF1.Name] == "time")
                                {
                                    if (!time_isValid(tmpF1.Text))
                                    {
                                        try{errors["step1_" + tmpF1.Name].addHardError("ErrorType");}
                                        catch(System.Collections.Generic.KeyNotFoundException e)
                                        {
                                            errors.Add("step1_" + tmpF1.Name, new validation.Errors());
                                            errors["step1_" + tmpF1.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                if (typeValidation[tmpF1.Name] == "date")
                                {
                                    if (!date_isValid(tmpF1.Text))
                                    {
                                        try{errors["step1_" + tmpF1.Name].addHardError("ErrorType");}
                                        catch(System.Collections.Generic.KeyNotFoundException e)
                                        {
                                            errors.Add("step1_" + tmpF1.Name, new validation.Errors());
                                            errors["step1_" + tmpF1.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                if (typeValidation[tmpF1.Name] == "number")
                                {
                                    string pattern = @"^[0-9]+$";
                                    try
                                    {
                                        // The range is looked up first, with the same silent skip
                                        // of the number check when the name has no range entry.
                                        ValidationRange r = range[tmpF1.Name];
                                        if (Regex.IsMatch(tmpF1.Text, pattern))
                                        {
                                            try
                                            {
                                                int temp = Convert.ToInt32(tmpF1.Text);
                                                if (temp < r.getMin() || temp > r.getMax())
                                                {
                                                    if (r.getMin() != 0 || r.getMax() != 0)
                                                    {
                                                        try{errors["step1_" + tmpF1.Name].addHardError("SNT01");}
                                                        catch(System.Collections.Generic.KeyNotFoundException e)
                                                        {
                                                            errors.Add("step1_" + tmpF1.Name, new validation.Errors());
                                                            errors["step1_" + tmpF1.Name].addHardError("SNT01");
                                                        }
                                                    }
                                                }
                                            }
                                            catch (OverflowException e)
                                            {
                                                try{errors["step1_" + tmpF1.Name].addHardError("SNT01");}
                                                catch(System.Collections.Generic.KeyNotFoundException e1)
                                                {
                                                    errors.Add("step1_" + tmpF1.Name, new validation.Errors());
                                                    errors["step1_" + tmpF1.Name].addHardError("SNT01");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            try{errors["step1_" + tmpF1.Name].addHardError("ErrorType");}
                                            catch(System.Collections.Generic.KeyNotFoundException e1)
                                            {
                                                errors.Add("step1_" + tmpF1.Name, new validation.Errors());
                                                errors["step1_" + tmpF1.Name].addHardError("ErrorType");
                                            }
                                        }
                                    }
                                    catch (KeyNotFoundException e){}
                                    
                                }
                            }
                            catch (Exception e){}
                        }


                        // Form2panel.Controls[name] returns the direct child of Form2panel with
                        // that Name. The pairing rests entirely on both panels using identical
                        // control names. The value variable is reused to hold the Form2 copy's
                        // trimmed text.
                        value = Form2panel.Controls[tmpF1.Name].Text.Trim(MyChars);
                        //sprawdzam czy nie nullowe
                        if (value == "")
                        {
                            // Form2 codes go under step2_ keys, separate from the Form1 copy's
                            // step1_ entry. A field left empty on both forms therefore produces
                            // two ErrorNull entries.
                            try{errors["step2_" + tmpF1.Name].addHardError("ErrorNull");}
                            catch(System.Collections.Generic.KeyNotFoundException e)
                            {
                                errors.Add("step2_" + tmpF1.Name, new validation.Errors());
                                errors["step2_" + tmpF1.Name].addHardError("ErrorNull");
                            }
                        }
                        else
                        {
                            try
                            {
                                // Form2 text is validated against the type registered for the
                                // shared control name, so both copies share one type definition
                                // and one range definition.
                                if (typeValidation[tmpF1.Name] == "text") {
                                    if (!text_isValid(Form2panel.Controls[tmpF1.Name].Text)){
                                        try{errors["step2_" + tmpF1.Name].addHardError("ErrorType");}
                                        catch(System.Collections.Generic.KeyNotFoundException e)
                                        {
                                            errors.Add("step2_" + tmpF1.Name, new validation.Errors());
                                            errors["step2_" + tmpF1.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                if (typeValidation[tmpF1.Name] == "normalText")
                                {
                                    // normalText_isValid gets the Form2 control's raw Text, read
                                    // again through the Controls indexer rather than from the
                                    // trimmed value.
                                    if (!normalText_isValid(Form2panel.Controls[tmpF1.Name].Text))
                                    {
                                        try{errors["step2_" + tmpF1.Name].addHardError("ErrorType");}
                                        catch(System.Collections.Generic.KeyNotFoundException e)
                                        {
                                            errors.Add("step2_" + tmpF1.Name, new validation.Errors());
                                            errors["step2_" + tmpF1.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                if (typeValidation[tmpF1.Name] == "dateTime")
                                {
                                    if (!dateTime_isValid(Form2panel.Controls[tmpF1.Name].Text))
                                    {
                                        try{errors["step2_" + tmpF1.Name].addHardError("ErrorType");}
                                        catch(System.Collections.Generic.KeyNotFoundException e)
                                        {
                                            errors.Add("step2_" + tmpF1.Name, new validation.Errors());
                                            errors["step2_" + tmpF1.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                if (typeValidation[tmpF1.Name] == "time")
                                {
                                    if (!time_isValid(Form2panel.Controls[tmpF1.Name].Text))
                                    {
                                        try{errors["step2_" + tmpF1.Name].addHardError("ErrorType");}
                                        catch(System.Collections.Generic.KeyNotFoundException e)
                                        {
                                            errors.Add("step2_" + tmpF1.Name, new validation.Errors());
                                            errors["step2_" + tmpF1.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                if (typeValidation[tmpF1.Name] == "date")
                                {
                                    if (!date_isValid(Form2panel.Controls[tmpF1.Name].Text))
                                    {
                                        try{errors["step2_" + tmpF1.Name].addHardError("ErrorType");}
                                        catch(System.Collections.Generic.KeyNotFoundException e)
                                        {
                                            errors.Add("step2_" + tmpF1.Name, new validation.Errors());
                                            errors["step2_" + tmpF1.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                if (typeValidation[tmpF1.Name] == "number")
                                {
                                    try
                                    {
                                        // The range and the Form2 control are looked up under the
                                        // bare name, as the type lookup and the other Form2 checks
                                        // are. A field with no range entry skips the number check
                                        // through the empty catch below.
                                        ValidationRange r = range[tmpF1.Name];
                                        string pattern = @"^[0-9]+$";
                                        if (Regex.IsMatch(Form2panel.Controls[tmpF1.Name].Text, pattern))
                                        {
                                            try
                                            {
                                                // The Form2 text is converted and range-checked on
                                                // its own. With min 10 and max 20, Form2 text '25'
                                                // records SNT01 under step2_ whatever Form1 holds.
                                                // If Form1 held '15', the mismatch is reported
                                                // separately as ErrorEqual.
                                                int temp = Convert.ToInt32(Form2panel.Controls[tmpF1.Name].Text);
                                                if (temp < r.getMin() || temp > r.getMax())
                                                {
                                                    // A 0..0 range again disables the bound for the
                                                    // Form2 copy, matching the Form1 behaviour.
                                                    if (r.getMin() != 0 || r.getMax() != 0)
                                                    {
                                                        try{errors["step2_" + tmpF1.Name].addHardError("SNT01");}
                                                        catch(System.Collections.Generic.KeyNotFoundException e)
                                                        {
                                                            errors.Add("step2_" + tmpF1.Name, new validation.Errors());
                                                            errors["step2_" + tmpF1.Name].addHardError("SNT01");
                                                        }
                                                    }
                                                }
                                            }
                                            catch (OverflowException e)
                                            {
                                                // Overflow on the Form2 copy is recorded as SNT01
                                                // under the step2_ key, regardless of the bounds.
                                                try{errors["step2_" + tmpF1.Name].addHardError("SNT01");}
                                                catch(System.Collections.Generic.KeyNotFoundException e1)
                                                {
                                                    errors.Add("step2_" + tmpF1.Name, new validation.Errors());
                                                    errors["step2_" + tmpF1.Name].addHardError("SNT01");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            // Non-digit Form2 text for a number field is recorded
                                            // as ErrorType under step2_.
                                            try{errors["step2_" + tmpF1.Name].addHardError("ErrorType");}
                                            catch(System.Collections.Generic.KeyNotFoundException e1)
                                            {
                                                errors.Add("step2_" + tmpF1.Name, new validation.Errors());
                                                errors["step2_" + tmpF1.Name].addHardError("ErrorType");
                                            }
                                        }
                                    }
                                    catch (KeyNotFoundException e){}
                                    
                                }
                            }
                            catch (Exception e){}
                        }


                        //compare
                        if (Form2panel.Controls[tmpF1.Name].Text != tmpF1.Text)
                        {
                            // Reached when the two copies' raw Text differs in any way. The
                            // comparison is ordinal and untrimmed, so '12' against '12 ' or 'Abc'
                            // against 'abc' gives ErrorEqual. The code is added to the same step2_
                            // entry even when that entry already holds ErrorNull or ErrorType. For
                            // example, Form1 '5' with an empty Form2 yields both ErrorNull and
                            // ErrorEqual. Two empty copies compare equal and get only their
                            // ErrorNull codes.
                            try{errors["step2_" + tmpF1.Name].addHardError("ErrorEqual");}
                            catch(System.Collections.Generic.KeyNotFoundException e)
                            {
                                errors.Add("step2_" + tmpF1.Name, new validation.Errors());
                                errors["step2_" + tmpF1.Name].addHardError("ErrorEqual");
                            }
                        }
                    }
                }
                // Form1panel goes through lastValidation first, and its returned dictionary is
                // what the Form2panel call receives.
                errors = lastValidation(
                    Form1panel, 
                    errors, 
                    true
                );
                // The Form2panel call's return value becomes the final dictionary for step 2
                // before the XML is assembled.
                errors = lastValidation(
                    Form2panel, 
                    errors, 
                    true
                );
            }
            // Step 3 repeats the whole step-2 pair check, including both lastValidation calls, and
            // then validates SummationPanel's enabled text boxes under step3_ keys.
            if (step == 3)
            {
                foreach (var item in Form1panel.Controls)
                {
                    Control tmpF1 = (Control)item;
                    if (tmpF1 is TextBox && tmpF1.Enabled == true)
                    {
                        // Emptiness, type and number checks for the Form1 copy, filed under step1_
                        // keys exactly as in steps 1 and 2.
                        var value = tmpF1.Text.Trim(MyChars);
                        //sprawdzam czy nie nullowe
                        if (value == "")
                        {
                            try{errors["step1_" + tmpF1.Name].addHardError("ErrorNull");}
                            catch(System.Collections.Generic.KeyNotFoundException e)
                            {
                                errors.Add("step1_" + tmpF1.Name, new validation.Errors());
                                errors["step1_" + tmpF1.Name].addHardError("ErrorNull");
                            }
                        }
                        else
                        {
                            try
                            {
                                if (typeValidation[tmpF1.Name] == "text")
                                {
                                    if (!text_isValid(tmpF1.Text))
                                    {
                                        try{errors["step1_" + tmpF1.Name].addHardError("ErrorType");}
                                        catch(System.Collections.Generic.KeyNotFoundException e)
                                        {
                                            errors.Add("step1_" + tmpF1.Name, new validation.Errors());
                                            errors["step1_" + tmpF1.Name].addHardError("ErrorType");
                                        }
                                    }
                                    
                                }
                                if (typeValidation[tmpF1.Name] == "normalText")
                                {
                                    if (!normalText_isValid(tmpF1.Text))
                                    {
                                        try{errors["step1_" + tmpF1.Name].addHardError("ErrorType");}
                                        catch(System.Collections.Generic.KeyNotFoundException e)
                                        {
                                            errors.Add("step1_" + tmpF1.Name, new validation.Errors());
                                            errors["step1_" + tmpF1.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                if (typeValidation[tmpF1.Name] == "dateTime")
                                {
                                    if (!dateTime_isValid(tmpF1.Text))
                                    {
                                        try{errors["step1_" + tmpF1.Name].addHardError("ErrorType");}
                                        catch(System.Collections.Generic.KeyNotFoundException e)
                                        {
                                            errors.Add("step1_" + tmpF1.Name, new validation.Errors());
                                            errors["step1_" + tmpF1.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                if (typeValidation[tmpF1.Name] == "time")
                                {
                                    if (!time_isValid(tmpF1.Text))
                                    {
                                        try{errors["step1_" + tmpF1.Name].addHardError("ErrorType");}
                                        catch(System.Collections.Generic.KeyNotFoundException e)
                                        {
                                            errors.Add("step1_" + tmpF1.Name, new validation.Errors());
                                            errors["step1_" + tmpF1.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                if (typeValidation[tmpF1.Name] == "date")
                                {
                                    if (!date_isValid(tmpF1.Text))
                                    {
                                        try{errors["step1_" + tmpF1.Name].addHardError("ErrorType");}
                                        catch(System.Collections.Generic.KeyNotFoundException e)
                                        {
                                            errors.Add("step1_" + tmpF1.Name, new validation.Errors());
                                            errors["step1_" + tmpF1.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                if (typeValidation[tmpF1.Name] == "number")
                                {
                                    string pattern = @"^[0-9]+$";
                                    try
                                    {
                                        // A number field without a range entry skips the format
                                        // and range checks here too.
                                        ValidationRange r = range[tmpF1.Name];
                                        if (Regex.IsMatch(tmpF1.Text, pattern))
                                        {
                                            try
                                            {
                                                int temp = Convert.ToInt32(tmpF1.Text);
                                                if (temp < r.getMin() || temp > r.getMax())
                                                {
                                                    if (r.getMin() != 0 || r.getMax() != 0)
                                                    {
                                                        try {errors["step1_" + tmpF1.Name].addHardError("SNT01");}
                                                        catch(System.Collections.Generic.KeyNotFoundException e)
                                                        {
                                                            errors.Add("step1_" + tmpF1.Name, new validation.Errors());
                                                            errors["step1_" + tmpF1.Name].addHardError("SNT01");
                                                        }
                                                    }
                                                }
                                            }
                                            catch (OverflowException e)
                                            {
                                                try{errors["step1_" + tmpF1.Name].addHardError("SNT01");}
                                                catch(System.Collections.Generic.KeyNotFoundException e1)
                                                {
                                                    errors.Add("step1_" + tmpF1.Name, new validation.Errors());
                                                    errors["step1_" + tmpF1.Name].addHardError("SNT01");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            try{errors["step1_" + tmpF1.Name].addHardError("ErrorType");}
                                            catch(System.Collections.Generic.KeyNotFoundException e1)
                                            {
                                                errors.Add("step1_" + tmpF1.Name, new validation.Errors());
                                                errors["step1_" + tmpF1.Name].addHardError("ErrorType");
                                            }
                                        }
                                    }
                                    catch (KeyNotFoundException e){}
                                    
                                }
                            }
                            catch (Exception e){}
                        }


                        // The Form2 counterpart is again found by identical Name, and its codes
                        // are filed under step2_ keys.
                        value = Form2panel.Controls[tmpF1.Name].Text.Trim(MyChars);
                        //sprawdzam czy nie nullowe
                        if (value == "")
                        {
                            try{errors["step2_" + tmpF1.Name].addHardError("ErrorNull");}
                            catch(System.Collections.Generic.KeyNotFoundException e)
                            {
                                errors.Add("step2_" + tmpF1.Name, new validation.Errors());
                                errors["step2_" + tmpF1.Name].addHardError("ErrorNull");
                            }
                        }
                        else
                        {
                            try
                            {
                                // The Form2 copy is validated with the type stored under the
                                // shared name, the same rule as in step 2.
                                if (typeValidation[tmpF1.Name] == "text") {
                                    if (!text_isValid(Form2panel.Controls[tmpF1.Name].Text)){
                                        try{errors["step2_" + tmpF1.Name].addHardError("ErrorType");}
                                        catch(System.Collections.Generic.KeyNotFoundException e)
                                        {
                                            errors.Add("step2_" + tmpF1.Name, new validation.Errors());
                                            errors["step2_" + tmpF1.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                if (typeValidation[tmpF1.Name] == "normalText")
                                {
                                    if (!normalText_isValid(Form2panel.Controls[tmpF1.Name].Text))
                                    {
                                        try{errors["step2_" + tmpF1.Name].addHardError("ErrorType");}
                                        catch(System.Collections.Generic.KeyNotFoundException e)
                                        {
                                            errors.Add("step2_" + tmpF1.Name, new validation.Errors());
                                            errors["step2_" + tmpF1.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                if (typeValidation[tmpF1.Name] == "dateTime")
                                {
                                    if (!dateTime_isValid(Form2panel.Controls[tmpF1.Name].Text))
                                    {
                                        try{errors["step2_" + tmpF1.Name].addHardError("ErrorType");}
                                        catch(System.Collections.Generic.KeyNotFoundException e)
                                        {
                                            errors.Add("step2_" + tmpF1.Name, new validation.Errors());
                                            errors["step2_" + tmpF1.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                if (typeValidation[tmpF1.Name] == "time")
                                {
                                    if (!time_isValid(Form2panel.Controls[tmpF1.Name].Text))
                                    {
                                        try{errors["step2_" + tmpF1.Name].addHardError("ErrorType");}
                                        catch(System.Collections.Generic.KeyNotFoundException e)
                                        {
                                            errors.Add("step2_" + tmpF1.Name, new validation.Errors());
                                            errors["step2_" + tmpF1.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                if (typeValidation[tmpF1.Name] == "date")
                                {
                                    if (!date_isValid(Form2panel.Controls[tmpF1.Name].Text))
                                    {
                                        try{errors["step2_" + tmpF1.Name].addHardError("ErrorType");}
                                        catch(System.Collections.Generic.KeyNotFoundException e)
                                        {
                                            errors.Add("step2_" + tmpF1.Name, new validation.Errors());
                                            errors["step2_" + tmpF1.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                if (typeValidation[tmpF1.Name] == "number")
                                {
                                    string pattern = @"^[0-9]+$";
                                    try
                                    {
                                        // The number rules for the Form2 copy at step 3 match step
                                        // 2: digits only, SNT01 on overflow or out-of-range, and
                                        // no bound for a 0..0 range.
                                        ValidationRange r = range[tmpF1.Name];
                                        if (Regex.IsMatch(Form2panel.Controls[tmpF1.Name].Text, pattern))
                                        {
                                            try
                                            {
                                                int temp = Convert.ToInt32(Form2panel.Controls[tmpF1.Name].Text);
                                                if (temp < r.getMin() || temp > r.getMax())
                                                {
                                                    if (r.getMin() != 0 || r.getMax() != 0)
                                                    {
                                                        try{errors["step2_" + tmpF1.Name].addHardError("SNT01");}
                                                        catch(System.Collections.Generic.KeyNotFoundException e)
                                                        {
                                                            errors.Add("step2_" + tmpF1.Name, new validation.Errors());
                                                            errors["step2_" + tmpF1.Name].addHardError("SNT01");
                                                        }
                                                    }
                                                }
                                            }
                                            catch (OverflowException e)
                                            {
                                                try{errors["step2_" + tmpF1.Name].addHardError("SNT01");}
                                                catch(System.Collections.Generic.KeyNotFoundException e1)
                                                {
                                                    errors.Add("step2_" + tmpF1.Name, new validation.Errors());
                                                    errors["step2_" + tmpF1.Name].addHardError("SNT01");
                                                }
                                            }
                                        }
                                        else
                                        {
                                            try{errors["step2_" + tmpF1.Name].addHardError("ErrorType");}
                                            catch(System.Collections.Generic.KeyNotFoundException e1)
                                            {
                                                errors.Add("step2_" + tmpF1.Name, new validation.Errors());
                                                errors["step2_" + tmpF1.Name].addHardError("ErrorType");
                                            }
                                        }
                                    }
                                    catch (KeyNotFoundException e){}
                                    
                                }
                            }
                            catch (Exception e){}
                        }


                        //compare
                        if (Form2panel.Controls[tmpF1.Name].Text != tmpF1.Text)
                        {
                            // Identical copies are still required at step 3. Any ordinal
                            // difference between the Form1 and Form2 text adds ErrorEqual to the
                            // step2_ entry.
                            try{errors["step2_" + tmpF1.Name].addHardError("ErrorEqual");}
                            catch(System.Collections.Generic.KeyNotFoundException e)
                            {
                                errors.Add("step2_" + tmpF1.Name, new validation.Errors());
                                errors["step2_" + tmpF1.Name].addHardError("ErrorEqual");
                            }
                        }
                    }
                }
                // Both lastValidation calls run here, before the summation panel is visited.
                // Summation codes from this run are therefore added to the dictionary after those
                // calls have returned.
                errors = lastValidation(
                    Form1panel, 
                    errors, 
                    true
                );
                // The dictionary returned for Form2panel is the one the summation checks below
                // extend.
                errors = lastValidation(
                    Form2panel, 
                    errors, 
                    true
                );
                // SummationPanel is walked on its own, with no paired panel and no comparison.
                // Only its direct children that are enabled text boxes are checked.
                foreach (var item in SummationPanel.Controls)
                {
                    Control control = (Control)item;
                    if (control is TextBox && control.Enabled == true)
                    {
                        // The same trim characters decide emptiness for summation fields, so a
                        // field showing only '-' or ':' counts as empty.
                        var value = control.Text.Trim(MyChars);
                        //sprawdzam czy nie nullowe
                        if (value == "")
                        {
                            // Summation codes use the step3_ prefix, which keeps them apart from
                            // any step1_ or step2_ entry for a control that happens to share the
                            // name.
                            try{errors["step3_" + control.Name].addHardError("ErrorNull");}
                            catch(System.Collections.Generic.KeyNotFoundException e)
                            {
                                errors.Add("step3_" + control.Name, new validation.Errors());
                                errors["step3_" + control.Name].addHardError("ErrorNull");
                            }
                        }
                        else
                        {
                            try
                            {
                                // Summation fields look up their type in the same typeValidation
                                // table under their own names. The text, normalText, dateTime,
                                // time and date types are tested here.
                                if (typeValidation[control.Name] == "text")
                                {
                                    if (!text_isValid(control.Text))
                                    {
                                        try{errors["step3_" + control.Name].addHardError("ErrorType");}
                                        catch(System.Collections.Generic.KeyNotFoundException e)
                                        {
                                            errors.Add("step3_" + control.Name, new validation.Errors());
                                            errors["step3_" + control.Name].addHardError("ErrorType");
                                        }
                                    }
                                    
                                }
                                if (typeValidation[control.Name] == "normalText")
                                {
                                    if (!normalText_isValid(control.Text))
                                    {
                                        try{errors["step3_" + control.Name].addHardError("ErrorType");}
                                        catch(System.Collections.Generic.KeyNotFoundException e)
                                        {
                                            errors.Add("step3_" + control.Name, new validation.Errors());
                                            errors["step3_" + control.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                if (typeValidation[control.Name] == "dateTime")
                                {
                                    if (!dateTime_isValid(control.Text))
                                    {
                                        try{errors["step3_" + control.Name].addHardError("ErrorType");}
                                        catch(System.Collections.Generic.KeyNotFoundException e)
                                        {
                                            errors.Add("step3_" + control.Name, new validation.Errors());
                                            errors["step3_" + control.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                if (typeValidation[control.Name] == "time")
                                {
                                    if (!time_isValid(control.Text))
                                    {
                                        try{errors["step3_" + control.Name].addHardError("ErrorType");}
                                        catch(System.Collections.Generic.KeyNotFoundException e)
                                        {
                                            errors.Add("step3_" + control.Name, new validation.Errors());
                                            errors["step3_" + control.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                                if (typeValidation[control.Name] == "date")
                                {
                                    if (!date_isValid(control.Text))
                                    {
                                        try{errors["step3_" + control.Name].addHardError("ErrorType");}
                                        catch(System.Collections.Generic.KeyNotFoundException e)
                                        {
                                            errors.Add("step3_" + control.Name, new validation.Errors());
                                            errors["step3_" + control.Name].addHardError("ErrorType");
                                        }
                                    }
                                }
                            }
                            catch (Exception e){}
                        }
                    }
                }
            }
            // Steps 4 and 0 skip all panel checks and pass the still-empty dictionary to
            // committeeValid. Its return value is the only source of codes for these steps, and
            // these are the only steps in which committeeValid runs.
            if (step == 4 || step == 0)
            {
                errors = committeeValid(errors);
            }
            // There is one accumulator per severity. This method itself only calls addHardError,
            // so hardWarning and softError content can come only from what lastValidation or
            // committeeValid put into the dictionary.
            var hardError = "";
            var hardWarning = "";
            var softError = "";
            // Each key contributes to a section only when its Errors object yields non-empty XML
            // for that severity. A key can therefore appear in more than one section.
            foreach (var element in errors)
            {
                string codesXml = element.Value.getHardErrorXml();
                if (codesXml != "")
                {
                    // The dictionary key becomes an element name wrapped around that key's code
                    // XML. For example, a key 'step2_X' holding hard errors appends '<step2_X>',
                    // the codes' XML and '</step2_X>' to hardError.
                    hardError = hardError + "<" + element.Key + ">" + codesXml + "</" + element.Key + ">";
                }   
                codesXml = element.Value.getHardWarningXml();
                if (codesXml != "")
                {
                    hardWarning = hardWarning + "<" + element.Key + ">" + codesXml + "</" + element.Key + ">";
                }   
                codesXml = element.Value.getSoftErrorXml();
                if (codesXml != "")
                {
                    softError = softError + "<" + element.Key + ">" + codesXml + "</" + element.Key + ">";
                }   
            }

            // Sections are concatenated in the fixed order hardError, hardWarning, softError, and
            // a section is emitted only when it has content. The result is a sequence of sibling
            // elements with no single root element, and it is empty when nothing was recorded.
            string getErrors = "";
            if(hardError!="")
                getErrors = getErrors + "<hardError>"+hardError+"</hardError>";
            if(hardWarning!="")
                getErrors = getErrors + "<hardWarning>"+hardWarning+"</hardWarning>";
            if(softError!="")
                getErrors = getErrors + "<softError>"+softError+"</softError>";

            // The busy notice shown at the start is hidden once the XML string is complete. An
            // empty return value means that no code of any severity was collected for the
            // requested step.
            wait.setVisible(false);
            return getErrors;

        }

    }
}
