using System;
using System.Collections;
using System.IO;
using System.Net;
using System.Windows.Forms;
using System.Xml;
using C1.C1Zip;
using Microsoft.Win32;
using LorvoVik.Spyder;

namespace LorvoVik
{
	/// <summary>
	/// ElveRa's engine: the product list (products.xml next to the program) and where each product
	/// is installed, the update service's latest builds, and the update of a product: download,
	/// unzip, back up the files it replaces, copy, and optionally install into the GAC.
	/// </summary>
	public class UpdateEngine
	{
		private const string ProductListFile = "products.xml";

		/// <summary>
		/// Set to stop a running check; the form checks it between products.
		/// </summary>
		public bool _forceStop;

		private C1ProductList _productList;
		private readonly ArrayList _userPaths = new ArrayList();
		private readonly GACEngine _gacEngine = new GACEngine();

		public C1ProductList ProductList
		{
			get { return _productList; }
		}

		/// <summary>
		/// The folders, besides each studio's default folder, searched for installed products.
		/// </summary>
		public ArrayList UserPaths
		{
			get { return _userPaths; }
		}

		public GACEngine GacEngine
		{
			get { return _gacEngine; }
		}

		/// <summary>
		/// The newest Visual Studio .NET on this machine ("8.0", "7.1" or "7.0"), which chooses the
		/// GAC tool; throws when there is none.
		/// </summary>
		public string VSVersion
		{
			get
			{
				foreach (string version in new string[] { "8.0", "7.1", "7.0" })
				{
					using (RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\VisualStudio\" + version))
					{
						if (key != null && key.GetValue("InstallDir") != null)
							return version;
					}
				}
				throw new InvalidOperationException("No Visual Studio .NET installation was found.");
			}
		}

		#region product list

		/// <summary>
		/// Reads the product list and finds where each product is installed.
		/// </summary>
		public void Populate()
		{
			C1ProductList list = new C1ProductList();
			XmlDocument doc = new XmlDocument();
			doc.Load(Path.Combine(Application.StartupPath, ProductListFile));
			foreach (XmlElement studio in doc.DocumentElement.SelectNodes("studio"))
			{
				C1Product s = new C1Product(studio.GetAttribute("prefix"), studio.GetAttribute("name"),
					studio.GetAttribute("shortName"), "studios", "", new string[0]);
				s.DefaultDir = studio.GetAttribute("dir");
				list.Add(s);
				foreach (XmlElement product in studio.SelectNodes("product"))
				{
					list.Add(new C1Product(product.GetAttribute("prefix"), product.GetAttribute("name"),
						product.GetAttribute("shortName"), s.Prefix, product.GetAttribute("mainFile"),
						product.GetAttribute("files").Split(new char[] { ',', ' ' }, StringSplitOptions.RemoveEmptyEntries)));
				}
			}
			_productList = list;
			Refresh();
		}

		/// <summary>
		/// Finds each product's install folder again: the studio's folder under Program Files,
		/// then the user's locations; the first whose bin folder holds the main file. Builds
		/// offered by the service and update dates are kept.
		/// </summary>
		public void Refresh()
		{
			_gacEngine.RefreshCache();
			foreach (C1Product product in _productList)
			{
				if (product.Studio == "studios")
					continue;
				ArrayList dirs = new ArrayList();
				string programFiles = Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles);
				string defaultDir = _productList[product.Studio].DefaultDir;
				if (programFiles != "" && !string.IsNullOrEmpty(defaultDir))
					dirs.Add(Path.Combine(programFiles, defaultDir));
				dirs.AddRange(_userPaths);
				product.InstDir = "";
				product.Build = C1Build.None;
				foreach (string dir in dirs)
				{
					string file = Path.Combine(Path.Combine(dir, "bin"), product.MainFile);
					if (File.Exists(file))
					{
						product.InstDir = dir.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
						product.Build = C1Build.FromFile(file);
						break;
					}
				}
				product.Gac = _gacEngine.FindInGac(product.MainFile);
			}
		}

		#endregion

		#region update service

		private static UpdateService CreateService()
		{
			UpdateService service = new UpdateService();
			service.Proxy = WebRequest.DefaultWebProxy;
			return service;
		}

		/// <summary>
		/// Asks the service for the product's latest build. Returns 1 when it is newer than the
		/// installed one, 0 when it is not or there is none, -1 when the service fails.
		/// </summary>
		public int CheckForUpdate(C1Product product)
		{
			string url;
			try
			{
				url = CreateService().getLatest(product.Prefix);
			}
			catch (Exception)
			{
				return -1;
			}
			if (string.IsNullOrEmpty(url))
				return 0;
			product.UpdateUrl = url;
			product.LatestBuild = C1Build.FromUrl(url);
			return product.LatestBuild.CompareTo(product.Build) > 0 ? 1 : 0;
		}

		/// <summary>
		/// The last quarter (such as "20053") of the licence for the product or its studio, as
		/// LicenseChecker finds it among the signed licences on this machine; "Not licensed" when
		/// there is none.
		/// </summary>
		public string LicenseLastQuarter(C1Product product)
		{
			int year, version;
			if (LicenseChecker.GetLicenseLastQuarter(product.Prefix, false, out year, out version)
				|| product.Studio != "studios" && LicenseChecker.GetLicenseLastQuarter(product.Studio, false, out year, out version))
				return (year * 10 + version).ToString();
			return "Not licensed";
		}

