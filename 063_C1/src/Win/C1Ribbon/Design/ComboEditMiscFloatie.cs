/*
 * Edits a ribbon combo or text box's text area width, text alignment, maximum text length,
 * editability and enabled state from one floatie panel. Attach resolves one property descriptor
 * per setting through the design context, and LoadValues copies the current values into the
 * controls. Each control's change handler then writes its value straight back through the matching
 * descriptor. The editable check box maps to DropDownStyle; for RibbonTextBox it is hidden and its
 * descriptor stays null.
 */
namespace C1.Win.C1Ribbon.Design {
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Drawing.Design;
	using System.Windows.Forms.Design;
	using System.ComponentModel.Design;
	using C1.Win.C1Ribbon;
	using C1.Util.Localization;

	internal class ComboEditMiscFloatie : EditCommand
	{
		private RibbonItem comboItem = null;

		/// <summary>
		/// These descriptors are resolved in Attach, so LoadValues and the handlers depend on
		/// Attach having run first. The drop-down style descriptor is left null for a
		/// RibbonTextBox, and every use of it checks for that.
		/// </summary>
		private PropertyDescriptor _pDescriptorWidth;
		private PropertyDescriptor _pDescriptorAlignment;
		private PropertyDescriptor _pDescriptorMaxLength;
		private PropertyDescriptor _pDescriptorDropDownStyle;
		private PropertyDescriptor _pDescriptorEnabled;
		/// <summary>
		/// Guards the change handlers while LoadValues sets control values, which they would
		/// otherwise write straight back.
		/// </summary>
		private bool _inUpdate;

		#region constructor
		public ComboEditMiscFloatie()
			: base()
		{
			InitializeComponent();
			this.captionLabel.Text = LocalizedStrings.GetString("Miscellaneous");
			this.groupBox1.Text = LocalizedStrings.GetString("Properties");
			this.labelTextAreaWidth.Text = LocalizedStrings.GetString("Text Area Width");
			this.labelAlignment.Text = LocalizedStrings.GetString("Horizontal Alignment");
			this.labelMaxLength.Text = LocalizedStrings.GetString("Max Text Length");
			this.chkEditable.Text = LocalizedStrings.GetString("Editable");
		}

		public ComboEditMiscFloatie(RibbonItem item)
			: this()
		{
			this.comboItem = item;
		}

		#endregion

		#region private members
		internal override void Attach(RibbonDesignContext service)
		{
			_pDescriptorWidth = service.GetProperty(this.comboItem, "TextAreaWidth");
			_pDescriptorAlignment = service.GetProperty(this.comboItem, "TextAlign");
			_pDescriptorMaxLength = service.GetProperty(this.comboItem, "MaxLength");

			if (this.comboItem is RibbonTextBox)
				this.chkEditable.Visible = false;
			else
				_pDescriptorDropDownStyle = service.GetProperty(this.comboItem, "DropDownStyle");

			_pDescriptorEnabled = service.GetProperty(this.comboItem, "Enabled");
			
			base.Attach(service);
		}

		protected override void LoadValues()
		{
			// Raised first, because each assignment below fires a change event.
			this._inUpdate = true;

			//
			//	Get propery value and associate it with UI settings.
			//
			this.numTextAreaWidth.Value = (int)_pDescriptorWidth.GetValue(this.comboItem);
			// Left, Right and Center map to combo indexes 0, 1 and 2, matching the item order set
			// in InitializeComponent; any other value leaves the selection as it was.
			switch((HorizontalAlignment)_pDescriptorAlignment.GetValue(this.comboItem))
			{
				case HorizontalAlignment.Left:
					cbAlignment.SelectedIndex = 0;
					break;
				case HorizontalAlignment.Right:
					cbAlignment.SelectedIndex = 1;
					break;
				case HorizontalAlignment.Center:
					cbAlignment.SelectedIndex = 2;
					break;
			}

			// NumericUpDown.Value throws for a value outside its range, so TextAreaWidth must lie
			// within 2 to 10000 and MaxLength within 0 to 32767.
			this.numMaxLength.Value = (int)_pDescriptorMaxLength.GetValue(this.comboItem);

			// Skipped for RibbonTextBox; for a combo the box is checked exactly when the style is
			// DropDown.
			if ( _pDescriptorDropDownStyle != null )
				this.chkEditable.Checked = ((RibbonComboBoxStyle)_pDescriptorDropDownStyle.GetValue(this.comboItem))
					== RibbonComboBoxStyle.DropDown;

			this.chkEnabled.Checked = (bool)_pDescriptorEnabled.GetValue(this.comboItem);

			this._inUpdate = false;
		}

