using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Automation;
using System.Windows.Automation.Peers;
using System.Windows.Automation.Provider;
using System.Windows;

namespace FennoRa.Automation
{
    /// <summary>
    /// Exposes C1DockTabControl type to UI automation.
    /// </summary>
    public class C1DockTabControlAutomationPeer : FrameworkElementAutomationPeer,
        IWindowProvider, ITransformProvider, IDockProvider
    {
        /// <summary>
        /// The owner is held as dynamic so that members of the dock library can be called without a
        /// compile-time reference to it.
        /// </summary>
        dynamic _owner;

        /// <summary>
        /// Iniitalize an instance of <c>C1DockTabControlAutomationPeer</c> class.
        /// </summary>
        /// <param name="owner">owner of the automation peer</param>
        public C1DockTabControlAutomationPeer(FrameworkElement owner)
            : base(owner)
        {
            _owner = owner;
        }

        /// <summary>
        /// Walks up the logical parents from the owner to the nearest element whose type name is
        /// C1DockControl; returns null when the chain ends first. Types are matched by name because
        /// the library is bound late.
        /// </summary>
        private dynamic DockControl
        {
            get
            {
                dynamic element = _owner;

                while (true)
                {
                    if (element == null)
                        return null;

                    if (element.GetType().Name == "C1DockControl")
                        return element;

                    element = element.Parent;
                }
            }
        }

        /// <summary>
        /// Same walk as DockControl, but it stops at C1DockWindow.
        /// </summary>
        private dynamic Window
        {
            get
            {
                dynamic element = _owner;

                while (true)
                {
                    if (element == null)
                        return null;

                    if (element.GetType().Name == "C1DockWindow")
                        return element;

                    element = element.Parent;
                }
            }
        }

        /// <summary>
        /// The DockMode enum is compared by its name, so these four checks depend on the member
        /// names staying as they are.
        /// </summary>
        private bool IsFloating { get { return _owner.DockMode.ToString() == "Floating"; } }

        private bool IsSliding { get { return _owner.DockMode.ToString() == "Sliding"; } }

        private bool IsHidden { get { return _owner.DockMode.ToString() == "Hidden"; } }

        private bool IsDocking { get { return _owner.DockMode.ToString() == "Docked"; } }

        /// <summary>
        /// Returns an UI automation interface implemented by this peer.
        /// </summary>
        /// <param name="patternInterface">the member of the System.Windows.Automation.Peers.PatternInterface enumeration</param>
        /// <returns>returns an object implemented interface</returns>
        public override object GetPattern(PatternInterface patternInterface)
        {
            if (patternInterface == PatternInterface.Window)
                return this;
            if (patternInterface == PatternInterface.Transform)
                return this;
            if (patternInterface == PatternInterface.Dock)
                return this;
            return base.GetPattern(patternInterface);
        }

        /// <summary>
        /// Gets the control type of the element.
        /// </summary>
        /// <returns>always returns AutomationControlType.Pane</returns>
        protected override AutomationControlType GetAutomationControlTypeCore()
        {
            return AutomationControlType.Pane;
        }

        /// <summary>
        /// Gets the class name of the owner.
        /// </summary>
        /// <returns>the type name of the owner</returns>
        protected override string GetClassNameCore()
        {
            return Owner.GetType().Name;
        }

        /// <summary>
        /// Gets whether the element holds content.
        /// </summary>
        /// <returns>always returns true</returns>
        protected override bool IsContentElementCore()
        {
            return true;
        }

        /// <summary>
        /// Gets the System.Windows.Automation.Provider.IWindowProvider.InteractionState for the element.
        /// </summary>
        /// <returns>value of System.Windows.Automation.WindowInteractionState</returns>
        WindowInteractionState IWindowProvider.InteractionState
        {
            get { return WindowInteractionState.ReadyForUserInteraction; }
        }

        /// <summary>
        /// Gets a value that indicates whether the window is modal.
        /// </summary>
        bool IWindowProvider.IsModal
        {
            get { return false; }
        }

        /// <summary>
        /// Gets whether the window is the topmost element in the z-order.
        /// </summary>
        bool IWindowProvider.IsTopmost
        {
            // Only a floating panel is treated as topmost, and only a floating panel reports that
            // it can move.
            get { return IsFloating; }
        }

        /// <summary>
        /// Gets a value that indicates whether the window can be maximized.
        /// </summary>
        bool IWindowProvider.Maximizable
        {
            get { return false; }
        }

        /// <summary>
        /// Gets a value that indicates whether the window can be minimized.
        /// </summary>
        bool IWindowProvider.Minimizable
        {
            get { return true; }
        }

        /// <summary>
        /// Gets the visual state of the window.
        /// </summary>
        WindowVisualState IWindowProvider.VisualState
        {
            get
            {
                // Only the Hidden mode counts as minimized; Sliding, Floating and Docked all
                // report Normal.
                if (IsHidden)
                    return WindowVisualState.Minimized;
                else
                    return WindowVisualState.Normal;
            }
        }

        /// <summary>
        /// Closes the window. 
        /// </summary>
        void IWindowProvider.Close()
        {
            SlideClose();
        }

        /// <summary>
        /// Changes the visual state of the window.
        /// </summary>
        /// <param name="state">new state of the window</param>
        void IWindowProvider.SetVisualState(WindowVisualState state)
        {
            switch (state)
            {
                case WindowVisualState.Normal:
                // Maximized has no own meaning here and opens the panel the same way Normal does.
                // Other states fall through and do nothing.
                case WindowVisualState.Maximized: // not supported, but expand own the flyout
                    {
                        _owner.SlideOpen();
                        break;
                    }
                case WindowVisualState.Minimized:
                    {
                        SlideClose();
                        break;
                    }
            }
        }

        /// <summary>
        /// Blocks the calling code for the specified time or until the associated process enters an idle state.
        /// </summary>
        /// <param name="milliseconds">Amount of time, in milliseconds, to wait for the associated process to become idle.</param>
        /// <returns>always returns false</returns>
        bool IWindowProvider.WaitForInputIdle(int milliseconds)
        {
            return false;
        }

        /// <summary>
        /// Moves the control.
        /// </summary>
        /// <param name="x">The absolute position of the control's left edge (in pixels) on the screen.</param>
        /// <param name="y">The absolute position of the control's top edge (in pixels) on the screen.</param>
        void ITransformProvider.Move(double x, double y)
        {
        }

        /// <summary>
        /// Resizes the control.
        /// </summary>
        /// <param name="width">The new width of the control (in pixels).</param>
        /// <param name="height">The new height of the control (in pixels).</param>
        void ITransformProvider.Resize(double width, double height)
        {
            // A size is applied only while the panel slides out; in other modes the call is
            // ignored even though CanResize reports true. A negative width or height leaves that
            // dimension unchanged, so a caller can set just one of them.
            if (!IsSliding)
                return;
            if (width >= 0)
                _owner.DockWidth = width;
            if (height >= 0)
                _owner.DockHeight = height;
        }

        /// <summary>
        /// Rotates the control.
        /// </summary>
        /// <param name="degrees">The number of degrees by which to rotate <c>element</c>. 
        /// Positive values cause <c>element</c> to rotate clockwise; negative values cause it to rotate counterclockwise</param>
        void ITransformProvider.Rotate(double degrees)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Gets whether the control can be moved.
        /// </summary>
        bool ITransformProvider.CanMove
        {
            get { return IsFloating; }
        }

        /// <summary>
        /// Gets whether the control can be resized.
        /// </summary>
        bool ITransformProvider.CanResize
        {
            get { return true; }
        }

        /// <summary>
        /// Gets whether the control can be rotated.
        /// </summary>
        bool ITransformProvider.CanRotate
        {
            get { return false; }
        }

        /// <summary>
        /// Docks an element relative to other docking elements in the docking layout.
        /// </summary>
        /// <param name="dockPosition">the position to dock the element represented by this provider</param>
        void IDockProvider.SetDockPosition(DockPosition dockPosition)
        {
            // Fill and None have no counterpart in this panel's docking sides, so they are refused
            // as out of range.
            if (dockPosition == DockPosition.Fill
                || dockPosition == DockPosition.None)
                throw new ArgumentOutOfRangeException();

            // Only a docked panel can change sides; floating, sliding and hidden panels are
            // rejected before any part of the layout is touched.
            if (IsDocking)
            {
                dynamic items = DockControl;
                // The dock value is resolved before Orphan runs, so a name that the owner's Dock
                // enum lacks throws while the layout is still intact.
                dynamic pos = GetDockValueOf(dockPosition.ToString());
                Orphan(_owner);
                _owner.Dock = pos;
                // Re-adding at index 0 puts the panel first in the dock control's item order.
                items.Items.Insert(0, _owner);
            }
            else
            {
                throw new NotSupportedException("C1DockTabControl must be in docking mode.");
            }
        }


        /// <summary>
        /// Gets the docking position of an element represented in the docking layout.
        /// </summary>
        DockPosition IDockProvider.DockPosition
        {
            // Maps the owner's Dock value to the automation enum by name, case-sensitively; a name
            // that DockPosition lacks throws ArgumentException.
            get { return (DockPosition)DockPosition.Parse(typeof(DockPosition), _owner.Dock.ToString(), false); }
        }

        /// <summary>
        /// Parses into the owner's own Dock enum type, learned at run time, because that type has
        /// no compile-time reference here. For example, "Left" becomes the owner's Left value.
        /// </summary>
        private dynamic GetDockValueOf(string val)
        {
            Type type = _owner.Dock.GetType();
            return Enum.Parse(type, val, false);
        }

        private void SlideClose()
        {
            // With no enclosing dock control, closing does nothing.
            if (DockControl != null)
                DockControl.SlideClose(true);
        }

        /// <summary>
        /// Detaches the element from its container, then walks up removing each emptied, unnamed
        /// ancestor from its own container, so a panel moved to another side leaves no empty shells
        /// behind. Returns when a parent is null.
        /// </summary>
        private void Orphan(FrameworkElement element)
        {
            // Throws if the owner has no dock control ancestor, because DockControl is then null.
            Type type = DockControl.GetType();
            // while working, remove this element from the parent container
            while (true)
            {
                dynamic parent = element.Parent;

                if (parent == null)
                    return;

                parent.Items.Remove(element);
                // Stops climbing at the dock control itself, at a container that still holds other
                // items, or at a named container; only unnamed containers left empty are removed
                // along with the element. Without this stop, a move would strip shared layout
                // panels out of the dock control.
                if (parent.GetType() == type || parent.Items.Count > 0 || parent.Name.Length > 0)
                    break;

                element = (FrameworkElement)parent;
            }
        }
    }
}
