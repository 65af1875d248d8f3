/*
 * Provides design-time support for the C1Button web control. The designer keeps the component it
 * is attached to and lets it be resized on the design surface. Its smart-tag action lists are
 * built once and cached: the base lists plus one C1ButtonActionList. That list shows ButtonType
 * and Text, and both are read and written by property name through the base class's GetValue and
 * SetProperty.
 */
namespace C1.Web.iPhone.Design
{
	using System.Web.UI.Design;
	using System.ComponentModel.Design;
	using System.Collections.Generic;
	using C1.Web.iPhone;
	using C1.Web.iPhone.C1Button;

	/// <summary>The designer for C1Button control.</summary>
	public class C1ButtonDesigner : ControlDesigner
	{
		private C1Button _owner;
        private DesignerActionListCollection _actions;

		// Allow changing resizing in designer.
		public override bool AllowResize { get { return true; } }

		public override void Initialize(System.ComponentModel.IComponent component)
		{
			base.Initialize (component);

			// The cast throws InvalidCastException if this designer is attached to any component
			// other than a C1Button.
			this._owner = (C1Button)component;
		}

		/// <summary>Gets designer <see cref="DesignerActionListCollection"/>.</summary>
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                // The collection is built lazily on first read and then reused, so
                // base.ActionLists is read only once for the life of the designer.
                if (null == _actions)
                {
                    _actions = new DesignerActionListCollection();
                    _actions.AddRange(base.ActionLists);
                    _actions.Add(new C1ButtonActionList(this));
                }

                return _actions;
            }
        }
	}

	#region C1ButtonActionList class

	internal class C1ButtonActionList : BaseDesignerActionList
	{
		private C1Button _button;
		private DesignerActionItemCollection _actions;

		public C1ButtonActionList(C1ButtonDesigner designer) : base(designer)
		{
			this._button = Component as C1Button;
		}

		/// <summary>Returns a collection of DesignerActionItem objects to create in the Designer Action list.</summary>
		/// <returns>DesignerActionItemCollection.</returns>
		public override DesignerActionItemCollection GetSortedActionItems() 
		{
			// The items are built once per action list, and the same collection is returned on
			// every later call.
			if (null != this._actions) return this._actions;

			this._actions = new DesignerActionItemCollection();
			this._actions.Add(new DesignerActionPropertyItem("ButtonType", LocalizationHelper.GetString2("C1Button.SmartTag.ButtonType"), "Properties"));
			this._actions.Add(new DesignerActionPropertyItem("Text", LocalizationHelper.GetString2("C1Button.SmartTag.Text"), "Text"));
			// The base items are appended after the two button entries, so ButtonType and Text
			// appear first.
			this.AddBaseSortedActionItems(this._actions);

			return this._actions;
		}

		// Properties

		/// <summary>ButtonType</summary>
		public C1ButtonType ButtonType
		{
			// The smart tag binds the item "ButtonType" to this property by its member name, so
			// the name here must match the string used in GetSortedActionItems.
			get {return (C1ButtonType) GetValue("ButtonType");}
			set {SetProperty("ButtonType", value);}
		}

		/// <summary>Text</summary>
		public string Text
		{
			get { return (string) GetValue("Text"); }
			set { SetProperty("Text", value); }
		}
	}
	#endregion C1ButtonActionList
}
