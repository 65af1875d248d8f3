/*
 * Exposes a book-like control to UI Automation as a custom element whose children include four
 * invokable corner zones. The zone peers call back into this peer for their screen rectangle and
 * to turn a page. Because of that, the owner's FoldSize, Orientation and TurnPage members are all
 * read through a dynamic reference at run time. The zone peers are built on the first request for
 * children and reused after that.
 */
using System.Collections.Generic;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

namespace FennoRa.Automation
{
    public class C1BookAutomationPeer : FrameworkElementAutomationPeer
    {
        /// <summary>
        /// Held as dynamic, so FoldSize, Orientation and TurnPage are bound at run time, and a
        /// missing member fails only when it is first used.
        /// </summary>
        private dynamic _owner;
        private List<AutomationPeer> _zonePeers = new List<AutomationPeer>();

        public C1BookAutomationPeer(System.Windows.FrameworkElement owner)
            : base(owner)
        {
            this._owner = owner;
        }

        /// <summary>
        /// Returns a FoldSize-wide square in the named corner of the element's full rectangle;
        /// TopLeft or any unknown name keeps the top-left corner. Example: bounds at 0,0 sized
        /// 400x300 with FoldSize 40 and BottomRight give X 360, Y 260, 40x40.
        /// </summary>
        internal System.Windows.Rect GetZoneBoundingRectangle(string zone)
        {
            double zoneSize = _owner.FoldSize;
            var rect = base.GetBoundingRectangle();

            if (zone == "BottomLeft")
            {
                rect.Y = rect.Bottom - zoneSize;
            }
            else if (zone == "TopRight")
            {
                rect.X = rect.Right - zoneSize;
            }
            else if (zone == "BottomRight")
            {
                rect.X = rect.Right - zoneSize;
                rect.Y = rect.Bottom - zoneSize;
            }
            // Right and Bottom are read above before the size changes; setting the size first
            // would move the corner.
            rect.Width = zoneSize;
            rect.Height = zoneSize;
            return rect;
        }

        internal void TurnPage(string zone)
        {
            bool forward;

            var orientation = _owner.Orientation == System.Windows.Controls.Orientation.Horizontal;
            // In vertical layout the right-hand corners turn forward; in horizontal layout the
            // bottom corners turn forward and the top corners turn back.
            if (!orientation)
            {
                forward = zone == "BottomRight" || zone == "TopRight";
            }
            else
            {
                bool isBottom = zone == "BottomLeft" || zone == "BottomRight";
                forward = isBottom;
            }
            _owner.TurnPage(forward);
        }

        public override object GetPattern(PatternInterface patternInterface)
        {
            return base.GetPattern(patternInterface);
        }

        protected override List<AutomationPeer> GetChildrenCore()
        {
            // The base list may be null, so a new list is used to hold the base children and the
            // zones.
            var children = base.GetChildrenCore() ?? new List<AutomationPeer>();

            // The zones are created only once, and the same four peers are appended after the base
            // children on every later call.
            if (this._zonePeers.Count == 0)
            {
                CreateZonePeers();
            }
            children.AddRange(this._zonePeers);
            return children;
        }

        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Custom;
        }

        protected override AutomationOrientation GetOrientationCore()
        {
            // Reports the axis opposite to the owner's Orientation: Vertical maps to Horizontal,
            // and any other value maps to Vertical.
            if (_owner.Orientation == System.Windows.Controls.Orientation.Vertical)
            {
                return AutomationOrientation.Horizontal;
            }
            return AutomationOrientation.Vertical;
        }

        protected override string GetClassNameCore()
        {
            return this.Owner.GetType().Name;
        }

        private void CreateZonePeers()
        {
            this._zonePeers.Clear();
            this._zonePeers.Add(new C1BookZoneAutomationPeer("TopLeft", this));
            this._zonePeers.Add(new C1BookZoneAutomationPeer("BottomLeft", this));
            this._zonePeers.Add(new C1BookZoneAutomationPeer("TopRight", this));
            this._zonePeers.Add(new C1BookZoneAutomationPeer("BottomRight", this));
        }
    }
}
