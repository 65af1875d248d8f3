using System;
using System.Collections.Generic;
using System.Web;
using System.IO;
using C1.C1Zip;

namespace LorvoVik
{
	public static class ZipUtils
	{
		public static string GetTextFile(string zipPathName, string textFileName)
		{
			// for executables and large binaries return null
			// - lack of necessity for code inspection
			// - text formatting errors
			var ext = Path.GetExtension(textFileName).ToLower();
			// Only the extension of the requested name is checked, before the archive is opened.
			if(ext == ".exe" || ext == ".dll" || ext == ".zip")
				return null;

			if(!File.Exists(zipPathName))
				return null;

			var zf = new C1ZipFile();
			try
			{
				zf.Open(zipPathName);

				foreach(C1ZipEntry e in zf.Entries)
				{
					// Matches on file name alone, ignoring case and folders, so the first entry
					// with that name in any folder wins.
					if(string.Compare(Path.GetFileName(e.FileName), textFileName, true) == 0)
					{
						// don't want to deal with files larger than 4Mb - we expect text files anyways
						if(e.SizeUncompressed > 4 * 1024 * 1024)
							return null;

						// Decoded with the StreamReader default encoding, with byte order mark
						// detection.
						using(var sr = new StreamReader(e.OpenReader()))
						{
							return sr.ReadToEnd();
						}
					}
				}
			}
			finally
			{
				// Runs on the early returns too, so the archive is closed before the caller sees
				// the text or null.
				zf.Close();
			}

			return null;
		}

		/// <summary>
		/// Returns null when the file is missing, an empty list for an empty archive; names keep
		/// their folder paths.
		/// </summary>
		public static List<string> GetEntries(string zipFileName)
		{
			if(!File.Exists(zipFileName))
				return null;

			var entries = new List<string>();
			var zf = new C1ZipFile();
			try
			{
				zf.Open(zipFileName);

				foreach(C1ZipEntry ze in zf.Entries)
					entries.Add(ze.FileName);
			}
			finally
			{
				zf.Close();
			}

			return entries;
		}
	}
}
