/*
 * Lists the backup folders kept for installed products in a grid and lets the user reinstall one
 * of those older versions. On load the grid gets five named columns. Each product from the owner's
 * update engine that has an install directory then adds one row per backup folder whose name
 * starts with its prefix. Restore looks up the selected row's product, builds and checks a
 * download URL for that version, and runs the update engine with a log file and a status window.
 * It then deletes the temp and backup folders and drops the row. Every handler casts Owner to
 * frmMain, so the form must be created by one.
 */
namespace LorvoVik
{
	using System;
	using System.Drawing;
	using System.ComponentModel;
	using System.Windows.Forms;
	using System.IO;
	using LorvoVik.Spyder;

	public class frmRestore : System.Windows.Forms.Form
	{
		private System.ComponentModel.Container components = null;
		private C1.Win.C1FlexGrid.C1FlexGrid fgRest;
		private System.Windows.Forms.Button cmdClose;
		private System.Windows.Forms.Button cmdRestore;

		/// <summary>
		/// Owner is set here, before Load runs, because Load and the button handlers read the
		/// update engine through it.
		/// </summary>
		public frmRestore( frmMain myowner )
		{
			InitializeComponent();
			Owner = myowner;
		}

		protected override void Dispose( bool disposing )
		{
			if ( disposing && components != null )
			{
				components.Dispose();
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(frmRestore));
			this.fgRest = new C1.Win.C1FlexGrid.C1FlexGrid();
			this.cmdRestore = new System.Windows.Forms.Button();
			this.cmdClose = new System.Windows.Forms.Button();
			((System.ComponentModel.ISupportInitialize)(this.fgRest)).BeginInit();
			this.SuspendLayout();
			// 
			// fgRest
			// 
			this.fgRest.AllowSorting = C1.Win.C1FlexGrid.AllowSortingEnum.None;
			this.fgRest.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right)));
			this.fgRest.ColumnInfo = "10,1,0,0,0,85,Columns:";
			this.fgRest.FocusRect = C1.Win.C1FlexGrid.FocusRectEnum.None;
			this.fgRest.Location = new System.Drawing.Point(4, 4);
			this.fgRest.Name = "fgRest";
			this.fgRest.Rows.DefaultSize = 17;
			this.fgRest.SelectionMode = C1.Win.C1FlexGrid.SelectionModeEnum.Row;
			this.fgRest.Size = new System.Drawing.Size(440, 364);
			this.fgRest.TabIndex = 0;
			// 
			// cmdRestore
			// 
			this.cmdRestore.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdRestore.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdRestore.Location = new System.Drawing.Point(264, 384);
			this.cmdRestore.Name = "cmdRestore";
			this.cmdRestore.Size = new System.Drawing.Size(84, 24);
			this.cmdRestore.TabIndex = 1;
			this.cmdRestore.Text = "Restore";
			this.cmdRestore.Click += new System.EventHandler(this.cmdRestore_Click);
			// 
			// cmdClose
			// 
			this.cmdClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.cmdClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cmdClose.Location = new System.Drawing.Point(360, 384);
			this.cmdClose.Name = "cmdClose";
			this.cmdClose.Size = new System.Drawing.Size(80, 24);
			this.cmdClose.TabIndex = 2;
			this.cmdClose.Text = "Close";
			this.cmdClose.Click += new System.EventHandler(this.cmdClose_Click);
			// 
			// frmRestore
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(444, 421);
			this.Controls.Add(this.cmdClose);
			this.Controls.Add(this.cmdRestore);
			this.Controls.Add(this.fgRest);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.Name = "frmRestore";
			this.Text = "frmRestore";
			this.Resize += new System.EventHandler(this.frmRestore_Resize);
			this.Load += new System.EventHandler(this.frmRestore_Load);
			((System.ComponentModel.ISupportInitialize)(this.fgRest)).EndInit();
			this.ResumeLayout(false);

		}
		#endregion

		private void frmRestore_Load(object sender, System.EventArgs e)
		{
			this.Text = "Previously Installed Components";
			initgrid();
			PopulateProds();
			fgRest.AutoSizeCol(3);
			// Row 0 is the header row made by initgrid, so Restore is enabled only when a data row
			// is selected.
			cmdRestore.Enabled = fgRest.Rows.Count != 0 && fgRest.Row > 0;

		}

		private void PopulateProds()
		{
			frmMain madre = (frmMain)Owner;
			// Tracks the index of the last added row; it starts at 0 because the header holds row
			// 0, so the first data row written is 1.
			int i=0;

			foreach ( C1Product prod in madre.UpdateEngine.ProductList )
			{
				if ( prod.Studio != "studios"  && prod.InstDir != "" )
				{
					if ( !prod.Prefix.StartsWith("elvera"))
					{
						string oDir = madre.UpdateEngine.GetBackupPath();
						string[] oDirs = Directory.GetDirectories( oDir, prod.Prefix + "*.*");
						if ( oDirs != null )
						{
							foreach ( string folder in oDirs )
							{
								// Version is the text after the last underscore of the folder
								// name, e.g. folder "abc_2.0.20051" gives "2.0.20051".
								string dScrub = folder.Substring(folder.LastIndexOf(Path.DirectorySeparatorChar) + 1);
								string  vScrub = dScrub.Substring(dScrub.LastIndexOf("_") + 1);
                                fgRest.Rows.Add();
								i++;
								fgRest[ i, "prefix"] = prod.Prefix;
								fgRest[ i, "name"] = prod.Name;
								fgRest[ i,"ver"] = vScrub;
								fgRest[ i,"dir"] = folder;
								// Only the first .dat file is read; with none, the Date cell stays
								// empty.
								string[] xmlfile = System.IO.Directory.GetFiles(folder, "*.dat");
								if (xmlfile.Length > 0)
								{
									string fileName = xmlfile[0].Substring(xmlfile[0].LastIndexOf(Path.DirectorySeparatorChar)+1);
									fileName = fileName.Substring(0, fileName.LastIndexOf("."));
									// The file name is read as yyyyMMddHHmmss, e.g.
									// "20050314093000" becomes "03/14/2005 09:30:00"; a shorter
									// name makes Substring throw.
									string instDate = fileName.Substring(4,2) + "/" + fileName.Substring(6,2) + "/"
										+ fileName.Substring(0,4);
									instDate = instDate + " " + fileName.Substring(8,2) + ":" + fileName.Substring(10,2) + ":" + fileName.Substring(12,2);
									System.Globalization.CultureInfo cUSInfo;
									System.Globalization.CultureInfo curInfo;
								
									curInfo = System.Globalization.CultureInfo.CurrentCulture;
									// Parsing with LCID 1033 (en-US) keeps the month/day order
									// built above, and the result is then shown in the user's
									// culture.
									cUSInfo = new System.Globalization.CultureInfo(1033);
									fgRest[i,"date"] = System.DateTime.Parse(instDate, cUSInfo).ToString(curInfo);
								}
								xmlfile = null;
								fgRest.Rows[i].Visible = true;
							}
						}
					}
				}
			}

		}

		private void initgrid()
		{
				// Column names set here are the string keys used by PopulateProds,
				// cmdRestore_Click and the resize handler.
				fgRest.Cols.Count = 5;
				fgRest.Rows.Count = 1;
				fgRest.Cols[0].Caption = "prefix";
				fgRest.Cols[0].Name = "prefix";
				fgRest.Cols[0].Visible = false;
				fgRest.Cols[1].Caption = "Name";
				fgRest.Cols[1].Name = "name";
				fgRest.Cols[1].Visible = true;
				fgRest.Cols[1].Width = 225;
				fgRest.Cols[2].Caption = "Version";
				fgRest.Cols[2].Name = "ver";
				fgRest.Cols[2].Visible = true;
				fgRest.Cols[2].Width = 100;
				fgRest.Cols[3].Caption = "Location";
				fgRest.Cols[3].Name = "dir";
				fgRest.Cols[3].Visible = false;
				fgRest.Cols[4].Caption = "Date";
				fgRest.Cols[4].Name = "date";
				fgRest.Cols[4].Visible = true;

				//form size adjustment
				fgRest.Width = Width - 20;
				fgRest.Left = 5;
				fgRest.Top = 5;
				// column size adjustment
				int fix = fgRest.Width/3;
				fgRest.Cols["name"].Width = fix;
				fgRest.Cols["ver"].Width = fix;
				fgRest.Cols["date"].Width = fix;
	
		}


		private void cmdRestore_Click(object sender, System.EventArgs e)
		{
			if (fgRest.Rows.Count == 0 || fgRest.Row < 0)
				return;

			string myprefix = (string)fgRest[fgRest.Row,"prefix"];
			string myversion = (string)fgRest[fgRest.Row,"ver"];
			// get updates for that prefix
			frmMain madre = (frmMain)Owner;

			// ProductList is indexed by prefix, which the hidden prefix column supplies.
			C1Product prod = madre.UpdateEngine.ProductList[myprefix];
			string instDir = prod.InstDir;
			// The cache is refreshed first so FindInGac reflects the current GAC, and PutInGac
			// takes its result.
			madre.UpdateEngine.GacEngine.RefreshCache();
			madre.UpdateEngine.GacEngine.PutInGac = madre.UpdateEngine.GacEngine.FindInGac(prod.MainFile);
			prod.UpdateUrl = this.GetUpdateUrl(myprefix,myversion);
			// Null means the version was not found and the user declined the fallback.
			if (prod.UpdateUrl != null)		// canceled by the user?
			{
				string mylog = Path.Combine(Application.StartupPath, "RestoreLogs");
				string temp = madre.UpdateEngine.GetTempPath();
				Directory.CreateDirectory( mylog );
				// One log per prefix and version; an existing log is overwritten, not appended.
				mylog = Path.Combine(mylog, myprefix + "_" + myversion + ".txt");

				StreamWriter sw;
				if ( !File.Exists( mylog ) )
				{
					sw = (System.IO.StreamWriter)File.CreateText(mylog);
				}
				else
				{
					sw = new StreamWriter( mylog, false ); 
				}
				frmStatus progress = new frmStatus();
				progress.Text = "Restoring Old Version";
				if ( !progress.Visible)
					progress.Show();
				progress.SetProductText("Restoring " + prod.Name + " Version " + myversion);
				madre.UpdateEngine.UpdateComponent( prod, sw, progress ); 
				sw.Close();
				progress.SetProductText("Restored " + prod.Name + " Version " + myversion);
				progress.Close();
				System.IO.Directory.Delete(temp, true);
				// The selected row's folder is read before the row is removed, since Remove shifts
				// the selection.
				System.IO.Directory.Delete((string)fgRest[fgRest.Row,"dir"], true);
				fgRest.Rows.Remove(fgRest.Row);

			}
		}

		private string GetUpdateUrl(string prefix, string version)
		{
			
			char[] delim = {'.'};
			//parse version for quarter and year, create string for my url
			string[] vArray = version.Split(delim);
			// The third version part holds year and quarter, e.g. "2.0.20051" gives year 2005 and
			// quarter 1, so the folder is "2005-T1"; years before 2005 use "-Q". Fewer than three
			// parts throws.
			string year = vArray[2].Substring(0,4);
			string qtr = vArray[2].Substring(4,1);
			int i = int.Parse(year);
			string qtrstr = "";
			if (i >= 2005)
			{
				qtrstr = year + "-T" + vArray[2].Substring(4,1);
			}
			else
			{
				qtrstr = year + "-Q" + vArray[2].Substring(4,1);
			}

			UpdateService serv = new UpdateService();
			// The path starts with "/", so it replaces the service URL's path and keeps only its
			// scheme and host.
			string ws = new Uri(new Uri(serv.Url), "/DotNet/" + prefix + "/" + qtrstr + "/" + prefix + "_" + version + ".zip").ToString();
			bool good = false;
			try 
			{
				// A connection failure leaves good false, so the user is still offered the
				// fallback below.
				good = serv.ValidatePath(ws);
			}
			catch
			{
			    MessageBox.Show(this,"Unable to connect to web service.");
			}
			if (good)
			{
				return ws;
			}
			else
			{
				DialogResult res = MessageBox.Show(this,"Could not find this version.  Update to Latest Version in Quarter " + qtr+","+year + "?", 
					"Version Not Found", System.Windows.Forms.MessageBoxButtons.YesNo);
				if (res == DialogResult.Yes)
				{
					// Passes the year-and-quarter part, and whatever the service returns becomes
					// the product's update URL.
					return serv.getLatestQuarter(prefix, vArray[2]);
				}
				else
				{
					return null;
				}
			}
		}

		private void cmdClose_Click(object sender, System.EventArgs e)
		{
			frmMain madre = (frmMain)Owner;
			// Reloading the owner lets the main form pick up any versions restored here.
			madre.Reload();
			madre.Select();
			Close();
		}

		private void frmRestore_Resize(object sender, System.EventArgs e)
		{
			// Auto-scaling to the system font resizes the form before Load has made the columns.
			if (fgRest.Cols["name"] == null)
				return;
			// column size adjustment
			int fix = fgRest.Width/3;
			fgRest.Cols["name"].Width = fix;
			fgRest.Cols["ver"].Width = fix;
			fgRest.Cols["date"].Width = fix;
		}
	}
}
