/*
 * Declares the event raised when IsMouseOver changes, carrying its old and new values.
 */
using System;


namespace FennoRa.RichTextBox
{
    public partial class C1FindAndReplace
    {
        public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged;
    }
}
