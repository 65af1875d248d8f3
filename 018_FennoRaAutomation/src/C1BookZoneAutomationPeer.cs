/*
 * Represents one named corner of the book as an invokable control element. Its name and class name
 * come from the zone string. Its rectangle and its Invoke action are delegated to the owning book
 * peer, which maps the zone to a screen square and a page-turn direction.
 */
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;

namespace FennoRa.Automation
{
    public class C1BookZoneAutomationPeer : C1AutomationPeer, IInvokeProvider
    {
        private readonly C1BookAutomationPeer _bookPeer;
        private readonly string _zone;

        public C1BookZoneAutomationPeer(string zone, C1BookAutomationPeer bookPeer)
        {
            _bookPeer = bookPeer;
            _zone = zone;
        }

        protected override bool IsContentElementCore()
        {
            return false;
        }

        protected override bool IsControlElementCore()
        {
            return true;
        }

        protected override string GetClassNameCore()
        {
            return "C1Book" + _zone;
        }

        protected override string GetNameCore()
        {
            return _zone;
        }

        public override object GetPattern(PatternInterface patternInterface)
        {
            // Returns itself for Invoke, so clients reach IInvokeProvider.Invoke here; every other
            // pattern goes to the base.
            if (patternInterface == PatternInterface.Invoke)
            {
                return this;
            }
            return base.GetPattern(patternInterface);
        }

        protected override System.Windows.Rect GetBoundingRectangleCore()
        {
            return _bookPeer.GetZoneBoundingRectangle(_zone);
        }

        void IInvokeProvider.Invoke()
        {
            _bookPeer.TurnPage(_zone);
        }
    }
}
