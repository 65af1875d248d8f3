/*
 * Loads each MergedDictionaries entry by its Source and merges it recursively. It also adds
 * derived styles for listed types that lack a style of their own. Output is trimmed to resources
 * painted from styles whose TargetType is loaded. AddInheritedStyles runs from MergedDocument
 * before SortUsedResources, so generated styles go through the same trimming.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;

namespace FennoRa.Theming.Primitives
{
    internal class ThemingSession : MergeSession
    {
        protected override void AddMergedDictionaries(XElement elem)
        {
            // Entries without Source, or whose stream cannot be obtained, are skipped silently;
            // the assembly named in Source completes clr-namespaces in the loaded file.
            foreach (var e in elem.Elements(XName.Get("ResourceDictionary", PresentationNamespace)))
            {
                var source = e.Attribute(XName.Get("Source"));
                if(source != null)
                {
                    var stream = MiscUtils.GetApplicationResourceStream(new Uri(source.Value, UriKind.Relative));
                    if (stream != null)
                    {
                        var assemblyName = (new PackUri(source.Value)).AssemblyName;
                        Add(XDocumentExtensions.Load(stream), source.Value, assemblyName);
                    }
                }
            }
        }

        protected override void AddResourceItem(ResourceItem res)
        {
            base.AddResourceItem(res);
        }

        protected override IEnumerable<XElement> SortUsedResources(XDocument doc)
        {
            // First pass: paint each node whose resource has a TargetType for which IsTypeLoaded
            // holds against the merged document; ToList copies the nodes because the set changes
            // afterwards.
            foreach(GraphNode<ResourceItem> node in _dependencies.Nodes.ToList())
            {
                var resource = node.Value.Resource;
                if(resource.HasTargetType())
                {
                    if (resource.TargetType().IsTypeLoaded(doc))
                        node.Paint();
                }
            }

            // Every node still unpainted is removed, so a resource without TargetType survives
            // only if painting another node reached it.
            foreach (var node in _dependencies.Nodes.Cast<GraphNode<ResourceItem>>()
                .Where(n => !n.IsPainted).ToList())
            {
                _dependencies.Remove(node.Value);
            }

            foreach(var node in _dependencies.Sort())
            {
                var tmp = node.Value as TemporalResourceItem;
                if (tmp == null)
                    yield return node.Value.Resource; 
                else
                    Errors.Add(string.Format("Cannot find {0} referenced by {1} in {2}.", tmp.Key,
                        tmp.ReferencedBy.Key, tmp.ReferencedBy.Source));
            }
        }

        protected override void AddInheritedStyles()
        {
            // Namespace strings built from fixed templates for the type names listed below.
            var prefix = string.Format("clr-namespace:C1.{0};assembly=C1.{0}", "Silverlight");
            var extendedNS = string.Format("clr-namespace:C1.{0}.Extended;assembly=C1.{0}.Extended", "Silverlight");
            var propertyGridNS = string.Format("clr-namespace:C1.{0}.Extended.PropertyGrid;assembly=C1.{0}.Extended", "Silverlight");
            var typesToStyle = new XName[] 
            {
                XName.Get("C1MaskedTextBox", prefix), 
                XName.Get("BoolEditor", propertyGridNS), 
                XName.Get("BrushEditor", propertyGridNS),
                XName.Get("ColorEditor", propertyGridNS),
                XName.Get("ColorPaletteEditor", propertyGridNS),
                XName.Get("EnumEditor", propertyGridNS),
                XName.Get("ImageSourceEditor", propertyGridNS),
                XName.Get("NumericEditor", propertyGridNS),
                XName.Get("StringEditor", propertyGridNS),
                XName.Get("UriEditor", propertyGridNS),
                XName.Get("C1HexColorBox", extendedNS)
            };

            // Types without a style keyed by the type itself get one based on the nearest ancestor
            // that has such a style.
            foreach (var type in LoadTypes(typesToStyle).Concat(C1Theme.InheritedTypes))
            {
                if (!_dependencies.ContainsKey(type))
                {
                    //find the nearest base type defined in the theme
                    var baseType = type.BaseType;
                    while (baseType != null && !_dependencies.ContainsKey(baseType))
                        baseType = baseType.BaseType;

                    if(baseType != null)
                    {
                        //create style by targettype and key
                        if(!_dependencies.ContainsKey(baseType.FullName))
                        {
                            var resourceItem = _dependencies.FindByKey(baseType);
                            resourceItem.Resource.Add(new XAttribute(XDocumentExtensions.KeyAttribute, baseType.FullName));
                            AddResourceItem(new ResourceItem(resourceItem.Resource, resourceItem.Source, baseType.FullName));
                            var baseStyle = new XElement(XName.Get("Style", PresentationNamespace),
                                new XAttribute(resourceItem.Resource.Attribute(XDocumentExtensions.TargetTypeAttribute)), 
                                new XAttribute(XName.Get("BasedOn", PresentationNamespace), "{StaticResource " + baseType.FullName + "}"));
                            AddResourceItem(new ResourceItem(baseStyle, resourceItem.Source, baseType));
                        }

                        //create style for the type explicitly
                        var namespaceName = "clr-namespace:" + type.Namespace + ";assembly=" + type.Assembly.FullName.Split(',')[0];
                        var typeNS = _currentNamespaces.FirstOrDefault(kv => kv.Value == namespaceName);

                        string key;
                        if (string.IsNullOrEmpty(typeNS.Key))
                        {
                            key = GenerateNSKey(typeNS.Key, namespaceName);
                            _currentNamespaces[key] = namespaceName;
                        }
                        else
                            key = typeNS.Key;

                        // E.g. type Fancy under prefix ns2 with ancestor My.Base gets TargetType
                        // "ns2:Fancy" BasedOn "{StaticResource My.Base}"; AddResourceItem turns
                        // that into an edge to the named style.
                        var style = new XElement(XName.Get("Style", PresentationNamespace),
                            new XAttribute(XDocumentExtensions.TargetTypeAttribute, key + ":" + type.Name), 
                            new XAttribute(XName.Get("BasedOn", PresentationNamespace), "{StaticResource " + baseType.FullName + "}"));
                        AddResourceItem(new ResourceItem(style, "Inherited style", type));
                    }
                }
            }
        }

        /// <summary>
        /// Names whose type fails to load are skipped.
        /// </summary>
        private IEnumerable<Type> LoadTypes(IEnumerable<XName> names)
        {
            foreach (var name in names)
            {
                Type type;
                if (name.TryLoadType(out type))
                    yield return type;
            }
        }
    }
}
