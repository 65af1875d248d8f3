using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using LorvoVik.Properties;

namespace LorvoVik
{
    static class Program
    {
        // Windows uses the mutex name to find other instances of the app
        const string MutexName = "ElveRaOnlyOneCopyAllowed_1202";
        static Mutex _mutex;

        // Exit codes

        public enum ExitCodes
        {
            FatalError = 108,
            UserAbort = 109,
            SelfUpdate = 110,
        }

        public static void Exit(ExitCodes exitCode)
        {
            Environment.Exit((int)exitCode);
        }
        private static void Fatal(Exception ex)
        {
            MessageForm.Show(
                null, MessageForm.Caption.Fatal,
                string.Format(Strings.FatalErrorFmt, ex.Message),
                MessageBoxButtons.OK, MessageBoxIcon.Error);
            Exit(ExitCodes.FatalError);
        }
        /// <summary>
        /// Starts a new copy of this executable and ends the current process with the SelfUpdate
        /// exit code. The mutex must be released first, or the new copy would find it held and exit
        /// as a duplicate.
        /// </summary>
        private static void Respawn()
        {
            // release the mutex before respawning (otherwise deadlock)
            if (_mutex != null)
            {
                _mutex.ReleaseMutex();
            }

            // create a fresh process and start it running...
            var pmctor = new ProcessStartInfo
            {
                FileName = Application.ExecutablePath
            };
            var pm = new Process
            {
                StartInfo = pmctor
            };
            pm.Start();

            // exit this instance, the new one should be running now...
            Exit(ExitCodes.SelfUpdate);
        }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            try
            {
                // If the grid assembly cannot be found, CLR will call this event:
                AppDomain.CurrentDomain.AssemblyResolve += CurrentDomain_AssemblyResolve;

                // First, we check for previous instances...
                bool aNew;
                // Passing true asks for initial ownership; aNew is false when the mutex already
                // existed, and in that case ownership is not granted.
                _mutex = new Mutex(true, MutexName, out aNew);
                if (!aNew)
                {
                    // only one instance allowed!
                    MessageForm.Show(
                        null, MessageForm.Caption.Fatal,
                        Strings.Program.OnlyOneElveRa,
                        MessageBoxButtons.OK, MessageBoxIcon.Exclamation);

                    // Exit ends the process here, so the code below never runs for a second
                    // instance.
                    Exit(ExitCodes.FatalError);
                }

                // Ensure that the .config file contains the info required by UpdateService:
                CheckConfig();

                // Now we can start the application:
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);
                Application.Run(new MainForm());
            }
            catch (FileLoadException ex)
            {
                // If the grid assembly failed to load, delete the local copy of
                // C1.Win.C1FlexGrid.2.dll and restart ourselves.
                if (!ex.Message.ToLowerInvariant().Contains("c1.win.c1flexgrid.2")) Fatal(ex);

                string dll = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "c1.win.c1flexgrid.2.dll");
                // After the local copy is deleted, the respawned process cannot load it from disk,
                // so the resolve handler supplies the embedded copy.
                Utils.DeleteFile(dll);
                Respawn();
            }
            catch (Exception ex)
            {
                Fatal(ex);
            }
        }

        // Check config file in case the .exe.config file got deleted or is outdated:
        private static void CheckConfig()
        {
            try
            {
                var config = Application.ExecutablePath + ".config";
                // A missing file is read as empty text, so both checks fail and a new config is
                // written.
                var content = (File.Exists(config)) ? File.ReadAllText(config) : string.Empty;

                var hasRuntime = content.Contains("v2.0.50727");
                var hasService = content.Contains("LorvoVik_com_veltenor_prerelease_UpdateService");

                // Both marker strings must be present; if either is missing the whole file is
                // replaced by the embedded fallback and the app restarts.
                if (!hasRuntime || !hasService)
                {
                    // Write a new config file:
                    var newContent = Resources.fallback_config;
                    File.WriteAllText(config, newContent);
                    Respawn();
                }
            }
            catch (Exception ex)
            {
                // Call Fatal instead of Respawn here, in case that we might go into an
                // infinite loop of spawning instances until the machine grinds to a halt...
                Fatal(ex);
            }
        }

        // Callback for resolving references to Flex assemblies:
        static Assembly CurrentDomain_AssemblyResolve(object sender, ResolveEventArgs args)
        {
            // The match ignores case and checks only the name prefix, so any version of that
            // assembly name is served from the embedded bytes.
            if (args.Name.StartsWith("c1.win.c1flexgrid.2", true, CultureInfo.InvariantCulture))
            {
                return Assembly.Load(Properties.Resources.C1_Win_C1FlexGrid_2);
            }
            // Returning null leaves every other assembly to the runtime's normal failure.
            return null;
        }
    }
}
