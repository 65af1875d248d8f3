using System;
using System.Drawing;
using System.Windows.Forms;
using LorvoVik.Properties;

namespace LorvoVik
{
	/// <summary>
	/// The start-up window: while it shows, the engine is initialized, the service is reached,
	/// the program and the licence tool are updated when newer builds exist, and the product list
	/// is loaded.
	/// </summary>
	public class Splash : Form
	{
		private Label lblStatus;

		private Splash()
		{
			FormBorderStyle = FormBorderStyle.None;
			StartPosition = FormStartPosition.CenterScreen;
			ShowInTaskbar = false;
			BackColor = SystemColors.Window;
			ClientSize = new Size(420, 160);
			BackgroundImage = Resources.about_background;
			BackgroundImageLayout = ImageLayout.Stretch;
			Label lblTitle = new Label { Text = Strings.ElveRaLongName, Font = new Font(Font.FontFamily, 14f, FontStyle.Bold), Location = new Point(16, 30), AutoSize = true, BackColor = Color.Transparent };
			lblStatus = new Label { Location = new Point(16, 120), Size = new Size(388, 20), BackColor = Color.Transparent };
			Controls.Add(lblTitle);
			Controls.Add(lblStatus);
		}

		/// <summary>
		/// Runs the start-up steps; returns the error that stopped them, or null.
		/// </summary>
		public static Exception DoLoad(Form owner)
		{
			using (Splash splash = new Splash())
			{
				splash.Show();
				try
				{
					splash.Step(Strings.SplashForm.InitializingInternalStructures);
					UpdateEngine.Initialize();
					UpdateEngine.Result res = UpdateEngine.CheckConnect(true, null);
					if (res.Code != UpdateEngine.ResultCodeEnum.Success)
						return new Exception(string.Format(Strings.SplashForm.UnableConnectToWebServiceFmt, res.Message));

					splash.Step(Strings.SplashForm.CheckingForElveRaUpdates);
					UpdateEngine.UpdateElveRa();

					splash.Step(Strings.SplashForm.CheckingForC1LicensingUpdates);
					UpdateEngine.UpdateC1Licensing();

					splash.Step(Strings.SplashForm.LoadingProductList);
					UpdateEngine.LoadProductList(owner, true);
					return null;
				}
				catch (Exception ex)
				{
					return ex;
				}
			}
		}

		private void Step(string text)
		{
			lblStatus.Text = text;
			Refresh();
			Application.DoEvents();
		}
	}
}
