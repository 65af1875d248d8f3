/*
 * Customizes the design-time collection editor for image entries. The dialog gets a localized
 * title, and new instances come from ImageEntry.NewEntries. Each entry is listed by its Key, or by
 * an empty string for any other object, and an instance is expanded into the list only when it is
 * an ArrayList.
 */
using System;
using System.Collections;
using System.ComponentModel.Design;
using C1.Util.Localization;

namespace C1.Win.C1Ribbon.Design
{
	/// <summary>
	/// Summary description for ImageCollectionEditor.
	/// </summary>
	public class ImageCollectionEditor : CollectionEditor
	{
		public ImageCollectionEditor( Type type )
			: base( type )
		{
		}

		protected override CollectionEditor.CollectionForm CreateCollectionForm()
		{
			CollectionForm colForm = base.CreateCollectionForm();
			colForm.Text = LocalizedStrings.GetString("Edit Image Collection");
			return colForm;
		}

		protected override object CreateInstance( Type type )
		{
			return ImageEntry.NewEntries( true );
		}

		protected override string GetDisplayText( object value )
		{
			ImageEntry ientry = value as ImageEntry;
			if ( ientry != null )
			{
				return ientry.Key;
			}
			else
			{
				return String.Empty;
			}
		}

		protected override IList GetObjectsFromInstance( object instance )
		{
			// The as cast yields null for anything that is not an ArrayList.
			return instance as ArrayList;
		}

	}
}
