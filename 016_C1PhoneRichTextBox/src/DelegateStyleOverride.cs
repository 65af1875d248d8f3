/*
 * Adapts a delegate to IStyleOverride: GetStyles hands the range to the function given at
 * construction and returns its result unchanged.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using Documents = C1.Phone.RichTextBox.Documents;

namespace C1.Phone.RichTextBox
{
    internal class DelegateStyleOverride : IStyleOverride
    {
        Func<Documents.C1TextRange, IEnumerable<C1RangeStyle>> _getStyles;

        /// <summary>
        /// The delegate is stored as given and invoked on each GetStyles call, so no results are
        /// cached here.
        /// </summary>
        public DelegateStyleOverride(Func<Documents.C1TextRange, IEnumerable<C1RangeStyle>> getStyles)
        {
            this._getStyles = getStyles;
        }

        public IEnumerable<C1RangeStyle> GetStyles(Documents.C1TextRange range)
        {
            return this._getStyles(range);
        }

        public event EventHandler<StyleOverrideChangeEventArgs> StylesChanged;
    }
}
