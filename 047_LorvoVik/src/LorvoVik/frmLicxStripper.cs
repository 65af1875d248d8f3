/*
 * Lets the user pick a search root and removes the version fields from C1 entries in every
 * writable .licx file beneath it. The combo lists the Default Web Site folder and fixed or network
 * drives, and GetRealPath maps an item's display name or a typed folder to a real path, which also
 * decides whether Start is enabled. StartLicxStripper stores the path in _path and runs
 * LicxStripperProc on a worker thread, which recurses through ScanPath and FixLicx and reports
 * each file and finished folder through ShowProgress. ShowProgress re-runs itself on the UI thread
 * via Invoke and copies _canceled into the report. On a cancel or the final Done report it clears
 * _inUpdateProcess, so UpdateStatus re-enables the controls.
 */
using System;
using System.Collections;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.IO;

namespace LorvoVik
{
	public class frmLicxStripper : System.Windows.Forms.Form
	{
		/// <summary>
		/// Form height with the details box shown; hiding the box subtracts its height from this.
		/// </summary>
		private const int FORMMAXHEIGHT = 384;

		/// <summary>
		/// Combo item pairing a display name with the folder it stands for; ToString returns the
		/// name so the combo shows it, and GetRealPath matches typed text against Name.
		/// </summary>
		private class DriveInfo{
			private readonly string _name;
			private readonly string _path;
			
			public DriveInfo(string name, string path)
			{
				_name = name;
				_path = path;
			}

			public string Name
			{
				get { return _name;	}
			}

			public string Path
			{
				get { return _path;	}
			}
            
			public override string ToString()
			{
				return Name;
			}
		}

        private System.Windows.Forms.GroupBox _grpBox1;
		private System.Windows.Forms.ComboBox _cbxSearchPath;
		private System.Windows.Forms.Button _btnBrowse;
		private System.Windows.Forms.TextBox _txtDetails;
		private System.Windows.Forms.StatusBar _statusBar;
		private System.Windows.Forms.Button _btnCancel;
		private System.Windows.Forms.Button _btnStart;
		private System.Windows.Forms.Button _btnDetails;
		private System.Windows.Forms.Button _btnClose;
		private System.Windows.Forms.FolderBrowserDialog _folderDialog;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// True from StartLicxStripper until ShowProgress sees a cancel or the final Done report;
		/// while true the controls are locked and the form refuses to close.
		/// </summary>
		private bool _inUpdateProcess;
		/// <summary>
		/// Written by the Cancel button and read only inside ShowProgress on the UI thread, where
		/// it is copied into the progress args the worker checks.
		/// </summary>
		private bool _canceled;

		/// <summary>
		/// Hands the chosen root to the worker thread, which reads it once when it starts.
		/// </summary>
		private string _path;

