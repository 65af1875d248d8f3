using System.ComponentModel;
using System.ComponentModel.Design;

namespace C1.Win.C1Ribbon
{
	/// <summary>
	/// What the ribbon and status-bar designers offer to the runtime and to each other: the design
	/// services, the undoable property changes and the floaties kept for the selected elements.
	/// </summary>
	public interface IDesignerContext
	{
		bool Initialized();
		bool IsUndoing();
		IComponentChangeService ChangeService();
		IDesignerHost DesignerHost();
		ISelectionService SelectionService();
		bool ChangePropertyValue(Component component, PropertyDescriptor pd);
		void CommitPropertyValue(Component component, PropertyDescriptor pd);
		void CommitChanges();
		/// <summary>Called before an element leaves the surface, so the designer lets go of it.</summary>
		void CreateItemRectangleForm(object item);
		void CreateFloatieForm(RibbonGroup group);
		void CreateFloatieForm(RibbonTab tab);
		void ClearFloatieOwners();
		void CreateFloatieOwner(RibbonQat qat);
		void CreateFloatieOwner(RibbonConfigToolBar configToolBar);
		void CreateFloatieOwner(RibbonApplicationMenu appMenu);
		void InvertGroupFlags(bool isRightPane);
		void AddTabFloatieOwner(RibbonTab tab);
		void AddGroupFloatieOwner(RibbonGroup group);
		void AddItemFloatieOwner(RibbonItem item);
		void RemoveFloatieOwner(object element);
	}
}
