/*
 * Edits a ribbon item's Label, Text and ToolTip through three text boxes. LoadValues copies the
 * current values in and clears the modified flag, and any later text change sets it again. Commit
 * writes all three values back through property descriptors obtained from the host. A commit
 * happens when the panel deactivates, when a box is validated, or when Enter is pressed in a box,
 * but only while edits are pending.
 */
namespace C1.Win.C1Ribbon.Design {
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Windows.Forms.Design;
	using System.ComponentModel.Design;
	using C1.Win.C1Ribbon;
	using C1.Util.Localization;

	internal class TextFloatie : EditCommand
	{
		private RibbonItem _item = null;

		/// <summary>
		/// Set by any text box change and cleared by LoadValues and Commit, so repeated triggers do
		/// not write unchanged text.
		/// </summary>
		private bool _modified = false;

		#region constructor

		public TextFloatie()
			: base()
		{
			InitializeComponent();
			this.captionLabel.Text = LocalizedStrings.GetString("Text Settings");
			this.labelLabel.Text = LocalizedStrings.GetString("Label:");
			this.labelText.Text = LocalizedStrings.GetString("Text:");
			this.labelToolTip.Text = LocalizedStrings.GetString("ToolTip:");
		}

		public TextFloatie(RibbonItem item)
			: this()
		{
			this._item = item;
		}

		#endregion

		#region protected members
		protected override void LoadValues()
		{
			// Label and Text are copied only for these five item types; for any other item those
			// boxes keep their previous text and only the tooltip is loaded.
			if (this._item is RibbonComboBox)
			{
				RibbonComboBox comboBox = (RibbonComboBox)this._item;
				this.txtItemLabel.Text = comboBox.Label;
				this.txtItemText.Text = comboBox.Text;
			}
            else if (this._item is RibbonDatePicker)
            {
                RibbonDatePicker comboBox = (RibbonDatePicker)this._item;
                this.txtItemLabel.Text = comboBox.Label;
                this.txtItemText.Text = comboBox.Text;
            }
            else if (this._item is RibbonNumericBox)
            {
                RibbonNumericBox comboBox = (RibbonNumericBox)this._item;
                this.txtItemLabel.Text = comboBox.Label;
                this.txtItemText.Text = comboBox.Text;
            }
            else if (this._item is RibbonTextBox)
            {
                RibbonTextBox comboBox = (RibbonTextBox)this._item;
                this.txtItemLabel.Text = comboBox.Label;
                this.txtItemText.Text = comboBox.Text;
            }
            else if (this._item is RibbonTimePicker)
            {
                RibbonTimePicker comboBox = (RibbonTimePicker)this._item;
                this.txtItemLabel.Text = comboBox.Label;
                this.txtItemText.Text = comboBox.Text;
            }

			txtItemToolTip.Text = _item.ToolTip;

			// Cleared last, because filling the boxes above raised TextChanged and set the flag.
			_modified = false;
		}

		#region key events

		protected override void OnDeactivate(System.EventArgs e)
		{
			if (_modified)
				Commit();

			base.OnDeactivate(e);
		}

		private void txtItemText_Validated(object sender, System.EventArgs e)
		{
			if (_modified)
				Commit();
		}

		private void txtItemText_KeyPress(object sender, KeyPressEventArgs e)
		{
			// Character 13 is Enter; marking it handled keeps the key from reaching the text box
			// after the commit.
			if (_modified == true && (e.KeyChar == 13))
			{
				Commit();
				e.Handled = true;
			}
		}

		#endregion

		private void TextChanged(object sender, System.EventArgs e)
		{
			_modified = true;
		}

		#region private methods

		private void Commit()
		{
			// Cleared before writing, so a later Validated or deactivate with no new typing does
			// not commit again, even if a write below fails.
			_modified = false;

			PropertyDescriptor pDescriptor = host.GetProperty(_item, "Label");

			// Only a failure to set Label is caught. It is reported through the design host, and
			// Text and ToolTip are then left unwritten.
			try
			{
				pDescriptor.SetValue(_item, txtItemLabel.Text);
			}
			catch (System.InvalidOperationException	ex)
			{
				host.GetDesignHost().ReportError(ex);
				return;
			}

			// Text and ToolTip are written without a catch, so their exceptions reach the event
			// that triggered the commit.
			pDescriptor = host.GetProperty(_item, "Text");
			pDescriptor.SetValue(_item, txtItemText.Text);

            pDescriptor = host.GetProperty(_item, "ToolTip");
			pDescriptor.SetValue(_item, txtItemToolTip.Text);
		}
		#endregion

		#endregion

		#region UI Initial Code
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();

			base.Dispose(disposing);
		}

