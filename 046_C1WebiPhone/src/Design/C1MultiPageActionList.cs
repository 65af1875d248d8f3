/*
 * Supplies the smart-tag panel of the multi-view designer. It offers one action that opens the
 * builder and four actions that move between pages. Each action calls the control or the designer
 * and then redraws the design surface. The item list is built on the first request and kept in
 * _actions, so later calls return the same collection.
 */
using System.Text;
using System.ComponentModel.Design;

namespace C1.Web.iPhone.Design
{
    /// <summary>
    /// For internal use. 
    /// C1MultiView Smart Tag
    /// </summary>
    internal class C1MultiPageActionList : BaseDesignerActionList
    {
        C1.Web.iPhone.C1MultiView.C1MultiView _multiPage;
        DesignerActionItemCollection _actions;
        /// <summary>
        /// Component is the control the designer is attached to. The as-cast leaves _multiPage null
        /// if the control is of another type.
        /// </summary>
        public C1MultiPageActionList( C1MultiViewDesigner designer)
            : base(designer)
        {
            _multiPage = Component as C1.Web.iPhone.C1MultiView.C1MultiView;
        }

        public void MoveFirst()
        {
            _multiPage.MoveFirst();
            // Redraws the designer surface so the newly selected view is the one shown; the other
            // three navigation actions follow the same pattern.
            Designer.UpdateDesignTimeHtml();
        }

        public void MovePrevious()
        {
            _multiPage.MovePrevious();
            Designer.UpdateDesignTimeHtml();
        }

        public void MoveNext()
        {
            _multiPage.MoveNext();
            Designer.UpdateDesignTimeHtml();
        }

        public void MoveLast()
        {
            _multiPage.MoveLast();
            Designer.UpdateDesignTimeHtml();
        }

        public void OpenBuilder()
        {
            C1MultiViewDesigner des = Designer as C1MultiViewDesigner;
            des.OpenBuilder();
        }

        /// <summary>
        /// Returns include method menu in the smart tag.
        /// </summary> 
        /// <returns>DesignerActionItemCollection</returns>
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            if (_actions == null)
            {
                _actions = new DesignerActionItemCollection();
                // Each method-name string must match a public method of this class, because the
                // designer action service invokes it by name. The final true also exposes the
                // builder as a designer verb.
                _actions.Add(new DesignerActionMethodItem(this, "OpenBuilder", C1Localizer.GetString("C1MultiView.SmartTag.C1MultiViewDesigner"),
                    "", C1Localizer.GetString("C1MultiView.SmartTag.OpenBuilderDescription"), true));

                _actions.Add(new DesignerActionMethodItem(this, "MoveFirst", C1Localizer.GetString("C1MultiView.SmartTag.Movetofirstpage"), "Navigation"));
                _actions.Add(new DesignerActionMethodItem(this, "MovePrevious", C1Localizer.GetString("C1MultiView.SmartTag.Movetopreviouspage"), "Navigation"));
                _actions.Add(new DesignerActionMethodItem(this, "MoveNext", C1Localizer.GetString("C1MultiView.SmartTag.Movetonextpage"), "Navigation"));
                _actions.Add(new DesignerActionMethodItem(this, "MoveLast", C1Localizer.GetString("C1MultiView.SmartTag.Movetolastpage"), "Navigation"));
                
                // add common items (auto format, edit items, etc)
                AddBaseSortedActionItems(_actions);
            }
            return _actions;
        }
    }
}
