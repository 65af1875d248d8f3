/*
 * Builds the environment for the program's tests. It starts the update service host on a free port
 * and points the application's settings at it. It then downloads three product builds from the
 * host and unzips them into a fresh temp folder. Saved settings are removed and the options
 * loaded, and that folder is added to the options. The main window is shown and the message loop
 * pumped until the product grid fills. Tests reach private members through Get and Call and wait
 * through Pump. Dispose closes the window and host and deletes the folder.
 */
using System;
using System.Configuration;
using System.IO;
using System.IO.Compression;
using System.Net;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using LorvoVik;
using LorvoVik.Options;
using UpdateServiceStandIn;
using Xunit;

namespace LorvoVik.Tests
{
    /// <summary>
    /// The update service stand-in on a free port, the older build of each product unzipped into
    /// a folder that the options search, and the program's main window started against them.
    /// </summary>
    public sealed class ProgramFixture : IDisposable
    {
        /// <summary>
        /// The folder beside the test binaries that the host serves its data from.
        /// </summary>
        public static readonly string StandInData = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "data");

        public UpdateServiceHost Host { get; private set; }
        public string Installed { get; private set; }
        public MainForm Form { get; private set; }

        public ProgramFixture()
        {
            // Port 0 lets the host choose a free port, which is why the URLs are read back from
            // Host after Start.
            Host = new UpdateServiceHost(StandInData, 0);
            Host.Start();
            var settings = (ApplicationSettingsBase)typeof(MainForm).Assembly.GetType("LorvoVik.Properties.Settings")
                .GetProperty("Default", BindingFlags.Public | BindingFlags.Static).GetValue(null, null);
            // Set in memory before MainForm is created, so the window talks to this host.
            settings["LorvoVik_com_veltenor_prerelease_UpdateService"] = Host.ServiceUrl;

            // The "N" format gives a GUID without dashes, making each run's folder unique.
            Installed = Path.Combine(Path.GetTempPath(), "lorvoviktests-" + Guid.NewGuid().ToString("N"));
            Unzip("c1gridlite2", "2.0.20131.612", "grid");
            Unzip("c1chartlite2", "2.0.20131.540", "chart");
            Unzip("c1gauge_sl4", "4.0.20131.101", "gauge");

            // Removing the saved settings file makes the options load from defaults in the class
            // constructor run just below.
            File.Delete(Application.ExecutablePath + ".settings");
            System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(typeof(MainForm).TypeHandle); // loads the options
            // The folder is added after the options are loaded and before the window is created.
            ProgramOptions.Instance.Directories.Add(Installed);
            ProgramOptions.Instance.AutomaticallyCheckAvailableVersionsOnStartup = false;
            Form = new MainForm();
            Form.Show();
            // More than one row means at least one product row has been listed.
            Pump(() => Grid.Rows.Count > 1, "the product list");
        }

        public C1FlexGrid Grid { get { return Get<C1FlexGrid>(Form, "fgMain"); } }

        public void Unzip(string prefix, string version, string folder)
        {
            string zip = Path.Combine(Installed, prefix + ".zip");
            Directory.CreateDirectory(Installed);
            // For prefix p and version v the download is BaseUrl + "builds/p/p_v.zip"; the zip is
            // saved into Installed, extracted into its own subfolder, then deleted.
            new WebClient().DownloadFile(string.Format("{0}builds/{1}/{1}_{2}.zip", Host.BaseUrl, prefix, version), zip);
            ZipFile.ExtractToDirectory(zip, Path.Combine(Installed, folder));
            File.Delete(zip);
        }

        public Row ProductRow(string prefix)
        {
            // Returns null when no row's UserData is a Product with that prefix, so Select would
            // then fail at row.Index.
            foreach (Row row in Grid.Rows)
            {
                Product p = row.UserData as Product;
                if (p != null && p.Prefix == prefix)
                    return row;
            }
            return null;
        }

        /// <summary>
        /// Selects the product's row alone, as a click does.
        /// </summary>
        public Product Select(string prefix)
        {
            Row row = ProductRow(prefix);
            // Select moves the cursor, and the loop then marks this row as the only selected one.
            Grid.Select(row.Index, 1);
            foreach (Row r in Grid.Rows)
                r.Selected = r == row;
            return (Product)row.UserData;
        }

        public static T Get<T>(object o, string field)
        {
            // Looks only at non-public instance fields of the object's runtime type; a missing
            // name makes GetField return null and the call throw.
            return (T)o.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
        }

        public static object Call(object o, string method, params object[] args)
        {
            return o.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(o, args);
        }

        /// <summary>
        /// Runs the message loop (the engine's threads report through the window) until done holds.
        /// </summary>
        public static void Pump(Func<bool> done, string what)
        {
            // Waits at most 60 seconds, after which the assert fails with the given description.
            DateTime end = DateTime.Now.AddSeconds(60);
            while (!done())
            {
                Assert.True(DateTime.Now < end, "timed out waiting for " + what);
                // DoEvents lets the window handle what the threads post to it, and the 10 ms sleep
                // stops the loop from spinning.
                Application.DoEvents();
                Thread.Sleep(10);
            }
        }

        public void Dispose()
        {
            Form.Close();
            Host.Dispose();
            try
            {
                // An IOException, for example from a file still in use, is ignored so cleanup does
                // not fail the run; other exceptions still propagate.
                Directory.Delete(Installed, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
