using System;
using System.Web.UI;
using System.Drawing.Design;
//

namespace C1.Web.iPhone.C1TabBarController
{
    /// <summary>
    /// Represent the Collection of <see cref="C1TabBarItem"/> objects.
    /// </summary>
    [System.ComponentModel.Editor("System.Windows.Forms.Design.CollectionEditor, System.Design", "System.Drawing.Design.UITypeEditor, System.Drawing")]
    public class C1TabBarItemCollection : C1TabBarItemCollectionBase
    {
        #region ctor
        /// <summary>
        /// Initializes a new instance of the <see cref="T:C1TabBarItemCollection"/> class.
        /// </summary>
        public C1TabBarItemCollection(C1TabBarController owner)
            : base(owner)
        {
        }
        #endregion
    }

    /// <summary>
    /// Default Collection editor at the designer time for TabBarItemCollection.
    /// </summary>
    public class C1TabCollectionEditor : System.ComponentModel.Design.CollectionEditor
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="type"></param>
        public C1TabCollectionEditor(Type type)
            : base(type)
        {
        }

        /// <summary>
        /// Child must be only one type, so does not need to support multiple selection
        /// </summary>
        /// <returns>
        /// False.
        /// </returns>
        protected override bool CanSelectMultipleInstances()
        {
            // With a single item type there is nothing to choose between, so multiple types are
            // not offered.
            return false;
        }

        /// <summary>
        /// Specify which type children can be.
        /// </summary>
        /// <returns>
        /// Shared TabBarItem type.
        /// </returns>
        protected override Type CreateCollectionItemType()
        {
            // One editor serves both segmented-button and tab-bar collections, so the item type
            // follows the collection being edited; any other collection gets C1TabBarItem.
            if (CollectionType.Equals(typeof(C1.Web.iPhone.C1SegmentedButtons.C1SegmentedButtonsCollection))) 
                return typeof(C1.Web.iPhone.C1SegmentedButtons.C1SegmentedButton);
            else if (CollectionType.Equals(typeof(C1TabBarItemCollection)))
                return typeof(C1.Web.iPhone.C1TabBarController.C1TabBarItem);
            else
                return typeof(C1TabBarItem);
        }
    }

}
