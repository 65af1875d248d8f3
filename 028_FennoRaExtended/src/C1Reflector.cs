using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;

#if PHONE
namespace C1.Phone.Extended
#else
namespace FennoRa.Extended
#endif
{
	/// <summary>
	/// Provides a visual reflection of its content.
	/// </summary>
	[TemplatePart(Name = C1Reflector.ReflectionElementName, Type = typeof(Panel))]
	[TemplatePart(Name = C1Reflector.ReflectedElementName, Type = typeof(FrameworkElement))]
	public class C1Reflector : ContentControl
	{	
		/// <summary>
		/// Field of view in radians used to place the eye for ReflectionEffect.
		/// </summary>
		private const double _planeProjectionFov = (Math.PI * 57.0) / 180.0;
		private const double _verticalFlip = 180;
		private static readonly double _normalizedEyeDistance = 
			0.5 / Math.Tan(0.5 * _planeProjectionFov);
		internal const string ReflectionElementName = "Reflection";
		internal const string ReflectedElementName = "Reflected";

		private static Dictionary<string, DependencyProperty> ProjectionProperties;
		private static DependencyProperty InternalContentProjection = DependencyProperty.Register("InternalContentProjection", typeof(Projection), typeof(C1Reflector), new PropertyMetadata(
			(s, e) => ((C1Reflector)s).UpdateProjection()));
		internal static readonly DependencyProperty ModelMatrixProperty =
			DependencyProperty.RegisterAttached("ModelMatrix", typeof(Matrix3D), typeof(C1Reflector), new PropertyMetadata(Matrix3D.Identity));

		/// <summary>
		/// Properties that are modified by <see cref="C1Reflector"/>.
		/// </summary>
		public Collection<Effect> ReflectionEffects { get; private set; }

		private Projection _contentProjection;
		private ImageBrush _reflectionBrush;
		internal bool _isLoaded;

		// visual parts
		internal Panel _elementReflection;
		internal FrameworkElement _elementReflected;

		/// <summary>
		/// Updates the content of the reflection.
		/// </summary>
		public void Update()
		{
			var imageSource = C1VisualImageSource.GetSource(_reflectionBrush);
			if (imageSource != null)
			{
				imageSource.Update();
			}
		}

		private void InitializeReflectionPart()
		{
			this._elementReflection.FlowDirection = FlowDirection.LeftToRight;
		}

		/// <summary>
		/// Sets default values for properties.
		/// </summary>
		private void SetCustomDefaultValues()
		{
			this.Unloaded += new RoutedEventHandler(C1Reflector_Unloaded);
			this.Loaded += (s, e) =>
			{
				if (C1VisualImageSource.GetSource(_reflectionBrush) == null)
					UpdateContent();
			};
			this.LayoutUpdated += new EventHandler(OnLayoutUpdated);
			ObservableCollection<Effect> reflectionEffects = new ObservableCollection<Effect>();
			ReflectionEffects = reflectionEffects;
			reflectionEffects.CollectionChanged += (s, e) =>
			{
				UpdateEffects();
				UpdateReflection();
			};
		}

		/// <summary>
		/// Handles the Unloaded event for the reflector.
		/// </summary>
		/// <param name="sender">Event source.</param>
		/// <param name="e">Event arguments.</param>
		private void C1Reflector_Unloaded(object sender, RoutedEventArgs e)
		{
			// Clearing the source detaches the brush, which also stops its per-frame rendering
			// handler.
			if (_reflectionBrush != null)
				_reflectionBrush.ClearValue(C1VisualImageSource.SourceProperty);
		}

		private void OnAfterApplyTemplate()
		{
			this.OnShowReflectionChanged(true);
			this.UpdateEffects();
			this.UpdateContent();
		}

		/// <summary>
		/// Handles update of the layout of the element.
		/// </summary>
		/// <param name="sender">Event source.</param>
		/// <param name="e">Event arguments.</param>
		private void OnLayoutUpdated(object sender, EventArgs e)
		{
			if (this._elementReflected == null || this._elementReflection == null)
				return;

			if (this.AutoUpdate)
			{
				UpdateReflection();
				Update();
			}	
		}

		private void OnReflectionBackgroundChanged(Brush old)
		{
			UpdateEffects();
		}

		private void OnShowReflectionChanged(bool oldValue)
		{
			if (this._elementReflection != null)
				this._elementReflection.Visibility = ShowReflection.ToVisibility();
		}

		private void OnContentProjectionChanged(Projection old)
		{
			if (old != null && this._elementReflected != null)
				this._elementReflected.SetProjection(null);
			if (ContentProjection != null && this._elementReflected != null)
				this._elementReflected.SetBinding(ProjectionExtensions.ProjectionProperty, new Binding().From(this, x => x.ContentProjection));
		}

		private void OnAutoUpdateChanged(bool old)
		{
			var imageSource = C1VisualImageSource.GetSource(_reflectionBrush);
			if (imageSource != null)
			{
				imageSource.AutoUpdate = this.AutoUpdate;
			}
		}

		private void UpdateEffects()
		{
			if (this._elementReflection == null)
				return;

			// The whole reflection tree is rebuilt on every call, so effects removed from
			// ReflectionEffects leave no wrapper behind.
			this._elementReflection.Children.Clear();
			this._elementReflection.Effect = null;
			this._elementReflection.Background = this.ReflectionBackground;

			// Each effect gets its own nested Grid because an element holds only one Effect; the
			// first effect in the collection ends up outermost.
			this._elementReflection.Children.Add(new Grid());
			var grid = this._elementReflection.Children[0] as Panel;
			foreach (var effect in ReflectionEffects)
			{
				grid.Effect = effect;
				grid.Children.Add(new Grid());
				grid = grid.Children[0] as Panel;
			}

			// Without a ContentTemplate the innermost grid paints the rendered bitmap; with one,
			// the content is re-created live through bindings instead.
			if (ContentTemplate == null)
			{
				grid.Background = this._reflectionBrush;
			}
			else
			{
				ContentControl presenter = new ContentControl();
				presenter.SetBinding(ContentControl.ContentProperty, new Binding().From(this, x => x.Content));
				presenter.SetBinding(ContentControl.ContentTemplateProperty, new Binding().From(this, x => x.ContentTemplate));
				grid.Children.Add(presenter);
			}
		}

		private void UpdateContent()
		{
			if (this._elementReflected != null)
			{
				// Passing null only re-applies the ContentProjection binding to the new reflected
				// part; nothing is cleared.
				OnContentProjectionChanged(null);

				C1VisualImageSource.SetSource(this._reflectionBrush, new C1VisualImageSource()
				{
					Element = this._elementReflected,
					AutoUpdate = this.AutoUpdate
				});

				// Following the reflected part's Projection makes UpdateProjection run whenever
				// that projection is replaced.
				SetBinding(C1Reflector.InternalContentProjection,
					new Binding() { Source = this._elementReflected, Path = new PropertyPath(ProjectionExtensions.ProjectionProperty) });
			}
		}

		private void UpdateProjection()
		{
			var oldProjection = this._contentProjection;
			// Falls back to a default PlaneProjection when the reflected part is missing or has no
			// projection, so UpdateReflection always has a concrete projection type to mirror.
			this._contentProjection = (this._elementReflected == null ? null : this._elementReflected.GetProjection()) ?? new PlaneProjection();
			// Rebinding only on a new projection instance keeps one set of bindings per
			// projection; changes to its properties arrive through those bindings instead.
			if (this._contentProjection != oldProjection)
			{
				foreach (var kvp in ProjectionProperties)
				{
					// Only properties that exist on the current projection type are bound, so a
					// Matrix3DProjection binds ProjectionMatrix and a PlaneProjection binds the
					// twelve rotation and offset values.
					var property = _contentProjection.GetType().GetProperty(kvp.Key);
					if (property != null)
					{
						this.SetBinding(kvp.Value, new Binding(kvp.Key) { Source = this._contentProjection });
					}
				}
			}
			
			UpdateReflection();
		}

		private void UpdateReflection()
		{
			// Zero width or height is skipped so that 1.0 / width below is never taken on 0, and
			// no zero-sized bitmap is requested.
			if (!this.ShowReflection ||
				this._elementReflected == null ||
				this._elementReflected.ActualWidth == 0.0 ||
				this._elementReflected.ActualHeight == 0.0)
				return;

			double width = this._elementReflected.ActualWidth;
			double height = this._elementReflected.ActualHeight;
			double normalization = 1.0 / width;
			this._elementReflection.Width = width;
			this._elementReflection.Height = height;
			double reflectionPlane = height;

			Matrix3D matrix = Matrix3D.Identity;
			if (this._contentProjection is PlaneProjection)
			{
				PlaneProjection p = this._contentProjection as PlaneProjection;
				// Mirrors the content about its bottom edge: RotationX gains 180 degrees and
				// RotationX and RotationZ change sign, and the centre of rotation is folded into
				// the offsets so it can be reset to 0. For a 200x100 element with
				// CenterOfRotationY 0.5 and GlobalOffsetY 0, GlobalOffsetY becomes 2*100 - 0 - 50
				// = 150.
				PlaneProjection projection = new PlaneProjection()
				{
					GlobalOffsetX = p.GlobalOffsetX + p.CenterOfRotationX * width,
					GlobalOffsetY = 2 * height - p.GlobalOffsetY - p.CenterOfRotationY * height,
					GlobalOffsetZ = p.GlobalOffsetZ + p.CenterOfRotationZ,
					RotationX = -p.RotationX + _verticalFlip,
					RotationY = p.RotationY,
					RotationZ = -p.RotationZ,
					LocalOffsetX = p.LocalOffsetX - p.CenterOfRotationX * width,
					LocalOffsetY = p.LocalOffsetY - p.CenterOfRotationY * height,
					LocalOffsetZ = -p.LocalOffsetZ + p.CenterOfRotationZ,
					CenterOfRotationX = 0,
					CenterOfRotationY = 0,
					CenterOfRotationZ = 0
				};

				this._elementReflection.SetProjection(projection);
				matrix = MatrixUtil.ProjectionMatrix(projection, new Size(width, height));
			}
			else if (this._contentProjection is Matrix3DProjection)
			{
				Matrix3DProjection p = this._contentProjection as Matrix3DProjection;
				// Reading right to left on row vectors, this moves the bottom edge (y = height) to
				// y = 0, flips Y, then moves back, so a point at y = 0 lands at y = 2*height.
				Matrix3D topMat =
					MatrixUtil.Translation(0, -height, 0) * // Local space -> projection space
					MatrixUtil.Scale(1, -1, 1) * // Flip
					MatrixUtil.Translation(0, height, 0); // Projection space -> local space
				// The model part comes from the ModelMatrix attached value on the projection,
				// which stays Identity unless something sets it.
				matrix = topMat * (Matrix3D)p.GetValue(ModelMatrixProperty);
				this._elementReflection.SetProjection(new Matrix3DProjection()
				{
					ProjectionMatrix = topMat * p.ProjectionMatrix
				});
			}
			// scale to reflection dimensions, then to see through and XY view
			matrix = MatrixUtil.Scale(width, height, 1) *
				matrix *
				MatrixUtil.Scale(normalization, normalization, normalization);

			foreach (var e in ReflectionEffects.OfType<ReflectionEffect>())
			{
				e.Matrix = matrix;
				// The plane is the content's bottom edge in normalized units, for example 100 *
				// (1/200) = 0.5.
				e.ReflectionPlane = (reflectionPlane) * normalization;
				// Eye distance 0.5 / tan(FOV/2) is where a unit-wide plane exactly fills the 57
				// degree field of view; the eye sits at half the normalized height.
				e.Eye = new Point(_normalizedEyeDistance, height * normalization * 0.5);
			}
		}
		#region DependencyProperty implementation
		/// <summary>
		/// Gets or sets the brush that will create a reflection-like background effect behind 
		/// the reflection.
		/// </summary>
		public Brush ReflectionBackground
		{
			get { return (Brush)GetValue(ReflectionBackgroundProperty); }
			set { SetValue(ReflectionBackgroundProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="ReflectionBackground"/> dependency property.
		/// </summary>
		/// <remarks>
		/// This property defines a <see cref="System.Windows.Media.Brush"/> that will
		/// create a reflection-like background behind the reflection.
		/// </remarks>
		public static readonly DependencyProperty ReflectionBackgroundProperty = 
			DependencyProperty.Register("ReflectionBackground", typeof(Brush), typeof(C1Reflector), new PropertyMetadata(
				new PropertyChangedCallback(OnReflectionBackgroundPropertyChanged)));

		private static void OnReflectionBackgroundPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var c1reflector = d as C1Reflector;
			Brush oldValue = (Brush)e.OldValue;
			c1reflector.OnReflectionBackgroundChanged(oldValue);
		}

		/// <summary>
		/// Gets or sets a value indicating whether the reflection will automatically update.
		/// </summary>
		public bool AutoUpdate
		{
			get { return (bool)GetValue(AutoUpdateProperty); }
			set { SetValue(AutoUpdateProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="AutoUpdate"/> dependency property.
		/// </summary>
		/// <remarks>
		/// This property determines whether the reflection should automatically
		/// update whenever the source's layout is updated.
		/// </remarks>
		public static readonly DependencyProperty AutoUpdateProperty = 
			DependencyProperty.Register("AutoUpdate", typeof(bool), typeof(C1Reflector), new PropertyMetadata(true,
				new PropertyChangedCallback(OnAutoUpdatePropertyChanged)));

		private static void OnAutoUpdatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var c1reflector = d as C1Reflector;
			bool oldValue = (bool)e.OldValue;
			c1reflector.OnAutoUpdateChanged(oldValue);
		}

		/// <summary>
		/// Gets or sets the projection of the content to be reflected.
		/// </summary>
		/// <remarks>
		/// If the projection is acquired from the reflected content, and the content's projection
		/// changes, the reflection will automatically update.
		/// </remarks>
		public Projection ContentProjection
		{
			get { return (Projection)GetValue(ContentProjectionProperty); }
			set { SetValue(ContentProjectionProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="ContentProjection"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ContentProjectionProperty = 
			DependencyProperty.Register("ContentProjection", typeof(Projection), typeof(C1Reflector), new PropertyMetadata(
				new PropertyChangedCallback(OnContentProjectionPropertyChanged)));

		private static void OnContentProjectionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var c1reflector = d as C1Reflector;
			Projection oldValue = (Projection)e.OldValue;
			c1reflector.OnContentProjectionChanged(oldValue);
		}

		/// <summary>
		/// Gets or sets a value indicating whether the reflection should be visible.
		/// </summary>
		public bool ShowReflection
		{
			get { return (bool)GetValue(ShowReflectionProperty); }
			set { SetValue(ShowReflectionProperty, value); }
		}

		/// <summary>
		/// Identifies the <see cref="ShowReflection"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty ShowReflectionProperty = 
			DependencyProperty.Register("ShowReflection", typeof(bool), typeof(C1Reflector), new PropertyMetadata(true,
				new PropertyChangedCallback(OnShowReflectionPropertyChanged)));

		private static void OnShowReflectionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var c1reflector = d as C1Reflector;
			bool oldValue = (bool)e.OldValue;
			c1reflector.OnShowReflectionChanged(oldValue);
		}
		#endregion
		#region Fields

		/// <summary>
		/// Registers one double property per PlaneProjection member plus ProjectionMatrix; binding
		/// these to the projection raises UpdateProjection on any change.
		/// </summary>
		static C1Reflector()
		{
			ProjectionProperties = new Dictionary<string, DependencyProperty>();
			var names = new[] { 
				"CenterOfRotationX",
				"CenterOfRotationY", 
				"CenterOfRotationZ", 
				"GlobalOffsetX", 
				"GlobalOffsetY", 
				"GlobalOffsetZ",
				"LocalOffsetX", 
				"LocalOffsetY", 
				"LocalOffsetZ", 
				"RotationX",
				"RotationY",
				"RotationZ"
			};
			foreach (var name in names)
			{
				ProjectionProperties.Add(name, DependencyProperty.Register(name, typeof(double), typeof(C1Reflector),
					new PropertyMetadata(0.0, (s, e) => ((C1Reflector)s).UpdateProjection())));
			}
			ProjectionProperties.Add("ProjectionMatrix", DependencyProperty.Register("ProjectionMatrix", typeof(Matrix3D), typeof(C1Reflector),
				new PropertyMetadata(Matrix3D.Identity, (s, e) => ((C1Reflector)s).UpdateProjection())));
		}

		#endregion

		#region Constructor and Destructor

		/// <summary>
		/// Initializes a new instance of the C1Reflector class
		/// </summary>
		public C1Reflector()
			: base()
		{
			_contentProjection = new PlaneProjection();
			_reflectionBrush = new ImageBrush() { Stretch = Stretch.None };
			DefaultStyleKey = typeof(C1Reflector);
			SetCustomDefaultValues();
		}

		#endregion

		#region Methods

		#region public

		/// <summary>
		/// When overridden in a derived class, is invoked whenever application code
		/// or internal processes (such as a rebuilding layout pass) call
		/// <see cref="FennoRa.Extended.C1Reflector.ApplyTemplate"/>.
		/// </summary>
		public override void OnApplyTemplate()
		{
			string errors = string.Empty;
			base.OnApplyTemplate();

			_isLoaded = true;

			// check visual parts
			_elementReflection = GetTemplateChild<Panel>(ReflectionElementName,
				true, ref errors);
			if (_elementReflection != null)
			{
				InitializeReflectionPart();
			}

			_elementReflected = GetTemplateChild<FrameworkElement>(ReflectedElementName,
				true, ref errors);

			// handle templates without parts (invalid templates)
			if (!string.IsNullOrEmpty(errors))
			{
				// A template missing required parts leaves the control unloaded; it throws at run
				// time but stays quiet in the designer or when no template is set.
				_isLoaded = false;

				if (Template == null)
				    return;

				if (!PlatformIndependent.IsInDesignMode(this))
					throw new InvalidOperationException(string.Format(System.Globalization.CultureInfo.InvariantCulture,"Template cannot be applied to C1Reflector.\nDetails: {0}", errors));
			}
			else
			{
				OnAfterApplyTemplate();
			}

		}

		#endregion

		#region Helpers

		private T GetTemplateChild<T>(string childName, bool required, ref string errors) where T : class
		{
			DependencyObject child = GetTemplateChild(childName);
			// check name
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "template part", childName,
				child, required, ref errors);
			return child as T;
		}

		private static T GetTemplateChildResource<T>(FrameworkElement root, string resourceName, bool required, ref string errors) where T : class
		{
			object resource = root.Resources[resourceName];

			// check name
			ApplyTemplateHelper.VerifyTemplateChild(typeof(T), "resource", resourceName, resource, required, ref errors);
			return resource as T;
		}

		private static System.Windows.Media.Animation.Storyboard GetTemplateChildResource(FrameworkElement root, string resourceName, bool required, ref string errors)
		{
			return GetTemplateChildResource<System.Windows.Media.Animation.Storyboard>(root,resourceName, required, ref errors);

		}
		#endregion

		#endregion
	}
}
