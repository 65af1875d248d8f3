/*
 * Points the base editor at RibbonItem.LargeImage. That image is used for the paint preview and as
 * the starting image of LargeImagePicker, and any component that is not a RibbonItem yields null.
 */
using System.Windows.Forms;
using System.Drawing;
using System.Drawing.Design;
using System.ComponentModel;
using System.Windows.Forms.Design;

namespace C1.Win.C1Ribbon.Design
{
	internal class LargeImageUITypeEditor : BaseImageUITypeEditor
	{
		public override Image GetImage(Component item)
		{
			RibbonItem button = item as RibbonItem;
			return button == null ? null : button.LargeImage;
		}

		public override ImagePicker GetImagePicker(Component item)
		{
			Image image = null;
			RibbonItem button = item as RibbonItem;
			if (button != null)
			{
				image = button.LargeImage;
			}
			return new LargeImagePicker(image);
		}
	}
}
