using System.Windows.Forms;

namespace LorvoVik
{
	/// <summary>
	/// The program's name and version.
	/// </summary>
	public class frmAbout : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblName;
		private System.Windows.Forms.Label lblVersion;
		private System.Windows.Forms.Button cmdOk;

		public frmAbout()
		{
			InitializeComponent();
			// Filled at run time from the program's product version, not set in the designer.
			lblVersion.Text = "Version " + Application.ProductVersion;
		}

		private void InitializeComponent()
		{
			this.lblName = new System.Windows.Forms.Label();
			this.lblVersion = new System.Windows.Forms.Label();
			this.cmdOk = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.lblName.Font = new System.Drawing.Font("Tahoma", 12F, System.Drawing.FontStyle.Bold);
			this.lblName.Location = new System.Drawing.Point(12, 12);
			this.lblName.Name = "lblName";
			this.lblName.Size = new System.Drawing.Size(276, 24);
			this.lblName.Text = "VelteNor Studio Live";
			this.lblVersion.Location = new System.Drawing.Point(12, 44);
			this.lblVersion.Name = "lblVersion";
			this.lblVersion.Size = new System.Drawing.Size(276, 20);
			this.cmdOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.cmdOk.Location = new System.Drawing.Point(118, 76);
			this.cmdOk.Name = "cmdOk";
			this.cmdOk.Size = new System.Drawing.Size(64, 24);
			this.cmdOk.Text = "Ok";
			this.AcceptButton = this.cmdOk;
			this.ClientSize = new System.Drawing.Size(300, 112);
			this.Controls.Add(this.cmdOk);
			this.Controls.Add(this.lblVersion);
			this.Controls.Add(this.lblName);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmAbout";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "About ElveRa";
			this.ResumeLayout(false);
		}
	}
}
