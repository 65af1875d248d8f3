/*
 * Supplies a designer drop-down of the IDs of the C1MultiView controls in the edited control's
 * naming container, while still letting the user type any value.
 */
using System.Collections;
using System.ComponentModel;
using System.Web.UI;
using System.ComponentModel.Design;

namespace C1.Web.iPhone.Design
{
    /// <summary>
	/// Offers the IDs of sibling multi-view controls as standard values.
	/// </summary>
	public class C1MultViewIDTypeConverter : StringConverter
	{
    public C1MultViewIDTypeConverter()
		{
		}

    public override TypeConverter.StandardValuesCollection GetStandardValues(ITypeDescriptorContext context)
    {
      // With no descriptor context there is no control instance to inspect.
      if (context == null)
        return null;

      ArrayList ids = new ArrayList();

      // Get all MultiView controls in the form (sibling)        
      foreach (Control cntrl in ((Control)context.Instance).NamingContainer.Controls)
      {
        if (cntrl as C1MultiView.C1MultiView != null)
          ids.Add(cntrl.ID);
      }

      return (new StandardValuesCollection(ids));
    }


    public override bool GetStandardValuesExclusive(ITypeDescriptorContext context)
    {
      // False lets the property take typed values that are not in the list.
      return false;
    }

    public override bool GetStandardValuesSupported(ITypeDescriptorContext context)
    {
      // Standard values are offered only when a context is present, matching the null check above.
      return (context == null) ? false : true;
    }
  }
}
