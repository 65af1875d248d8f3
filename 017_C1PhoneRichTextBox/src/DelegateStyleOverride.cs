/*
 * Wraps a function as an IStyleOverride, and GetStyles passes the range straight to it. No code
 * here raises StylesChanged.
 */
namespace C1.Phone.RichTextBox {
	using System;
	using System.Collections;
	using System.Collections.Generic;
	using System.Windows;
	using C1.Phone.RichTextBox.Documents;

	internal class DelegateStyleOverride :  IStyleOverride {
		public DelegateStyleOverride(Func<C1TextRange, IEnumerable<C1RangeStyle>> getStyles) {
			_getStyles = getStyles;
		}

		public IEnumerable<C1RangeStyle> GetStyles(C1TextRange range) {
			return _getStyles(range);
		}

		public event EventHandler<StyleOverrideChangeEventArgs> StylesChanged;

		private Func<C1TextRange, IEnumerable<C1RangeStyle>> _getStyles;
	}
}
