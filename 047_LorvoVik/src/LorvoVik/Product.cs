/*
 * Describes one product built from an XML node. Load copies the node's "container" attribute and
 * child elements into a new Product, giving it file groups, readmes, a platform parsed from its
 * prefix and a prodinfo file name. It returns null to drop the product in test mode, under
 * inactive platform filters, or when required data is missing. LoadFromProdInfo fetches a separate
 * prodinfo document, finds the product's node and passes it to Load. The install state comes from
 * the groups' local main files, which are compared with AvailableBuild and AvailableLicensedBuild;
 * the resulting flags count only once AvailableBuildChecked is true.
 */
using System.Windows.Forms;
using System;
using System.Collections.Generic;
using System.Xml;
using System.IO;

namespace LorvoVik
{
	public class Product : ProductBase
	{
		public string ProdInfo { get; private set; }
		public Studio Studio { get; private set; }
		public PlatformEnum Platform { get; private set; }
		public int PlatformVersion { get; private set; }
		public string BaseProductPrefix { get; private set; }
        public string ContainerPrefix { get; private set; }
        /// <summary>
        /// The prefix used for downloads, chosen in this order: base prefix, then container prefix,
        /// then the product's own prefix. For example, an empty base and a container of "x" give
        /// "x".
        /// </summary>
        public string DropPrefix
        {
            get { return (!string.IsNullOrEmpty(BaseProductPrefix)) ? BaseProductPrefix : ((!string.IsNullOrEmpty(ContainerPrefix)) ? ContainerPrefix : Prefix); }
        }
        public string DownloadedDropZip { get; set; }
        /// <summary>
        /// Returns this product when it is its own drop source; otherwise looks up the product
        /// whose prefix equals DropPrefix.
        /// </summary>
        public Product DropProduct
        {
            get
            {
                if (Prefix == DropPrefix)
                {
                    return this;
                }
                return UpdateEngine.Products.FindByPrefix(DropPrefix);
            }
        }
		public Build AvailableBuild { get; set; }
        public Build AvailableLicensedBuild { get; set; }
        public bool AvailableBuildChecked { get; set; }
        
		public bool UpdateVersionPending { get; set; }
		public bool UpdatePending { get; set; }
		public UpdateType PendingUpdateType { get; set; }

		public ProductItemGroups Groups { get; private set; }
		public List<Product> DependentProducts { get; private set; }
		public List<Product> DependsOnProducts { get; private set; }
        public List<ReadmeFile> Readmes { get; private set; }

		public Product()
		{
			Guid = Guid.Empty;
			Groups = new ProductItemGroups();
			DependentProducts = new List<Product>();
			DependsOnProducts = new List<Product>();
            Readmes = new List<ReadmeFile>();
		}

        /// <summary>
        /// The collection initializer adds to the Readmes list created by the constructor rather
        /// than replacing it.
        /// </summary>
        public static Product NewElveRa()
        {
            return new Product { Prefix = "elvera2", Name = Strings.ElveRaLongName, Readmes = { new ReadmeFile("readme.txt") } };
        }

		/// <summary>
		/// The main group is whatever sits at index 0. The setter inserts and does not replace, so
		/// an earlier main group moves to index 1 and stays in Groups.
		/// </summary>
		public ProductItemGroup GroupMain
		{
			get { return Groups.Count == 0 ? null : Groups[0]; }

			set
			{
				Groups.Insert(0, value);
				value.SetAsMain();
			}
		}

        public bool Installed { get { return Groups.Exists(g => g.LocalMainFiles.Count > 0); } }
        public Build InstalledBuild { get { return FindOldestInstalledBuild(); } }
        public string MainFileName
        {
            get
            {
                // Takes the first group that has local main files, then that group's first file,
                // or an empty string when nothing is installed.
                ProductItemGroup found = Groups.Find(g => g.LocalMainFiles.Count > 0);
                return (found != null) ? found.LocalMainFiles[0] : string.Empty;
            }
        }
        public bool IsNewAvailable
        {
            // InstalledBuild is the oldest installed build, so this is true if any installed copy
            // ranks below the available build.
            get { return AvailableBuildChecked && Build.Compare(InstalledBuild, AvailableBuild) < 0; }
        }
        public bool IsLicenseRenewalRequired
        {
            // True when the installed build differs from the available one and the licensed build
            // ranks below the available build.
            get { return AvailableBuildChecked && Build.Compare(InstalledBuild, AvailableBuild) != 0 && Build.Compare(AvailableLicensedBuild, AvailableBuild) < 0; }
        }
        public bool IsLicensedAvailable
        {
            // Like IsLicenseRenewalRequired, but also needs a licensed build that is present and
            // different from the installed build.
            get { return AvailableBuildChecked && AvailableLicensedBuild != null && Build.Compare(InstalledBuild, AvailableLicensedBuild) != 0 && Build.Compare(AvailableLicensedBuild, AvailableBuild) < 0; }
        }

