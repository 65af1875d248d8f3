/*
 * Edits a ribbon progress bar's Minimum, Maximum, Value, Width, Height and Enabled in a designer
 * panel. Enabled is written as soon as the check box changes. The five number boxes only mark the
 * form dirty, and _ReflectValues commits their values together on Enter in a box, on a box's
 * Validated event, or on deactivation. _ReflectValues clamps the range and value, writes each
 * property through the host, then reloads the controls from the component.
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
	/// FloatieForm for the range, value and size of a progress bar.
	/// </summary>
	internal class ProgressBarFloatieForm
		: EditCommand
	{
		private RibbonProgressBar _component;
		private bool _ignoreEvent;
		/// <summary>
		/// Set by user edits in any number box and cleared at the start of each commit, so each
		/// batch of edits is committed once.
		/// </summary>
		private bool _isUndoValueChanged;
		private IContainer components;
		private GroupBox _propertyGroup;
		private CheckBox _enabledCheck;
		private Label _minimumLabel;
		private NumericUpDown _valueUpDown;
		private Label _valueLabel;
		private NumericUpDown _maximumUpDown;
		private Label _maximumLabel;
		private NumericUpDown _minimumUpDown;
		private NumericUpDown _widthUpDown;
		private Label _widthLabel;
		private NumericUpDown _heightUpDown;
		private Label _heightLabel;

		public ProgressBarFloatieForm()
		{
			this.InitializeComponent();
			captionLabel.Text = LocalizedStrings.GetString("Miscellaneous");
		}

		public ProgressBarFloatieForm(RibbonProgressBar component)
			: this()
		{
			_component = component;
		}

		protected override void LoadValues()
		{
			// Blocks both the dirty flag and the Enabled write while the controls are filled from
			// the component.
			_ignoreEvent = true;
			_minimumUpDown.Value = _component.Minimum;
			_maximumUpDown.Value = _component.Maximum;
			_valueUpDown.Value = _component.Value;
			_widthUpDown.Value = _component.Width;
			_heightUpDown.Value = _component.Height;
			_enabledCheck.Checked = _component.Enabled;
			_ignoreEvent = false;
		}

		private void _ValueBoxParams_ValueChanged(object sender, EventArgs e)
		{
			if (!_ignoreEvent)
				_isUndoValueChanged = true;
		}

		private void _EnabledCheck_CheckedChanged(object sender, EventArgs e)
		{
			if (!_ignoreEvent)
			{
				PropertyDescriptor pd = host.GetProperty(_component, "Enabled");
				pd.SetValue(_component, _enabledCheck.Checked);
			}
		}

		protected override void OnDeactivate(EventArgs e)
		{
			if (_isUndoValueChanged)
				this._ReflectValues();
			base.OnDeactivate(e);
		}

		private void _MinimumUpDown_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Enter commits only when there is a pending change, and the key is marked handled so
			// the box does not process it further.
			if (_isUndoValueChanged && e.KeyChar == '\r')
			{
				this._ReflectValues();
				e.Handled = true;
			}
		}

		private void _MinimumUpDown_Validated(object sender, EventArgs e)
		{
			if (_isUndoValueChanged)
				this._ReflectValues();
		}

		private void _ReflectValues()
		{
			// Cleared before the writes, so a later Validated event or deactivation does not
			// commit the same values again.
			_isUndoValueChanged = false;
			int min = (int)_minimumUpDown.Value;
			int max = (int)_maximumUpDown.Value;
			int val = (int)_valueUpDown.Value;
			// Maximum is raised to Minimum, then Value is clamped into the range: min 10, max 5,
			// value 20 becomes max 10, value 10.
			if (max < min)
				max = min;
			if (val < min)
				val = min;
			if (val > max)
				val = max;
			try
			{
				// Writes in order Minimum, Maximum, Value, Width, Height; a failure is reported to
				// the design host, and the properties after it in the sequence are not written.
				PropertyDescriptor pd = host.GetProperty(_component, "Minimum");
				pd.SetValue(_component, min);
				pd = host.GetProperty(_component, "Maximum");
				pd.SetValue(_component, max);
				pd = host.GetProperty(_component, "Value");
				pd.SetValue(_component, val);
				pd = host.GetProperty(_component, "Width");
				pd.SetValue(_component, (int)_widthUpDown.Value);
				pd = host.GetProperty(_component, "Height");
				pd.SetValue(_component, (int)_heightUpDown.Value);
			}
			catch (Exception exp)
			{
				host.GetDesignHost().ReportError(exp);
			}
			// Reloads under _ignoreEvent, so the clamped or adjusted values replace the typed
			// numbers without marking the form dirty again.
			this.LoadValues(); // Update forms.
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
			this._heightUpDown = new NumericUpDown();
			this._heightLabel = new Label();
			this._widthUpDown = new NumericUpDown();
			this._widthLabel = new Label();
			this._valueUpDown = new NumericUpDown();
			this._valueLabel = new Label();
			this._maximumUpDown = new NumericUpDown();
			this._maximumLabel = new Label();
			this._minimumUpDown = new NumericUpDown();
			this._minimumLabel = new Label();
			this._enabledCheck = new CheckBox();
			this.captionPanel.SuspendLayout();
			this.contentPanel.SuspendLayout();
			this._propertyGroup.SuspendLayout();
			((ISupportInitialize)this._heightUpDown).BeginInit();
			((ISupportInitialize)this._widthUpDown).BeginInit();
			((ISupportInitialize)this._valueUpDown).BeginInit();
			((ISupportInitialize)this._maximumUpDown).BeginInit();
			((ISupportInitialize)this._minimumUpDown).BeginInit();
			this.SuspendLayout();
			//
			// captionPanel
			//
			this.captionPanel.Size = new Size(288, 19);
			//
			// contentPanel
			//
			this.contentPanel.Controls.Add(this._propertyGroup);
			this.contentPanel.Size = new Size(288, 139);
			this.contentPanel.Controls.SetChildIndex(this.resetLink, 0);
			this.contentPanel.Controls.SetChildIndex(this._propertyGroup, 0);
			//
			// resetLink
			//
			this.resetLink.Visible = false;
			//
			// captionLabel
			//
			this.captionLabel.Size = new Size(270, 15);
			this.captionLabel.TabIndex = 1;
			//
			// _propertyGroup
			//
			this._propertyGroup.Controls.Add(this._heightUpDown);
			this._propertyGroup.Controls.Add(this._heightLabel);
			this._propertyGroup.Controls.Add(this._widthUpDown);
			this._propertyGroup.Controls.Add(this._widthLabel);
			this._propertyGroup.Controls.Add(this._valueUpDown);
			this._propertyGroup.Controls.Add(this._valueLabel);
			this._propertyGroup.Controls.Add(this._maximumUpDown);
			this._propertyGroup.Controls.Add(this._maximumLabel);
			this._propertyGroup.Controls.Add(this._minimumUpDown);
			this._propertyGroup.Controls.Add(this._minimumLabel);
			this._propertyGroup.Controls.Add(this._enabledCheck);
			this._propertyGroup.FlatStyle = FlatStyle.System;
			this._propertyGroup.Location = new Point(12, 6);
			this._propertyGroup.Name = "groupBox1";
			this._propertyGroup.Size = new Size(263, 121);
			this._propertyGroup.TabIndex = 0;
			this._propertyGroup.TabStop = false;
			//
			// _heightUpDown
			//
			this._heightUpDown.Location = new Point(99, 85);
			this._heightUpDown.Name = "heightUpDown";
			this._heightUpDown.Size = new Size(64, 21);
			this._heightUpDown.TabIndex = 9;
			this._heightUpDown.ValueChanged += new EventHandler(this._ValueBoxParams_ValueChanged);
			this._heightUpDown.Validated += new EventHandler(this._MinimumUpDown_Validated);
			this._heightUpDown.KeyPress += new KeyPressEventHandler(this._MinimumUpDown_KeyPress);
			//
			// _heightLabel
			//
			this._heightLabel.AutoSize = true;
			this._heightLabel.Location = new Point(96, 69);
			this._heightLabel.Name = "label4";
			this._heightLabel.Size = new Size(42, 13);
			this._heightLabel.TabIndex = 8;
			this._heightLabel.Text = "Height:";
			//
			// _widthUpDown
			//
			this._widthUpDown.Location = new Point(11, 85);
			this._widthUpDown.Maximum = new decimal(new int[] { 1000, 0, 0, 0 });
			this._widthUpDown.Name = "widthUpDown";
			this._widthUpDown.Size = new Size(64, 21);
			this._widthUpDown.TabIndex = 7;
			this._widthUpDown.ValueChanged += new EventHandler(this._ValueBoxParams_ValueChanged);
			this._widthUpDown.Validated += new EventHandler(this._MinimumUpDown_Validated);
			this._widthUpDown.KeyPress += new KeyPressEventHandler(this._MinimumUpDown_KeyPress);
			//
			// _widthLabel
			//
			this._widthLabel.AutoSize = true;
			this._widthLabel.Location = new Point(8, 69);
			this._widthLabel.Name = "label8";
			this._widthLabel.Size = new Size(39, 13);
			this._widthLabel.TabIndex = 6;
			this._widthLabel.Text = "Width:";
			//
			// _valueUpDown
			//
			this._valueUpDown.Location = new Point(187, 29);
			this._valueUpDown.Maximum = new decimal(new int[] { 1000000000, 0, 0, 0 });
			this._valueUpDown.Minimum = new decimal(new int[] { 1000000000, 0, 0, -2147483648 });
			this._valueUpDown.Name = "valueUpDown";
			this._valueUpDown.Size = new Size(64, 21);
			this._valueUpDown.TabIndex = 5;
			this._valueUpDown.ValueChanged += new EventHandler(this._ValueBoxParams_ValueChanged);
			this._valueUpDown.Validated += new EventHandler(this._MinimumUpDown_Validated);
			this._valueUpDown.KeyPress += new KeyPressEventHandler(this._MinimumUpDown_KeyPress);
			//
			// _valueLabel
			//
			this._valueLabel.AutoSize = true;
			this._valueLabel.Location = new Point(184, 13);
			this._valueLabel.Name = "label3";
			this._valueLabel.Size = new Size(37, 13);
			this._valueLabel.TabIndex = 4;
			this._valueLabel.Text = "Value:";
			//
			// _maximumUpDown
			//
			this._maximumUpDown.Location = new Point(99, 29);
			this._maximumUpDown.Maximum = new decimal(new int[] { 1000000000, 0, 0, 0 });
			this._maximumUpDown.Minimum = new decimal(new int[] { 1000000000, 0, 0, -2147483648 });
			this._maximumUpDown.Name = "maximumUpDown";
			this._maximumUpDown.Size = new Size(64, 21);
			this._maximumUpDown.TabIndex = 3;
			this._maximumUpDown.ValueChanged += new EventHandler(this._ValueBoxParams_ValueChanged);
			this._maximumUpDown.Validated += new EventHandler(this._MinimumUpDown_Validated);
			this._maximumUpDown.KeyPress += new KeyPressEventHandler(this._MinimumUpDown_KeyPress);
			//
			// _maximumLabel
			//
			this._maximumLabel.AutoSize = true;
			this._maximumLabel.Location = new Point(96, 13);
			this._maximumLabel.Name = "label2";
			this._maximumLabel.Size = new Size(55, 13);
			this._maximumLabel.TabIndex = 2;
			this._maximumLabel.Text = "Maximum:";
			//
			// _minimumUpDown
			//
			this._minimumUpDown.Location = new Point(11, 29);
			this._minimumUpDown.Maximum = new decimal(new int[] { 1000000000, 0, 0, 0 });
			this._minimumUpDown.Minimum = new decimal(new int[] { 1000000000, 0, 0, -2147483648 });
			this._minimumUpDown.Name = "minimumUpDown";
			this._minimumUpDown.Size = new Size(64, 21);
			this._minimumUpDown.TabIndex = 1;
			this._minimumUpDown.ValueChanged += new EventHandler(this._ValueBoxParams_ValueChanged);
			this._minimumUpDown.Validated += new EventHandler(this._MinimumUpDown_Validated);
			this._minimumUpDown.KeyPress += new KeyPressEventHandler(this._MinimumUpDown_KeyPress);
			//
			// _minimumLabel
			//
			this._minimumLabel.AutoSize = true;
			this._minimumLabel.Location = new Point(8, 13);
			this._minimumLabel.Name = "label1";
			this._minimumLabel.Size = new Size(51, 13);
			this._minimumLabel.TabIndex = 0;
			this._minimumLabel.Text = "Minimum:";
			//
			// _enabledCheck
			//
			this._enabledCheck.AutoSize = true;
			this._enabledCheck.Location = new Point(187, 86);
			this._enabledCheck.Name = "chkEnabled";
			this._enabledCheck.Size = new Size(64, 17);
			this._enabledCheck.TabIndex = 10;
			this._enabledCheck.Text = "Enabled";
			this._enabledCheck.UseVisualStyleBackColor = true;
			this._enabledCheck.CheckedChanged += new EventHandler(this._EnabledCheck_CheckedChanged);
			//
			// ProgressBarFloatieForm
			//
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(288, 158);
			this.Name = "ProgressBarFloatieForm";
			this.captionPanel.ResumeLayout(false);
			this.contentPanel.ResumeLayout(false);
			this.contentPanel.PerformLayout();
			this._propertyGroup.ResumeLayout(false);
			this._propertyGroup.PerformLayout();
			((ISupportInitialize)this._heightUpDown).EndInit();
			((ISupportInitialize)this._widthUpDown).EndInit();
			((ISupportInitialize)this._valueUpDown).EndInit();
			((ISupportInitialize)this._maximumUpDown).EndInit();
			((ISupportInitialize)this._minimumUpDown).EndInit();
			this.ResumeLayout(false);
		}
	}
}
