/*
 * Drives the program's main window through one shared ProgramFixture, which xUnit builds once for
 * the whole class, so the grid, ProgramOptions.Instance and UpdateEngine.Log carry over from test
 * to test. Tests select a product row, call the form's private command methods by name with
 * ProgramFixture.Call, and then wait with ProgramFixture.Pump until a condition holds. Update
 * tests go through UpdateSelected, which notes the log length before the command and returns the
 * entry the command adds. Tests that change shared state put it back afterwards: the filter,
 * ShowLegacyProducts and any open dialog.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using C1.Win.C1FlexGrid;
using LorvoVik.Options;
using Xunit;

namespace LorvoVik.Tests
{
    /// <summary>
    /// The program's jobs, run through its main window against the update service stand-in.
    /// </summary>
    public class ProgramTests : IClassFixture<ProgramFixture>
    {
        /// <summary>
        /// Shared by every test in the class, so a row selected or an option set by one test is
        /// still there for the next.
        /// </summary>
        private readonly ProgramFixture _fx;

        public ProgramTests(ProgramFixture fx)
        {
            _fx = fx;
        }

        /// <summary>
        /// Reads the version resource of a file on disk, which tells the installed assembly apart
        /// from the one that replaced it or from its backup.
        /// </summary>
        private static string FileVersion(string file)
        {
            return FileVersionInfo.GetVersionInfo(file).FileVersion;
        }

        // runs the menu command on the selected product and waits for its log entry
        private UpdateEngine.ProductUpdateLogItem UpdateSelected(string prefix)
        {
            _fx.Select(prefix);
            // The key goes into the shared options list only if it is absent, so repeated updates
            // leave a single entry.
            if (!ProgramOptions.Instance.SuppressMessages.Contains("TurnVersionSpecificOff"))
                ProgramOptions.Instance.SuppressMessages.Add("TurnVersionSpecificOff");
            // The command's entry will be Log[n], so entries left by earlier tests are skipped.
            int n = UpdateEngine.Log.Count;
            ProgramFixture.Call(_fx.Form, "DoUpdateSelected");
            // All three parts are needed: the entry exists, its Result is set, and the updater has
            // left Working. With n = 2, the wait ends only when Log[2] has a result and the
            // updater is idle.
            ProgramFixture.Pump(() => UpdateEngine.Log.Count > n && UpdateEngine.Log[n].Result != null
                && UpdateEngine.Updater.State != UpdateEngine.ProductProcessor.StateEnum.Working, "the update");
            return UpdateEngine.Log[n];
        }

        [Fact]
        public void StartUp_ListsEachStudioAboveItsProductsWithTheInstalledBuilds()
        {
            Row gauge = _fx.ProductRow("c1gauge_sl4");
            Assert.Equal(1 + 2 + 3, _fx.Grid.Rows.Count);
            // The row directly above a product row carries its Studio in UserData, which is how
            // the test checks that each studio is listed above its products.
            Assert.Equal("VelteNor Studio for Silverlight", ((Studio)_fx.Grid.Rows[gauge.Index - 1].UserData).Name);
            Assert.Equal("4.0.20131.101", gauge[2]);
            Assert.Equal(Strings.NotLicensed, gauge[3]);
        }

        [Fact]
        public void CheckSelected_GetsTheLatestBuildAndTheLatestOfTheLicensedQuarter()
        {
            Product chart = _fx.Select("c1chartlite2");
            ProgramFixture.Call(_fx.Form, "DoCheckSelected");
            // Column 4 shows Strings.Checking while the check runs, so the wait ends when any
            // other text replaces it.
            ProgramFixture.Pump(() => (string)_fx.ProductRow("c1chartlite2")[4] != Strings.Checking, "the check");

            Assert.Equal("2.0.20132.690", chart.AvailableBuild.ToString());
            Assert.Null(chart.AvailableLicensedBuild); // no licence on this machine
            Assert.Equal("2.0.20132.690 (new license required)", _fx.ProductRow("c1chartlite2")[4]);
            string url;
            // The year and quarter passed here, 2013 and 1, match the third part of the expected
            // build number, 20131.
            Assert.Equal(UpdateEngine.ResultCodeEnum.Success, UpdateEngine.GetLatestQuarterProductUrl(true, "c1chartlite2", 2013, 1, null, out url).Code);
            Assert.EndsWith("/c1chartlite2_2.0.20131.540.zip", url);
        }

        [Fact]
        public void UpdateSelected_BacksUpAndReplacesTheInstalledFiles()
        {
            string dll = Path.Combine(_fx.Installed, "grid", "bin", "C1.Win.C1GridLite.2.dll");
            UpdateEngine.ProductUpdateLogItem item = UpdateSelected("c1gridlite2");

            Assert.Equal(UpdateEngine.ResultCodeEnum.Success, item.Result.Code);
            Assert.Equal("2.0.20132.705", FileVersion(dll));
            Assert.Equal("2.0.20132.705", item.NewBuild.ToString());
            // Single requires exactly one backup path for the assembly. Its old version,
            // 2.0.20131.612, shows the backup was taken before the new file was copied.
            string backup = item.BackupFiles.Single(f => f.EndsWith("C1.Win.C1GridLite.2.dll"));
            Assert.Equal("2.0.20131.612", FileVersion(backup));
        }

        [Fact]
        public void UpdateSelected_RollsBackWhenTheGacStepFails()
        {
            // the gauge's assembly goes into the GAC, which Mono's gacutil refuses (it has no -nologo):
            // the assembly copied before is put back from its backup
            string dll = Path.Combine(_fx.Installed, "gauge", "bin", "C1.Silverlight.Gauge.dll");
            UpdateEngine.ProductUpdateLogItem item = UpdateSelected("c1gauge_sl4");

            Assert.Equal(UpdateEngine.ResultCodeEnum.Failed, item.Result.Code);
            // The message is formatted with the dll path and an empty second argument, so only the
            // text before that argument is compared.
            Assert.StartsWith(string.Format(Strings.UpdateEngine.Errors.GacInstallFailed, dll, string.Empty), item.Result.Message);
            // The old build is still in place, so the copy made before the failed step was undone
            // from its backup.
            Assert.Equal("4.0.20131.101", FileVersion(dll));
        }

        [Fact]
        public void ViewReadme_ShowsTheChosenReadmeOfTheLatestBuild()
        {
            _fx.Select("c1chartlite2");
            ProgramFixture.Call(_fx.Form, "DoViewReadme", 1); // the second readme: the release history
            // Exactly one readme dialog must be open. It is closed in finally so that later tests
            // do not find it.
            ViewReadmeDialog dlg = Application.OpenForms.OfType<ViewReadmeDialog>().Single();
            try
            {
                Assert.Contains("2.0.20132.690  stacked area charts", ProgramFixture.Get<RichTextBox>(dlg, "rtbReadme").Text);
            }
            finally
            {
                dlg.Close();
            }
        }

        [Fact]
        public void MoreBuilds_ListsEveryBuildAndDownloadsTheSelectedOne()
        {
            string folder = Path.Combine(_fx.Installed, "downloads");
            Directory.CreateDirectory(folder);
            ProductBuildsDialog dlg = new ProductBuildsDialog();
            // The private fields holding the product and the download folder are set by reflection
            // before Show, so the dialog loads the gauge's builds into that folder.
            typeof(ProductBuildsDialog).GetField("_p", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dlg, UpdateEngine.Products.FindByPrefix("c1gauge_sl4"));
            typeof(ProductBuildsDialog).GetField("_targetFolder", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(dlg, folder);
            C1FlexGrid urls = ProgramFixture.Get<C1FlexGrid>(dlg, "fgUrls");
            dlg.Show();
            ProgramFixture.Pump(() => urls.Rows.Count == 3, "the builds");

            Assert.Equal("4.0.20131.101", urls[1, 1]);
            // Selecting row 1 and closing with OK starts the download. The zip is read right after
            // Close, so it must be complete by then.
            urls.Rows[1].Selected = true;
            dlg.DialogResult = DialogResult.OK;
            dlg.Close();

            using (ZipArchive zip = ZipFile.OpenRead(Path.Combine(folder, "c1gauge_sl4_4.0.20131.101.zip")))
                Assert.Contains(zip.Entries, e => e.FullName == "bin/C1.Silverlight.Gauge.dll");
        }

        [Fact]
        public void Options_AreSavedAndReadBack()
        {
            ProgramOptions options = ProgramOptions.Instance;
            options.ShowLegacyProducts = true;
            options.LastProductFilter = new ProductFilterPlatform { PlatformFilter = new PlatformFilter(PlatformEnum.Silverlight, 4) };
            options.SetFormParams(new MainForm.ResolutionParams { Form = "MainForm", Resolution = "1x1", SplitterDistance = 99 });
            options.Save();

            // Loads a fresh instance from the file beside the executable that Save wrote, rather
            // than reusing the in-memory singleton.
            ProgramOptions back = (ProgramOptions)LorvoVik.Options.Options.Load(Application.ExecutablePath + ".settings", typeof(ProgramOptions));
            Assert.True(back.ShowLegacyProducts);
            Assert.Contains(_fx.Installed, back.Directories);
            Assert.Equal(options.LastProductFilter, back.LastProductFilter);
            Assert.Equal(99, ((MainForm.ResolutionParams)back.FindFormParams("MainForm", "1x1")).SplitterDistance);
            // Reset, because the shared options instance outlives this test.
            options.ShowLegacyProducts = false;
        }

        [Fact]
        public void FindAndFilter_SelectTheMatchAndHideTheOtherPlatforms()
        {
            // FindText moves the grid's current row to the first product matching "Gauge".
            ProgramFixture.Call(_fx.Form, "FindText", "Gauge", true);
            Assert.Equal(_fx.ProductRow("c1gauge_sl4").Index, _fx.Grid.Row);

            ToolStripComboBox filter = ProgramFixture.Get<ToolStripComboBox>(_fx.Form, "tscbFilter");
            filter.SelectedItem = filter.Items.OfType<ProductFilterPlatform>().Single(f => f.PlatformFilter.Platform == PlatformEnum.Silverlight);
            try
            {
                Assert.True(_fx.ProductRow("c1gauge_sl4").Visible);
                Assert.False(_fx.ProductRow("c1gridlite2").Visible);
            }
            finally
            {
                // Restores the first filter so later tests see rows of every platform.
                filter.SelectedIndex = 0;
            }
        }
    }
}
