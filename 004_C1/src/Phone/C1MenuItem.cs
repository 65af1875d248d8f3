/*
 * A menu entry that shows a header, can hold child items and can run an optional command. A tap
 * arrives through the Gestures().Tapped event hooked in the constructor. It is reported to the
 * owning C1ContextMenu when ParentMenu is set, and then Command runs with CommandParameter if
 * CanExecute allows it. Setting Command or CommandParameter re-evaluates IsEnabled. The item also
 * listens to the current command's CanExecuteChanged, so its enabled state keeps following the
 * command.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using Microsoft.Phone.Shell;
using GestureEventArgs = C1.Phone.C1TappedEventArgs;

namespace C1.Phone
{
    public class C1MenuItem : ItemsControl
    {
        /// <summary>
        /// Identifies the <c>Header</c> dependency property.
        /// </summary>
        public static readonly DependencyProperty HeaderProperty =
            DependencyProperty.Register("Header",
                typeof(object),
                typeof(C1MenuItem),
                null);

        /// <summary>
        /// Identifies the <c>HeaderTemplate</c> dependency property. 
        /// </summary>
        public static readonly DependencyProperty HeaderTemplateProperty =
            DependencyProperty.Register("HeaderTemplate",
                typeof(DataTemplate),
                typeof(C1MenuItem),
                null);

        /// <summary>
        /// Identifies the <c>Command</c> dependency property. 
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.Register(
             "Command", typeof(ICommand), typeof(C1MenuItem), new PropertyMetadata(OnCommandPropertyChanged));

        /// <summary>
        /// This value is passed to both CanExecute and Execute. Changing it triggers a fresh
        /// CanExecute check through OnCommandParameterChanged, so IsEnabled stays in line with the
        /// new parameter.
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.Register(
             "CommandParameter", typeof(object), typeof(C1MenuItem), new PropertyMetadata(OnCommandParameterPropertyChanged));

        #region Constructor

        public C1MenuItem()
            : base()
        {
            this.DefaultStyleKey = typeof(C1MenuItem);
            // Taps are routed to the virtual OnTap, so a subclass can override it to change what a
            // tap does.
            this.Gestures().Tapped += (s, e) => OnTap(e);
        }

        #endregion

        #region Tapped event handler

        /// <summary>
        /// Called before the <c>Tap</c> event occurs.
        /// </summary>
        /// <param name="e">Event data for the event.</param>
        protected virtual void OnTap(GestureEventArgs e)
        {
            // The parent menu is told first, so it sees the tap even when no command is set or
            // CanExecute returns false.
            if (ParentMenu != null)
            {
                ParentMenu.ChildMenuItemTapped(this, e);
            }

            // CanExecute is asked again at tap time with the current parameter, rather than
            // relying only on IsEnabled.
            if (Command != null && Command.CanExecute(CommandParameter))
            {
                Command.Execute(CommandParameter);
            }
        }

        #endregion

        #region Header 

        /// <summary>
        /// Gets or sets the header. This property stores the content to display in the tab strip panel. 
        /// </summary>
        public object Header
        {
            get { return GetValue(HeaderProperty); }
            set { SetValue(HeaderProperty, value); }
        }

        /// <summary>
        /// Gets or sets the data template used to display the content for the header area. This is a dependency property.
        /// </summary>
        public DataTemplate HeaderTemplate
        {
            get { return GetValue(HeaderTemplateProperty) as DataTemplate; }
            set { SetValue(HeaderTemplateProperty, value); }
        }

        #endregion

        #region Command

        public ICommand Command
        {
            get { return (ICommand)GetValue(CommandProperty); }
            set { SetValue(CommandProperty, value); }
        }

        public object CommandParameter
        {
            get { return GetValue(CommandParameterProperty); }
            set { SetValue(CommandParameterProperty, value); }
        }

        /// <summary>
        /// When null, a tap only runs the command. Only code in this assembly can set it.
        /// </summary>
        internal C1ContextMenu ParentMenu
        {
            get;
            set;
        }

        private static void OnCommandPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The callbacks are registered for C1MenuItem, so d is expected to be a C1MenuItem
            // here.
            C1MenuItem owner = d as C1MenuItem;
            ICommand oldCommand = (ICommand)e.OldValue;
            owner.OnCommandChanged(oldCommand);
        }

        private static void OnCommandParameterPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            C1MenuItem owner = d as C1MenuItem;
            System.Object oldValue = e.OldValue;
            owner.OnCommandParameterChanged(oldValue);
        }

        private void OnCommandParameterChanged(System.Object oldValue)
        {
            this.RefreshCommandCanExecute(this, EventArgs.Empty);
        }

        private void OnCommandChanged(ICommand oldValue)
        {
            // The old command is unhooked before the new one is hooked, so only the current
            // command's CanExecuteChanged can change IsEnabled.
            if (oldValue != null)
            {
                oldValue.CanExecuteChanged -= new EventHandler(this.RefreshCommandCanExecute);
            }
            if (Command != null)
            {
                Command.CanExecuteChanged += new EventHandler(this.RefreshCommandCanExecute);
            }
            this.RefreshCommandCanExecute(this, System.EventArgs.Empty);
        }

        private void RefreshCommandCanExecute(object sender, EventArgs e)
        {
            // With no command the item is enabled. Otherwise IsEnabled follows
            // CanExecute(CommandParameter): for example, a command whose CanExecute returns false
            // for null keeps the item disabled until a parameter is set.
            this.IsEnabled = this.Command == null || this.Command.CanExecute(this.CommandParameter);
        }

        #endregion
    }
}
