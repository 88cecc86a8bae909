using NorleNor;
using System;
using System.Resources;
using System.Threading;
using System.Windows.Forms;

namespace NorleNor
{
    static class Program
    {
        /// <summary>
        /// Held in a static field so the mutex stays referenced for as long as the process runs.
        /// </summary>
        static Mutex mutex = null;
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            bool isNew;
            // Named, initially owned mutex. isNew is false when another running copy already
            // created it.
            mutex = new Mutex(true, "RALVIBEX Event Connect", out isNew);

            if (!isNew)
            {
                MessageBox.Show(string.Format("Another Instance of {0} Currently Active!", "RALVIBEX Event Connect"), "RALVIBEX Event Connect");
                return;
            }
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new FormMain());
        }

        /// <summary>
        /// Opens a document or folder with the desktop's program for it. Mono's shell execute
        /// never hands such a path on to xdg-open, so there xdg-open is started by name, with the
        /// path's backslashes turned into slashes.
        /// </summary>
        internal static System.Diagnostics.Process OpenWithShell(string path)
        {
            if (Type.GetType("Mono.Runtime") != null)
                return System.Diagnostics.Process.Start("xdg-open", "\"" + path.Replace('\\', '/') + "\"");
            return System.Diagnostics.Process.Start(path);
        }
    }
}
