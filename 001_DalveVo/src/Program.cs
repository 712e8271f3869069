/*
 * Starts the app on an STA thread and runs FrmMain as the main form until it really closes,
 * because a user close only hides it.
 */
using System;
using System.Windows.Forms;
using DalveVo;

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
