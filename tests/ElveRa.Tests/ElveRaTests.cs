using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using Microsoft.Win32;
using UpdateServiceStandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the update service stand-in on the address in Jobs/App.config, over three builds of one product
// (two of them in the quarter 2013 v1).
public class UpdateServiceFixture : IDisposable
{
    public readonly string Data = Path.Combine(Path.GetTempPath(), "ElveRaTests-" + Guid.NewGuid().ToString("N"));
    public readonly UpdateServiceHost Host;

    public UpdateServiceFixture()
    {
        // The third version part is year and release: 20131 and 20132 are releases 1 and 2 of
        // 2013. So getLatest gives 705, and the limit 20131 gives 650, the last build not after
        // it.
        foreach (string build in new[] { "2.0.20131.612", "2.0.20131.650", "2.0.20132.705" })
        {
            string dir = Path.Combine(Data, "c1gridlite2", build);
            Directory.CreateDirectory(Path.Combine(dir, "bin"));
            // An empty marker: the host replaces it in the archive with C1.Win.C1GridLite.2.dll
            // stamped with this folder's version, which InstalledBuild later reads.
            File.WriteAllText(Path.Combine(dir, "bin", "C1.Win.C1GridLite.2.dll.assembly"), "");
            // The readme test expects this text, from the latest build.
            File.WriteAllText(Path.Combine(dir, "readme.txt"), "GridLite build " + build);
        }
        File.WriteAllText(Path.Combine(Data, "products.xml"), "<VelteNor />");
        Host = new UpdateServiceHost(Data, 18742);
        // Start makes the archives before listening, so the download in each test's constructor
        // finds them.
        Host.Start();
    }

    public void Dispose()
    {
        Host.Dispose();
        Directory.Delete(Data, true);
    }
}

// Each job runs ElveRa in its own process (ElveRaJobs.exe, beside the program's files), with
// GridLite 2.0.20131.612 installed in a folder of the test's own.
public class ElveRaTests : IClassFixture<UpdateServiceFixture>, IDisposable
{
    static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
    /// <summary>
    /// xUnit makes a new instance of the test class for each test, so each test gets a fresh
    /// install folder.
    /// </summary>
    readonly string _install = Path.Combine(Path.GetTempPath(), "ElveRaInstall-" + Guid.NewGuid().ToString("N"));
    readonly UpdateServiceFixture _service;

    public ElveRaTests(UpdateServiceFixture service)
    {
        _service = service;
        // Removes what earlier jobs left in the program folder, so that, for example, the restore
        // test sees only the backup its own update makes.
        foreach (string dir in new[] { "Backup", "Temp", "Readme", "RestoreLogs" })
        {
            if (Directory.Exists(Path.Combine(Bin, dir)))
                Directory.Delete(Path.Combine(Bin, dir), true);
        }
        string zip = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N") + ".zip");
        using (WebClient client = new WebClient())
            client.DownloadFile(service.Host.BaseUrl + "builds/c1gridlite2/c1gridlite2_2.0.20131.612.zip", zip);
        ZipFile.ExtractToDirectory(zip, _install);
        File.Delete(zip);
        // Rewrites options.cfg with this test's install folder as the only entry between
        // [Locations] and [#Locations]. The list test expects a GridLite row with the build
        // extracted here.
        File.WriteAllLines(Path.Combine(Bin, "options.cfg"), new[] { "[Locations]", _install, "[#Locations]" });
    }

    public void Dispose()
    {
        Directory.Delete(_install, true);
    }

