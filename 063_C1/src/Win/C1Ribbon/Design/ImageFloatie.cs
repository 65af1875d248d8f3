/*
 * Lets the designer choose the small image of a ribbon item, or the image of a group or tab, from
 * a preset list or through the standard Image editor. LoadValues fills an owner-drawn combo with
 * presets built around the current image and shows that image in the preview box. Picking a preset
 * writes it back through the host's property descriptor. Import opens the UITypeEditor registered
 * for Image and passes the floatie itself as the type descriptor context and service provider. The
 * editor thus sees this component, the chosen property descriptor, and a ShowDialog that centers
 * its dialog over the process main window.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Diagnostics;
using System.Drawing.Design;
using C1.Util.Localization;
using C1.Util.Win;

namespace C1.Win.C1Ribbon.Design
{
	/// <summary>
	/// Floatie that allows user to select image for controls with the SmallImage property.
	/// </summary>
	internal class ImageFloatie
		: EditCommand
		, ITypeDescriptorContext
		, IWindowsFormsEditorService
	{
		private Component _component;
		/// <summary>
		/// Set while LoadValues refills the combo, so the SelectedIndexChanged handler does not
		/// treat the initial selection as a new image.
		/// </summary>
		private bool _ignoreIndexChanged;
		/// <summary>
		/// Assigned only in the Import click handler; before the first import, the context's
		/// PropertyDescriptor and the change notifications carry null.
		/// </summary>
		private PropertyDescriptor _propertyDescriptor;
		private IContainer components;
		private GroupBox _imageGroup;
		private ComboBox _presetImageCombo;
		private PictureBox _picBox;
		private Label _previewLabel;
		private Label _selectImageLabel;
		private Button _importButton;

		public ImageFloatie()
		{
			this.InitializeComponent();
			captionLabel.Text = LocalizedStrings.GetString("Change Image");
			_imageGroup.Text = LocalizedStrings.GetString("Image");
			_previewLabel.Text = LocalizedStrings.GetString("Preview");
			_selectImageLabel.Text = LocalizedStrings.GetString("Select Image:");
			_importButton.Text = LocalizedStrings.GetString("Import...");
		}

		/// <summary>
		/// Creates a new instance of the <see cref="ImageFloatie"/> class.
		/// </summary>
		/// <param name="component">Ribbon item, group or tab.</param>
		public ImageFloatie(Component component)
			: this()
		{
			_component = component;
		}

		#region IServiceProvider Members

		/// <summary>
		/// Answers the editor-service request itself, so dialogs that the image editor opens return
		/// to ShowDialog here. Every other service comes from the component's site, or is null when
		/// the component has no site.
		/// </summary>
		object IServiceProvider.GetService(Type serviceType)
		{
			if (serviceType == typeof(IWindowsFormsEditorService))
				return this;
			ISite site = _component.Site;
			if (site != null)
				return site.GetService(serviceType);
			return null;
		}

		#endregion

		#region ITypeDescriptorContext Members

		object ITypeDescriptorContext.Instance
		{
			get
			{
				return _component;
			}
		}

		PropertyDescriptor ITypeDescriptorContext.PropertyDescriptor
		{
			get
			{
				return _propertyDescriptor;
			}
		}

		IContainer ITypeDescriptorContext.Container
		{
			get
			{
				return this.Container;
			}
		}

		/// <summary>
		/// Returning true tells the editor that the change may proceed; the change service is
		/// notified first so the edit is recorded as a component change.
		/// </summary>
		public bool OnComponentChanging()
		{
			host.GetComponentChangeService().OnComponentChanging(_component, _propertyDescriptor);
			return true;
		}

		public void OnComponentChanged()
		{
			host.GetComponentChangeService().OnComponentChanged(_component, _propertyDescriptor, null, null);
		}
		#endregion

		#region IWindowsFormsEditorService Members

		/// <summary>
		/// Drop-down requests are ignored, so an editor that uses this service can only work
		/// through modal dialogs.
		/// </summary>
		void IWindowsFormsEditorService.DropDownControl(Control control)
		{
		}

		void IWindowsFormsEditorService.CloseDropDown()
		{
		}

		DialogResult IWindowsFormsEditorService.ShowDialog(Form dialog)
		{
			// Centers the dialog on the main window: an owner at left 100, top 50, size 800x600
			// and a 400x300 dialog give location (300, 200). If GetWindowRect fails, the dialog
			// keeps its own start position.
			IntPtr hwndOwner = Process.GetCurrentProcess().MainWindowHandle;
			NativeMethods.RectL rectOwner = new NativeMethods.RectL();
			if (NativeMethods.GetWindowRect(hwndOwner, ref rectOwner))
			{
				dialog.StartPosition = FormStartPosition.Manual;
				dialog.Location = new Point(
					(rectOwner.Width - dialog.Width) / 2 + rectOwner.left,
					(rectOwner.Height - dialog.Height) / 2 + rectOwner.top);
			}
			return dialog.ShowDialog();
		}
		#endregion

		/// <summary>
		/// Items use SmallImage, while groups and tabs use Image; any other component yields null.
		/// </summary>
		private Image _GetCurrentSmallImage()
		{
			if (_component is RibbonItem)
				return ((RibbonItem)_component).SmallImage;
			else if (_component is RibbonGroup)
				return ((RibbonGroup)_component).Image;
			else if (_component is RibbonTab)
				return ((RibbonTab)_component).Image;
			return null;
		}

		/// <summary>
		/// A component of any other type is left unchanged, and no property is written.
		/// </summary>
		private void _SetCurrentSmallImage(Image image)
		{
			if (_component is RibbonItem)
			{
				PropertyDescriptor pd = host.GetProperty(_component, "SmallImage");
				pd.SetValue(_component, image);
			}
			else if (_component is RibbonGroup)
			{
				PropertyDescriptor pd = host.GetProperty(_component, "Image");
				pd.SetValue(_component, image);
			}
			else if (_component is RibbonTab)
			{
				PropertyDescriptor pd = host.GetProperty(_component, "Image");
				pd.SetValue(_component, image);
			}
		}

		protected override void LoadValues()
		{
			_ignoreIndexChanged = true;
			Image currentImage = this._GetCurrentSmallImage();
			List<PresetImageItem> presets = PresetImages.CreatePresetItems(false, currentImage);
			_presetImageCombo.BeginUpdate();
			ComboBox.ObjectCollection items = _presetImageCombo.Items;
			items.Clear();
			for (int i = 0; i < presets.Count; i++)
				items.Add(presets[i]);
			_presetImageCombo.EndUpdate();
			// Selects the first preset while _ignoreIndexChanged is still set, so the component is
			// not modified during loading.
			_presetImageCombo.SelectedIndex = 0;

			_picBox.Image = currentImage;
			_ignoreIndexChanged = false;
		}

		private void _DrawItem(object sender, DrawItemEventArgs e)
		{
			PresetImages.DrawPresetItem(_presetImageCombo, e);
		}

		private void _PresetImageCombo_SelectedIndexChanged(object sender, EventArgs e)
		{
			if (_ignoreIndexChanged)
				return;
			try
			{
				PresetImageItem sel = (PresetImageItem)_presetImageCombo.SelectedItem;
				// The preset at image index 0 means no image, so choosing it sets the property to
				// null.
				Image image = sel.ImageIndex != 0 ? sel.GetImage() : null;
				this._SetCurrentSmallImage(image);
				_picBox.Image = image;
			}
			catch (Exception ex)
			{
				// Any failure while reading the selection or writing the image is shown in a
				// message box instead of being thrown.
				MessageBox.Show(LocalizedStrings.GetString("Cannot change image:\n") + ex.Message);
			}
		}

		private void _ImportButton_Click(object sender, EventArgs e)
		{
			Image image;
			if (_component is RibbonItem)
			{
				// The descriptor comes straight from TypeDescriptor and is stored in the field, so
				// the ITypeDescriptorContext members report it to the editor.
				_propertyDescriptor = TypeDescriptor.GetProperties(_component).Find("SmallImage", false);
				image = ((RibbonItem)_component).SmallImage;
			}
			else if (_component is RibbonGroup)
			{
				_propertyDescriptor = TypeDescriptor.GetProperties(_component).Find("Image", false);
				image = ((RibbonGroup)_component).Image;
			}
			else if (_component is RibbonTab)
			{
				_propertyDescriptor = TypeDescriptor.GetProperties(_component).Find("Image", false);
				image = ((RibbonTab)_component).Image;
			}
			else
				return;
			UITypeEditor editor = TypeDescriptor.GetEditor(typeof(Image), typeof(UITypeEditor)) as UITypeEditor;
			if (editor != null)
			{
				host.SetHoverElement(null);
				Image newImage = editor.EditValue(
					(ITypeDescriptorContext)this,
					(IServiceProvider)this,
					image) as Image;
				// Writes only when the editor returns a different object; returning the same
				// image, as after a cancelled dialog, leaves the property untouched.
				if (newImage != image)
					_propertyDescriptor.SetValue(_component, newImage);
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
			this._imageGroup = new GroupBox();
			this._presetImageCombo = new ComboBox();
			this._picBox = new PictureBox();
			this._previewLabel = new Label();
			this._selectImageLabel = new Label();
			this._importButton = new Button();
			this.captionPanel.SuspendLayout();
			this.contentPanel.SuspendLayout();
			this._imageGroup.SuspendLayout();
			((ISupportInitialize)this._picBox).BeginInit();
			this.SuspendLayout();
			//
			// captionPanel
			//
			this.captionPanel.Size = new Size(410, 19);
			//
			// contentPanel
			//
			this.contentPanel.Controls.Add(this._imageGroup);
			this.contentPanel.Size = new Size(410, 132);
			this.contentPanel.Controls.SetChildIndex(this._imageGroup, 0);
			this.contentPanel.Controls.SetChildIndex(this.resetLink, 0);
			//
			// resetLink
			//
			this.resetLink.Visible = false;
			//
			// captionLabel
			//
			this.captionLabel.Size = new Size(392, 15);
			this.captionLabel.TabIndex = 0;
			//
			// _imageGroup
			//
			this._imageGroup.Controls.Add(this._importButton);
			this._imageGroup.Controls.Add(this._selectImageLabel);
			this._imageGroup.Controls.Add(this._previewLabel);
			this._imageGroup.Controls.Add(this._picBox);
			this._imageGroup.Controls.Add(this._presetImageCombo);
			this._imageGroup.Location = new Point(13, 6);
			this._imageGroup.Name = "groupBox1";
			this._imageGroup.Size = new Size(379, 111);
			this._imageGroup.TabIndex = 3;
			this._imageGroup.TabStop = false;
			//
			// _presetImageCombo
			//
			this._presetImageCombo.DrawMode = DrawMode.OwnerDrawFixed;
			this._presetImageCombo.DropDownHeight = 266;
			this._presetImageCombo.DropDownStyle = ComboBoxStyle.DropDownList;
			this._presetImageCombo.ItemHeight = 22;
			this._presetImageCombo.Location = new Point(112, 40);
			this._presetImageCombo.Name = "presetImageCombo";
			this._presetImageCombo.Size = new Size(172, 28);
			this._presetImageCombo.TabIndex = 4;
			this._presetImageCombo.DrawItem += new DrawItemEventHandler(this._DrawItem);
			this._presetImageCombo.SelectedIndexChanged += new EventHandler(this._PresetImageCombo_SelectedIndexChanged);
			//
			// _picBox
			//
			this._picBox.BackColor = Color.White;
			this._picBox.BorderStyle = BorderStyle.FixedSingle;
			this._picBox.Location = new Point(42, 45);
			this._picBox.Name = "pictureBox2";
			this._picBox.Size = new Size(18, 18);
			this._picBox.TabIndex = 5;
			this._picBox.TabStop = false;
			//
			// _previewLabel
			//
			this._previewLabel.AutoSize = true;
			this._previewLabel.Location = new Point(30, 17);
			this._previewLabel.Name = "label1";
			this._previewLabel.Size = new Size(45, 13);
			this._previewLabel.TabIndex = 6;
			//
			// _selectImageLabel
			//
			this._selectImageLabel.AutoSize = true;
			this._selectImageLabel.Location = new Point(109, 17);
			this._selectImageLabel.Name = "label2";
			this._selectImageLabel.Size = new Size(73, 13);
			this._selectImageLabel.TabIndex = 7;
			//
			// _importButton
			//
			this._importButton.AutoSize = true;
			this._importButton.Location = new Point(299, 40);
			this._importButton.Name = "button1";
			this._importButton.Size = new Size(61, 23);
			this._importButton.TabIndex = 8;
			this._importButton.UseVisualStyleBackColor = true;
			this._importButton.Click += new EventHandler(this._ImportButton_Click);
			//
			// ImageFloatie
			//
			this.AutoScaleDimensions = new SizeF(6f, 13f);
			this.AutoScaleMode = AutoScaleMode.Font;
			this.ClientSize = new Size(410, 151);
			this.Name = "ImageFloatieForm";
			this.Text = "HostPaddingFloatieForm";
			this.captionPanel.ResumeLayout(false);
			this.contentPanel.ResumeLayout(false);
			this.contentPanel.PerformLayout();
			this._imageGroup.ResumeLayout(false);
			this._imageGroup.PerformLayout();
			((ISupportInitialize)this._picBox).EndInit();
			this.ResumeLayout(false);
		}
	}
}