		# region UI events
		/// <summary>
		/// Each spinner change, in steps of 2, is written to the item at once rather than when the
		/// panel closes.
		/// </summary>
		private void numTextAreaWidth_ValueChanged(object sender, System.EventArgs e)
		{
			if (!this._inUpdate)
				_pDescriptorWidth.SetValue(this.comboItem, (int)this.numTextAreaWidth.Value);
		}

		private void cbAlignment_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (!this._inUpdate)
			{
				HorizontalAlignment align;

				// Indexes 0 and 1 give Left and Right; every other index, including -1 for no
				// selection, gives Center.
				switch(this.cbAlignment.SelectedIndex)
				{
					case 0:
						align = HorizontalAlignment.Left;
						break;
					case 1:
						align = HorizontalAlignment.Right;
						break;
					default:
						align = HorizontalAlignment.Center;
						break;
				}

				_pDescriptorAlignment.SetValue(this.comboItem, align );
			}
		}

		private void numMaxLength_ValueChanged(object sender, System.EventArgs e)
		{
			if (!this._inUpdate)
				_pDescriptorMaxLength.SetValue(this.comboItem, (int)this.numMaxLength.Value);
		}

		private void chkEditable_CheckedChanged(object sender, System.EventArgs e)
		{
			// Checked writes DropDown and unchecked writes DropDownList, the inverse of the
			// mapping in LoadValues; nothing is written for a RibbonTextBox.
			if (!this._inUpdate && _pDescriptorDropDownStyle != null)
				_pDescriptorDropDownStyle.SetValue(this.comboItem,
					this.chkEditable.Checked ? RibbonComboBoxStyle.DropDown : RibbonComboBoxStyle.DropDownList);
		}

		private void chkEnabled_CheckedChanged(object sender, System.EventArgs e)
		{
			if (!this._inUpdate)
				this._pDescriptorEnabled.SetValue(this.comboItem, this.chkEnabled.Checked);
		}

		# endregion
		#endregion

		#region UI Initial Code
		protected override void Dispose(bool disposing)
		{
			if (disposing && this.components != null)
				this.components.Dispose();

			base.Dispose(disposing);
		}

