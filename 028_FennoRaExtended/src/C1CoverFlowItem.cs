using System;
using System.Windows;
using System.Windows.Automation.Peers;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Resources;
using System.Windows.Input;
using System.Windows.Threading;
using System.Globalization;

#if PHONE
namespace C1.Phone.Extended
#else
namespace FennoRa.Extended
#endif
{
	/// <summary>
	/// Represents control that be used with <see cref="C1CoverFlow"/> control.
	/// </summary>
	[TemplatePart(Name = C1CoverFlowItem.ReflectorElementName, Type = typeof(C1Reflector))]
	public class C1CoverFlowItem : ContentControl
	{
		#region Fields

		/// <summary>
		/// Cached so that repeated calls hand back the same automation peer instead of building a
		/// new one each time.
		/// </summary>
		private AutomationPeer _peer;
		internal bool _isLoaded = false;

		#endregion

		#region Overriden methods

#if !PHONE
        // the phone has no automation peers of its own
		protected override AutomationPeer OnCreateAutomationPeer()
		{
			// The factory is only asked while no peer is cached. If it returns null, the base peer
			// is used and the factory is asked again on the next call.
			if (this._peer == null)
				this._peer = AutomationPeerFactory.CreateAutomationPeer(this, typeof(C1CoverFlowItem));
			return this._peer != null ? this._peer : base.OnCreateAutomationPeer();
		}
#endif

		#endregion

		#region Private properies

		internal double? Angle{ get; set; }
		internal Point? Position{ get; set; }

		#endregion

		#region #Reflector Template Parts

		internal const string ReflectorElementName = "Reflector";
		/// <summary>
		/// Null until a template supplies a C1Reflector named "Reflector", so every use checks for
		/// null first.
		/// </summary>
		internal C1Reflector _elementReflector;

		#endregion

		#region Methods

		/// <summary>
		/// Updates your reflection to reflect the item.
		/// </summary>
		/// <remarks>
		/// <para>This function relies on <see cref="AutoUpdateReflection"/> 
		/// being <c>false</c> and 
		/// manually updates the reflections of the control to reflect its
		/// visual content.</para>
		/// <para>Call this method if you have a CoverFlowItem
		/// which does not have <see cref="AutoUpdateReflection"/> set to
		/// <c>true</c>, especial if you
		/// have added the reflector item to an already open CoverFlow control.</para>
		/// </remarks>
		public void UpdateReflection()
		{
			// Before the template is applied, or when it has no reflector, this does nothing.
			if (this._elementReflector != null)
				this._elementReflector.Update();
		}

		private void OnAutoUpdateReflectionChanged(bool old)
		{
			// A change made before the template is applied is not lost: InitializeReflectorPart
			// copies the current value once the reflector is found.
			if (this._elementReflector != null)
				this._elementReflector.AutoUpdate = AutoUpdateReflection;
		}

		#endregion

        #region Initializing Template Parts

		private void InitializeReflectorPart()
        {
			// The caller has already checked for null. This copies the property value, because
			// changes made before the template existed never reached a reflector.
			this._elementReflector.AutoUpdate = AutoUpdateReflection;
        }

        #endregion

		#region Creating Default Values

		private void SetCustomDefaultValues()
		{
		}

		#endregion

		#region DependencyProperty

		#region ContentProjection

		/// <summary>
		/// The DependencyProperty which handles <see cref="ContentProjection"/> property.
		/// </summary>
		public static readonly DependencyProperty ContentProjectionProperty =
				DependencyProperty.Register("ContentProjection",
				typeof(Projection), typeof(C1CoverFlowItem),
				null);

		/// <summary>
		/// Projection to apply on the Content element. Can be usefull to create 
		/// animations from/to a coverflow item.
		/// </summary>
		public Projection ContentProjection
		{
			get { return (Projection)GetValue(ContentProjectionProperty); }
			set { SetValue(ContentProjectionProperty, value); }
		}

		#endregion

		#region ReflectionBackground

		/// <summary>
		/// The DependencyProperty which handles <see cref="ReflectionBackground"/> property.
		/// </summary>
		[Obsolete("Use Background instead")]
		public static readonly DependencyProperty ReflectionBackgroundProperty =
				DependencyProperty.Register("ReflectionBackground",
				typeof(Brush), typeof(C1CoverFlowItem),
				null);

		/// <summary>
		/// Background to visually subtract from reflection.
		/// </summary>
		[Obsolete("Use Background instead")]
		public Brush ReflectionBackground
		{
			get { return (Brush)GetValue(ReflectionBackgroundProperty); }
			set { SetValue(ReflectionBackgroundProperty, value); }
		}

		#endregion

		#region AutoUpdateReflection

		/// <summary>
		/// The DependencyProperty which handles <see cref="AutoUpdateReflection"/> property.
		/// </summary>
		public static readonly DependencyProperty AutoUpdateReflectionProperty =
			DependencyProperty.Register("AutoUpdateReflection",
				typeof(bool), typeof(C1CoverFlowItem),
                new PropertyMetadata(true, new PropertyChangedCallback(OnAutoUpdateReflectionPropertyChanged)));

		/// <summary>
		/// The property is registered on C1CoverFlowItem, so d is always this type or a subclass.
		/// </summary>
		private static void OnAutoUpdateReflectionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1CoverFlowItem source = (d as C1CoverFlowItem);
            var old = (bool)e.OldValue;
            source.OnAutoUpdateReflectionChanged(old);
        }

        /// <summary>
		/// Indicates whether the System updates the visual reflection for 
		/// all reflector instances for this cover flow item.
		/// </summary>
		public bool AutoUpdateReflection
		{
			get { return (bool)GetValue(AutoUpdateReflectionProperty); }
			set { SetValue(AutoUpdateReflectionProperty, value); } 
		}

		#endregion

		#region ShowReflection

		/// <summary>
		/// The DependencyProperty which handles <see cref="ShowReflection"/> property.
		/// </summary>
		public static readonly DependencyProperty ShowReflectionProperty =
			DependencyProperty.Register("ShowReflection",
				typeof(bool), typeof(C1CoverFlowItem),
                new PropertyMetadata(true));

		/// <summary>
		/// Represents the DependencyProperty for the <see cref="ShowReflection"/> property.
		/// Indicates whether the visual reflection for all reflector instances for this cover flow item should visible or not.
		/// </summary>
		public bool ShowReflection
		{
			get { return (bool)GetValue(ShowReflectionProperty); }
			set { SetValue(ShowReflectionProperty, value); }
		}

		#endregion

		#endregion

		#region Constructor

		/// <summary>
		/// Initializes a new instance of the <see cref="C1CoverFlowItem"/> class.
		/// </summary>
		public C1CoverFlowItem()
		{
			// Lets the default style for this type be found and applied as the template.
			this.DefaultStyleKey = typeof(C1CoverFlowItem);
			this.SetCustomDefaultValues();
		}

		#endregion

		#region ** overrides

		public override void OnApplyTemplate()
		{
			// Both template lookups append their messages to this string through the ref
			// parameter.
			string templateApplicationErrors = string.Empty;

			base.OnApplyTemplate();

			// Set before the parts are looked up, and cleared again below if any lookup reported
			// an error.
			this._isLoaded = true;

			// Passed as not required, so the item still works without a reflector part, just with
			// no reflection.
			this._elementReflector = this.GetTemplateChild<C1Reflector>(ReflectorElementName, false, ref templateApplicationErrors);
			if (this._elementReflector != null) 
				this.InitializeReflectorPart();

			// Any error leaves the item marked as not loaded. It throws only at run time when a
			// template exists, so the designer keeps rendering a faulty template.
			if (!string.IsNullOrEmpty(templateApplicationErrors))
			{
				this._isLoaded = false;
				if (this.Template == null)
					return;

				if (!PlatformIndependent.IsInDesignMode(this))
					throw new InvalidOperationException(string.Format(
						CultureInfo.InvariantCulture,
						"Template cannot be applied to C1CoverFlowItem.\nDetails: {0}", templateApplicationErrors));
			}
		}

		/// <summary>
		/// Picks out a named template part or panel of known type from your
		/// template.
		/// </summary>
		/// <typeparam name="T">The type of the template child to search for.</typeparam>
		/// <param name="childName">The x:Name of the part or panel.</param>
		/// <param name="required">Whether the part or panel is required to be in
		/// the template.</param>
		/// <param name="errors">Error messages if the part or panel is not found
		/// and <paramref name="required"/> is <c>true</c>; and type mismatches
		/// in any case.</param>
		/// <returns><c>null</c> if the part was not found in the children of
		/// your template; otherwise the part or panel with the right type.
		/// </returns>
		private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
		{
			// The "as T" below turns a child of the wrong type into null, which is the same as a
			// missing child.
			var child = this.GetTemplateChild(childName);
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName, child, required, ref errors);
			return child as T;
		}

		/// <summary>
		/// Picks out a named resource of known type from your template.
		/// </summary>
		/// <typeparam name="T">The type of the resource to search for.</typeparam>
		/// <param name="root">A FrameworkElement which is an ancestor to the
		/// resource to look up.</param>
		/// <param name="resourceName">The x:Key of the resource.</param>
		/// <param name="required">Whether the resource is required to be in the
		/// template.</param>
		/// <param name="errors">Error messages if the resource is not found and
		/// <paramref name="required"/> is <c>true</c>; and type mismatches in any
		/// case.</param>
		/// <returns><c>null</c> if the resource was not found in the
		/// children of your template; otherwise the resource with the right type.
		/// </returns>
		private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
		{
			var child = root.Resources[resourceName];
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, child, required, ref errors);
			return child as T;
		}

		/// <summary>
		/// Shortcut for the common case of looking up a Storyboard resource.
		/// </summary>
		private static Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
		{
			return GetTemplateChildResource<Storyboard>(root, resourceName, required, ref errors);
		}

		#endregion
    }

}
