using System;
using FennoRa.RichTextBox.Documents;

namespace FennoRa.RichTextBox
{
    /// <summary>
    /// Provides data for changed style events.
    /// </summary>
    public class StyleOverrideChangeEventArgs : EventArgs
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="T:StyleOverrideChangeEventArgs" /> class.
        /// </summary>
        /// <param name="range">
        /// A <see cref="C1TextRange"/> affected by a change.
        /// </param>
        public StyleOverrideChangeEventArgs(C1TextRange range)
        {
            // The range covers the whole span whose effective style may differ; listeners should
            // re-query styles for it.
            this.Range = range;
        }

        /// <summary>
        /// Affected range.
        /// </summary>
        public C1TextRange Range { get; private set; }
    }
}
