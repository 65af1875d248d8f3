using C1.Web.iPhone.C1NavigationList;

namespace C1.Web.iPhone.C1NavigationList
{
    /// <summary>
    /// Event arguments for events.
    /// </summary>
    public sealed class C1NavigationListBaseEventArgs : System.Web.UI.WebControls.CommandEventArgs
    {
        private object _commandSource;
        private C1NavigationListItem _item;

        /// <summary>
        /// Initializes a new instance of the <see cref="C1NavigationListBaseEventArgs"/> class.
        /// </summary>
        /// <param name="item">The C1NavigationListItem whose event has been raised.</param>
        public C1NavigationListBaseEventArgs(C1NavigationListItem item)
            : this(item, item, new System.Web.UI.WebControls.CommandEventArgs(item.CommandName, item.CommandArgument))
        {
            // Sets the same value the chained constructor already stored, the item itself.
            _commandSource = item;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1NavigationListBaseEventArgs"/> class.
        /// </summary>
        /// <param name="item">The C1NavigationListItem whose event has been raised.</param>
        /// <param name="commandSource">The source of the command.</param>
        /// <param name="originalArgs">The original event args</param>
        public C1NavigationListBaseEventArgs(C1NavigationListItem item, object commandSource, System.Web.UI.WebControls.CommandEventArgs originalArgs)
            : base(originalArgs)
        {
            _item = item;
            // May differ from the item when the three-argument constructor is called directly.
            _commandSource = commandSource;
        }

        /// <summary>
        /// Gets the source of the command.
        /// </summary>
        public object CommandSource
        {
            get { return _commandSource; }
        }

        /// <summary>
        /// Gets the C1NavigationListItem whose event has been raised.
        /// </summary>
        public C1NavigationListItem Item
        {
            get { return _item; }
        }
    }
}
