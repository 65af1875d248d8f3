using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;

namespace C1.Win.C1Ribbon
{
	/// <summary>
	/// The list behind the ribbon's tab, group and item collections. It sets the parent of what is
	/// added, sites it in the designer's container at design time, and lays the control out again.
	/// </summary>
	public abstract class RibbonCollectionBase : CollectionBase
	{
		private readonly RibbonElement _owner;
		private bool _suspended;
		private bool _updating;

		protected RibbonCollectionBase(RibbonElement owner)
		{
			_owner = owner;
		}

		protected RibbonElement OwnerElement
		{
			get { return _owner; }
		}

		/// <summary>
		/// Gets whether a collection editor is replacing the whole list.
		/// </summary>
		[Browsable(false)]
		public bool Updating
		{
			get { return _updating; }
		}

		public void SetUpdating(bool value)
		{
			_updating = value;
		}

		/// <summary>
		/// While suspended, a removed element keeps its parent, so it can be inserted again elsewhere
		/// without being detached in between.
		/// </summary>
		public void SetSuspended(bool value)
		{
			_suspended = value;
		}

		public int IndexOf(object element)
		{
			return InnerList.IndexOf(element);
		}

		public bool Contains(object element)
		{
			return IndexOf(element) >= 0;
		}

		public void Remove(object element)
		{
			int index = IndexOf(element);
			if (index >= 0)
				RemoveAt(index);
		}

		/// <summary>
		/// Gets a copy of the current elements.
		/// </summary>
		public ArrayList GetReferences()
		{
			return new ArrayList(InnerList);
		}

		/// <summary>
		/// Removes and disposes every element.
		/// </summary>
		public void ClearAndDispose()
		{
			ArrayList elements = GetReferences();
			Clear();
			foreach (IDisposable element in elements)
				element.Dispose();
		}

		protected override void OnValidate(object value)
		{
			base.OnValidate(value);
			if (!IsValidType(value))
				throw new ArgumentException(string.Format("{0} cannot hold {1}.", GetType().Name, value.GetType().Name));
		}

		protected abstract bool IsValidType(object value);

		protected override void OnInsertComplete(int index, object value)
		{
			RibbonComponent c = (RibbonComponent)value;
			c._parent = _owner;
			SiteAtDesignTime(c);
			Relayout();
		}

		protected override void OnRemoveComplete(int index, object value)
		{
			if (!_suspended)
				((RibbonComponent)value)._parent = null;
			Relayout();
		}

		protected override void OnClearComplete()
		{
			Relayout();
		}

		protected override void OnClear()
		{
			foreach (RibbonComponent c in InnerList)
				c._parent = null;
		}

		/// <summary>
		/// An element added to a control that is being designed joins the designer's container, so
		/// it can be selected and its code is generated.
		/// </summary>
		private void SiteAtDesignTime(RibbonComponent c)
		{
			RibbonHost host = _owner.Owner;
			if (c.Site == null && host != null && host.Site != null && host.Site.DesignMode)
			{
				IDesignerHost dh = (IDesignerHost)host.Site.GetService(typeof(IDesignerHost));
				if (dh != null && !dh.Loading)
					dh.Container.Add(c);
			}
		}

		private void Relayout()
		{
			RibbonHost host = _owner.Owner;
			if (host != null)
				host.UpdateLayout();
		}
	}

	public class RibbonTabCollection : RibbonCollectionBase
	{
		internal RibbonTabCollection(C1Ribbon owner) : base(owner)
		{
		}

		public C1Ribbon Owner
		{
			get { return (C1Ribbon)OwnerElement; }
		}

		public RibbonTab this[int index]
		{
			get { return (RibbonTab)List[index]; }
		}

		public int Add(RibbonTab tab)
		{
			return List.Add(tab);
		}

		public void Insert(int index, RibbonTab tab)
		{
			List.Insert(index, tab);
		}

		protected override bool IsValidType(object value)
		{
			return value is RibbonTab;
		}
	}

	public class RibbonGroupCollection : RibbonCollectionBase
	{
		internal RibbonGroupCollection(RibbonTab owner) : base(owner)
		{
		}

		public RibbonTab Owner
		{
			get { return (RibbonTab)OwnerElement; }
		}

		public RibbonGroup this[int index]
		{
			get { return (RibbonGroup)List[index]; }
		}

		public int Add(RibbonGroup group)
		{
			return List.Add(group);
		}

		public void Insert(int index, RibbonGroup group)
		{
			List.Insert(index, group);
		}

		protected override bool IsValidType(object value)
		{
			return value is RibbonGroup;
		}
	}

	/// <summary>
	/// A list of ribbon items.
	/// </summary>
	public class RibbonItemCollectionBase : RibbonCollectionBase
	{
		internal RibbonItemCollectionBase(RibbonElement owner) : base(owner)
		{
		}

		public RibbonItem this[int index]
		{
			get { return (RibbonItem)List[index]; }
		}

		public int Add(RibbonItem item)
		{
			return List.Add(item);
		}

		public void Insert(int index, RibbonItem item)
		{
			List.Insert(index, item);
		}

		/// <summary>
		/// Gets whether a template is being loaded into the list.
		/// </summary>
		[Browsable(false)]
		public bool CalledFromTemplateLoading { get; internal set; }

		/// <summary>
		/// Removes the Quick Access Toolbar entries that stand for an item leaving the list.
		/// </summary>
		public void RemoveItemFromQat(RibbonItem item)
		{
			C1Ribbon ribbon = OwnerElement.Owner as C1Ribbon;
			if (ribbon != null)
				RibbonQatHelper.RemoveReference(ribbon.Qat, item);
		}

		protected override bool IsValidType(object value)
		{
			return value is RibbonItem;
		}
	}

	public class RibbonItemCollection : RibbonItemCollectionBase
	{
		internal RibbonItemCollection(RibbonElement owner) : base(owner)
		{
		}

		public RibbonElement Owner
		{
			get { return OwnerElement; }
		}

		/// <summary>
		/// Gets the title of the collection editor: the list's owner and name.
		/// </summary>
		public string GetCollectionName()
		{
			C1StatusBar bar = OwnerElement as C1StatusBar;
			string list = bar == null ? "Items" : ReferenceEquals(bar.LeftPaneItems, this) ? "LeftPaneItems" : "RightPaneItems";
			return string.Format("{0}.{1}", OwnerElement, list);
		}

		/// <summary>
		/// Gets the kinds of items the list's owner can hold.
		/// </summary>
		public Type[] GetItemTypes()
		{
			System.Collections.Generic.List<Type> types = new System.Collections.Generic.List<Type>();
			foreach (Type t in typeof(RibbonItem).Assembly.GetTypes())
			{
				if (!t.IsSubclassOf(typeof(RibbonItem)) || t.IsAbstract && t != typeof(RibbonControlHost) || t.GetConstructor(Type.EmptyTypes) == null && t != typeof(RibbonControlHost) || t == typeof(RibbonQat) || t == typeof(RibbonApplicationMenu) || t == typeof(RibbonConfigToolBar) || t == typeof(RibbonQatGroupButton))
					continue;
				RibbonItem owner = OwnerElement as RibbonItem;
				if (owner != null && !owner.GetItemKind().CanHost(new RibbonItemKind(t)))
					continue;
				types.Add(t);
			}
			return types.ToArray();
		}
	}
}
