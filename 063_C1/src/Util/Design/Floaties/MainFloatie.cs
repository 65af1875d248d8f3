/*
 * Builds the main popup as a small tool strip that collapses to a single open button and expands
 * to a close button plus whatever items are shown when open. The static constructor decodes two
 * embedded images and makes a background-free copy and a color-inverted copy of each, and the
 * constructor picks a copy by the button's back color. IsOpen is the one switch for item
 * visibility, strip padding and size, layout, and the shadow. OnTimerTick shows or hides the popup
 * and feeds help text only while it is open.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.IO;

namespace C1.Util.Design.Floaties
{
	/// <summary>
	/// Summary description for MainFloatie.
	/// </summary>
	[System.Reflection.ObfuscationAttribute(Exclude=true, ApplyToMembers=false)]
	internal class MainFloatie : PopupFloatie
	{
		#region Ctor

		/// <summary>
		/// Clears whatever the base put on the strip, adds just the two buttons, and calls
		/// FloatieConstructed last, which the protected base constructor leaves to the derived
		/// class.
		/// </summary>
		public MainFloatie(IFloatieHost owner) : base(owner, typeof(MainFloatie))
		{
			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();

			this.m_toolStrip.SuspendLayout();
			this.m_help.SuspendLayout();
			this.SuspendLayout();

			this.m_toolStrip.Items.Clear();
			this.m_help.Visible = false;
			this.Padding = Padding.Empty;

			this._openButton = new ToolStripButton();
			// A default back color with every channel below 64 selects the inverted icon so it
			// stays visible on a dark strip.
			if (IsDarkColor(this._openButton.BackColor))
				this._openButton.Image = s_mainMenuOpenImageInv;
			else
				this._openButton.Image = s_mainMenuOpenImage;
			this._openButton.ImageTransparentColor = s_transColor;
			this._openButton.ToolTipText = Localization.LocalizedStrings.GetString("Open the main menu");
			// With AutoSize and image scaling off, the button size is fixed at the image plus 4
			// pixels each way.
			this._openButton.AutoSize = false;
			this._openButton.ImageScaling = ToolStripItemImageScaling.None;
			this._openButton.Width = s_mainMenuOpenImage.Width + 4;
			this._openButton.Height = s_mainMenuOpenImage.Height + 4;
			this._openButton.Padding = Padding.Empty;
			this._openButton.Click += new EventHandler(_openButton_Click);
			this.m_toolStrip.Items.Add(this._openButton);
			
			this._closeButton = new ToolStripButton();
			if (IsDarkColor(this._closeButton.BackColor))
				this._closeButton.Image = s_mainMenuCloseImageInv;
			else
				this._closeButton.Image = s_mainMenuCloseImage;
			this._closeButton.ImageTransparentColor = s_transColor;
			this._closeButton.ToolTipText = Localization.LocalizedStrings.GetString("Close the main menu");
			this._closeButton.AutoSize = false;
			this._closeButton.ImageScaling = ToolStripItemImageScaling.None;
			this._closeButton.Width = s_mainMenuCloseImage.Width + 4;
			this._closeButton.Padding = Padding.Empty;
			this._closeButton.Click += new EventHandler(_closeButton_Click);
			this.m_toolStrip.Items.Add(this._closeButton);

			// _isOpen starts false, so this flips it to true and the next line assigns false,
			// which differs and forces the setter to apply the collapsed layout once.
			this._isOpen = !this._isOpen;
			this.IsOpen = !this._isOpen;

			this.m_toolStrip.ResumeLayout(true);
			this.m_help.ResumeLayout(true);
			this.ResumeLayout(true);

			this.FloatieConstructed();
		}

		#endregion

		#region Main Floatie Methods & Props

		protected override bool IsMain
		{
			get { return true; }
		}

		protected override bool HasShadow
		{
			get
			{
				return this.IsOpen;
			}
		}

		/// <summary>
		/// Any exception during a tick is caught so it never leaves the timer handler.
		/// </summary>
		protected override void OnTimerTick()
		{
			try
			{
				// The popup stays hidden while another floatie is tracking and that floatie's
				// owner drop-down is open.
				var show = this.CanShow() && (FloatieBase.TrackingFloatie == null || FloatieBase.TrackingFloatie == this || !FloatieBase.TrackingFloatie.InOwnerDropDown);
				if (show != this.Visible)
				{
					if (show)
					{
						this.Show();
						this.DrawShadow();
					}
					else
						this.Hide();
				}
				// Help text is only fed while the popup is visible, help is on, and the strip is
				// open.
				this.HandleHelpOnTimerTick(this.Visible && this.ShowHelp && this.IsOpen);
			}
			catch
			{
			}
		}

		ToolStripButton _closeButton;
		ToolStripButton _openButton;

		/// <summary>
		/// Help is turned off before collapsing, so ShowHelp hides and clears the label before the
		/// strip shrinks.
		/// </summary>
		private void _closeButton_Click(object sender, EventArgs e)
		{
			this.ShowHelp = false;
			this.IsOpen = false;
		}

		private void _openButton_Click(object sender, EventArgs e)
		{
			// Help is switched on only when the popup is not inside the owner's drop-down.
			this.IsOpen = true;
			if (!this.InOwnerDropDown)
				this.ShowHelp = true;
		}

		private static Padding s_closedPadding = new Padding(1, 0, 0, 0);
		private static Padding s_openPadding = new Padding(2, 1, 2, 1);

		private bool _isOpen;
		public bool IsOpen
		{
			get { return this._isOpen; }
			set
			{
				// The layout only changes when the value changes, so repeating the same value
				// costs nothing.
				if (value != this._isOpen)
				{
					this._isOpen = value;
					this.SuspendLayout();
					this.m_toolStripPanel.SuspendLayout();
					this.m_toolStrip.SuspendLayout();
					this.m_help.SuspendLayout();

					// The open button is visible only while collapsed, and every other item only
					// while open.
					foreach (ToolStripItem i in this.m_toolStrip.Items)
						if (i == this._openButton) i.Visible = !this._isOpen; else i.Visible = this._isOpen;

					if (this._isOpen)
					{
						this.m_toolStrip.AutoSize = true;
						this.m_toolStrip.Padding = s_openPadding;
					}
					else
					{
						this.m_toolStrip.AutoSize = false;
						this.m_toolStrip.CanOverflow = false;
						this.m_toolStrip.Padding = s_closedPadding;
						// The collapsed strip is the open button plus padding plus 2: a 13x12
						// button gives 13+1+2 by 12+0+2, a 16x14 strip.
						var size = this._openButton == null 
							? Size.Empty
							: this._openButton.Size;
						size.Width += (s_closedPadding.Horizontal + 2);
						size.Height += (s_closedPadding.Vertical + 2);
						this.m_toolStrip.Size = size;
					}

					this.m_toolStrip.ResumeLayout(true);
					this.m_toolStripPanel.ResumeLayout(true);
					this.m_help.ResumeLayout(true);
					// Layout is resumed without running and then forced once, so the base layout
					// resizes the form and its region before the shadow is drawn or hidden.
					this.ResumeLayout(false);
					this.PerformLayout();
					if (this.IsOpen)
						this.DrawShadow();
					else
						this.HideShadow();
				}
			}
		}

		private static bool IsDarkColor(Color c)
		{
			// For example, (50,50,50) counts as dark, and (50,50,70) does not.
			return c.R < 64 && c.G < 64 && c.B < 64;
		}

		/// <summary>
		/// Magenta is also the image transparent color and the form's TransparencyKey, so pixels
		/// set to it are not drawn.
		/// </summary>
		private static Color s_transColor = Color.Magenta;
		private static Bitmap s_mainMenuOpenImage = null;
		private static Bitmap s_mainMenuCloseImage = null;
		private static Bitmap s_mainMenuOpenImageInv = null;
		private static Bitmap s_mainMenuCloseImageInv = null;
		/// <summary>
		/// Both bitmaps must have the same size, as the clone made in the static constructor does,
		/// and nothing happens if either one is null.
		/// </summary>
		private static void PrepImages(Bitmap bmpDirect, Bitmap bmpInverted)
		{
			if (bmpDirect == null || bmpInverted == null)
				return;
			// The top-left pixel is taken as the background, and every pixel matching it becomes
			// magenta in both bitmaps.
			var bgColor = bmpDirect.GetPixel(0, 0);
			for (var x = 0; x < bmpDirect.Width; x++)
			{
				for (var y = 0; y < bmpDirect.Height; y++)
				{
					var c = bmpDirect.GetPixel(x, y);
					if (c == bgColor)
					{
						bmpDirect.SetPixel(x, y, s_transColor);
						bmpInverted.SetPixel(x, y, s_transColor);
					}
					else
					{
						// Other pixels are inverted per channel with full alpha, so (0,0,0)
						// becomes (255,255,255) and (200,100,0) becomes (55,155,255).
						bmpInverted.SetPixel(x, y, Color.FromArgb(255 - c.R, 255 - c.G, 255 - c.B));
					}
				}
			}
		}

		private static string s_dataMainMenuClose = "iVBORw0KGgoAAAANSUhEUgAAAAkAAAAQCAYAAADESFVDAAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAgY0hSTQAAeiYAAICEAAD6AAAAgOgAAHUwAADqYAAAOpgAABdwnLpRPAAAAAlwSFlzAAALOgAACzoBZH9XDQAAAE5JREFUKFNj/P//PwNBAFJECBNUALaJkCnkKQJ6AKgR4UYYH24dSABZETIfrAgmANcJ1YBiElGKkE2DuQnDOmQJvA7HF140CkxcVhJlHQDEO2apEwH54AAAAABJRU5ErkJggg==";
		private static string s_dataMainMenuOpen = "iVBORw0KGgoAAAANSUhEUgAAAAkAAAAICAYAAAArzdW1AAAAAXNSR0IArs4c6QAAAARnQU1BAACxjwv8YQUAAAAgY0hSTQAAeiYAAICEAAD6AAAAgOgAAHUwAADqYAAAOpgAABdwnLpRPAAAAAlwSFlzAAALOgAACzoBZH9XDQAAADdJREFUKFNj/P//PwNBAFUEpP4zwDBQEyofpghZAsRG4SMrgknAFMH5JCtCdhNW6wg6HFkBNjYA40aPcjgSSywAAAAASUVORK5CYII=";

		/// <summary>
		/// Runs once before first use: each image is decoded, cloned, and split into a direct and
		/// an inverted variant by PrepImages.
		/// </summary>
		static MainFloatie()
		{
			MemoryStream ms;
			ms = new MemoryStream(Convert.FromBase64String(MainFloatie.s_dataMainMenuClose));
			s_mainMenuCloseImage = new Bitmap(ms);
			s_mainMenuCloseImageInv = s_mainMenuCloseImage.Clone() as Bitmap;
			MainFloatie.PrepImages(s_mainMenuCloseImage, s_mainMenuCloseImageInv);

			ms = new MemoryStream(Convert.FromBase64String(MainFloatie.s_dataMainMenuOpen));
			s_mainMenuOpenImage = new Bitmap(ms);
			s_mainMenuOpenImageInv = s_mainMenuOpenImage.Clone() as Bitmap;
			MainFloatie.PrepImages(s_mainMenuOpenImage, s_mainMenuOpenImageInv);
		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		private System.ComponentModel.IContainer components = null;

		private const int s_openButtonDX = 2;
		private const int s_openButtonDY = 2;
		private const int s_closeButtonDX = 2;

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
		}
		#endregion
	}
}
