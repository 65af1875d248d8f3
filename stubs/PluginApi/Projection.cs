// Stand-in for the browser plug-in's 3-D projections (System.Windows.Media), which WPF lacks: the
// projection objects with their properties, and UIElement.Projection as an attached property with
// GetProjection/SetProjection extension methods (WPF's UIElement has no Projection member).
using System.Windows.Media.Media3D;

namespace System.Windows.Media
{
	/// <summary>A 3-D effect applied to an element.</summary>
	public abstract class Projection : DependencyObject
	{
	}

	/// <summary>Rotates an element about its centre of rotation, with offsets before and after.</summary>
	public sealed class PlaneProjection : Projection
	{
		public static readonly DependencyProperty CenterOfRotationXProperty = Register("CenterOfRotationX", 0.5);
		public static readonly DependencyProperty CenterOfRotationYProperty = Register("CenterOfRotationY", 0.5);
		public static readonly DependencyProperty CenterOfRotationZProperty = Register("CenterOfRotationZ", 0.0);
		public static readonly DependencyProperty GlobalOffsetXProperty = Register("GlobalOffsetX", 0.0);
		public static readonly DependencyProperty GlobalOffsetYProperty = Register("GlobalOffsetY", 0.0);
		public static readonly DependencyProperty GlobalOffsetZProperty = Register("GlobalOffsetZ", 0.0);
		public static readonly DependencyProperty LocalOffsetXProperty = Register("LocalOffsetX", 0.0);
		public static readonly DependencyProperty LocalOffsetYProperty = Register("LocalOffsetY", 0.0);
		public static readonly DependencyProperty LocalOffsetZProperty = Register("LocalOffsetZ", 0.0);
		public static readonly DependencyProperty RotationXProperty = Register("RotationX", 0.0);
		public static readonly DependencyProperty RotationYProperty = Register("RotationY", 0.0);
		public static readonly DependencyProperty RotationZProperty = Register("RotationZ", 0.0);

		private static DependencyProperty Register(string name, double defaultValue)
		{
			return DependencyProperty.Register(name, typeof(double), typeof(PlaneProjection), new PropertyMetadata(defaultValue));
		}

		/// <summary>Fraction of the element's width.</summary>
		public double CenterOfRotationX { get { return (double)GetValue(CenterOfRotationXProperty); } set { SetValue(CenterOfRotationXProperty, value); } }

		/// <summary>Fraction of the element's height.</summary>
		public double CenterOfRotationY { get { return (double)GetValue(CenterOfRotationYProperty); } set { SetValue(CenterOfRotationYProperty, value); } }

		public double CenterOfRotationZ { get { return (double)GetValue(CenterOfRotationZProperty); } set { SetValue(CenterOfRotationZProperty, value); } }

		public double GlobalOffsetX { get { return (double)GetValue(GlobalOffsetXProperty); } set { SetValue(GlobalOffsetXProperty, value); } }

		public double GlobalOffsetY { get { return (double)GetValue(GlobalOffsetYProperty); } set { SetValue(GlobalOffsetYProperty, value); } }

		public double GlobalOffsetZ { get { return (double)GetValue(GlobalOffsetZProperty); } set { SetValue(GlobalOffsetZProperty, value); } }

		public double LocalOffsetX { get { return (double)GetValue(LocalOffsetXProperty); } set { SetValue(LocalOffsetXProperty, value); } }

		public double LocalOffsetY { get { return (double)GetValue(LocalOffsetYProperty); } set { SetValue(LocalOffsetYProperty, value); } }

		public double LocalOffsetZ { get { return (double)GetValue(LocalOffsetZProperty); } set { SetValue(LocalOffsetZProperty, value); } }

		/// <summary>Degrees.</summary>
		public double RotationX { get { return (double)GetValue(RotationXProperty); } set { SetValue(RotationXProperty, value); } }

		public double RotationY { get { return (double)GetValue(RotationYProperty); } set { SetValue(RotationYProperty, value); } }

		public double RotationZ { get { return (double)GetValue(RotationZProperty); } set { SetValue(RotationZProperty, value); } }
	}

	/// <summary>Projects an element through a given 3-D matrix.</summary>
	public sealed class Matrix3DProjection : Projection
	{
		public static readonly DependencyProperty ProjectionMatrixProperty = DependencyProperty.Register(
			"ProjectionMatrix", typeof(Matrix3D), typeof(Matrix3DProjection), new PropertyMetadata(Matrix3D.Identity));

		public Matrix3D ProjectionMatrix
		{
			get { return (Matrix3D)GetValue(ProjectionMatrixProperty); }
			set { SetValue(ProjectionMatrixProperty, value); }
		}
	}

	/// <summary>UIElement.Projection for WPF: an attached property and its accessors.</summary>
	public static class ProjectionExtensions
	{
		public static readonly DependencyProperty ProjectionProperty = DependencyProperty.RegisterAttached(
			"Projection", typeof(Projection), typeof(ProjectionExtensions), new PropertyMetadata(null));

		public static Projection GetProjection(this UIElement element)
		{
			return (Projection)element.GetValue(ProjectionProperty);
		}

		public static void SetProjection(this UIElement element, Projection value)
		{
			element.SetValue(ProjectionProperty, value);
		}
	}
}
