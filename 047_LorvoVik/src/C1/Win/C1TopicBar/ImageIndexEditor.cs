using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace C1.Win.C1TopicBar
{
	/// <summary>
	/// Shows the image of an ImageIndex property in the property grid: a page's title image
	/// comes from its bar's ImageList, a link's bullet from its page's ImageList.
	/// </summary>
	public class ImageIndexEditor : UITypeEditor
	{
		/// <summary>
		/// The editor paints a preview of the image.
		/// </summary>
		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return true;
		}

		/// <summary>
		/// Draws the image at the index being edited into the preview box.
		/// </summary>
		public override void PaintValue(PaintValueEventArgs e)
		{
			ImageList images = null;
			C1TopicPage page = e.Context == null ? null : e.Context.Instance as C1TopicPage;
			C1TopicLink link = e.Context == null ? null : e.Context.Instance as C1TopicLink;
			if (page != null && page.TopicBar != null)
				images = page.TopicBar.ImageList;
			else if (link != null && link.Page != null)
				images = link.Page.ImageList;
			int index = e.Value is int ? (int)e.Value : -1;
			if (images != null && index >= 0 && index < images.Images.Count)
				e.Graphics.DrawImage(images.Images[index], e.Bounds);
		}
	}
}
