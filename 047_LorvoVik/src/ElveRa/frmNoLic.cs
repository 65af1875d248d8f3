using System.Windows.Forms;

namespace LorvoVik
{
	/// <summary>
	/// Tells that the licence does not cover the latest build of a product, and which build is
	/// installed instead.
	/// </summary>
	public class frmNoLic : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		public System.Windows.Forms.Label label2;
		private System.Windows.Forms.Button cmdOk;
		private bool _noSub;

		/// <summary>
		/// Which build is installed: "latest" without a subscription (evaluation), "quarter" for
		/// the last build that the subscription covers.
		/// </summary>
		public string latest = "quarter";

		public frmNoLic()
		{
			InitializeComponent();
			NoSub = false;
		}

		private void InitializeComponent()
		{
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.cmdOk = new System.Windows.Forms.Button();
			this.SuspendLayout();
			this.label2.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Bold);
			this.label2.Location = new System.Drawing.Point(12, 12);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(336, 20);
			this.label1.Location = new System.Drawing.Point(12, 40);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(336, 48);
			this.cmdOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.cmdOk.Location = new System.Drawing.Point(148, 96);
			this.cmdOk.Name = "cmdOk";
			this.cmdOk.Size = new System.Drawing.Size(64, 24);
			this.cmdOk.Text = "Ok";
			this.AcceptButton = this.cmdOk;
			this.ClientSize = new System.Drawing.Size(360, 132);
			this.Controls.Add(this.cmdOk);
			this.Controls.Add(this.label1);
			this.Controls.Add(this.label2);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmNoLic";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "License";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// True when there is no subscription at all; false when it ended before the latest build.
		/// </summary>
		public bool NoSub
		{
			get { return _noSub; }
			set
			{
				_noSub = value;
				latest = value ? "latest" : "quarter";
				label1.Text = value
					? "No subscription was found for this product. The latest build is installed for evaluation."
					: "Your subscription ended before the latest build. The last build of your subscription is installed.";
			}
		}
	}
}
