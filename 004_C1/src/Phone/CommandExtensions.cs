using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace C1.Phone
{
    /// <summary>
    /// This class defines three attached properties: Command, CommandParameter, CommandTarget. The class also enables support for using ICommand
    /// bindings in UIElements that do not natively support commands.
    /// </summary>
    public class CommandExtensions
    {
        /// <summary>
        /// One map is shared by all elements. It holds commands and elements weakly, so attaching a
        /// command keeps neither alive.
        /// </summary>
        private static readonly CommandToElementsMap s_CommandToElementsMap = new CommandToElementsMap();

        /// <summary>
        /// Identifies the CommandProperty attached property.
        /// </summary>
        public static readonly DependencyProperty CommandProperty = DependencyProperty.RegisterAttached("Command", typeof(object),
            typeof(CommandExtensions), new PropertyMetadata(null, OnCommandChanged));

        /// <summary>
        /// Identifies the CommandParameter attached property.
        /// </summary>
        public static readonly DependencyProperty CommandParameterProperty = DependencyProperty.RegisterAttached("CommandParameter", typeof(object),
            typeof(CommandExtensions), new PropertyMetadata(null, OnCommandParameterChanged));

        /// <summary>
        /// Identifies the CommandTarget attached property.
        /// </summary>
        public static readonly DependencyProperty CommandTargetProperty = DependencyProperty.RegisterAttached("CommandTarget", typeof(UIElement),
            typeof(CommandExtensions), new PropertyMetadata(null, OnCommandTargetChanged));

        /// <summary>
        /// Gets the command associated with the element.
        /// </summary>
        /// <param name="element"></param>
        public static object GetCommand(FrameworkElement element)
        {
            return element.GetValue(CommandProperty);
        }

        /// <summary>
        /// Sets the command associated with the element.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="value"></param>
        public static void SetCommand(FrameworkElement element, object value)
        {
            // specialized support for string-based binding
            var cmd = TryResolveCommand(value);
            // Only a resolved ICommand or null reaches the property, and null clears it. An
            // unresolved name is queued instead, and the property keeps its previous value until
            // ResolveDeferredCommands finds the command.
            if (cmd != null || value == null)
            {
                element.SetValue(CommandProperty, cmd);
            }
            else
            {
                s_CommandToElementsMap.AddDeferredCommand(element, (string)value);
            }
        }

        /// <summary>
        /// CommandProperty property changed handler.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private static void OnCommandChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var element = obj as FrameworkElement;
            if (element == null) throw new ArgumentException("You must set the Command attached property on an element that derives from FrameworkElement.");

            var oldCommand = e.OldValue as ICommand;
            // The old command is detached first, so reassigning the property never leaves a button
            // with two Click handlers or the element listed under both commands.
            if (oldCommand != null)
            {
                s_CommandToElementsMap.RemoveElementFromMap(element, oldCommand);
                if (element is ButtonBase) ((ButtonBase)element).Click -= OnButtonBaseClick;
            }

            var command = e.NewValue as ICommand;
            if (command != null)
            {
                s_CommandToElementsMap.AddElementToMap(element, command);
                // Only ButtonBase elements get a Click handler and enabled-state updates. Other
                // elements are only recorded in the map.
                var button = element as ButtonBase;
                if (button != null)
                {
                    button.Click += OnButtonBaseClick;
                    // Sets IsEnabled at once from the command's current state rather than waiting
                    // for the next UpdateCanExecute.
                    UpdateButtonCanExecute(button, command);
                }
            }
        }

        #region ICommand parameters

        /// <summary>
        /// Gets the command parameter associated with the element.
        /// </summary>
        /// <param name="element"></param>
        public static object GetCommandParameter(FrameworkElement element)
        {
            return element.GetValue(CommandParameterProperty);
        }

        /// <summary>
        /// Sets the command parameter associated with the element.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="value"></param>
        public static void SetCommandParameter(FrameworkElement element, object value)
        {
            element.SetValue(CommandParameterProperty, value);
        }

        /// <summary>
        /// CommandParameterProperty property changed handler.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private static void OnCommandParameterChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var element = obj as FrameworkElement;
            if (element == null) throw new ArgumentException("You must set the CommandParameter attached property on an element that derives from FrameworkElement.");

            var command = GetCommand(element) as ICommand;
            if (command == null) return;

            var button = element as ButtonBase;
            // A new parameter can change CanExecute, so a button's enabled state is re-evaluated
            // with the new value.
            if (button != null) UpdateButtonCanExecute(button, command, e.NewValue, GetCommandTarget(button));
        }

        #endregion

        #region CommandTarget stuff

        /// <summary>
        /// Gets the command target associated with the element.
        /// </summary>
        /// <param name="element"></param>
        public static UIElement GetCommandTarget(FrameworkElement element)
        {
            return (UIElement)element.GetValue(CommandTargetProperty);
        }

        /// <summary>
        /// Sets the command target associated with the element.
        /// </summary>
        /// <param name="element"></param>
        /// <param name="value"></param>
        public static void SetCommandTarget(FrameworkElement element, UIElement value)
        {
            element.SetValue(CommandTargetProperty, value);
        }

        /// <summary>
        /// CommandTargetProperty property changed handler.
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="e"></param>
        private static void OnCommandTargetChanged(DependencyObject obj, DependencyPropertyChangedEventArgs e)
        {
            var element = obj as FrameworkElement;
            if (element == null) throw new ArgumentException("You must set the CommandTarget attached property on an element that derives from FrameworkElement.");

            var command = GetCommand(element) as ICommand;
            if (command == null) return;

            var button = element as ButtonBase;
            // The same applies to a new target, which only a C1Command takes into account.
            if (button != null) UpdateButtonCanExecute(button, command, GetCommandParameter(button), (UIElement)e.NewValue);
        }
        #endregion

        /// <summary>
        /// Resolves commands that were set as strings, in the hope that they have been defined since.
        /// </summary>
        internal static void ResolveDeferredCommands()
        {
            s_CommandToElementsMap.ResolveDeferredCommands();
        }

        /// <summary>
        /// Re-evaluates IsEnabled for every live button under every live command. Other elements
        /// are left alone.
        /// </summary>
        internal static void UpdateCanExecute()
        {
            foreach (var command in s_CommandToElementsMap.Commands)
            {
                var cmd = command;
                s_CommandToElementsMap.ForEachElement(cmd, element =>
                {
                    var button = element as ButtonBase;
                    if (button != null) UpdateButtonCanExecute(button, cmd);                    
                });
            }
        }

        /// <summary>
        /// Attempts to resolve the specified command to an object implementing ICommand. If resolution fails, null is
        /// returned.
        /// </summary>
        /// <param name="cmd"></param>
        internal static ICommand TryResolveCommand(object cmd)
        {
            // Commands pass through. Anything else goes through CommandConverter, whose unresolved
            // result is the input itself, so the cast yields null.
            if (cmd is ICommand) return (ICommand)cmd;
            var converter = new CommandConverter();
            return converter.ConvertFrom(null, CultureInfo.InvariantCulture, cmd) as ICommand;
        }

        #region ** implementation

        /// <summary>
        /// CanExecute is checked again at click time, because IsEnabled reflects only the last
        /// update.
        /// </summary>
        static void OnButtonBaseClick(object sender, RoutedEventArgs e)
        {
            var target = sender as ButtonBase;
            var command = GetCommand(target) as ICommand;
            var parameter = GetCommandParameter(target);

            var routedCommand = command as C1Command;
            if (routedCommand == null)
            {
                if (command != null && command.CanExecute(parameter))
                    command.Execute(parameter);
            }
            else
            {
                // When the ICommand is a RoutedCommand and no element is associated with the CommandTarget, use the element with which the ICommand is associated.
                var element = GetCommandTarget(target);
                if (element == null) element = target;

                // The button is passed as sender to ExecuteImpl even when another element is the
                // target.
                if (routedCommand.CanExecute(parameter, element))
                    routedCommand.ExecuteImpl(parameter, element, sender);
            }
        }

        static void UpdateButtonCanExecute(ButtonBase button, ICommand command)
        {
            UpdateButtonCanExecute(button, command, GetCommandParameter(button), GetCommandTarget(button));
        }

        static void UpdateButtonCanExecute(ButtonBase button, ICommand command, object parameter, UIElement commandTarget)
        {
            var routedCommand = command as C1Command;
            if (routedCommand == null)
            {
                // A plain ICommand sees only the parameter, and the target is ignored.
                button.IsEnabled = command.CanExecute(parameter);
            }
            else
            {
                // When the ICommand is a RoutedCommand and no element is associated with the CommandTarget, use the element with which the ICommand is associated.
                var element = commandTarget ?? button;
                button.IsEnabled = routedCommand.CanExecute(parameter, element);
            }
        }

        #endregion
    }
}
