/*
 * Starts the Windows Forms app with visual styles, builds FormMain from the first command-line
 * argument when there is one, and hands the form to SingleInstance.Run.
 */
using System;
using System.Windows.Forms;

namespace CyvoDor
{
    static class Program
    {
        /// <summary>
        /// Punkt wejścia dla aplikacji.
        /// </summary>
        [STAThread]
        static void Main(string[] arg)
        {                    
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            if(arg.Length>0)
                SingleInstance.SingleInstance.Run(new FormMain(arg[0]));
            else
                SingleInstance.SingleInstance.Run(new FormMain());
        }
    }
}
