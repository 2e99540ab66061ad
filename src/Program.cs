/*
 * Starts the Windows Forms window, handing it the command-line arguments before it runs.
 */
using System;
using System.Windows.Forms;

namespace DriveUpgradeTool
{
    static class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            frmTerminal form = new frmTerminal();
            form.argsI = args;
            Application.Run(form);
        }
    }
}
