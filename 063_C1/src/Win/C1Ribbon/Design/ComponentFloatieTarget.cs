/*
 * Shows a small designer panel with one Enabled check box for a ribbon item, tab or group.
 * LoadValues copies the component's current Enabled value into the box while a suppression flag is
 * set. A user toggle then writes the new value back through the property descriptor that the host
 * supplies, instead of setting the property directly.
 */
using System;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using C1.Util.Localization;

namespace C1.Win.C1Ribbon.Design
{
	/// <summary>
	/// Miscellaneous FloatieForm.
	/// </summary>
	internal class ComponentFloatieTarget
		: EditCommand
	{
		private Component _component;
		/// <summary>
		/// Set while LoadValues fills the check box, so the CheckedChanged handler does not write
		/// the loaded value back to the component.
		/// </summary>
		private bool _ignoreChecked;
		private IContainer components;
		private GroupBox _propertyGroup;
		private CheckBox _enabledCheck;

		public ComponentFloatieTarget()
		{
			this.InitializeComponent();
			captionLabel.Text = LocalizedStrings.GetString("Miscellaneous");
			_propertyGroup.Text = LocalizedStrings.GetString("Properties");
		}

		public ComponentFloatieTarget(Component component)
			: this()
		{
			_component = component;
		}

		protected override void LoadValues()
		{
			_ignoreChecked = true;
			// For a component that is none of these three types, the check box keeps whatever
			// state it already had.
			if (_component is RibbonItem)
				_enabledCheck.Checked = ((RibbonItem)_component).Enabled;
			else if (_component is RibbonTab)
				_enabledCheck.Checked = ((RibbonTab)_component).Enabled;
			else if (_component is RibbonGroup)
				_enabledCheck.Checked = ((RibbonGroup)_component).Enabled;
			_ignoreChecked = false;
		}

		private void _EnabledCheck_CheckedChanged(object sender, EventArgs e)
		{
			if (!_ignoreChecked)
			{
				PropertyDescriptor pd = host.GetProperty(_component, "Enabled");
				try
				{
					pd.SetValue(_component, _enabledCheck.Checked);
				}
				catch (InvalidOperationException exp)
				{
					// Only an InvalidOperationException from the write is caught and passed to the
					// design host; other exception types propagate.
					host.GetDesignHost().ReportError(exp);
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this._propertyGroup = new GroupBox();
			this._enabledCheck = new CheckBox();
			this.captionPanel.SuspendLayout();
			this.contentPanel.SuspendLayout();
			this._propertyGroup.SuspendLayout();
			this.SuspendLayout();
			//
			// captionPanel
			//
			this.captionPanel.Size = new Size(204, 19);
			//
			// contentPanel
			//
			this.contentPanel.Controls.Add(this._propertyGroup);
			this.contentPanel.Size = new Size(204, 77);
			this.contentPanel.Controls.SetChildIndex(this.resetLink, 0);
			this.contentPanel.Controls.SetChildIndex(this._propertyGroup, 0);
			//
			// resetLink
			//
			this.resetLink.Visible = false;
			//
			// captionLabel
			//
			this.captionLabel.Size = new Size(186, 15);
			//
			// _propertyGroup
			//
			this._propertyGroup.Controls.Add(this._enabledCheck);
			this._propertyGroup.FlatStyle = FlatStyle.System;
			this._propertyGroup.Location = new Point(12, 6);
			this._propertyGroup.Name = "groupBox1";
			this._propertyGroup.Size = new Size(178, 55);
			this._propertyGroup.TabIndex = 0;
			this._propertyGroup.TabStop = false;
			//
			// _enabledCheck
			//
			this._enabledCheck.AutoSize = true;
			this._enabledCheck.FlatStyle = FlatStyle.System;
			this._enabledCheck.Location = new Point(26, 25);
			this._enabledCheck.Name = "chkEnabled";
			this._enabledCheck.Size = new Size(70, 18);
			this._enabledCheck.TabIndex = 1;
			this._enabledCheck.Text = "Enabled";
			this._enabledCheck.UseVisualStyleBackColor = true;
			this._enabledCheck.CheckedChanged += new EventHandler(this._EnabledCheck_CheckedChanged);
			//
			// ComponentFloatieTarget
			//
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(204, 96);
			this.Name = "MiscsFloatieForm";
			this.captionPanel.ResumeLayout(false);
			this.contentPanel.ResumeLayout(false);
			this.contentPanel.PerformLayout();
			this._propertyGroup.ResumeLayout(false);
			this._propertyGroup.PerformLayout();
			this.ResumeLayout(false);
		}
	}
}
