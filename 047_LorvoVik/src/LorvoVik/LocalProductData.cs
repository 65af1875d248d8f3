using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Forms;
using System.Xml;
#if SILENT_UPD
using C1.C1Preview;
#endif


namespace LorvoVik
{
	public class ProductItems : List<ProductItem>
	{
	}

	public class ProductItemGroup
	{
		public string Name
		{
			get;
			private set;
		}

		public ProductItem Main
		{
			get
			{
				if (Items.Count == 0 || Items[0].Type != ProductItemType.Directory)
					return null;
				return Items[0];
			}
		}

        public int PlatformVersion { get; private set; }

        public List<int> UpdatePlatformVersions { get; private set; }

        public string MainRelativePath { get; private set; }

        public List<string> AdditionalSearchDirs { get; private set; }
        
        public ProductItems Items { get; private set; }
		public List<string> LocalMainFiles { get; private set; }

		public ProductItemGroup()
		{
			Items = new ProductItems();
			LocalMainFiles = new List<string>();

			PlatformVersion = 0;
		}

        public void SetAsMain()
        {
            Name = "Main";
        }

        public static ProductItemGroup Load(XmlNode node, string dropPrefix)
		{
			var g = new ProductItemGroup() { Name = node.Name };

			if (node.Attributes != null)
				foreach (XmlAttribute xa in node.Attributes)
					switch (xa.Name.ToLower())
					{
						case "name": g.Name = xa.Value; break;
                        case "path": g.MainRelativePath = xa.Value; break;
                        case "platformversion":
                            {
                                int platformVer;
                                if (int.TryParse(xa.Value, out platformVer))
                                    g.PlatformVersion = platformVer;
                            }
							break;
                        case "updateplatformversions":
                            g.UpdatePlatformVersions = Utils.TryParseListOfInt(xa.Value); 
                            break;
					}

			foreach (XmlNode c in node.ChildNodes)
				if (c.NodeType == XmlNodeType.Element)
				{
					if (c.Name == "searchpath")
					{
						if (g.AdditionalSearchDirs == null)
							g.AdditionalSearchDirs = new List<string>();
						g.AdditionalSearchDirs.Add(MacroHelper.ExpandMacros(c.InnerText));
						continue;
					}

					List<ProductItem> collec;
					ProductItem item = ProductItem.Load(c, dropPrefix, out collec);
					if (collec != null)
						g.Items.AddRange(collec);
					else
					{
						if (item != null)
						{
							if (item.Type == ProductItemType.Directory)
								g.Items.Insert(0, item);
							else
								g.Items.Add(item);
						}
					}
				}

			// if we have more directories then "main" directory is the one that has the same zip path as the first one
			if (g.Items.Count > 0)
			{
				if (g.Items[0].Type == ProductItemType.Directory)
				{
					var index = g.Items.FindIndex(1, (pi) => StringComparer.OrdinalIgnoreCase.Equals(pi.ZipPath, g.Items[0].ZipPath));
					if (index != -1)
						g.Items.RemoveAt(index);
				}
				else
				{
					if (g.Items[0].Type == ProductItemType.File)
						g.Items[0].SetAsFileMain();
				}
			}
			return g.Main != null ? g : null;
		}
	}

	public class ProductItemGroups : List<ProductItemGroup>
	{
	}

}