		/// <summary>
		/// "current" when the licence covers the latest build, "nosub" when there is no licence,
		/// else the last licensed quarter, whose latest build is the one to take.
		/// </summary>
		public string CheckSubscription(C1Product product)
		{
			string quarter = LicenseLastQuarter(product);
			int last;
			if (!int.TryParse(quarter, out last))
				return "nosub";
			return last >= product.LatestBuild.Build ? "current" : quarter;
		}

		#endregion

		#region folders

		private static string GetFolder(string name)
		{
			string path = Path.Combine(Application.StartupPath, name);
			Directory.CreateDirectory(path);
			return path + Path.DirectorySeparatorChar;
		}

		/// <summary>
		/// Where replaced files are kept, one folder per product and build ("prefix_build") with a
		/// file named by the time of the update.
		/// </summary>
		public string GetBackupPath()
		{
			return GetFolder("Backup");
		}

		public string GetTempPath()
		{
			return GetFolder("Temp");
		}

		/// <summary>
		/// Where readmes fetched from the service are kept while the program runs.
		/// </summary>
		public string GetReadmePath()
		{
			return GetFolder("Readme");
		}

		/// <summary>
		/// Where a downloaded ElveRa update is unpacked; it holds luu.2.exe, which replaces the
		/// program.
		/// </summary>
		public string GetLuuPath()
		{
			return GetFolder("Luu");
		}

		private static void DeleteFolder(string path)
		{
			if (Directory.Exists(path))
				Directory.Delete(path, true);
		}

		public void CleanTempFiles()
		{
			DeleteFolder(GetTempPath());
		}

		public void CleanReadmes()
		{
			DeleteFolder(GetReadmePath());
		}

		public void CleanLuuFiles()
		{
			DeleteFolder(GetLuuPath());
		}

		#endregion

		#region updates

		/// <summary>
		/// Downloads a drop into the temporary folder and unpacks it into a folder of its own,
		/// keeping the drop's folders (such as bin); returns the files' paths inside the drop.
		/// </summary>
		private string[] DownloadAndUnzip(string url, string targetDir)
		{
			string zipFile = GetTempPath() + Path.GetFileName(new Uri(url).LocalPath);
			using (WebClient client = new WebClient())
			{
				client.Proxy = WebRequest.DefaultWebProxy;
				client.DownloadFile(url, zipFile);
			}
			DeleteFolder(targetDir);
			ArrayList files = new ArrayList();
			using (C1ZipFile zip = new C1ZipFile(zipFile))
			{
				for (int i = 0; i < zip.Entries.Count; i++)
				{
					string name = zip.Entries[i].FileName;
					if (name.EndsWith("/"))
						continue;
					string target = Path.Combine(targetDir, name);
					Directory.CreateDirectory(Path.GetDirectoryName(target));
					zip.Entries.Extract(i, target);
					files.Add(name);
				}
			}
			return (string[])files.ToArray(typeof(string));
		}

		/// <summary>
		/// Updates an installed product to the drop at its UpdateUrl: the files that the drop
		/// replaces are backed up first, and the product goes into the GAC when PutInGac is set.
		/// Steps go to the status window and the log; returns false, with the error logged, when a
		/// step fails.
		/// </summary>
		public bool UpdateComponent(C1Product product, StreamWriter log, frmStatus status)
		{
			try
			{
				status.SetProductText("Downloading " + product.Name);
				log.WriteLine("Downloading {0}", product.UpdateUrl);
				string newDir = GetTempPath() + product.Prefix;
				string[] files = DownloadAndUnzip(product.UpdateUrl, newDir);

				status.SetProductText("Backing up " + product.Name);
				string backup = GetBackupPath() + product.Prefix + "_" + product.Build.toVerString();
				DeleteFolder(backup);
				Directory.CreateDirectory(backup);
				using (StreamWriter list = new StreamWriter(Path.Combine(backup, DateTime.Now.ToString("yyyyMMddHHmmss") + ".dat")))
				{
					foreach (string file in files)
					{
						string old = Path.Combine(product.InstDir, file);
						if (File.Exists(old))
						{
							string copy = Path.Combine(backup, file);
							Directory.CreateDirectory(Path.GetDirectoryName(copy));
							File.Copy(old, copy);
							list.WriteLine(file);
							log.WriteLine("Backed up {0}", old);
						}
					}
				}

				status.SetProductText("Copying " + product.Name);
				foreach (string file in files)
				{
					string target = Path.Combine(product.InstDir, file);
					Directory.CreateDirectory(Path.GetDirectoryName(target));
					File.Copy(Path.Combine(newDir, file), target, true);
					log.WriteLine("Copied {0}", target);
				}

				if (_gacEngine.PutInGac)
				{
					log.WriteLine(GACEngine.Install(product) ? "Installed in the GAC" : "GAC install failed");
				}
				product.Build = C1Build.FromFile(Path.Combine(product.BinDir, product.MainFile));
				product.UpdateDate = DateTime.Now.ToString("g");
				log.WriteLine("Updated {0} to {1}", product.Name, product.Build.toVerString());
				return true;
			}
			catch (Exception ex)
			{
				log.WriteLine("Update of {0} failed: {1}", product.Name, ex.Message);
				return false;
			}
		}

		/// <summary>
		/// Downloads ElveRa's own update and unpacks it into the luu folder; with startLuu, also
		/// starts luu.2.exe from there to replace the program.
		/// </summary>
		public bool UpdateElveRa(C1Product product, bool startLuu)
		{
			try
			{
				DownloadAndUnzip(product.UpdateUrl, GetLuuPath());
				if (startLuu)
					System.Diagnostics.Process.Start(GetLuuPath() + "luu.2.exe");
				return true;
			}
			catch (Exception)
			{
				return false;
			}
		}

		#endregion
	}
}
