using System;
using System.Windows.Input;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    #region CanExecute event handler and arguments

    /// <summary>
    /// Represent CanExecute event handler
    /// </summary>
    /// <param name="sender">sender</param>
    /// <param name="e">event args</param>
    public delegate void CanExecuteRoutedEventHandler(object sender, CanExecuteRoutedEventArgs e);

    /// <summary>
    /// Provides argument for System.Windows.UIElement.CanExecute
    /// </summary>
    public sealed class CanExecuteRoutedEventArgs : C1RoutedEventArgs
    {
        /// <summary>
        /// Command can execute state
        /// </summary>
        private bool _canExecute;

        /// <summary>
        /// Command instance
        /// </summary>
        private ICommand _command;

        /// <summary>
        /// Is continue route event
        /// </summary>
        private bool _continueRouting;

        /// <summary>
        /// Command parameter
        /// </summary>
        private object _parameter;

        /// <summary>
        /// Create new arguments
        /// </summary>
        /// <param name="command">command instance</param>
        /// <param name="parameter">command parameter</param>
        internal CanExecuteRoutedEventArgs(ICommand command, object parameter)
        {
            // A null command is rejected here, so handlers can always rely on Command being
            // non-null.
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }

            // Command and parameter are fixed at construction. Only CanExecute and ContinueRouting
            // can change while handlers see the arguments.
            _command = command;
            _parameter = parameter;
        }

        /// <summary>
        /// Command can execute
        /// </summary>
        public bool CanExecute
        {
            get
            {
                return _canExecute;
            }
            // CanExecute starts as false, so the command counts as unable to execute until some
            // handler sets it to true.
            set
            {
                _canExecute = value;
            }
        }

        /// <summary>
        /// Command instance
        /// </summary>
        public ICommand Command
        {
            get
            {
                return _command;
            }
        }

        /// <summary>
        /// Countinue routed event
        /// </summary>
        public bool ContinueRouting
        {
            get
            {
                return _continueRouting;
            }
            // ContinueRouting also starts as false. A handler has to set it explicitly for it to
            // read true.
            set
            {
                _continueRouting = value;
            }
        }

        /// <summary>
        /// Parameter for executed command
        /// </summary>
        public object Parameter
        {
            get
            {
                return _parameter;
            }
        }
    }
    #endregion

    #region ExecutedRouted event and handler

    /// <summary>
    /// Represent executed handler
    /// </summary>
    /// <param name="sender">event sender</param>
    /// <param name="e">event args</param>
    public delegate void ExecutedRoutedEventHandler(object sender, ExecutedRoutedEventArgs e);

    /// <summary>
    /// Provides arguments for events UIElement.Executed
    /// </summary>
    public sealed class ExecutedRoutedEventArgs : C1RoutedEventArgs
    {
        /// <summary>
        /// Command instance
        /// </summary>
        private ICommand _command;

        /// <summary>
        /// Parameter for executed command
        /// </summary>
        private object _parameter;

        /// <summary>
        /// Create new instance
        /// </summary>
        /// <param name="command">command that was executed</param>
        /// <param name="parameter">command parameter</param>
        internal ExecutedRoutedEventArgs(ICommand command, object parameter)
        {
            // As with the CanExecute arguments, a null command throws, so Command is never null
            // for handlers of this event.
            if (command == null)
            {
                throw new ArgumentNullException("command");
            }
            
            // Both values are fixed once set, because the class exposes no setter for either of
            // them.
            _command = command;
            _parameter = parameter;
        }
        
        /// <summary>
        /// Get command instance
        /// </summary>
        public ICommand Command
        {
            get
            {
                return _command;
            }
        }
        
        /// <summary>
        /// Get command parameter
        /// </summary>
        public object Parameter
        {
            get
            {
                return _parameter;
            }
        }
    }
    #endregion
}
