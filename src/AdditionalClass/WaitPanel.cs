using System.Drawing;
using System.Windows.Forms;

namespace Kalkulator1.AdditionalClass
{
    /// <summary>
    /// A panel covering the window with a message and a sub-text, shown while the program works.
    /// </summary>
    public class WaitPanel
    {
        private Panel panel;
        private Label message;
        private Label subText;

        /// <summary>
        /// Builds the hidden panel named name, filling its window.
        /// </summary>
        public WaitPanel(string name, int width, int height)
        {
            panel = new Panel();
            panel.Name = name;
            panel.Location = new Point(0, 0);
            panel.Size = new Size(width, height);
            panel.Dock = DockStyle.Fill;
            panel.BackColor = SystemColors.Control;
            panel.Visible = false;

            message = new Label();
            message.AutoSize = false;
            message.TextAlign = ContentAlignment.MiddleCenter;
            message.Font = new Font(FontFamily.GenericSansSerif, 14, FontStyle.Bold);
            message.Location = new Point(0, height / 2 - 60);
            message.Size = new Size(width, 40);
            message.Anchor = AnchorStyles.Left | AnchorStyles.Right;

            subText = new Label();
            subText.AutoSize = false;
            subText.TextAlign = ContentAlignment.MiddleCenter;
            subText.Font = new Font(FontFamily.GenericSansSerif, 10);
            subText.Location = new Point(0, height / 2 - 20);
            subText.Size = new Size(width, 30);
            subText.Anchor = AnchorStyles.Left | AnchorStyles.Right;

            panel.Controls.Add(message);
            panel.Controls.Add(subText);
        }

        public Panel getPanel()
        {
            return panel;
        }

        /// <summary>
        /// The panel's Name.
        /// </summary>
        public string getName()
        {
            return panel.Name;
        }

        /// <summary>
        /// Sets both texts and repaints at once when the panel is shown.
        /// </summary>
        public void setWaitPanel(string message, string subText)
        {
            this.message.Text = message;
            this.subText.Text = subText;
            if (panel.Visible)
                panel.Refresh();
        }

        /// <summary>
        /// Shows the panel in front and paints it at once (callers then block the UI thread), or
        /// hides it. Safe before the window has a handle.
        /// </summary>
        public void setVisible(bool visible)
        {
            panel.Visible = visible;
            if (visible)
            {
                panel.BringToFront();
                panel.Refresh();
            }
        }
    }
}
