/*
 * Shows a borderless popup form holding a tool strip inside a bordered panel, with an optional
 * help label below it. The form's back color equals its TransparencyKey, and _layout sizes the
 * form to the panel and label and then clips its region to those two rectangles. Each timer tick
 * decides visibility, opacity and shadow from the owner, and HandleHelpOnTimerTick then shows the
 * tooltip text of the item under the cursor. Derived classes use the protected constructor and
 * must call FloatieConstructed themselves.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;

namespace C1.Util.Design.Floaties
{
	/// <summary>
	/// Summary description for PopupFloatie.
	/// </summary>
	[System.Reflection.ObfuscationAttribute(Exclude=true, ApplyToMembers=false)]
	internal class PopupFloatie : FloatieBase
	{
		/// <summary>
		/// Below 0.01 the popup is treated as invisible, and above 0.8 it is drawn fully opaque
		/// with a shadow.
		/// </summary>
		private const double MinOpacity = 0.01;
		private const double MinShadowedOpacity = 0.8;

		#region Ctor

		/// <summary>
		/// The public constructor finishes construction itself because no derived class will.
		/// </summary>
		public PopupFloatie(IFloatieHost owner) :
			this(owner, null)
		{
			this.FloatieConstructed();
		}

		protected PopupFloatie(IFloatieHost owner, Type inheritor) : 
			base(owner)
		{
			//
			// Required for Windows Form Designer support
			//
			this.InitializeComponent();

			this.m_toolStrip.SuspendLayout();
			this.m_help.SuspendLayout();
			this.SuspendLayout();

			this.Padding = Padding.Empty;

			this.m_toolStrip.Items.Clear();
			this.m_toolStrip.ShowItemToolTips = false;

			// The first layout pins the panel and strip to the top-left corner before sizing.
			this._layout(true);

			this.m_toolStrip.ResumeLayout(true);
			this.m_help.ResumeLayout(true);
			this.ResumeLayout(true);
			this.m_help.VisibleChanged += new EventHandler(m_help_VisibleChanged);
		}

		/// <summary>
		/// For example, a 60x30 panel and a 100x20 help label with a top margin of 4 give a 100x54
		/// form while help shows, and a 60x30 form otherwise.
		/// </summary>
		private void _layout(bool initial)
		{
			this.SuspendLayout();
			if (initial)
			{
				m_toolStripPanel.Location = Point.Empty;
				m_toolStrip.Location = Point.Empty;
			}

			this.m_toolStrip.PerformLayout();
			// The panel is one pixel smaller than the strip in each direction.
			var size = new Size(this.m_toolStrip.Width - 1, this.m_toolStrip.Height - 1);
			if (this.m_toolStripPanel.ClientSize != size)
				this.m_toolStripPanel.ClientSize = size;
			
			int width;
			int height;

			var margin = this.m_help.Margin;
			var location = new Point(margin.Left, this.m_toolStripPanel.Bottom + this.m_help.Margin.Top);
			if (this.m_help.Location != location)
				this.m_help.Location = location;

			if (this.ShowingHelp)
			{
				width = Math.Max(this.m_toolStripPanel.Width, this.m_help.Width + this.m_help.Margin.Left);
				height = this.m_toolStripPanel.Height + this.m_help.Height + this.m_help.Margin.Top;
			}
			else
			{
				width = this.m_toolStripPanel.Width;
				height = this.m_toolStripPanel.Height;
			}
			size = new Size(width, height);
			if (this.Size != size)
				this.Size = size;
			this.ResumeLayout(false);
			this._updateRegion();
		}

		/// <summary>
		/// Only the panel and label rectangles stay part of the window, and the region is rebuilt
		/// on every layout.
		/// </summary>
		private void _updateRegion()
		{
			var rgn = new Region();
			rgn.MakeEmpty();
			rgn.Union(new Rectangle(this.m_toolStripPanel.Location, this.m_toolStripPanel.Size));
			rgn.Union(new Rectangle(this.m_help.Location, this.m_help.Size));
			this.Region = rgn;
		}

		#endregion

		#region C1Line Floatie Methods and Props

		/// <summary>
		/// Help counts as showing only when it is enabled and the label has text.
		/// </summary>
		private bool ShowingHelp
		{
			get
			{
				return this.ShowHelp && !string.IsNullOrEmpty(this.m_help.Text);
			}
		}

		#endregion

		public bool ShowHelp
		{
			get { return this._showHelp; }
			// The shadow is redrawn on every change because the window's shape changes with the
			// label.
			set
			{
				if (value != this._showHelp)
				{
					this._showHelp = value;
					if (!this._showHelp)
						this.HideHelp();
					this.DrawShadow();
				}
			}
		}

		public bool HelpVisible
		{
			get { return this._helpVisible; }
		}

		protected void HideHelp()
		{
			this.m_help.Hide();
			this.m_help.Text = string.Empty;
		}

		/// <summary>
		/// When the cursor is over no item, or over an item whose drop-down is open, the popup's
		/// own Text is used instead of a tooltip.
		/// </summary>
		protected void HandleHelpOnTimerTick(bool show)
		{
			if (show)
			{
				var p = this.PointToClient(Cursor.Position);
				var item = this.ToolStrip.GetItemAt(p);
				if (item is ToolStripDropDownItem && ((ToolStripDropDownItem)item).DropDown.Visible)
					item = null;
				var text = item == null 
					? this.Text
					: item.ToolTipText;
				if (!string.IsNullOrEmpty(text))
				{
					// The label and layout are only touched when the text changes, so ticks with
					// the same text do no relayout.
					if (this.m_help.Text != text)
					{
						this.SuspendLayout();
						this.m_help.SuspendLayout();
						this.m_help.Text = text;
						if (!this.m_help.Visible)
							this.m_help.Show();
						this.m_help.ResumeLayout(true);
						this.ResumeLayout(true);
						this.DrawShadow();
					}
				}
				else
				{
					// The shadow is only redrawn if the label was visible before being hidden.
					var isVisible = this.m_help.Visible;
					this.HideHelp();
					if (isVisible)
						this.DrawShadow();
				}
			}
		}

		private bool _helpVisible = false;
		private EventHandler _helpVisibleChanged;
		public event EventHandler HelpVisibleChanged
		{
			add { this._helpVisibleChanged += value; }
			remove { this._helpVisibleChanged -= value; }
		}
		/// <summary>
		/// Caches the label's visibility for HelpVisible and raises HelpVisibleChanged.
		/// </summary>
		private void m_help_VisibleChanged(object sender, EventArgs e)
		{
			this._helpVisible = this.m_help.Visible;
			if (this._helpVisibleChanged != null)
				this._helpVisibleChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// MinValue means the auto-popup delay has not started counting.
		/// </summary>
		private DateTime _insideOwner = DateTime.MinValue;
		private TimeSpan _autoPopupDelay = TimeSpan.FromMilliseconds(500);
		public TimeSpan AutoPopupDelay
		{
			get { return this._autoPopupDelay; }
			set { this._autoPopupDelay = value; }
		}
		/// <summary>
		/// Once the form is hidden the label reports itself invisible, so listeners that last saw
		/// it visible are told it went away.
		/// </summary>
		protected override void OnHidden()
		{
			base.OnHidden();
			if (this._helpVisible)
				this.m_help_VisibleChanged(this, EventArgs.Empty);
		}

		/// <summary>
		/// The form's size comes only from _layout, so a 1x1 preferred size keeps auto-sizing from
		/// interfering.
		/// </summary>
		public override System.Drawing.Size GetPreferredSize(System.Drawing.Size proposedSize)
		{
			return new Size(1, 1);
		}

		public override NonActivatingToolStrip ToolStrip
		{
			get
			{
				return m_toolStrip;
			}
		}

		protected override Rectangle[] GetRectangles()
		{
			if (this._showHelp && !string.IsNullOrEmpty(m_help.Text))
				return new Rectangle[] { this.ToolStrip.Bounds, this.m_help.Bounds };
			else
				return new Rectangle[] { this.ToolStrip.Bounds };
		}

		/// <summary>
		/// Layout is skipped until an owner exists.
		/// </summary>
		protected override void OnLayout(LayoutEventArgs levent)
		{
			base.OnLayout(levent);
			if (this.FloatieOwner != null)
				this._layout(false);
		}

		private bool _showHelp = true;
		
		protected override bool HasShadow
		{
			get
			{
				return this.Opacity > MinShadowedOpacity;
			}
		}

		/// <summary>
		/// Each tick picks one branch and then updates help.
		/// </summary>
		protected override void OnTimerTick()
		{
			try
			{
				// Hiding resets the delay, so the next show waits the full AutoPopupDelay again.
				if (!this.CanShow() || !(this.IsTracking || this.FloatieOwner.IsVisible()))
				{
					_insideOwner = DateTime.MinValue;
					if (this.Visible)
						this.Hide();
				}
				else if (!this.Visible && this.FloatieOwner.Opacity() >= MinOpacity)
				{
					// The delay starts at the first tick where the popup could show, and it shows
					// after 500 ms by default.
					if (this._insideOwner == DateTime.MinValue)
						this._insideOwner = DateTime.Now;
					if (DateTime.Now - this._insideOwner >= this.AutoPopupDelay)
					{
						this.Show();
						this.DrawShadow();
					}
				}
				else if (!this.IsTracking)
				{
					var opacity = this.FloatieOwner.Opacity();
					// Owner opacity at or above 0.8 snaps to 1, for example 0.85 becomes 1 and 0.5
					// stays 0.5.
					if (opacity >= MinShadowedOpacity) opacity = 1;
					if (opacity != this.Opacity)
					{
						if (opacity >= MinOpacity)
						{
							var hasShadow = this.HasShadow;
							this.Opacity = opacity;
							// Going from 1 to 0.5 crosses the 0.8 threshold, so the shadow is
							// hidden, and going back redraws it.
							if (this.HasShadow != hasShadow)
							{
								if (this.HasShadow)
									this.DrawShadow();
								else
									this.HideShadow();
							}
						}
						else
							this.Hide();
					}
				}
				else if (this.Opacity != 1d)
				{
					// While tracking, the popup is forced fully opaque.
					this.Opacity = 1d;
					this.DrawShadow();
				}

				this.HandleHelpOnTimerTick(this.Visible && this.ShowHelp);
			}
			catch
			{
			}
		}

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


		protected NonActivatingToolStrip    m_toolStrip;
		protected System.Windows.Forms.Label       m_help;
		protected System.Windows.Forms.Panel       m_toolStripPanel;
		private System.ComponentModel.IContainer components = null;

		#region Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.m_toolStrip = new NonActivatingToolStrip();
            this.m_help = new System.Windows.Forms.Label();
            this.m_toolStripPanel = new System.Windows.Forms.Panel();
            this.m_toolStripPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // m_toolStrip
            // 
            this.m_toolStrip.Dock = System.Windows.Forms.DockStyle.None;
            this.m_toolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this.m_toolStrip.Location = new System.Drawing.Point(14, 0);
            this.m_toolStrip.Name = "m_toolStrip";
            this.m_toolStrip.Padding = new System.Windows.Forms.Padding(2);
            this.m_toolStrip.RenderMode = System.Windows.Forms.ToolStripRenderMode.System;
            this.m_toolStrip.TabIndex = 0;
            this.m_toolStrip.Text = "m_toolStrip";
            // 
            // m_help
            // 
            this.m_help.AutoSize = true;
            this.m_help.BackColor = System.Drawing.SystemColors.Info;
            this.m_help.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_help.ForeColor = System.Drawing.SystemColors.InfoText;
            this.m_help.Location = new System.Drawing.Point(131, 49);
            this.m_help.Margin = new System.Windows.Forms.Padding(0, 4, 0, 0);
            this.m_help.Name = "m_help";
            this.m_help.Padding = new System.Windows.Forms.Padding(2);
            this.m_help.TabIndex = 1;
            this.m_help.Visible = false;
            // 
            // m_toolStripPanel
            // 
            this.m_toolStripPanel.BackColor = System.Drawing.SystemColors.Control;
            this.m_toolStripPanel.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
            this.m_toolStripPanel.Controls.Add(this.m_toolStrip);
            this.m_toolStripPanel.Location = new System.Drawing.Point(0, 0);
            this.m_toolStripPanel.Margin = new System.Windows.Forms.Padding(5);
            this.m_toolStripPanel.Name = "m_toolStripPanel";
            this.m_toolStripPanel.Size = new System.Drawing.Size(64, 61);
            this.m_toolStripPanel.TabIndex = 2;
            // 
            // PopupFloatie
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.None;
            this.BackColor = System.Drawing.Color.Magenta;
            this.CausesValidation = false;
            this.ClientSize = new System.Drawing.Size(1, 1);
            this.ControlBox = false;
            this.Controls.Add(this.m_toolStripPanel);
            this.Controls.Add(this.m_help);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.MinimumSize = new System.Drawing.Size(1, 1);
            this.Name = "PopupFloatie";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
            this.TransparencyKey = System.Drawing.Color.Magenta;
            this.m_toolStripPanel.ResumeLayout(false);
            this.m_toolStripPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}
}
