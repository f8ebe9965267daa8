namespace Signals_Basic
{
    using System;
    using System.Windows.Forms;

    static class Program
    {
        /// <summary>
        /// Main reads the command-line flags (-fast, -notrains, -spawnconfirm, -verbose) itself.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new Main());
        }
    }
}
