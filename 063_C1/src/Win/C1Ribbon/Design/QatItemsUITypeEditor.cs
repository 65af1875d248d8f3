using System;
using System.Windows.Forms;
using System.Drawing.Design;
using System.ComponentModel;
using C1.Win.C1Ribbon;
using System.Collections;
using System.Security.Permissions;
using C1.Util.Localization;

namespace C1.Win.C1Ribbon.Design
{
	/// <summary>
	/// Summary description for QatMenuItemsUITypeEditor.
	/// </summary>
	class QatMenuItemsUITypeEditor : UITypeEditor 
	{
		public QatMenuItemsUITypeEditor()
		{
		}

		#region UITypeEditor members
		/// <summary>
		/// Editor like the ListView's Columns property that pops up a modal dialog box.
		/// </summary>
		public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
		{
			return UITypeEditorEditStyle.Modal;
		}
		/// <summary>
		/// Items Preview.
		/// </summary>
		[PermissionSet(SecurityAction.Demand, Name="FullTrust")]
		public override bool GetPaintValueSupported(ITypeDescriptorContext context)
		{
			return false;
		}
		/// <summary>
		/// Handles the modal pop up of and the binding of a collection back to the object that holds it as a property.
		/// </summary>
		[PermissionSet(SecurityAction.Demand, Name="FullTrust")]
		public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
		{
			// Without a design context or a service provider there is no RibbonQat to reach, so
			// the value is returned unchanged.
			if (context == null || provider == null)
			{
				return value;
			}

			// This editor only acts when the edited property belongs to a RibbonQat; for any other
			// owner the value comes back untouched.
			RibbonQat qat = context.Instance as RibbonQat;
			if (qat == null)
			{
				return value;
			}

			// Passing true makes the dialog load and label qat.MenuItems instead of qat.Items.
			QatItemsEditorForm form = new QatItemsEditorForm(qat, true);
			if (form.ShowDialog() == DialogResult.OK)
			{
          // Cancel leaves the collection as it was. On OK the collection is cleared and refilled
          // in the dialog's list order, so that order becomes the menu order.
          ArrayList clones = form.CollectResultItems();
					((RibbonItemCollectionBase)qat.MenuItems).Clear();
          for (int i = 0; i < clones.Count; i++)
					{
            RibbonItem item = clones[i] as RibbonItem;
						if (item != null)
						{
							((RibbonItemCollectionBase)qat.MenuItems).Add(item);
            }
						else
						{
							// Groups are added through the collection's own Add for a RibbonGroup,
							// while items go through the base collection's Add.
							RibbonGroup grp = clones[i] as RibbonGroup;
							if (grp != null)
							{
								qat.MenuItems.Add(grp);
							}
						}
          }
	  	}
			form.Dispose();
			// The collection is edited in place, so the same value object is returned.
			return value;
		}
		#endregion
		}
		
	/// <summary>
	/// Summary description for QatItemsUITypeEditor.
	/// </summary>
	class QatItemsUITypeEditor : UITypeEditor 
	{
		public QatItemsUITypeEditor()
		{
		}

    #region UITypeEditor members
    /// <summary>
    /// Editor like the ListView's Columns property that pops up a modal dialog box.
    /// </summary>
    public override UITypeEditorEditStyle GetEditStyle(ITypeDescriptorContext context)
    {
      return UITypeEditorEditStyle.Modal;
    }
    /// <summary>
    /// Items Preview.
    /// </summary>
		[PermissionSet(SecurityAction.Demand, Name="FullTrust")]
    public override bool GetPaintValueSupported(ITypeDescriptorContext context)
    {
      return false;
    }
    /// <summary>
    /// Handles the modal pop up of and the binding of a collection back to the object that holds it as a property.
    /// </summary>
		[PermissionSet(SecurityAction.Demand, Name="FullTrust")]
    public override object EditValue(ITypeDescriptorContext context, IServiceProvider provider, object value)
    {
      if (context == null || provider == null)
      {
        return value;
      }

      RibbonQat qat = context.Instance as RibbonQat;
			if (qat == null)
			{
				return value;
			}

			// Passing false makes the dialog load and label qat.Items.
			QatItemsEditorForm form = new QatItemsEditorForm(qat, false);
			if (form.ShowDialog() == DialogResult.OK)
      {
          ArrayList clones = form.CollectResultItems();
          ((RibbonItemCollectionBase)qat.Items).Clear();
          for (int i = 0; i < clones.Count; i++)
          {
            RibbonItem item = clones[i] as RibbonItem;
            if (item != null)
            {
              ((RibbonItemCollectionBase)qat.Items).Add(item);
            }
            else
            {
              RibbonGroup grp = clones[i] as RibbonGroup;
              if (grp != null)
              {
                qat.Items.Add(grp);
              }
            }
          }
          // Once the toolbar items are replaced, change notification and a ribbon layout pass let
          // the toolbar show the new set.
          qat.OnChanged();
          qat.Ribbon.PerformLayout();
      }
      form.Dispose();
      return value;
    }
    #endregion
}
}
