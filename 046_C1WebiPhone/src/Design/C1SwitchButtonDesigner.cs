/*
 * Supplies design-time behaviour for the switch button: it cannot be resized, it renders through a
 * preview control, and it adds a smart-tag action list after the base lists. The nested action
 * list exposes Checked, which reads and writes the component through its property descriptor, and
 * a read-only VisualStyle with a custom editor. Its action items are built once and cached.
 */
using System.Web.UI.Design;
using System.ComponentModel.Design;
using System.ComponentModel;
using C1.Web.iPhone.Design.UITypeEditors;
using System.Drawing.Design;

namespace C1.Web.iPhone.Design
{
    [System.Web.UI.Design.SupportsPreviewControl(true)]
    public class C1SwitchButtonDesigner : ControlDesigner
    {
        internal class C1SwitchButtonDesignerActionList : BaseDesignerActionList
        {
            #region Members
            /// <summary>
            /// Built on the first GetSortedActionItems call; later calls return the same
            /// collection.
            /// </summary>
            DesignerActionItemCollection _actions;
            
            System.Web.UI.Design.ControlDesigner _designer;
            IComponent _component;
            #endregion

            public C1SwitchButtonDesignerActionList(ControlDesigner designer, IComponent component)
                : base(designer)
            {
                _designer = designer;
                _component = component;
            }

            #region SmartTag Actions

            public override DesignerActionItemCollection GetSortedActionItems()
            {
                if (_actions == null)
                {
                    _actions = new DesignerActionItemCollection();

                    // DesignerActionPropertyItem binds by name, so "Checked" must match the
                    // Checked property of this class.
                    _actions.Add(new DesignerActionPropertyItem("Checked", C1Localizer.GetString("C1SwitchButton.SmartTag.Checked")));

                    // The base items are added after Checked, so Checked appears first on the
                    // smart tag.
                    AddBaseSortedActionItems(_actions);
                }
                return _actions;
            }

            public bool Checked
            {
                get
                {
                    // The value is unboxed to bool, so the component's Checked property must hold
                    // a bool.
                    return (bool)TypeDescriptor.GetProperties(_component)["Checked"].GetValue(_component);
                }
                set
                {
                    TypeDescriptor.GetProperties(_component)["Checked"].SetValue(_component, value);
                }
            }

            [Editor(typeof(C1VisualStyleUITypeEditor), typeof(UITypeEditor))]
            public virtual string VisualStyle
            {
                // Reads through the designer's Component cast to IC1ThemeSupport, not through the
                // stored _component.
                get { return ((IC1ThemeSupport)Component).VisualStyle; }
            }
            #endregion
        }

        public C1SwitchButtonDesigner() 
        {
        }

        /// <summary>
        /// Gets a value indicating whether a control can be resized in a designer.
        /// </summary>
        public override bool AllowResize
        {
            get { return false; }
        }

        protected override bool UsePreviewControl
        {
            get { return true; }
        }

        /// <summary>
        /// Return a list of all actions that you want to show on smart tag.
        /// </summary>
        /// <returns>ActionList</returns>
        public override DesignerActionListCollection ActionLists
        {
            get
            {
                DesignerActionListCollection items = new DesignerActionListCollection();
                // The base designer's lists come first, followed by this control's list.
                items.AddRange(base.ActionLists);
                items.Add(new C1SwitchButtonDesignerActionList(this, Component));

                return items;
            }
        }
    }    
}
