using System.Windows;
using System.Windows.Media.Effects;
using System.Windows.Media.Media3D;

#if PHONE
namespace C1.Phone.Extended
#else
namespace FennoRa.Extended
#endif
{
    /// <summary>
    /// Custom PixelShader for Reflection
    /// </summary>
    public abstract class ReflectionEffect : ShaderEffect
    {
	    /// <summary>
	    /// Each property feeds a shader constant register through PixelShaderConstantCallback. This
	    /// class uses registers 1 to 7 and the derived effect uses 8 and 9, so a new constant needs
	    /// an unused index.
	    /// </summary>
	    private static readonly DependencyProperty MatrixRow1Property =
            DependencyProperty.Register("MatrixRow1", typeof(Point), typeof(ReflectionEffect), new PropertyMetadata(new Point(1, 0), PixelShaderConstantCallback(1)));
        private static readonly DependencyProperty MatrixRow2Property =
            DependencyProperty.Register("MatrixRow2", typeof(Point), typeof(ReflectionEffect), new PropertyMetadata(new Point(0, 1), PixelShaderConstantCallback(2)));
        private static readonly DependencyProperty MatrixRow3Property =
            DependencyProperty.Register("MatrixRow3", typeof(Point), typeof(ReflectionEffect), new PropertyMetadata(new Point(), PixelShaderConstantCallback(3)));
        private static readonly DependencyProperty MatrixOffsetXYProperty =
            DependencyProperty.Register("MatrixTXY4", typeof(Point), typeof(ReflectionEffect), new PropertyMetadata(new Point(), PixelShaderConstantCallback(4)));
        private static readonly DependencyProperty MatrixOffsetZProperty =
            DependencyProperty.Register("MatrixTZ", typeof(double), typeof(ReflectionEffect), new PropertyMetadata(0.0, PixelShaderConstantCallback(5)));
        private static readonly DependencyProperty EyeProperty =
            DependencyProperty.Register("Eye", typeof(Point), typeof(ReflectionEffect), new PropertyMetadata(new Point(), PixelShaderConstantCallback(6)));

        private static readonly DependencyProperty ReflectionPlaneProperty =
            DependencyProperty.Register("ReflectionPlane", typeof(double), typeof(ReflectionEffect), new PropertyMetadata(0.0, PixelShaderConstantCallback(7)));

        /// <summary>
        /// Write-only. Each register holds one pair from a matrix column, e.g. register 1 gets
        /// (M11, M21). The third row and the fourth column are never passed to the shader.
        /// </summary>
        internal Matrix3D Matrix
        {
            set
            {
                SetValue(MatrixRow1Property, new Point(value.M11, value.M21));
                SetValue(MatrixRow2Property, new Point(value.M12, value.M22));
                SetValue(MatrixRow3Property, new Point(value.M13, value.M23));
                SetValue(MatrixOffsetXYProperty, new Point(value.OffsetX, value.OffsetY));
                SetValue(MatrixOffsetZProperty, value.OffsetZ);
            }
        }

        internal Point Eye
        {
            get { return (Point)GetValue(EyeProperty); }
            set
            {
                SetValue(EyeProperty, value);
            }
        }

        internal double ReflectionPlane
        {
            get { return (double)GetValue(ReflectionPlaneProperty); }
            set
            {
                SetValue(ReflectionPlaneProperty, value);
            }
        }

        /// <summary>
        /// Constant callbacks fire only when a value changes, so the defaults are pushed here once.
        /// Without this, defaults such as the (1,0) and (0,1) rows would never reach the shader.
        /// </summary>
        protected ReflectionEffect()
        {
            UpdateShaderValue(MatrixRow1Property);
            UpdateShaderValue(MatrixRow2Property);
            UpdateShaderValue(MatrixRow3Property);
            UpdateShaderValue(MatrixOffsetXYProperty);
            UpdateShaderValue(MatrixOffsetZProperty);
            UpdateShaderValue(EyeProperty);
            UpdateShaderValue(ReflectionPlaneProperty);
        }
    }

    /// <summary>
    /// Opacity Shader Effect
    /// </summary>
    public class ReflectionOpacityEffect : ReflectionEffect
    {
        #region DependencyProperty

        public static readonly DependencyProperty CoefficientProperty = DependencyProperty.Register("Coefficient", typeof(double), typeof(ReflectionOpacityEffect), new PropertyMetadata(3.0, PixelShaderConstantCallback(8)));
        
        public double Coefficient
        {
            get { return (double)GetValue(CoefficientProperty); }
            set { SetValue(CoefficientProperty, value); }
        }

        public static readonly DependencyProperty OffsetProperty = DependencyProperty.Register("Offset", typeof(double), typeof(ReflectionOpacityEffect), new PropertyMetadata(0.2, PixelShaderConstantCallback(9)));

        public double Offset
        {
            get { return (double)GetValue(OffsetProperty); }
            set { SetValue(OffsetProperty, value); }
        }

        #endregion
        public ReflectionOpacityEffect()
        {
            // The shader is loaded from a resource in this assembly. Its constants at registers 8
            // and 9 default to 3.0 and 0.2 and are pushed below for the same reason as in the base
            // constructor.
            PixelShader = new PixelShader() { UriSource = new System.Uri("/FennoRa.Extended;component/Effects/ReflectionOpacity.ps", System.UriKind.Relative) };
            UpdateShaderValue(CoefficientProperty);
            UpdateShaderValue(OffsetProperty);
        }
    }
}
