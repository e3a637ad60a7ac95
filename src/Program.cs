/*
 * Runs MainForm as the main window on an STA thread, which Windows Forms requires.
 */
using System;
using System.Windows.Forms;

namespace PriroTix
{
    internal static class Program
    {
        [STAThread]
        static void Main()      //应用程序的主入口点
        {
            Application.Run(new MainForm());
        }
    }
}
