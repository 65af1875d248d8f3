/*
 * Binds the control to its template. After the base template is applied, it looks up four named
 * parts, wires each one it finds, and collects a reason for any part that fails its check into an
 * error text. Only the media panel is required. A non-empty error text marks the control as not
 * loaded and throws outside design mode; otherwise the idle, media and common visual states are
 * set without transitions. The helpers share this lookup-and-verify step, both for template
 * children and for resources held by an element.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
using System;
using System.Globalization;

namespace FennoRa.MediaPlayer
{
	public partial class C1MediaPlayer
	{
		/// <summary>
		/// Set true while the parts are wired, and reset to false when the template fails
		/// validation.
		/// </summary>
		internal bool _isLoaded = false;
		internal FrameworkElement _elementFullScreenElement;
		internal Panel _elementMediaPanel;
		internal FrameworkElement _elementNormalControlPanel;
		internal FrameworkElement _elementFullScreenControlPanel;
		/// <summary>When overridden in a derived class, is invoked whenever application code or internal processes (such as a rebuilding layout pass) call <see cref="M:System.Windows.Controls.Control.ApplyTemplate"/>. In simplest terms, this means the method is called just before a UI element displays in an application. For more information, see Remarks.</summary>
		public override void OnApplyTemplate()
		{
			// Starts empty; each part check may append a reason, and any non-empty text at the end
			// fails the template.
			String badTemplateReason = string.Empty;
			base.OnApplyTemplate();
			this._isLoaded = true;

			this._elementFullScreenElement = GetTemplateChild<FrameworkElement>(FullScreenElementElementName, false, ref badTemplateReason);
			if (this._elementFullScreenElement != null) InitializeFullScreenElementPart();
			this._elementMediaPanel = GetTemplateChild<Panel>(MediaPanelElementName, true, ref badTemplateReason);
			if (this._elementMediaPanel != null) InitializeMediaPanelPart();
			this._elementNormalControlPanel = GetTemplateChild<FrameworkElement>(NormalControlPanelElementName, false, ref badTemplateReason);
			if (this._elementNormalControlPanel != null) InitializeNormalControlPanelPart();
			this._elementFullScreenControlPanel = GetTemplateChild<FrameworkElement>(FullScreenControlPanelElementName, false, ref badTemplateReason);
			if (this._elementFullScreenControlPanel != null) InitializeFullScreenControlPanelPart();


			if (!string.IsNullOrEmpty(badTemplateReason))
			{
				this._isLoaded = false;
				// With no template at all, the failure is left silent.
				if (this.Template == null) return;
				// In design mode no exception is raised.
				if (!PlatformIndependent.IsInDesignMode(this))
				{
					throw new InvalidOperationException(
						string.Format(CultureInfo.InvariantCulture, "Template cannot be applied to C1MediaPlayer.\nDetails: {0}", badTemplateReason));
				}
			}
			else
			{
				// Transitions are skipped so the newly applied template shows the current states
				// at once.
				ChangeVisualStateIdle(false);
				ChangeVisualStateMedia(false);
				ChangeVisualStateCommon(false);
			}
		}
		/// <summary>
		/// Fetches a named template child, lets ApplyTemplateHelper check it against T and the
		/// required flag, which may add to errors, and returns it cast to T or null.
		/// </summary>
		private T GetTemplateChild<T>(string childName, bool required, ref String errors) where T : class
		{
			var templateChild = GetTemplateChild(childName);
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, templateChild, required, ref errors);
			return templateChild as T;
		}
		/// <summary>
		/// Same check as GetTemplateChild, but for an entry in the given element's Resources.
		/// </summary>
		private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref String errors) where T : class
		{
			var resource = root.Resources[resourceName];
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, resource, required, ref errors);
			return resource as T;
		}
		/// <summary>
		/// Shortcut for fetching a Storyboard resource.
		/// </summary>
		private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref String errors)
		{
			return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
		}
	}
}