    static List<string> Run(params string[] args)
    {
        ProcessStartInfo start = new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, "ElveRaJobs.exe") + "\" " + string.Join(" ", args.Select(a => "\"" + a + "\"")))
        {
            UseShellExecute = false,
            RedirectStandardOutput = true,
            WorkingDirectory = Bin,
        };
        using (Process p = Process.Start(start))
        {
            // Output is read to the end before waiting, so a full pipe cannot stall the child
            // while the test waits for it to exit.
            string output = p.StandardOutput.ReadToEnd();
            // A job gets 180000 ms, three minutes; a timeout or a nonzero exit code fails the
            // test.
            Assert.True(p.WaitForExit(180000));
            Assert.Equal(0, p.ExitCode);
            return output.Split('\n').Select(l => l.TrimEnd('\r')).ToList();
        }
    }

    string InstalledBuild()
    {
        return FileVersionInfo.GetVersionInfo(Path.Combine(_install, "bin", "C1.Win.C1GridLite.2.dll")).FileVersion;
    }

    [Fact]
    public void StartListsTheInstalledProductsUnderTheirStudio()
    {
        List<string> rows = Run("list").Where(l => l.StartsWith("row=")).ToList();
        // ChartLite is in the product list but not installed, so it has no row
        Assert.Equal(new[] { "row=VelteNor Studio for WinForms|||", "row=GridLite for WinForms|2.0.20131.612||False" }, rows);
    }

    [Fact]
    public void CheckForUpdatesShowsTheLatestBuild()
    {
        // The latest is 705, not the quarter's 650, since getLatest takes no quarter limit.
        Assert.Contains("row=GridLite for WinForms|2.0.20131.612|2.0.20132.705|False", Run("check"));
    }

    [Fact]
    public void UpdateComponentsInstallsTheLatestBuildAndBacksUpTheOldOne()
    {
        List<string> output = Run("update");
        // without a licence the notice shows before the latest build is installed
        Assert.Contains(output, l => l.StartsWith("dialog=License|No subscription"));
        Assert.Contains(output, l => l.StartsWith("row=GridLite for WinForms|2.0.20132.705|Update: "));
        Assert.Equal("2.0.20132.705", InstalledBuild());
        // The backup folder is named prefix_version after the replaced build and keeps the
        // archive's layout.
        Assert.True(File.Exists(Path.Combine(Bin, "Backup", "c1gridlite2_2.0.20131.612", "bin", "C1.Win.C1GridLite.2.dll")));
    }

    [Fact]
    public void UnsignedLicenceEntriesLeaveTheProductUnlicensed()
    {
        // a bare value under the licences key, and an entry of the checker's form without a valid signature
        using (RegistryKey key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\VelteNor\Licenses"))
            key.SetValue("c1gridlite2", "20143");
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(@"Software\VelteNor\Licenses\c1gridlite2"))
        {
            key.SetValue("LastQuarter", "20143");
            key.SetValue("Signature", Convert.ToBase64String(new byte[128]));
        }
        // The finally block removes both entries, so later tests still run without a licence.
        try
        {
            Assert.Contains(Run("update"), l => l.StartsWith("dialog=License|No subscription"));
        }
        finally
        {
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\VelteNor\Licenses", true))
                key.DeleteValue("c1gridlite2", false);
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\VelteNor\Licenses\c1gridlite2", false);
        }
    }

    [Fact]
    public void RestoreReinstallsTheBackedUpBuild()
    {
        Run("update");
        List<string> output = Run("restore");
        Assert.Contains("backup=GridLite for WinForms|2.0.20131.612", output);
        // the backed-up build itself, not the quarter's latest (2.0.20131.650)
        Assert.DoesNotContain(output, l => l.StartsWith("dialog=Version Not Found"));
        Assert.Equal("2.0.20131.612", InstalledBuild());
        // the restore log is written and closed
        Assert.NotEqual(0, new FileInfo(Path.Combine(Bin, "RestoreLogs", "c1gridlite2_2.0.20131.612.txt")).Length);
        Assert.False(Directory.Exists(Path.Combine(Bin, "Backup", "c1gridlite2_2.0.20131.612")));
    }

    [Fact]
    public void ReadmeShowsTheLatestBuildsReadme()
    {
        Assert.Contains("readme=Information on GridLite for WinForms|GridLite build 2.0.20132.705", Run("readme"));
    }

    [Fact]
    public void LicxStripperRemovesVersionsAndRepeatsAndLeavesReadOnlyFiles()
    {
        string dir = Path.Combine(_install, "projects");
        Directory.CreateDirectory(Path.Combine(dir, "app"));
        string versioned = "C1.Win.C1FlexGrid.C1FlexGrid, C1.Win.C1FlexGrid.2, Version=2.0.20131.612, Culture=neutral";
        // Two identical versioned lines, a blank line and another control. The expected file keeps
        // one unversioned copy and drops the blank line.
        File.WriteAllText(Path.Combine(dir, "app", "licenses.licx"), versioned + "\r\n" + versioned + "\r\n\r\nOther.Control, Other\r\n");
        string readOnly = Path.Combine(dir, "ro.licx");
        File.WriteAllText(readOnly, versioned + "\r\n");
        // A read-only file must stay as written and be reported in the details the job prints.
        File.SetAttributes(readOnly, FileAttributes.ReadOnly);

        List<string> output = Run("licx", dir);

        Assert.Equal(new[] { "C1.Win.C1FlexGrid.C1FlexGrid, C1.Win.C1FlexGrid.2", "Other.Control, Other" },
            File.ReadAllLines(Path.Combine(dir, "app", "licenses.licx")));
        Assert.Equal(versioned, File.ReadAllText(readOnly).TrimEnd());
        Assert.Contains(output, l => l.StartsWith("licx=") && l.Contains(readOnly + "  File is Read Only") && l.Contains("licenses.licx"));
        // Clears the flag so Dispose can delete the install folder.
        File.SetAttributes(readOnly, FileAttributes.Normal);
    }
}
