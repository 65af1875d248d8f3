using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Resources;
using System.Windows.Forms;

namespace C1.C1Preview.Localization
{
	/// <summary>
	/// Gives the suite's user-visible strings in the user interface culture. An application
	/// translates them in resource files "&lt;Assembly&gt;[.&lt;culture&gt;].resx" kept in its
	/// C1LocalizedResources folder; the strings designer writes those files.
	/// </summary>
	public static class StringsManager
	{
		private const string FolderName = "C1LocalizedResources";
		private static readonly Dictionary<string, Hashtable> _tables = new Dictionary<string, Hashtable>();

		/// <summary>
		/// Gets the application's translation of a string of the assembly that holds type t, for the
		/// current UI culture or its parents; defaultValue when there is none.
		/// </summary>
		public static string GetCustomString(Type t, string key, string defaultValue)
		{
			Assembly app = Assembly.GetEntryAssembly();
			if (app == null)
				return defaultValue;
			string name = t.Assembly.GetName().Name;
			for (CultureInfo ci = CultureInfo.CurrentUICulture; ; ci = ci.Parent)
			{
				string value = GetTable(app, name, ci)[key] as string;
				if (value != null)
					return value;
				if (ci.Equals(CultureInfo.InvariantCulture))
					return defaultValue;
			}
		}

		private static Hashtable GetTable(Assembly app, string name, CultureInfo ci)
		{
			string file = ci.Equals(CultureInfo.InvariantCulture) ? name : name + "." + ci.Name;
			string suffix = "." + FolderName + "." + file + ".resources";
			lock (_tables)
			{
				Hashtable table;
				if (!_tables.TryGetValue(suffix, out table))
				{
					table = new Hashtable();
					foreach (string resource in app.GetManifestResourceNames())
					{
						if (!resource.EndsWith(suffix, StringComparison.OrdinalIgnoreCase))
							continue;
						using (Stream s = app.GetManifestResourceStream(resource))
						using (ResourceReader reader = new ResourceReader(s))
						{
							foreach (DictionaryEntry e in reader)
								table[e.Key] = e.Value;
						}
					}
					_tables[suffix] = table;
				}
				return table;
			}
		}
	}

	/// <summary>
	/// Marks a string, a class or a field for the strings designer: what it shows the string as,
	/// and whether to list it at all.
	/// </summary>
	[AttributeUsage(AttributeTargets.Property | AttributeTargets.Class | AttributeTargets.Field)]
	public sealed class MetaDataAttribute : Attribute
	{
		private static ImageList _images;

		public MetaDataAttribute(string displayText)
		{
			DisplayText = displayText;
		}

		public string DisplayText { get; private set; }

		/// <summary>
		/// Gets or sets whether the designer leaves the marked member out.
		/// </summary>
		public bool NotDiscovered { get; set; }

		/// <summary>
		/// Gets or sets the properties of a marked field's object that hold text to translate.
		/// </summary>
		public string[] Properties { get; set; }

		public static object GetMetaData(object[] attributes)
		{
			foreach (object a in attributes)
			{
				if (a is MetaDataAttribute)
					return a;
			}
			return null;
		}

		public static bool IsLocalizationNotDiscovered(object metadata)
		{
			return ((MetaDataAttribute)metadata).NotDiscovered;
		}

		public static string GetDisplayText(object metadata)
		{
			return ((MetaDataAttribute)metadata).DisplayText ?? string.Empty;
		}

		public static string[] GetProperties(object metadata)
		{
			return ((MetaDataAttribute)metadata).Properties;
		}

		/// <summary>
		/// Splits a resource file name such as "Name.de-DE.resx" into "Name" and its culture (the
		/// invariant culture for "Name.resx"); false when the name is not a resx file.
		/// </summary>
		public static bool TryParseResourceFileName(string fileName, out string name, out CultureInfo ci)
		{
			name = null;
			ci = null;
			fileName = Path.GetFileName(fileName ?? string.Empty);
			if (!fileName.EndsWith(".resx", StringComparison.OrdinalIgnoreCase))
				return false;
			name = fileName.Substring(0, fileName.Length - 5);
			ci = CultureInfo.InvariantCulture;
			int dot = name.LastIndexOf('.');
			if (dot > 0)
			{
				try
				{
					ci = CultureInfo.GetCultureInfo(name.Substring(dot + 1));
					name = name.Substring(0, dot);
				}
				catch (ArgumentException)
				{
					ci = CultureInfo.InvariantCulture;
				}
			}
			return name.Length > 0;
		}

		public static CultureInfo GetCultureByFileName(string fileName)
		{
			string name;
			CultureInfo ci;
			return TryParseResourceFileName(fileName, out name, out ci) ? ci : CultureInfo.InvariantCulture;
		}

		/// <summary>
		/// Gets the designer's node icons: 0 group, 1 string, 3 to 6 project kinds, 7 field or
		/// assembly, 8 forms. The pictures are blank placeholders.
		/// </summary>
		public static ImageList GetImageList()
		{
			if (_images == null)
			{
				_images = new ImageList();
				for (int i = 0; i < 9; i++)
					_images.Images.Add(new Bitmap(16, 16));
			}
			return _images;
		}
	}
}
