/*
 * Carries a save's outcome to SavedChanges handlers. The error is fixed at construction, and the
 * handled flag can be set through MarkErrorAsHandled but never cleared.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace C1.Data
{
    public class SavedChangesEventArgs : EventArgs
    {
        internal SavedChangesEventArgs(Exception error)
        {
            this.Error = error;
        }

        public bool HasError
        {
            get
            {
                return this.Error != null;
            }
        }

        public Exception Error
        {
            get;
            private set;
        }

        public bool IsErrorHandled
        {
            get;
            private set;
        }

        public void MarkErrorAsHandled()
        {
            this.IsErrorHandled = true;
        }
    }
}
