using System;
using System.Windows.Controls;
using System.Reflection;

namespace FennoRa.Extended
{
    #region CategoryContainer EventArgs
    /// <summary>
    /// Holds data for the <see cref="C1CategorizedPropertyGrid.CategoryContainerExpanded"/> event.
    /// </summary>
    public class CategoryContainerChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="CategoryContainerChangedEventArgs"/> class.
        /// </summary>
        /// <param name="categoryContainer">Represent a CategoryContainer which is related to the event.</param>
        public CategoryContainerChangedEventArgs(C1Expander categoryContainer)
        {
            // Stored as given, so a null container is accepted and passed on to handlers
            // unchanged.
            CategoryContainer = categoryContainer;
        }

        /// <summary>
        /// Gets the CategoryContainer to which the event occured.
        /// </summary>
        public C1Expander CategoryContainer
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Holds data for events related to a <see cref="PropertyBox"/>.
    /// </summary>
    public class PropertyBoxChangedEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyBoxChangedEventArgs"/> class.
        /// </summary>
        /// <param name="propertyBox">Represent a PropertyBox which is related to the event.</param>
        public PropertyBoxChangedEventArgs(PropertyBox propertyBox)
        {
            this.PropertyBox = propertyBox;
        }

        /// <summary>
        /// Gets the PropertyBox to which the event occured.
        /// </summary>
        public PropertyBox PropertyBox
        {
            get;
            private set;
        }
    }

    /// <summary>
    /// Holds data for events raised before a <see cref="PropertyBox"/> changes.
    /// </summary>
    public class ChangingPropertyBoxEventArgs : PropertyBoxChangedEventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ChangingPropertyBoxEventArgs"/> class.
        /// </summary>
        /// <param name="property">Represent the property which is related to the event.</param>
        /// <param name="propertyBox">Represent a PropertyBox which is related to the event.</param>
        public ChangingPropertyBoxEventArgs(PropertyInfo property, PropertyBox propertyBox)
            :base(propertyBox)
        {
            // Cancel starts false; a handler sets it to true to stop the change, and the raiser
            // reads it back after the event returns.
            Property = property;
        }

        /// <summary>
        /// Gets the property to which the event occured.
        /// </summary>
        public PropertyInfo Property
        {
            get;
            private set;
        }

        /// <summary>
        /// Cancel editing
        /// </summary>
        public bool Cancel
        {
            // Settable by any handler, so the last handler to run decides the final value.
            get;
            set;
        }
    }
    #endregion
}
