/*
 * Runs the built program as a separate mono process against a locally hosted update service, then
 * checks that its executable on disk carries the newer file version. Each test works in its own
 * temporary directory, which Dispose removes. NewerData copies the fixture's shared data and adds
 * a newer build folder. RunProgram copies the test output, points the config at the host and waits
 * for the program and then the file version. The second test instead downloads the build as a zip
 * and passes it by command-line switches to a program served by the unmodified shared data.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using UpdateServiceStandIn;
using Xunit;

namespace LorvoVik.Tests
{
    /// <summary>
    /// The program run as a process: a newer build of itself replaces it through the Updater.
    /// </summary>
    public class SelfUpdateTests : IDisposable
    {
        private const string NewBuild = "2.3.20141.100";
        /// <summary>
        /// The GUID suffix gives each test instance its own directory.
        /// </summary>
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "lorvovikselfupdate" + Guid.NewGuid().ToString("N"));

        public void Dispose()
        {
            try
            {
                // The delete is recursive, and an IOException is swallowed so that cleanup never
                // fails a test.
                Directory.Delete(_dir, true);
            }
            catch (IOException)
            {
            }
        }

        // the stand-in's data with a newer build of the program itself
        private string NewerData()
        {
            string data = Path.Combine(_dir, "data");
            foreach (string f in Directory.GetFiles(ProgramFixture.StandInData, "*", SearchOption.AllDirectories))
            {
                // Substring keeps the path relative to the source root, leading separator
                // included, so the same tree is recreated under data.
                string target = data + f.Substring(ProgramFixture.StandInData.Length);
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(f, target);
            }
            string build = Path.Combine(data, "elvera2", NewBuild);
            Directory.CreateDirectory(build);
            File.WriteAllText(Path.Combine(build, "LorvoVik.2.exe.assembly"), string.Empty);
            return data;
        }

        // a copy of the program that uses the service at url; returns its exe after it has run with args
        private string RunProgram(string url, string args)
        {
            string bin = AppDomain.CurrentDomain.BaseDirectory;
            string app = Path.Combine(_dir, "app");
            Directory.CreateDirectory(app);
            // Files whose names start with xunit are left out. Everything else in the output
            // folder, including the exe and its config, goes into app.
            foreach (string f in Directory.GetFiles(bin).Where(f => !Path.GetFileName(f).StartsWith("xunit")))
                File.Copy(f, Path.Combine(app, Path.GetFileName(f)));
            string exe = Path.Combine(app, "LorvoVik.exe");
            // The default service address in the copied config is replaced with the host's URL. If
            // that text is absent, the file is written back unchanged.
            File.WriteAllText(exe + ".config", File.ReadAllText(exe + ".config").Replace("http://127.0.0.1:8731/UpdateService.asmx", url));

            ProcessStartInfo psi = new ProcessStartInfo("mono", "\"" + exe + "\" " + args) { UseShellExecute = false, WorkingDirectory = app };
            // MONO_IOMAP=all makes Mono resolve file paths without regard to case.
            psi.EnvironmentVariables["MONO_IOMAP"] = "all";
            using (Process p = Process.Start(psi))
                Assert.True(p.WaitForExit(90000), "the program did not end");
            // Polls at most 100 times at 100 ms, about ten seconds, and stops early once the
            // version matches. The caller's assertion reports a miss.
            for (int i = 0; i < 100 && VersionOf(exe) != NewBuild; i++)
                System.Threading.Thread.Sleep(100); // the Updater replaces the program once it has ended
            return exe;
        }

        // the file's version, or null while the Updater has deleted the program and not yet copied the download over it
        private static string VersionOf(string exe)
        {
            try
            {
                return FileVersionInfo.GetVersionInfo(exe).FileVersion;
            }
            catch (FileNotFoundException)
            {
                return null;
            }
        }

        [Fact]
        public void NewerBuildOnTheService_ReplacesTheProgramThroughTheUpdater()
        {
            // The host gets port 0, and the URL used is read back from ServiceUrl after Start.
            using (UpdateServiceHost host = new UpdateServiceHost(NewerData(), 0))
            {
                host.Start();
                string exe = RunProgram(host.ServiceUrl, string.Empty);
                Assert.Equal(NewBuild, FileVersionInfo.GetVersionInfo(exe).FileVersion);
            }
        }

        [Fact]
        public void TestDropZipSwitch_TakesTheProgramsBuildFromTheLocalZip()
        {
            string zip = Path.Combine(_dir, "elvera2_" + NewBuild + ".zip");
            using (UpdateServiceHost newer = new UpdateServiceHost(NewerData(), 0))
            {
                newer.Start();
                // The zip is saved into the test directory, and the newer host is disposed before
                // the program runs.
                new WebClient().DownloadFile(string.Format("{0}builds/elvera2/elvera2_{1}.zip", newer.BaseUrl, NewBuild), zip);
            }
            using (UpdateServiceHost host = new UpdateServiceHost(ProgramFixture.StandInData, 0))
            {
                host.Start();
                string exe = RunProgram(host.ServiceUrl, "/testprodprefix:elvera2 /testdropzip:" + zip);
                Assert.Equal(NewBuild, FileVersionInfo.GetVersionInfo(exe).FileVersion);
            }
        }
    }
}
