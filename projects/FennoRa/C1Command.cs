using System;
using System.Windows.Input;

namespace FennoRa
{
    /// <summary>
    /// A routed command of the controls: command bindings of the owner type or of the elements
    /// on the route run it.
    /// </summary>
    public class C1Command : RoutedUICommand
    {
        /// <summary>A command with no name, described by its subclass (C1ToolbarCommand).</summary>
        public C1Command()
        {
        }

        public C1Command(string name, Type ownerType)
            : base(name, name, ownerType)
        {
        }
    }

    /// <summary>
    /// A command that runs a delegate, when another delegate allows it (the delegates in the
    /// order execute, can execute).
    /// </summary>
    public class C1DelegateCommand : DelegateCommand
    {
        public C1DelegateCommand(Action<object> execute, Predicate<object> canExecute)
            : base(canExecute, execute)
        {
        }

        /// <summary>
        /// Tells the command's users to ask whether it can execute again.
        /// </summary>
        public void RaiseCanExecuteChanged()
        {
            OnCanExecuteChanged();
        }
    }
}
