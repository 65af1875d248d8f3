/*
 * Helpers for XAML held as XDocument/XElement: they add and read namespace declarations on the
 * root, serialize a document to a stream, read x:Key, x:Name and TargetType attributes, turn
 * prefixed type names into XNames, and map those names to CLR namespace-qualified names. Type
 * availability is probed by parsing a one-element XAML snippet. The static _loadedAssemblies map
 * records, per namespace URI, whether such a probe has succeeded, and IsTypeLoaded and TryLoadType
 * share it. TryGetUniqueKey ties these together to pick a resource key.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Windows.Markup;
using System.Xml;
using System.Xml.Linq;

namespace FennoRa.Theming.Primitives {
    internal static class XDocumentExtensions {
        /// <summary>
        /// Unprefixed type names resolve to this URI in GetName, and IsTypeLoaded counts names in
        /// it as loaded without probing.
        /// </summary>
        public const string DefaultNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        /// <summary>
        /// {0} is the element's local name and {1} its namespace URI, so "Cursor" yields an empty
        /// Cursor element in the presentation namespace.
        /// </summary>
        const string DefaultNamespaceTypeLoaderTemplate = "<{0} xmlns=\"{1}\" />";

        /// <summary>
        /// Maps a namespace URI to whether a type load from it has succeeded; being static, entries
        /// persist across documents for the process lifetime.
        /// </summary>
        static Dictionary<String, Boolean> _loadedAssemblies = new Dictionary<string, bool>();

        public static XName KeyAttribute = XName.Get("Key", "http://schemas.microsoft.com/winfx/2006/xaml");
        public static XName NameAttribute = XName.Get("Name", "http://schemas.microsoft.com/winfx/2006/xaml");
        /// <summary>
        /// TargetType is matched without a namespace, unlike x:Key and x:Name.
        /// </summary>
        public static XName TargetTypeAttribute = XName.Get("TargetType");

        /// <summary>
        /// Group 1 lazily captures the CLR namespace up to an optional ";assembly=" tail;
        /// "clr-namespace:Foo.Bar;assembly=Baz" gives "Foo.Bar".
        /// </summary>
        public static readonly Regex ClrRegex = new Regex("^clr-namespace:(.*?)(;assembly=.*)?$");

        #region XDocument Extensions

        /// <summary>
        /// Adds namespace attribute to the root element.
        /// </summary>
        /// <param name="doc">Document to add namespace to.</param>
        /// <param name="localName">Local name of the namespace. If empty or null, xmlns xml default namespace will be written.</param>
        /// <param name="namespaceValue">Namespace value. Could also be clr-namespace.</param>
        public static void AddNamespace(this XDocument doc, string localName, string namespaceValue) {
            doc.Root.AddNamespace(localName, namespaceValue);
        }

        public static void AddNamespace(this XElement element, string localName, string namespaceValue) {
            // A null or empty prefix targets the plain "xmlns" default declaration; otherwise
            // "xmlns:prefix".
            XName attributeName = string.IsNullOrEmpty(localName) ? (XName)"xmlns" : XNamespace.Xmlns + localName;
            // Removing an existing declaration first is needed because XElement.Add throws on a
            // duplicate attribute name.
            if (element.Attribute(attributeName) != null) {
                element.SetAttributeValue(attributeName, null);
            }
            element.Add(new XAttribute(attributeName, namespaceValue));
        }

        /// <summary>
        /// Returns list of all mappings of prefix to namespace URI.
        /// </summary>
        public static Dictionary<string, XNamespace> GetNamespaces(this XElement element) {
            Dictionary<string, XNamespace> result = new Dictionary<string, XNamespace>();
            foreach (XAttribute attribute in element.Attributes()) {
                if (attribute.IsNamespaceDeclaration) {
                    // The default "xmlns" declaration has no namespace, so it is keyed by the
                    // empty string; prefixed ones by their prefix. Only this element's own
                    // declarations are read, not ancestors'.
                    result[attribute.Name.Namespace == XNamespace.None ? String.Empty : attribute.Name.LocalName] = XNamespace.Get(attribute.Value);
                }
            }
            return result;
        }

        public static Dictionary<string, XNamespace> GetNamespaces(this XDocument doc) {
            return doc.Root.GetNamespaces();
        }

        /// <summary>
        /// Returns xaml node as a memory stream
        /// </summary>
        public static MemoryStream ToMemoryStream(this XDocument doc) {
            MemoryStream stream = new MemoryStream();
            XmlWriterSettings writerSettings = new XmlWriterSettings {
                Indent = true, 
                OmitXmlDeclaration = true,
                CloseOutput = true, 
            };
            using (var writer = XmlWriter.Create(stream, writerSettings)) {
                doc.Save(writer);
                // Flushing before ToArray ensures all buffered output is in the stream; the copy
                // stays readable after CloseOutput closes the original.
                writer.Flush();
                MemoryStream result = new MemoryStream(stream.ToArray());
                writer.Close();
                return result;
            }
        }

        public static XDocument Load(this Stream stream) {
            return XDocument.Load(stream);
        }

        public static bool HasKey(this XElement node) {
            // True if either x:Key or x:Name is present; Key prefers x:Key.
            return node.Attribute(KeyAttribute) != null || node.Attribute(NameAttribute) != null;
        }

        public static string Key(this XElement node) {
            XAttribute keyAttribute = node.Attribute(KeyAttribute);
            if (keyAttribute == null) {
                // Reached only without x:Key; throws if x:Name is absent too, so callers check
                // HasKey first.
                return node.Attribute(NameAttribute).Value;
            }
            return keyAttribute.Value;
        }

        public static bool HasTargetType(this XElement node) {
            return node.Attribute(TargetTypeAttribute) != null;
        }

        public static string TargetType(this XElement node) {
            // Precondition: HasTargetType is true, otherwise this throws.
            return node.Attribute(TargetTypeAttribute).Value;
        }

        public static XName GetName(this XDocument doc, string targetType) {
            // "local:MyControl" looks up prefix "local" in the root's declarations (an unknown
            // prefix throws KeyNotFoundException); "Button" or a name with two colons falls back
            // to the presentation namespace with the whole string as local name.
            string[] split = targetType.Split(':');
            if (split.Length == 2) {
                return XName.Get(split[1], doc.GetNamespaces()[split[0]].NamespaceName);
            }
            return XName.Get(targetType, DefaultNamespace);
        }

        public static string FullTypeName(this XName name) {
            // Dotted names such as "Grid.Row" and these two names yield an empty result.
            if (name.LocalName.Contains('.') || name.LocalName == "Visibility" || name.LocalName == "HorizontalAlignment") {
                return string.Empty;
            }

            string @namespace = FindNamespace(name);

            if (string.IsNullOrEmpty(@namespace)) {
                return string.Empty;
            }

            return @namespace + '.' + name.LocalName;
        }

        static string FindNamespace(XName name) {
            string @namespace = string.Empty;

            // Default-namespace names use a fixed table or the runtime type of a parsed snippet;
            // other names need a clr-namespace URI, else the result stays empty.
            if (name.Namespace == DefaultNamespace) {
                switch (name.LocalName) {
                    case "Cursor":
                        @namespace = "System.Windows.Input";
                        break;
                    case "VerticalAlignment":
                    case "HorizontalAlignment":
                    case "Orientation":
                        @namespace = "System.Windows";
                        break;
                    case "ButtonBase":
                        @namespace = "System.Windows.Controls.Primitives";
                        break;
                    default:
                        var defaultNameTypeLoad = PlatformIndependent.C1LoadXaml<object>(string.Format(DefaultNamespaceTypeLoaderTemplate, name.LocalName, DefaultNamespace));
                        if (defaultNameTypeLoad != null) {
                            @namespace = defaultNameTypeLoad.GetType().Namespace;
                        }

                        break;
                }
            } else {
                var match = ClrRegex.Match(name.NamespaceName);
                if (match.Success) {
                    @namespace = match.Groups[1].Value;
                }
            }

            return @namespace;
        }

        public static bool IsTypeLoaded(this string targetType, XDocument doc) {
            XName name = doc.GetName(targetType);
            string namespaceName = name.NamespaceName;

            // Default-namespace names and namespaces cached as successful short-circuit without
            // parsing.
            if (namespaceName == DefaultNamespace || _loadedAssemblies.ContainsKey(namespaceName) && _loadedAssemblies[namespaceName]) {
                return true;
            }
            Type t;
            return TryLoadType(targetType, doc, out t);
        }

        public static bool TryLoadType(string targetType, XDocument doc, out Type type) {
            return TryLoadType(doc.GetName(targetType), out type);
        }

        /// <summary>
        /// Tries to load a type by name...
        /// </summary>
        public static bool TryLoadType(this XName name, out Type type) {
            type = null;
            // Probes unless the namespace is cached as failed, so a namespace that has only failed
            // is never probed again and every type in it returns false.
            if (!_loadedAssemblies.ContainsKey(name.NamespaceName) || _loadedAssemblies[name.NamespaceName]) {
                bool result = true;
                try {
                    type = PlatformIndependent.C1LoadXaml<object>("<" + name.LocalName + " xmlns=\"" + name.NamespaceName + "\"/>").GetType();
                } catch (XamlParseException) {
                    result = false;
                }
                // Success is sticky: loading A from a namespace and then failing on B leaves the
                // entry true.
                _loadedAssemblies[name.NamespaceName] = (result || (_loadedAssemblies.ContainsKey(name.NamespaceName) && _loadedAssemblies[name.NamespaceName]));
                return result;
            }
            return false;
        }

        /// <summary>
        /// Keys are chosen in order x:Key, x:Name, then the Type loaded from TargetType, so the key
        /// is a string or a Type.
        /// </summary>
        public static bool TryGetUniqueKey(this XDocument motherDocument, XElement element, out Object key) {
            if (element.HasKey()) {
                key = element.Key();
                return true;
            } 
            Type t;
            if (element.HasTargetType() && TryLoadType(element.TargetType(), motherDocument, out t)) {
                key = t;
                return true;
            }
            key = null;
            return false;
        }

        #endregion
    }
}
