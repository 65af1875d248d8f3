namespace FennoRa.RichTextBox
{
    using System;
    using System.Collections.Generic;
    using FennoRa.RichTextBox.Documents;

    /// <summary>
    /// Represents a style override that gets its styles from a delegate.
    /// </summary>
    internal class DelegateStyleOverride : IStyleOverride
    {
        private Func<C1TextRange, IEnumerable<C1RangeStyle>> _getStyles;

        public DelegateStyleOverride(Func<C1TextRange, IEnumerable<C1RangeStyle>> getStyles)
        {
            _getStyles = getStyles;
        }

        #region IStyleOverride Members

        /// <summary>
        /// Gets a read-only list of styles for a range.
        /// </summary>
        /// <param name="range">Range.</param>
        /// <returns>List.</returns>
        public IEnumerable<C1RangeStyle> GetStyles(C1TextRange range)
        {
            return _getStyles(range);
        }

        /// <summary>
        /// Never raised here, so callers that want a refresh after the delegate's results change
        /// must trigger one themselves.
        /// </summary>
        public event EventHandler<StyleOverrideChangeEventArgs> StylesChanged;

        #endregion
    }
}
