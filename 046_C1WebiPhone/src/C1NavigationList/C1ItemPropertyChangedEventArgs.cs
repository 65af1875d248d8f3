using System;

namespace C1.Web.iPhone.C1NavigationList
{
	/// <summary>
	/// Represents the event arguments of C1NavigationListItemPropertyChanged event.
	/// </summary>
	public class C1ItemPropertyChangedEventArgs : EventArgs
	{
        private readonly C1NavigationListItem _item;
        private readonly string _propertyName;
		/// <summary>
		/// Not readonly like the other two fields, but nothing in this class ever assigns it again
		/// after construction.
		/// </summary>
		private object _newValue;

		/// <summary>
		/// Creates a new C1ItemPropertyChangedEventArgs instance.
		/// </summary>
		public C1ItemPropertyChangedEventArgs(C1NavigationListItem item, string propertyName, object newValue)
		{
			_item = item;
			_propertyName = propertyName;
			// The new value is boxed as object, so handlers must cast it according to
			// PropertyName, for example bool for "Checked".
			_newValue = newValue;
		}
		
		/// <summary>
		/// Gets the C1NavigationListItem whose property value is changed.
		/// </summary>
        public C1NavigationListItem Item
        {
            get { return _item; }
        }

		/// <summary>
		/// Gets the name of the property whose value is changed.
		/// </summary>
        public string PropertyName
        {
            get { return _propertyName; }
        }

		/// <summary>
		/// Gets the new value of the property.
		/// </summary>
		public object NewValue
		{
            get { return _newValue; }
		}
	}
}
