using System;
using System.Windows;
using System.Windows.Input;

namespace C1.Phone
{
    /// <summary>
    /// A routed command: it runs the <see cref="CommandBinding"/>s that
    /// <see cref="CommandManager"/> holds for the target element and for the elements above it.
    /// Without a target it acts on the element that has the keyboard focus.
    /// </summary>
    public class C1Command : ICommand
    {
        /// <summary>
        /// Creates a command, and registers its owner type so that "OwnerType.Name" names it.
        /// </summary>
        public C1Command(string name, Type ownerType)
        {
            if (name == null) throw new ArgumentNullException("name");
            if (ownerType == null) throw new ArgumentNullException("ownerType");
            Name = name;
            OwnerType = ownerType;
            CommandManager.RegisterType(ownerType);
        }

        /// <summary>
        /// Gets the name of the command.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Gets the type that declares the command.
        /// </summary>
        public Type OwnerType { get; private set; }

        /// <summary>
        /// Occurs when <see cref="CommandManager.InvalidateRequerySuggested"/> asks whether commands
        /// can execute again.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Whether a binding on the route from the focused element allows the command.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return CanExecute(parameter, Keyboard.FocusedElement as UIElement);
        }

        /// <summary>
        /// Runs the command on the focused element.
        /// </summary>
        public void Execute(object parameter)
        {
            var target = Keyboard.FocusedElement as UIElement;
            ExecuteImpl(parameter, target, target);
        }

        /// <summary>
        /// Runs the command on the target element.
        /// </summary>
        public void Execute(object parameter, UIElement target)
        {
            ExecuteImpl(parameter, target, target);
        }

        /// <summary>
        /// Whether a binding on the route from the target allows the command: the preview
        /// handlers are asked first, then the others.
        /// </summary>
        public bool CanExecute(object parameter, UIElement target)
        {
            if (target == null) return false;
            var args = new CanExecuteRoutedEventArgs(this, parameter) { EventName = "PreviewCanExecuteEvent", OriginalSource = target };
            CommandManager.Route(this, target, args, (binding, element) => binding.OnCanExecute(element, args));
            if (!args.Handled)
            {
                args.EventName = "CanExecuteEvent";
                CommandManager.Route(this, target, args, (binding, element) => binding.OnCanExecute(element, args));
            }
            return args.CanExecute;
        }

        /// <summary>
        /// Runs the first preview handler, else the first handler, on the route from the target
        /// that allows the command; returns whether one ran.
        /// </summary>
        internal bool ExecuteImpl(object parameter, UIElement target, object sender)
        {
            if (target == null) return false;
            var args = new ExecutedRoutedEventArgs(this, parameter) { EventName = "PreviewExecutedEvent", OriginalSource = sender };
            CommandManager.Route(this, target, args, (binding, element) => binding.OnExecuted(element, args));
            if (!args.Handled)
            {
                args.EventName = "ExecutedEvent";
                CommandManager.Route(this, target, args, (binding, element) => binding.OnExecuted(element, args));
            }
            return args.Handled;
        }

        /// <summary>
        /// The name that <see cref="CommandConverter"/> reads back: "OwnerType.Name".
        /// </summary>
        public override string ToString()
        {
            return OwnerType.Name + "." + Name;
        }
    }
}
