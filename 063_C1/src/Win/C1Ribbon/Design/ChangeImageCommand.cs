/*
 * Lets the ribbon designer replace a ribbon item's LargeImage and SmallImage, either by picking
 * from two owner-drawn preset lists or by importing through the UITypeEditor registered for Image.
 * LoadValues fills both lists and shows the item's current images in the previews. The selection
 * handlers then write the chosen image back through TrySetValue. For imports the class passes
 * itself to EditValue as both the type descriptor context and the service provider. The editor's
 * dialog request therefore comes back to ShowDialog here, and its change notifications name the
 * item and the property picked by the button.
 */
namespace C1.Win.C1Ribbon.Design {
	using System;
	using System.Collections.Generic;
	using System.ComponentModel;
	using System.Drawing;
	using System.Windows.Forms;
	using System.Drawing.Design;
	using System.Windows.Forms.Design;
	using System.ComponentModel.Design;
	using C1.Win.C1Ribbon;
	using C1.Util.Localization;
	using C1.Util.Win;

	internal class ChangeImageCommand : EditCommand, ITypeDescriptorContext, IWindowsFormsEditorService {
		/// <summary>
		/// Ribbon item whose images are edited; it is also the Instance the image editor sees
		/// through this context.
		/// </summary>
		private RibbonItem _item = null;
		/// <summary>
		/// Property the current import targets. The import button handlers set it before EditValue,
		/// so PropertyDescriptor and the change notifications name LargeImage or SmallImage.
		/// </summary>
		private PropertyDescriptor _descriptor;
		/// <summary>
		/// True while LoadValues fills and selects the combos, so their SelectedIndexChanged
		/// handlers do not write images back to the item.
		/// </summary>
		private bool _inComboUpdate;

		#region constructor
		// ------------------------------------------------------------------------------------

		/// <summary>
		/// Initializes a new instance of ChangeImageCommand.
		/// </summary>
		// ------------------------------------------------------------------------------------

		public ChangeImageCommand()
			: base() {
			InitializeComponent();
			this.captionLabel.Text = LocalizedStrings.GetString("Change Image");
			this.label3.Text = LocalizedStrings.GetString("Select Image:");
			this.label1.Text = LocalizedStrings.GetString("Preview");
			this.groupBox1.Text = LocalizedStrings.GetString("Large Image (32x32)");
			this.btnLarge.Text = LocalizedStrings.GetString("Import...");
			this.groupBox2.Text = LocalizedStrings.GetString("Small Image (16x16)");
			this.btnSmall.Text = LocalizedStrings.GetString("Import...");
		}
		// ------------------------------------------------------------------------------------

		/// <summary>
		/// Initializes a new instance of ChangeImageCommand with specified RibbonItem.
		/// </summary>
		/// <param name="item">RibbonItem to be edited.</param>
		// ------------------------------------------------------------------------------------

		public ChangeImageCommand(RibbonItem item)
			: this() {
			this._item = item;
		}

		#endregion

		#region ITypeDescriptionContext interfaces

		/// <summary>
		/// Editor service requests are answered with this instance, so an editor's dialog is shown
		/// by ShowDialog below. Any other service is asked of the item's site, and null is returned
		/// when the item is not sited.
		/// </summary>
		object IServiceProvider.GetService(System.Type serviceType)
		{
			if (serviceType == typeof(System.Windows.Forms.Design.IWindowsFormsEditorService))
				return this;

			if ( _item.Site != null )
				return _item.Site.GetService(serviceType );

			return null;
		}

		object ITypeDescriptorContext.Instance
		{
			get
			{
				return _item;
			}
		}

		PropertyDescriptor ITypeDescriptorContext.PropertyDescriptor
		{
			get
			{
				return _descriptor;
			}
		}

		/// <summary>
		/// Raises the change-service event for the item and the property held in _descriptor, and
		/// always reports that the change may go ahead.
		/// </summary>
		public bool OnComponentChanging()
		{
			host.GetComponentChangeService().OnComponentChanging(_item, _descriptor);
			return true;
		}

		public void OnComponentChanged()
		{
			host.GetComponentChangeService().OnComponentChanged(_item, _descriptor, null, null);
		}

		IContainer ITypeDescriptorContext.Container
		{
			get
			{
				return this.Container;
			}
		}

		#endregion

		/// <summary>
		/// Drop-down requests do nothing here, so only editors that open a modal dialog show any
		/// UI.
		/// </summary>
		void IWindowsFormsEditorService.DropDownControl(Control control)
		{
		}

