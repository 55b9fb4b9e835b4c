using System;
using System.Windows.Forms;

namespace brandui
{
    /// <summary>
    /// Lets the dialog run as a standalone program.
    /// </summary>
    static class Program
    {
        /// <summary>
        /// Der Haupteinstiegspunkt für die Anwendung.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // The UI runs on this STA thread, as Windows Forms requires.
            BrandUIClass.RunUI();
        }
    }
}