		public frmLicxStripper()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this._grpBox1 = new System.Windows.Forms.GroupBox();
			this._btnBrowse = new System.Windows.Forms.Button();
			this._cbxSearchPath = new System.Windows.Forms.ComboBox();
			this._txtDetails = new System.Windows.Forms.TextBox();
			this._statusBar = new System.Windows.Forms.StatusBar();
			this._btnDetails = new System.Windows.Forms.Button();
			this._btnCancel = new System.Windows.Forms.Button();
			this._btnStart = new System.Windows.Forms.Button();
			this._btnClose = new System.Windows.Forms.Button();
			this._folderDialog = new System.Windows.Forms.FolderBrowserDialog();
			this._grpBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBox1
			// 
			this._grpBox1.Controls.Add(this._btnBrowse);
			this._grpBox1.Controls.Add(this._cbxSearchPath);
			this._grpBox1.Dock = System.Windows.Forms.DockStyle.Top;
			this._grpBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._grpBox1.Location = new System.Drawing.Point(0, 0);
			this._grpBox1.Name = "_grpBox1";
			this._grpBox1.Size = new System.Drawing.Size(586, 48);
			this._grpBox1.TabIndex = 0;
			this._grpBox1.TabStop = false;
			this._grpBox1.Text = "Search Path";
			// 
			// btnBrowse
			// 
			this._btnBrowse.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._btnBrowse.Location = new System.Drawing.Point(504, 16);
			this._btnBrowse.Name = "_btnBrowse";
			this._btnBrowse.TabIndex = 1;
			this._btnBrowse.Text = "Browse...";
			this._btnBrowse.Click += new System.EventHandler(this._btnBrowse_Click);
			// 
			// cbxSearchPath
			// 
			this._cbxSearchPath.Location = new System.Drawing.Point(8, 16);
			this._cbxSearchPath.Name = "_cbxSearchPath";
			this._cbxSearchPath.Size = new System.Drawing.Size(488, 21);
			this._cbxSearchPath.TabIndex = 0;
			this._cbxSearchPath.TextChanged += new System.EventHandler(this._cbxSearchPath_TextChanged);
			// 
			// txtDetails
			// 
			this._txtDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this._txtDetails.Location = new System.Drawing.Point(0, 48);
			this._txtDetails.Multiline = true;
			this._txtDetails.Name = "_txtDetails";
			this._txtDetails.ReadOnly = true;
			this._txtDetails.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
			this._txtDetails.Size = new System.Drawing.Size(586, 250);
			this._txtDetails.TabIndex = 1;
			this._txtDetails.Text = "";
			this._txtDetails.WordWrap = false;
			// 
			// statusBar
			// 
			this._statusBar.Location = new System.Drawing.Point(0, 330);
			this._statusBar.Name = "_statusBar";
			this._statusBar.Size = new System.Drawing.Size(586, 22);
			this._statusBar.TabIndex = 2;
			// 
			// btnDetails
			// 
			this._btnDetails.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this._btnDetails.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._btnDetails.Location = new System.Drawing.Point(8, 304);
			this._btnDetails.Name = "_btnDetails";
			this._btnDetails.Size = new System.Drawing.Size(88, 23);
			this._btnDetails.TabIndex = 3;
			this._btnDetails.Text = "Hide details";
			this._btnDetails.Click += new System.EventHandler(this._btnDetails_Click);
			// 
			// btnCancel
			// 
			this._btnCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this._btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this._btnCancel.Enabled = false;
			this._btnCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._btnCancel.Location = new System.Drawing.Point(424, 304);
			this._btnCancel.Name = "_btnCancel";
			this._btnCancel.TabIndex = 4;
			this._btnCancel.Text = "Cancel";
			this._btnCancel.Click += new System.EventHandler(this._btnCancel_Click);
			// 
			// btnStart
			// 
			this._btnStart.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this._btnStart.Enabled = false;
			this._btnStart.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._btnStart.Location = new System.Drawing.Point(344, 304);
			this._btnStart.Name = "_btnStart";
			this._btnStart.TabIndex = 5;
			this._btnStart.Text = "Start";
			this._btnStart.Click += new System.EventHandler(this._btnStart_Click);
			// 
			// btnClose
			// 
			this._btnClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
			this._btnClose.DialogResult = System.Windows.Forms.DialogResult.OK;
			this._btnClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this._btnClose.Location = new System.Drawing.Point(504, 304);
			this._btnClose.Name = "_btnClose";
			this._btnClose.TabIndex = 6;
			this._btnClose.Text = "Close";
			// 
			// folderDialog
			// 
			this._folderDialog.ShowNewFolderButton = false;
			// 
			// frmLicxStripper
			// 
			this.AcceptButton = this._btnStart;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this._btnCancel;
			this.ClientSize = new System.Drawing.Size(586, 352);
			this.Controls.Add(this._btnClose);
			this.Controls.Add(this._btnStart);
			this.Controls.Add(this._btnCancel);
			this.Controls.Add(this._btnDetails);
			this.Controls.Add(this._statusBar);
			this.Controls.Add(this._txtDetails);
			this.Controls.Add(this._grpBox1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmLicxStripper";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Licx Stripper";
			this.Closing += new System.ComponentModel.CancelEventHandler(this.frmLicxStripper_Closing);
			this.Load += new System.EventHandler(this.frmLicxStripper_Load);
			this._grpBox1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		#region Helper Classes

		/// <summary>
		/// The numbers match those GetDriveType returns, so its result casts straight to this enum.
		/// </summary>
		[ Serializable ]
		public enum DriveType: int{
			Unknown				= 0,
			NoRootDirectory		= 1,
			Removable			= 2,
			Fixed				= 3,
			Network				= 4,
			CDRom				= 5,
			Ram					= 6
		}

		/// <summary>
		/// The drive type as Win32's GetDriveType reports it, read through the framework (whose
		/// DriveType numbers are the same) so that it also works where kernel32 is absent.
		/// </summary>
		internal static Int32 GetDriveType(string drive)
		{
			return (Int32)new System.IO.DriveInfo(drive).DriveType;
		}

		/// <param name="ro">флаг: файл только для чтения</param>
		private delegate void ShowProgressHandler(object sender, ShowProgressArgs e, bool ro);
        #endregion

		#region Properties
		/// <summary>
		/// Showing or hiding the details box also resizes the form and relabels the toggle button,
		/// e.g. 384 tall when shown and 384 - 250 = 134 when hidden.
		/// </summary>
		private bool Details
		{
			get 
			{
				return _txtDetails.Visible; 
			}
           
			set
			{
				_txtDetails.Visible = value;
                
				if (value)
					this.Height = FORMMAXHEIGHT;
				else
					this.Height = FORMMAXHEIGHT - _txtDetails.Height;
                
				if (value)
					_btnDetails.Text = "Hide Details";
				else 
					_btnDetails.Text = "Show Details";
			}

		}

		private bool InUpdateProcess
		{ 
			get{ return _inUpdateProcess; }
		}
		#endregion
        
		#region Methods
		/// <summary>
		/// Adds Default Web Site only if its wwwroot folder exists on the runtime's drive, then
		/// each fixed or network drive with a suffix; removable, CD-ROM and other drive types are
		/// left out.
		/// </summary>
		private void FillCombo()
		{
			// Search for Default Web Site
			// The drive of the framework's folder is the system drive (Mono has no system directory).
			string root			= System.IO.Directory.GetDirectoryRoot(System.Runtime.InteropServices.RuntimeEnvironment.GetRuntimeDirectory());
			string defWebSite   = root + @"Inetpub\wwwroot";
			if(System.IO.Directory.Exists(defWebSite))
				_cbxSearchPath.Items.Add(new DriveInfo("Default Web Site", defWebSite));
		
			foreach (string drive in System.Environment.GetLogicalDrives())
			{
				DriveType driveType = (DriveType)GetDriveType(drive);
                  
				string additional = "";
                  
				if(driveType == DriveType.Fixed)
					additional = " [Local drive]";
				else if(driveType == DriveType.Network)
					additional = " [Network drive]";
                  
				if(driveType == DriveType.Fixed || driveType == DriveType.Network)
					_cbxSearchPath.Items.Add(new DriveInfo(drive + additional, drive));
			}
		}        

		/// <summary>
		/// While a scan runs only Cancel is enabled; otherwise Start is enabled only if the combo
		/// text resolves to a real path.
		/// </summary>
		private void UpdateStatus()
		{
			if (InUpdateProcess)
			{
				_btnClose.Enabled	= false;
				_btnBrowse.Enabled	= false;
				_btnCancel.Enabled	= true;
				_btnStart.Enabled	= false;
				_cbxSearchPath.Enabled = false;
				return;
			}

			_btnClose.Enabled	= true;
			_btnBrowse.Enabled	= true;
			_btnCancel.Enabled	= false;
			_cbxSearchPath.Enabled = true;
			_btnStart.Enabled = GetRealPath(_cbxSearchPath.Text) != "";
			_statusBar.Text = "";

		}

		/// <summary>
		/// Returns the path of a combo item whose Name equals the text, else the text itself if it
		/// is an existing folder or equals its own root ignoring case, else an empty string; any
		/// exception, such as from a malformed path, also yields an empty string.
		/// </summary>
		private string GetRealPath(string path)
		{
			
			try
			{
				foreach( DriveInfo di in _cbxSearchPath.Items)
					if (di.Name == path)
						return di.Path;

				string root = System.IO.Directory.GetDirectoryRoot(path);
                  
				if (System.IO.Directory.Exists(path) || string.Compare(path, root, true) == 0)
					return path;
			} 
			catch{}
            
			return "";
		}

		private void StartLicxStripper(string path)
		{
			_txtDetails.Text = "";
			_path = path;
			System.Threading.Thread th = new System.Threading.Thread(new System.Threading.ThreadStart(LicxStripperProc));
			
			_inUpdateProcess = true;
			// Reset so a cancel from a previous run does not stop this one.
			_canceled = false;

            th.Start();
			UpdateStatus();
		}

		private void ShowProgress(object sender, ShowProgressArgs e)
		{
			ShowProgress( sender, e, false );
		}

		/// <summary>
		/// When called from the worker, InvokeRequired is true and the call is re-run synchronously
		/// through Invoke, so the worker waits until Cancel has been set on the args. An empty Dir
		/// or File leaves the status bar or the details box unchanged, and files are appended one
		/// per line.
		/// </summary>
		private void ShowProgress(object sender, ShowProgressArgs e, bool ro)
		{
			if (!InvokeRequired)
			{
				if (e.Dir != "")
					_statusBar.Text = e.Dir;

				if (e.File != "")
				{
                    
					_ = _txtDetails.Lines;
					if (_txtDetails.Text != "")
						_txtDetails.Text += "\r\n";
					if ( !ro )
						_txtDetails.Text += e.File;
					else
						_txtDetails.Text += e.File + "  File is Read Only";
				}
				// The worker reads this back after Invoke returns to decide whether to stop.
				e.Cancel = _canceled;

				if (e.Cancel || e.Done)
				{
					_inUpdateProcess = false;
					UpdateStatus();
				}
			}
			else
				Invoke(new ShowProgressHandler(this.ShowProgress), new object[] {sender, e, ro});
		}
        
		/// <summary>
		/// Depth-first: handles this folder's .licx files, recurses into subfolders, then reports
		/// the folder itself. A cancel raises UserCancelledException, which unwinds the whole
		/// recursion up to LicxStripperProc.
		/// </summary>
		private void ScanPath(string path, object sender)
		{
			foreach (string file in Directory.GetFiles(path, "*.licx"))
			{
				FileInfo fileInfo = new FileInfo(file);
				// Read-only files are listed with a note but not rewritten.
				bool readOnly  = (FileAttributes.ReadOnly & fileInfo.Attributes) != 0;

				if( !readOnly ) 
					FixLicx(file);

				ShowProgressArgs args = new ShowProgressArgs(file, "", false);
				
				ShowProgress(sender, args, readOnly);

				if (args.Cancel)
					throw new UserCancelledException();
			}

			foreach(string d in Directory.GetDirectories(path))
				this.ScanPath(d, sender);

			ShowProgressArgs args2 = new ShowProgressArgs("", path, false);
			ShowProgress(sender, args2);

			if (args2.Cancel)
				throw new UserCancelledException();
		}

		/// <summary>
		/// Reads the whole file and trims each line. Where the first three comma fields start with
		/// "C1.", " C1." and " Version", only the first two are kept, so "C1.Win.X, C1.Win,
		/// Version=1.0, Culture=neutral" becomes "C1.Win.X, C1.Win". The file is rewritten only if
		/// some line was shortened, and write errors are ignored.
		/// </summary>
		private static void FixLicx(string fileName)
		{
			string fileContent = string.Empty;

			using (StreamReader s = File.OpenText(fileName)) 
			{ 
				fileContent = s.ReadToEnd();
			}

			{
				bool changed = false;

				ArrayList linesList = new ArrayList();

				foreach (string c in fileContent.Split('\n'))
				{
					string line = c.Trim();
					string[] lineArray = line.Split(',');
					int i=0;
					// i advances across the fields so each test checks the next one, and && stops
					// at the first test that fails.
					if( lineArray.Length > 2 && lineArray[i++].StartsWith("C1.") && lineArray[i++].StartsWith(" C1.") && lineArray[i++].StartsWith(" Version"))
					{
						line = string.Format("{0},{1}",lineArray[0],lineArray[1]);
						changed = true;
					}

					// Blank and repeated lines are dropped; the check comes after stripping, so
					// two entries that differed only in version collapse into one line.
					if( line.Length > 0 && !linesList.Contains(line)) 
					{
						linesList.Add(line);
					}
				}

				try
				{
					if(changed)
					{
						using (StreamWriter s2 = new StreamWriter(fileName))
						{
							foreach (string line in linesList)
								s2.WriteLine(line);
						}
					}
				}
				catch{}
			}
		} 


		/// <summary>
		/// Runs on the worker thread. Cancellation, access and I/O errors end the scan quietly, and
		/// after any of them a Done report still goes out so the UI leaves the running state.
		/// </summary>
		private void LicxStripperProc()
		{
			object sender = System.Threading.Thread.CurrentThread;
			string path = _path;

			try{
				ScanPath(path, sender);
			}
			catch (UserCancelledException){}
			catch (UnauthorizedAccessException){}
			catch (IOException){}

			ShowProgressArgs args = new ShowProgressArgs("", "", true);
			ShowProgress(sender, args);
		}

		private class UserCancelledException: Exception{}

		/// <summary>
		/// Carries one progress report to the UI thread; the inherited Cancel flag carries the
		/// answer back to the worker.
		/// </summary>
		private class ShowProgressArgs : CancelEventArgs
		{
			public string File;
			public string Dir;
			public bool Done;

			public ShowProgressArgs(string file, string dir, bool done)
			{
				File = file;
				Dir = dir;
				Done = done;
			}
		}
		#endregion

		#region EventHandler

		private void _btnDetails_Click(object sender, System.EventArgs e)
		{
			Details = !Details;
		}

		private void frmLicxStripper_Load(object sender, System.EventArgs e)
		{
			Details = false;
			FillCombo(); 
		}

		private void _cbxSearchPath_TextChanged(object sender, System.EventArgs e)
		{
			UpdateStatus();
		}

		private void _btnBrowse_Click(object sender, System.EventArgs e)
		{
			if( _folderDialog.ShowDialog(this) == DialogResult.OK)
				_cbxSearchPath.Text = _folderDialog.SelectedPath;
		}

		private void _btnStart_Click(object sender, System.EventArgs e)
		{
			StartLicxStripper(GetRealPath(_cbxSearchPath.Text));
		}

		/// <summary>
		/// Only sets the flag; the worker stops at its next progress report.
		/// </summary>
		private void _btnCancel_Click(object sender, System.EventArgs e)
		{
			_canceled = true;
		}

		private void frmLicxStripper_Closing(object sender, CancelEventArgs e)
		{
			// Keeps the form open until the worker's final report arrives.
			if (InUpdateProcess)
				e.Cancel = true;
		}

        #endregion

    }
}
