/*
 * Base for page-turn animations, with each subclass animating one book item in Turn.
 */
using System.Windows;
using System.Windows.Controls;

namespace FennoRa.Extended
{
    internal abstract class C1BookTransition
    {
        public abstract void Turn( 
			C1BookItem item,
			bool showOuterShadows,
			bool showInnerShadows,
            Size bookSize,
			PageMode pageMode);
    }
}
