/*
 * Entry point: runs MainForm on the single-threaded apartment main thread until the window closes.
 */
using System;
using System.Windows.Forms;

namespace PelsaTec.ChineseChess
{
    static class Program
    {
        /// <summary>
        /// 程序入口
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.Run(new MainForm());
        }
    }
}
