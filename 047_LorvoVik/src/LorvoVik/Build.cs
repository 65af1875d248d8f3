using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Text.RegularExpressions;

namespace LorvoVik
{
	/// <summary>
	/// A product build number, major.minor.YYYYV.build: the third part holds the year and the
	/// release of that year (2.0.20132.705 is build 705 of release 2 of 2013).
	/// </summary>
	public class Build
	{
		private static readonly Regex s_urlVersion = new Regex(@"_(\d+\.\d+\.\d+\.\d+)[^/\\_]*$", RegexOptions.CultureInvariant);
		private readonly Version _version;

		public Build(Version version)
		{
			_version = version;
		}

		public int Major { get { return _version.Major; } }
		public int Minor { get { return _version.Minor; } }
		public int Year { get { return _version.Build / 10; } }
		public int Version { get { return _version.Build % 10; } }
		public int Buildnum { get { return _version.Revision; } }

		/// <summary>
		/// Reads the build from the name of a drop archive, e.g. ".../c1gridlite2_2.0.20132.705.zip";
		/// null when the name holds none.
		/// </summary>
		public static Build Parse(string url)
		{
			if (string.IsNullOrEmpty(url))
				return null;
			Match m = s_urlVersion.Match(Path.GetFileNameWithoutExtension(url));
			Version v;
			return m.Success && System.Version.TryParse(m.Groups[1].Value, out v) ? new Build(v) : null;
		}

		public static Build Parse(Assembly assembly)
		{
			return new Build(assembly.GetName().Version);
		}

		/// <summary>
		/// Reads the file version of a file; null when the file has none.
		/// </summary>
		public static Build ParseFromFileVersion(string fileName)
		{
			try
			{
				FileVersionInfo fvi = FileVersionInfo.GetVersionInfo(fileName);
				return fvi.FileMajorPart + fvi.FileMinorPart + fvi.FileBuildPart + fvi.FilePrivatePart == 0 ? null :
					new Build(new Version(fvi.FileMajorPart, fvi.FileMinorPart, fvi.FileBuildPart, fvi.FilePrivatePart));
			}
			catch (Exception)
			{
				return null;
			}
		}

		/// <summary>
		/// Compares two builds; a missing build (null) is older than any build.
		/// </summary>
		public static int Compare(Build b1, Build b2)
		{
			if (b1 == null || b2 == null)
				return (b1 == null ? 0 : 1) - (b2 == null ? 0 : 1);
			return b1._version.CompareTo(b2._version);
		}

		public override string ToString()
		{
			return _version.ToString();
		}
	}
}
