using System;


namespace C1.Web.iPhone.C1NavigationList
{
    /// <summary>
    /// Event arguments for the ItemPropertyChanged event of the <see cref="C1.Web.iPhone.C1NavigationList"/> control.
    /// </summary>
    public class C1ItemPropertyChangedEventArgs : EventArgs
    {
        private readonly C1NavigationListItem _item;
        private readonly string _propertyName;
		/// <summary>
		/// Unlike the other fields this one is not readonly, but nothing here assigns it after the
		/// constructor.
		/// </summary>
		private object _newValue;

	    /// <summary>
		/// Event arguments for the ItemPropertyChanged event of the <see cref="C1.Web.iPhone.C1NavigationList"/> control.
        /// </summary>
        /// <param name="item">The <see cref="C1NavigationListItem "/> object of which the property has been changed.</param>
        /// <param name="propertyName">Specify the name of the property that has been changed.</param>
        /// <param name="newValue">Specify the <b>new</b> value of the property that has been changed.</param>
        public C1ItemPropertyChangedEventArgs(C1NavigationListItem item, string propertyName, object newValue)
        {
            _item = item;
            _propertyName = propertyName;
            // Boxed value as passed by the setter, such as a bool for "Checked"; readers must cast
            // to the property's type.
            _newValue = newValue;
        }

        /// <summary>
        /// Gets the C1NavigationListItem object of which the property has been changed.
        /// </summary>
        public C1NavigationListItem Item
        {
            get 
            { 
                return _item; 
            }
        }

        /// <summary>
        /// Gets the name of the property that has been changed.
        /// </summary>
        public string PropertyName
        {
            get 
            { 
                return _propertyName; 
            }
        }

        /// <summary>
        /// Gets the new value of the property that has been changed.
        /// </summary>
        public object NewValue
        {
            get
            {
				return _newValue; 
            }
        }

	}
}
