/*
 * Static helpers used across the application: case-insensitive XML element lookup, file and
 * directory operations that report failure by return value or ignore it, a text report of
 * installed products, grid row lookup, parsing of enum names and comma-separated integer lists,
 * registry key access, downloading a URL to a user-confirmed file, and three shared status images.
 * The methods keep no state between calls. The only shared data is the three images, which are
 * loaded once when the class is first used.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Xml;
using System.Xml.Serialization;
using Microsoft.Win32;
using C1.Win.C1FlexGrid;
using System.Windows.Forms;
using System.Drawing;

namespace LorvoVik
{
    public static class Utils
    {
        /// <summary>
        /// Each resource image is loaded once, in the static initializer. The properties at the end
        /// hand out these same instances to every caller, so callers should not dispose them.
        /// </summary>
        static System.Drawing.Image s_Failed = LorvoVik.Properties.Resources.Failed;
        static System.Drawing.Image s_Success = LorvoVik.Properties.Resources.Success;
        static System.Drawing.Image s_Aborted = LorvoVik.Properties.Resources.Aborted;

        #region XMLUTILS
        /// <summary>
        /// Searches only the immediate nodes in the list and returns the first element whose name
        /// matches, ignoring case; for example "item" matches "Item". Text, comment and other
        /// non-element nodes are skipped, and null is returned when nothing matches.
        /// </summary>
        public static XmlNode FindElement(XmlNodeList nodes, string name)
        {
            foreach (XmlNode child in nodes)
            {
                if (child.NodeType == XmlNodeType.Element && string.Compare(name, child.Name, true) == 0)
                    return child;
            }
            return null;
        }
        /// <summary>
        /// Returns null right away for a null list. With recurse set, the search is depth-first in
        /// document order: each element is tested before its children are searched, and that whole
        /// subtree is searched before the next sibling. The first match at any depth therefore
        /// wins.
        /// </summary>
        public static XmlNode FindElement(XmlNodeList nodes, string name, bool recurse)
        {
            if (nodes == null)
                return null;
            XmlNode node;
            foreach (XmlNode child in nodes)
            {
                if (child.NodeType == XmlNodeType.Element)
                {
                    if (string.Compare(name, child.Name, true) == 0)
                        return child;
                    // Only element nodes are descended into, so matches inside non-element nodes
                    // are never found.
                    if (recurse)
                    {
                        node = FindElement(child.ChildNodes, name, true);
                        if (node != null)
                            return node;
                    }
                }
            }
            return null;
        }

        #endregion

        #region FILE & DIRECTORY UTILS
        /// <summary>
        /// Returns true if the directory already existed or was created. Any exception from
        /// creation, such as a bad path or denied access, turns into false.
        /// </summary>
        public static bool CreateDir(string dirName)
        {
            if (Directory.Exists(dirName))
                return true;

            try
            {
                Directory.CreateDirectory(dirName); return true;
            }
            catch { return false; }
        }
        /// <summary>
        /// Any exception from the move, such as a missing source or an existing destination, is
        /// swallowed and reported only as false.
        /// </summary>
        public static bool MoveFile(string sfn, string dfn)
        {
            try
            {
                File.Move(sfn, dfn);
                return true;
            }
            catch { return false; }
        }
        /// <summary>
        /// Any exception is swallowed and reported as false. When overwrite is false, an existing
        /// destination makes the copy fail.
        /// </summary>
        public static bool CopyFile(string sfn, string dfn, bool overwrite)
        {
            try
            {
                File.Copy(sfn, dfn, overwrite);
                return true;
            }
            catch { return false; }
        }

        /// <summary>
        /// Does nothing if the file is missing, and silently ignores errors such as a locked or
        /// read-only file.
        /// </summary>
        public static void DeleteFile(string path)
        {
            try
            {
                if (File.Exists(path))
                    File.Delete(path);
            }
            catch { }
        }

        /// <summary>
        /// Delete file, or folder with all subfolders and files.
        /// </summary>
        public static void DeleteFileOrDirectory(string path)
        {
            // Files are checked first, and directories are deleted recursively with all their
            // contents. Any exception is ignored, so a partly deleted tree can remain without
            // notice.
            try
            {
                if (File.Exists(path))
                {
                    File.Delete(path);
                }
                else if (Directory.Exists(path))
                {
                    Directory.Delete(path, true);
                }
            }
            catch
            {
            }
        }

        /// <summary>
        /// Empties the folder but keeps the folder itself. Files go first, then each subfolder
        /// recursively, and per-item errors are ignored. The listing calls are outside any try
        /// block, so a missing or unreadable dirName throws to the caller.
        /// </summary>
        public static void ClearDirectory(string dirName)
        {
            string[] names;
            names = Directory.GetFiles(dirName, "*.*", SearchOption.TopDirectoryOnly);
            foreach (string name in names)
                DeleteFileOrDirectory(name);
            names = Directory.GetDirectories(dirName, "*.*", SearchOption.TopDirectoryOnly);
            foreach (string name in names)
                DeleteFileOrDirectory(name);
        }

        #endregion

        #region DUMP

        /// <summary>
        /// Asks the user for a destination and writes a plain-text report. The report has a header,
        /// one numbered line per installed product, and under each product its groups with their
        /// local main files and builds. It ends with a line giving the total product count.
        /// </summary>
        public static void DumpInstalledProducts()
        {
            using (SaveFileDialog dlg = new SaveFileDialog())
            {
                dlg.Title = "Save List Of Installed C1 Products As";
                dlg.Filter = "Text files (*.txt)|*.txt|All files (*.*)|*.*";
                dlg.AutoUpgradeEnabled = true;
                if (dlg.ShowDialog() == DialogResult.OK)
                {
                    string fileName = dlg.FileName;
                    // The file is deleted first because every later line is added with
                    // AppendAllText. Without this, an existing file would keep its old contents
                    // above the new report.
                    Utils.DeleteFile(fileName);
                    File.AppendAllText(fileName, string.Format("--- Installed C1 products, ElveRa build {0}, created {1}\r\n", "2.3.20133.52211", DateTime.Now));
                    int count = 0;
                    foreach (Product p in UpdateEngine.Products.FindAll(delegate(Product p_) { return p_.Installed; }))
                    {
                        // The counter is pre-incremented, so numbering starts at 1 and is padded
                        // to three digits; the seventh product prints as "007".
                        File.AppendAllText(fileName, string.Format("{0:D3}: {1}\r\n", ++count, p.Name));
                        foreach (ProductItemGroup g in p.Groups)
                        {
                            File.AppendAllText(fileName, string.Format("\tGroup: {0}\r\n", g.Main.ZipPath));
                            if (g.LocalMainFiles.Count > 0)
                            {
                                foreach (string s in g.LocalMainFiles)
                                {
                                    // Each local main file is listed with the build that
                                    // Build.ParseFromFileVersion derives from that file.
                                    File.AppendAllText(fileName, string.Format("\t\tLocal: {0},  build {1}\r\n", s, Build.ParseFromFileVersion(s)));
                                }
                            }
                            else
                            {
                                File.AppendAllText(fileName, string.Format("\t\tLocal: --- not installed ---\r\n"));
                            }
                        }
                    }
                    File.AppendAllText(fileName, string.Format("--- Total products: {0}.", count));
                }
            }
        }

        #endregion

        #region MISC UTILS
        /// <summary>
        /// Compares UserData by object reference, not by value. Two separately boxed equal values,
        /// such as two boxed ints of 5, do not match. Returns null if no row matches.
        /// </summary>
        public static Row FindGridRow(C1FlexGrid grid, object userData)
        {
            foreach (Row row in grid.Rows)
                if (row.UserData == userData)
                    return row;
            return null;
        }

        /// <summary>
        /// The match is case-insensitive, so "red" finds a member named Red. Names and values are
        /// paired by index from Enum.GetNames and Enum.GetValues. On failure enumValue is null, and
        /// a type that is not an enum throws ArgumentException.
        /// </summary>
        public static bool TryParseEnum(Type type, string name, out object enumValue)
        {
            if (type.BaseType != typeof(Enum))
                throw new ArgumentException("type");

            string[] names = Enum.GetNames(type);
            Array values = Enum.GetValues(type);
            for (int i = 0; i < names.Length; i++)
            {
                if (string.Compare(names[i], name, true) == 0)
                {
                    enumValue = values.GetValue(i);
                    return true;
                }
            }
            enumValue = null;
            return false; // not found
        }
        /// <summary>
        /// Returns null for a null or empty string, or if any item is not an integer; "1, x" gives
        /// null. A "*" item returns the one-element list [0] at once, whatever items come before or
        /// after it. Otherwise "3, 5,7" gives [3, 5, 7].
        /// </summary>
        public static List<int> TryParseListOfInt(string list)
        {
            if (string.IsNullOrEmpty(list))
                return null;
            try
            {
                List<int> l = new List<int>();
                string[] items = list.Split(new char[] { ',' });
                foreach (string item in items)
                {
                    string s = item.Trim();
                    if (s == "*")
                    {
                        return new List<int>(1) { 0 };
                    }
                    else
                    {
                        l.Add(int.Parse(s));
                    }
                }
                return l;
            }
            catch
            {
            }
            return null;
        }

        #endregion

        #region REGISTRY UTILS
        /// <summary>
        /// Tries to open the key under HKEY_LOCAL_MACHINE first and creates it only if it is
        /// missing. An opened key is read-only, while a created key is writable. Any exception,
        /// such as lacking the rights to create, results in null.
        /// </summary>
        public static RegistryKey GetRegistryKey(string name)
        {
            try
            {
                RegistryKey localKey = Registry.LocalMachine.OpenSubKey(name);
                if (localKey != null)
                    return localKey;

                localKey = Registry.LocalMachine.CreateSubKey(name);
                return localKey;
            }
            catch
            {
            }
            return null;
        }
        /// <summary>
        /// Walks a backslash-separated path one level at a time from rootKey, opening each level
        /// read-only. Returns null as soon as any level is missing; for example, "A\B" returns null
        /// if B does not exist under A.
        /// </summary>
        public static RegistryKey OpenSubKey(RegistryKey rootKey, string name)
        {
            string[] parsedName = name.Split(new char[] { '\\' });
            RegistryKey key = rootKey;
            foreach (string n in parsedName)
            {
                key = key.OpenSubKey(n);
                if (key == null)
                    return null;
            }
            return key;
        }
        #endregion

        /// <summary>
        /// Picks the target file, downloads to it, and returns true only on success. Cancelling at
        /// any prompt returns false without downloading.
        /// </summary>
        public static bool DownloadUrlToFile(string url, string targetFolder, IWin32Window parentWindow)
        {
            string targetFile = null;
            if (!string.IsNullOrEmpty(targetFolder))
            {
                // The target name is the last path segment of the URL, placed in targetFolder.
                targetFile = Path.GetFullPath(Path.Combine(targetFolder, Path.GetFileName(url)));
                if (File.Exists(targetFile))
                {
                    // Yes keeps the existing path, so the download goes to that file. No clears it
                    // so that the save dialog below asks for a different name. Cancel aborts.
                    DialogResult r = MessageForm.Show(parentWindow, MessageForm.Caption.Confirm, string.Format(Strings.Utils.FileExistsFmt, targetFile), MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
                    if (r == DialogResult.Cancel)
                        return false;
                    if (r == DialogResult.No)
                        targetFile = null;
                }
            }
            // Reached with no folder given, or after the user answered No.
            if (string.IsNullOrEmpty(targetFile))
            {
                using (SaveFileDialog dlg = new SaveFileDialog())
                {
                    dlg.Title = Strings.Utils.FileSaveCaption;
                    dlg.Filter = Strings.Utils.FileSaveFilter;
                    dlg.FileName = Path.GetFileName(url);
                    if (dlg.ShowDialog(parentWindow) != DialogResult.OK)
                        return false;
                    targetFile = dlg.FileName;
                }
            }
            UpdateEngine.Result r1 = UpdateEngine.DownloadFile(url, targetFile, true);
            // Any result other than Success is shown to the user with the engine's message, and
            // the method returns false.
            if (r1.Code != UpdateEngine.ResultCodeEnum.Success)
            {
                MessageForm.Show(parentWindow, MessageForm.Caption.Error, string.Format(Strings.Utils.DownloadFailedFmt, r1.Message), MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the shared image loaded once at startup, the same instance on every call.
        /// </summary>
        public static System.Drawing.Image Failed
        {
            get { return s_Failed; }
        }

        public static System.Drawing.Image Success
        {
            get { return s_Success; }
        }

        public static System.Drawing.Image Aborted
        {
            get { return s_Aborted; }
        }

    }
}
