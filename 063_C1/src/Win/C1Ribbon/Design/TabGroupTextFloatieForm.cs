/*
 * Edits the Text and ToolTip of a ribbon tab or group through two text boxes, writing both values
 * together rather than per keystroke. Any TextChanged marks the form as edited. The first of Enter
 * in either box, that box's Validated event or the form's deactivation then writes the values and
 * clears the mark, so later triggers do nothing until the text changes again.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;

using C1.Util.Localization;

namespace C1.Win.C1Ribbon.Design
{
	/// <summary>
	/// For editing tabs' or groups' Text and ToolTip.
	/// </summary>
	internal class TabGroupTextFloatieForm : EditCommand
	{
		private System.ComponentModel.Component _component;
		private bool _updatingProperties;

		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.TextBox txtItemText;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox txtItemToolTip;
		private System.Windows.Forms.Label label2;

		public TabGroupTextFloatieForm()
		{
			InitializeComponent();
			captionLabel.Text = LocalizedStrings.GetString("Text Settings");
			this.label1.Text = LocalizedStrings.GetString("Text:");
			this.label2.Text = LocalizedStrings.GetString("ToolTip:");
		}

		public TabGroupTextFloatieForm(System.ComponentModel.Component component) : this()
        {
			_component = component;
		}
		
		protected override void LoadValues()
		{
			// Only RibbonTab and RibbonGroup are read; for any other component the boxes keep
			// their previous text.
			if (_component is RibbonTab)
			{
				RibbonTab rt = (RibbonTab)_component;
			
				this.txtItemText.Text = rt.Text;
				this.txtItemToolTip.Text = rt.ToolTip;
			}
			else if (_component is RibbonGroup)
			{
				RibbonGroup rg = (RibbonGroup)_component;
			
				this.txtItemText.Text = rg.Text;
				this.txtItemToolTip.Text = rg.ToolTip;
			}
			// Filling the boxes above raises TextChanged, which sets the flag, so it is reset
			// here; otherwise the unchanged values would be written back on the next trigger.
			_updatingProperties = false;
		}

		protected override void OnDeactivate(EventArgs e)
		{
			if (_updatingProperties)
			{
				UpdatePropertyValues();
			}
			base.OnDeactivate (e);
		}

		private void txtItem_Validated(object sender, System.EventArgs e)
		{
			if (_updatingProperties)
			{
				UpdatePropertyValues();
			}
		}

		private void txtItemText_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e)
		{
			// '\r' is the Enter key; marking it handled keeps the text box from processing it
			// after the values are written.
			if (_updatingProperties && e.KeyChar == '\r')
			{
				UpdatePropertyValues();
				e.Handled = true;
			}
		}

		private void txtValues_TextChanged(object sender, System.EventArgs e)
		{
			_updatingProperties = true;
		}
		
		private void UpdatePropertyValues()
		{
			// Cleared before writing, so a Validated or deactivation that follows Enter does not
			// write the same values again.
			_updatingProperties = false;
            
			PropertyDescriptor pd = host.GetProperty(_component, "Text");
			pd.SetValue(_component, txtItemText.Text);

			pd = host.GetProperty(_component, "ToolTip");
			pd.SetValue(_component, txtItemToolTip.Text);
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
			this.txtItemToolTip = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.txtItemText = new System.Windows.Forms.TextBox();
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
			this.contentPanel.Size = new System.Drawing.Size(380, 111);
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
			this.groupBox1.Controls.Add(this.txtItemToolTip);
			this.groupBox1.Controls.Add(this.label2);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.txtItemText);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(12, 6);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(355, 92);
			this.groupBox1.TabIndex = 1;
			this.groupBox1.TabStop = false;
			// 
			// txtItemToolTip
			// 
			this.txtItemToolTip.Location = new System.Drawing.Point(74, 56);
			this.txtItemToolTip.Name = "txtItemToolTip";
			this.txtItemToolTip.Size = new System.Drawing.Size(266, 21);
			this.txtItemToolTip.TabIndex = 5;
			this.txtItemToolTip.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtItemText_KeyPress);
			this.txtItemToolTip.Validated += new System.EventHandler(this.txtItem_Validated);
			this.txtItemToolTip.TextChanged += new System.EventHandler(this.txtValues_TextChanged);
			// 
			// label2
			// 
			this.label2.AutoSize = true;
			this.label2.Location = new System.Drawing.Point(6, 59);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(45, 13);
			this.label2.TabIndex = 4;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(6, 21);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(33, 13);
			this.label1.TabIndex = 0;
			// 
			// txtItemText
			// 
			this.txtItemText.Location = new System.Drawing.Point(74, 19);
			this.txtItemText.Name = "txtItemText";
			this.txtItemText.Size = new System.Drawing.Size(266, 21);
			this.txtItemText.TabIndex = 1;
			this.txtItemText.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtItemText_KeyPress);
			this.txtItemText.Validated += new System.EventHandler(this.txtItem_Validated);
			this.txtItemText.TextChanged += new System.EventHandler(this.txtValues_TextChanged);
			//
			// AutoScaleMode
			//
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			// 
			// TabGroupTextFloatieForm
			// 
			this.ClientSize = new System.Drawing.Size(380, 130);
			this.Name = "TabGroupTextFloatieForm";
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
