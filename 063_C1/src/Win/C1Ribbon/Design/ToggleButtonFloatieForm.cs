/*
 * Edits a RibbonToggleButton's ToggleGroupName, CanDepress, Pressed and Enabled values. The check
 * boxes write their new state immediately through host's property descriptors. The group name is
 * held back: TextChanged marks it pending, and Enter, Validated or form deactivation writes it
 * once. LoadValues fills every control under a suppression flag so none of this fires during
 * loading.
 */
using System;
using System.ComponentModel;

using C1.Util.Localization;
using C1.Win.C1Ribbon;

namespace C1.Win.C1Ribbon.Design
{
	/// <summary>
	/// For editing RibbonToggleButton's properties.
	/// </summary>
	internal class ToggleButtonFloatieForm : EditCommand
	{
		private RibbonToggleButton _ribbonToggleButton;
		/// <summary>
		/// True only during LoadValues, so the handlers ignore control changes caused by loading.
		/// </summary>
		private bool _updatingProperties;
		/// <summary>
		/// Set when the user edits the group name text and it is not yet written;
		/// UpdateToggleButton clears it.
		/// </summary>
		private bool _updateButton;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.CheckBox chkEnabled;
		private System.Windows.Forms.CheckBox chkPressed;
		private System.Windows.Forms.CheckBox chkCanDepress;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtToggleGroupName;

		public ToggleButtonFloatieForm()
		{
			InitializeComponent();

			captionLabel.Text = LocalizedStrings.GetString("Miscellaneous");
			this.groupBox1.Text = LocalizedStrings.GetString("Properties");
		}

		public ToggleButtonFloatieForm(RibbonToggleButton toggleButton) : this()
		{
			_ribbonToggleButton = toggleButton;
		}

		protected override void LoadValues()
		{
			_updatingProperties = true;
			this.txtToggleGroupName.Text = _ribbonToggleButton.ToggleGroupName;
			this.chkCanDepress.Checked = _ribbonToggleButton.CanDepress;
			this.chkPressed.Checked = _ribbonToggleButton.Pressed;
			this.chkEnabled.Checked = _ribbonToggleButton.Enabled;
			// When FromRbg returns true, the group name box and CanDepress check box are disabled,
			// leaving only Pressed and Enabled editable; the else branch turns both back on so
			// their state always follows FromRbg.
			if (_ribbonToggleButton.FromRbg())
			{
				this.txtToggleGroupName.Enabled = false;
				this.chkCanDepress.Enabled = false;
			}
			else
			{
				this.txtToggleGroupName.Enabled = true;
				this.chkCanDepress.Enabled = true;
			}
			_updatingProperties = false;
		}
	
		private void txtToggleGroupName_TextChanged(object sender, System.EventArgs e)
		{
			if (!_updatingProperties)
				_updateButton = true;
		}

		private void chkCanDepress_CheckedChanged(object sender, System.EventArgs e)
		{
			// Each check box writes as soon as it is toggled, unlike the group name, which waits
			// for Enter, Validated or deactivation.
			if (!_updatingProperties)
			{
				PropertyDescriptor pd = host.GetProperty(_ribbonToggleButton, "CanDepress");
				pd.SetValue(_ribbonToggleButton, this.chkCanDepress.Checked);
			}
		}