		/// <summary>
		/// The studio and product index and count parameters are used only to compute the progress
		/// percentage.
		/// </summary>
		public static Product Load(XmlNode node, bool loadProdInfo, Studio studio, int studioIdx, int studioCount, int productIdx, int productCount, ProgressDialog pd)
		{
			Product p = new Product();
			p.Prefix = node.Name;
            if (UpdateEngine.CommandLine.TestMode && !UpdateEngine.CommandLine.LoadAllProducts && p.Prefix != UpdateEngine.CommandLine.TestProductPrefix)
            {
                return null;
            }
			String prodInfo = null;
            // Only the "container" attribute is read, and its name is matched case-insensitively.
            foreach (XmlAttribute attr in node.Attributes)
            {
                switch (attr.Name.ToLower())
                {
                    case "container":
                        p.ContainerPrefix = attr.Value;
                        break;
                }
            }
			// A node with a direct "filemain" child is itself loaded as the main group.
			// ContainerPrefix is already set here, so the group gets the container's drop prefix.
			ProductItemGroup group = (Utils.FindElement(node.ChildNodes, "filemain") != null) ?
				ProductItemGroup.Load(node, p.DropPrefix) : null;
            if (group != null)
            {
                p.GroupMain = group;
            }
			foreach (XmlNode n in node.ChildNodes)
			{
				if (n.NodeType == XmlNodeType.Element)
				{
					switch (n.Name.ToLower())
					{
                        case "containerxxx":
						case "prodinfo":
							if (loadProdInfo)
							{
								prodInfo = n.InnerText;
							}
							break;
						case "name":
							p.Name = n.InnerText;
                            // Integer percentage, for example: 3 studios give single 33, and
                            // studioIdx 1 gives per 33; 4 products give single 8, and productIdx 2
                            // brings per to 49. studioCount and productCount must be nonzero.
                            int single = 100 / studioCount;
                            int per = studioIdx * single;
                            single /= productCount;
                            per += productIdx * single;
                            pd.LogTopText(string.Format(Strings.LoadProgress.ProcessingXDone, studio.Name, per), false);
                            pd.LogBottomText(string.Format(Strings.LoadProgress.UpdatingProdFmt, p.Name), false);
							break;
						case "guid":
							// Guid's constructor throws FormatException on malformed text.
							p.Guid = new Guid(n.InnerText);
							break;
						case "licenses":
							p.AdditionalLicenses = n.InnerText;
							break;
                        case "readme":
                            ReadmeFile r = new ReadmeFile(n.InnerText, (n.Attributes["name"] != null) ? n.Attributes["name"].Value : null);
                            p.Readmes.Add(r);
							break;
						// Clearing loadProdInfo makes later prodinfo elements ignored and skips
						// the default file name below. DropPrefix is read at each group load, so
						// groups parsed before this element use the container or own prefix.
						case "base":
							p.BaseProductPrefix = n.InnerText;
							loadProdInfo = false;
							break;
						case "container":
						case "main":
						case "groupmain":
							// Each main-type element inserts at index 0, so the last one parsed
							// becomes GroupMain.
							ProductItemGroup tgroup = ProductItemGroup.Load(n, p.DropPrefix);
                            if (tgroup != null)
                            {
                                p.GroupMain = tgroup;
                            }
							break;
						case "group":
						// Any unrecognized element name is treated as a group; a null result from
						// ProductItemGroup.Load is skipped.
						default:
							ProductItemGroup prodGroup = ProductItemGroup.Load(n, p.DropPrefix);
							if (prodGroup != null)
							{
								p.Groups.Add(prodGroup);
							}
							break;
					}
				}
			}
			// Default prodinfo name: prefix "abc" gives "abc.xml". It does not apply to the
			// "c1studiolegacy" studio.
			if (loadProdInfo && String.IsNullOrEmpty(prodInfo) && !String.IsNullOrEmpty(p.Prefix) && studio.Prefix != "c1studiolegacy")
			{
				prodInfo = p.Prefix + ".xml";
			}
			p.ProdInfo = prodInfo;
            p.Studio = studio;
            int ver;
            string baseProductName;
            p.Platform = PrefixParser.ParsePrefix(p.Prefix, out ver, out baseProductName);
            p.PlatformVersion = ver;
            if (p.Readmes.Count == 0)
            {
                p.Readmes.Add(new ReadmeFile());
            }
            // This runs before the active-filter check, so a filter for each new platform is
            // registered even when the product itself is then dropped.
            if (!UpdateEngine.ValidPlatformFilters.Exists(pfi => pfi.Match(p)))
            {
                UpdateEngine.ValidPlatformFilters.Add(new PlatformFilter(p.Platform, p.PlatformVersion));
            }
            // The product is active when no filters are active, when one matches, or in test mode.
            bool act = Options.ProgramOptions.Instance.ActivePlatformFilters.Count == 0 || Options.ProgramOptions.Instance.ActivePlatformFilters.Exists(pf => pf.Match(p)) || UpdateEngine.CommandLine.TestMode;
            if (!act)
            {
                return null;
            }
            // A product is kept only if it has a name and either a base prefix or a main group.
            if (p.Name == null || (String.IsNullOrEmpty(p.BaseProductPrefix) && p.GroupMain == null))
            {
                return null;
            }
            
			return p;
		}

