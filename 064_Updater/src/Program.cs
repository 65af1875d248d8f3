/*
 * Replaces an executable with a downloaded file, then starts it.
 */
using System;
using System.IO;
using System.Diagnostics;

namespace Updater
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            string[] args = Environment.GetCommandLineArgs();
            // GetCommandLineArgs puts the program's own path at index 0, so exactly two user
            // arguments are required.
            if (args.Length != 3)
            {
                return;
            }

            // path of the downloaded file
            string updatepath = args[1];
            // path of the executable file, which you want to update
            string exepath = args[2];

            if (!File.Exists(updatepath))
            {
                return;
            }

            DateTime startTime = DateTime.Now;

            while (File.Exists(exepath))
            {
                if ((DateTime.Now - startTime).Seconds > 10)
                {
                    break;
                }

                // Delete failures are swallowed so the loop retries until the file is gone or the
                // time check breaks out.
                try
                {
                    File.Delete(exepath);
                }
                catch
                {

                }
            }

            // If deletion never succeeded, nothing is copied or started.
            if (!File.Exists(exepath))
            {
                File.Copy(updatepath, exepath, true);

                Process proc = new Process();
                proc.StartInfo.FileName = exepath;
                proc.Start();
            }
        }
    }
}