		void IWindowsFormsEditorService.CloseDropDown()
		{
		}

		DialogResult IWindowsFormsEditorService.ShowDialog(Form dialog)
		{
			// The dialog is centered on the process's main window when that window's rectangle can
			// be read; otherwise it keeps its own start position.
			IntPtr parentHandle = System.Diagnostics.Process.GetCurrentProcess().MainWindowHandle;
			NativeMethods.RectL r = new NativeMethods.RectL();
			if (NativeMethods.GetWindowRect(parentHandle, ref r))
			{
				dialog.StartPosition = FormStartPosition.Manual;
				// Example: a window spanning left 100 to right 900 and a 400-wide dialog give x =
				// (100 + 900 - 400) / 2 = 300, leaving 300 pixels on each side.
				dialog.Location = new System.Drawing.Point(((r.left + r.right) - dialog.Width) / 2, ((r.top + r.bottom) - dialog.Height) / 2);
			}

			return dialog.ShowDialog();
		}

		#region protected members

		protected override void LoadValues()
		{
			// Set before any combo changes, because the SelectedIndex assignments below raise
			// SelectedIndexChanged.
			_inComboUpdate = true;
			// The flag selects the large preset set, and the current LargeImage goes in with it;
			// the small list is built the same way with false and SmallImage.
			List<PresetImageItem> images = PresetImages.CreatePresetItems(true, this._item.LargeImage);

			//
			//	Add images to Large image part.
			//
			largePresetImageCombo.BeginUpdate();
			ComboBox.ObjectCollection items = largePresetImageCombo.Items;
			items.Clear();

			for (int i = 0; i < images.Count; i++)
				items.Add(images[i]);

			largePresetImageCombo.EndUpdate();

			images = PresetImages.CreatePresetItems(false, this._item.SmallImage);

			//
			//	Add images to small image part.
			//
			smallPresetImageCombo.BeginUpdate();
			items = smallPresetImageCombo.Items;
			items.Clear();

			for (int i = 0; i < images.Count; i++)
				items.Add(images[i]);

			smallPresetImageCombo.EndUpdate();

			//
			//	Reset overall UI state.
			//
			largePresetImageCombo.SelectedIndex = 0;
			smallPresetImageCombo.SelectedIndex = 0;

			// The previews show the item's actual images, whatever preset is now selected in each
			// combo.
			pictureBox1.Image = this._item.LargeImage;
			pictureBox2.Image = this._item.SmallImage;

			// Cleared only after every control is set, so from here on user selections write
			// through to the item.
			_inComboUpdate = false;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
				components.Dispose();

			base.Dispose(disposing);
		}

		#endregion

		#region UI event

		/// <summary>
		/// Both combos hand painting to PresetImages.DrawPresetItem, passing the combo that owns
		/// the items.
		/// </summary>
		private void largePresetImageCombo_DrawItem(object sender, DrawItemEventArgs e)
		{
			PresetImages.DrawPresetItem(largePresetImageCombo, e);
		}

		private void smallPresetImageCombo_DrawItem(object sender, DrawItemEventArgs e)
		{
			PresetImages.DrawPresetItem(smallPresetImageCombo, e);
		}

		private void largePresetImageCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (_inComboUpdate)
				return;

			PresetImageItem item = (PresetImageItem)largePresetImageCombo.SelectedItem;

			// A preset whose ImageIndex is 0 clears the property by writing null; any other preset
			// supplies its image.
			Image newImage = item.ImageIndex == 0 ? null : item.GetImage();

			PropertyDescriptor largeImagePropertyDescriptor = host.GetProperty(_item, "LargeImage");

			// When TrySetValue returns false, the preview keeps showing the previous image.
			if (!TrySetValue(_item, largeImagePropertyDescriptor, newImage))
				return;

			pictureBox1.Image = newImage;
		}

		private void smallPresetImageCombo_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			if (_inComboUpdate)
				return;

			PresetImageItem item = (PresetImageItem)smallPresetImageCombo.SelectedItem;

			Image newImage = item.ImageIndex == 0 ? null : item.GetImage();

			PropertyDescriptor smallImagePropertyDescriptor = host.GetProperty(_item, "SmallImage");

			if (!TrySetValue(_item, smallImagePropertyDescriptor, newImage))
				return;

