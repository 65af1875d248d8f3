/*
 * Design-time designer for ribbon items. It reports an item's sited child items as associated
 * components, so designer operations on associated components include them. It also replaces the
 * item's ShowInQat property and adds CanBeAddedToQat and ShowInQatMenu as designer-level
 * properties. Their getters and setters act on the item and on the Qat collections of the item's
 * C1Ribbon.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.ComponentModel;
using System.Collections;
using C1.Util.Localization;

namespace C1.Win.C1Ribbon.Design
{
	internal class RibbonItemDesigner : ComponentDesigner
	{
		/// <summary>
		/// The item this designer was initialized with; the QAT properties read and change it.
		/// </summary>
		private RibbonItem _item;

		public override void Initialize(IComponent c)
		{
			_item = (RibbonItem)c;
			base.Initialize(c);
		}

		/// <summary>
		/// Gathers sited items from Items (except for font combo boxes and color pickers),
		/// LeftPaneItems and QatItems, skipping items without a site; if none are found, the base
		/// result is returned instead of an empty list.
		/// </summary>
		public override ICollection AssociatedComponents
		{
			get
			{
				ArrayList list = null;

				RibbonItem ri = (RibbonItem)Component;

				// The Items list of these two item kinds is not reported.
				if (!(ri is RibbonFontComboBox) && !(ri is RibbonColorPicker))
				{
					RibbonItemCollectionBase coll = ri.GetItems(RibbonItemListKind.Items);
					if (coll != null)
					{
						foreach (RibbonItem item in coll)
						{
							if (item.Site != null)
							{
								if (list == null)
								{
									list = new ArrayList();
								}
								list.Add(item);
							}
						}
					}
				}

				RibbonItemCollectionBase menuDown = ri.GetItems(RibbonItemListKind.LeftPaneItems);
				if (menuDown != null)
				{
					foreach (RibbonItem item in menuDown)
					{
						if (item.Site != null)
						{
							if (list == null)
							{
								list = new ArrayList();
							}
							list.Add(item);
						}
					}
				}

				RibbonItemCollectionBase quickAccess = ri.GetItems(RibbonItemListKind.QatItems);
				if (quickAccess != null)
				{
					foreach (RibbonItem item in quickAccess)
					{
						if (item.Site != null)
						{
							if (list == null)
							{
								list = new ArrayList();
							}
							list.Add(item);
						}
					}
				}

				if (list == null)
				{
					return base.AssociatedComponents;
				}

				return list;

			}

		}

		/// <summary>
		/// Only items that already expose ShowInQat get these properties; because they are created
		/// on the designer type, they read and write this designer's properties. ShowInQat and
		/// ShowInQatMenu are design-only and hidden from serialization, while CanBeAddedToQat is
		/// not design-only.
		/// </summary>
		protected override void PostFilterProperties(IDictionary props)
		{
			base.PostFilterProperties(props);
			if (props["ShowInQat"] != null)
			{
				props["CanBeAddedToQat"] = TypeDescriptor.CreateProperty(typeof(RibbonItemDesigner),
					"CanBeAddedToQat",
					typeof(bool),
					new Attribute[]{CategoryAttribute.Behavior,
					new DesignResAttribute("RibbonItem.CanBeAddedToQat", "Indicates whether the user can add this RibbonItem to the Quick Access Toolbar at runtime."),
					DesignOnlyAttribute.No,
					new DefaultValueAttribute(true)});

				props["ShowInQat"] = TypeDescriptor.CreateProperty(typeof(RibbonItemDesigner),
					"ShowInQat",
					typeof(bool),
					new Attribute[]{CategoryAttribute.Design,
					new DesignResAttribute("RibbonItem.ShowInQat", "Gets or sets whether the item should appear in the Quick Access Toolbar."),
					DesignOnlyAttribute.Yes,
					new DefaultValueAttribute(false),
					new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)});

				// Separators keep ShowInQat but get no ShowInQatMenu.
				if (!(_item is RibbonSeparator))
				{
					props["ShowInQatMenu"] = TypeDescriptor.CreateProperty(typeof(RibbonItemDesigner),
						"ShowInQatMenu",
						typeof(bool),
						new Attribute[]{CategoryAttribute.Design,
						new DesignResAttribute("RibbonItem.ShowInQatMenu", "Gets or sets whether the item should appear in the \"Customize QAT\" menu."),
						DesignOnlyAttribute.Yes,
						new DefaultValueAttribute(false),
						new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Hidden)});

				}
			}
		}

		public bool CanBeAddedToQat
		{
			get
			{
				return _item.CanBeAddedToQat;
			}
			set
			{
				_item.CanBeAddedToQat = value;
			}
		}

		/// <summary>
		/// True when the item's ribbon is a C1Ribbon and its Qat.Items contains this item; setting
		/// does nothing without such a ribbon, adds only when absent, and removes only when
		/// present.
		/// </summary>
		public bool ShowInQat
		{
			get
			{
				C1Ribbon ribbon = _item.Ribbon as C1Ribbon;
				return ribbon != null && ribbon.Qat.Items.Contains(_item);
			}
			set
			{
				C1Ribbon ribbon = _item.Ribbon as C1Ribbon;
				if (ribbon == null)
				{
					return;
				}
				RibbonQatItemCollection coll = ribbon.Qat.Items;
				int i = coll.IndexOf(_item);

				if (value == true)
				{
					if (i < 0)
					{
						coll.Add(_item);
					}
				}
				else
				{
					if (i >= 0)
					{
						// Before removal, the ribbon's designer context, if any, is asked for
						// CreateItemRectangleForm on the entry; the entry is then detached,
						// removed and disposed.
						RibbonItem item = coll[i];

						IDesignerContext remover = ribbon.GetDesigner();
						if (remover != null)
						{
							remover.CreateItemRectangleForm(item);
						}

						item.DetachFromQat();
						coll.RemoveAt(i);
						item.Dispose();
					}
				}
			}
		}

		/// <summary>
		/// Same add and remove rules as ShowInQat, applied to Qat.MenuItems and without the
		/// designer-context call.
		/// </summary>
		public bool ShowInQatMenu
		{
			get
			{
				C1Ribbon ribbon = _item.Ribbon as C1Ribbon;
				return ribbon != null && ribbon.Qat.MenuItems.Contains(_item);
			}
			set
			{
				C1Ribbon ribbon = _item.Ribbon as C1Ribbon;
				if (ribbon == null)
				{
					return;
				}

				RibbonQatItemCollection coll = ribbon.Qat.MenuItems;
				int i = coll.IndexOf(_item);

				if (value == true)
				{
					if (i < 0)
					{
						coll.Add(_item);
					}
				}
				else
				{
					if (i >= 0)
					{
						RibbonItem item = coll[i];

						item.DetachFromQat();
						coll.RemoveAt(i);
						item.Dispose();
					}
				}
			}
		}
	}


}
