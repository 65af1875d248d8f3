using System;
using System.Collections.Generic;
using System.IO;

namespace LorvoVik
{
	/// <summary>
	/// A list of file or folder paths, e.g. the files unzipped from a drop archive.
	/// </summary>
	public class Files : List<string>
	{
		/// <summary>
		/// Tells whether the list holds the path; paths are compared in their full form.
		/// </summary>
		public bool Contains(string path, bool ignoreCase)
		{
			string full = Path.GetFullPath(path);
			StringComparison cmp = ignoreCase ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal;
			return Exists(f => string.Equals(Path.GetFullPath(f), full, cmp));
		}

		/// <summary>
		/// Gets the first path whose file name is the given one (case ignored), or null.
		/// </summary>
		public string GetFullNameByFileName(string fileName)
		{
			return Find(f => string.Compare(Path.GetFileName(f), fileName, true) == 0);
		}
	}

	/// <summary>
	/// A folder searched for installed products, with or without its subfolders.
	/// </summary>
	public class AssemblyFolder
	{
		public AssemblyFolder(string folderPath, bool isRecurse)
		{
			FolderPath = folderPath;
			IsRecurse = isRecurse;
		}

		public string FolderPath { get; private set; }
		public bool IsRecurse { get; private set; }

		public bool IsValid
		{
			get { return !string.IsNullOrEmpty(FolderPath) && Directory.Exists(FolderPath); }
		}

		// the full path with a trailing separator, so that "C:\a" is not taken for a parent of "C:\ab"
		private string FullPath
		{
			get
			{
				string s = Path.GetFullPath(FolderPath);
				return s.EndsWith(Path.DirectorySeparatorChar.ToString()) ? s : s + Path.DirectorySeparatorChar;
			}
		}

		/// <summary>
		/// Tells whether this folder is the other one or lies below it.
		/// </summary>
		public bool IsSubFolderOf(AssemblyFolder other)
		{
			return FullPath.StartsWith(other.FullPath, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// Orders folders by path, so that a folder comes before its subfolders.
		/// </summary>
		public static int Compare(AssemblyFolder af1, AssemblyFolder af2)
		{
			return string.Compare(af1.FullPath, af2.FullPath, StringComparison.OrdinalIgnoreCase);
		}
	}

	/// <summary>
	/// A readme of a product: the file in the product's drop archive and the name it is listed under.
	/// </summary>
	public class ReadmeFile
	{
		public ReadmeFile()
			: this("readme.txt")
		{
		}

		public ReadmeFile(string file)
			: this(file, null)
		{
		}

		public ReadmeFile(string file, string name)
		{
			File = file;
			Name = name;
		}

		public string File { get; private set; }
		public string Name { get; private set; }
	}
}
