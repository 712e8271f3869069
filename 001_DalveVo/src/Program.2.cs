/*
 * Starts the Windows Forms message loop on an STA thread with FrmMain as the main form; the
 * process ends when that loop exits.
 */
using System;
using System.Windows.Forms;

namespace DalveVo
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FrmMain());
        }
    }
}
