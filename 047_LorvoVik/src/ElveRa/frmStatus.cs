using System.Windows.Forms;

namespace LorvoVik
{
	/// <summary>
	/// Progress of an update: which product and step, and how far through the list it is.
	/// </summary>
	public class frmStatus : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblProduct;
		private System.Windows.Forms.ProgressBar pbProducts;

		public frmStatus()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblProduct = new System.Windows.Forms.Label();
			this.pbProducts = new System.Windows.Forms.ProgressBar();
			this.SuspendLayout();
			this.lblProduct.Location = new System.Drawing.Point(12, 12);
			this.lblProduct.Name = "lblProduct";
			this.lblProduct.Size = new System.Drawing.Size(336, 20);
			this.pbProducts.Location = new System.Drawing.Point(12, 40);
			this.pbProducts.Name = "pbProducts";
			this.pbProducts.Size = new System.Drawing.Size(336, 20);
			this.ClientSize = new System.Drawing.Size(360, 76);
			this.Controls.Add(this.pbProducts);
			this.Controls.Add(this.lblProduct);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "frmStatus";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Updating Components";
			this.ResumeLayout(false);
		}

		public int ProductMax
		{
			get { return pbProducts.Maximum; }
			set { pbProducts.Maximum = value; }
		}

		public int ProductVal
		{
			get { return pbProducts.Value; }
			set { pbProducts.Value = value; }
		}

		/// <summary>
		/// Shows the current step at once, while the caller keeps the message loop busy.
		/// </summary>
		public void SetProductText(string text)
		{
			lblProduct.Text = text;
			this.Refresh();
		}
	}
}
