using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using GestureEventArgs = C1.Phone.C1TappedEventArgs;

namespace C1.Phone
{
    /// <summary>
    /// Provides service for C1ContextMenu.
    /// </summary>
	public static class C1ContextMenuService
    {
        /// <summary>
        /// Gets the context menu.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns></returns>
        public static C1ContextMenu GetContextMenu(DependencyObject element)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            return (C1ContextMenu)element.GetValue(ContextMenuProperty);
        }
        /// <summary>
        /// Sets the context menu.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <param name="value">The context menu.</param>
        public static void SetContextMenu(DependencyObject element, C1ContextMenu value)
        {
            if (element == null)
            {
                throw new ArgumentNullException("element");
            }
            element.SetValue(ContextMenuProperty, value);
        }
        /// <summary>
        /// Called whenever the value of <see cref="ContextMenuProperty"/> changes.
        /// </summary>
        /// <param name="d">The <see cref="DependencyObject"/> on which the property has changed value.</param>
        /// <param name="e">Event data that is issued by any event that tracks changes to the effective value of this property.</param>
        private static void OnContextMenuPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The cast throws for a DependencyObject that is not a UIElement, since only
            // UIElements raise Hold.
            var owner = (UIElement)d;
            var menu = e.NewValue as C1ContextMenu;
            // Detach before attaching so replacing one menu with another leaves a single Hold
            // handler on the owner.
            if (e.OldValue != null)
            {
                UnregisterContextMenu(owner);
            }
            if (menu != null)
            {
                RegisterContextMenu(owner, menu);
            }
        }

        /// <summary>
        /// Registers the context menu.
        /// </summary>
        /// <param name="owner">The owner.</param>
        /// <param name="menu">The menu.</param>
        private static void RegisterContextMenu(UIElement owner, C1ContextMenu menu)
        {
            // The handler is static and shared by every owner; the menu is found again at hold
            // time through the hidden attached property, so no per-owner closure is kept.
            owner.Gestures().Holding += OnHold;
            owner.SetValue(ContextMenuObjectProperty, menu);
        }

        /// <summary>
        /// Called when [hold].
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="e">The instance containing the event data.</param>
        private static void OnHold(object sender, GestureEventArgs e)
        {
            var owner = (FrameworkElement)sender;
            // A hold on an element that is detached or not yet in the visual tree is ignored, so
            // the menu never opens relative to an element that has no on-screen position.
            if (owner != null && VisualTreeHelper.GetParent(owner) != null && PlatformIndependent.IsInVisualTree(owner))
            {
                var menu = owner.GetValue(ContextMenuObjectProperty) as C1ContextMenu;
                if (menu != null)
                {
                    // The position is relative to the owner, so the menu opens at the touch point;
                    // with no event data it falls back to the owner's top-left corner (0,0).
                    var position = e != null? e.GetPosition(owner) : new Point();
                    menu.Show(owner, position);
                }
            }
        }

        /// <summary>
        /// Unregisters the context menu.
        /// </summary>
        /// <param name="owner">The owner.</param>
        private static void UnregisterContextMenu(UIElement owner)
        {
            // Removing the handler only when a menu object was recorded keeps this balanced with
            // RegisterContextMenu. The recorded menu is not cleared here, so setting the property
            // to null still leaves it stored.
            if (owner.GetValue(ContextMenuObjectProperty) != null)
            {
                owner.Gestures().Holding -= OnHold;
            }
        }
        /// <summary>
        /// Identifies the ContextMenu attached property.
        /// </summary>
        /// <returns>
        /// The identifier for the ContextMenu attached property.
        /// </returns>
		public static readonly DependencyProperty ContextMenuProperty = DependencyProperty.RegisterAttached("ContextMenu", typeof(C1ContextMenu), typeof(C1ContextMenuService), new PropertyMetadata(new PropertyChangedCallback(OnContextMenuPropertyChanged)));
        /// <summary>
        /// Identifies the <see cref="C1ContextMenu"/> object attached property.
        /// </summary>
        /// <returns>
        /// The identifier for the <see cref="C1ContextMenu"/> object attached property.
        /// </returns>
		internal static readonly DependencyProperty ContextMenuObjectProperty = DependencyProperty.RegisterAttached("ContextMenuObject", typeof(C1ContextMenu), typeof(C1ContextMenuService), null);
    }
}
