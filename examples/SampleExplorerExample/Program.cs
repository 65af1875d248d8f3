using System;
using SampleExplorer;

// Prints what the sample explorer reads of an assembly (version, references, attributes)
// without loading it into this program's domain.
static class Program
{
    static void Main(string[] args)
    {
        string path = args.Length > 0 ? args[0] : typeof(AssemblyByProxy).Assembly.Location;
        using (AssemblyByProxy proxy = new AssemblyByProxy())
        {
            Console.WriteLine("Version:    " + proxy.GetVersionString(path));
            Console.WriteLine("References: " + proxy.GetAssemblyReferenceNames(path, null, false));
            foreach (string[] attr in proxy.GetAssemblyAttributes(path, null) ?? new System.Collections.Generic.List<string[]>())
            {
                Console.WriteLine("Attribute:  " + string.Join(" | ", attr));
            }
        }
    }
}
