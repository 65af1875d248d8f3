using System.Collections.Generic;
using System.Windows;
using System.Windows.Automation.Peers;

namespace FennoRa.Automation
{
    /// <summary>
    /// The base of the peers of a control's parts that are no elements of their own (a book's
    /// corner, a grid's row or cell): the plug-in's automation peer, whose members all have plain
    /// answers that the parts override where they know better. It is shown as a custom control with
    /// no name, no children and no patterns, enabled and not focusable.
    /// </summary>
    public abstract class C1AutomationPeer : AutomationPeer
    {
        protected C1AutomationPeer()
        {
        }

        protected override string GetAcceleratorKeyCore() { return string.Empty; }
        protected override string GetAccessKeyCore() { return string.Empty; }
        protected override AutomationControlType GetAutomationControlTypeCore() { return AutomationControlType.Custom; }
        protected override string GetAutomationIdCore() { return string.Empty; }
        protected override Rect GetBoundingRectangleCore() { return Rect.Empty; }
        protected override List<AutomationPeer> GetChildrenCore() { return null; }
        protected override string GetClassNameCore() { return string.Empty; }
        protected override string GetHelpTextCore() { return string.Empty; }
        protected override string GetItemStatusCore() { return string.Empty; }
        protected override string GetItemTypeCore() { return string.Empty; }
        protected override AutomationPeer GetLabeledByCore() { return null; }
        protected override string GetNameCore() { return string.Empty; }
        protected override AutomationOrientation GetOrientationCore() { return AutomationOrientation.None; }
        public override object GetPattern(PatternInterface patternInterface) { return null; }
        protected override bool HasKeyboardFocusCore() { return false; }
        protected override bool IsContentElementCore() { return true; }
        protected override bool IsControlElementCore() { return true; }
        protected override bool IsEnabledCore() { return true; }
        protected override bool IsKeyboardFocusableCore() { return false; }
        protected override bool IsOffscreenCore() { return GetBoundingRectangle().IsEmpty; }
        protected override bool IsPasswordCore() { return false; }
        protected override bool IsRequiredForFormCore() { return false; }
        protected override void SetFocusCore() { }

        /// <summary>The middle of the part's bounds.</summary>
        protected override Point GetClickablePointCore()
        {
            Rect bounds = GetBoundingRectangle();
            return bounds.IsEmpty ? new Point(double.NaN, double.NaN) : new Point(bounds.X + bounds.Width / 2, bounds.Y + bounds.Height / 2);
        }
    }
}
