/*
 * Holds the design-time services and editing state for one C1Gauge and offers helpers that the
 * gauge's other designer code calls. A static factory gets nine services from the gauge's site and
 * returns a context only when the site exists and every service is found, so a returned context
 * never has a null service. Editing state (the status glyph, the current gauge base, the list of
 * gauge bases and a suppress-updates flag) lives here and is read and written through paired
 * getters and setters. Points and rectangles are moved into the behavior service's adorner window
 * coordinates before hit testing and invalidation. SetStatusGlyph must be called before
 * SetStatusText, which uses the glyph without a null check.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Windows.Forms.Design;
using System.Windows.Forms.Design.Behavior;
using System.Drawing;
using System.Reflection;
using System.ComponentModel.Design.Serialization;

namespace C1.Win.C1Gauge.Design
{
    internal class GaugeDesignContext
    {
        // Fields...
        private C1Gauge m_Gauge;
        /// <summary>
        /// Set only by Create; TryBeginChange uses it to show errors.
        /// </summary>
        private C1GaugeDesigner m_Designer;
        private IDesignerHost m_DesignerHost;
        private IComponentChangeService m_ChangeService;
        private ISelectionService m_SelectionService;
        private BehaviorService m_BehaviorService;
        private DesignerActionUIService m_ActionUIService;
        private IMenuCommandService m_MenuService;
        private IDesignerSerializationService m_SerializationService;
        private IEventBindingService m_EventService;
        private IUIService m_UIService;

        // Gauge editing stuff.
        private StatusGlyph m_Glyph;
        private C1GaugeBase m_CurrentGaugeBase;
        /// <summary>
        /// Created empty in the constructor and returned by reference from GetGaugeBases, so
        /// callers fill and change this list directly; ContainsGauge searches it.
        /// </summary>
        private List<C1GaugeBase> m_GaugeBases;
        /// <summary>
        /// Only stored and returned here; nothing in this class reads it itself.
        /// </summary>
        private bool m_SuppressUpdates;

        // ctor...hidden.
        private GaugeDesignContext(ISite site)
        {
            // Get services.
            m_DesignerHost = (IDesignerHost)site.GetService(typeof(IDesignerHost));
            // Each lookup may yield null when the site lacks the service; Create rejects the
            // context in that case.
            m_ChangeService = (IComponentChangeService)site.GetService(typeof(IComponentChangeService));
            m_SelectionService = (ISelectionService)site.GetService(typeof(ISelectionService));
            m_BehaviorService = (BehaviorService)site.GetService(typeof(BehaviorService));
            m_ActionUIService = (DesignerActionUIService)site.GetService(typeof(DesignerActionUIService));
            m_MenuService = (IMenuCommandService)site.GetService(typeof(IMenuCommandService));
            m_SerializationService = (IDesignerSerializationService)site.GetService(typeof(IDesignerSerializationService));
            m_EventService = (IEventBindingService)site.GetService(typeof(IEventBindingService));
            m_UIService = (IUIService)site.GetService(typeof(IUIService));

            // Initialize.
            m_GaugeBases = new List<C1GaugeBase>();
        }

        // Factory method.
        internal static GaugeDesignContext Create(C1Gauge gaugectl, C1GaugeDesigner designer)
        {
            // A control with no site is not hosted in a designer, so no context can be built.
            ISite site = gaugectl.Site;
            if (site != null)
            {
                GaugeDesignContext controller = new GaugeDesignContext(site);
                // All nine services are required; if any one is missing the half-built context is
                // dropped and null is returned.
                if (controller.GetDesignerHost() != null &&
                    controller.GetChangeService() != null &&
                    controller.GetSelectionService() != null &&
                    controller.GetBehaviorService() != null &&
                    controller.GetDesignerActionService() != null &&
                    controller.GetMenuCommandService() != null &&
                    controller.GetSerializationService() != null &&
                    controller.GetEventBindingService() != null &&
                    controller.GetUiService() != null)
                {
                    // Gauge and designer are assigned only after the checks pass, so a returned
                    // context always has both.
                    controller.m_Gauge = gaugectl;
                    controller.m_Designer = designer;
                    return controller;
                }
            }

            // Callers must handle null here, for an unsited control or a missing service.
            return null;
        }

        // Access to services and other components...
        internal C1Gauge GetGauge()
        {
            return m_Gauge;
        }
        internal C1GaugeDesigner GetDesigner()
        {
            return m_Designer;
        }
        internal IDesignerHost GetDesignerHost()
        {
            return m_DesignerHost;
        }
        internal IComponentChangeService GetChangeService()
        {
            return m_ChangeService;
        }
        internal ISelectionService GetSelectionService()
        {
            return m_SelectionService;
        }
        internal BehaviorService GetBehaviorService()
        {
            return m_BehaviorService;
        }
        internal DesignerActionUIService GetDesignerActionService()
        {
            return m_ActionUIService;
        }
        internal IMenuCommandService GetMenuCommandService()
        {
            return m_MenuService;
        }
        internal IDesignerSerializationService GetSerializationService()
        {
            return m_SerializationService;
        }
        internal IEventBindingService GetEventBindingService()
        {
            return m_EventService;
        }
        internal IUIService GetUiService()
        {
            return m_UIService;
        }

        internal StatusGlyph GetStatusGlyph()
        {
            return m_Glyph;
        }
        internal void SetStatusGlyph(StatusGlyph glyph)
        {
            m_Glyph = glyph;
        }
        internal Point GetAdornerOrigin()
        {
            // Gives the gauge's top-left corner in adorner window coordinates; StatusGlyph uses it
            // to place the status box.
            return m_BehaviorService.ControlToAdornerWindow(m_Gauge);
        }
        internal C1GaugeBase GetCurrentGaugeBase()
        {
            return m_CurrentGaugeBase;
        }
        internal void SetCurrentGaugeBase(C1GaugeBase gaugeBase)
        {
            m_CurrentGaugeBase = gaugeBase;
        }
        internal List<C1GaugeBase> GetGaugeBases()
        {
            return m_GaugeBases;
        }
        internal bool IsSuppressUpdates()
        {
            return m_SuppressUpdates;
        }
        internal void SetSuppressUpdates(bool value)
        {
            m_SuppressUpdates = value;
        }

        internal void HideActionUi()
        {
            m_ActionUIService.HideUI(m_Gauge);
        }

        /// <summary>
        /// Returns false and shows the error through the designer when the change service refuses
        /// the change by throwing InvalidOperationException; on true, the caller makes its edit and
        /// then calls NotifyComponentChanged with the same property.
        /// </summary>
        internal bool TryBeginChange(PropertyDescriptor prop)
        {
            // We display a message box if the component cannot be changed.
            try { m_ChangeService.OnComponentChanging(m_Gauge, prop); }
            catch (InvalidOperationException ex)
            {
                m_Designer.ShowError(ex);
                return false;
            }

            return true;
        }
        internal void NotifyComponentChanged(PropertyDescriptor prop)
        {
            // Old and new values are passed as null, so only the changed property is reported.
            m_ChangeService.OnComponentChanged(m_Gauge, prop, null, null);
        }

        // Peeks into parents to see if this point is not over any sibling that pops up on
        // top of the Gauge (like a floating panel).
        internal bool IsPointUncovered(Point pt)
        {
            // Walks from the gauge up to the top-level control, which has no parent and is not
            // itself checked; a hidden control on the way or a covering sibling at any level gives
            // false. The point must be in adorner window coordinates.
            Control control = (Control)m_Gauge;
            while (control.Parent != null)
            {
                if (!control.Visible || IsInAncestorSiblingRegion(control, pt))
                {
                    return false;
                }
                control = control.Parent;
            }
            return true;
        }
        /// <summary>
        /// In a WinForms Controls collection, lower indexes sit higher in z-order, so stopping at
        /// the control itself checks only the siblings drawn in front of it.
        /// </summary>
        private bool IsInAncestorSiblingRegion(Control control, Point pt)
        {
            // We only need to check ancestors which according to z-order pop up on top of the control.

            bool intersects = false;
            foreach (Control ancestorSibling in control.Parent.Controls)
            {
                if (ReferenceEquals(ancestorSibling, control)) break;
                if (ancestorSibling.Visible)
                {
                    // Convert to adorner window coordinates with a 2-pixel margin.
                    Point windowOffset = m_BehaviorService.ControlToAdornerWindow(ancestorSibling);
                    // Example: a sibling 100x50 whose adorner origin is (30,40) becomes the
                    // rectangle (28,38,104,54), so the point (131,60) counts as covered because
                    // its X is below the exclusive right edge 132.
                    Rectangle bounds = ancestorSibling.Bounds;
                    bounds.X = windowOffset.X;
                    bounds.Y = windowOffset.Y;
                    bounds.Inflate(2, 2);

                    if (bounds.Contains(pt))
                    {
                        intersects = true;
                        break;
                    }
                }
            }
            return intersects;
        }

        // Invalidation...
        internal void InvalidateGauge(C1GaugeBase control)
        {
            // Convert to adorner window coordinates so we can call the behavior service's invalidate.
            Rectangle bounds = control.Bounds;
            // Only a rectangle with all four values zero is skipped; a zero-size rectangle at a
            // nonzero location is still invalidated.
            if (!bounds.IsEmpty)
            {
                // The gauge base's bounds are treated as relative to the gauge. Example: bounds
                // (10,20,50,30) with the gauge at adorner (100,200) become (110,220,50,30), and
                // inflating by 5 invalidates (105,215,60,40).
                Point offset = m_BehaviorService.ControlToAdornerWindow(m_Gauge);
                bounds.Offset(offset.X, offset.Y);
                bounds.Inflate(5, 5);
                m_BehaviorService.Invalidate(bounds);
            }
        }

        /// <summary>
        /// Matches by reference in a linear scan, so a distinct object equal by value is not found.
        /// </summary>
        internal bool ContainsGauge(C1GaugeBase control)
        {
            bool contains = false;
            for (int i = 0; i < m_GaugeBases.Count; i++)
            {
                if (ReferenceEquals(m_GaugeBases[i], control))
                {
                    contains = true;
                    break;
                }
            }
            return contains;
        }

        internal void SetStatusText(string text)
        {
            // String comparison is by value; identical text causes no repaint.
            if (m_Glyph.GetStatusText() != text)
            {
                m_Glyph.SetStatusText(text);

                // Invalidate status region only.
                Rectangle status = m_Glyph.GetStatusBounds();
                // GetStatusBounds may re-measure first, and its rectangle keeps the widest width
                // measured so far, so a shorter new text still erases the old, wider box; the
                // extra pixel takes in the outline.
                status.Inflate(1, 1);
                m_BehaviorService.Invalidate(status);
            }
        }

        // Short type name, followed by the control name if there is one.
        internal string GetDisplayName()
        {
            // ToString on a Type gives the namespace-qualified name; cutting after the last dot
            // leaves the short name. With no dot, LastIndexOf gives -1 and the whole string stays.
            // Example: type name C1Gauge and control name gauge1 give "C1Gauge [gauge1]".
            string name = m_Gauge.GetType().ToString();
            name = name.Substring(name.LastIndexOf('.') + 1);
            string controlName = m_Gauge.Name;
            if (controlName.Length > 0)
            {
                name = string.Format("{0} [{1}]", name, controlName);
            }
            return name;
        }

        // True when the debugger is not in design mode.
        internal bool IsInRunMode()
        {
            // Delegates to the static check with this context's designer host.
            return IsDebuggerInRunMode(m_DesignerHost);
        }

        // API shared by other designers...no Instance requirement.
        internal static bool IsDebuggerInRunMode(IDesignerHost host)
        {
            // Every failed lookup below returns false, so the method reports run mode only when
            // the full chain resolves.
            ITypeResolutionService trs = host.GetService(typeof(ITypeResolutionService)) as ITypeResolutionService;
            if (trs == null) return false;

            // Loads EnvDTE by simple name; passing false makes a missing assembly return null
            // rather than throw.
            AssemblyName assemblyName = new AssemblyName();
            assemblyName.Name = "EnvDTE";
            Assembly EnvDTE = trs.GetAssembly(assemblyName, false);
            if (EnvDTE == null) return false;

            Type ProjectItem_Type = EnvDTE.GetType("EnvDTE.ProjectItem", false, false);
            Type Project_Type = EnvDTE.GetType("EnvDTE.Project", false, false);
            Type _DTE_Type = EnvDTE.GetType("EnvDTE._DTE", false, false);
            Type Debugger_Type = EnvDTE.GetType("EnvDTE.Debugger", false, false);
            Type dbgDebugMode_Type = EnvDTE.GetType("EnvDTE.dbgDebugMode", false, false);
            if (ProjectItem_Type == null || Project_Type == null || _DTE_Type == null || Debugger_Type == null || dbgDebugMode_Type == null) return false;

            // The designer host is asked for a ProjectItem service; without one the method returns
            // false.
            object service = host.GetService(ProjectItem_Type);
            if (service == null) return false;

            // Follows ProjectItem.ContainingProject, then Project.DTE, then DTE.Debugger, then
            // Debugger.CurrentMode, calling each property getter through reflection.
            MethodInfo get_ContainingProject = ProjectItem_Type.GetMethod("get_ContainingProject");
            object containingProject = get_ContainingProject.Invoke(service, null);
            MethodInfo get_DTE = Project_Type.GetMethod("get_DTE");
            object DTE = get_DTE.Invoke(containingProject, null);
            MethodInfo get_Debugger = _DTE_Type.GetMethod("get_Debugger");
            object Debugger = get_Debugger.Invoke(DTE, null);
            MethodInfo get_CurrentMode = Debugger_Type.GetMethod("get_CurrentMode");
            object CurrentMode = get_CurrentMode.Invoke(Debugger, null);
            // Enum.GetName turns the boxed mode into its member name; a value with no name gives
            // null, which is not design mode and so returns true.
            string mode = Enum.GetName(dbgDebugMode_Type, CurrentMode);
            if (mode == "dbgDesignMode")
            {
                return false;
            }

            // Allow.
            return true;
        }
    }
}
