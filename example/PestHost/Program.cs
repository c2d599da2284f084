using System;
using System.IO;
using System.Windows.Forms;

namespace PestHost
{
    public static class Program
    {
        /// <summary>
        /// Starts the host on the sample project, its data in the folder given or in the temporary
        /// folder, and shows the main window.
        /// </summary>
        [STAThread]
        public static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            string dataFolder = args.Length > 0 ? args[0] : Path.Combine(Path.GetTempPath(), "PestHost");
            Host host = Host.Start(dataFolder);
            Application.Run(new MainForm(host));
        }
    }
}
