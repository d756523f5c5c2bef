/*
 * Opens the launcher window only when no other process in this session has created the named
 * mutex; otherwise it shows a notice and exits.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace TordaRel
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            bool createdNew;
            string mutexName = "Local\\ElMivovikVELMERIXLauncherMutex";
            if (Environment.GetEnvironmentVariable("TORDAREL_UI_SMOKE") == "1") {
                // In smoke-test runs the name gains the last folder name of APPDATA, so runs with
                // different APPDATA folders don't block each other.
                mutexName = mutexName + "-Smoke-" + Path.GetFileName(Environment.GetEnvironmentVariable("APPDATA"));
            }
            // The mutex stays held until Application.Run returns and the using block disposes it.
            using (Mutex mutex = new Mutex(true, mutexName, out createdNew))
            {
                if (!createdNew)
                {
                    MessageBox.Show("Le Launcher est déjà ouvert. Utilisez son icône près de l'horloge.",
                        "El Mivovik VELMERIX");
                    return;
                }
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new LauncherForm());
            }
        }
    }
}
