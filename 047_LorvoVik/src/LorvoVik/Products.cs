/*
 * Holds a studio's products as a list. Load walks the element children of a studio's XML node,
 * builds each product with progress reporting, and registers it with UpdateEngine as well as
 * adding it here. In test mode it can also add one product named on the command line, then it
 * sorts the list by name. The remaining members find a product by prefix, clear update flags and
 * check for installed products.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;

namespace LorvoVik
{
    public class Products : List<Product>
    {
        public static void Load(Studio studio, Products products, XmlNode node, bool loadProdInfos, ProgressDialog pd, int studioIdx, int studioCount)
        {
            // Only element children advance this index, but the total passed to Product.Load is
            // the full child count, including comments and whitespace; with three elements and two
            // comments, the index runs 0 to 2 against a total of 5.
            int currNode = 0;
            foreach (XmlNode gnode in node.ChildNodes)
            {
                if (gnode.NodeType == XmlNodeType.Element)
                {
                    // Product.Load can return null, and a skipped product still advances currNode.
                    Product prod = Product.Load(gnode, loadProdInfos, studio, studioIdx, studioCount, currNode, node.ChildNodes.Count, pd);
                    if (prod != null)
                    {
                        // add it to this instance
                        UpdateEngine.AddProduct(prod);
                        products.Add(prod);
                    }
                    currNode++;
                }
            }

            // support products being added via command-line for testing purposes...

            if (UpdateEngine.CommandLine.TestMode &&
                // for the appropriate studio
                studio.Prefix == UpdateEngine.CommandLine.TestStudioPrefix &&
                products.FindByPrefix(UpdateEngine.CommandLine.TestProductPrefix) == null)
            {
                // determine which file name to use
                string prodInfoFileName = UpdateEngine.CommandLine.TestProdInfoPath;
                // An empty test path falls back to the test prefix plus ".xml", so prefix "abc"
                // gives "abc.xml"; when both are empty, the path stays as it was given.
                if (string.IsNullOrEmpty(UpdateEngine.CommandLine.TestProdInfoPath) &&
                    !string.IsNullOrEmpty(UpdateEngine.CommandLine.TestProductPrefix))
                {
                    prodInfoFileName = UpdateEngine.CommandLine.TestProductPrefix + ".xml";
                }

                // now try to load it...
                Product prod = Product.LoadFromProdInfo(
                    UpdateEngine.CommandLine.TestProductPrefix, UpdateEngine.CommandLine.TestProductPrefix,
                    prodInfoFileName, studio, studioIdx, studioCount, 0, 1, pd);
                if (prod != null)
                {
                    products.Add(prod);
                    UpdateEngine.AddProduct(prod);
                }
            }

            // put products list in alpha order by name...

            products.SortAlpha();
        }

        /// <summary>
        /// Returns the first product whose prefix matches, ignoring case, or null when none match.
        /// </summary>
        public Product FindByPrefix(string prefix)
        {
            foreach (Product product in this)
                if (string.Compare(product.Prefix, prefix, true) == 0)
                    return product;
            return null;
        }

        /// <summary>
        /// Clears both pending update flags on every product in the list.
        /// </summary>
        public void ResetPending()
        {
            foreach (Product prod in this)
            {
                prod.UpdateVersionPending = false;
                prod.UpdatePending = false;
            }
        }

        //--------------------------------------------------------------------------
        #region ** sorting

        public void SortAlpha()
        {
            Sort(s_Comparer);
        }

        static Comparer s_Comparer = new Comparer();
        internal class Comparer : IComparer<Product>
        {
            int IComparer<Product>.Compare(Product x, Product y)
            {
                // Names are lowercased and then compared with the current culture, so every
                // product must have a non-null Name or the sort throws.
                return string.Compare(x.Name.ToLower(), y.Name.ToLower());
            }
        }

        #endregion

        /// <summary>
        /// Stops at the first installed product; an empty list gives false.
        /// </summary>
        public bool HasInstalled()
        {
            foreach (Product prod in this)
                if (prod.Installed)
                    return true;
            return false;
        }
    }
}