		private void chkPressed_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!_updatingProperties)
			{
				PropertyDescriptor pd = host.GetProperty(_ribbonToggleButton, "Pressed");
				pd.SetValue(_ribbonToggleButton, this.chkPressed.Checked);
			}
		}

		private void chkEnabled_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!_updatingProperties)
			{
				PropertyDescriptor pd = host.GetProperty(_ribbonToggleButton, "Enabled");
				pd.SetValue(_ribbonToggleButton, this.chkEnabled.Checked);
			}
		}

		protected override void OnDeactivate(EventArgs e)
		{
			if (_updateButton)
				UpdateToggleButton();
			base.OnDeactivate (e);
		}

		private void txtToggleGroupName_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Enter writes the name only if it has changed; the keystroke is then marked handled
			// so the text box does not also process it.
			if (_updateButton && e.KeyChar == '\r')
			{
				UpdateToggleButton();
				e.Handled = true;
			}
		}

		private void txtValues_Validated(object sender, System.EventArgs e)
		{
			if (_updateButton)
				UpdateToggleButton();
		}


		private void UpdateToggleButton()
		{
			// Cleared before the write, so a Validated or deactivation right after Enter does not
			// set the same name twice.
			_updateButton = false;
            
			PropertyDescriptor pd = host.GetProperty(_ribbonToggleButton, "ToggleGroupName");
			pd.SetValue(_ribbonToggleButton, this.txtToggleGroupName.Text);

		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.txtToggleGroupName = new System.Windows.Forms.TextBox();
			this.label1 = new System.Windows.Forms.Label();
			this.chkCanDepress = new System.Windows.Forms.CheckBox();
			this.chkPressed = new System.Windows.Forms.CheckBox();
			this.chkEnabled = new System.Windows.Forms.CheckBox();
			this.captionPanel.SuspendLayout();
			this.contentPanel.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// gbCaption
			// 
			this.captionPanel.Size = new System.Drawing.Size(224, 19);
			// 
			// gbDropDown
			// 
			this.contentPanel.Controls.Add(this.groupBox1);
			this.contentPanel.Size = new System.Drawing.Size(224, 139);
			this.contentPanel.Controls.SetChildIndex(this.resetLink, 0);
			this.contentPanel.Controls.SetChildIndex(this.groupBox1, 0);
			// 
			// miscFloatieForm
			// 
			this.resetLink.Visible = false;
			// 
			// gbCaptionText
			// 
			this.captionLabel.Size = new System.Drawing.Size(206, 15);
			this.captionLabel.TabIndex = 1;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.txtToggleGroupName);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.chkCanDepress);
			this.groupBox1.Controls.Add(this.chkPressed);
			this.groupBox1.Controls.Add(this.chkEnabled);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(12, 6);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(200, 121);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			// 
			// txtToggleGroupName
			// 
			this.txtToggleGroupName.Location = new System.Drawing.Point(13, 33);
			this.txtToggleGroupName.Name = "txtToggleGroupName";
			this.txtToggleGroupName.Size = new System.Drawing.Size(172, 21);
			this.txtToggleGroupName.TabIndex = 1;
			this.txtToggleGroupName.TextChanged += new System.EventHandler(this.txtToggleGroupName_TextChanged);
			this.txtToggleGroupName.Validated += new System.EventHandler(this.txtValues_Validated);
			this.txtToggleGroupName.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtToggleGroupName_KeyPress);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(10, 17);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(99, 13);
			this.label1.TabIndex = 0;
			this.label1.Text = "ToggleGroupName:";
			// 
			// chkCanDepress
			// 
			this.chkCanDepress.AutoSize = true;
			this.chkCanDepress.Location = new System.Drawing.Point(13, 71);
			this.chkCanDepress.Name = "chkCanDepress";
			this.chkCanDepress.Size = new System.Drawing.Size(84, 17);
			this.chkCanDepress.TabIndex = 2;
			this.chkCanDepress.Text = "CanDepress";
			this.chkCanDepress.UseVisualStyleBackColor = true;
			this.chkCanDepress.CheckedChanged += new System.EventHandler(this.chkCanDepress_CheckedChanged);
			// 
			// chkPressed
			// 
			this.chkPressed.AutoSize = true;
			this.chkPressed.Location = new System.Drawing.Point(13, 94);
			this.chkPressed.Name = "chkPressed";
			this.chkPressed.Size = new System.Drawing.Size(64, 17);
			this.chkPressed.TabIndex = 3;
			this.chkPressed.Text = "Pressed";
			this.chkPressed.UseVisualStyleBackColor = true;
			this.chkPressed.CheckedChanged += new System.EventHandler(this.chkPressed_CheckedChanged);
			// 
			// chkEnabled
			// 
			this.chkEnabled.AutoSize = true;
			this.chkEnabled.Location = new System.Drawing.Point(121, 71);
			this.chkEnabled.Name = "chkEnabled";
			this.chkEnabled.Size = new System.Drawing.Size(64, 17);
			this.chkEnabled.TabIndex = 4;
			this.chkEnabled.Text = "Enabled";
			this.chkEnabled.UseVisualStyleBackColor = true;
			this.chkEnabled.CheckedChanged += new System.EventHandler(this.chkEnabled_CheckedChanged);
			//
			// AutoScaleMode
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			// 
			// ToggleButtonFloatieForm
			// 
			this.ClientSize = new System.Drawing.Size(224, 158);
			this.Name = "ToggleButtonFloatieForm";
			this.captionPanel.ResumeLayout(false);
			this.contentPanel.ResumeLayout(false);
			this.contentPanel.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
		}
		#endregion
	}
}
