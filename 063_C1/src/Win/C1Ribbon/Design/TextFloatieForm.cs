/*
 * Edits a RibbonItem's Text, Description and ToolTip through three text boxes that share one set
 * of handlers. Editing any box sets a flag. Enter, a box's Validated event or the form's
 * deactivation then writes all three values in one pass. LoadValues resets the flag after filling
 * the boxes, so loading alone writes nothing.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

using C1.Util.Localization;

namespace C1.Win.C1Ribbon.Design
{
	internal class TextFloatieForm : EditCommand
	{
		RibbonItem _ribbonItem;
		private bool _updatingProperties;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TextBox txtItemText;
		private System.Windows.Forms.Label labelText;
		private System.Windows.Forms.Label labelDescription;
		private System.Windows.Forms.TextBox txtItemDesciption;
		private System.Windows.Forms.Label labelToolTip;
		private System.Windows.Forms.TextBox txtItemToolTip;

		public TextFloatieForm()
		{
			InitializeComponent();

			captionLabel.Text = LocalizedStrings.GetString("Text Settings");
			this.labelText.Text = LocalizedStrings.GetString("Text:");
			this.labelDescription.Text = LocalizedStrings.GetString("Description:");
			this.labelToolTip.Text = LocalizedStrings.GetString("ToolTip:");
		}

		public TextFloatieForm(RibbonItem ribbonItem) : this()
		{
			_ribbonItem = ribbonItem;
		}

		protected override void LoadValues()
		{
			// The Text descriptor may be null, in which case the box keeps whatever it held
			// before.
			PropertyDescriptor pd = host.GetProperty(_ribbonItem, "Text");
			if (pd != null)
				this.txtItemText.Text = (string)pd.GetValue(_ribbonItem);
			this.txtItemDesciption.Text = _ribbonItem.Description;
			this.txtItemToolTip.Text = _ribbonItem.ToolTip;

			_updatingProperties = false;
		}

		private void txtItem_Validated(object sender, System.EventArgs e)
		{
			if (_updatingProperties)
			{
				UpdatePropertyValues();
			}
		}

		private void txtItem_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// Both conditions must hold; Enter with no pending edit falls through to the text
			// box's normal handling.
			if (_updatingProperties && e.KeyChar == '\r')
			{
				UpdatePropertyValues();
				e.Handled = true;
			}
		}

		private void txtProperties_TextChanged(object sender, System.EventArgs e)
		{
			_updatingProperties = true;
		}

		protected override void OnDeactivate(EventArgs e)
		{			
			if (_updatingProperties)
			{
				UpdatePropertyValues();
			}
			base.OnDeactivate (e);
		}

		private void UpdatePropertyValues()
		{
			// Cleared first, so a later trigger does not repeat the write, even after a failed
			// Description write, until some box changes again.
			_updatingProperties = false;
            
			PropertyDescriptor pd = host.GetProperty(_ribbonItem, "Description");
			// Description is written first; if it throws InvalidOperationException, the error goes
			// to the design host and Text and ToolTip are left unwritten.
			try
			{
				pd.SetValue(_ribbonItem, this.txtItemDesciption.Text);
			}
			catch (InvalidOperationException ex)
			{
				host.GetDesignHost().ReportError(ex);
				return;
			}
            
			pd = host.GetProperty(_ribbonItem, "Text");
			// Text is skipped when the host has no descriptor for it, matching LoadValues.
			if (pd != null)
			{
				pd.SetValue(_ribbonItem, txtItemText.Text);
			}
			pd = host.GetProperty(_ribbonItem, "ToolTip");
			pd.SetValue(_ribbonItem, txtItemToolTip.Text);
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing )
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

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.labelText = new System.Windows.Forms.Label();
			this.txtItemText = new System.Windows.Forms.TextBox();
			this.labelDescription = new System.Windows.Forms.Label();
			this.txtItemDesciption = new System.Windows.Forms.TextBox();
			this.labelToolTip = new System.Windows.Forms.Label();
			this.txtItemToolTip = new System.Windows.Forms.TextBox();
			this.captionPanel.SuspendLayout();
			this.contentPanel.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// gbCaption
			// 
			this.captionPanel.Size = new System.Drawing.Size(380, 19);
			// 
			// gbDropDown
			// 
			this.contentPanel.Controls.Add(this.groupBox1);
			this.contentPanel.Size = new System.Drawing.Size(380, 149);
			this.contentPanel.TabIndex = 0;
			this.contentPanel.Controls.SetChildIndex(this.resetLink, 0);
			this.contentPanel.Controls.SetChildIndex(this.groupBox1, 0);
			// 
			// miscFloatieForm
			// 
			this.resetLink.Visible = false;
			// 
			// gbCaptionText
			// 
			this.captionLabel.Size = new System.Drawing.Size(362, 15);
			this.captionLabel.TabIndex = 1;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.labelText);
			this.groupBox1.Controls.Add(this.txtItemText);
			this.groupBox1.Controls.Add(this.labelDescription);
			this.groupBox1.Controls.Add(this.txtItemDesciption);
			this.groupBox1.Controls.Add(this.labelToolTip);
			this.groupBox1.Controls.Add(this.txtItemToolTip);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(12, 6);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(355, 130);
			this.groupBox1.TabIndex = 1;
			this.groupBox1.TabStop = false;
			// 
			// labelText
			// 
			this.labelText.AutoSize = true;
			this.labelText.Location = new System.Drawing.Point(6, 21);
			this.labelText.Name = "labelText";
			this.labelText.Size = new System.Drawing.Size(33, 13);
			this.labelText.TabIndex = 0;
			// 
			// txtItemText
			// 
			this.txtItemText.Location = new System.Drawing.Point(74, 19);
			this.txtItemText.Name = "txtItemText";
			this.txtItemText.Size = new System.Drawing.Size(266, 21);
			this.txtItemText.TabIndex = 1;
			this.txtItemText.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtItem_KeyPress);
			this.txtItemText.Validated += new System.EventHandler(this.txtItem_Validated);
			this.txtItemText.TextChanged += new System.EventHandler(this.txtProperties_TextChanged);
			// 
			// labelDescription
			// 
			this.labelDescription.AutoSize = true;
			this.labelDescription.Location = new System.Drawing.Point(6, 59);
			this.labelDescription.Name = "labelDescription";
			this.labelDescription.Size = new System.Drawing.Size(64, 13);
			this.labelDescription.TabIndex = 2;
			// 
			// txtItemDesciption
			// 
			this.txtItemDesciption.Location = new System.Drawing.Point(74, 56);
			this.txtItemDesciption.Name = "txtItemDescription";
			this.txtItemDesciption.Size = new System.Drawing.Size(265, 21);
			this.txtItemDesciption.TabIndex = 3;
			this.txtItemDesciption.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtItem_KeyPress);
			this.txtItemDesciption.Validated += new System.EventHandler(this.txtItem_Validated);
			this.txtItemDesciption.TextChanged += new System.EventHandler(this.txtProperties_TextChanged);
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
			this.txtItemToolTip.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtItem_KeyPress);
			this.txtItemToolTip.Validated += new System.EventHandler(this.txtItem_Validated);
			this.txtItemToolTip.TextChanged += new System.EventHandler(this.txtProperties_TextChanged);
			//
			// AutoScaleMode
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			// 
			// TextFloatieForm
			// 
			this.ClientSize = new System.Drawing.Size(380, 168);
			this.Name = "TextFloatieForm";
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
