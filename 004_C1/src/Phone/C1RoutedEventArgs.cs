using System.Windows;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    /// <summary>
    /// Route event arguments
    /// </summary>
    public class C1RoutedEventArgs : RoutedEventArgs
    {
        private string _routedEvent;
        private bool _handled;

        /// <summary>
        /// Event name
        /// </summary>
        public string EventName
        {
            get
            {
                return _routedEvent;
            }
            // Only code in this assembly can set the event name. Handlers elsewhere can read it
            // but cannot rename the event they receive.
            internal set
            {
                _routedEvent = value;
            }
        }

        /// <summary>
        /// Mark route event as handled
        /// </summary>
        public bool Handled
        {
            get
            {
                return _handled;
            }
            set
            {
                _handled = value;
            }
        }


        /// <summary>
        /// Origin source object
        /// </summary>
        public object OriginalSource { get; internal set; }
    }
}
