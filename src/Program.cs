/*
 * Starts the launcher only when the first argument is exactly "enabled". It then downloads the
 * news page on a background thread while the main form runs on the UI thread.
 */
using System;
using System.Windows.Forms;
using System.Threading;

namespace Launcher_Update_L2
{
    static class Program
    {
        /// <summary>
        /// Ponto de entrada principal para o aplicativo.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Any other launch, including one with no arguments, exits with code 0 before any
            // window is created.
            if (args.Length == 0 || args[0] != "enabled")
            {
                Environment.Exit(0);
                return;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
          
            try
            {
                // Carrega HTML
                WebController WC = new WebController();
                new Thread(new ThreadStart(WC.gethtmldocument)).Start();
                // Inicia Lançador
                Application.Run(new Form1());
            }
            catch (Exception e)
            {
                Environment.Exit(0);
            }
         
        }
    }
}
