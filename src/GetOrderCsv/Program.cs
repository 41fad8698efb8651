/*
 * Starts the order-fetch window with visual styles enabled; the form reads its own arguments and
 * handles the rest.
 */
using System;
using System.Windows.Forms;

namespace GetOrderCsv
{
    class Program
    {
        /// <summary>
        /// アプリケーションのメイン エントリ ポイントです。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
