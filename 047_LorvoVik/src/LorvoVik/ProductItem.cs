#region Imports

using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Xml;
using System.IO;

#endregion //Imports

namespace LorvoVik
{
	/// <summary>
	/// Represents ProductItem element of Product element, as defined in product description XML.
	/// </summary>
	public class ProductItem
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="ProductItem"/> class.
		/// </summary>
		public ProductItem()
		{
			// set the defaults
			this.GacInstallMode = GacInstallModeEnum.Update;
			// Attributes parsed in Load override these defaults.
			this.PlatformVersion = 0;
		}

		/// <summary>
		/// Gets the path of item in ZIP.
		/// </summary>
		public string ZipPath { get; private set; }

		/// <summary>
		/// Gets the type of item.
		/// </summary>
		public ProductItemType Type { get; private set; }

		/// <summary>
		/// Gets the path (relative to product folder) of item.
		/// </summary>
		public string Path { get; private set; }

		/// <summary>
		/// Gets the mode in which a DLL should be GACutil installed.
		/// Files that are not DLLs are never installed to the GAC.
		/// </summary>
		public GacInstallModeEnum GacInstallMode { get; private set; }

		/// <summary>
		/// Gets the (lower case) name of the item this item depends on.
		/// </summary>
		public string DependsOn { get; private set; }

		/// <summary>
		/// Gets a value indicating whether the file should be removed (marked as obsolete).
		/// </summary>
		public bool Obsolete { get; private set; }

		/// <summary>
		/// Gets the platform version associated with the item.
		/// </summary>
		public int PlatformVersion { get; private set; }

		/// <summary>
		/// Clones this instance.
		/// </summary>
		/// <returns>The clone.</returns>
		private ProductItem Clone()
		{
			// Each wildcard match gets its own copy, so setting ZipPath or Path on it leaves the
			// template untouched.
			return new ProductItem
			{
					ZipPath = this.ZipPath,
					Type = this.Type,
					Path = this.Path,
					GacInstallMode = this.GacInstallMode,
					DependsOn = this.DependsOn,
					Obsolete = this.Obsolete,
					PlatformVersion = this.PlatformVersion,
			};
		}

		/// <summary>
		/// Helper for validation purposes.
		/// </summary>
		public void SetAsFileMain()
		{
			// Only a non-obsolete 'file' is promoted; otherwise the type stays as it is unless
			// test mode throws.
			if (this.Type == ProductItemType.File && !this.Obsolete)
				this.Type = ProductItemType.FileMain;
			else if (UpdateEngine.CommandLine.TestMode)
				throw new Exception(string.Format("{0}: only a non-obsolete 'file' can be used as default 'filemain'", this.ZipPath));
		}

