using System;
using System.Diagnostics;
using System.IO;
using Xunit;

public class UpdaterTests
{
    [Fact]
    public void DownloadedFileReplacesTheTarget()
    {
        string dir = Path.Combine(Path.GetTempPath(), "up" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        string updater = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Updater.exe");
        // the downloaded file is the updater itself: when it is started as the target with no
        // arguments it ends at once
        string downloaded = Path.Combine(dir, "download.bin");
        File.Copy(updater, downloaded);
        string target = Path.Combine(dir, "app.exe");
        File.WriteAllText(target, "old version");

        var psi = new ProcessStartInfo("mono", "\"" + updater + "\" \"" + downloaded + "\" \"" + target + "\"");
        psi.UseShellExecute = false;
        using (Process p = Process.Start(psi))
        {
            Assert.True(p.WaitForExit(30000));
        }
        Assert.Equal(File.ReadAllBytes(downloaded), File.ReadAllBytes(target));
        Directory.Delete(dir, true);
    }
}
