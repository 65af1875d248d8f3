using System.Drawing;
using System.Windows.Forms;
using LorvoVik.Properties;

namespace LorvoVik
{
	/// <summary>
	/// Shows the program's name, build and web site.
	/// </summary>
	public class AboutDialog : BaseForm
	{
		private AboutDialog()
		{
			Text = Strings.ElveRaLongName;
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = MinimizeBox = false;
			ShowInTaskbar = false;
			StartPosition = FormStartPosition.CenterParent;
			ClientSize = new Size(420, 200);
			BackgroundImage = Resources.about_background;
			BackgroundImageLayout = ImageLayout.Stretch;
			Label lblName = new Label { Text = Strings.ElveRaLongName, Font = new Font(Font.FontFamily, 14f, FontStyle.Bold), Location = new Point(16, 24), AutoSize = true, BackColor = Color.Transparent };
			Label lblBuild = new Label { Text = UpdateEngine.ElveRaBuild.ToString(), Location = new Point(18, 60), AutoSize = true, BackColor = Color.Transparent };
			LinkLabel lnkWebsite = new LinkLabel { Text = Strings.C1Urls.Website, Location = new Point(18, 90), AutoSize = true, BackColor = Color.Transparent };
			lnkWebsite.LinkClicked += delegate
			{
				try
				{
					System.Diagnostics.Process.Start(Strings.C1Urls.Website);
				}
				catch (System.Exception)
				{
				}
			};
			Button btnOk = new Button { Text = Strings.MessageForm.ButtonOK, DialogResult = DialogResult.OK, Location = new Point(317, 162), Size = new Size(87, 26) };
			Controls.AddRange(new Control[] { lblName, lblBuild, lnkWebsite, btnOk });
			AcceptButton = CancelButton = btnOk;
		}

		public static void DoShow()
		{
			using (AboutDialog dlg = new AboutDialog())
				dlg.ShowDialog();
		}
	}
}
