// Stand-in for the IDE designer framework (Microsoft.Windows.Design.Interaction): selection, context
// menus, task providers and parent adapters.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Microsoft.Windows.Design.Features;
using Microsoft.Windows.Design.Model;

namespace Microsoft.Windows.Design.Interaction
{
	/// <summary>The selected model items; the first is the primary selection.</summary>
	public class Selection : ContextItem
	{
		private readonly ModelItem[] _selectedObjects;

		public Selection()
			: this(new ModelItem[0])
		{
		}

		public Selection(params ModelItem[] selectedObjects)
		{
			_selectedObjects = selectedObjects.ToArray();
		}

		public ModelItem PrimarySelection
		{
			get { return _selectedObjects.FirstOrDefault(); }
		}

		public IEnumerable<ModelItem> SelectedObjects
		{
			get { return _selectedObjects; }
		}

		public int SelectionCount
		{
			get { return _selectedObjects.Length; }
		}

		public override Type ItemType
		{
			get { return typeof(Selection); }
		}
	}

	/// <summary>An entry of a context menu.</summary>
	public abstract class MenuBase
	{
		public string Name { get; set; }

		public string DisplayName { get; set; }
	}

	/// <summary>A command of a context menu; the host raises <see cref="Execute"/> when it is chosen.</summary>
	public class MenuAction : MenuBase
	{
		public MenuAction(string displayName)
		{
			DisplayName = displayName;
			Enabled = true;
			Visible = true;
		}

		public bool Checkable { get; set; }

		public bool Checked { get; set; }

		public bool Enabled { get; set; }

		public bool Visible { get; set; }

		public event EventHandler<MenuActionEventArgs> Execute;
	}

	/// <summary>A group of menu entries, shown inline or as a submenu.</summary>
	public class MenuGroup : MenuBase
	{
		private readonly ObservableCollection<MenuBase> _items = new ObservableCollection<MenuBase>();

		public MenuGroup(string groupName)
			: this(groupName, groupName)
		{
		}

		public MenuGroup(string groupName, string displayName)
		{
			Name = groupName;
			DisplayName = displayName;
		}

		public bool HasDropDown { get; set; }

		public ObservableCollection<MenuBase> Items
		{
			get { return _items; }
		}
	}

	/// <summary>The context of a menu command: the designer and its selection.</summary>
	public class MenuActionEventArgs : EventArgs
	{
		public MenuActionEventArgs(EditingContext context)
		{
			if (context == null) throw new ArgumentNullException("context");
			Context = context;
		}

		public EditingContext Context { get; private set; }

		public Selection Selection
		{
			get { return Context.Items.GetValue<Selection>(); }
		}
	}

	/// <summary>Adds entries to the context menu of the design surface.</summary>
	public abstract class ContextMenuProvider : FeatureProvider
	{
		private readonly ObservableCollection<MenuBase> _items = new ObservableCollection<MenuBase>();

		public ObservableCollection<MenuBase> Items
		{
			get { return _items; }
		}

		/// <summary>Raised by the host before the menu opens, so that entries can update their state.</summary>
		public event EventHandler<MenuActionEventArgs> UpdateItemStatus;
	}

	/// <summary>A context menu provider that is active while its type is the primary selection.</summary>
	public abstract class PrimarySelectionContextMenuProvider : ContextMenuProvider
	{
	}

	/// <summary>Adds tools and behaviour to the design surface while an item is selected.</summary>
	public abstract class TaskProvider : FeatureProvider
	{
		protected virtual void Activate(ModelItem item)
		{
		}

		protected virtual void Deactivate()
		{
		}
	}

	/// <summary>A task provider that is active while its type is the primary selection.</summary>
	public abstract class PrimarySelectionTaskProvider : TaskProvider
	{
	}

	/// <summary>Decides how children are placed into (and taken out of) an item of the type it is attached to.</summary>
	public abstract class ParentAdapter : FeatureProvider
	{
		/// <summary>Whether the parent can take a child of that type; true unless overridden.</summary>
		public virtual bool CanParent(ModelItem parent, Type childType)
		{
			return true;
		}

		/// <summary>The item that should take the child instead of the parent; the parent unless overridden.</summary>
		public virtual ModelItem RedirectParent(ModelItem parent, Type childType)
		{
			return parent;
		}

		public abstract void Parent(ModelItem newParent, ModelItem child);

		public abstract void RemoveParent(ModelItem currentParent, ModelItem newParent, ModelItem child);
	}
}