			pictureBox2.Image = newImage;
		}

		private void btnLarge_Click(object sender, System.EventArgs e)
		{
			// Chosen before EditValue, so the context reports LargeImage while the editor runs.
			_descriptor = TypeDescriptor.GetProperties(this._item).Find("LargeImage", false);
			UITypeEditor editor = TypeDescriptor.GetEditor(typeof(Image), typeof(UITypeEditor)) as UITypeEditor;

			if (editor != null)
			{
				host.SetHoverElement(null);

				Image old = this._item.LargeImage;

				// This instance serves as both context and service provider. Any result that is
				// not an Image becomes null through the as cast.
				Image newImage = editor.EditValue(this, this, old) as Image;

				// Reference comparison: the property is written only when the editor hands back a
				// different object.
				if (old != newImage)
				{
					TrySetValue(this._item, _descriptor, newImage);
				}
			}
		}

		private void btnSmall_Click(object sender, System.EventArgs e)
		{
			// Same flow as the large import, but targeting SmallImage.
			_descriptor = TypeDescriptor.GetProperties(this._item).Find("SmallImage", false);
			UITypeEditor editor = TypeDescriptor.GetEditor(typeof(Image), typeof(UITypeEditor)) as UITypeEditor;

			if (editor != null)
			{
				host.SetHoverElement(null);

				Image old = this._item.SmallImage;

				Image newImage = editor.EditValue(this, this, old) as Image;

				if (old != newImage)
				{
					TrySetValue(this._item, _descriptor, newImage);
				}
			}
		}

		#endregion

		/// <summary>
		/// Builds two group boxes, each holding a preset combo, a preview and an import button. The
		/// combos are OwnerDrawFixed with 22-pixel items, so the DrawItem handlers paint every
		/// entry. The previews are 34 and 18 pixels: 32 and 16 plus a one-pixel FixedSingle border
		/// on each side.
		/// </summary>
		private void InitializeComponent()
		{
			this.smallPresetImageCombo = new System.Windows.Forms.ComboBox();
			this.largePresetImageCombo = new System.Windows.Forms.ComboBox();
			this.label3 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.btnLarge = new System.Windows.Forms.Button();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.btnSmall = new System.Windows.Forms.Button();
			this.pictureBox2 = new System.Windows.Forms.PictureBox();
			this.captionPanel.SuspendLayout();
			this.contentPanel.SuspendLayout();
			this.groupBox1.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).BeginInit();
			this.groupBox2.SuspendLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).BeginInit();
			this.SuspendLayout();
			// 
			// group
			// 
			this.captionPanel.Size = new System.Drawing.Size(400, 19);
			// 
			// editPanel
			// 
			this.contentPanel.Controls.Add(this.groupBox2);
			this.contentPanel.Controls.Add(this.groupBox1);
			this.contentPanel.Size = new System.Drawing.Size(400, 183);
			this.contentPanel.Controls.SetChildIndex(this.groupBox1, 0);
			this.contentPanel.Controls.SetChildIndex(this.groupBox2, 0);
			this.contentPanel.Controls.SetChildIndex(this.resetLink, 0);
			// 
			// lineSplit
			// 
			this.resetLink.Visible = false;
			// 
			// lbTitle
			// 
			this.captionLabel.Size = new System.Drawing.Size(382, 15);
			this.captionLabel.TabIndex = 0;
			// 
			// smallPresetImageCombo
			// 
			this.smallPresetImageCombo.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.smallPresetImageCombo.DropDownHeight = 266;
			this.smallPresetImageCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.smallPresetImageCombo.IntegralHeight = false;
			this.smallPresetImageCombo.ItemHeight = 22;
			this.smallPresetImageCombo.Location = new System.Drawing.Point(112, 26);
			this.smallPresetImageCombo.Name = "smallPresetImageCombo";
			this.smallPresetImageCombo.Size = new System.Drawing.Size(172, 28);
			this.smallPresetImageCombo.TabIndex = 3;
			this.smallPresetImageCombo.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.smallPresetImageCombo_DrawItem);
			this.smallPresetImageCombo.SelectedIndexChanged += new System.EventHandler(this.smallPresetImageCombo_SelectedIndexChanged);
			// 
			// largePresetImageCombo
			// 
			this.largePresetImageCombo.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.largePresetImageCombo.DropDownHeight = 266;
			this.largePresetImageCombo.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.largePresetImageCombo.IntegralHeight = false;
			this.largePresetImageCombo.ItemHeight = 22;
			this.largePresetImageCombo.Location = new System.Drawing.Point(112, 37);
			this.largePresetImageCombo.Name = "largePresetImageCombo";
			this.largePresetImageCombo.Size = new System.Drawing.Size(172, 28);
			this.largePresetImageCombo.TabIndex = 5;
			this.largePresetImageCombo.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.largePresetImageCombo_DrawItem);
			this.largePresetImageCombo.SelectedIndexChanged += new System.EventHandler(this.largePresetImageCombo_SelectedIndexChanged);
			// 
			// label3
			// 
			this.label3.AutoSize = true;
			this.label3.Location = new System.Drawing.Point(109, 17);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(0, 13);
			this.label3.TabIndex = 2;
			// 
			// label1
			// 
			this.label1.AutoSize = true;
			this.label1.Location = new System.Drawing.Point(30, 17);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(0, 13);
			this.label1.TabIndex = 0;
			// 
			// groupBox1
			// 
			this.groupBox1.Controls.Add(this.btnLarge);
			this.groupBox1.Controls.Add(this.pictureBox1);
			this.groupBox1.Controls.Add(this.largePresetImageCombo);
			this.groupBox1.Controls.Add(this.label1);
			this.groupBox1.Controls.Add(this.label3);
			this.groupBox1.Location = new System.Drawing.Point(10, 6);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(379, 87);
			this.groupBox1.TabIndex = 9;
			this.groupBox1.TabStop = false;
			// 
			// btnLarge
			// 
			this.btnLarge.AutoSize = true;
			this.btnLarge.Location = new System.Drawing.Point(299, 37);
			this.btnLarge.Name = "btnLarge";
			this.btnLarge.Size = new System.Drawing.Size(61, 23);
			this.btnLarge.TabIndex = 11;
			this.btnLarge.UseVisualStyleBackColor = true;
			this.btnLarge.Click += new System.EventHandler(this.btnLarge_Click);
			// 
			// pictureBox1
			// 
			this.pictureBox1.BackColor = System.Drawing.Color.White;
			this.pictureBox1.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox1.Location = new System.Drawing.Point(36, 37);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(34, 34);
			this.pictureBox1.TabIndex = 9;
			this.pictureBox1.TabStop = false;
			// 
			// groupBox2
			// 
			this.groupBox2.Controls.Add(this.btnSmall);
			this.groupBox2.Controls.Add(this.pictureBox2);
			this.groupBox2.Controls.Add(this.smallPresetImageCombo);
			this.groupBox2.Location = new System.Drawing.Point(10, 99);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(379, 74);
			this.groupBox2.TabIndex = 10;
			this.groupBox2.TabStop = false;
			// 
			// btnSmall
			// 
			this.btnSmall.AutoSize = true;
			this.btnSmall.Location = new System.Drawing.Point(299, 26);
			this.btnSmall.Name = "btnSmall";
			this.btnSmall.Size = new System.Drawing.Size(61, 23);
			this.btnSmall.TabIndex = 5;
			this.btnSmall.UseVisualStyleBackColor = true;
			this.btnSmall.Click += new System.EventHandler(this.btnSmall_Click);
			// 
			// pictureBox2
			// 
			this.pictureBox2.BackColor = System.Drawing.Color.White;
			this.pictureBox2.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
			this.pictureBox2.Location = new System.Drawing.Point(42, 33);
			this.pictureBox2.Name = "pictureBox2";
			this.pictureBox2.Size = new System.Drawing.Size(18, 18);
			this.pictureBox2.TabIndex = 4;
			this.pictureBox2.TabStop = false;
			// 
			// ButtonImageFloatieForm
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(400, 202);
			this.Name = "ButtonImageFloatieForm";
			this.Text = "HostPaddingFloatieForm";
			this.captionPanel.ResumeLayout(false);
			this.contentPanel.ResumeLayout(false);
			this.contentPanel.PerformLayout();
			this.groupBox1.ResumeLayout(false);
			this.groupBox1.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox1)).EndInit();
			this.groupBox2.ResumeLayout(false);
			this.groupBox2.PerformLayout();
			((System.ComponentModel.ISupportInitialize)(this.pictureBox2)).EndInit();
			this.ResumeLayout(false);

		}

		private IContainer components;
		private Label label1;
		private Label label3;
		private GroupBox groupBox1;
		private PictureBox pictureBox1;
		private ComboBox largePresetImageCombo;
		private ComboBox smallPresetImageCombo;
		private GroupBox groupBox2;
		private PictureBox pictureBox2;
		private Button btnLarge;
		private Button btnSmall;
	}
}
