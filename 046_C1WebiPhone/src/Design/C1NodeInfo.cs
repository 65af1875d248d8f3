namespace C1.Web.iPhone.Design
{
    /// <summary>
    /// Node Info class.
    /// </summary>
    public class C1NodeInfo
    {
        /// <summary>
        /// For internal use.
        /// C1Item info
        /// </summary>
        private C1ItemInfo _itemInfo = null;
        /// <summary>
        /// For internal use.
        /// object element
        /// </summary>
        private object _element = null;
        /// <summary>
        /// For internal use.
        /// node text
        /// </summary>
        private string _nodeText;

        /// <summary>
        /// For internal use.
        /// Default Constructor
        /// </summary>
        public C1NodeInfo(){}

        /// <summary>
        /// For internal use.
        /// Constructor
        /// </summary>
        /// <param name="element">object</param>
        /// <param name="itemInfo">itemInfo</param>
        /// <param name="nodeText">nodeText</param>
        public C1NodeInfo(object element,C1ItemInfo itemInfo,string nodeText)
        {
            // Stores the arguments as given; any of them may be null, and the parameterless
            // constructor leaves all three null.
            _element = element;
            _itemInfo = itemInfo;
            _nodeText = nodeText;
        }

        /// <summary>
        /// ItemInfo.
        /// </summary>
        public C1ItemInfo ItemInfo
        {
            // Holds the item description shared with other nodes; changes to it are seen by every
            // node that refers to the same instance.
            get { return _itemInfo; }
            set { _itemInfo = value; }
        }
        /// <summary>
        /// child object element.
        /// </summary>
        public object Element
        {
            // The element is kept as a plain object, so callers must cast it to the type they
            // expect.
            get { return _element; }
            set { _element = value; }
        }
        /// <summary>
        /// node text
        /// </summary>
        public string NodeText
        {
            // Kept separately from ItemInfo.DefaultNodeText, so a node can carry text that differs
            // from its item's default.
            get { return _nodeText; }
            set { _nodeText = value; }
        }
    }
}
