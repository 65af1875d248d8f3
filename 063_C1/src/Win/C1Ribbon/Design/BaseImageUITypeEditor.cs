/*
 * Edits an image property through a drop-down picker in the designer. GetPaintValueSupported reads
 * the component's current image through the abstract GetImage and caches it, and PaintValue later
 * draws that cached image. EditValue keeps the context and provider, shows the picker from
 * GetImagePicker, and waits until the drop-down closes. It then returns the picker's
 * SelectedImage. The picker's Selected event closes the drop-down at once, while EditRequested
 * first runs the standard Image editor.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms.Design;

namespace C1.Win.C1Ribbon.Design{
	internal abstract class BaseImageUITypeEditor : UITypeEditor{
		/// <summary>
		/// Image last read by GetPaintValueSupported; PaintValue draws whatever that call stored,
		/// so the two must run in that order.
		/// </summary>
		Image _image;
		IWindowsFormsEditorService _editorService;
		/// <summary>
		/// Context and provider from the current EditValue call, kept so picker_EditValue can hand
		/// the same ones to the nested Image editor.
		/// </summary>
		ITypeDescriptorContext _context;
		IServiceProvider _provider;

		public abstract Image GetImage(Component item);
		public abstract ImagePicker GetImagePicker(Component item);

		public BaseImageUITypeEditor()
		{
		}
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			if (context != null && context.Instance != null)
			{
				return UITypeEditorEditStyle.DropDown;
			}
			return base.GetEditStyle(context);
		}
		public override void PaintValue(PaintValueEventArgs e)
		{
			if (_image != null)
			{
				e.Graphics.DrawImage(_image, e.Bounds);
			}
		}
		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			Component instance = context.Instance as Component;
			if (instance != null)
			{
				_image = GetImage(instance);
			}
			return true;
		}
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			if (context != null && context.Instance != null && provider != null)
			{
				_context = context;
				_provider = provider;
				Component instance = context.Instance as Component;
				_editorService = 
					(IWindowsFormsEditorService)provider.GetService(typeof(IWindowsFormsEditorService));
				if (_editorService != null)
				{
					ImagePicker picker = GetImagePicker(instance);
					picker.Selected += new EventHandler(picker_Selected);
					picker.EditRequested += new EventHandler(picker_EditValue);
					// DropDownControl does not return until CloseDropDown is called or the user
					// dismisses the drop-down, so the line after it sees the final choice.
					_editorService.DropDownControl(picker);
					// The picker's image replaces value even when the drop-down was dismissed
					// without a choice, so the result is then whatever image the picker was built
					// with.
					value = picker.SelectedImage;
				}
			}
			return value;
		}

		private void picker_EditValue(object sender, EventArgs e)
		{
			ImagePicker picker = (ImagePicker)sender;
			Image image = picker.SelectedImage;
			UITypeEditor editor = TypeDescriptor.GetEditor(typeof(Image), typeof(UITypeEditor)) as UITypeEditor;
			if (editor != null)
			{
				Image modifiedImage = editor.EditValue(_context, _provider, (object)image) as Image;
				// This is a reference comparison: if the nested editor hands back the same Image
				// instance, the drop-down stays open and the selection is unchanged.
				if (modifiedImage != image)
				{
					picker.SelectedImage = modifiedImage;
					_editorService.CloseDropDown();
				}
			}
		}

		private void picker_Selected(object sender, EventArgs e)
		{
			_editorService.CloseDropDown();
		}
	}
}
