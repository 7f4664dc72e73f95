using System;
using System.Drawing;
using System.Windows.Forms;

namespace Kalkulator1
{
    /// <summary>
    /// Asks for the code that accepts the print-blocking warnings of a protocol. A non-empty code
    /// is handed to the form (codeWarning, goodcertificate); cancel changes nothing.
    /// </summary>
    public class EnteringCodes : Form
    {
        private ProtocolForm form;
        private TextBox code;

        public EnteringCodes(string docName, string savePath, string OU, string licensePath, ProtocolForm form)
        {
            this.form = form;
            Text = "Kod ostrzeżeń";
            ClientSize = new Size(420, 120);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;

            Label info = new Label { Text = "Protokół " + docName + " zawiera ostrzeżenia blokujące wydruk. Podaj kod:", Location = new Point(10, 10), Size = new Size(400, 32) };
            code = new TextBox { Name = "code", Location = new Point(10, 45), Width = 400 };
            Button ok = new Button { Name = "ok", Text = "Zatwierdź", Location = new Point(250, 80) };
            Button cancel = new Button { Name = "cancel", Text = "Anuluj", Location = new Point(335, 80), DialogResult = DialogResult.Cancel };
            ok.Click += ok_Click;
            Controls.AddRange(new Control[] { info, code, ok, cancel });
            AcceptButton = ok;
            CancelButton = cancel;
        }

        private void ok_Click(object sender, EventArgs e)
        {
            if (code.Text.Trim() == "")
                return;
            form.codeWarning = code.Text.Trim();
            form.goodcertificate = true;
            Close();
        }
    }
}