		/// <summary>
		/// All three text boxes share the same KeyPress, Validated and TextChanged handlers, so a
		/// commit from any one of them writes all three values.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.labelLabel = new System.Windows.Forms.Label();
			this.txtItemLabel = new System.Windows.Forms.TextBox();
			this.labelText = new System.Windows.Forms.Label();
			this.txtItemText = new System.Windows.Forms.TextBox();
			this.labelToolTip = new System.Windows.Forms.Label();
			this.txtItemToolTip = new System.Windows.Forms.TextBox();
			this.captionPanel.SuspendLayout();
			this.contentPanel.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// group
			// 
			this.captionPanel.Size = new System.Drawing.Size(380, 19);
			// 
			// editPanel
			// 
			this.contentPanel.Controls.Add(this.groupBox1);
			this.contentPanel.Size = new System.Drawing.Size(380, 149);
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
			this.captionLabel.Size = new System.Drawing.Size(362, 15);
			this.captionLabel.TabIndex = 1;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.labelLabel);
			this.groupBox1.Controls.Add(this.txtItemLabel);
			this.groupBox1.Controls.Add(this.labelText);
			this.groupBox1.Controls.Add(this.txtItemText);
			this.groupBox1.Controls.Add(this.labelToolTip);
			this.groupBox1.Controls.Add(this.txtItemToolTip);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(12, 6);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(355, 130);
			this.groupBox1.TabIndex = 1;
			this.groupBox1.TabStop = false;
			// 
			// labelLabel
			// 
			this.labelLabel.AutoSize = true;
			this.labelLabel.Location = new System.Drawing.Point(6, 21);
			this.labelLabel.Name = "labelLabel";
			this.labelLabel.Size = new System.Drawing.Size(33, 13);
			this.labelLabel.TabIndex = 0;
			// 
			// txtItemLabel
			// 
			this.txtItemLabel.Location = new System.Drawing.Point(74, 19);
			this.txtItemLabel.Name = "txtItemLabel";
			this.txtItemLabel.Size = new System.Drawing.Size(266, 21);
			this.txtItemLabel.TabIndex = 1;
			this.txtItemLabel.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtItemText_KeyPress);
			this.txtItemLabel.Validated += new System.EventHandler(this.txtItemText_Validated);
			this.txtItemLabel.TextChanged += new System.EventHandler(this.TextChanged);
			// 
			// labelText
			// 
			this.labelText.AutoSize = true;
			this.labelText.Location = new System.Drawing.Point(6, 59);
			this.labelText.Name = "labelText";
			this.labelText.Size = new System.Drawing.Size(64, 13);
			this.labelText.TabIndex = 2;
			// 
			// txtItemText
			// 
			this.txtItemText.Location = new System.Drawing.Point(74, 56);
			this.txtItemText.Name = "txtItemText";
			this.txtItemText.Size = new System.Drawing.Size(265, 21);
			this.txtItemText.TabIndex = 3;
			this.txtItemText.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtItemText_KeyPress);
			this.txtItemText.Validated += new System.EventHandler(this.txtItemText_Validated);
			this.txtItemText.TextChanged += new System.EventHandler(this.TextChanged);
			// 
			// labelToolTip
			// 
			this.labelToolTip.AutoSize = true;
			this.labelToolTip.Location = new System.Drawing.Point(6, 97);
			this.labelToolTip.Name = "labelToolTip";
			this.labelToolTip.Size = new System.Drawing.Size(45, 13);
			this.labelToolTip.TabIndex = 4;
			// 
			// txtItemToolTip
			// 
			this.txtItemToolTip.Location = new System.Drawing.Point(74, 94);
			this.txtItemToolTip.Name = "txtItemToolTip";
			this.txtItemToolTip.Size = new System.Drawing.Size(266, 21);
			this.txtItemToolTip.TabIndex = 5;
			this.txtItemToolTip.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtItemText_KeyPress);
			this.txtItemToolTip.Validated += new System.EventHandler(this.txtItemText_Validated);
			this.txtItemToolTip.TextChanged += new System.EventHandler(this.TextChanged);
			// 
			// TextFloatieForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(380, 168);
			this.Name = "TextFloatieForm";
			this.captionPanel.ResumeLayout(false);
			this.contentPanel.ResumeLayout(false);
			this.contentPanel.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);

		}

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label labelLabel;
		private System.Windows.Forms.TextBox txtItemLabel;
		private System.Windows.Forms.Label labelText;
		private System.Windows.Forms.TextBox txtItemText;
		private System.Windows.Forms.Label labelToolTip;
		private System.Windows.Forms.TextBox txtItemToolTip;

		#endregion
	}
}
