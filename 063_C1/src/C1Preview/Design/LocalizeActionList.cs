using System;
using System.ComponentModel.Design;
using C1.C1Preview.Design.Localization;
using System.Windows.Forms;
using System.ComponentModel;
using C1.Util.Localization;
using System.Resources;

namespace C1.C1Preview.Design
{
    /// <summary>
    /// Represents the localize customization UI.
    /// </summary>
    public class LocalizeActionList : DesignerActionList
    {
        /// <summary>
        /// The designer that the smart-tag action opens the strings dialog for.
        /// </summary>
        ComponentDesigner _tempDesigner;

        /// <summary>
        /// Constructor of class <see cref="LocalizeActionList"/>.
        /// </summary>
        /// <param name="component">The component the custom UI is for.</param>
        /// <param name="designer">The component's <see cref="ComponentDesigner"/>.</param>
        public LocalizeActionList(IComponent component, ComponentDesigner designer)
            : base(component)
        {
            this._tempDesigner = designer;
        }

        #region DesignerActionList composition

        /// <summary>
        /// Gets a collection of System.ComponentModel.Design.DesignerActionItem objects
        /// contained in the list.
        /// </summary>
        /// <returns>
        /// A System.ComponentModel.Design.DesignerActionItemCollection that contains
        /// System.ComponentModel.Design.DesignerActionItem objects.
        /// </returns>
        public override DesignerActionItemCollection GetSortedActionItems()
        {
            DesignerActionItemCollection result = new DesignerActionItemCollection();
            // The member name "Localize" must match the public method below, because the action
            // item calls it by name. The final true also lists the action in the property grid's
            // verb panel.
            result.Add(new DesignerActionMethodItem(this, "Localize", DesignLocalizationStrings.Localizer.DesignActionCaption, true));
            return result;
        }

        /// <summary>
        /// A method which the smart tag uses to bring up the Localize String Dialog.
        /// </summary>
        public void Localize()
        {
            StringsDesigner.DoOpenDesigner(_tempDesigner);
        }

        /// <summary>
        /// A static method which UI designer cab use to show the localize string dialog.
        /// </summary>
        public static void Localize(ComponentDesigner designer)
        {
            StringsDesigner.DoOpenDesigner(designer);
        }
        #endregion
    }
}
