/*
 * Drop-down content that offers a list of preset images and an Import button. The preset combo is
 * owner-drawn by PresetImages and starts on its first item. When the user commits a preset,
 * SelectedImage is set and Selected is raised. The Import button only raises EditRequested,
 * leaving the hosting editor to decide what happens next.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace C1.Win.C1Ribbon.Design
{
	internal class LargeImagePicker : ImagePicker
	{
		private IContainer _components;
		private Button importImageButton;
		private ComboBox presetImageCombo;

		public LargeImagePicker(Image img) : base(img)
		{
			InitializeComponent();
			this.importImageButton.Text = C1.Util.Localization.LocalizedStrings.GetString("Import...");
			// Items are built from the picker's current image, so the combo list can reflect what
			// the property holds now.
			List<PresetImageItem> items = PresetImages.CreatePresetItems(true, img);

			foreach (PresetImageItem item in items)
			{
				this.presetImageCombo.Items.Add(item);
			}
			
			this.presetImageCombo.SelectedIndex = 0;
			// The handler is attached after SelectedIndex is set, and it listens to
			// SelectionChangeCommitted. Setting the index in code therefore neither changes
			// SelectedImage nor raises Selected; only a user's choice does.
			this.presetImageCombo.SelectionChangeCommitted += presetImageCombo_SelectionChanged;
		}

		private void presetImageCombo_SelectionChanged(object sender, EventArgs e)
		{
			PresetImageItem item = (PresetImageItem)presetImageCombo.SelectedItem;
			// An item whose ImageIndex is 0 clears the image: SelectedImage becomes null instead
			// of a preset image.
			SelectedImage = (item.ImageIndex != 0) ? item.GetImage() : null;
			this.OnSelected();
		}

		private void presetImageCombo_DrawItem(object sender, DrawItemEventArgs e)
		{
			PresetImages.DrawPresetItem(presetImageCombo, e);
		}

		private void importImageButton_Click(object sender, EventArgs e)
		{			
			this.OnEditRequested();			
		}

		#region Component Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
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
			this.importImageButton.TabIndex = 13;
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
			this.presetImageCombo.TabIndex = 12;
			this.presetImageCombo.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.presetImageCombo_DrawItem);
			// 
			// LargeImagePicker
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.importImageButton);
			this.Controls.Add(this.presetImageCombo);
			this.Name = "LargeImagePicker";
			this.Size = new System.Drawing.Size(250, 37);
			this.ResumeLayout(false);
			this.PerformLayout();
		} 
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (_components != null) )
			{
				_components.Dispose();
			}
			base.Dispose( disposing );
		}
		#endregion
	}
}