		/// <summary>
		/// Loads the data from XML node.
		/// If necessary, creates clones to handle wilcard path.
		/// </summary>
		/// <param name="node">The node.</param>
		/// <param name="dropPrefix">The drop prefix.</param>
		/// <param name="clones">The clones - null if there are no wildcards.</param>
		/// <returns>
		/// The loaded item, or null if this is not a valid ProductItem element.
		/// If wildcards are present, null is returned and ALL matching items are returned in clones,
		/// since the original might not point to a valid drop path anymore.
		/// </returns>
		public static ProductItem Load(XmlNode node, string dropPrefix, out List<ProductItem> clones)
		{
			// init out var
			clones = null;

			// we need a value
			if (string.IsNullOrEmpty(node.InnerText))
				return null;

			// check if the name is a valid ProductItemType enum member
			object tmp;
			if (!Utils.TryParseEnum(typeof(ProductItemType), node.Name, out tmp))
				return null;
			ProductItemType type = (ProductItemType)tmp;

			// create the item
			var item = new ProductItem
			{
					ZipPath = node.InnerText,
					Type = type,
			};

			// get attributes
			bool recurse = true;
			if (node.Attributes != null)
				foreach (XmlAttribute att in node.Attributes)
					switch (att.Name.ToLower())
					{
						// path
						case "path":
							if (type == ProductItemType.FileMain)
							{
								if (UpdateEngine.CommandLine.TestMode)
									throw new Exception(string.Format("{0}: 'filemain' cannot contain 'path' attribute'", item.ZipPath));
								// A 'filemain' with 'path' discards the whole item, whatever its
								// other attributes.
								return null;
							}
							else
								item.Path = att.Value;
							break;

						// install dlls to gac
						case "gacinstallmode":
							// An unparsable mode keeps the previous value, Update by default.
							if (Utils.TryParseEnum(typeof(GacInstallModeEnum), att.Value, out tmp))
								item.GacInstallMode = (GacInstallModeEnum)tmp;
							break;

						// set parent
						case "dependson":
						// Accepted as an alias of "dependson".
						case "dependon":
							item.DependsOn = att.Value.ToLower();
							break;

						// recursion behavior
						case "recurse":
							recurse = IsTrueRx.IsMatch(att.Value);
							break;

						// mark as obsolete
						case "obsolete":
						case "remove":
						case "delete":
							// Outside test mode, an obsolete marker on anything but 'file' is
							// ignored.
							if (type != ProductItemType.File)
							{
								if (UpdateEngine.CommandLine.TestMode)
									throw new Exception(string.Format("{0}: only a 'file' can be marked 'obsolete'", item.ZipPath));
							}
							else
								item.Obsolete = IsTrueRx.IsMatch(att.Value);
							break;

						// set platform version
						case "platformversion":
							int value;
							// An unparsable value keeps the default of 0.
							if (int.TryParse(att.Value, out value))
								item.PlatformVersion = value;
							break;
					}

			// make sure the file is never installed to the GAC when it is not a DLL
			if (item.GacInstallMode != GacInstallModeEnum.Never)
			{
				try
				{
					// GetExtension can throw on invalid path characters; the catch keeps such
					// items out of the GAC as well.
					if (System.IO.Path.GetExtension(item.ZipPath).ToLowerInvariant() != ".dll")
						item.GacInstallMode = GacInstallModeEnum.Never;
				}
				catch
				{
					item.GacInstallMode = GacInstallModeEnum.Never;
				}
			}

			// create clones?
			if (FindFilesPatternToRegex.HasWildcards(item.ZipPath))
			{
				// The list is created even when nothing matches, so a non-null empty list means a
				// wildcard entry that matched no drop file.
				clones = new List<ProductItem>();
				// Only when Path has '*' does the text after the first '*' in ZipPath feed into
				// Path; -1 leaves each clone's Path unchanged.
				int skipLength = item.Path != null && item.Path.Contains("*") ? item.ZipPath.IndexOf("*") : -1;

				string parentFolder = string.Empty;
				if (!recurse)
				{
					// With no backslash, parentFolder stays empty, which matches files at the
					// archive root because GetDirectoryName returns "" for them.
					int i = item.ZipPath.LastIndexOf('\\');
					if (i != -1)
						parentFolder = item.ZipPath.Substring(0, i);
				}

				// process "file" arguments with wildcards: test pattern against all drops in folder
				var parentRx = FindFilesPatternToRegex.Convert(item.ZipPath);
				var fileList = UpdateEngine.GetDropZipFileList(dropPrefix, null);
				if (fileList != null)
				{
					// try to match each "file" in drop folder
					foreach (string file in fileList)
					{
						// use backslash as path separator
						string backslashPath = file.Replace('/', '\\');

						// see if that "file" matches our wildcard
						if (!parentRx.IsMatch(backslashPath))
							continue;

						// check only immediate files, no subdirectories
						if (!recurse)
						{
							// test the directory against parent
							string dir = System.IO.Path.GetDirectoryName(backslashPath);
							if (!StringComparer.OrdinalIgnoreCase.Equals(dir, parentFolder))
								continue;
						}

						// if it matches, add a clone
						var clone = item.Clone(); // this will make the item be an exact same COPY, so that we don't modify existing items
						// The clone keeps the backslash form, the same form used for matching and
						// sorting.
						clone.ZipPath = backslashPath;

						// rectify the matched "path" of "file", as specified in our configuration
						if (skipLength != -1 && backslashPath.Length > skipLength)
						{
							// Example: ZipPath "bin\*\x.dll" gives skipLength 4; match
							// "bin\sub\x.dll" gives tail "sub\x.dll", so Path "*" becomes "sub".
							string tail = backslashPath.Substring(skipLength);
							clone.Path = clone.Path.Replace("*", System.IO.Path.GetDirectoryName(tail));
						}
						clones.Add(clone);
					}

					// sort product items by ZipPath
					clones.Sort((c1, c2) => StringComparer.OrdinalIgnoreCase.Compare(c1.ZipPath, c2.ZipPath));
				}

				// let caller know to use the clones; if wildcards found no "file" drops, there are none
				item = null;
			}

			// return the original, or null when clones were created
			return item;
		}

		/// <summary>
		/// Unanchored and case-insensitive, so any value containing "true", "on" or "yes" anywhere
		/// counts as true.
		/// </summary>
		private static Regex IsTrueRx = new Regex(@"true|on|yes", RegexOptions.IgnoreCase | RegexOptions.Compiled | RegexOptions.CultureInvariant);
	}
}
