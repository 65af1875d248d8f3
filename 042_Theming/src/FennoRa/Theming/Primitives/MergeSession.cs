/*
 * Merges several XAML resource dictionaries into one. Each Add call rewrites a document's
 * namespace prefixes into a shared session map and collects its mc:Ignorable prefixes. It also
 * stores each top-level element that cleans and has a unique key in a dependency graph, and passes
 * MergedDictionaries sections to the subclass. StaticResource and DynamicResource references
 * become graph edges, with placeholder items for names not yet seen. Reading MergedDocument runs
 * the inherited-style hook, declares all session prefixes on a fresh ResourceDictionary root and
 * appends resources in SortUsedResources order. Problems are gathered as strings in Errors rather
 * than thrown.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace FennoRa.Theming.Primitives
{
    internal abstract class MergeSession
    {
        private const string MarkupCompatibility = "http://schemas.openxmlformats.org/markup-compatibility/2006";
        protected const string PresentationNamespace = "http://schemas.microsoft.com/winfx/2006/xaml/presentation";

        /// <summary>
        /// Resources indexed by key; an edge from A to B means A's attributes reference B by name.
        /// </summary>
        protected ResourcesGraph _dependencies = new ResourcesGraph();
        /// <summary>
        /// Gate for reference scanning: the value must start with '{' and contain StaticResource or
        /// DynamicResource followed by a space, so plain text mentioning those words is ignored.
        /// </summary>
        protected static readonly Regex staticResourceRegex = new Regex(@"^{.*(StaticResource|DynamicResource) (?<resName>[^}]*)");
        /// <summary>
        /// Unanchored, so each reference nested in one markup extension is found; e.g. "{Binding X,
        /// Source={StaticResource Bar}}" yields "Bar", the name running up to the next '}'.
        /// </summary>
        private static readonly Regex resourceReferenceRegex = new Regex(@"(StaticResource|DynamicResource) (?<resName>[^}]*)");
        /// <summary>
        /// Session-wide prefix-to-namespace map; every prefix added here is declared on the merged
        /// root.
        /// </summary>
        protected Dictionary<string, XNamespace> _currentNamespaces = new Dictionary<string, XNamespace>();
        /// <summary>
        /// Distinct mc:Ignorable prefixes in first-seen order.
        /// </summary>
        private List<string> _ignorableNamespaces = new List<string>();

        public MergeSession()
        {
            Errors = new List<string>();
        }

        public List<string> Errors { get; private set; }

        public ResourcesGraph Dependencies 
        {
            get
            {
                return _dependencies;
            }
        }

        public void Add(XDocument doc, string docName, string assemblyName)
        {
            var ns = doc.GetNamespaces();
            foreach(var kv in ns)
            {
                var cns = CleanNamespace(kv.Value, assemblyName);
                doc.AddNamespace(kv.Key, cns.NamespaceName);
                // A prefix is kept when the session lacks it or already binds it to the same
                // namespace; on a clash the document also gets a fresh prefix, e.g. "local" bound
                // elsewhere becomes "ns1" or the next free nsN.
                if(!_currentNamespaces.ContainsKey(kv.Key) || _currentNamespaces[kv.Key] != cns)
                {
                    var newKey = GenerateNSKey(kv.Key, cns);
                    doc.AddNamespace(newKey, cns.NamespaceName);
                    _currentNamespaces[newKey] = cns;
                }
            }

            var ignorable = doc.Root.Attribute(XName.Get("Ignorable", MarkupCompatibility));
            if(ignorable != null)
            {
                var ignorables = ignorable.Value;
                // Split on single spaces; a prefix ignored by several documents is stored once.
                foreach(var name in ignorables.Split(' '))
                {
                    if(!_ignorableNamespaces.Contains(name))
                        _ignorableNamespaces.Add(name);
                }
            }

            // Only direct children of the root are visited; MergedDictionaries sections go to the
            // subclass, everything else is treated as a resource.
            foreach(var summary in doc.Root.Elements())
            {
                if(summary.Name.LocalName == "ResourceDictionary.MergedDictionaries")
                {
                    AddMergedDictionaries(summary);
                }
                else
                {
                    AddElement(summary, docName, assemblyName);
                }
            }     
        }

        private void AddElement(XElement elem, string location, string assemblyName)
        {
            var summary = CleanElement(elem, assemblyName);
            // Null means a TargetType prefix the source document does not declare; children are
            // stripped from the copy so the error shows only the start tag and attributes.
            if(summary == null)
            {
                var e = new XElement(elem);
                e.RemoveNodes();
                Errors.Add("Invalid element " + e + " in " + location);
                return;
            }

            ResourceItem res = null;
            object key;
            // Elements without a unique key are dropped without an error. The key is read from the
            // element as its document declares it (the copy's TargetType carries session prefixes).
            if (elem.Document.TryGetUniqueKey(elem, out key))
                res = new ResourceItem(summary, location, key);
            else
                return;

            AddResourceItem(res);
        }

        protected virtual void AddResourceItem(ResourceItem res)
        {
            // Same key again: the later resource overrides the earlier one. The node is kept and
            // only its value swapped, so edges into it, including ones made for a placeholder, now
            // lead to the real resource.
            if(_dependencies.ContainsKey(res.Key))
            {
                if(res.Resource.HasTargetType())
                {
                    var original = _dependencies.FindByKey(res.Key).Resource;
                    if (original.HasTargetType() && original.TargetType() != res.Resource.TargetType())
                        Errors.Add(string.Format("TargetType of the overriding resource is different from the original one ({0} != {1}), for resource {2} in {3}",
                            original.TargetType(), res.Resource.TargetType(), res.Key, res.Source));
                }
                _dependencies.UpdateNode(res);
            }
            else
                _dependencies.AddNode(res);
                    
            foreach (var element in res.Resource.DescendantsAndSelf())
            {
                foreach (var attribute in element.Attributes())
                {
                    var match = staticResourceRegex.Match(attribute.Value);
                    if (match.Success)
                    foreach (Match reference in resourceReferenceRegex.Matches(attribute.Value))
                    {
                        var resName = reference.Groups["resName"].Value.Trim();
                        bool localFound = false;
                        // A keyed element earlier in document order inside the same resource, such
                        // as a brush in the style's own Resources, satisfies the reference locally
                        // and adds no edge.
                        foreach (XElement n in res.Resource.DescendantNodesAndSelf().Where(x => x is XElement && x.IsBefore(element)))
                        {
                            if (n.HasKey() && n.Key() == resName)
                            {
                                localFound = true;
                                break;
                            }
                        }
                        if (!localFound)
                        {
                            ResourceItem refRes;
                            if (_dependencies.ContainsKey(resName))
                                refRes = _dependencies.FindByKey(resName);
                            else
                            {
                                // Unknown name: a placeholder remembers the referrer; if a
                                // resource with that key is added later it replaces the
                                // placeholder, otherwise SortUsedResources reports it.
                                refRes = new TemporalResourceItem(resName, res);
                                _dependencies.AddNode(refRes);
                            }
                            _dependencies.AddDirectedEdge(res, refRes);
                        }
                    }
                } 
            }
        }

        protected abstract void AddMergedDictionaries(XElement elem);

        /// <summary>
        /// Built anew on each read; AddInheritedStyles runs first so the styles and namespaces it
        /// adds are included.
        /// </summary>
        public XDocument MergedDocument
        {
            get
            {                
                XDocument doc = NewResourceDictionaryDocument();
                AddInheritedStyles();

                foreach(var cns in _currentNamespaces)
                {
                    doc.AddNamespace(cns.Key, cns.Value.NamespaceName);
                }

                if(_ignorableNamespaces.Count > 0)
                {
                    var ignorables = _ignorableNamespaces[0];
                    foreach (var name in _ignorableNamespaces.Skip(1))
                    {
                        ignorables += " " + name;
                    }
                    doc.Root.Add(new XAttribute(XNamespace.Get(MarkupCompatibility) + "Ignorable", ignorables));
                }
                foreach (var res in SortUsedResources(doc))
                {
                    doc.Root.Add(res);
                }
                return doc;
            }
        }
        private static XDocument NewResourceDictionaryDocument()
        {
            return new XDocument(
                new XElement(XName.Get("ResourceDictionary", PresentationNamespace))
            );
        }

        /// <summary>
        /// Works on a copy and returns it. Elements in the source's default namespace move to the
        /// presentation namespace, others to their cleaned one. Attributes whose namespace changes
        /// are removed and re-added; ToList is needed because the collection is modified in the
        /// loop.
        /// </summary>
        private XElement CleanElement(XElement element, string assemblyName)
        {
            var defaultNamespace = element.GetDefaultNamespace();
            var newElement = new XElement(element);
            foreach (var e in newElement.DescendantsAndSelf())
            {
                e.Name = XName.Get(e.Name.LocalName, e.Name.Namespace == defaultNamespace ? PresentationNamespace : CleanNamespace(e.Name.Namespace, assemblyName).NamespaceName);
                foreach(var a in e.Attributes().ToList())
                {
                    var cns = CleanNamespace(a.Name.Namespace, assemblyName);
                    if(cns != a.Name.Namespace)
                    {
                        e.SetAttributeValue(a.Name, null);
                        e.SetAttributeValue(cns + a.Name.LocalName, a.Value);
                    }
                }

                foreach(var a in e.Attributes())
                {
                    if(a.Name.LocalName == "TargetType")
                    {
                        // A prefixed TargetType is remapped to the session prefix bound to the
                        // same namespace, e.g. "local:Fancy" becomes "ns1:Fancy"; unprefixed
                        // values stay as they are.
                        var valueSplit = a.Value.Trim().Split(':');
                        if (valueSplit.Length == 2) // has prefix
                        {
                            XNamespace targetNamespace;
                            if (!element.Document.GetNamespaces().TryGetValue(valueSplit[0], out targetNamespace))
                                return null;

                            var replacementName = _currentNamespaces.Where(n => n.Value == targetNamespace).ToList();
                            if (replacementName.Count > 0)
                            {
                                var replacement = replacementName[0].Key;
                                a.Value = replacement + ":" + valueSplit[1];
                            } 
                            else
                            {
                                // No session prefix matches: the error is recorded, but the
                                // element is still returned with its original value.
                                object key;
                                element.Document.TryGetUniqueKey(element, out key);
                                Errors.Add(string.Format("Cannot find namespace {0}:{1} referenced in {2}", valueSplit[0], valueSplit[1], key));
                            }
                        }

                    }
                }
            }
            return newElement;
        }

        protected virtual XNamespace CleanNamespace(XNamespace ns, string assemblyName)
        {
            // E.g. "clr-namespace:My.Controls" with assembly "MyLib" becomes
            // "clr-namespace:My.Controls;assembly=MyLib"; other namespaces are returned unchanged.
            if(ns.NamespaceName.Contains("clr-namespace:") && !ns.NamespaceName.Contains(";assembly="))
                return XNamespace.Get(ns.NamespaceName + ";assembly=" + assemblyName);
            return ns;
        }

        /// <summary>
        /// The presentation namespace always gets the empty default prefix; otherwise a free
        /// preferred prefix is used, else the first unused of ns1, ns2, and so on.
        /// </summary>
        protected string GenerateNSKey(string preferredKey, XNamespace ns)
        {
            if (ns == PresentationNamespace)
                return "";
            if (!string.IsNullOrEmpty(preferredKey) && !_currentNamespaces.ContainsKey(preferredKey))
                return preferredKey;
            int i = 1;
            while (_currentNamespaces.ContainsKey("ns" + i))
                i++;
            return "ns" + i;
        }

        /// <summary>
        /// Placeholders never replaced by a real resource are not emitted; each becomes an error
        /// naming the missing key and its first referrer.
        /// </summary>
        protected virtual IEnumerable<XElement> SortUsedResources(XDocument doc)
        {
            foreach (var node in _dependencies.Sort())
            {
                var tmp = node.Value as TemporalResourceItem;
                if(tmp == null)
                    yield return node.Value.Resource;
                else
                    Errors.Add(string.Format("Cannot find {0} referenced by {1} in {2}.", tmp.Key, 
                        tmp.ReferencedBy.Key, tmp.ReferencedBy.Source));
            }
        }

        protected virtual void AddInheritedStyles()
        {

        }
    }
}
