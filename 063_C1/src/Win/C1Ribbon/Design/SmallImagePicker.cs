/*
 * Picks a small image through a combo of preset images built by PresetImages.CreatePresetItems and
 * owner-drawn by PresetImages.DrawPresetItem. Committing a choice sets SelectedImage and calls
 * OnSelected, while the Import button calls OnEditRequested.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using System.Drawing;
using System.Security.Permissions;
using System.Drawing.Imaging;
using System.ComponentModel;
using C1.Util.Localization;

namespace C1.Win.C1Ribbon.Design
{
	internal class SmallImagePicker : ImagePicker
	{
		private System.ComponentModel.IContainer components;
		private System.Windows.Forms.Button importImageButton;
		private System.Windows.Forms.ComboBox presetImageCombo;

		public SmallImagePicker(Image img)
			: base(img)
		{
			InitializeComponent();

			this.importImageButton.Text = LocalizedStrings.GetString("Import...");
			List<PresetImageItem> info = PresetImages.CreatePresetItems(false, img);
			ComboBox.ObjectCollection objs = this.presetImageCombo.Items;
			for (int i = 0; i < info.Count; i++)
			{
				objs.Add(info[i]);
			}
			// Starts on the first preset entry.
			this.presetImageCombo.SelectedIndex = 0;
			this.presetImageCombo.SelectionChangeCommitted += new EventHandler(presetImageCombo_SelectionChangeCommitted);
		}

		private void presetImageCombo_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			PresetImages.DrawPresetItem(this.presetImageCombo, e);
		}

		private void presetImageCombo_SelectionChangeCommitted(object sender, System.EventArgs e)
		{
			PresetImageItem ii = (PresetImageItem)this.presetImageCombo.SelectedItem;
			// A preset with ImageIndex 0 clears the image to null; any other index loads that
			// preset through GetImage.
			this.SelectedImage = ii.ImageIndex != 0 ? ii.GetImage() : null;
			OnSelected();
		}

		/// <summary>
		/// The picker does not import the file itself; OnEditRequested hands the request to
		/// ImagePicker.
		/// </summary>
		private void importImageButton_Click(object sender, System.EventArgs e)
		{
			this.OnEditRequested();
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		private void InitializeComponent()
		{
			this.importImageButton = new System.Windows.Forms.Button();
			this.presetImageCombo = new System.Windows.Forms.ComboBox();
			this.SuspendLayout();
			// 
			// importImageButton
			// 
			this.importImageButton.AutoSize = true;
			this.importImageButton.BackColor = System.Drawing.SystemColors.Control;
			this.importImageButton.Location = new System.Drawing.Point(183, 5);
			this.importImageButton.Name = "importImageButton";
			this.importImageButton.Size = new System.Drawing.Size(61, 23);
			this.importImageButton.TabIndex = 8;
			this.importImageButton.UseVisualStyleBackColor = true;
			this.importImageButton.Click += new System.EventHandler(this.importImageButton_Click);
			// 
			// presetImageCombo
			// 
			this.presetImageCombo.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.presetImageCombo.DropDownHeight = 266;
			this.presetImageCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.presetImageCombo.ItemHeight = 22;
			this.presetImageCombo.Location = new System.Drawing.Point(5, 5);
			this.presetImageCombo.Name = "presetImageCombo";
			this.presetImageCombo.Size = new System.Drawing.Size(172, 28);
			this.presetImageCombo.TabIndex = 4;
			this.presetImageCombo.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.presetImageCombo_DrawItem);
			// 
			// SmallImagePicker
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.importImageButton);
			this.Controls.Add(this.presetImageCombo);
			this.Name = "SmallImagePicker";
			this.Size = new System.Drawing.Size(250, 37);
			this.ResumeLayout(false);
			this.PerformLayout();
		}
	}
}
