using System;
using System.Drawing;

namespace C1.Web.iPhone.Design
{
    /// <summary>
    /// Contains information about an item and the node it represents, including text, image, and whether or not the item enables its own child items when selected.
    /// </summary>
    public class C1ItemInfo
    {
        /// <summary>
        /// For internal use.
        /// Item data
        /// </summary>
        private Object _itemType;
        /// <summary>
        /// For internal use.
        /// enableChildItems flag
        /// </summary>
        private Boolean _enableChildItems;
        /// <summary>
        /// For internal use.
        /// node image
        /// </summary>
        private Image _nodeImage;
        /// <summary>
        /// For internal use.
        /// context menu strip text
        /// </summary>
        private String _contextMenuStripText;
        /// <summary>
        /// For internal use.
        /// node text
        /// </summary>
        private String _nodeText;
        /// <summary>
        /// For internal use.
        /// visible flag
        /// </summary>
        private Boolean _visible;
        /// <summary>
        /// For internal use.
        /// default flag
        /// </summary>
        private Boolean _default;

        /// <summary>
        /// For internal use.
        /// Default Constructor
        /// </summary>
        public C1ItemInfo() { }

        /// <summary>
        /// For internal use.
        /// C1ItemInfo constructor
        /// </summary>
        /// <param name="itemType">object</param>
        /// <param name="childItems">enableChildItems</param>
        /// <param name="nodeImage">image</param>
        /// <param name="defaultNodeText">node text</param>
        /// <param name="contextNavigationListStripText">contextMenuStriptext</param>
        /// <param name="visible">visible</param>
        /// <param name="defaultItem">default</param>
        public C1ItemInfo(Object itemType, Boolean childItems, Image nodeImage,
            String defaultNodeText,String contextNavigationListStripText,
            Boolean visible, Boolean defaultItem)
        {
            // Stores every argument as given, with no null check or copy, so the image and item
            // object stay shared with the caller.
            _itemType = itemType;
            _enableChildItems = childItems;
            _nodeImage = nodeImage;
            _nodeText = defaultNodeText;
            _contextMenuStripText = contextNavigationListStripText;
            _visible = visible;
            _default = defaultItem;
        }

        /// <summary>
        /// Object, item data, complex data for the node.
        /// </summary>
        public Object ItemType
        {
            // Returned and replaced as is; the object is never inspected here, so any type may be
            // stored.
            get { return _itemType; }
            set { _itemType = value; }
        }

        /// <summary>
        /// Boolean. Indicates whether or not the item enables its own child items when selected.
        /// </summary>
        public bool EnableChildItems
        {
            // Plain flag with no side effects; anything that enables or disables child items must
            // read it itself.
            get { return _enableChildItems; }
            set { _enableChildItems = value; }
        }

        /// <summary>
        /// Image, alternate image to show for a node.
        /// </summary>
        public Image NodeImage
        {
            // May be null, since neither the constructor nor this setter checks it.
            get { return _nodeImage; }
            set { _nodeImage = value; }
        }

        /// <summary>
        /// Text for the node in TreeView.
        /// </summary>
        public String DefaultNodeText
        {
            // Backed by _nodeText, so the constructor's defaultNodeText argument is what this
            // returns until the setter replaces it.
            get { return _nodeText; }
            set { _nodeText = value; }
        }

        /// <summary>
        /// Text for showing in the context menu strip.
        /// </summary>
        public String ContextMenuStripText
        {
            // Set from the constructor's contextNavigationListStripText argument; the names differ
            // but they refer to the same value.
            get
            {
                return _contextMenuStripText;
            }
            set
            {
                _contextMenuStripText = value;
            }
        }

        /// <summary>
        /// Boolean, whether the item is visible or not
        /// </summary>
        public bool Visible
        {
            // Changing this raises no event, so any display built from it must be refreshed by
            // whoever sets it.
            get { return _visible; }
            set { _visible = value; }
        }

        /// <summary>
        /// Boolean, whether the item is the default item or not
        /// </summary>
        public bool Default
        {
            // Nothing here stops several items from being marked as default at once; this class
            // does not enforce a single default.
            get { return _default; }
            set { _default = value; }
        }
    }
}
