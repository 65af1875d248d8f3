// Test helper, not a stand-in: Mono has no WPF, and the theme merge of part 042 asks WPF two things.
// This assembly, under WPF's name and copied beside the tests, answers them over the built assemblies:
// - Application.GetResourceStream reads "[/]Assembly;component/path" from the assembly's .g.resources
//   (the path lower-cased), as WPF does; a missing assembly or resource throws, as in WPF.
// - XamlReader.Parse is called by the merge only with one empty element, to learn whether its type
//   exists. The control types derive from WPF classes and cannot load under Mono, so a name that the
//   assembly of its clr-namespace defines (or any name of the WPF namespace) gives an object of an
//   empty type made here under that name, one type per name; other names throw XamlParseException.
// ContentControl is empty, so that C1Theme (a ContentControl) loads and its static constructor runs.
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Reflection.Emit;
using System.Resources;
using System.Text.RegularExpressions;
using System.Windows.Resources;
using System.Xml.Linq;

namespace System.Windows
{
    public class Application
    {
        static readonly Regex PackPath = new Regex(@"^/?(?<assembly>[^;/]+);component/(?<path>.+)$");

        public static StreamResourceInfo GetResourceStream(Uri uriResource)
        {
            Match m = PackPath.Match(uriResource.OriginalString);
            if (!m.Success)
                throw new IOException("Not a resource of an assembly: " + uriResource);
            Assembly assembly = Assembly.Load(m.Groups["assembly"].Value);
            string path = m.Groups["path"].Value.ToLowerInvariant();
            using (var reader = new ResourceReader(assembly.GetManifestResourceStream(assembly.GetName().Name + ".g.resources")))
                foreach (DictionaryEntry entry in reader)
                    if ((string)entry.Key == path)
                        return new StreamResourceInfo((Stream)entry.Value, null);
            throw new IOException("Cannot locate resource '" + path + "'.");
        }
    }
}

namespace System.Windows.Resources
{
    public class StreamResourceInfo
    {
        public StreamResourceInfo(Stream stream, string contentType) { Stream = stream; }
        public Stream Stream { get; private set; }
    }
}

namespace System.Windows.Controls
{
    public class ContentControl { }
}

namespace System.Windows.Markup
{
    public class XamlParseException : SystemException
    {
        public XamlParseException(string message) : base(message) { }
    }

    public static class XamlReader
    {
        static readonly Regex ClrNamespace = new Regex("^clr-namespace:(?<ns>[^;]*);assembly=(?<assembly>.+)$");
        static readonly ModuleBuilder Module = AppDomain.CurrentDomain
            .DefineDynamicAssembly(new AssemblyName("XamlTypes"), AssemblyBuilderAccess.Run).DefineDynamicModule("XamlTypes");
        static readonly Dictionary<XName, Type> Types = new Dictionary<XName, Type>();

        public static object Parse(string xaml)
        {
            XName name = XElement.Parse(xaml).Name;
            Type type;
            if (!Types.TryGetValue(name, out type))
            {
                string typeName = "Wpf." + name.LocalName;
                Match m = ClrNamespace.Match(name.NamespaceName);
                if (m.Success)
                {
                    typeName = m.Groups["ns"].Value + "." + name.LocalName;
                    if (!Defines(m.Groups["assembly"].Value, typeName))
                        throw new XamlParseException("Cannot find type " + typeName);
                }
                type = Types[name] = Module.DefineType(typeName, TypeAttributes.Public).CreateType();
            }
            return Activator.CreateInstance(type);
        }

        // The type is there when the assembly names it, even where it cannot load for its WPF base.
        static bool Defines(string assemblyName, string typeName)
        {
            Assembly assembly;
            try
            {
                assembly = Assembly.Load(assemblyName);
            }
            catch (IOException)
            {
                return false;
            }
            try
            {
                return assembly.GetType(typeName, false) != null;
            }
            catch (TypeLoadException)
            {
                return true;
            }
            catch (IOException)
            {
                return true;
            }
        }
    }
}
