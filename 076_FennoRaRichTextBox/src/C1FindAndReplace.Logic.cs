/*
 * Handles the find-and-replace control's template and pointer state. The constructor sets the
 * style key and hooks load, enable and mouse events that update IsMouseOver and the visual state.
 * OnApplyTemplate looks up the two text boxes and three buttons by name, collecting any problems
 * into one errors string. Outside design mode, a non-empty string with a template present ends in
 * an exception. Otherwise the control applies its visual state and OnAfterApplyTemplate wires the
 * parts together.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;

namespace FennoRa.RichTextBox
{
    public partial class C1FindAndReplace
    {
        /// <summary>
        /// These part names must match the TemplatePart attributes declared on the class.
        /// </summary>
        internal const string FindBoxElementName = "FindBox";
        internal const string ReplaceBoxElementName = "ReplaceBox";
        internal const string FindButtonElementName = "FindButton";
        internal const string ReplaceButtonElementName = "ReplaceButton";
        internal const string ReplaceAllButtonElementName = "ReplaceAllButton";


        /// <summary>
        /// These fields are set by OnApplyTemplate and are used by OnAfterApplyTemplate and the
        /// find logic.
        /// </summary>
        internal TextBox _elementFindBox;
        internal TextBox _elementReplaceBox;
        internal Button _elementFindButton;
        internal Button _elementReplaceButton;
        internal Button _elementReplaceAllButton;

        /// <summary>
        /// Gate for IsMouseOverChanged. It starts true; while it is false, IsMouseOver still
        /// changes but no event is raised.
        /// </summary>
        private bool _throwIsMouseOverChanged = true;

        /// <summary>
        /// Only mouse-type pointers clear IsMouseOver here; other pointer types leave it unchanged.
        /// </summary>
        private void C1Control_MouseLeave(object sender, MouseEventArgs e)
        {
            if (e.GetPointerType() == C1PointerDeviceType.MouseOrOther)
                IsMouseOver = false;
        }

        private void C1Control_MouseEnter(object sender, MouseEventArgs e)
        {

            if (e.GetPointerType() == C1PointerDeviceType.MouseOrOther)
                IsMouseOver = true;
        }

        public C1FindAndReplace()
        {
            DefaultStyleKey = typeof(C1FindAndReplace);

            this.Loaded += (s, e) => ChangeVisualStateCommon(false);
            // Disabling the control clears IsMouseOver, so a hover state does not linger. When the
            // control is re-enabled it returns to Normal unless ForceMouseOver is set.
            this.IsEnabledChanged += (s, a) =>
            {
                if (!IsEnabled)
                    IsMouseOver = false;
                ChangeVisualStateCommon(true);
            };
            MouseEnter += C1Control_MouseEnter;
            MouseLeave += C1Control_MouseLeave;
        }

        public override void OnApplyTemplate()
        {
            string errors = "";
            base.OnApplyTemplate();
            // Every lookup shares the same errors string, so one exception can name all the bad
            // parts together.
            _elementFindBox = GetTemplateChild<TextBox>(FindBoxElementName, true, ref errors);
            _elementReplaceBox = GetTemplateChild<TextBox>(ReplaceBoxElementName, true, ref errors);
            _elementFindButton = GetTemplateChild<Button>(FindButtonElementName, true, ref errors);
            _elementReplaceButton = GetTemplateChild<Button>(ReplaceButtonElementName, true, ref errors);
            _elementReplaceAllButton = GetTemplateChild<Button>(ReplaceAllButtonElementName, true, ref errors);

            if (!string.IsNullOrEmpty(errors))
            {
                // With no template at all, the method returns without reporting anything.
                if (this.Template == null)
                {
                    return;
                }
                // The design-mode result is read as a nullable bool, and null counts as not in
                // design mode.
                if (!(PlatformIndependent.IsInDesignMode(this) as bool? ?? false))
                {
                    throw new InvalidOperationException(string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to {0}.\nDetails: {1}", new object[] { "C1FindAndReplace", errors }));
                }
            }
            else
            {
                ChangeVisualStateCommon(false);
                OnAfterApplyTemplate();
            }
        }

        /// <summary>
        /// Fetches a named part and lets ApplyTemplateHelper record any problem in errors. Returns
        /// the part cast to T, or null if the part is absent or of another type.
        /// </summary>
        private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
        {
            var result = GetTemplateChild(childName);
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, result, required, ref errors);
            return result as T;
        }

        /// <summary>
        /// Same check pattern, but for a keyed entry in the Resources of root instead of a template
        /// part.
        /// </summary>
        private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
        {
            var resource = root.Resources[resourceName];
            ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, resource, required, ref errors);
            return resource as T;
        }

        /// <summary>
        /// Shorthand for the Storyboard case.
        /// </summary>
        private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
        {
            return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
        } 

    }
}
