/*
 * Lets the user pick a solution or project file, either from the first command-line argument that
 * names an existing file or from a file dialog, and on Update rewrites the project files it
 * reaches. UpdateFile sends a path by extension either to UpdateSolution, which pulls relative
 * project paths out of the .sln "Project" lines, or straight to UpdateProject. UpdateProject adds
 * SpecificVersion=False to references whose Include starts with "c1." and passes any licenses.licx
 * embedded resource to UpdateLicenses, which removes duplicate lines, sorts them and trims "C1."
 * entries. Each rewritten file is first copied to its name plus ".bak" and added to _changedFiles,
 * which _btnUpdate_Click clears before a run and ShowResults reports after it.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Windows.Forms;
using System.Xml;

namespace C1ProjectUpdater
{
    public partial class Form1 : Form
    {
        // title for the external tool
        private const string ProjectUpdater = "VelteNor ProjectUpdater";

        // keeps track of updated files
        List<string> _changedFiles = new List<string>();

        // ctor
        public Form1()
        {
            // InitializeComponent must run first, because the argument loop below writes to
            // _lblSolution and _btnUpdate, which it creates.
            InitializeComponent();

            // process arguments
            string[] args = Environment.GetCommandLineArgs();
            if (args != null && args.Length > 1)
            {
                // args[0] is the executable path, so the scan starts at 1 and the first argument
                // naming an existing file wins; if none does, Update stays disabled as the
                // designer left it.
                for (int i = 1; i < args.Length; i++)
                {
                    string arg = args[i];
                    if (File.Exists(arg))
                    {
                        _lblSolution.Text = arg;
                        _btnUpdate.Enabled = true;
                        break;
                    }
                }
            }

            // show register tool button if needed
            _btnRegisterTool.Visible =
                VSExternalTools.RegistrationNeeded(Application.ExecutablePath, ProjectUpdater);
        }

        // select solution button
        private void _btnSelect_Click(object sender, EventArgs e)
        {
            using (OpenFileDialog ofd = new OpenFileDialog())
            {
                ofd.Filter = "Visual Studio Solutions and Projects (*.sln;*.csproj;*.vbproj)|*.sln;*.csproj;*.vbproj|Visual Studio Solutions (*.sln)|*.sln|Visual Studio Projects (*.csproj;*.vbproj)|*.csproj;*.vbproj";
                // Cancelling the dialog or picking a missing file keeps the previous selection and
                // button state.
                if (ofd.ShowDialog() == DialogResult.OK && File.Exists(ofd.FileName))
                {
                    _lblSolution.Text = ofd.FileName;
                    _btnUpdate.Enabled = true;
                }
            }
        }

        // update solution button
        private void _btnUpdate_Click(object sender, EventArgs e)
        {
            // show results
            _changedFiles.Clear();
            // UpdateFile may show its own error and return without changes, in which case
            // ShowResults still reports that no modifications were made.
            UpdateFile(_lblSolution.Text);
            ShowResults();
        }

        // close button
        private void _btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        // register tool link
        private void _btnRegisterTool_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // register tool
            bool success = false;
            string msg = null;
            try
            {
                // Any exception's message is kept for the failure text, while a false return with
                // no exception shows the failure without details; the link is hidden afterwards in
                // both cases.
                success = VSExternalTools.RegisterTools(Application.ExecutablePath, ProjectUpdater,
                    "$(SolutionDir)$(SolutionFileName)", "$(SolutionDir)");
            }
            catch (Exception ex)
            {
                msg = ex.Message;
            }

            // confirm success/failure
            if (success)
            {
                string text = "The tool has been added to the Visual Studio 'Tools' menu(s).";
                MessageBox.Show(this, text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else
            {
                string text =
                    "Sorry, failed to add the tool to all the Visual Studio Tools menu(s).\r\n\r\n" +
                    "Please try adding it directly from Visual Studio instead.";
                if (msg != null)
                {
                    text += "\r\n\r\nError details:\r\n" + msg;
                }
                MessageBox.Show(this, text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }

            // no longer needed
            _btnRegisterTool.Visible = false;
        }

        // ** implementation

        void UpdateFile(string fileName)
        {
            if (!File.Exists(fileName))
            {
                MessageBox.Show(this,
                    "Sorry, I cannot find this file.\r\nPlease check your selection and try again.",
                    Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            // The extension is lowercased, so "App.CSPROJ" matches ".csproj"; a name with no
            // extension gives an empty string and falls to the default message.
            string ext = Path.GetExtension(fileName).ToLower();
            switch (ext)
            {
                case ".sln":
                    UpdateSolution(fileName);
                    break;

                case ".csproj":
                case ".vbproj":
                    UpdateProject(fileName);
                    break;

                default:
                    MessageBox.Show(this,
                        "Unknown file extension.\r\nPlease select Visual Studio Solution files (sln),\r\nC# projects (csproj), or VB projects (vbproj).",
                        Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                    break;
            }
        }

        // update all project files in the given folder
        void UpdateFolder(string folderName)
        {
            if (!Directory.Exists(folderName))
            {
                MessageBox.Show(this,
                    "Sorry, I cannot find this folder.\r\nPlease check your selection and try again.",
                    Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Error);
                return;
            }

            ScanFolder(folderName);
        }

        /// <summary>
        /// Depth-first walk that handles the files of a folder before descending into its
        /// subfolders; an exception from one file is caught here so the user can choose OK to go on
        /// or Cancel, which closes the form.
        /// </summary>
        void ScanFolder(string folderName)
        {
            // recursion
            string[] files = Directory.GetFiles(folderName);
            // A solution and its projects can both be visited in one scan, but the second pass
            // finds SpecificVersion present and the .licx already clean, so nothing is written
            // twice.
            foreach (string fileName in files)
            {
                string ext = Path.GetExtension(fileName).ToLower();
                switch (ext)
                {
                    case ".sln":
                    case ".csproj":
                    case ".vbproj":
                        try
                        {
                            UpdateFile(fileName);
                        }
                        catch (Exception ex)
                        {
                            string msg = string.Format(
                                "Error converting {0}:\r\n\r\n{1}\r\n\r\nPress OK to continue or Cancel to stop the conversion",
                                fileName, ex.Message);
                            var dr = MessageBox.Show(this, msg,
                                Application.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Error);
                            if (dr == DialogResult.Cancel)
                            {
                                Close();
                            }
                        }
                        break;
                }
            }
            string[] folders = Directory.GetDirectories(folderName);
            foreach (string folder in folders)
            {
                ScanFolder(folder);
            }
        }

        void ShowResults()
        {
            // show results
            if (_changedFiles.Count == 0)
            {
                MessageBox.Show(this, "Finished. No modifications were made.",
                    Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
            else
            {
                // build results message
                string text = _changedFiles.Count > 1
                    ? string.Format("Finished. {0} files were modified.\r\n", _changedFiles.Count)
                    : "Finished. One file was modified.\r\n";
                string folder = string.Empty;
                // The file list is shown only for 1 to 11 entries, and a folder header is printed
                // whenever the directory differs from the previous entry's; for example
                // C:\s\a\A.csproj then C:\s\a\licenses.licx give one "C:\s\a\" header with both
                // names under it.
                if (_changedFiles.Count < 12)
                {
                    foreach (string fileName in _changedFiles)
                    {
                        string fn = Path.GetDirectoryName(fileName);
                        if (fn != folder)
                        {
                            folder = fn;
                            text += string.Format("\r\n  {0}\\", folder);
                        }
                        text += "\r\n    " + Path.GetFileName(fileName);
                    }
                }
                // Both UpdateProject and UpdateLicenses write the .bak copy before overwriting, so
                // this note holds for every listed file.
                text += "\r\n\r\nNOTE: the original files have been saved with an additional 'bak' extension.";
                MessageBox.Show(this, text, Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        void UpdateSolution(string slnFile)
        {
            using (StreamReader r = new StreamReader(slnFile))
            {
                while (!r.EndOfStream)
                {
                    string line = r.ReadLine();

                    // look for lines that start with "Project" and contain project references
                    if (line.StartsWith("Project"))
                    {
                        // get project file relative path
                        int pos = line.IndexOf(',');
                        // Traced on `Project("{...}") = "App", "App\App.csproj", "{...}"`: the
                        // first comma follows the name, the next quote opens the path and the
                        // quote after it closes it, giving App\App.csproj.
                        if (pos > 0)
                        {
                            pos = line.IndexOf('"', pos + 1);
                            if (pos > 0)
                            {
                                int end = line.IndexOf('"', pos + 1);
                                if (end > -1)
                                {
                                    // build full project path
                                    string prj = line.Substring(pos + 1, end - pos - 1);
                                    // Only relative paths are resolved against the solution's
                                    // folder, with GetFullPath folding "..\" segments; entries
                                    // whose resolved path is not an existing file, such as
                                    // solution folders, are passed over.
                                    if (!Path.IsPathRooted(prj))
                                    {
                                        prj = Path.Combine(Path.GetDirectoryName(slnFile), prj);
                                        prj = Path.GetFullPath(prj);
                                        if (File.Exists(prj))
                                        {
                                            // and update project
                                            string ext = Path.GetExtension(prj).ToLower();
                                            // Other project extensions listed in the solution are
                                            // ignored.
                                            switch (ext)
                                            {
                                                case ".csproj":
                                                case ".vbproj":
                                                    UpdateProject(prj);
                                                    break;
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
        }

        void UpdateProject(string prjFile)
        {
            // load project file as XML
            XmlDocument projXmlDoc = new XmlDocument();
            // Load throws on a missing or malformed file; nothing here catches it, so it reaches
            // the caller, and ScanFolder is the caller that catches per file.
            projXmlDoc.Load(prjFile);
            string xmlns = @"http://schemas.microsoft.com/developer/msbuild/2003";
            XmlNamespaceManager nsmanager = new XmlNamespaceManager(projXmlDoc.NameTable);
            // The XPath needs this prefix because the elements sit in the MSBuild 2003 namespace;
            // a project whose root has no namespace matches no nodes and is left alone.
            nsmanager.AddNamespace("x", xmlns);

            // update all references
            bool save = false;
            var nodes = projXmlDoc.SelectNodes("x:Project/x:ItemGroup/x:Reference", nsmanager);
            foreach (XmlNode node in nodes)
            {
                // get attributes for this dll reference
                var attInclude = node.Attributes["Include"];
                // The prefix test ignores case, so Include="C1.Foo, Version=1.0" matches while
                // "MyC1.Foo" does not.
                if (attInclude != null && attInclude.Value.StartsWith("c1.", StringComparison.OrdinalIgnoreCase)) 
                {
                    // add "SpecificVersion" set to False
                    var specificVersion = node.SelectSingleNode("x:SpecificVersion", nsmanager);
                    // An existing SpecificVersion element is kept whatever its value, which is why
                    // running the tool again changes nothing.
                    if (specificVersion == null)
                    {
                        // Creating the element in the same namespace as its parent lets it
                        // serialise without an extra empty xmlns attribute.
                        var elem = projXmlDoc.CreateNode(XmlNodeType.Element, "SpecificVersion", xmlns);
                        elem.InnerText = "False";
                        node.AppendChild(elem);
                        save = true;
                    }
                }
            }
            if (save)
            {
                _changedFiles.Add(prjFile);
                using (ReadOnlyAccess ro = new ReadOnlyAccess(prjFile + ".bak"))
                {
                    // The true argument replaces any .bak left by an earlier run.
                    File.Copy(prjFile, prjFile + ".bak", true);
                }
                using (ReadOnlyAccess ro = new ReadOnlyAccess(prjFile))
                {
                    // The writer is disposed inside the ReadOnlyAccess scope, so the file is fully
                    // written before that scope ends.
                    using (var w = new XmlTextWriter(prjFile, System.Text.Encoding.UTF8))
                    {
                        w.Formatting = Formatting.Indented;
                        projXmlDoc.Save(w);
                    }
                }
            }

            // update embedded resources
            nodes = projXmlDoc.SelectNodes("x:Project/x:ItemGroup/x:EmbeddedResource", nsmanager);
            // Embedded resources are read from the same in-memory document after any save, so a
            // licx file is processed whether or not the project itself changed.
            foreach (XmlNode node in nodes)
            {
                // get attributes for this embedded resource
                var attInclude = node.Attributes["Include"];
                // A substring match, so an Include such as "Properties\licenses.licx" is found and
                // resolved relative to the project's folder.
                if (attInclude != null && attInclude.Value.IndexOf("licenses.licx", StringComparison.OrdinalIgnoreCase) > -1)
                {
                    string licxFile = Path.Combine(Path.GetDirectoryName(prjFile), attInclude.Value);
                    if (File.Exists(licxFile))
                    {
                        UpdateLicenses(licxFile);
                    }
                }
            }
        }

        void UpdateLicenses(string licxFile)
        {
            bool update = false;
            List<string> lines = new List<string>();
            using (StreamReader r = new StreamReader(licxFile))
            {
                while (!r.EndOfStream)
                {
                    string line = r.ReadLine();
                    // Only exact, case-sensitive repeats are dropped, keeping the first; for
                    // example lines A, B, A become A, B and mark the file for rewriting.
                    if (!lines.Contains(line))
                    {
                        lines.Add(line);
                    }
                    else
                    {
                        update = true;
                    }
                }
            }
            // Sorting alone does not set update, so a file with no duplicates and no long "C1."
            // lines is left untouched even if its order differs.
            lines.Sort();

            // fix PublicKeyToken
            for (int i = 0; i < lines.Count; i++)
            {
                string line = lines[i];
                if (line.StartsWith("C1.", StringComparison.OrdinalIgnoreCase))
                {
                    string[] parts = line.Split(new char[] { ',' });
                    // For example "C1.Foo.Bar, C1.Foo, Version=1.0, Culture=neutral" becomes
                    // "C1.Foo.Bar, C1.Foo"; a line with exactly two parts is not reformatted.
                    if (parts.Length > 2) // keep only the first two parts
                    {
                        lines[i] = string.Format("{0}, {1}", parts[0].Trim(), parts[1].Trim());
                        update = true;
                    }
                }
            }

            // found duplicates or changes? re-write file
            if (update)
            {
                // Same pattern as UpdateProject: record the path, back up to ".bak", then rewrite
                // every remaining line in sorted order.
                _changedFiles.Add(licxFile);
                using (ReadOnlyAccess ro = new ReadOnlyAccess(licxFile + ".bak"))
                {
                    File.Copy(licxFile, licxFile + ".bak", true);
                }
                using (ReadOnlyAccess ro = new ReadOnlyAccess(licxFile))
                {
                    using (StreamWriter w = new StreamWriter(licxFile))
                    {
                        foreach (string line in lines)
                        {
                            w.WriteLine(line);
                        }
                    }
                }
            }
        }
    }
}
