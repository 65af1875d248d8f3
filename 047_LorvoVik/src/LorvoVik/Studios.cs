/*
 * Reads studios and their products from XML and keeps them in a list. Studio.Load fills a new
 * Studio from the child elements of the studio's node. It keeps the studio only when a name was
 * found, then takes its prefix from the element name, registers it with UpdateEngine and loads the
 * products found under the element of the same name in c1node. Studios offers lookup by prefix,
 * ignoring case, and sorting by name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace LorvoVik
{
    public class Studio : ProductBase
    {
        private Products _products = new Products();
        
        public Studio()
        {
        }

        public Products Products
        {
            get
            {
                return _products;
            }
        }

        /// <summary>
        /// Returns nothing; the studio reaches the rest of the program only through
        /// UpdateEngine.AddStudio. studiosNode is used only for its child count, the total for
        /// progress reporting.
        /// </summary>
        public static void Load(XmlNode c1node, XmlNode studiosNode, XmlNode studioNode, bool loadProdInfos, ProgressDialog pd, int studioIdx)
        {
            // create new studio instance
            Studio studio = new Studio();

            // set values from xml
            foreach (XmlNode cnode in studioNode.ChildNodes)
            {
                if (cnode.NodeType == XmlNodeType.Element)
                {
                    // Lowercasing lets "Name" and "NAME" both match; unknown elements are ignored,
                    // and a repeated element overwrites the earlier value.
                    string lower = cnode.Name.ToLower();
                    switch (lower)
                    {
                        case "name":
                            studio.Name = cnode.InnerText;
                            pd.LogTopText(String.Format(Strings.LoadProgress.ProcessingFmt, studio.Name), false);
                            break;
                        case "guid":
                            // new Guid throws FormatException on malformed text, and nothing here
                            // catches it.
                            studio.Guid = new Guid(cnode.InnerText);
                            break;
                        case "licenses":
                            studio.AdditionalLicenses = cnode.InnerText;
                            break;
                    }
                }
            }

            // if we got a name, add it
            if (studio.Name != null)
            {
                // apply remaining props
                studio.Prefix = studioNode.Name;

                // register last
                UpdateEngine.AddStudio(studio);

                // process products nodes...
                var gxnode = Utils.FindElement(c1node.ChildNodes, studioNode.Name);
                // With no matching element, the studio stays registered with an empty product
                // list.
                if (gxnode != null)
                {
                    Products.Load(studio, studio.Products, gxnode, loadProdInfos, pd, studioIdx, studiosNode.ChildNodes.Count);
                }
            }
        }
    }

    public class Studios : List<Studio>
    {
        /// <summary>
        /// Returns the first studio whose prefix matches, ignoring case, or null.
        /// </summary>
        public Studio Find(string prefix)
        {
            foreach (Studio studio in this)
                if (string.Compare(studio.Prefix, prefix, true) == 0)
                    return studio;
            return null;
        }

        public void SortAlpha()
        {
            Sort(s_Comparer);
        }

        static Comparer s_Comparer = new Comparer();
        internal class Comparer : IComparer<Studio>
        {
            int IComparer<Studio>.Compare(Studio x, Studio y)
            {
                // Every studio in the list needs a non-null Name; Load only registers studios that
                // have one.
                return string.Compare(x.Name.ToLower(), y.Name.ToLower());
            }
        }
    }
}
