using System;
using System.Windows.Forms;

namespace LorvoVik
{
	/// <summary>
	/// The options: the folders searched for installed products, and whether products that are
	/// not installed are listed. Ok writes them back to the main form, which then reloads.
	/// </summary>
	public class frmOption : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblLocations;
		private System.Windows.Forms.ListBox lstLocations;
		private System.Windows.Forms.Button cmdAdd;
		private System.Windows.Forms.Button cmdRemove;
		private System.Windows.Forms.CheckBox chkViewAll;
		private System.Windows.Forms.Button cmdOk;
		private System.Windows.Forms.Button cmdCancel;
		private System.Windows.Forms.FolderBrowserDialog folderDialog;
		private readonly frmMain _main;

		public frmOption(frmMain main)
		{
			InitializeComponent();
			_main = main;
			// The form edits copies; UserPaths and ViewAll change only when Ok is clicked, so
			// Cancel leaves them as they were.
			foreach (string path in main.UpdateEngine.UserPaths)
				lstLocations.Items.Add(path);
			chkViewAll.Checked = main.ViewAll;
		}

		private void InitializeComponent()
		{
			this.lblLocations = new System.Windows.Forms.Label();
			this.lstLocations = new System.Windows.Forms.ListBox();
			this.cmdAdd = new System.Windows.Forms.Button();
			this.cmdRemove = new System.Windows.Forms.Button();
			this.chkViewAll = new System.Windows.Forms.CheckBox();
			this.cmdOk = new System.Windows.Forms.Button();
			this.cmdCancel = new System.Windows.Forms.Button();
			this.folderDialog = new System.Windows.Forms.FolderBrowserDialog();
			this.SuspendLayout();
			this.lblLocations.Location = new System.Drawing.Point(12, 12);
			this.lblLocations.Name = "lblLocations";
			this.lblLocations.Size = new System.Drawing.Size(300, 16);
			this.lblLocations.Text = "Folders searched for installed products:";
			this.lstLocations.Location = new System.Drawing.Point(12, 32);
			this.lstLocations.Name = "lstLocations";
			this.lstLocations.Size = new System.Drawing.Size(300, 108);
			this.cmdAdd.Location = new System.Drawing.Point(320, 32);
			this.cmdAdd.Name = "cmdAdd";
			this.cmdAdd.Size = new System.Drawing.Size(72, 24);
			this.cmdAdd.Text = "Add...";
			this.cmdAdd.Click += new System.EventHandler(this.cmdAdd_Click);
			this.cmdRemove.Location = new System.Drawing.Point(320, 62);
			this.cmdRemove.Name = "cmdRemove";
			this.cmdRemove.Size = new System.Drawing.Size(72, 24);
			this.cmdRemove.Text = "Remove";
			this.cmdRemove.Click += new System.EventHandler(this.cmdRemove_Click);
			this.chkViewAll.Location = new System.Drawing.Point(12, 148);
			this.chkViewAll.Name = "chkViewAll";
			this.chkViewAll.Size = new System.Drawing.Size(300, 20);
			this.chkViewAll.Text = "List products that are not installed";
			this.cmdOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.cmdOk.Location = new System.Drawing.Point(240, 180);
			this.cmdOk.Name = "cmdOk";
			this.cmdOk.Size = new System.Drawing.Size(72, 24);
			this.cmdOk.Text = "Ok";
			this.cmdOk.Click += new System.EventHandler(this.cmdOk_Click);
			this.cmdCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.cmdCancel.Location = new System.Drawing.Point(320, 180);
			this.cmdCancel.Name = "cmdCancel";
			this.cmdCancel.Size = new System.Drawing.Size(72, 24);
			this.cmdCancel.Text = "Cancel";
			this.AcceptButton = this.cmdOk;
			this.CancelButton = this.cmdCancel;
			this.ClientSize = new System.Drawing.Size(404, 216);
			this.Controls.Add(this.lblLocations);
			this.Controls.Add(this.lstLocations);
			this.Controls.Add(this.cmdAdd);
			this.Controls.Add(this.cmdRemove);
			this.Controls.Add(this.chkViewAll);
			this.Controls.Add(this.cmdOk);
			this.Controls.Add(this.cmdCancel);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmOption";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "Options";
			this.ResumeLayout(false);
		}

		private void cmdAdd_Click(object sender, EventArgs e)
		{
			// A folder already listed is not added twice; the match is exact, letter case
			// included.
			if (folderDialog.ShowDialog(this) == DialogResult.OK && !lstLocations.Items.Contains(folderDialog.SelectedPath))
				lstLocations.Items.Add(folderDialog.SelectedPath);
		}

		private void cmdRemove_Click(object sender, EventArgs e)
		{
			if (lstLocations.SelectedIndex >= 0)
				lstLocations.Items.RemoveAt(lstLocations.SelectedIndex);
		}

		private void cmdOk_Click(object sender, EventArgs e)
		{
			// Refills the existing collection rather than replacing it.
			_main.UpdateEngine.UserPaths.Clear();
			foreach (string path in lstLocations.Items)
				_main.UpdateEngine.UserPaths.Add(path);
			_main.ViewAll = chkViewAll.Checked;
		}
	}
}
