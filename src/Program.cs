/*
 * Entry point: runs FrmMain on an STA thread's message loop.
 */
using System;
using System.Windows.Forms;

namespace ValdeTra
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new FrmMain());
        }
    }
}
