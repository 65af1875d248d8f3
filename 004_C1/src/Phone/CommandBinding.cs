using System;
using System.Windows.Input;

namespace C1.Phone
{
    /// <summary>
    /// Represents a binding of a command to the corresponding event handlers.
    /// </summary>
    public class CommandBinding
    {
        #region Events

        /// <summary>
        /// Raised when checking if the command can execute or not.
        /// </summary>
        public event CanExecuteRoutedEventHandler CanExecute
        {
            add { _cerh += value; }
            remove { _cerh -= value; }
        }

        /// <summary>
        /// Raised when command is executed.
        /// </summary>
        public event ExecutedRoutedEventHandler Executed
        {
            add { _erh += value; }
            remove { _erh -= value; }
        }

        /// <summary>
        /// Raised when command is checked for execution at tunnel phase.
        /// </summary>
        public event CanExecuteRoutedEventHandler PreviewCanExecute
        {
            add { _pcer += value; }
            remove { _pcer -= value; }
        }

        /// <summary>
        /// Raised when command is executed at tunnel phase.
        /// </summary>
        public event ExecutedRoutedEventHandler PreviewExecuted
        {
            add { _per += value; }
            remove { _per -= value; }
        }

        #endregion

        #region fields

        private ICommand _command;
        private CanExecuteRoutedEventHandler _cerh;
        private ExecutedRoutedEventHandler _erh;
        private CanExecuteRoutedEventHandler _pcer;
        private ExecutedRoutedEventHandler _per;

        #endregion

        #region ** ctor

        /// <summary>
        /// Initializes a new instance of the <see cref="CommandBinding"/> class.
        /// </summary>
        public CommandBinding()
        {
        }

        /// <summary>
        /// Creates a command binding for a specified command and event handlers.
        /// </summary>
        /// <param name="command">
        /// Command for the binding.
        /// </param>
        public CommandBinding(ICommand command)
            : this(command, null, null)
        {
        }

        /// <summary>
        /// Creates a command binding for a specified command and event handlers.
        /// </summary>
        /// <param name="command">
        /// Command for the binding.
        /// </param>
        /// <param name="executed">
        /// Executed event handler.
        /// </param>
        public CommandBinding(ICommand command, ExecutedRoutedEventHandler executed)
            : this(command, executed, null)
        {
        }

        /// <summary>
        /// Creates a command binding for a specified command and event handlers.
        /// </summary>
        /// <param name="command">
        /// Command for the binding.
        /// </param>
        /// <param name="executed">
        /// Executed event handler.
        /// </param>
        /// <param name="canExecute">
        /// CanExecute event handler.
        /// </param>
        public CommandBinding(ICommand command, ExecutedRoutedEventHandler executed, CanExecuteRoutedEventHandler canExecute)
        {
            // Every constructor that takes a command rejects null, and so does the Command setter.
            // Only the parameterless constructor leaves the command null until Command is set.
            if (command == null) throw new ArgumentNullException("command");

            _command = command;

            if (executed != null) _erh += executed;
            if (canExecute != null) _cerh += canExecute;
        }
        #endregion

        #region ** options

        /// <summary>
        /// Gets or sets the command associated with this binding.
        /// </summary>
        public ICommand Command
        {
            get { return _command; }
            set
            {
                if (value == null) throw new ArgumentNullException("value");
                _command = value;
            }
        }

        #endregion

        #region ** implementation

        /// <summary>
        /// The event name is always the bubbling one, so both Executed and PreviewExecuted are
        /// gated by the CanExecute handler, never by PreviewCanExecute.
        /// </summary>
        private bool CheckCanExecute(object sender, ExecutedRoutedEventArgs e)
        {
            // Build CanExecute arguments from the executed arguments.
            var ceArgs = new CanExecuteRoutedEventArgs(e.Command, e.Parameter) { EventName = "CanExecuteEvent", OriginalSource = sender };
            OnCanExecute(sender, ceArgs);
            return ceArgs.CanExecute;
        }

        /// <summary>
        /// Does nothing once the arguments are handled, so the first binding to answer wins.
        /// </summary>
        internal void OnCanExecute(object sender, CanExecuteRoutedEventArgs e)
        {
            if (!e.Handled)
            {
                // Any event name other than "CanExecuteEvent" is treated as the preview phase.
                if (e.EventName == "CanExecuteEvent")
                {
                    if (_cerh == null)
                    {
                        // We do have an Execute handler, but no CanExecute handler, so the command will execute.
                        if (!e.CanExecute && _erh != null)
                        {
                            // Assume the existence of an executed handler implies that the command can/should be executed.
                            e.CanExecute = true;
                            e.Handled = true;
                        }
                    }
                    else
                    {
                        _cerh(sender, e);
                        // Handled is set only on a positive answer, so a false result leaves the
                        // arguments open for another binding to answer.
                        if (e.CanExecute) e.Handled = true;
                    }
                }
                else if (_pcer != null)
                {
                    _pcer(sender, e);
                    if (e.CanExecute) e.Handled = true;
                }
            }
        }

        internal void OnExecuted(object sender, ExecutedRoutedEventArgs e)
        {
            // Give previewexecute eventhandler the possibility to set Handled = true so that the Execute will not occur.
            if (!e.Handled)
            {
                // The handler runs only if the check allows it, and Handled is then set so later
                // bindings skip the event. With no handler, or a refused check, the event stays
                // unhandled.
                if (e.EventName == "ExecutedEvent")
                {
                    // With no CanExecute handler the check succeeds here, because _erh itself is
                    // present.
                    if (_erh != null && CheckCanExecute(sender, e))
                    {
                        _erh(sender, e);
                        e.Handled = true;
                    }
                }
                else if (_per != null && CheckCanExecute(sender, e))
                {
                    _per(sender, e);
                    e.Handled = true;
                }
            }
        }
        #endregion
    }
}