		/// <summary>
		/// Lays out one group box holding all the setting controls; the spinner ranges set here
		/// bound the values LoadValues can show.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.labelTextAreaWidth = new System.Windows.Forms.Label();
			this.numTextAreaWidth = new System.Windows.Forms.NumericUpDown();
			this.labelAlignment = new System.Windows.Forms.Label();
			this.cbAlignment = new System.Windows.Forms.ComboBox();
			this.labelMaxLength = new System.Windows.Forms.Label();
			this.numMaxLength = new System.Windows.Forms.NumericUpDown();
			this.chkEditable = new System.Windows.Forms.CheckBox();
			this.chkEnabled = new System.Windows.Forms.CheckBox();
			this.captionPanel.SuspendLayout();
			this.contentPanel.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.numTextAreaWidth)).BeginInit();
			((System.ComponentModel.ISupportInitialize)(this.numMaxLength)).BeginInit();
			this.SuspendLayout();
			// 
			// group
			// 
			this.captionPanel.Size = new System.Drawing.Size(310, 19);
			// 
			// editPanel
			// 
			this.contentPanel.Controls.Add(this.groupBox1);
			this.contentPanel.Size = new System.Drawing.Size(310, 144);
			this.contentPanel.TabIndex = 0;
			this.contentPanel.Controls.SetChildIndex(this.resetLink, 0);
			this.contentPanel.Controls.SetChildIndex(this.groupBox1, 0);
			// 
			// lineSplit
			// 
			this.resetLink.Visible = false;
			// 
			// lbTitle
			// 
			this.captionLabel.Size = new System.Drawing.Size(292, 15);
			this.captionLabel.TabIndex = 0;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.labelTextAreaWidth);
			this.groupBox1.Controls.Add(this.numTextAreaWidth);
			this.groupBox1.Controls.Add(this.labelAlignment);
			this.groupBox1.Controls.Add(this.cbAlignment);
			this.groupBox1.Controls.Add(this.labelMaxLength);
			this.groupBox1.Controls.Add(this.numMaxLength);
			this.groupBox1.Controls.Add(this.chkEditable);
			this.groupBox1.Controls.Add(this.chkEnabled);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(12, 6);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(284, 124);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			// 
			// labelTextAreaWidth
			// 
			this.labelTextAreaWidth.AutoSize = true;
			this.labelTextAreaWidth.Location = new System.Drawing.Point(11, 17);
			this.labelTextAreaWidth.Name = "labelTextAreaWidth";
			this.labelTextAreaWidth.Size = new System.Drawing.Size(0, 13);
			this.labelTextAreaWidth.TabIndex = 0;
			// 
			// numTextAreaWidth
			// 
			this.numTextAreaWidth.Increment = new decimal(new int[] {
            2,
            0,
            0,
            0});
			this.numTextAreaWidth.Location = new System.Drawing.Point(14, 33);
			this.numTextAreaWidth.Maximum = new decimal(new int[] {
            10000,
            0,
            0,
            0});
			this.numTextAreaWidth.Minimum = new decimal(new int[] {
            2,
            0,
            0,
            0});
			this.numTextAreaWidth.Name = "numTextAreaWidth";
			this.numTextAreaWidth.Size = new System.Drawing.Size(121, 21);
			this.numTextAreaWidth.TabIndex = 1;
			this.numTextAreaWidth.Value = new decimal(new int[] {
            2,
            0,
            0,
            0});
			this.numTextAreaWidth.ValueChanged += new System.EventHandler(this.numTextAreaWidth_ValueChanged);
			// 
			// labelAlignment
			// 
			this.labelAlignment.AutoSize = true;
			this.labelAlignment.Location = new System.Drawing.Point(147, 17);
			this.labelAlignment.Name = "labelAlignment";
			this.labelAlignment.Size = new System.Drawing.Size(0, 13);
			this.labelAlignment.TabIndex = 2;
			// 
			// cbAlignment
			// 
			this.cbAlignment.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbAlignment.FormattingEnabled = true;
			this.cbAlignment.Items.AddRange(new object[] {
            "Left",
            "Right",
            "Center"});
			this.cbAlignment.Location = new System.Drawing.Point(150, 33);
			this.cbAlignment.Name = "cbAlignment";
			this.cbAlignment.Size = new System.Drawing.Size(121, 21);
			this.cbAlignment.TabIndex = 3;
			this.cbAlignment.SelectedIndexChanged += new System.EventHandler(this.cbAlignment_SelectedIndexChanged);
			// 
			// labelMaxLength
			// 
			this.labelMaxLength.AutoSize = true;
			this.labelMaxLength.Location = new System.Drawing.Point(11, 69);
			this.labelMaxLength.Name = "labelMaxLength";
			this.labelMaxLength.Size = new System.Drawing.Size(0, 13);
			this.labelMaxLength.TabIndex = 4;
			// 
			// numMaxLength
			// 
			this.numMaxLength.Location = new System.Drawing.Point(14, 85);
			this.numMaxLength.Maximum = new decimal(new int[] {
            32767,
            0,
            0,
            0});
			this.numMaxLength.Name = "numMaxLength";
			this.numMaxLength.Size = new System.Drawing.Size(121, 21);
			this.numMaxLength.TabIndex = 5;
			this.numMaxLength.ValueChanged += new System.EventHandler(this.numMaxLength_ValueChanged);
			// 
			// chkEditable
			// 
			this.chkEditable.AutoSize = true;
			this.chkEditable.Location = new System.Drawing.Point(150, 69);
			this.chkEditable.Name = "chkEditable";
			this.chkEditable.Size = new System.Drawing.Size(15, 14);
			this.chkEditable.TabIndex = 6;
			this.chkEditable.UseVisualStyleBackColor = true;
			this.chkEditable.CheckedChanged += new System.EventHandler(this.chkEditable_CheckedChanged);
			// 
			// chkEnabled
			// 
			this.chkEnabled.AutoSize = true;
			this.chkEnabled.Location = new System.Drawing.Point(150, 92);
			this.chkEnabled.Name = "chkEnabled";
			this.chkEnabled.Size = new System.Drawing.Size(64, 17);
			this.chkEnabled.TabIndex = 7;
			this.chkEnabled.Text = "Enabled";
			this.chkEnabled.UseVisualStyleBackColor = true;
			this.chkEnabled.CheckedChanged += new System.EventHandler(this.chkEnabled_CheckedChanged);
			// 
			// ComboEditMiscFloatieForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(310, 163);
			this.Name = "ComboEditMiscFloatieForm";
			this.captionPanel.ResumeLayout(false);
			this.contentPanel.ResumeLayout(false);
			this.contentPanel.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.numTextAreaWidth)).EndInit();
			((System.ComponentModel.ISupportInitialize)(this.numMaxLength)).EndInit();
			this.ResumeLayout(false);

		}

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label labelTextAreaWidth;
		private System.Windows.Forms.NumericUpDown numTextAreaWidth;
		private System.Windows.Forms.Label labelAlignment;
		private System.Windows.Forms.ComboBox cbAlignment;
		private System.Windows.Forms.Label labelMaxLength;
		private System.Windows.Forms.NumericUpDown numMaxLength;
		private System.Windows.Forms.CheckBox chkEditable;
		private System.Windows.Forms.CheckBox chkEnabled;

		#endregion
	}
}
