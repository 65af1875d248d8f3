/*
 * Feeds the small-image design-time editor. RibbonItem supplies SmallImage, RibbonGroup and
 * RibbonTab supply Image, and any other component gives null. GetImagePicker reads the image the
 * same way and wraps it in a SmallImagePicker.
 */
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;
using System.Drawing;
using System.ComponentModel.Design;
using System.ComponentModel.Design.Serialization;
using System.Drawing.Imaging;

namespace C1.Win.C1Ribbon.Design
{
  class SmallImageUITypeEditor : BaseImageUITypeEditor
  {

    public override Image GetImage(System.ComponentModel.Component item)
    {
      Image image = null;
      if (item is RibbonItem)
      {
        image = ((RibbonItem)item).SmallImage;
      }
      else if (item is RibbonGroup)
      {
        image = ((RibbonGroup)item).Image;
      }
      else if (item is RibbonTab)
      {
        image = ((RibbonTab)item).Image;
      }
      return image;
    }

    /// <summary>
    /// Repeats GetImage's type checks; a component of another type opens the picker with a null
    /// image.
    /// </summary>
    public override ImagePicker GetImagePicker(System.ComponentModel.Component item)
    {
      Image image = null;
      if (item is RibbonItem)
      {
        image = ((RibbonItem)item).SmallImage;
      }
      else if (item is RibbonGroup)
      {
        image = ((RibbonGroup)item).Image;
      }
      else if (item is RibbonTab)
      {
        image = ((RibbonTab)item).Image;
      }
      return new SmallImagePicker(image);
    }
  }
}
