/*
 * Installs and removes assemblies in the global assembly cache by running a gacutil executable
 * from the application's startup folder, picked by a version string, and lists cache folders whose
 * names begin with "c1". The product-level Install maps the product prefix to a version and
 * installs each dependency from the install folder's bin subfolder, stopping at the first failure.
 * FindInGac reads the list that RefreshCache stores, so RefreshCache must run first.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.Windows.Forms;

namespace LorvoVik
{
	/// <summary>
	/// Summary description for GACEngine.
	/// </summary>
	public class GACEngine
	{
		private ArrayList _c1PathsInGac;
		private bool _gakked;
		public GACEngine()
		{
		}
		public static bool Install(C1Product product) 
		{
			string ver;
			// A prefix ending in "2" selects "8.0" (gacutil2.0.exe); any other prefix gets "7.0"
			// (gacutil.exe).
			if (product.Prefix.EndsWith("2"))
				ver = "8.0";
			else
				ver = "7.0";
			foreach(string file in product.DepFiles) 
			{
				if (file == null)
					continue;
				string newFile = product.InstDir + @"bin\" + file;
				// Errors are shown only for the main file; a false result ends the loop, so later
				// files are not attempted.
				if(!GACEngine.Install(newFile,ver,file == product.MainFile)) 
					return false;
			}
			return true;
		}
		public static bool Install(string newFile, string vsVer) 
		{
			return Install(newFile, vsVer, false);
		}
		public static bool Install(string newFile, string vsVer, bool showErrors) 
		{
			bool result = true;

			Process proc = new System.Diagnostics.Process();
			// A version with no matching case leaves FileName unset, so Start throws and the catch
			// returns false.
			switch (vsVer)
			{
				case "7.0":
					proc.StartInfo.FileName = Application.StartupPath + "\\gacutil.exe";
					break;
				case "7.1":
					proc.StartInfo.FileName = Application.StartupPath + "\\gacutil1.1.exe";
					break;
				case "8.0":
					proc.StartInfo.FileName = Application.StartupPath + "\\gacutil2.0.exe";
					break;
			}
			// /i installs the assembly and f forces reinstalling over one already present.
			proc.StartInfo.Arguments = string.Format(" /if \"{0}\"", newFile);
			proc.StartInfo.CreateNoWindow = true;
			proc.StartInfo.UseShellExecute = false;
			proc.StartInfo.ErrorDialog = false;
			proc.StartInfo.RedirectStandardOutput = true;
			
			try 
			{
				proc.Start();
				if (showErrors)
				{
					// Output is read to the end before WaitForExit so the child cannot block on a
					// full redirected pipe.
					string output = proc.StandardOutput.ReadToEnd();
					int errPos = output.IndexOf("Failure");
					if (errPos > 0) 
					{
						// The message shows the output from the word "Failure" onward.
						MessageBox.Show(output.Substring(errPos), newFile,
							MessageBoxButtons.OK, MessageBoxIcon.Error);
					}
				}
				proc.WaitForExit();
				// A nonzero exit code fails the call even when no message was shown.
				if (proc.ExitCode != 0)
					result = false;
			}
			catch(Exception e) 
			{
				if (showErrors) 
					MessageBox.Show(e.Message,"Error",MessageBoxButtons.OK, MessageBoxIcon.Error);
				result = false;
			}
			return result;
		}

		public bool Remove(string oldfile, string vsVer) 
		{
			try 
			{
				bool result = true;
				FileVersionInfo ver = FileVersionInfo.GetVersionInfo(oldfile);
				string strVer = string.Format("{0}.{1}.{2}.{3}", 
					ver.FileMajorPart, ver.FileMinorPart, ver.FileBuildPart, ver.FilePrivatePart);
				// Strips folder and extension: C:\x\C1.Win.dll becomes C1.Win.
				string name = oldfile.Substring(oldfile.LastIndexOf("\\")+1);
				name = name.Substring(0, name.LastIndexOf("."));

				Process proc = new System.Diagnostics.Process();
				switch (vsVer)
				{
					case "7.0":
						proc.StartInfo.FileName = Application.StartupPath + "\\gacutil.exe";
						break;
					case "7.1":
						proc.StartInfo.FileName = Application.StartupPath + "\\gacutil1.1.exe";
						break;
					case "8.0":
						proc.StartInfo.FileName = Application.StartupPath + "\\gacutil2.0.exe";
						break;
				}
				proc.StartInfo.Arguments = string.Format(" /uf {0},Version={1}", name, strVer);
				proc.StartInfo.CreateNoWindow = true;
				proc.StartInfo.UseShellExecute = false;
				proc.StartInfo.ErrorDialog = false;
				proc.StartInfo.RedirectStandardOutput = true;
			
				try 
				{
					proc.Start();
					proc.WaitForExit();
				}
				catch
				{
					// Only a failure to start or wait sets false; the exit code is not read.
					result = false;
				}
				return result;
			}
			catch 
			{
				return false;
			}
		}
		public bool PutInGac
		{
			get 
			{
				return _gakked;
			}
			set
			{
				_gakked = value; 
			}
		}
		public void RefreshCache()
		{
			_c1PathsInGac = _GetC1PathsInGac();
		}
		/// <summary>
		/// Drops the last extension and compares it, ignoring case, with the last folder name of
		/// each cached path. A null or empty name returns false.
		/// </summary>
		public bool FindInGac(string filename) 
		{
			// C1Command.DLL.1 --> c1command.dll
			if(filename != null && filename.Length > 0) 
			{
				filename = filename.Substring(0, filename.LastIndexOf(".")); 
				foreach(string p in _c1PathsInGac) 
				{
					string curFilename = p.Substring(p.LastIndexOf("\\")+1);
					if(string.Compare(curFilename, filename, true) == 0) 
						return true;
				}
			}
			return false;
		}
		/// <summary>
		/// Collects subfolders of assembly\Gac and assembly\Gac_MSIL whose names start with "c1" in
		/// any case.
		/// </summary>
		private ArrayList _GetC1PathsInGac()
		{
			String windir = Environment.SystemDirectory;
			// The Windows directory is taken as the parent of the system directory. Where there is
			// none (the system directory is empty under Mono), no cache folder exists and the
			// list stays empty.
			windir = windir.Substring(0, Math.Max(windir.LastIndexOf("\\"), 0));
			
			String[] gac,gac_msil;
			if (System.IO.Directory.Exists(windir + "\\assembly\\Gac"))
				gac = System.IO.Directory.GetDirectories(windir + "\\assembly\\Gac");
			else
				gac = new string[] {};
			if (System.IO.Directory.Exists(windir + "\\assembly\\Gac_MSIL"))
				gac_msil = System.IO.Directory.GetDirectories(windir + "\\assembly\\Gac_MSIL");
			else
				gac_msil = new string[] {};

			ArrayList pathInGac = new ArrayList();
			for(int i=0;i<gac.Length;++i)
			{
				String item = gac[i].Substring(gac[i].LastIndexOf("\\")+1);					
				// Only the first two characters are compared, lowercased, so "C1Command" and
				// "c1Sizer" both match.
				if (item.Substring(0,2).ToLower()=="c1")
					pathInGac.Add(gac[i]);
			}
			for(int i=0;i<gac_msil.Length;++i)
			{
				String item = gac_msil[i].Substring(gac_msil[i].LastIndexOf("\\")+1);					
				if (item.Substring(0,2).ToLower()=="c1")
					pathInGac.Add(gac_msil[i]);
			}

			return pathInGac;
		}
	}
}
