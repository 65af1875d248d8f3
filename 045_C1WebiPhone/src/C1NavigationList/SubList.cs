/*
 * Renders one level of navigation items as a ul element and writes a hidden input after it that
 * holds that level's state as JSON. The constructor links the SubList to its owner, which is
 * either the navigation list itself or an item, and derives the control ID from the owner's Path.
 * Render adds the list's attributes, lets the base class write the ul and its children, and then
 * writes the state input. ItemsStateJsonSerializableObject supplies that JSON: it always carries
 * the owner's Items, and it carries the owner item only when load-on-demand is on.
 */
using System;
using System.ComponentModel;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web;

namespace C1.Web.iPhone.C1NavigationList
{
    /// <summary>
    /// Class, that represents level container (ul).
    /// </summary>
    [ToolboxItem(false)]
    public class SubList : WebControl, INamingContainer
    {
        #region ** fields

        private IC1NavigationListItemCollectionOwner _itemsOwner;
        private C1NavigationList _navList;
        
        #endregion

        #region ** constructors

        /// <summary>
        /// Constructor for SubList
        /// </summary>
        /// <param name="itemsOwner">items owner</param>
        /// <param name="navList">navigation list</param>
        public SubList(IC1NavigationListItemCollectionOwner itemsOwner, C1NavigationList navList) : base(HtmlTextWriterTag.Ul)
        {
            // Any owner that is not the navigation list is cast to C1NavigationListItem, so any
            // other IC1NavigationListItemCollectionOwner implementation makes this cast throw.
            if (itemsOwner is C1NavigationList)
            {
                ((C1NavigationList)itemsOwner)._levelContainer = this;
            }
            else
            {
                ((C1NavigationListItem)itemsOwner)._childContainer = this;
            }
            _itemsOwner = itemsOwner;
            _navList = navList;
            // For example, an owner Path of "2" gives the ID "LevelContainer_2". INamingContainer
            // then prefixes the IDs of child controls with this ID.
            ID = "LevelContainer_" + _itemsOwner.Path;
        }

        #endregion

        #region ** overriden

        /// <summary>
        /// Renders sublist's html
        /// </summary>
        /// <param name="writer">HtmlTextWriter instance</param>
        protected override void Render(HtmlTextWriter writer)
        {
            // in case of disabled javascript set "display:block"
            if (HttpContext.Current == null || Common.IsJavascriptDisabled)
                writer.AddStyleAttribute(HtmlTextWriterStyle.Display, "block");

            // Attributes added before base.Render go on the ul begin tag, including the display
            // style added just above.
            writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1List");
            base.Render(writer);

            // These attributes are added only after the ul has been written, so they apply to the
            // hidden input and not to the list. For example, ClientID "nav1" and path "2" give
            // "nav1_2_children_state". The id and the name are equal, so the value posts back
            // under that same key.
            string stateId = _navList.ClientID + "_" + _itemsOwner.Path + "_children_state";
            writer.AddAttribute(HtmlTextWriterAttribute.Id, stateId);
            writer.AddAttribute(HtmlTextWriterAttribute.Name, stateId);
            writer.AddAttribute(HtmlTextWriterAttribute.Type, "hidden");
			ItemsStateJsonSerializableObject stateObject = 
				new ItemsStateJsonSerializableObject(_itemsOwner, _navList);
            writer.AddAttribute(HtmlTextWriterAttribute.Value, 
                JsonHelper.ObjectToString(stateObject, _navList));
            writer.RenderBeginTag(HtmlTextWriterTag.Input);
            writer.RenderEndTag();
        }

        /// <summary>
        /// Renders children (wrapps them with li in case of validator)
        /// </summary>
        /// <param name="writer">HtmlTextWriter instance</param>
        protected override void RenderChildren(HtmlTextWriter writer)
        {
            // Validators are wrapped in an li so that the ul keeps only li children. All other
            // controls are rendered unchanged.
            for (int i = 0; i < Controls.Count; i++)
            {
                if (Controls[i] is BaseValidator)
                {
                    writer.AddAttribute(HtmlTextWriterAttribute.Class, "C1ListItem C1ValidatorContainer");
                    writer.RenderBeginTag(HtmlTextWriterTag.Li);
                    Controls[i].RenderControl(writer);
                    writer.RenderEndTag();
                }
                else
                {
                    Controls[i].RenderControl(writer);
                }
            }
        }

        #endregion
    }

    /// <summary>
    /// Utility class that transforms itemsOwner and navList to json string
    /// </summary>
    public class ItemsStateJsonSerializableObject
    {
        IC1NavigationListItemCollectionOwner _itemsOwner;
        C1NavigationList _navList;

        /// <summary>
        /// Constructor for ItemsStateJsonSerializableObject
        /// </summary>
        /// <param name="itemsOwner">items owner</param>
        /// <param name="navList">navigation list</param>
        public ItemsStateJsonSerializableObject(IC1NavigationListItemCollectionOwner itemsOwner, 
            C1NavigationList navList)
        {
            _itemsOwner = itemsOwner;
            _navList = navList;
        }

        /// <summary>
        /// Gets C1NavigationListItem object that is serialized as owner
        /// </summary>
        [Json(true)]
        public C1NavigationListItem OwnerStub
        {
            get
            {
                // If checking the conditions throws, the getter returns null, just as it does when
                // a condition fails.
                try
                {
                    // The checks run in order, so LoadOnDemand is read only when _navList is not
                    // null. The owner is returned only when it is an item, so a top-level list
                    // never has a stub.
                    if (
                        _navList != null && 
                        _navList.LoadOnDemand && 
                        _itemsOwner != null && 
                        _itemsOwner is C1NavigationListItem
                        )
                    {
                        return (C1NavigationListItem)_itemsOwner;
                    }
                }
                catch (Exception)
                {
                    return null;                
                }
                return null;
            }
        }

        /// <summary>
        /// Gets C1NavigationListItemCollection object that is serialized as Items
        /// </summary>
        [Json(true)]
        public C1NavigationListItemCollection Items
        {
            get
            {
                // If there is no owner, Items is null rather than an exception.
                if (_itemsOwner == null)
                {
                    return null;
                }
                return _itemsOwner.Items;
            }
        }
    }
}
