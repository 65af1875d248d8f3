using System;
using System.Collections;
using System.Diagnostics;
using System.IO;

namespace LorvoVik
{
	/// <summary>
	/// A studio or a product of ElveRa's product list. A studio's Studio is "studios"; a
	/// product's Studio is the prefix of its studio. Installed products have an InstDir (ending in
	/// a separator) whose bin folder holds their files.
	/// </summary>
	public class C1Product
	{
		private string _instDir = "";
		private C1Build _build = C1Build.None;
		private C1Build _latestBuild = C1Build.None;
		private string _updateUrl = "";
		private string _updateDate = "";

		public C1Product(string prefix, string name, string shortName, string studio, string mainFile, string[] depFiles)
		{
			Prefix = prefix;
			Name = name;
			ShortName = shortName;
			Studio = studio;
			MainFile = mainFile;
			DepFiles = depFiles;
		}

		public string Prefix { get; private set; }
		public string Name { get; private set; }
		public string ShortName { get; private set; }
		public string Studio { get; private set; }
		public string MainFile { get; private set; }
		public string[] DepFiles { get; private set; }

		/// <summary>
		/// For a studio: its install folder under Program Files, searched before the user's
		/// locations.
		/// </summary>
		public string DefaultDir { get; set; }

		public string InstDir
		{
			get { return _instDir; }
			set { _instDir = value == null ? "" : value; }
		}

		public C1Build Build
		{
			get { return _build; }
			set { _build = value; }
		}

		/// <summary>
		/// The newest build the update service offers; None until checked.
		/// </summary>
		public C1Build LatestBuild
		{
			get { return _latestBuild; }
			set { _latestBuild = value; }
		}

		public string UpdateUrl
		{
			get { return _updateUrl; }
			set { _updateUrl = value; }
		}

		/// <summary>
		/// When the product was last updated in this session; empty when it was not.
		/// </summary>
		public string UpdateDate
		{
			get { return _updateDate; }
			set { _updateDate = value; }
		}

		/// <summary>
		/// Whether the product's main file is in the global assembly cache.
		/// </summary>
		public bool Gac { get; set; }

		public bool Installed
		{
			get { return _instDir != ""; }
		}

		public bool Updatable
		{
			get { return Installed && _latestBuild.Major > 0 && _latestBuild.CompareTo(_build) > 0; }
		}

		public bool LatestInstalled
		{
			get { return Installed && _latestBuild.Major > 0 && _latestBuild.CompareTo(_build) <= 0; }
		}

		/// <summary>
		/// The folder of the product's files.
		/// </summary>
		public string BinDir
		{
			get { return Path.Combine(_instDir, "bin"); }
		}
	}

	/// <summary>
	/// A four-part build number such as 2.0.20053.123, whose third part is the year and quarter of
	/// the release.
	/// </summary>
	public class C1Build : IComparable
	{
		public static readonly C1Build None = new C1Build(0, 0, 0, 0);

		public C1Build(int major, int minor, int build, int revision)
		{
			Major = major;
			Minor = minor;
			Build = build;
			Revision = revision;
		}

		public int Major { get; private set; }
		public int Minor { get; private set; }
		public int Build { get; private set; }
		public int Revision { get; private set; }

		/// <summary>
		/// Reads "2.0.20053.123"; missing parts are 0, and text that is no build number gives None.
		/// </summary>
		public static C1Build Parse(string text)
		{
			int[] parts = new int[4];
			string[] items = (text == null ? "" : text).Split('.');
			for (int i = 0; i < items.Length && i < 4; i++)
			{
				if (!int.TryParse(items[i], out parts[i]))
					return None;
			}
			return new C1Build(parts[0], parts[1], parts[2], parts[3]);
		}

		/// <summary>
		/// The build of a drop from its file name, which ends in "_" and the build number, as in
		/// ".../c1flexgrid2_2.0.20053.123.zip".
		/// </summary>
		public static C1Build FromUrl(string url)
		{
			string name = Path.GetFileNameWithoutExtension(url);
			return Parse(name.Substring(name.LastIndexOf('_') + 1));
		}

		/// <summary>
		/// The file version of an assembly or program; None when the file has none.
		/// </summary>
		public static C1Build FromFile(string fileName)
		{
			FileVersionInfo info = FileVersionInfo.GetVersionInfo(fileName);
			return new C1Build(info.FileMajorPart, info.FileMinorPart, info.FileBuildPart, info.FilePrivatePart);
		}

		public string toVerString()
		{
			return string.Format("{0}.{1}.{2}.{3}", Major, Minor, Build, Revision);
		}

		public override string ToString()
		{
			return toVerString();
		}

		public int CompareTo(object obj)
		{
			C1Build other = (C1Build)obj;
			int[] a = { Major, Minor, Build, Revision };
			int[] b = { other.Major, other.Minor, other.Build, other.Revision };
			for (int i = 0; i < 4; i++)
			{
				if (a[i] != b[i])
					return a[i].CompareTo(b[i]);
			}
			return 0;
		}
	}

	/// <summary>
	/// The studios and products in the order of the product list, each studio before its products;
	/// looked up by prefix.
	/// </summary>
	public class C1ProductList : IEnumerable
	{
		private readonly ArrayList _list = new ArrayList();
		private readonly Hashtable _byPrefix = new Hashtable();

		public void Add(C1Product product)
		{
			_list.Add(product);
			_byPrefix[product.Prefix] = product;
		}

		/// <summary>
		/// The studio or product with that prefix; null when there is none.
		/// </summary>
		public C1Product this[string prefix]
		{
			get { return prefix == null ? null : (C1Product)_byPrefix[prefix]; }
		}

		public IEnumerator GetEnumerator()
		{
			return _list.GetEnumerator();
		}
	}
}
