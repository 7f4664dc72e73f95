/*
 * Switches header controls in protocolHeader on and off by control name: a button click flips one
 * control, lockHeader disables the headerField list plus headerField2, and unlockHeader re-enables
 * only the list.
 */
using System;
using System.Drawing;

using System.Windows.Forms;
using System.Linq.Expressions;

using System.Drawing.Drawing2D;

namespace Kalkulator1
{
    public partial class ProtocolForm : Form
    {
        private void EditSystem(Object sender, EventArgs e)
        {
            // The toggle runs only while either protocol form shows the GradientInactiveCaption
            // back color.
            if (protocolForm1.BackColor == System.Drawing.SystemColors.GradientInactiveCaption || 
                protocolForm2.BackColor == System.Drawing.SystemColors.GradientInactiveCaption)
            {
                // The target control's name is the button's name without "btn_", so "btn_x"
                // toggles "x".
                String s = (sender as Button).Name.Replace("btn_" , "");
                if (!protocolHeader.Controls[s].Enabled)
                {
                    protocolHeader.Controls[s].Enabled = true;
                }
                else
                {
                    protocolHeader.Controls[s].Enabled = false;
                }
            }
        }

        private void lockHeader()
        {
            if(headerField != null)
            {
                for (int i = 0; i < headerField.Count; i++)
                {
                    protocolHeader.Controls[headerField[i]].Enabled = false;
                }
            }

            if(headerField2 != null)
            {
                // headerField2 is a single control name, and unlockHeader leaves it disabled.
                protocolHeader.Controls[headerField2].Enabled = false;
            }
        }

        private void unlockHeader()
        {
            if (headerField != null)
            {
                for (int i = 0; i < headerField.Count; i++)
                {
                    protocolHeader.Controls[headerField[i]].Enabled = true;
                }
            }
        }
    }
}
