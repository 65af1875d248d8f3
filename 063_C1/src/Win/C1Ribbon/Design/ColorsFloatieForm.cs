/*
 * A floating design-time panel that edits the ribbon's VisualStyle property through a single combo
 * box. LoadValues copies the current property value into the combo's selected index. A user's
 * selection is written back as a VisualStyle through the base class's SetPropertyValue, which then
 * reloads the form. The _noFormUpdate flag keeps the selection set by LoadValues from being
 * written back as a property change.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using C1.Util.Design;
using C1.Util.Localization;
using C1.Util.Design.Floaties;

namespace C1.Win.C1Ribbon.Design
{
	/// <summary>
	/// Takes care of the c1Ribbon properties: <see cref="C1Ribbon.VisualStyle"/>.
	/// </summary>
	internal class ColorsFloatieForm : EditCommand
	{
		#region Private/Protected Fields

		/// <summary>
		/// True only while LoadValues is setting the combo box, so the selection-changed handler
		/// skips writing the value back to the component.
		/// </summary>
		private bool _noFormUpdate;

		#region Controls

		private System.ComponentModel.IContainer components = null;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.ComboBox cbRibbonStyle;

		#endregion

		#endregion

		#region Ctor

		public ColorsFloatieForm()
		{
			InitializeComponent();

			// localization
			captionLabel.Text = LocalizedStrings.GetString("Visual Style");
			label1.Text = LocalizedStrings.GetString("Color Scheme:");
		}

		/// <summary>
		/// The ribbon becomes the component whose properties the base class reads, writes and
		/// resets by name.
		/// </summary>
		public ColorsFloatieForm(C1Ribbon c1ribbon)
			: this()
		{
			// initialize fields
			this.component = c1ribbon;
		}

		#endregion

		#region Private/Protected Methods

		#region Update Helpers

		protected override void LoadValues()
		{
			_noFormUpdate = true;
			// The enum value is used directly as the combo index, so the item order in the list
			// must match VisualStyle's underlying values; for example, value 1 selects the second
			// item, "Office2007Blue".
			cbRibbonStyle.SelectedIndex = (int)GetPropertyValue("VisualStyle");
			_noFormUpdate = false;
		}

		protected override bool CanReset()
		{
			return CanResetProperty("VisualStyle");
		}

		protected override void ResetValues()
		{
			ResetProperty("VisualStyle");
		}

		#endregion

		#region Events Handling
		private void cbRibbonStyle_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (!_noFormUpdate)
			{
				// Casts the selected index back to the enum, so index 2 becomes (VisualStyle)2;
				// nothing is written while LoadValues is running.
				SetPropertyValue("VisualStyle", (VisualStyle)cbRibbonStyle.SelectedIndex);
			}
		}

		#endregion

		#region InitializeComponent

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && (components != null))
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}



		#region Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.cbRibbonStyle = new System.Windows.Forms.ComboBox();
			this.label1 = new System.Windows.Forms.Label();
			this.captionPanel.SuspendLayout();
			this.contentPanel.SuspendLayout();
			this.groupBox1.SuspendLayout();
			this.SuspendLayout();
			// 
			// panelCaption
			// 
			this.captionPanel.Size = new System.Drawing.Size(256, 19);
			// 
			// panelContent
			// 
			this.contentPanel.Controls.Add(this.groupBox1);
			this.contentPanel.Size = new System.Drawing.Size(256, 76);
			this.contentPanel.TabIndex = 0;
			this.contentPanel.Controls.SetChildIndex(this.resetLink, 0);
			this.contentPanel.Controls.SetChildIndex(this.groupBox1, 0);
			// 
			// linkResetToDefault
			// 
			this.resetLink.Location = new System.Drawing.Point(3, 112);
			this.resetLink.Visible = false;
			// 
			// labFormCaption
			// 
			this.captionLabel.Size = new System.Drawing.Size(238, 15);
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.cbRibbonStyle);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(11, 6);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(231, 57);
			this.groupBox1.TabIndex = 1;
			this.groupBox1.TabStop = false;
			// 
			// cbRibbonStyle
			// 
			this.cbRibbonStyle.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cbRibbonStyle.Items.AddRange(new object[] {
            "Office2007Black",
            "Office2007Blue",
            "Office2007Silver"});
			this.cbRibbonStyle.Location = new System.Drawing.Point(90, 20);
			this.cbRibbonStyle.Name = "cbRibbonStyle";
			this.cbRibbonStyle.Size = new System.Drawing.Size(128, 21);
			this.cbRibbonStyle.TabIndex = 4;
			this.cbRibbonStyle.SelectedIndexChanged += new System.EventHandler(this.cbRibbonStyle_SelectedIndexChanged);
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(8, 23);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(76, 13);
			this.label1.TabIndex = 3;
			// 
			// ColorsFloatieForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(256, 95);
			this.Name = "ColorsFloatieForm";
			this.captionPanel.ResumeLayout(false);
			this.contentPanel.ResumeLayout(false);
			this.contentPanel.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			this.ResumeLayout(false);
		}

		#endregion

		#endregion
		#endregion

	}
}
