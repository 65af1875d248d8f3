using System;

#if FENNORA
namespace FennoRa
#else
namespace C1.Phone
#endif
{
    /// <summary>
    /// Data of the event that a masked text box raises when its value (the text without the
    /// literals of the mask) changes.
    /// </summary>
    public class MaskedTextChangedEventArgs : EventArgs
    {
        public MaskedTextChangedEventArgs(string oldValue, string newValue)
        {
            OldValue = oldValue;
            NewValue = newValue;
        }

        public string OldValue { get; private set; }

        public string NewValue { get; private set; }
    }
}
