/*
 * A collection editor for ribbon item collections. It reads the live collection through the editor
 * context to title the form and to get the item types offered for adding. New items are created
 * through the designer host and then passed to the component's designer initializer, and
 * RibbonControlHost goes through the type dialog. Items get Init when the collection is found, and
 * the list shows each item's own display text or else its short type name.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using C1.Win.C1Ribbon;
using System.Collections.Generic;

namespace C1.Win.C1Ribbon.Design
{
	internal class RibbonItemCollectionEditor : RibbonBaseCollectionEditor
	{
		public RibbonItemCollectionEditor(Type type)  : base(type)
		{
		}

		// Note: Context.PropertyDescriptor.GetValue(Context.Instance);
		//       doesn't work until OK button is pressed.
		private RibbonItemCollection GetItemCollection()
		{
			// Returns null when there is no context, instance or descriptor, or when the property
			// value is not a RibbonItemCollection; each caller checks for that.
			RibbonItemCollection items = null;
			if (Context != null)
			{
				object instance = Context.Instance;
				PropertyDescriptor descriptor = Context.PropertyDescriptor;
				if (instance != null && descriptor != null)
				{
					items = descriptor.GetValue(instance) as RibbonItemCollection;
				}
			}
			return items;
		}

		protected override CollectionForm CreateCollectionForm()
		{
			CollectionForm f = base.CreateCollectionForm();
			RibbonItemCollection items = GetItemCollection();
			if (items != null)
			{
				f.Text = items.GetCollectionName();
			}
			return f;
		}

		protected override Type[] CreateNewItemTypes()
		{
			Type[] types = null;
			RibbonItemCollection items = GetItemCollection();
			if (items != null)
			{
				// The collection itself decides which item kinds may be added to it.
				types = items.GetItemTypes();
			}
			return types;
		}

		private object CreateInstanceInternal(Type type)
		{
			object instance = null;

			IDesignerHost host = (IDesignerHost)GetService(typeof(IDesignerHost));
			if (host != null)
			{
				// Only the exact RibbonControlHost type opens the dialog, in create mode, so the
				// dialog creates the component itself and a cancel or failed creation yields null.
				if (type.Equals(typeof(RibbonControlHost)))
				{
					ControlHostTypeDialog form = new ControlHostTypeDialog(host, false);
					if (form.ShowDialog() == DialogResult.OK)
					{
						instance = form.GetCreatedHost();
					}
					form.Dispose();
				} 
				else
				{
					instance = host.CreateComponent(type, null);
				}
				if (instance != null)
				{
					// Components from either branch get InitializeNewComponent with no default
					// values when their designer supports it.
					IComponentInitializer initializer = host.GetDesigner((IComponent)instance) as IComponentInitializer;
					if (initializer != null)
					{
						initializer.InitializeNewComponent(null);
					}
				}
            }
			else
			{
				// Without a designer host, the base editor creates the object and no initializer
				// runs.
				instance = base.CreateInstance(type);
			}
			
			return instance;
		}

		protected override object CreateInstance(Type itemType)
		{
			RibbonItem item = (RibbonItem)CreateInstanceInternal(itemType);
			RibbonItemCollection items = GetItemCollection();
			// Init runs only when both the item and its collection are available.
			if (item != null && items != null)
			{
				item.Init();
			}
			return item;
		}

		protected override IList GetObjectsFromInstance(object instance)
		{
			ArrayList a = null;
			if (instance != null)
			{
				// A null instance, for example from a cancelled control host dialog, gives a null
				// list; otherwise the created object is the single entry.
				a = new ArrayList();
				a.Add(instance);
			}
			return a;
		}

		protected override string GetDisplayText(object value)
		{
			RibbonItem item = value as RibbonItem;
			if (item != null)
			{
				string name = item.GetCollectionEditorDisplayText();
				// Falls back to the short type name, so "N.S.MyItem" shows as "MyItem"; with no
				// dot, LastIndexOf gives -1 and the whole name is kept.
				if (string.IsNullOrEmpty(name))
				{
					name = item.GetType().ToString();
					name = name.Substring(name.LastIndexOf('.') + 1);
				}
				return name;
			}
			return base.GetDisplayText(value);
		}
	}
}
