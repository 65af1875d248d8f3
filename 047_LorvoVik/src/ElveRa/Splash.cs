/*
 * A fixed-size start-up window with a title and a list to which AddLoadEvent appends each step.
 */
using System.Windows.Forms;

namespace LorvoVik
{
	/// <summary>
	/// Shown while the program starts; lists the start-up steps as they begin.
	/// </summary>
	public class Splash : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label lblTitle;
		private System.Windows.Forms.ListBox lstEvents;

		public Splash()
		{
			InitializeComponent();
		}

		private void InitializeComponent()
		{
			this.lblTitle = new System.Windows.Forms.Label();
			this.lstEvents = new System.Windows.Forms.ListBox();
			this.SuspendLayout();
			this.lblTitle.Font = new System.Drawing.Font("Tahoma", 14F, System.Drawing.FontStyle.Bold);
			this.lblTitle.Location = new System.Drawing.Point(12, 12);
			this.lblTitle.Name = "lblTitle";
			this.lblTitle.Size = new System.Drawing.Size(356, 32);
			this.lblTitle.Text = "VelteNor Studio Live";
			this.lstEvents.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.lstEvents.Location = new System.Drawing.Point(12, 52);
			this.lstEvents.Name = "lstEvents";
			this.lstEvents.Size = new System.Drawing.Size(356, 96);
			this.ClientSize = new System.Drawing.Size(380, 160);
			this.Controls.Add(this.lstEvents);
			this.Controls.Add(this.lblTitle);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.ControlBox = false;
			this.Name = "Splash";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "ElveRa";
			this.ResumeLayout(false);
		}

		/// <summary>
		/// Adds a start-up step to the list and shows it at once.
		/// </summary>
		public void AddLoadEvent(string text)
		{
			lstEvents.Items.Add(text);
			// Repaints at once so the new step shows while start-up work keeps the thread busy.
			lstEvents.Refresh();
		}
	}
}
