/*
 * Tests the C1ProjectUpdater tool through reflection. Call invokes a non-public instance method of
 * Form1, and VSExternalToolsCall finds the VSExternalTools type in the same assembly and invokes
 * its public static methods. One test builds a temporary solution, project and read-only
 * licenses.licx. It runs UpdateFile on the solution and checks the rewritten files, their .bak
 * copies and the kept attribute. The other test registers the tool as an external tool under a
 * randomly numbered IDE version key in the current user's registry, then deletes that key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using C1ProjectUpdater;
using Microsoft.Win32;
using Xunit;

public class ProjectUpdaterTests
{
    /// <summary>
    /// The project has one reference with a version and one framework reference without. The test
    /// expects exactly one SpecificVersion element added.
    /// </summary>
    const string Project =
        "<?xml version=\"1.0\" encoding=\"utf-8\"?>\n" +
        "<Project ToolsVersion=\"4.0\" xmlns=\"http://schemas.microsoft.com/developer/msbuild/2003\">\n" +
        "  <ItemGroup>\n" +
        "    <Reference Include=\"C1.Win.C1FlexGrid.4, Version=4.0.20141.1, Culture=neutral\" />\n" +
        "    <Reference Include=\"System.Data\" />\n" +
        "  </ItemGroup>\n" +
        "  <ItemGroup>\n" +
        "    <EmbeddedResource Include=\"Properties\\licenses.licx\" />\n" +
        "  </ItemGroup>\n" +
        "</Project>\n";

    static object Call(Form form, string method, params object[] args)
    {
        // A wrong method name leaves GetMethod returning null, so Invoke fails with a
        // NullReferenceException. Exceptions thrown by the invoked method reach the test wrapped
        // in a TargetInvocationException.
        return typeof(Form1).GetMethod(method, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, args);
    }

    [Fact]
    public void UpdatingASolutionFixesReferencesAndLicensesAndKeepsBackups()
    {
        // The "N" format gives 32 hex digits without dashes, so each run gets its own folder.
        string dir = Path.Combine(Path.GetTempPath(), "pu" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(Path.Combine(dir, "App", "Properties"));
        File.WriteAllText(Path.Combine(dir, "All.sln"),
            "Microsoft Visual Studio Solution File, Format Version 11.00\n" +
            "Project(\"{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}\") = \"App\", \"App/App.csproj\", \"{11111111-1111-1111-1111-111111111111}\"\nEndProject\n");
        string prj = Path.Combine(dir, "App", "App.csproj");
        File.WriteAllText(prj, Project);
        string licx = Path.Combine(dir, "App", "Properties", "licenses.licx");
        // The licx file holds the versioned entry twice, with another entry between the two
        // copies.
        File.WriteAllLines(licx, new[] {
            "C1.Win.C1FlexGrid.C1FlexGrid, C1.Win.C1FlexGrid.4, Version=4.0.20141.1, Culture=neutral",
            "B.Other, B",
            "C1.Win.C1FlexGrid.C1FlexGrid, C1.Win.C1FlexGrid.4, Version=4.0.20141.1, Culture=neutral" });
        // The file is made read-only so the test can check that it is rewritten anyway and keeps
        // the attribute.
        File.SetAttributes(licx, FileAttributes.ReadOnly);

        using (Form1 form = new Form1())
        {
            Call(form, "UpdateFile", Path.Combine(dir, "All.sln"));
            // Reads Form1's private list of files it changed; the count of 2 is the project and
            // the licx file.
            var changed = (List<string>)typeof(Form1).GetField("_changedFiles", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
            Assert.Equal(2, changed.Count);
        }

        string xml = File.ReadAllText(prj);
        Assert.Contains("<SpecificVersion>False</SpecificVersion>", xml);
        // Splitting on the marker gives one more piece than there are occurrences, so Length - 1
        // counts them, and 1 means only one reference got the element.
        Assert.Equal(1, xml.Split(new[] { "SpecificVersion>False" }, StringSplitOptions.None).Length - 1);
        Assert.Equal(Project, File.ReadAllText(prj + ".bak"));
        // Two lines remain: the duplicated entry is merged into one without version and culture,
        // and "B.Other, B" now comes first.
        Assert.Equal(new[] { "B.Other, B", "C1.Win.C1FlexGrid.C1FlexGrid, C1.Win.C1FlexGrid.4" }, File.ReadAllLines(licx));
        // The backup keeps all three original lines.
        Assert.Equal(3, File.ReadAllLines(licx + ".bak").Length);
        Assert.True((File.GetAttributes(licx) & FileAttributes.ReadOnly) != 0);
        // Both files are reset to Normal first, since read-only files can make Directory.Delete
        // fail.
        File.SetAttributes(licx, FileAttributes.Normal);
        File.SetAttributes(licx + ".bak", FileAttributes.Normal);
        Directory.Delete(dir, true);
    }

    [Fact]
    public void ExternalToolIsRegisteredOnceInEachIdeVersion()
    {
        // A random "99.n" version keeps the test clear of keys that a real IDE install uses.
        string version = "99." + new Random().Next(1000);
        string keyName = @"Software\Microsoft\VisualStudio\" + version + @"\External Tools";
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey(keyName))
        {
            // One tool is already registered at index 0, so the new one must go at index 1 and
            // ToolNumKeys must rise to 2.
            key.SetValue("ToolNumKeys", 1);
            key.SetValue("ToolTitle0", "Other");
            key.SetValue("ToolCmd0", "/usr/bin/other");
        }
        try
        {
            Assert.True(VSExternalToolsCall("RegistrationNeeded", "/opt/pu.exe", "PU"));
            Assert.True(VSExternalToolsCall("RegisterTools", "/opt/pu.exe", "PU", "$(SolutionDir)", "$(SolutionDir)"));
            // After registering, RegistrationNeeded returns false for the same command and title.
            Assert.False(VSExternalToolsCall("RegistrationNeeded", "/opt/pu.exe", "PU"));
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(keyName))
            {
                Assert.Equal(2, Convert.ToInt32(key.GetValue("ToolNumKeys")));
                Assert.Equal("PU", key.GetValue("ToolTitle1"));
                Assert.Equal("/opt/pu.exe", key.GetValue("ToolCmd1"));
            }
        }
        finally
        {
            // DeleteSubKeyTree removes the whole version key, even when an assert above failed.
            Registry.CurrentUser.DeleteSubKeyTree(@"Software\Microsoft\VisualStudio\" + version);
        }
    }

    static bool VSExternalToolsCall(string method, params object[] args)
    {
        Type t = typeof(Form1).Assembly.GetType("C1ProjectUpdater.VSExternalTools");
        // The target is null because the methods are static, and the cast to bool is the methods'
        // own return value.
        return (bool)t.GetMethod(method, BindingFlags.Public | BindingFlags.Static).Invoke(null, args);
    }
}
