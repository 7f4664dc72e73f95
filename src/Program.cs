using System;
using System.Windows.Forms;

namespace Kalkulator1
{
    static class Program
    {
        /// <summary>
        /// Starts the program with the list of protocols.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.Run(new ProtocolsList());
        }
    }
}
