using System;
using System.Drawing;
using System.Windows.Forms;
using C1.Win.C1Ribbon;

namespace RibbonExample
{
	/// <summary>
	/// A form with a ribbon (two tabs of groups and items, the Quick Access Toolbar) and a status
	/// bar, all built in code.
	/// </summary>
	internal static class Program
	{
		/// <summary>
		/// Static so the shared Clicked handler can reach it. It is set in Main before
		/// Application.Run, so it exists before any click.
		/// </summary>
		private static RibbonLabel _ready;

		[STAThread]
		private static void Main()
		{
			Application.EnableVisualStyles();
			Form form = new Form();
			form.Text = "Ribbon example";
			form.ClientSize = new Size(720, 360);

			C1Ribbon ribbon = new C1Ribbon();
			RibbonTab home = new RibbonTab();
			home.Text = "Home";
			ribbon.Tabs.Add(home);

			RibbonGroup clipboard = new RibbonGroup();
			clipboard.Text = "Clipboard";
			home.Groups.Add(clipboard);
			RibbonButton paste = new RibbonButton();
			paste.Text = "Paste";
			paste.LargeImage = Picture(32, Color.SteelBlue);
			// Every clickable item in this form shares the Clicked handler.
			paste.Click += Clicked;
			clipboard.Items.Add(paste);
			foreach (string text in new string[] { "Cut", "Copy", "Format Painter" })
			{
				RibbonButton button = new RibbonButton();
				button.Text = text;
				button.SmallImage = Picture(16, Color.SlateGray);
				button.Click += Clicked;
				clipboard.Items.Add(button);
			}

			RibbonGroup font = new RibbonGroup();
			font.Text = "Font";
			font.HasLauncherButton = true;
			home.Groups.Add(font);
			RibbonComboBox face = new RibbonComboBox();
			face.Text = "Segoe UI";
			face.TextAreaWidth = 110;
			font.Items.Add(face);
			RibbonToolBar styles = new RibbonToolBar();
			foreach (string text in new string[] { "B", "I", "U" })
			{
				RibbonToggleButton toggle = new RibbonToggleButton();
				toggle.Text = text;
				toggle.Click += Clicked;
				styles.Items.Add(toggle);
			}
			font.Items.Add(styles);
			RibbonCheckBox wrap = new RibbonCheckBox();
			wrap.Text = "Wrap text";
			// Wrap text starts checked. Its first click unchecks it.
			wrap.Checked = true;
			wrap.Click += Clicked;
			font.Items.Add(wrap);

			RibbonGroup view = new RibbonGroup();
			view.Text = "Zoom";
			home.Groups.Add(view);
			RibbonNumericBox zoom = new RibbonNumericBox();
			zoom.Label = "Zoom:";
			zoom.Text = "100";
			zoom.TextAreaWidth = 50;
			view.Items.Add(zoom);
			RibbonTrackBar slider = new RibbonTrackBar();
			// The range 10 to 400 with the value at 100 matches the zoom box's text of "100".
			slider.Minimum = 10;
			slider.Maximum = 400;
			slider.Value = 100;
			view.Items.Add(slider);

			RibbonTab insert = new RibbonTab();
			insert.Text = "Insert";
			ribbon.Tabs.Add(insert);
			RibbonGroup tables = new RibbonGroup();
			tables.Text = "Tables";
			insert.Groups.Add(tables);
			RibbonButton table = new RibbonButton();
			table.Text = "Table";
			table.Click += Clicked;
			tables.Items.Add(table);

			// Paste ends up in the Clipboard group and also in the Quick Access Toolbar. The whole
			// Clipboard group is added to the toolbar as well.
			ribbon.Qat.Items.Add(paste);
			ribbon.Qat.Items.Add(clipboard);

			C1StatusBar status = new C1StatusBar();
			_ready = new RibbonLabel();
			_ready.Text = "Ready";
			status.LeftPaneItems.Add(_ready);
			RibbonLabel page = new RibbonLabel();
			page.Text = "Page 1 of 1";
			status.RightPaneItems.Add(page);

			form.Controls.Add(status);
			form.Controls.Add(ribbon);
			Application.Run(form);
		}

		// shows the clicked item, and the state a click gave a toggle button or check box
		private static void Clicked(object sender, EventArgs e)
		{
			RibbonToggleButton toggle = sender as RibbonToggleButton;
			RibbonCheckBox check = sender as RibbonCheckBox;
			// Toggle buttons are tested first, then check boxes. Any other sender gets no suffix.
			string state = toggle != null ? (toggle.Pressed ? " (pressed)" : " (released)") : check != null ? (check.Checked ? " (checked)" : " (unchecked)") : "";
			// The cast throws if the sender is not a RibbonItem. Only ribbon items subscribe to
			// this handler.
			_ready.Text = "Clicked " + ((RibbonItem)sender).Text + state;
		}

		/// <summary>
		/// The ellipse is inset by 1 pixel on a square of the given size. For size 16 it spans
		/// pixels 1 to 13. Only the Graphics and the brush are disposed here; the bitmap goes back
		/// to the caller.
		/// </summary>
		private static Image Picture(int size, Color color)
		{
			Bitmap b = new Bitmap(size, size);
			using (Graphics g = Graphics.FromImage(b))
			using (Brush brush = new SolidBrush(color))
				g.FillEllipse(brush, 1, 1, size - 3, size - 3);
			return b;
		}
	}
}