		public static Product LoadFromProdInfo(string productPrefix, string containerPrefix, string prodInfoFile, Studio studio, int studioIdx, int studioCount, int productIdx, int productCount, ProgressDialog pd)
		{
            // The download comes from the container when one is given, and from the product's own
            // prefix otherwise.
            string downloadPrefix = (String.IsNullOrEmpty(containerPrefix)) ? productPrefix : containerPrefix;
			string prodInfoStr = UpdateEngine.GetProdInfo(productPrefix, downloadPrefix, prodInfoFile, pd);
			if (!String.IsNullOrEmpty(prodInfoStr))
			{
				try
				{
					XmlDocument doc = new XmlDocument();
					using (StringReader sr = new StringReader(prodInfoStr))
					{
						doc.Load(sr);
						XmlNode node = Utils.FindElement(doc.ChildNodes, productPrefix, true);
						if (node == null)
						{
							throw new Exception(string.Format(Strings.UpdateEngine.Errors.ProdInfoCantFindNodeFmt, productPrefix));
						}
                        // The "container" attribute is injected so that Load sets ContainerPrefix
                        // and groups resolve the container's DropPrefix; an existing attribute
                        // wins.
                        if (!String.IsNullOrEmpty(containerPrefix) && node.Attributes["container"] == null)
                        {
                            XmlAttribute attr = node.Attributes.Append(doc.CreateAttribute("container"));
                            attr.Value = containerPrefix;
                        }
						// Passing false keeps Load from choosing a prodinfo file; ProdInfo is then
						// set to the file just read.
						Product p = Load(node, false, studio, studioIdx, studioCount, productIdx, productCount, pd);
						if (p == null)
						{
							throw new Exception(Strings.UpdateEngine.Errors.BadProdInfo);
						}
						p.ProdInfo = prodInfoFile;
						return p;
					}
				}
				catch (Exception ex)
				{
                    // Parse errors, a missing node and a rejected product all end here as one
                    // warning, and the method returns null.
                    string msg = string.Format(Strings.UpdateEngine.Errors.BadProdInfoFmt, productPrefix, ex.Message);
					MessageForm.Show(pd, MessageForm.Caption.Warning, msg, MessageBoxButtons.OK, MessageBoxIcon.Warning);
				}
			}
			return null;
		}

		/// <summary>
		/// Returns null without a main group. Otherwise it parses every local main file in every
		/// group, skips those with no parsable version and keeps the lowest build.
		/// </summary>
		private Build FindOldestInstalledBuild()
		{
			if (GroupMain == null)
			{
				return null;
			}
			Build b = null;
			foreach (ProductItemGroup g in Groups)
			{
				foreach (string f in g.LocalMainFiles)
				{
					Build b1 = Build.ParseFromFileVersion(f);
					if (b1 != null)
					{
						if (b == null || Build.Compare(b1, b) < 0)
						{
							b = b1;
						}
					}
				}
			}
			return b;
		}
	}
}
