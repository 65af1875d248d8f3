/*
 * Static core of the updater: the global product and studio lists, the two background workers, the
 * temp and backup folders and every call to the update web service. Startup runs the static
 * constructor, then Initialize to choose folders and find IDE roots, then LoadProductList to fetch
 * the catalog, load studios and products and scan disk for installed copies. Checks and updates
 * are queued by flagging products and starting the checker or updater thread, which call back into
 * GetLatestProductUrl, UnzipFile and InstallProduct. Command-line test switches can replace server
 * data with local files.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.IO;
using System.Reflection;
using System.Xml;
using C1.C1Zip;
using LorvoVik.com.veltenor.prerelease;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using LorvoVik.Options;
using Microsoft.Win32;
using System.Net;
using System.Diagnostics;
using System.Threading;


namespace LorvoVik
{
    public static partial class UpdateEngine
    {
        #region Constants
        /// <summary>
        /// Prefix of this program's own drop and the names of the executable and readme taken from
        /// it during self-update.
        /// </summary>
        private const String c_ElveRaPrefix = "elvera2";
        private const String c_ElveRaExeName = "LorvoVik.2.exe";
        private const String c_ElveRaReadmeName = "readme.txt";

        /// <summary>
        /// Prefix of the activation tool's drop, its file name for finding copies on disk and in
        /// the drop, and its process name for detecting that it runs.
        /// </summary>
        private const String c_C1LicensingPrefix = "c1licensing2";
        private const String c_C1LicensingExeName = "C1LicenseActivation.exe";
        private const String c_C1LicensingProcessName = "C1LicenseActivation";

        /// <summary>
        /// Install folders relative to Program Files that FillSysDirectories adds when they exist.
        /// </summary>
        private const String c_C1StudioDirectory = @"VelteNor Studio.NET 2.0\bin";
        private const String c_C1StudioDirectory_30 = @"VelteNor Studio.NET 3.0\bin";
        #endregion

        #region Test mode constants
        /// <summary>
        /// Parses the test switches from the process command line; the static constructor creates
        /// the instance UpdateEngine uses. A prodinfo path, a product prefix or a drop zip turns on
        /// TestMode, and without any of them LoadAllProducts is forced true and the studio prefix
        /// is dropped. In test mode a local prodinfo file is preloaded into the prodinfo cache, and
        /// an invalid combination ends the program with a fatal message.
        /// </summary>
        public class CommandLineArgs
        {
            /// <summary>
            /// Arguments are lowered before matching, so switches are case-insensitive. A trailing
            /// colon marks a switch whose value follows directly, as in /testdropzip:c:\x.zip.
            /// </summary>
            public static String Arg_TestHelp { get { return @"/helphelp"; } }
            public static String Arg_TestProdInfo { get { return @"/testprodinfo:"; } }
            public static String Arg_TestProdPrefix { get { return @"/testprodprefix:"; } }
            public static String Arg_TestDropZip { get { return @"/testdropzip:"; } }
            public static String Arg_TestStudioPrefix { get { return @"/teststudioprefix:"; } }
            public static String Arg_LoadAllProducts { get { return @"/loadallproducts"; } }

            public bool TestMode { get; private set; }
            public bool LoadAllProducts { get; private set; }
            public String TestProdInfoPath { get; private set; }
            public String TestProductPrefix { get; private set; }
            public String TestStudioPrefix { get; private set; }
            public String TestDropZipPath { get; private set; }

            /// <summary>
            /// True only for the product under test when a drop zip was given; the web lookups then
            /// answer for that prefix from the local zip.
            /// </summary>
            public bool IsTestDropZip(String productPrefix)
            {
                return TestMode &&
                    !String.IsNullOrEmpty(TestDropZipPath) &&
                    TestProductPrefix == productPrefix;
            }

            public CommandLineArgs()
            {
                String[] cmdLineArgs = Environment.GetCommandLineArgs();

                LoadAllProducts = false;

                foreach (String s in cmdLineArgs)
                {
                    // Values are cut from this lowered copy, so paths and prefixes arrive in lower
                    // case. A switch given twice keeps its last value.
                    String ss = s.ToLower();

                    // The help switch shows the help text and ends the program through ShowHelp.
                    if (ss == Arg_TestHelp)
                    {
                        ShowHelp();
                    }
                    if (ss.StartsWith(Arg_TestProdInfo))
                    {
                        TestProdInfoPath = ss.Substring(Arg_TestProdInfo.Length);
                        continue;
                    }
                    if (ss.StartsWith(Arg_TestProdPrefix))
                    {
                        TestProductPrefix = ss.Substring(Arg_TestProdPrefix.Length).ToLower();
                        continue;
                    }
                    if (ss.StartsWith(Arg_TestStudioPrefix))
                    {
                        TestStudioPrefix = ss.Substring(Arg_TestStudioPrefix.Length).ToLower();
                        continue;
                    }
                    if (ss.StartsWith(Arg_TestDropZip))
                    {
                        TestDropZipPath = ss.Substring(Arg_TestDropZip.Length);
                        continue;
                    }
                    if (ss.StartsWith(Arg_LoadAllProducts))
                    {
                        LoadAllProducts = true;
                        continue;
                    }
                }

                // Only these three switches enable test mode; /teststudioprefix and
                // /loadallproducts alone change nothing, because the next block resets both.
                TestMode =
                    !String.IsNullOrEmpty(TestProdInfoPath) ||
                    !String.IsNullOrEmpty(TestProductPrefix) ||
                    !String.IsNullOrEmpty(TestDropZipPath);

                if (!TestMode)
                {
                    LoadAllProducts = true;
                    TestStudioPrefix = null;
                    return;
                }

                try
                {
                    if (!String.IsNullOrEmpty(TestProdInfoPath))
                    {
                        if (!File.Exists(TestProdInfoPath))
                        {
                            throw new Exception(String.Format(@"Test ProdInfo mode: cannot find file ""{0}""", TestProdInfoPath));
                        }
                        // Without an explicit prefix, the file name minus its extension is used;
                        // for example, a path ending in abc.xml gives abc.
                        if (String.IsNullOrEmpty(TestProductPrefix))
                        {
                            TestProductPrefix = Path.GetFileNameWithoutExtension(TestProdInfoPath);
                        }
                        // Seeding the cache makes GetProdInfo return this text for the prefix
                        // instead of calling the server.
                        s_CachedProdInfos.Add(TestProductPrefix, File.ReadAllText(TestProdInfoPath));
                    }
                    if (!String.IsNullOrEmpty(TestDropZipPath))
                    {
                        // A drop zip needs a prefix so that IsTestDropZip knows which product it
                        // replaces.
                        if (String.IsNullOrEmpty(TestProductPrefix))
                        {
                            throw new Exception(String.Format(@"Test DropZip mode: product prefix not specified (need either ""/testprodinfo:"" or ""/testprodprefix:"")"));
                        }
                        if (!File.Exists(TestDropZipPath))
                        {
                            throw new Exception(String.Format(@"Test DropZip mode: cannot find file ""{0}""", TestDropZipPath));
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any validation failure is fatal: the message is shown and the program exits
                    // with FatalError.
                    MessageForm.Show(
                        null,
                        MessageForm.Caption.Fatal,
                        ex.Message,
                        MessageBoxButtons.OK,
                        MessageBoxIcon.Error);

                    Program.Exit(Program.ExitCodes.FatalError);
                }
            }

            /// <summary>
            /// Test substitute for the server's text-file call: reads the named entry from the
            /// local drop zip, ignoring prefix and version. Returns null when no zip was given.
            /// </summary>
            public String getTextFile(string prefix, string yearV, string file)
            {
                String s = TestDropZipPath;
                if (String.IsNullOrEmpty(s))
                {
                    return null;
                }
                return ZipUtils.GetTextFile(s, file);
            }

            /// <summary>
            /// Builds the server's list format with each name preceded by '|'; for example, entries
            /// a and b give "|a|b", which callers split on the first character. Returns null for no
            /// zip or no entries.
            /// </summary>
            public String getFileList(String prefix, String yearV)
            {
                String s = TestDropZipPath;
                if (String.IsNullOrEmpty(s))
                {
                    return null;
                }
                List<String> entries = ZipUtils.GetEntries(s);
                if (entries == null || entries.Count == 0)
                {
                    return null;
                }
                StringBuilder sb = new StringBuilder();
                foreach (String e in entries)
                {
                    sb.Append('|');
                    sb.Append(e);
                }
                return sb.ToString();
            }

            private void ShowHelp()
            {
                MessageBox.Show(
@"/testprodinfo:<local path to prodinfo file>
  Allows to test a prodinfo file on the local disk.

/testprodprefix:<product prefix>
  If the prodinfo file being tested is not named <product prefix>.xml,
  use this option to specify the correct product prefix.

/testdropzip:<local path to drop zip>
  Allows to test a local drop zip.

/teststudioprefix:<studio prefix>
  Allows to specify the studio if the tested product is not yet known to ElveRa.

/loadallproducts
  If any of the '/test*' options are specified, the default behavior is to only load
  the product being tested. This option allows to load all products nonetheless.
");
                Program.Exit(Program.ExitCodes.FatalError);
            }
        }
        #endregion

        #region C1Report constants

        /// <summary>
        /// GUIDs of two products whose main files HandleC1ReportFile treats specially.
        /// </summary>
        private static Guid s_C1ReportGuid = new Guid("C6CAB06A-DE96-4668-AFD0-C666B4379129");
        private static Guid s_C1ReportDesignerGuid = new Guid("2B140BBA-45A8-4c52-BE2E-1C9D50E56715");
        #endregion

        #region Misce
        public class ProductDependenciesList : List<ProductDependencies>
        {
            /// <summary>
            /// Linear search by == on Product. When the product is missing, a new entry with empty
            /// lists is appended, so each product has at most one entry.
            /// </summary>
            public ProductDependencies FindOrAdd(Product p)
            {
                foreach (ProductDependencies pd in this)
                {
                    if (pd.Product == p)
                    {
                        return pd;
                    }
                }
                ProductDependencies rslt = new ProductDependencies();
                rslt.Product = p;
                this.Add(rslt);
                return rslt;
            }
        }
        /// <summary>
        /// One updated product, with the installed related products that
        /// GetDependentProductsToUpdate found sharing a folder with it, split by direction.
        /// </summary>
        public class ProductDependencies
        {
            public Product Product;
            public List<Product> DependentProducts = new List<Product>();
            public List<Product> DependsOnProducts = new List<Product>();
        }
        #endregion

        #region Properties

        public static List<String> SysDirectories
        {
            // Built on the first read from the registry and fixed folders; later reads return the
            // same list even if disk or registry have changed since.
            get
            {
                if (s_SysDirectories == null)
                {
                    FillSysDirectories();
                }
                return s_SysDirectories;
            }
        }
        public static CommandLineArgs CommandLine { get { return s_CmdLine; } }
        public static bool VSRunning { get { return s_VSRunning; } }
        /// <summary>
        /// TempDir and BackupDir are null until Initialize has run, and both end in a separator
        /// because file names are appended to them directly.
        /// </summary>
        public static String TempDir 
        { 
            get { return s_TempDir; } 
        }
        public static bool TempDirExists 
        {
            get { return !String.IsNullOrEmpty(s_TempDir); }
        }
        public static String BackupDir
        {
            get { return s_BackupDir; }
        }
        public static bool BackupDirExists
        {
            get { return !String.IsNullOrEmpty(s_BackupDir); }
        }
        public static Studios Studios
        {
            get { return s_Studios; }
        }
        public static Products Products
        {
            get { return s_Products; }
        }
        public static Build ElveRaBuild
        {
            get { return s_ElveRaBuild; }
        }
        #endregion

        #region Platform Filter
        public static List<PlatformFilter> ValidPlatformFilters { get { return s_AllPlatformFilters; } }
        #endregion

        #region Static Constructor

        /// <summary>
        /// Runs on first use of UpdateEngine. It parses this assembly's build, creates the empty
        /// lists and both workers (their threads start only with Start) and parses the command
        /// line, which in test mode may show dialogs or exit. s_CachedProdInfos already exists when
        /// CommandLineArgs seeds it, because static field initializers run before this body.
        /// </summary>
        static UpdateEngine()
        {
            s_ElveRaBuild = Build.Parse(Assembly.GetExecutingAssembly());
            s_Products = new Products();
            s_Studios = new Studios();
            s_Updater = new ProductUpdater();
            s_Checker = new ProductChecker();
            s_CmdLine = new CommandLineArgs();
        }

        #endregion

        #region Static Methods

        /// <summary>
        /// Asks both workers to close without waiting; Finalized becomes true once both have set
        /// Closed.
        /// </summary>
        public static void Close()
        {
            s_Updater.Close();
            s_Checker.Close();
        }

        public static void StopUpdater()
        {
            s_Updater.Stop();
        }

        public static void StopChecker()
        {
            s_Checker.Stop();
        }

        public static void FillProductsVersions(IEnumerable<Product> products)
        {
            // AvailableBuildChecked false makes the build texts read Checking until the checker
            // reaches each product. The checker is started or woken only after every flag is set.
            foreach (Product p in products)
            {
                p.AvailableBuildChecked = false;
                p.UpdateVersionPending = true;
            }
            s_Checker.Start();
        }

        public static void UpdateProducts(IEnumerable<Product> products, UpdateType updateType)
        {
            // The update type is set before the pending flag that the updater thread polls, and
            // the updater is started or woken once all products are flagged.
            foreach (Product p in products)
            {
                p.PendingUpdateType = updateType;
                p.UpdatePending = true;
            }
            s_Updater.Start();
        }

        public static bool Finalized
        {
            // True once both workers report Closed, either because their thread ended or because
            // Close found none.
            get { return s_Updater.State == ProductProcessor.StateEnum.Closed && s_Checker.State == ProductProcessor.StateEnum.Closed; }
        }
        public static List<ProductUpdateLogItem> Log { get { return s_Updater.Log; } } 

        public static ProductUpdater Updater
        {
            get { return s_Updater; }
        }
        public static ProductChecker Checker
        {
            get { return s_Checker; }
        }

        /// <summary>
        /// Writes the embedded gacutil executable, its config and its resource DLL into TempDir and
        /// remembers the path. Later calls return true while that file still exists and rewrite all
        /// three otherwise. Fails without a temp folder or when any write throws.
        /// </summary>
        private static bool InitGacutil()
        {
            if (!String.IsNullOrEmpty(s_Gacutil) && File.Exists(s_Gacutil))
            {
                return true;
            }
            // Without a temp folder there is nowhere to write the tool, so every GAC operation
            // reports failure.
            if (!TempDirExists)
            {
                return false;
            }

            try
            {
                String name = s_TempDir + @"gacutil.exe";
                Byte[] bytes = Properties.Resources.gacutil;
                using (FileStream fs = new FileStream(name, FileMode.Create))
                {
                    fs.Write(bytes, 0, bytes.Length);
                }

                name = s_TempDir + @"gacutil.exe.config";
                bytes = Properties.Resources.gacutil_exe_config;
                using (FileStream fs = new FileStream(name, FileMode.Create))
                {
                    fs.Write(bytes, 0, bytes.Length);
                }

                name = s_TempDir + @"gacutlrc.dll";
                bytes = Properties.Resources.gacutlrc_dll;
                using (FileStream fs = new FileStream(name, FileMode.Create))
                {
                    fs.Write(bytes, 0, bytes.Length);
                }

                // The path is stored only after all three files are written, so a partial write
                // leaves s_Gacutil unset and the next call tries again.
                s_Gacutil = s_TempDir + @"gacutil.exe";

                return true;
            }
            catch
            {
                return false;
            }
        }

        private static Process CreateGacutil()
        {
            return CreateProcess(s_Gacutil);
        }

        /// <summary>
        /// Hidden window with stdout redirected. Callers read StandardOutput to the end before
        /// WaitForExit, which keeps the child from blocking on a full output pipe.
        /// </summary>
        private static Process CreateProcess(String exeName)
        {
            Process process = new Process();
            process.StartInfo.FileName = exeName;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.UseShellExecute = false;
            process.StartInfo.ErrorDialog = false;
            process.StartInfo.RedirectStandardOutput = true;
            return process;
        }

        /// <summary>
        /// Lists the GAC with gacutil -l and looks for an assembly whose simple name equals the
        /// file name without extension, ignoring case. Any failure, including a nonzero exit code,
        /// counts as not in the GAC.
        /// </summary>
        private static bool IsInGac(string fileName)
        {
            if (!InitGacutil())
            {
                return false;
            }

            fileName = Path.GetFileNameWithoutExtension(fileName);

            using (Process pp = CreateGacutil())
            {
                try
                {
                    pp.StartInfo.Arguments = @" -l -nologo";
                    pp.Start();
                    String res = pp.StandardOutput.ReadToEnd();
                    pp.WaitForExit();
                    if (pp.ExitCode != 0)
                    {
                        return false;
                    }

                    // The scan starts after the first line. An entry line must be at least 3
                    // characters long and have a space among its first two characters; the name
                    // runs from its third character to the first comma, so "  Foo.Bar,
                    // Version=1.0" yields Foo.Bar. The first line that fails these tests, or a
                    // last line with no line break, ends the scan.
                    int start = res.IndexOf("\r\n", 0) + 2;
                    while (start < res.Length)
                    {
                        int end = res.IndexOf("\r\n", start);
                        if (end - start < 3 || (res[start] != ' ' && res[start + 1] != ' '))
                        {
                            break;
                        }
                        int end1 = res.IndexOf(',', start + 2);
                        if (end1 == -1)
                        {
                            break;
                        }
                        String s = res.Substring(start + 2, end1 - start - 2);

                        if (String.Compare(s, fileName, true) == 0)
                        {
                            return true;
                        }
                        start = end + 2;
                    }
                    return false;
                }
                catch
                {
                    return false;
                }
            }
        }

        public static String GetInstalledBuildText(Product product)
        {
            // A patch reports its base product's installed build, and a base that cannot be found
            // gives NotAvailable.
            if (!String.IsNullOrEmpty(product.BaseProductPrefix))
            {
                product = Products.FindByPrefix(product.BaseProductPrefix);
            }

            if (product == null)
            {
                return Strings.NotAvailable;
            }
            Build build = product.InstalledBuild;
            if (build == null)
            {
                return Strings.NotInstalled;
            }
            return build.ToString();
        }

        public static String GetAvailableBuildText(Product product)
        {
            // Before the checker has handled the product, the text is Checking while the checker
            // runs and Unknown otherwise.
            if (!product.AvailableBuildChecked)
            {
                return Checker.State == ProductProcessor.StateEnum.Working 
                    ? Strings.Checking
                    : Strings.Unknown;
            }

            if (product.AvailableBuild == null)
            {
                return Strings.NotAvailable;
            }
            // Equal installed and available builds read LatestInstalled. Otherwise the available
            // build is shown, with a renewal note when the product requires a new license.
            if (Build.Compare(product.InstalledBuild, product.AvailableBuild) == 0)
            {
                return Strings.LatestInstalled;
            }

            if (product.IsLicenseRenewalRequired)
            {
                return String.Format(Strings.BuildNewLicReqdFmt, product.AvailableBuild);
            }
            else
            {
                return product.AvailableBuild.ToString();
            }
        }

        /// <summary>
        /// Same sequence for the newest licensed build, without the renewal note.
        /// </summary>
        public static String GetAvailableLicensedBuildText(Product product)
        {
            if (!product.AvailableBuildChecked)
            {
                return Checker.State == ProductProcessor.StateEnum.Working 
                    ? Strings.Checking
                    : Strings.Unknown;
            }

            if (product.AvailableLicensedBuild == null)
            {
                return Strings.NotAvailable;
            }
            if (Build.Compare(product.InstalledBuild, product.AvailableLicensedBuild) == 0)
            {
                return Strings.LatestInstalled;
            }
            return product.AvailableLicensedBuild.ToString();
        }

        public static String GetProductLicensedText(Product product) 
        {
            // Products without a license Guid show no license text.
            if (product.Guid == Guid.Empty)
            {
                return String.Empty;
            }
            // Before installation or before the version check there is nothing to compare, so the
            // plain license text is shown.
            if (!product.Installed || !product.AvailableBuildChecked)
            {
                return GetProductBaseLicenseInfo(product).ToString();
            }

            // The expired form is used only when the installed build is newer than the newest
            // licensed build and that licensed build is not also the latest one. For example,
            // installed 5, licensed 4 and latest 6 give the expired form, while licensed 4 and
            // latest 4 do not.
            if (product.AvailableLicensedBuild != null &&
                Build.Compare(product.InstalledBuild, product.AvailableLicensedBuild) > 0)
            {
                if (Build.Compare(product.AvailableLicensedBuild, product.AvailableBuild) == 0)
                {
                    return GetProductBaseLicenseInfo(product).ToString();
                }
                else
                {
                    return String.Format(Strings.VerExpiredFmt, GetProductBaseLicenseInfo(product));
                }
            }
            else
            {
                return GetProductBaseLicenseInfo(product).ToString();
            }
        }

        public static String GetStudioLicensedText(Studio studio)
        {
            // Studios show license text only when they have a Guid.
            if (studio.Guid != Guid.Empty)
            {
                return GetProductBaseLicenseInfo(studio).ToString();
            }
            return String.Empty;
        }

        /// <summary>
        /// Takes the highest licensed (year, version) among the product's own Guid, its studio's
        /// Guid and every additional license Guid, comparing through MaxVersion. Only the
        /// additional licenses are queried with true as the second argument. For example, own (10,
        /// 2) and studio (11, 1) give (11, 1).
        /// </summary>
        private static LicenseInfo GetProductBaseLicenseInfo(ProductBase product)
        {
            int maxYear = -1;
            int maxVersion = -1;
            int year;
            int version;

            if (LicenseChecker.GetLicenseLastQuarter(product.Guid.ToString(), false, out year, out version))
            {
                MaxVersion(ref maxYear, ref maxVersion, year, version);
            }

            // The studio is consulted only when a Product is passed, not for a studio passed
            // directly.
            Product p = product as Product;
            if (p != null && p.Studio != null && p.Studio.Guid != Guid.Empty)
            {
                if (LicenseChecker.GetLicenseLastQuarter(p.Studio.Guid.ToString(), false, out year, out version))
                {
                    MaxVersion(ref maxYear, ref maxVersion, year, version);
                }
            }

            // These Guids come from ResolveAdditionalLicenses during loading.
            foreach (Guid g in product.AdditionalLicenseGuids)
            {
                if (LicenseChecker.GetLicenseLastQuarter(g.ToString(), true, out year, out version))
                {
                    MaxVersion(ref maxYear, ref maxVersion, year, version);
                }
            }

            // maxYear stays -1 only when no source reported a license, which gives NotLicensed.
            if (maxYear == -1)
            {
                return LicenseInfo.NotLicensed;
            }
            return new LicenseInfo(maxYear, maxVersion);
        }

        public static void Initialize()
        {
            // VSRunning records whether any devenv process existed when Initialize ran.
            Process[] list = Process.GetProcessesByName("devenv");
            s_VSRunning = list != null && list.Length > 0;

            GetVSDirs();

            //init directories
            s_TempDir = InitializeDir("Temp");
            // Neither the folder next to the executable nor the system temp folder was writable,
            // which is fatal.
            if (s_TempDir == null)
            {
                MessageForm.Show(null,
                    MessageForm.Caption.Fatal,
                    LorvoVik.Strings.UpdateEngine.CanNotCreateTempDir,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);

                Program.Exit(Program.ExitCodes.FatalError);
            }
            // The temp folder goes through ClearDirectory at start, except when it is the shared
            // system temp folder.
            if (TempDirExists && String.Compare(s_TempDir, Path.GetTempPath(), true) != 0)
                Utils.ClearDirectory(s_TempDir);

            s_BackupDir = InitializeDir("Backup");
            if (s_BackupDir == null)
            {
                MessageForm.Show(null,
                    MessageForm.Caption.Fatal,
                    LorvoVik.Strings.UpdateEngine.CanNotCreateBackupDir,
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);

                Program.Exit(Program.ExitCodes.FatalError);
            }
            // The backup folder goes through ClearDirectory only when it lies outside the
            // executable's folder and is not the system temp folder, so the Backup folder next to
            // the executable keeps earlier backups.
            if (BackupDirExists && !BackupDir.StartsWith(Path.GetDirectoryName(Application.ExecutablePath)) && String.Compare(s_BackupDir, Path.GetTempPath(), true) != 0)
            {
                Utils.ClearDirectory(s_BackupDir);
            }
        }

        /// <summary>
        /// Prefers &lt;exe folder&gt;\&lt;dirName&gt;\ when it can be created and a file written in
        /// it, then the system temp folder if writable, else null. For example, dirName Temp with
        /// C:\App\prog.exe gives C:\App\Temp\.
        /// </summary>
        private static String InitializeDir(String dirName)
        {
            String dir = Path.GetDirectoryName(Application.ExecutablePath) + "\\" + dirName + "\\";
            if (!Utils.CreateDir(dir) || !CheckDir(dir))
            {
                dir = Path.GetTempPath();
                if (!CheckDir(dir))
                {
                    dir = null;
                }
            }
            return dir;
        }

        private static void FillSysDirectories()
        {
            // A new list is built on each call. A registry error stops collection but keeps what
            // was already added, and the list is sorted case-insensitively at the end.
            s_SysDirectories = new List<String>();
            try
            {
                // Folders come from the framework-wide AssemblyFolders key and from the
                // AssemblyFoldersEx key under each framework version.
                AddC1SysDirsFromSubKeys(
                    Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\.NETFrameWork\AssemblyFolders"));

                RegistryKey rk = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\.NETFrameWork");
                if (rk != null)
                {
                    String[] dirNames = rk.GetSubKeyNames();
                    foreach (String subKeyName in dirNames)
                    {
                        AddC1SysDirsFromSubKeys(
                            rk.OpenSubKey(subKeyName + @"\AssemblyFoldersEx"));
                    }
                }

                // The same per-version search runs under three SDK keys, each skipped when absent.
                rk = Registry.LocalMachine.OpenSubKey(@"Software\Microsoft\Microsoft SDKs\Silverlight");
                if (rk != null)
                {
                    String[] dirNames = rk.GetSubKeyNames();
                    foreach (String subKeyName in dirNames)
                    {
                        AddC1SysDirsFromSubKeys(
                            rk.OpenSubKey(subKeyName + @"\AssemblyFoldersEx"));
                    }
                }

                rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SDKs\Silverlight for WindowsPhone");
                if (rk != null)
                {
                    String[] dirNames = rk.GetSubKeyNames();
                    foreach (String subKeyName in dirNames)
                    {
                        AddC1SysDirsFromSubKeys(
                            rk.OpenSubKey(subKeyName + @"\AssemblyFoldersEx"));
                    }
                }

                rk = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Microsoft SDKs\WindowsPhone");
                if (rk != null)
                {
                    String[] dirNames = rk.GetSubKeyNames();
                    foreach (String subKeyName in dirNames)
                    {
                        AddC1SysDirsFromSubKeys(
                            rk.OpenSubKey(subKeyName + @"\AssemblyFoldersEx"));
                    }
                }

                // Two fixed install folders under Program Files are added last, if they exist.
                AddSysDir(System.Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), c_C1StudioDirectory);
                AddSysDir(System.Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles), c_C1StudioDirectory_30);
            }
            catch
            { }
            s_SysDirectories.Sort(StringComparer.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Joins the parts with Path.Combine starting from an empty string; for example, the
        /// Program Files path and X\bin give &lt;Program Files&gt;\X\bin.
        /// </summary>
        private static void AddSysDir(params String[] parts)
        {
            String s = String.Empty;
            foreach(String part in parts)
            {
                s = Path.Combine(s, part);
            }
            AddSysDir(s);
        }

        /// <summary>
        /// Normalises to a full path with a trailing backslash, so differently written paths
        /// compare equal. Case-insensitive duplicates are skipped, only folders that exist are
        /// added, and null or empty input is ignored.
        /// </summary>
        private static void AddSysDir(String sysDir)
        {
            if (String.IsNullOrEmpty(sysDir))
            {
                return;
            }
            sysDir = Path.GetFullPath(sysDir);
            if (!sysDir.EndsWith("\\"))
            {
                sysDir += "\\";
            }
            foreach(String d in s_SysDirectories)
            {
                if(String.Compare(d, sysDir, true) == 0)
                {
                    return;
                }
            }
            if (Directory.Exists(sysDir))
            {
                s_SysDirectories.Add(sysDir);
            }
        }

        /// <summary>
        /// Only subkeys whose lower-cased name contains "c1" or a second fixed word are read, and
        /// each such subkey's default value is taken as a folder.
        /// </summary>
        private static void AddC1SysDirsFromSubKeys(RegistryKey key)
        {
            if (key != null)
            {
                String[] itemNames = key.GetSubKeyNames();
                foreach (String sItemName in itemNames)
                {
                    String ssItemName = sItemName.ToLower();
                    if (ssItemName.Contains("c1") || ssItemName.Contains("veltenor"))
                    {
                        RegistryKey keyItem = key.OpenSubKey(sItemName);
                        if (keyItem != null)
                        {
                            AddSysDir(keyItem.GetValue(null) as String);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the InstallDir value, matched case-sensitively, and climbs three levels from it;
        /// for example, C:\IDE\Common7\IDE\ becomes C:\IDE. The template and devenv paths are built
        /// from that root. A missing key or value gives null.
        /// </summary>
        private static String GetVSInstallDir(RegistryKey key, String subKeyName)
        {
            RegistryKey keyvs = key.OpenSubKey(subKeyName);
            if (keyvs == null)
            {
                return null;
            }
            String[] names = keyvs.GetValueNames();
            if (names == null)
            {
                return null;
            }
            foreach (String name in names)
            {
                if (String.Compare(name, "InstallDir") == 0)
                {
                    String sPath = keyvs.GetValue(name).ToString();
                    return String.IsNullOrEmpty(sPath)
                       ? null
                       : Path.GetDirectoryName(
                           Path.GetDirectoryName(
                           Path.GetDirectoryName(sPath)));
                }
            }
            return null;
        }

        /// <summary>
        /// The 8.0 and 9.0 keys give the two IDE roots used for templates. Both stay null when the
        /// keys are missing or on any registry error.
        /// </summary>
        private static void GetVSDirs()
        {
            s_InstallDirVS2005 = null;
            s_InstallDirVS2008 = null;

            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\VisualStudio");
                if (key == null)
                {
                    return;
                }
                s_InstallDirVS2005 = GetVSInstallDir(key, "8.0");
                s_InstallDirVS2008 = GetVSInstallDir(key, "9.0");
            }
            catch
            { }
        }
        #endregion

        #region Updating ElveRa
        /// <summary>
        /// Self-update. If the server offers a build newer than the running one, the drop is
        /// downloaded and unzipped, and the new config and readme are copied next to the
        /// executable. The embedded updater program is then written to TempDir, started with the
        /// new and current executable paths, and the program exits with SelfUpdate. Any failure
        /// returns quietly and the current version keeps running.
        /// </summary>
        public static void UpdateElveRa()
        {
            if (!TempDirExists)
            {
                return;
            }

            String dropUrl;
            // The call pumps UI messages and has no cancellation callback.
            Result res = GetLatestProductUrl(true, c_ElveRaPrefix, null, out dropUrl);
            if (res.Code != ResultCodeEnum.Success)
            {
                return;
            }

            // The build is parsed from the drop URL, and a URL that does not parse ends the
            // update.
            Build newBuild = Build.Parse(dropUrl);
            if (newBuild == null)
            {
                return;
            }
            // An equal or older server build means there is nothing to do.
            if (Build.Compare(newBuild, s_ElveRaBuild) <= 0)
            {
                return;
            }

            String zipName = TempDir + Path.GetFileName(dropUrl);
            res = DownloadFile(dropUrl, zipName, true);
            if (res.Code != ResultCodeEnum.Success)
            {
                return;
            }

            Files files;
            String fullDir;
            res = UnzipFile(zipName, out fullDir, out files);
            if (res.Code != ResultCodeEnum.Success)
            {
                return;
            }

            // The drop must contain the executable; its config and readme are optional.
            String newExeFullName = files.GetFullNameByFileName(c_ElveRaExeName);
            if (newExeFullName == null)
            {
                return;
            }

            // copy config and readme if found
            String cfgName = files.GetFullNameByFileName(c_ElveRaExeName + ".config");
            if (cfgName != null)
            {
                Utils.CopyFile(cfgName, Application.ExecutablePath + ".config", true);
            }

            String readmeName = files.GetFullNameByFileName(c_ElveRaReadmeName);
            if (readmeName != null)
            {
                Utils.CopyFile(readmeName, Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), c_ElveRaReadmeName), true);
            }

            try
            {
                String updaterName;
                int i = 0;
                while (true)
                {
                    // Picks the first unused name, for example Updater1.exe when Updater0.exe
                    // already exists.
                    updaterName = String.Format("{0}Updater{1}.exe", TempDir, i);
                    if (!File.Exists(updaterName))
                        break;
                    i++;
                }

                using (FileStream fs = new FileStream(updaterName, FileMode.Create))
                {
                    byte[] bytes = LorvoVik.Properties.Resources.Updater;
                    fs.Write(bytes, 0, bytes.Length);
                }
                String cfgFileName = updaterName + ".config";
                File.WriteAllText(cfgFileName, LorvoVik.Properties.Resources.Updater_config);

                Process process = new Process();
                process.StartInfo.FileName = updaterName;
                process.StartInfo.CreateNoWindow = true;
                // Both paths are quoted so that spaces in them stay inside single arguments.
                process.StartInfo.Arguments = String.Format(@"""{0}"" ""{1}""", newExeFullName, Application.ExecutablePath);
                process.Start();

                Program.Exit(Program.ExitCodes.SelfUpdate);
            }
            catch
            { }
        }
        #endregion

        #region Updating C1 Licensing
        /// <summary>
        /// Updates the activation tool. All copies on disk are gathered, from its registered
        /// application path, the assembly-folder registry keys and the PATH folders, together with
        /// the oldest build among them. The latest drop is used only if it is newer than that
        /// oldest copy or no copy was found. While the tool runs, the user may retry or cancel.
        /// Every file of the drop is then copied into each folder that held a copy, or into the
        /// system folder when none did.
        /// </summary>
        public static void UpdateC1Licensing()
        {
            if (!TempDirExists)
            {
                return;
            }

            Build oldestBuild = null;

            List<String> c1LicensingFiles = new List<string>();
            GetLicenseActivationPath(c1LicensingFiles, ref oldestBuild);

            // Only the framework-wide key and the v2.0.50727 key are searched here.
            GetC1LicensingFilesFromRegistry(c1LicensingFiles, ref oldestBuild,
                @"SOFTWARE\Microsoft\.NETFramework\AssemblyFolders");
            GetC1LicensingFilesFromRegistry(c1LicensingFiles, ref oldestBuild,
                @"SOFTWARE\Microsoft\.NETFramework\v2.0.50727\AssemblyFoldersEx");

            GetC1LicensingFilesFromPath(c1LicensingFiles, ref oldestBuild);

            String dropUrl;
            Result res = GetLatestProductUrl(true, c_C1LicensingPrefix, null, out dropUrl);
            if (res.Code != ResultCodeEnum.Success)
            {
                return;
            }

            Build newBuild = Build.Parse(dropUrl);
            if (newBuild == null)
            {
                return;
            }
            // With no copy found, oldestBuild is null and any server build is taken.
            if (oldestBuild != null && Build.Compare(newBuild, oldestBuild) <= 0)
            {
                return;
            }

            String zipName = TempDir + Path.GetFileName(dropUrl);
            res = DownloadFile(dropUrl, zipName, true);
            if (res.Code != ResultCodeEnum.Success)
            {
                return;
            }

            Files files;
            String fullDir;
            res = UnzipFile(zipName, out fullDir, out files);
            if (res.Code != ResultCodeEnum.Success)
            {
                return;
            }

            String newExeFullName = files.GetFullNameByFileName(c_C1LicensingExeName);
            if (newExeFullName == null)
            {
                return;
            }

            // Retry repeats the check; Cancel abandons the update before any file is copied.
            while (true)
            {
                Process[] processes = Process.GetProcessesByName(c_C1LicensingProcessName);
                if (processes == null || processes.Length <= 0)
                {
                    break;
                }
                if (MessageForm.Show(null,
                    MessageForm.Caption.Warning,
                    LorvoVik.Strings.UpdateEngine.C1LicensingRunningWarning,
                    MessageBoxButtons.RetryCancel,
                    MessageBoxIcon.Warning) == DialogResult.Cancel)
                {
                    return;
                }
            }

            // Distinct folders holding a copy, compared case-insensitively.
            Files dirs = new Files();
            foreach (String s in c1LicensingFiles)
            {
                String dir = Path.GetDirectoryName(s);
                if (!dirs.Contains(dir, true))
                {
                    dirs.Add(dir);
                }
            }
            // With no copy found anywhere, the files go into the system folder.
            if (dirs.Count == 0)
            {
                dirs.Add(Environment.SystemDirectory);
            }
            foreach(String dir in dirs)
            {
                // Each extracted file is copied by file name alone and overwrites, so the drop's
                // folder structure is flattened in each target folder.
                foreach (String file in files)
                {
                    Utils.CopyFile(file, Path.Combine(dir, Path.GetFileName(file)), true);
                }
            }
        }


        /// <summary>
        /// Records a copy in dirName once, lower-casing the path first so the duplicate test
        /// ignores case, and lowers oldestBuild when this copy is older.
        /// </summary>
        private static void GetC1LicensingFilesFromDir(List<String> files, ref Build oldestBuild, String dirName)
        {
            String fileName = PathCombine(dirName, c_C1LicensingExeName);
            if (!File.Exists(fileName))
            {
                return;
            }
            fileName = fileName.ToLower();
            if (files.Contains(fileName))
            {
                return;
            }
            files.Add(fileName);

            Build theBuild = Build.ParseFromFileVersion(fileName);
            if (oldestBuild == null || (Build.Compare(oldestBuild, theBuild) > 0))
            {
                oldestBuild = theBuild;
            }
        }
        /// <summary>
        /// Each subkey's default value names a folder to check. An error reading one value is
        /// ignored; any other error ends the scan silently.
        /// </summary>
        private static void GetC1LicensingFilesFromRegistry(
            List<String> files, ref Build oldestBuild, String regKey)
        {
            try
            {
                RegistryKey key = Registry.LocalMachine.OpenSubKey(regKey);
                if (key != null)
                {
                    if (key.SubKeyCount > 0)
                    {
                        String[] subKeyNames = key.GetSubKeyNames();
                        for (int i = 0; i < subKeyNames.Length; i++)
                        {
                            RegistryKey subKey = key.OpenSubKey(subKeyNames[i]);
                            if (subKey != null)
                            {
                                String dirName = null;
                                try
                                {
                                    dirName = subKey.GetValue(String.Empty, null) as String;
                                }
                                catch
                                { }
                                // Each subkey is closed right after its value is read.
                                subKey.Close();
                                if (dirName != null && dirName.Length > 0)
                                {
                                    GetC1LicensingFilesFromDir(files, ref oldestBuild, dirName);
                                }
                            }
                        }
                    }
                    key.Close();
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Splits PATH on ';' and ','. An entry that makes PathCombine throw ends the scan of the
        /// remaining entries.
        /// </summary>
        private static void GetC1LicensingFilesFromPath(List<String> files, ref Build oldestBuild)
        {
            try
            {
                String sPath = Environment.GetEnvironmentVariable("path");
                if (sPath != null && sPath.Length > 0)
                {
                    String[] dirNames = sPath.Split(new char[] { ';', ',' });
                    foreach (String s in dirNames)
                    {
                        GetC1LicensingFilesFromDir(files, ref oldestBuild, s);
                    }
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Adds the registered copy when its file exists and seeds oldestBuild with its version.
        /// </summary>
        private static void GetLicenseActivationPath(List<String> files, ref Build oldestBuild)
        {
            try
            {
                String lapath = GetLicenseActivationPath();
                if (!String.IsNullOrEmpty(lapath))
                {
                    Build theBuild = Build.ParseFromFileVersion(lapath);
                    if (oldestBuild == null || (Build.Compare(oldestBuild, theBuild) > 0))
                    {
                        oldestBuild = theBuild;
                    }
                    files.Add(lapath);
                }
            }
            catch
            { }
        }

        /// <summary>
        /// Tries the normal key first, then, in a 64-bit process, the Wow6432Node key where 32-bit
        /// programs register.
        /// </summary>
        private static String GetLicenseActivationPath()
        {
            String subKeyName = @"Software\VelteNor\C1LicenseActivation";
            String lapath = GetLicenseActivationPath(subKeyName);
            if (lapath == null && IntPtr.Size == 8)
            {
                subKeyName = subKeyName.Replace("Software", @"Software\Wow6432Node");
                lapath = GetLicenseActivationPath(subKeyName);
            }
            return lapath;
        }

        private static String GetLicenseActivationPath(String keyName)
        {
            // The path is returned only when the named file exists.
            using (RegistryKey key = Registry.LocalMachine.OpenSubKey(keyName))
            {
                if (key != null)
                {
                    String realPath = (String)key.GetValue("ApplicationPath");
                    if (File.Exists(realPath))
                    {
                        return realPath;
                    }
                }
            }
            return null;
        }

        #endregion

        #region Product installation
        #region ProductItemInfo Class 
        /// <summary>
        /// One file handled by an install: the item, its source in the unzipped drop, its
        /// destination and the backup path it can be restored from.
        /// </summary>
        public class ProductItemInfo
        {
            public ProductItem ProductItem { get; private set; }
            public String SrcFile { get; private set; }
            public String DstFile { get; private set; }
            public String BackupFile { get; private set; }
            public ProductItemInfo(ProductItem productItem, String srcFile, String dstFile, String backupFile)
            {
                ProductItem = productItem;
                SrcFile = srcFile;
                DstFile = dstFile;
                BackupFile = backupFile;
            }
        }
        #endregion

        /// <summary>
        /// Before touching anything, checks that every non-obsolete item is among the extracted
        /// files and that the product is installed; on these failures updatedFiles stays null. It
        /// then creates Backup\&lt;prefix&gt;\&lt;timestamp&gt;\ and installs group by group. A
        /// failing group rolls back its own files, but groups installed before it stay installed,
        /// and both out lists are returned as filled so far.
        /// </summary>
        public static Result InstallProduct(Product p, String filesRootDir, Files files, Build newBuild, 
            out List<ProductItemInfo> updatedFiles, out Files backupFiles)
        {
            updatedFiles = null;
            backupFiles = null;

            // make sure all files are available
            foreach(ProductItemGroup pig in p.Groups)
            {
                foreach(ProductItem pi in pig.Items)
                {
                    if (pi.Obsolete)
                    {
                        continue;
                    }
                    // Source paths are the root folder plus the item's zip path, looked up
                    // case-insensitively among the extracted files.
                    String srcFile = filesRootDir + pi.ZipPath;
                    if (!files.Contains(srcFile, true))
                    {
                        return new Result(String.Format(LorvoVik.Strings.UpdateEngine.Errors.ProductFileNotExists, pi.ZipPath));
                    }
                }
            }

            if (!p.Installed)
            {
                return new Result(LorvoVik.Strings.UpdateEngine.Errors.ProductNotInstalled);
            }

            // The per-product backup folder is created first, then the timestamped folder inside
            // it.
            String backupDir = BackupDir + p.Prefix + "\\";
            if (!Utils.CreateDir(backupDir))
            {
                return new Result(String.Format(LorvoVik.Strings.UpdateEngine.Errors.CantCreateDir, backupDir));
            }
            DateTime now = DateTime.Now;
            // The timestamp is year_month_day_hour_minute_second with zero padding; for example,
            // month 3 and second 9 appear as 03 and 09.
            backupDir += String.Format("{0:0000}_{1:00}_{2:00}_{3:00}_{4:00}_{5:00}\\",
                now.Year, now.Month, now.Day, now.Hour, now.Minute, now.Second);
            if (!Utils.CreateDir(backupDir))
            {
                return new Result(String.Format(LorvoVik.Strings.UpdateEngine.Errors.CantCreateDir, backupDir));
            }

            // From here on updatedFiles is returned even on failure, listing what was touched.
            updatedFiles = new List<ProductItemInfo>();

            try
            {
                backupFiles = new Files();

                foreach (ProductItemGroup pig in p.Groups)
                {
                    // Each group gets its own subfolder, named after the group, inside the
                    // timestamped folder.
                    Result res = InstallProductGroup(pig, filesRootDir, backupDir, updatedFiles, backupFiles);
                    if (res.Code != ResultCodeEnum.Success)
                    {
                        return res;
                    }
                }

                return Result.Success;
            }
            catch (Exception ex)
            {
                // Exceptions from any group, including log-file errors, become a failed Result
                // instead of reaching the worker thread.
                return new Result(String.Format(Strings.UpdateEngine.Errors.InstallProductError, ex.Message));
            }
        }

        /// <summary>
        /// Restores the entries from firstIndex on, which are exactly the current group's, by
        /// copying each backup over its destination. Every outcome is logged, and failures do not
        /// stop the loop.
        /// </summary>
        private static void Rollback(List<ProductItemInfo> updatedItems, int firstIndex, StreamWriter logw)
        {
            for (int i = firstIndex; i < updatedItems.Count; i++)
            {
                ProductItemInfo pii = updatedItems[i];
                WriteLog(logw, LorvoVik.Strings.UpdateEngine.Errors.RollingBack, pii.DstFile, pii.BackupFile);
                // Overwriting is allowed because the destination now holds the new file.
                if (Utils.CopyFile(pii.BackupFile, pii.DstFile, true))
                {
                    WriteLnLog(logw, LorvoVik.Strings.UpdateEngine.SUCCESS);
                }
                else
                {
                    WriteLnLog(logw, LorvoVik.Strings.UpdateEngine.FAILED);
                }
            }
        }

        /// <summary>
        /// Runs four steps in order: copy files, import registry files, install into the GAC, copy
        /// templates. The steps are logged to update.log in the group's backup folder, and the seek
        /// to the end appends to an existing log instead of overwriting its start. The first
        /// failing step rolls back this group's copied files and returns its Result.
        /// </summary>
        private static Result InstallProductGroup(ProductItemGroup pig, String newFilesRootDir, String productBackupDir, 
            List<ProductItemInfo> updatedFiles, Files backupFiles)
        {
            // make sure the backup dir exists
            String backupDir = productBackupDir + String.Format("{0}\\", pig.Name);
            if (!Utils.CreateDir(backupDir))
            {
                return new Result(String.Format(LorvoVik.Strings.UpdateEngine.Errors.CantCreateDir, backupDir));
            }

            // Marks where this group's entries begin in the updatedFiles list shared by all
            // groups, so rollback and the GAC step touch only them.
            int firstItem = updatedFiles.Count;

            // create new log file
            using (FileStream fsw = new FileStream(String.Format(@"{0}update.log", backupDir), FileMode.OpenOrCreate))
            {
                // create or append log file
                using (StreamWriter logw = new StreamWriter(fsw))
                {
                    // set log file position tp the end
                    fsw.Seek(0, SeekOrigin.End);

                    // copy files and register them
                    Result res = CopyGroupFiles(pig, newFilesRootDir, backupDir, updatedFiles, logw, backupFiles);
                    if (res.Code != ResultCodeEnum.Success)
                    {
                        Rollback(updatedFiles, firstItem, logw);
                        return res;
                    }

                    // register all files first
                    res = RegisterGroupFiles(pig, newFilesRootDir, logw);
                    if (res.Code != ResultCodeEnum.Success)
                    {
                        Rollback(updatedFiles, firstItem, logw);
                        return res;
                    }

                    res = InstallIntoGacGroupFiles(pig, updatedFiles, firstItem, logw);
                    if (res.Code != ResultCodeEnum.Success)
                    {
                        Rollback(updatedFiles, firstItem, logw);
                        return res;
                    }

                    res = InstallTemplates(pig, newFilesRootDir, logw); 
                    if (res.Code != ResultCodeEnum.Success)
                    {
                        Rollback(updatedFiles, firstItem, logw);
                        return res;
                    }
                }
            }

            return Result.Success;
        }

        /// <summary>
        /// Repeats the copy for every install of the group found on disk, giving each main file a
        /// numbered backup subfolder: 1 for the first, 2 for the second. For every File or FileMain
        /// item, the current file, if any, is moved to backup first, then the new one is copied in
        /// unless the item is obsolete, which therefore removes it. Each item is recorded in
        /// updatedFiles whether or not an old file existed.
        /// </summary>
        private static Result CopyGroupFiles(ProductItemGroup pig, String newFilesRootDir, String backupDir,
            List<ProductItemInfo> updatedFiles, StreamWriter logw, Files backupFiles)
        {
            for (int i = 0; i < pig.LocalMainFiles.Count; i++)
            {
                String mainFileName = pig.LocalMainFiles[i];
                String fileBackupDir = backupDir + String.Format("{0}\\", i + 1);

                if (!Utils.CreateDir(fileBackupDir))
                {
                    return new Result(String.Format(LorvoVik.Strings.UpdateEngine.Errors.CantCreateDir, fileBackupDir));
                }

                foreach (ProductItem pi in pig.Items)
                {
                    // Only file items are copied here; registry, template and other items are
                    // handled by the later steps.
                    if (pi.Type != ProductItemType.FileMain && pi.Type != ProductItemType.File)
                    {
                        continue;
                    }

                    String srcFile = newFilesRootDir + pi.ZipPath;
                    // The destination follows the item's path relative to this install's main
                    // file, or its absolute path.
                    String dstFile = GetProductItemLocalFileName(pi, mainFileName);
                    String backupFile = GetProductItemBackupFileName(pi, fileBackupDir);

                    // The backup folder is created first because items may sit in subfolders that
                    // the backup mirrors.
                    if (File.Exists(dstFile))
                    {
                        WriteLog(logw, LorvoVik.Strings.UpdateEngine.BackupingFile, dstFile, backupFile);
                        String tempDir = Path.GetDirectoryName(backupFile);
                        if (!Utils.CreateDir(tempDir))
                        {
                            WriteLnLog(logw, LorvoVik.Strings.UpdateEngine.FAILED);
                            return new Result(String.Format(LorvoVik.Strings.UpdateEngine.Errors.CantCreateDir, tempDir));
                        }
                        // If the move fails, the old file stays in place, and the caller rolls
                        // back this group's earlier items.
                        if (!Utils.MoveFile(dstFile, backupFile))
                        {
                            WriteLnLog(logw, LorvoVik.Strings.UpdateEngine.FAILED);
                            return new Result(String.Format(LorvoVik.Strings.UpdateEngine.Errors.CantMoveFile, dstFile, backupFile));
                        }
                        // backupFiles is shared by all groups and kept free of duplicates,
                        // compared case-insensitively.
                        if (!backupFiles.Contains(backupFile, true))
                        {
                            backupFiles.Add(backupFile);
                        }
                        WriteLnLog(logw, LorvoVik.Strings.UpdateEngine.SUCCESS);
                    }

                    // Obsolete items were only moved out above; no new file replaces them.
                    if (!pi.Obsolete)
                    {
                        WriteLog(logw, LorvoVik.Strings.UpdateEngine.CopyingFile, srcFile, dstFile);
                        String tempDir = Path.GetDirectoryName(dstFile);
                        if (!Utils.CreateDir(tempDir))
                        {
                            WriteLnLog(logw, LorvoVik.Strings.UpdateEngine.FAILED);
                            return new Result(String.Format(LorvoVik.Strings.UpdateEngine.Errors.CantCreateDir, tempDir));
                        }
                        if (!Utils.CopyFile(srcFile, dstFile, true))
                        {
                            WriteLnLog(logw, LorvoVik.Strings.UpdateEngine.FAILED);
                            return new Result(String.Format(LorvoVik.Strings.UpdateEngine.Errors.CantCopyFile,
                                Path.GetFileName(srcFile), tempDir));
                        }
                        WriteLnLog(logw, LorvoVik.Strings.UpdateEngine.SUCCESS);
                    }

                    // The entry is recorded for obsolete items too, so rollback restores their old
                    // file.
                    updatedFiles.Add(new ProductItemInfo(pi, srcFile, dstFile, backupFile));
                }
            }
            return Result.Success;
        }

        /// <summary>
        /// Imports the file silently with regedit /s. A nonzero exit code becomes CantRegisterFile,
        /// and a start failure carries the exception message.
        /// </summary>
        private static Result RegisterFile(String fileName)
        {
            try
            {
                using (Process pp = CreateProcess("regedit.exe"))
                {
                    // The file path is quoted so that spaces in it survive.
                    pp.StartInfo.Arguments = String.Format(@" /s ""{0}""", fileName);
                    pp.Start();
                    String res = pp.StandardOutput.ReadToEnd();
                    pp.WaitForExit();
                    if (pp.ExitCode != 0)
                    {
                        return new Result(String.Format(LorvoVik.Strings.UpdateEngine.Errors.CantRegisterFile, fileName));
                    }
                }
                return Result.Success;
            }
            catch (Exception ex)
            {
                return new Result(ex.Message);
            }
        }

        private static Result RegisterGroupFiles(ProductItemGroup pig, String newFilesRootDir, StreamWriter logw)
        {
            foreach (ProductItem pi in pig.Items)
            {
                if (pi.Type != ProductItemType.Registry)
                {
                    continue;
                }

                // Registry files are imported straight from the unzipped drop, not from an
                // installed location.
                String fileName = newFilesRootDir + pi.ZipPath;
                WriteLog(logw, LorvoVik.Strings.UpdateEngine.RegisteringFile, fileName);

                Result res = RegisterFile(fileName);
                if (res.Code != ResultCodeEnum.Success)
                {
                    WriteLnLog(logw, LorvoVik.Strings.UpdateEngine.FAILED);
                    return new Result(String.Format(LorvoVik.Strings.UpdateEngine.Errors.CantRegisterFile, fileName));
                }
                WriteLnLog(logw, LorvoVik.Strings.UpdateEngine.SUCCESS);
            }
            return Result.Success;
        }
        /// <summary>
        /// For each item not marked Never, finds the first entry for it among this group's updated
        /// files and installs that destination file. Items without an entry are skipped, as are
        /// OnlyIfAlreadyInstalled items whose assembly is not in the GAC. With several installs of
        /// a group, only the first install's file is used.
        /// </summary>
        private static Result InstallIntoGacGroupFiles(ProductItemGroup pig,
            List<ProductItemInfo> updatedItems, int firstIndex, StreamWriter logw)
        {
            foreach (ProductItem pi in pig.Items)
            {
                if (pi.GacInstallMode == GacInstallModeEnum.Never)
                {
                    continue;
                }

                int i = firstIndex;
                // The search starts at this group's first entry, so other groups' entries are
                // never matched.
                while (i < updatedItems.Count && updatedItems[i].ProductItem != pi)
                {
                    i++;
                }

                // IsInGac lists the whole GAC, so each OnlyIfAlreadyInstalled item costs one full
                // listing.
                if (i >= updatedItems.Count || 
                    (pi.GacInstallMode == GacInstallModeEnum.OnlyIfAlreadyInstalled && !IsInGac(pi.ZipPath)))
                {
                    continue;
                }

                // The installed copy at the destination, not the drop copy, goes into the GAC.
                String fileName = updatedItems[i].DstFile;
                WriteLog(logw, LorvoVik.Strings.UpdateEngine.InstallingIntoGac, fileName);

                Result res = InstallIntoGac(fileName, pi.Obsolete);
                if (res.Code != ResultCodeEnum.Success)
                {
                    WriteLnLog(logw, LorvoVik.Strings.UpdateEngine.FAILED);
                    return res;
                }
                WriteLnLog(logw, LorvoVik.Strings.UpdateEngine.SUCCESS);
            }
            return Result.Success;
        }

        /// <summary>
        /// First uninstalls the assembly by simple name, for example Foo.Bar for Foo.Bar.dll,
        /// ignoring the exit code so that an absent assembly is not a failure. Obsolete items stop
        /// after this step.
        /// </summary>
        private static Result InstallIntoGac(String fileName, bool removeOnly)
        {
            if (!InitGacutil())
            {
                return new Result(LorvoVik.Strings.UpdateEngine.Errors.CantInitializeGacutil);
            }

            try
            {
                using (Process pp = CreateGacutil())
                {
                    pp.StartInfo.Arguments = String.Format(@" -u ""{0}""", Path.GetFileNameWithoutExtension(Path.GetFileName(fileName)));
                    pp.Start();
                    pp.StandardOutput.ReadToEnd();
                    pp.WaitForExit();
                }

                if (removeOnly)
                {
                    return Result.Success;
                }

                using (Process pp = CreateGacutil())
                {
                    {
                        // -if forces the install even when the same version is present; a nonzero
                        // exit becomes a failure that includes gacutil's output.
                        pp.StartInfo.Arguments = String.Format(@" -nologo -if ""{0}""", fileName);
                        pp.Start();
                        String res = pp.StandardOutput.ReadToEnd();
                        pp.WaitForExit();
                        if (pp.ExitCode != 0)
                        {
                            return new Result(String.Format(LorvoVik.Strings.UpdateEngine.Errors.GacInstallFailed, fileName, res));
                        }
                    }
                }
                return Result.Success;
            }
            catch (Exception ex)
            {
                return new Result(ex.Message);
            }
        }

        /// <summary>
        /// Maps template item types to fixed template folders under the first IDE root. Generic
        /// types go to both IDEs and year-specific types only to theirs. Returns null when that IDE
        /// is absent or the item is not a template; the file keeps its zip file name.
        /// </summary>
        private static String GetProductItemVS2005TemplatePath(ProductItem pi)
        {
            if (String.IsNullOrEmpty(s_InstallDirVS2005))
            {
                return null;
            }

            String folderName;

            switch (pi.Type)
            {
                case ProductItemType.CSItemTemplate:
                case ProductItemType.CSItemTemplate2005:
                    folderName = Path.Combine(s_InstallDirVS2005, @"Common7\IDE\ItemTemplates\CSharp\1033");
                    break;

                case ProductItemType.VBItemTemplate:
                case ProductItemType.VBItemTemplate2005:
                    folderName = Path.Combine(s_InstallDirVS2005, @"Common7\IDE\ItemTemplates\VisualBasic\1033");
                    break;

                case ProductItemType.CSProjectTemplate:
                case ProductItemType.CSProjectTemplate2005:
                    folderName = Path.Combine(s_InstallDirVS2005, @"Common7\IDE\ProjectTemplates\CSharp\Windows\1033");
                    break;

                case ProductItemType.VBProjectTemplate:
                case ProductItemType.VBProjectTemplate2005:
                    folderName = Path.Combine(s_InstallDirVS2005, @"Common7\IDE\ProjectTemplates\VisualBasic\Windows\1033");
                    break;

                default:
                    return null;
            }

            return Path.Combine(folderName, Path.GetFileName(pi.ZipPath));
        }

        /// <summary>
        /// Same mapping for the second IDE root.
        /// </summary>
        private static String GetProductItemVS2008TemplatePath(ProductItem pi)
        {
            if (String.IsNullOrEmpty(s_InstallDirVS2008))
            {
                return null;
            }

            String folderName;

            switch (pi.Type)
            {
                case ProductItemType.CSItemTemplate:
                case ProductItemType.CSItemTemplate2008:
                    folderName = Path.Combine(s_InstallDirVS2008, @"Common7\IDE\ItemTemplates\CSharp\1033");
                    break;

                case ProductItemType.VBItemTemplate:
                case ProductItemType.VBItemTemplate2008:
                    folderName = Path.Combine(s_InstallDirVS2008, @"Common7\IDE\ItemTemplates\VisualBasic\1033");
                    break;

                case ProductItemType.CSProjectTemplate:
                case ProductItemType.CSProjectTemplate2008:
                    folderName = Path.Combine(s_InstallDirVS2008, @"Common7\IDE\ProjectTemplates\CSharp\Windows\1033");
                    break;

                case ProductItemType.VBProjectTemplate:
                case ProductItemType.VBProjectTemplate2008:
                    folderName = Path.Combine(s_InstallDirVS2008, @"Common7\IDE\ProjectTemplates\VisualBasic\Windows\1033");
                    break;

                default:
                    return null;
            }

            return Path.Combine(folderName, Path.GetFileName(pi.ZipPath));
        }

        /// <summary>
        /// Overwrites the destination; a failed copy is logged and returned as CantCopyFile.
        /// </summary>
        private static Result CopyTemplate(String sfn, String dfn, StreamWriter logw)
        {
            WriteLog(logw, LorvoVik.Strings.UpdateEngine.InstallingTemplate,
                Path.GetFileName(sfn), Path.GetDirectoryName(dfn));

            if (!Utils.CopyFile(sfn, dfn, true))
            {
                WriteLnLog(logw, LorvoVik.Strings.UpdateEngine.FAILED);
                return new Result(String.Format(LorvoVik.Strings.UpdateEngine.Errors.CantCopyFile,
                    sfn, dfn));
            }

            WriteLnLog(logw, LorvoVik.Strings.UpdateEngine.SUCCESS);

            return Result.Success;
        }

        /// <summary>
        /// Runs devenv /setup from the IDE root once templates were copied. A missing root, a start
        /// failure or a nonzero exit is wrapped in Register2005Templates.
        /// </summary>
        private static Result RegisterVS2005Templates()
        {
            if (String.IsNullOrEmpty(s_InstallDirVS2005))
            {
                return new Result(LorvoVik.Strings.UpdateEngine.Errors.VS2005NotInstalled);
            }

            try
            {
                using (Process pp = CreateProcess(Path.Combine(s_InstallDirVS2005, @"Common7\IDE\devenv.exe")))
                {
                    pp.StartInfo.Arguments = " /setup";
                    pp.Start();
                    pp.StandardOutput.ReadToEnd();
                    pp.WaitForExit();
                    if (pp.ExitCode != 0)
                    {
                        throw new Exception(LorvoVik.Strings.UpdateEngine.Errors.DevEnvError);
                    }
                }
                return Result.Success;
            }
            catch (Exception ex)
            {
                return new Result(String.Format(LorvoVik.Strings.UpdateEngine.Errors.Register2005Templates, ex.Message));
            }
        }

        /// <summary>
        /// Same for the second IDE, wrapped in Register2008Templates.
        /// </summary>
        private static Result RegisterVS2008Templates()
        {
            if (String.IsNullOrEmpty(s_InstallDirVS2008))
            {
                return new Result(LorvoVik.Strings.UpdateEngine.Errors.VS2008NotInstalled);
            }

            try
            {
                using (Process pp = CreateProcess(Path.Combine(s_InstallDirVS2008, @"Common7\IDE\devenv.exe")))
                {
                    pp.StartInfo.Arguments = " /setup";
                    pp.Start();
                    pp.StandardOutput.ReadToEnd();
                    pp.WaitForExit();
                    if (pp.ExitCode != 0)
                    {
                        throw new Exception(LorvoVik.Strings.UpdateEngine.Errors.DevEnvError);
                    }
                }
                return Result.Success;
            }
            catch (Exception ex)
            {
                return new Result(String.Format(LorvoVik.Strings.UpdateEngine.Errors.Register2008Templates, ex.Message));
            }
        }

        /// <summary>
        /// Copies each template item into every matching IDE folder, stopping at the first failed
        /// copy. It then runs the setup step once per IDE that received a template, so groups
        /// without templates launch nothing.
        /// </summary>
        private static Result InstallTemplates(ProductItemGroup pig, String newFilesRootDir, StreamWriter logw)
        {
            bool installed2005 = false;
            bool installed2008 = false;
            foreach (ProductItem pi in pig.Items)
            {
                String dstFile = GetProductItemVS2005TemplatePath(pi);

                if (dstFile != null)
                {
                    // Templates are copied from the unzipped drop.
                    Result res = CopyTemplate(newFilesRootDir + pi.ZipPath, dstFile, logw);
                    if (res.Code != ResultCodeEnum.Success)
                    {
                        return res;
                    }

                    installed2005 = true;
                }

                dstFile = GetProductItemVS2008TemplatePath(pi);

                if (dstFile != null)
                {
                    Result res = CopyTemplate(newFilesRootDir + pi.ZipPath, dstFile, logw);
                    if (res.Code != ResultCodeEnum.Success)
                    {
                        return res;
                    }

                    installed2008 = true;
                }
            }

            // Setup runs once per IDE, after all copies, not once per template.
            if (installed2005)
            {
                Result res = RegisterVS2005Templates();
                if (res.Code != ResultCodeEnum.Success)
                {
                    return res;
                }
            }
            if (installed2008)
            {
                Result res = RegisterVS2008Templates();
                if (res.Code != ResultCodeEnum.Success)
                {
                    return res;
                }
            }

            return Result.Success;
        }
        #endregion

        #region Product list

        /// <summary>
        /// Fetches the catalog XML, then, under a progress dialog, loads the studios and through
        /// them the products, verifies the test product in test mode and scans the disk for
        /// installed copies.
        /// </summary>
        public static void LoadProductList(Form owner, bool loadProdInfos)
        {
            // The catalog is fetched before the progress dialog opens, with its own retry dialog.
            XmlDocument prods = GetProducts(owner);

            using (ProgressDialog pd = new ProgressDialog(owner, 2000))
            {
                // load studios
                XmlNode c1node = Utils.FindElement(prods.ChildNodes, "VelteNor");
                // The catalog must hold the expected root element with a Studios child, and
                // studios are loaded from that child's elements.
                XmlNode studiosNode = Utils.FindElement(c1node.ChildNodes, "Studios");
                LoadStudios(c1node, studiosNode, loadProdInfos, pd);

                // check tested product was found
                TestVerifyProductFound();

                // The disk scan runs last because it needs every product's groups, including those
                // merged into patches.
                SearchInstalledProducts(pd);
            }
        }

        public static void AddStudio(Studio studio)
        {
            s_Studios.Add(studio);
        }
        public static void AddProduct(Product product)
        {
            s_Products.Add(product);
        }

        /// <summary>
        /// In test mode the product under test must be loaded and have at least one group;
        /// otherwise the exception leaves LoadProductList.
        /// </summary>
        private static void TestVerifyProductFound()
        {
            if (!CommandLine.TestMode)
            {
                return;
            }

            // Prefixes are compared exactly, and CommandLineArgs has lower-cased the prefix it
            // read.
            Product p = s_Products.Find(delegate(Product pp) { return pp.Prefix == CommandLine.TestProductPrefix; });
            if (p == null)
            {
                throw new Exception(String.Format(@"Test ProdInfo mode: cannot find product prefix ""{0}""", CommandLine.TestProductPrefix));
            }
            if (p.Groups.Count == 0)
            {
                throw new Exception(String.Format(@"Test ProdInfo mode: cannot find groupmain in the product being tested (check that ProdInfo is correct)."));
            }
        }

        /// <summary>
        /// After Studio.Load fills the lists: patches receive their base product's groups,
        /// DependsOn references become two-way product links, additional license names become
        /// Guids, and the platform filters are sorted by text.
        /// </summary>
        private static void LoadStudios(XmlNode c1node, XmlNode studiosNode, bool loadProdInfos, ProgressDialog pd)
        {
            pd.LogCaption(Strings.LoadProgress.UpdatingProdInfos, false);

            int studioCount = 0;
            foreach (XmlNode studioNode in studiosNode.ChildNodes)
            {
                // Text, comment and other non-element nodes are skipped, so studioCount counts
                // elements only.
                if (studioNode.NodeType != XmlNodeType.Element)
                {
                    continue;
                }
                Studio.Load(c1node, studiosNode, studioNode, loadProdInfos, pd, studioCount);
                studioCount++;
            }

            // merge base products into their patches
            List<Product> patches = s_Products.FindAll(delegate(Product p)
            {
                return !String.IsNullOrEmpty(p.BaseProductPrefix);
            });
            // Patches are collected into a separate list first because removing one from
            // s_Products inside a foreach over s_Products would throw.
            foreach (Product patch in patches)
            {
                Product p = s_Products.FindByPrefix(patch.BaseProductPrefix);
                if (p == null)
                {
                    // A patch whose base product is not loaded is dropped.
                    s_Products.Remove(patch);
                    continue;
                }
                // The base product's groups are appended after the patch's own.
                p.Groups.ForEach(delegate(ProductItemGroup pig)
                {
                    patch.Groups.Add(pig);
                });
            }

            // merge dependencies
            foreach (Product prod in s_Products)
            {
                foreach (ProductItemGroup pig in prod.Groups)
                {
                    foreach (ProductItem pi in pig.Items)
                    {
                        // The group's own main item is excluded, unknown prefixes are ignored and
                        // duplicate links are avoided on both sides.
                        if (pi != pig.Main && !String.IsNullOrEmpty(pi.DependsOn))
                        {
                            Product p = s_Products.FindByPrefix(pi.DependsOn);
                            if (p != null)
                            {
                                if (!prod.DependsOnProducts.Contains(p))
                                {
                                    prod.DependsOnProducts.Add(p);
                                }
                                if (!p.DependentProducts.Contains(prod))
                                {
                                    p.DependentProducts.Add(prod);
                                }
                            }
                        }
                    }
                }
            }

            //resolve additional license names and guis
            foreach (Product prod in s_Products)
            {
                ResolveAdditionalLicenses(prod);
            }
            foreach (Studio s in s_Studios)
            {
                ResolveAdditionalLicenses(s);
            }

            // Sorted by display text with the default string comparer.
            s_AllPlatformFilters.Sort(delegate(PlatformFilter pf1, PlatformFilter pf2)
            {
                return Comparer<String>.Default.Compare(pf1.ToString(), pf2.ToString());
            });
        }

        /// <summary>
        /// Splits the comma list and trims each name, so "a, b" gives a and b. A studio name is
        /// matched before a product prefix, and unknown names are dropped.
        /// </summary>
        private static void ResolveAdditionalLicenses(ProductBase pb)
        {
            if (!String.IsNullOrEmpty(pb.AdditionalLicenses))
            {
                String[] licenses = pb.AdditionalLicenses.Split(',');
                foreach (String l in licenses)
                {
                    String licenseName = l.Trim();

                    Studio s = s_Studios.Find(licenseName);
                    if (s != null)
                    {
                        pb.AdditionalLicenseGuids.Add(s.Guid);
                        continue;
                    }

                    Product p = s_Products.FindByPrefix(licenseName);
                    if (p != null)
                    {
                        pb.AdditionalLicenseGuids.Add(p.Guid);
                        continue;
                    }
                }
            }
        }
        #endregion

        #region WebCalls

        /// <summary>
        /// Asks for the catalog until it arrives, showing Abort/Retry/Ignore after each failure:
        /// Ignore stops asking, while Abort and Retry both try again. The reply is base64 text of a
        /// compressed stream, which is decoded, inflated with C1ZStreamReader and parsed as XML;
        /// any failure there is fatal.
        /// </summary>
        public static XmlDocument GetProducts(Form messageOwner)
        {
            String compProdXml = null;
            // Starting from Aborted makes the loop run at least once.
            Result res = Result.Aborted;
            while (res.Code != ResultCodeEnum.Success)
            {
                res = GetProducts(true, "dummy", null, out compProdXml);
                if (res.Code != ResultCodeEnum.Success)
                {
                    DialogResult dr = MessageForm.Show(
                        messageOwner,
                        MessageForm.Caption.Error,
                        String.Format(Strings.UpdateEngine.Errors.CantGetProductsFmt, res.Message),
                        MessageBoxButtons.AbortRetryIgnore,
                        MessageBoxIcon.Error);
                    if (dr == DialogResult.Ignore)
                    {
                        break;
                    }
                }
            }

            try
            {
                Byte[] rawData = Convert.FromBase64String(compProdXml);
                using (MemoryStream ms = new MemoryStream(rawData))
                {
                    using (C1ZStreamReader sr = new C1ZStreamReader(ms))
                    {
                        using (StreamReader sr1 = new StreamReader(sr))
                        {
                            XmlDocument doc = new XmlDocument();
                            doc.Load(sr1);
                            return doc;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                MessageForm.Show(
                    messageOwner,
                    MessageForm.Caption.Fatal,
                    String.Format(Strings.UpdateEngine.Errors.CantGetProductsFmt, ex.Message),
                    MessageBoxButtons.OK,
                    MessageBoxIcon.Error);

                Program.Exit(Program.ExitCodes.FatalError);
                return null;
            }
        }

        public static String GetProdInfo(String productPrefix, String dropPrefix, String prodInfoFileName,
            Form messageOwner)
        {
            // Prodinfo text is cached per product prefix, so a local test file seeded by
            // CommandLineArgs is returned from here.
            if (s_CachedProdInfos.ContainsKey(productPrefix))
            {
                return s_CachedProdInfos[productPrefix];
            }
            String xmlDoc = null;
            Result res = Result.Aborted;
            // Same retry dialog as GetProducts, fetched by drop prefix without a version. After
            // Ignore the null text is cached too, so later calls for that prefix do not ask again.
            while (res.Code != ResultCodeEnum.Success)
            {
                res = GetProductTextFile(true, dropPrefix, 0, 0, prodInfoFileName, null, out xmlDoc);
                if (res.Code != ResultCodeEnum.Success)
                {
                    DialogResult dr = MessageForm.Show(
                        messageOwner,
                        MessageForm.Caption.Error,
                        String.Format(Strings.UpdateEngine.Errors.CantGetProdInfoFmt, res.Message),
                        MessageBoxButtons.AbortRetryIgnore,
                        MessageBoxIcon.Error);
                    if (dr == DialogResult.Ignore)
                    {
                        break;
                    }
                }
            }
            s_CachedProdInfos.Add(productPrefix, xmlDoc);
            return xmlDoc;
        }

        /// <summary>
        /// Same fetch-and-cache pattern, keyed by drop prefix.
        /// </summary>
        public static List<String> GetDropZipFileList(String dropPrefix, Form messageOwner)
        {
            if (s_CachedDropZipFileLists.ContainsKey(dropPrefix))
            {
                return s_CachedDropZipFileLists[dropPrefix];
            }

            List<String> files = null;
            Result res = Result.Aborted;
            while (res.Code != ResultCodeEnum.Success)
            {
                res = GetProductFileList(true, dropPrefix, 0, 0, null, out files);
                if (res.Code != ResultCodeEnum.Success)
                {
                    DialogResult dr = MessageForm.Show(
                        messageOwner,
                        MessageForm.Caption.Error,
                        String.Format(Strings.UpdateEngine.Errors.CantGetDropZipListFmt, res.Message),
                        MessageBoxButtons.AbortRetryIgnore,
                        MessageBoxIcon.Error);
                    if (dr == DialogResult.Ignore)
                    {
                        break;
                    }
                }
            }
            s_CachedDropZipFileLists.Add(dropPrefix, files);
            return files;
        }
        #endregion

        #region Searching for installed products
        /// <summary>
        /// Rebuilds every group's LocalMainFiles. It scans the configured and system folders,
        /// checks each group's extra folders, removes entries another product claims as an ordinary
        /// file, and finally trims base products. Any exception ends the search quietly with what
        /// was found so far.
        /// </summary>
        public static void SearchInstalledProducts(ProgressDialog pd)
        {
            pd.LogCaption(Strings.LoadProgress.SearchingProducts, false);
            try
            {
                // reset local main files
                foreach (Product p in s_Products)
                {
                    // Cleared first so that a repeated search does not keep installs that have
                    // gone.
                    foreach (ProductItemGroup pig in p.Groups)
                    {
                        pig.LocalMainFiles.Clear();
                    }
                }

                // Folders are resolved first so that a folder inside a recursive one is not
                // scanned twice.
                List<AssemblyFolder> searchFolders = GetSearchFolders();

                // add local product installations
                foreach (AssemblyFolder dir in searchFolders)
                {
                    SearchInstalledProductsInDirectory(dir, pd);
                }

                // Extra per-group folders are checked after the general scan.
                SearchInstalledProductsInAdditionalDirs(pd);

                // The cross-product cleanup needs all installs recorded first.
                RemoveMainFilesThatArePartOfOtherProducts(pd);

                // drop main files of a base product that lie in the same directory
                // as a main file of one of its dependent products
                foreach (Product p in s_Products)
                {
                    // A base product with dependents and several installs loses each install whose
                    // folder also holds a dependent product's install. For example, installs in A
                    // and B with a dependent in B leave only A.
                    if (p.Installed &&
                        String.IsNullOrEmpty(p.BaseProductPrefix) &&
                        p.DependentProducts.Count > 0 &&
                        p.GroupMain.LocalMainFiles.Count > 1)
                    {
                        int i = 0;
                        while (i < p.GroupMain.LocalMainFiles.Count)
                        {
                            String mfn = p.GroupMain.LocalMainFiles[i];
                            String mdir = Path.GetDirectoryName(mfn);
                            bool removed = false;
                            foreach (Product dp in p.DependentProducts)
                            {
                                foreach (String sDpMfn in dp.GroupMain.LocalMainFiles)
                                {
                                    if (String.Compare(mdir, Path.GetDirectoryName(sDpMfn), true) == 0)
                                    {
                                        removed = true;
                                        break;
                                    }
                                }
                                if (removed)
                                {
                                    break;
                                }
                            }
                            if (removed)
                            {
                                p.GroupMain.LocalMainFiles.RemoveAt(i);
                            }
                            else
                            {
                                i++;
                            }
                        }
                    }
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// For each product in the update list, collects installed related products, dependents and
        /// dependencies alike, that are not in the list themselves and share an install folder with
        /// it.
        /// </summary>
        public static ProductDependenciesList GetDependentProductsToUpdate(List<Product> products)
        {
            ProductDependenciesList rslt = new ProductDependenciesList();
            foreach (Product p in products)
            {
                foreach (Product pd in p.DependentProducts)
                {
                    if (DependentProductShouldBeUpdated(p, pd, products))
                    {
                        ProductDependencies pdep = rslt.FindOrAdd(p);
                        pdep.DependentProducts.Add(pd);
                    }
                }
                foreach (Product pd in p.DependsOnProducts)
                {
                    if (DependentProductShouldBeUpdated(p, pd, products))
                    {
                        ProductDependencies pdep = rslt.FindOrAdd(p);
                        pdep.DependsOnProducts.Add(pd);
                    }
                }
            }
            return rslt;
        }

        /// <summary>
        /// User-configured folders are searched recursively and SysDirectories only at top level.
        /// After sorting with AssemblyFolder.Compare, any folder that is a subfolder of an earlier
        /// recursive one is removed. The walk runs from the end so that removals do not shift
        /// indexes still to be visited.
        /// </summary>
        private static List<AssemblyFolder> GetSearchFolders()
        {
            List<AssemblyFolder> rslt = new List<AssemblyFolder>();

            // Without ProgramOptions or its folder list, only system folders are searched.
            if (ProgramOptions.Instance != null && ProgramOptions.Instance.Directories != null)
            {
                foreach (String d in ProgramOptions.Instance.Directories)
                {
                    rslt.Add(new AssemblyFolder(d, true));
                }
            }
            foreach(String d in SysDirectories)
            {
                rslt.Add(new AssemblyFolder(d, false));
            }

            rslt.Sort(delegate(AssemblyFolder af1, AssemblyFolder af2)
            {
                return AssemblyFolder.Compare(af1, af2);
            });

            for (int i = rslt.Count - 1; i >= 0; i--)
            {
                for (int j = i - 1; j >= 0; j--)
                {
                    if (rslt[j].IsRecurse && rslt[i].IsSubFolderOf(rslt[j]))
                    {
                        rslt.RemoveAt(i);
                        break;
                    }
                }
            }

            return rslt;
        }

        /// <summary>
        /// Depth-first collection of file paths: recursive folders descend into subfolders, others
        /// list top-level files only. A true result from LogDir skips the folder, and DoEvents
        /// keeps the dialog responsive. Errors on single entries are ignored; an error listing the
        /// folder itself reaches the caller.
        /// </summary>
        private static void AddFiles(AssemblyFolder dir, List<String> list, ProgressDialog pd)
        {
            if (pd != null)
            {
                if (pd.LogDir(dir.FolderPath, false))
                {
                    return;
                }
                Application.DoEvents();
            }

            String[] files;
            if (dir.IsRecurse)
            {
                files = Directory.GetFileSystemEntries(dir.FolderPath);
            }
            else
            {
                files = Directory.GetFiles(dir.FolderPath, "*", SearchOption.TopDirectoryOnly);
            }
            foreach (String name in files)
            {
                try
                {
                    // Entries from GetFileSystemEntries include folders, which are told apart by
                    // their attributes.
                    if ((File.GetAttributes(name) & FileAttributes.Directory) != 0)
                    {
                        if (dir.IsRecurse)
                        {
                            AddFiles(new AssemblyFolder(name, true), list, pd);
                        }
                    }
                    else
                    {
                        list.Add(name);
                    }
                }
                catch (Exception)
                { }
            }
        }

        private static List<String> GetFiles(AssemblyFolder root, ProgressDialog pd)
        {
            List<String> files = new List<String>();
            // A true LogDir result returns an empty list for this root.
            if (pd != null && pd.LogDir(root.FolderPath, true))
            {
                return files;
            }
            AddFiles(root, files, pd);
            return files;
        }

        /// <summary>
        /// True when path mainFileName is where one of the group's non-main, independent File items
        /// sits for any recorded install of the group.
        /// </summary>
        private static bool GroupContainsFileAsNotMainFile(ProductItemGroup pig, String mainFileName)
        {
            if (pig.LocalMainFiles.Count <= 0)
            {
                return false;
            }
            foreach (String mainFile in pig.LocalMainFiles)
            {
                foreach (ProductItem pi in pig.Items)
                {
                    // Items with a DependsOn belong to another product and are ignored, as is the
                    // group's main item.
                    if (pi != pig.Main && pi.Type == ProductItemType.File && String.IsNullOrEmpty(pi.DependsOn))
                    {
                        if (String.Compare(GetLocalFileName(pi, mainFile), mainFileName, true) == 0)
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Refuses a path that coincides with a File item of an install already recorded in the
        /// group, so an ordinary file of one install is not taken for another install; otherwise
        /// appends it and returns true.
        /// </summary>
        private static bool AddLocalMainFile(ProductItemGroup pig, String file)
        {
            foreach (String mainFile in pig.LocalMainFiles)
            {
                foreach (ProductItem pi in pig.Items)
                {
                    if (pi.Type == ProductItemType.File)
                    {
                        String fileName = GetProductItemLocalFileName(pi, mainFile);
                        if (String.Compare(fileName, file, true) == 0)
                        {
                            return false;
                        }
                    }
                }
            }
            pig.LocalMainFiles.Add(file);
            return true;
        }

        /// <summary>
        /// Special rules for three main file names, decided by the file's build number against
        /// 40000, where an unreadable version counts as below. For the first name, and only for its
        /// GUID, installs below 40000 are kept. For the other two, an install below 40000 is kept
        /// only when the group also ships the first DLL, and one at or above 40000 only when it
        /// does not. Returns true whenever a name matched, so the caller skips the normal add.
        /// </summary>
        private static bool HandleC1ReportFile(Product p, ProductItemGroup pig, String mainFileName, String file)
        {
            if (p.Guid == s_C1ReportGuid && String.Compare(mainFileName, @"C1.Win.C1Report.2.dll", true) == 0)
            {
                Build build = Build.ParseFromFileVersion(file);
                // For example, a build of 39999 is kept and one of 40000 is not.
                if (build == null || build.Buildnum < 40000)
                {
                    AddLocalMainFile(pig, file);
                }
                return true;
            }
            else if (String.Compare(mainFileName, @"c1.web.c1webreport.2.dll", true) == 0)
            {
                bool containsC1Report = ContainsC1WinReport(pig);

                Build build = Build.ParseFromFileVersion(file);
                if (build == null || build.Buildnum < 40000)
                {
                    if (containsC1Report)
                    {
                        AddLocalMainFile(pig, file);
                    }
                }
                else
                {
                    if (!containsC1Report)
                    {
                        AddLocalMainFile(pig, file);
                    }
                }
                return true;
            }
            else if (p.Guid == s_C1ReportDesignerGuid && String.Compare(mainFileName, @"C1.Win.C1ReportDesigner.2.dll") == 0)
            {
                // The third name is compared case-sensitively, unlike the other two.
                bool containsC1Report = ContainsC1WinReport(pig);

                Build build = Build.ParseFromFileVersion(file);
                if (build == null || build.Buildnum < 40000)
                {
                    if (containsC1Report)
                    {
                        AddLocalMainFile(pig, file);
                    }
                }
                else
                {
                    if (!containsC1Report)
                    {
                        AddLocalMainFile(pig, file);
                    }
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Matches any item's file name against the first special name, ignoring case.
        /// </summary>
        private static bool ContainsC1WinReport(ProductItemGroup pig)
        {
            foreach (ProductItem pi in pig.Items)
            {
                if (String.Compare(Path.GetFileName(pi.ZipPath), @"C1.Win.C1Report.2.dll", true) == 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// For each file, the name is compared with every base product's main file name, and a
        /// match counts only if the major number of the file's version fits the group's platform. A
        /// matched file is recorded as an install, then each further group is looked for relative
        /// to that file's folder. The file version is read at most once per file.
        /// </summary>
        private static void SearchInstalledProductsInDirectory(AssemblyFolder asmFldr, ProgressDialog pd)
        {
            if (!asmFldr.IsValid)
            {
                return;
            }

            try
            {
                // An error anywhere ends this folder's scan and keeps the installs already
                // recorded.
                List<String> files = GetFiles(asmFldr, pd);

                // check every file...
                for (int i = 0; i < files.Count; i++)
                {
                    // update progress bar
                    if (pd != null)
                    {
                        // This phase fills the first half of the bar; for example, file 10 of 40
                        // shows 12.
                        pd.LogPercent(i * 50 / files.Count);
                        Application.DoEvents();
                    }

                    String f = files[i];
                    String fileName = Path.GetFileName(f);

                    Build fileBuild = null;
                    bool parsedFileBuild = false;

                    // check every product...
                    foreach (Product p in s_Products)
                    {
                        // Patches are skipped because they carry their base product's groups.
                        if (!String.IsNullOrEmpty(p.BaseProductPrefix))
                        {
                            continue;
                        }

                        // check main file name
                        String mainFileName = Path.GetFileName(p.GroupMain.Main.ZipPath);
                        bool fileMatch = String.Compare(fileName, mainFileName, true) == 0;

                        if (fileMatch)
                        {
                            // The version is parsed lazily, only for files whose name matches some
                            // product.
                            if (!parsedFileBuild)
                            {
                                fileBuild = Build.ParseFromFileVersion(f);
                                parsedFileBuild = true;
                            }
                            fileMatch = fileBuild != null && GroupPlatformMatch(p, p.GroupMain, fileBuild.Major);
                        }

                        if (fileMatch)
                        {
                            // Special-cased names decide for themselves whether to add; other
                            // files are added normally.
                            if (!HandleC1ReportFile(p, p.GroupMain, mainFileName, f))
                            {
                                AddLocalMainFile(p.GroupMain, f);
                            }
                            // Groups from index 1 on are looked for at their MainRelativePath
                            // under the matched file's folder.
                            String fullDir = Path.GetDirectoryName(f);
                            for(int j = 1; j < p.Groups.Count; j++)
                            {
                                ProductItemGroup currentGroup = p.Groups[j];
                                String path = Path.Combine(fullDir, currentGroup.MainRelativePath);
                                path = PathCombine(path, Path.GetFileName(currentGroup.Main.ZipPath));
                                if (File.Exists(path))
                                {
                                    // Groups with a fixed platform version are taken without a
                                    // version check; otherwise an unreadable version is accepted
                                    // too.
                                    if (currentGroup.Main.PlatformVersion > 0)
                                    {
                                        AddLocalMainFile(currentGroup, path);
                                    }
                                    else
                                    {
                                        Build build = Build.ParseFromFileVersion(path);
                                        if (build == null || GroupPlatformMatch(p, currentGroup, build.Major))
                                        {
                                            AddLocalMainFile(currentGroup, path);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// The group's platform version overrides the product's when it is positive. A match needs
        /// equality or a listing in UpdatePlatformVersions, where 0 matches anything. For example,
        /// with product 2, group 0 and list {3}, major 2 or 3 matches and 4 does not.
        /// </summary>
        private static bool GroupPlatformMatch(Product p, ProductItemGroup pig, int version)
        {
            int v;
            if (pig.PlatformVersion > 0)
            {
                v = pig.PlatformVersion;
            }
            else
            {
                v = p.PlatformVersion;
            }
            if (v == version)
            {
                return true;
            }
            // Without an update list only exact equality matches.
            if (pig.UpdatePlatformVersions == null)
            {
                return false;
            }
            if (pig.UpdatePlatformVersions.Contains(0) || pig.UpdatePlatformVersions.Contains(version))
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Each group may name extra folders; its main file there is added when its version
        /// matches.
        /// </summary>
        private static void SearchInstalledProductsInAdditionalDirs(ProgressDialog pd)
        {
            foreach (Product p in s_Products)
            {
                foreach (ProductItemGroup pig in p.Groups)
                {
                    if (pig.AdditionalSearchDirs != null)
                    {
                        foreach (String d in pig.AdditionalSearchDirs)
                        {
                            String mainFileName = PathCombine(d, Path.GetFileName(pig.Main.ZipPath));
                            if (File.Exists(mainFileName))
                            {
                                Build build = Build.ParseFromFileVersion(mainFileName);
                                // An unreadable version skips that folder.
                                if (build != null && GroupPlatformMatch(p, pig, build.Major))
                                {
                                    AddLocalMainFile(pig, mainFileName);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Drops an install from a group when another product's group, judged from its own recorded
        /// installs, expects an ordinary file at that same path. This phase fills the second half
        /// of the bar; for example, product 3 of 10 shows 65.
        /// </summary>
        private static void RemoveMainFilesThatArePartOfOtherProducts(ProgressDialog pd)
        {
            // remove entries that are part of studio (for example, C1.Win.C1Sizer.2.dll that is a part ofVelteNor Studio.NET 2.0, but were added during dir scanning)
            for (int i = 0; i < s_Products.Count; i++)
            {
                if (pd != null)
                {
                    pd.LogPercent(50 + i * 50 / s_Products.Count);
                    Application.DoEvents();
                }

                // check every product
                Product p = s_Products[i];
                foreach (ProductItemGroup pig in p.Groups)
                {
                    // check if some of its main files are part of other product
                    int j = 0;
                    // A while loop because RemoveAt leaves j on the next entry.
                    while (j < pig.LocalMainFiles.Count)
                    {
                        String mainFile = pig.LocalMainFiles[j];
                        bool removed = false;

                        // check every other product
                        foreach (Product op in s_Products)
                        {
                            // A product's groups are never compared with each other, because the
                            // whole product is skipped.
                            if (op == p)
                            {
                                continue;
                            }
                            foreach (ProductItemGroup opig in op.Groups)
                            {
                                if (opig == pig)
                                {
                                    continue;
                                }

                                // check if "mainFile" is not main in opig but the rest of files are in place
                                if (GroupContainsFileAsNotMainFile(opig, mainFile))
                                {
                                    removed = true;
                                    break;
                                }
                            }
                            if (removed)
                            {
                                break;
                            }
                        }
                        if (removed)
                        {
                            pig.LocalMainFiles.RemoveAt(j);
                        }
                        else
                        {
                            j++;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors the install layout inside the backup folder. Main files go directly in it, and
        /// other files go under the item's relative path with ".." replaced by "_updir_" so they
        /// stay inside. A rooted path loses its first three characters, so C:\x\y becomes x\y.
        /// Other types get null.
        /// </summary>
        private static String GetProductItemBackupFileName(ProductItem pi, String dir)
        {
            switch (pi.Type)
            {
                case ProductItemType.FileMain:
                    return PathCombine(dir, Path.GetFileName(pi.ZipPath));

                case ProductItemType.File:
                    String fileName = Path.GetFileName(pi.ZipPath);
                    if (!String.IsNullOrEmpty(pi.Path))
                    {
                        String tempPath = pi.Path.Replace("..", "_updir_");
                        if (Path.IsPathRooted(tempPath))
                        {
                            return PathCombine(Path.Combine(dir, tempPath.Substring(3)), fileName);
                        }
                        else
                        {
                            return PathCombine(Path.Combine(dir, tempPath), fileName);
                        }
                    }
                    else
                    {
                        return PathCombine(dir, fileName);
                    }

                default:
                    return null;
            }
        }

        /// <summary>
        /// Main items are the main file itself. Other files go to the item's absolute path, to its
        /// path relative to the main file's folder, or to that folder when no path is set. Other
        /// types get null.
        /// </summary>
        private static String GetProductItemLocalFileName(ProductItem pi, String mainFileName)
        {
            switch (pi.Type)
            {
                case ProductItemType.FileMain:
                    return mainFileName;

                case ProductItemType.File:
                    String fileName = Path.GetFileName(pi.ZipPath);
                    if (!String.IsNullOrEmpty(pi.Path))
                    {
                        if (Path.IsPathRooted(pi.Path))
                        {
                            return PathCombine(pi.Path, fileName);
                        }
                        else
                        {
                            return PathCombine(Path.Combine(Path.GetDirectoryName(mainFileName), pi.Path), fileName);
                        }
                    }
                    else
                    {
                        return PathCombine(Path.GetDirectoryName(mainFileName), fileName);
                    }

                default:
                    return null;
            }
        }

        /// <summary>
        /// True only for an installed product outside the update list that has an install in the
        /// same folder as any install of the updated product, compared case-insensitively.
        /// </summary>
        private static bool DependentProductShouldBeUpdated(
            Product updatedProduct, Product dependedProduct, List<Product> products)
        {
            if (!dependedProduct.Installed)
            {
                return false;
            }
            if (products.Contains(dependedProduct))
            {
                return false;
            }

            foreach (ProductItemGroup pig in updatedProduct.Groups)
            {
                foreach (String s in pig.LocalMainFiles)
                {
                    String dir = Path.GetDirectoryName(s);
                    foreach (ProductItemGroup dpig in dependedProduct.Groups)
                    {
                        foreach (String sDp in dpig.LocalMainFiles)
                        {
                            if (String.Compare(dir, Path.GetDirectoryName(sDp), true) == 0)
                            {
                                return true;
                            }
                        }
                    }
                }
            }
            return false;
        }
        #endregion

        #region Misc

        /// <summary>
        /// Keeps the larger (year, version) pair, comparing year first: (11, 1) beats (10, 4).
        /// </summary>
        private static void MaxVersion(ref int my, ref int mv, int y, int v)
        {
            if (y > my || (y == my && v > mv))
            {
                my = y;
                mv = v;
            }
        }

        /// <summary>
        /// Probes writability by creating, then deleting, a new file under the first unused
        /// numbered name. Any exception means the folder is unusable.
        /// </summary>
        private static bool CheckDir(string dir)
        {
            try
            {
                String fileName = null;
                int i = 0;
                while (true)
                {
                    // For example c1livetempfile0.tmp, then c1livetempfile1.tmp if the first
                    // exists.
                    fileName = String.Format("{0}c1livetempfile{1}.tmp", dir, i);
                    if (!File.Exists(fileName))
                    {
                        break;
                    }
                    i++;
                }

                // CreateNew fails if the file appeared in the meantime, which also counts as
                // unusable.
                using (FileStream fs = new FileStream(fileName, FileMode.CreateNew))
                { }
                File.Delete(fileName);
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Only File items start from the main file's folder; the item's path, if any, is joined
        /// after it.
        /// </summary>
        private static String GetLocalFileName(ProductItem item, String mainFileName)
        {
            String dir = null;
            switch (item.Type)
            {
                case ProductItemType.File:
                    dir = Path.GetDirectoryName(mainFileName);
                    break;
            }

            if (!String.IsNullOrEmpty(item.Path))
            {
                dir = Path.Combine(dir, item.Path);
            }

            return PathCombine(dir, Path.GetFileName(item.ZipPath));
        }

        /// <summary>
        /// Normalises the joined path against the current directory, resolving ".." parts; a rooted
        /// second part replaces the first.
        /// </summary>
        private static String PathCombine(String p1, String p2)
        {
            return Path.GetFullPath(Path.Combine(p1, p2));
        }

        /// <summary>
        /// Writes without a line break so that the SUCCESS or FAILED word from WriteLnLog ends the
        /// same log line.
        /// </summary>
        private static void WriteLog(StreamWriter logw, String mask, params object[] parameters)
        {
            logw.Write(String.Format(mask, parameters));
        }
        private static void WriteLnLog(StreamWriter logw, String mask, params object[] parameters)
        {
            WriteLog(logw, mask + "\r\n", parameters);
        }
        #endregion

        #region Variables

        /// <summary>
        /// Null until SysDirectories is first read.
        /// </summary>
        private static List<String> s_SysDirectories = null;
        /// <summary>
        /// Sorted by text at the end of LoadStudios.
        /// </summary>
        private static List<PlatformFilter> s_AllPlatformFilters = new List<PlatformFilter>();
        /// <summary>
        /// Prodinfo texts keyed by product prefix and zip file lists keyed by drop prefix; either
        /// may hold null after an ignored failure.
        /// </summary>
        private static Dictionary<String, String> s_CachedProdInfos = new Dictionary<String, String>();
        private static Dictionary<String, List<String>> s_CachedDropZipFileLists = new Dictionary<String, List<String>>();
        /// <summary>
        /// Maps a drop URL to a zip kept in TempDir after an install; later installs of the same
        /// drop reuse it while the file exists.
        /// </summary>
        private static Dictionary<String, String> s_DownloadedDropZips = new Dictionary<String, String>();

        private static Build s_ElveRaBuild;
        private static CommandLineArgs s_CmdLine;
        /// <summary>
        /// IDE roots from GetVSDirs; null when that IDE is absent.
        /// </summary>
        private static String s_InstallDirVS2005;
        private static String s_InstallDirVS2008;
        private static String s_TempDir;
        private static String s_BackupDir;
        /// <summary>
        /// Path of the gacutil copy written by InitGacutil.
        /// </summary>
        private static String s_Gacutil;
        private static bool s_VSRunning;

        private static Products s_Products;
        private static Studios s_Studios;

        private static ProductUpdater s_Updater;
        private static ProductChecker s_Checker;

        #endregion
        #region download

        /// <summary>
        /// Delegates to DownloadDialog.DoDownload; the self-update paths use it, while the updater
        /// worker uses Downloader directly.
        /// </summary>
        public static Result DownloadFile(String url, String fileName, bool allowCancel)
        {
            return DownloadDialog.DoDownload(url, fileName, allowCancel);
        }

        /// <summary>
        /// Extracts into TempDir\&lt;zip name without extension&gt;\ and returns the full paths of
        /// the extracted files. Directory entries only create folders, and file entries are placed
        /// after normalising both separators. An entry whose folder or target resolves outside the
        /// folder aborts extraction with a failed Result, leaving earlier files in place.
        /// </summary>
        private static Result UnzipFile(String fileName, out String dir, out Files files)
        {
            files = null;
            // For example, Foo.zip extracts into TempDir\Foo\.
            dir = TempDir + Path.GetFileNameWithoutExtension(fileName) + "\\";
            if (!Utils.CreateDir(dir))
            {
                return new Result(ResultCodeEnum.Failed, String.Format(Strings.UpdateEngine.Errors.CantCreateDir, dir));
            }

            files = new Files();
            try
            {
                using (C1ZipFile zip = new C1ZipFile(fileName, false))
                {
                    for (int i = 0; i < zip.Entries.Count; i++)
                    {
                        C1ZipEntry entry = zip.Entries[i];
                        if ((entry.Attributes & FileAttributes.Directory) != 0)
                        {
                            String entryDir = PathCombine(dir, entry.FileName);
                            if (!IsPathInsideDir(entryDir, dir))
                            {
                                throw new IOException(String.Format("Entry \"{0}\" points outside the extraction folder.", entry.FileName));
                            }
                            if (!Utils.CreateDir(entryDir))
                            {
                                return new Result(ResultCodeEnum.Failed, String.Format(Strings.UpdateEngine.Errors.CantCreateDir, entryDir));
                            }
                            continue;
                        }

                        String entryDirName = Path.GetDirectoryName(entry.FileName);
                        String targetDir;
                        if (String.IsNullOrEmpty(entryDirName))
                        {
                            targetDir = dir;
                        }
                        else
                        {
                            // For example, entry a/b/c.dll goes to <dir>\a\b\c.dll, while ../x.dll
                            // resolves above dir and is refused.
                            entryDirName = entryDirName.Replace('\\', Path.DirectorySeparatorChar);
                            entryDirName = entryDirName.Replace('/', Path.DirectorySeparatorChar);
                            targetDir = PathCombine(dir, entryDirName);
                            if (!IsPathInsideDir(targetDir, dir))
                            {
                                throw new IOException(String.Format("Entry \"{0}\" points outside the extraction folder.", entry.FileName));
                            }
                            if (!Utils.CreateDir(targetDir))
                            {
                                return new Result(ResultCodeEnum.Failed, String.Format(Strings.UpdateEngine.Errors.CantCreateDir, targetDir));
                            }
                        }

                        // The final file path is checked as well as its folder.
                        String targetFile = PathCombine(targetDir, Path.GetFileName(entry.FileName));
                        if (!IsPathInsideDir(targetFile, dir))
                        {
                            throw new IOException(String.Format("Entry \"{0}\" points outside the extraction folder.", entry.FileName));
                        }
                        zip.Entries.Extract(i, targetFile);
                        files.Add(targetFile);
                    }
                }
                return Result.Success;
            }
            catch (Exception ex)
            {
                return new Result(ResultCodeEnum.Failed, String.Format(Strings.UpdateEngine.Errors.Extracting, fileName, ex.Message));
            }
        }

        /// <summary>
        /// Compares full paths case-insensitively against the base with a trailing separator, so
        /// C:\t\ab does not count as inside C:\t\a; the base folder itself counts as inside.
        /// </summary>
        private static bool IsPathInsideDir(String path, String baseDir)
        {
            String sep = Path.DirectorySeparatorChar.ToString();
            String fullBase = Path.GetFullPath(baseDir);
            if (!fullBase.EndsWith(sep))
            {
                fullBase += sep;
            }
            String fullPath = Path.GetFullPath(path);
            if (!fullPath.EndsWith(sep) && String.Compare(fullPath + sep, fullBase, StringComparison.OrdinalIgnoreCase) == 0)
            {
                return true;
            }
            return fullPath.StartsWith(fullBase, StringComparison.OrdinalIgnoreCase);
        }

        #endregion

        #region Web

        /// <summary>
        /// Starts one asynchronous service call, passing st as its user state.
        /// </summary>
        private delegate void DoCall(UpdateService us, AsyncState st);

        /// <summary>
        /// Per-call mailbox: a completion handler stores the event args here, and DoWebCall polls
        /// for them.
        /// </summary>
        private class AsyncState
        {
            public EventArgs Args;
            public AsyncState()
            {
                Args = null;
            }
        }

        /// <summary>
        /// Each completion handler only stores its args in the call's AsyncState; DoWebCall
        /// interprets them.
        /// </summary>
        private static void us_CheckInitialCompleted(object sender, CheckInitialCompletedEventArgs e)
        {
            ((AsyncState)e.UserState).Args = e;
        }

        private static void us_getProductsCompleted(object sender, getProductsCompletedEventArgs e)
        {
            ((AsyncState)e.UserState).Args = e;
        }

        private static void us_getLatestCompleted(object sender, getLatestCompletedEventArgs e)
        {
            ((AsyncState)e.UserState).Args = e;
        }

        private static void us_getLatestQuarterCompleted(object sender, getLatestQuarterCompletedEventArgs e)
        {
            ((AsyncState)e.UserState).Args = e;
        }

        private static void us_getReadmeCompleted(object sender, getReadmeCompletedEventArgs e)
        {
            ((AsyncState)e.UserState).Args = e;
        }

        private static void us_getTextFileCompleted(object sender, getTextFileCompletedEventArgs e)
        {
            ((AsyncState)e.UserState).Args = e;
        }

        private static void us_getFileListCompleted(object sender, getFileListCompletedEventArgs e)
        {
            ((AsyncState)e.UserState).Args = e;
        }

        private static void us_getAvailableCompleted(object sender, getAvailableCompletedEventArgs e)
        {
            ((AsyncState)e.UserState).Args = e;
        }

        /// <summary>
        /// Each call gets a new service proxy that uses the default system web proxy, with every
        /// completion event wired to a storing handler.
        /// </summary>
        static UpdateService CreateUpdateService()
        {
            UpdateService us = new UpdateService();
            us.Proxy = WebRequest.DefaultWebProxy;

            us.CheckInitialCompleted += us_CheckInitialCompleted;
            us.getProductsCompleted += us_getProductsCompleted;
            us.getLatestCompleted += us_getLatestCompleted;
            us.getLatestQuarterCompleted += us_getLatestQuarterCompleted;
            us.getReadmeCompleted += us_getReadmeCompleted;
            us.getAvailableCompleted += us_getAvailableCompleted;
            us.getTextFileCompleted += us_getTextFileCompleted;
            us.getFileListCompleted += us_getFileListCompleted;

            return us;
        }

        /// <summary>
        /// Runs one async call and polls every 5 ms for completion, cancellation or timeout. Each
        /// attempt may last WebAccessTimeout/7 seconds, doubled with every retry, capped by a
        /// window of WebAccessTimeout seconds from that attempt's start. With 70, attempts last 10,
        /// 20 and 40 s, then one is cut at 70 s and the dialog appears. Retry adds 30 s to the
        /// setting (at most 600) and restarts the doubling; any other choice returns Timeout.
        /// </summary>
        private static Result DoWebCall<T>(DoCall doCall,
            bool doEvents, IWebOperationCallback callback, out T asyncArgs) where T: System.ComponentModel.AsyncCompletedEventArgs
        {
            asyncArgs = null;

            int timeoutCount = 0;
            while (true)
            {
                // a single call gets a seventh of ProgramOptions.Instance.WebAccessTimeout
                double totalTimeoutSingle = ProgramOptions.Instance.WebAccessTimeout / 7;
                // Ticks are 100 ns, so seconds are multiplied by 10,000,000.
                long totalTimeout = (long)(totalTimeoutSingle * 10000000);

                DateTime now = DateTime.Now;
                // The window is recomputed on every pass of the outer loop.
                long totalTimeout1 = now.Ticks + ProgramOptions.Instance.WebAccessTimeout * 10000000L;

                using (UpdateService us = CreateUpdateService())
                {
                    AsyncState st = new AsyncState();
                    // The call returns at once; completion arrives later through a handler into
                    // st.
                    doCall(us, st);

                    // call timeout for next call is incremented
                    long singleTimeout = totalTimeout * (int)Math.Pow(2, timeoutCount);
                    DateTime now1 = DateTime.Now;
                    long totalTimeout0 = now1.Ticks + singleTimeout;
                    // Waits until this attempt's own limit or the window's end, whichever comes
                    // first.
                    while (now1.Ticks < Math.Min(totalTimeout1, totalTimeout0))
                    {
                        // do we have the result?
                        if (st.Args != null)
                        {
                            // A cancelled call or a RequestCanceled error caused by Abort gives
                            // Aborted. Any other error becomes a failure carrying its message, and
                            // args of an unexpected type give Unexpected.
                            asyncArgs = st.Args as T;
                            if (asyncArgs != null)
                            {
                                if (asyncArgs.Cancelled)
                                {
                                    return Result.Aborted;
                                }
                                else if (asyncArgs.Error != null)
                                {
                                    WebException wex = asyncArgs.Error as WebException;
                                    if (wex != null && wex.Status == WebExceptionStatus.RequestCanceled)
                                    {
                                        return Result.Aborted;
                                    }
                                    return new Result(asyncArgs.Error.Message);
                                }
                                return Result.Success;
                            }
                            else
                            {
                                return Result.Unexpected;
                            }
                        }
                        else
                        {
                            // check if we have to cancel operation
                            if (callback != null && callback.Cancelled)
                            {
                                // Stop or Close on a worker arrive here through Cancelled, and
                                // Abort ends the pending request.
                                us.Abort();
                                return Result.Aborted;
                            }

                            // sleep a little
                            if (doEvents)
                            {
                                // Pumping messages keeps the window responsive when the call is
                                // made from the UI thread; the workers' version lookups pass
                                // false.
                                Application.DoEvents();
                            }
                            // The short sleep keeps the poll from spinning the CPU.
                            Thread.Sleep(5);
                        }

                        now1 = DateTime.Now;
                    }

                    // cancel call depending on whether it's a timeout
                    us.Abort();
                }

                // An attempt that ran out of time is retried with twice the time of the one
                // before.
                timeoutCount++;

                // abort call if it's a timeout
                if (DateTime.Now.Ticks > totalTimeout1)
                {
                    // Reached only when an attempt lasted the whole window; the dialog has no
                    // owner window.
                    DialogResult dr = MessageForm.Show(
                        null,
                        MessageForm.Caption.Error,
                        Strings.UpdateEngine.Result.Timeout,
                        MessageBoxButtons.AbortRetryIgnore,
                        MessageBoxIcon.Error);

                    if (dr != DialogResult.Retry)
                    {
                        break;
                    }

                    // retry with a longer timeout
                    ProgramOptions.Instance.WebAccessTimeout = Math.Min(ProgramOptions.Instance.WebAccessTimeout + 30, 600);
                    // Doubling restarts from the base attempt time, recomputed from the raised
                    // setting.
                    timeoutCount = 0;
                }
            }
            return Result.Timeout;
        }

        /// <summary>
        /// Calls CheckInitial only to learn whether the service answers; the Result is all that is
        /// returned.
        /// </summary>
        public static Result CheckConnect(bool doEvents, IWebOperationCallback callback)
        {
            System.ComponentModel.AsyncCompletedEventArgs asyncArgs;

            Result res = DoWebCall<System.ComponentModel.AsyncCompletedEventArgs>(delegate(UpdateService us, AsyncState st)
            {
                us.CheckInitialAsync(st);
            }, doEvents, callback, out asyncArgs);

            return res;
        }

        /// <summary>
        /// productsXml stays empty unless the call succeeds.
        /// </summary>
        public static Result GetProducts(bool doEvents, String param, IWebOperationCallback callback, out String productsXml)
        {
            productsXml = String.Empty;

            getProductsCompletedEventArgs asyncArgs;

            Result res = DoWebCall<getProductsCompletedEventArgs>(delegate(UpdateService us, AsyncState st)
            {
                us.getProductsAsync(param, st);
            }, doEvents, callback, out asyncArgs);

            if (res.Code == ResultCodeEnum.Success)
            {
                productsXml = asyncArgs.Result;
            }
            return res;
        }

        public static Result GetLatestProductUrl(bool doEvents, String productPrefix, IWebOperationCallback callback, out String productUrl)
        {
            // For the product under test, the local zip path is returned as the URL without a web
            // call.
            if (CommandLine.IsTestDropZip(productPrefix))
            {
                productUrl = CommandLine.TestDropZipPath;
                return Result.Success;
            }

            productUrl = null;
            getLatestCompletedEventArgs asyncArgs;

            Result res = DoWebCall<getLatestCompletedEventArgs>(delegate(UpdateService us, AsyncState st)
            {
                us.getLatestAsync(productPrefix,  st);
            }, doEvents, callback, out asyncArgs);

            if (res.Code == ResultCodeEnum.Success)
            {
                productUrl = asyncArgs.Result;
            }
            return res;
        }

        /// <summary>
        /// The period is sent as year and period run together, so year 12 and period 3 give "123".
        /// The product under test again answers with the local zip.
        /// </summary>
        public static Result GetLatestQuarterProductUrl(bool doEvents, String productPrefix, int year, int period, IWebOperationCallback callback, out String productUrl)
        {
            if (CommandLine.IsTestDropZip(productPrefix))
            {
                productUrl = CommandLine.TestDropZipPath;
                return Result.Success;
            }

            productUrl = null;
            getLatestQuarterCompletedEventArgs asyncArgs;

            Result res = DoWebCall<getLatestQuarterCompletedEventArgs>(delegate(UpdateService us, AsyncState st)
            {
                us.getLatestQuarterAsync(productPrefix, String.Format("{0}{1}", year, period), st);
            }, doEvents, callback, out asyncArgs);

            if (res.Code == ResultCodeEnum.Success)
            {
                productUrl = asyncArgs.Result;
            }
            return res;
        }

        /// <summary>
        /// The reply lists URLs separated by its own first character, and empty pieces are dropped.
        /// A successful call with a null reply leaves productUrls null.
        /// </summary>
        public static Result GetAvailableProductUrls(bool doEvents, String productPrefix, IWebOperationCallback callback, out List<String> productUrls)
        {
            if (CommandLine.IsTestDropZip(productPrefix))
            {
                productUrls = new List<String>(1);
                productUrls.Add(CommandLine.TestDropZipPath);
                return Result.Success;
            }

            productUrls = null;
            getAvailableCompletedEventArgs asyncArgs;

            Result res = DoWebCall<getAvailableCompletedEventArgs>(delegate(UpdateService us, AsyncState st)
            {
                us.getAvailableAsync(productPrefix, String.Empty, st);
            }, doEvents, callback, out asyncArgs);

            if (res.Code == ResultCodeEnum.Success && asyncArgs.Result != null)
            {
                // asyncArgs.Result = "|upl1|upl2|upl3..."
                String[] items = asyncArgs.Result.Split(new char[] { asyncArgs.Result[0] }, StringSplitOptions.RemoveEmptyEntries);
                productUrls = new List<String>(items);
            }
            return res;
        }

        /// <summary>
        /// A year of 0 or less sends an empty version string; for the product under test, the text
        /// is read from the local zip.
        /// </summary>
        public static Result GetProductTextFile(bool doEvents, String productPrefix, int year, int period, String filename, IWebOperationCallback callback, out String filetext)
        {
            String yearV = year > 0 ? String.Format("{0}{1}", year, period) : String.Empty;

            if (CommandLine.IsTestDropZip(productPrefix))
            {
                filetext = CommandLine.getTextFile(productPrefix, yearV, filename);
                return Result.Success;
            }

            filetext = null;
            getTextFileCompletedEventArgs asyncArgs;

            Result res = DoWebCall<getTextFileCompletedEventArgs>(delegate(UpdateService us, AsyncState st)
            {
                us.getTextFileAsync(productPrefix, yearV, filename, st);
            }, doEvents, callback, out asyncArgs);

            if (res.Code == ResultCodeEnum.Success)
            {
                filetext = asyncArgs.Result;
            }
            return res;
        }

        /// <summary>
        /// Same version rule and split format as GetAvailableProductUrls; for the product under
        /// test, the list is built from the local zip's entries.
        /// </summary>
        public static Result GetProductFileList(bool doEvents, String productPrefix, int year, int period, IWebOperationCallback callback, out List<String> files)
        {
            String yearV = year > 0 ? String.Format("{0}{1}", year, period) : String.Empty;

            if (CommandLine.IsTestDropZip(productPrefix))
            {
                String res = CommandLine.getFileList(productPrefix, yearV);
                String[] rslt = res.Split(new char[] { res[0] }, StringSplitOptions.RemoveEmptyEntries);

                files = new List<String>(rslt);
                return Result.Success;
            }

            files = null;
            getFileListCompletedEventArgs asyncArgs;

            Result res1 = DoWebCall<getFileListCompletedEventArgs>(delegate(UpdateService us, AsyncState st)
            {
                us.getFileListAsync(productPrefix, yearV, st);
            }, doEvents, callback, out asyncArgs);

            if (res1.Code == ResultCodeEnum.Success && asyncArgs.Result != null)
            {
                String[] items = asyncArgs.Result.Split(new char[] { asyncArgs.Result[0] }, StringSplitOptions.RemoveEmptyEntries);
                files = new List<String>(items);
            }
            return res1;
        }
        #endregion
    }
}
