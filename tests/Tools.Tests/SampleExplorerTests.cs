/*
 * Checks AssemblyByProxy against the C1ProjectUpdater.exe beside the tests, comparing its answers
 * with what reflection reports in the test's own domain. It checks the version string, reference
 * lookup by name fragment, assembly attributes and a path given relative to the current folder.
 */
using System;
using System.IO;
using System.Linq;
using SampleExplorer;
using Xunit;

public class SampleExplorerTests
{
    [Fact]
    public void ProxyReadsVersionReferencesAndAttributesInASecondDomain()
    {
        string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "C1ProjectUpdater.exe");
        using (AssemblyByProxy proxy = new AssemblyByProxy())
        {
            Assert.Equal(typeof(C1ProjectUpdater.Form1).Assembly.GetName().Version.ToString(), proxy.GetVersionString(path));
            // "system.windows" in lower case still finds "System.Windows.Forms", and a fragment
            // that matches no reference gives null.
            Assert.Equal("System.Windows.Forms", proxy.GetAssemblyReferenceNames(path, "system.windows", false));
            Assert.Null(proxy.GetAssemblyReferenceNames(path, "Nothing", false));
            var attrs = proxy.GetAssemblyAttributes(path, "System.Reflection.AssemblyProduct");
            // Each attribute comes back as an array holding the attribute's type name and then its
            // argument.
            Assert.Equal(new[] { "System.Reflection.AssemblyProductAttribute", "C1ProjectUpdater" }, attrs.Single());
        }
    }

    [Fact]
    public void ProxyReadsAnAssemblyNamedRelativeToTheCurrentFolder()
    {
        string current = Environment.CurrentDirectory;
        // The current folder is pointed at the test's base directory so the bare file name
        // resolves there. The finally block restores it for the tests that follow.
        Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
        try
        {
            using (AssemblyByProxy proxy = new AssemblyByProxy())
            {
                Assert.Equal(typeof(C1ProjectUpdater.Form1).Assembly.GetName().Version.ToString(), proxy.GetVersionString("C1ProjectUpdater.exe"));
            }
        }
        finally
        {
            Environment.CurrentDirectory = current;
        }
    }
}
