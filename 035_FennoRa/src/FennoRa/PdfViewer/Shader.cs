using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using System.Windows;

namespace FennoRa.PdfViewer
{
	/// <summary>
	/// This is a base class to represent Pdf Shader Objects
	/// </summary>
	abstract class PdfShader
	{
		/// <summary>
		/// Types of shaders defined in Pdf specification
		/// </summary>
		public const int FUNCTION_SHADING = 1;
		public const int AXIAL_SHADING = 2;
		public const int RADIAL_SHADING = 3;
		public const int FREE_FORM_SHADING = 4;
		public const int LATTICE_SHADING = 5;
		public const int COONS_PATCH_MESH_SHADING = 6;
		public const int TENSOR_PRODUCTS_MESH_SHADING = 7;

		private int type; // Shader type
		private ColorSpace colorSpace; // Colorspace of the shader

		/// <summary>
		/// Method to parse the shader dictionary and populate the necessary properties
		/// </summary>
		/// <param name="dic">The shader dictionary</param>
		public abstract void parse(Dictionary<string, object> dic);
		/// <summary>
		/// Method to create a silverlight Brush corresponding to the shader
		/// </summary>
		/// <returns>Brush corresponding to the specified shader type</returns>
		public abstract Brush GetBrush();

		/// <summary>
		/// Initializes the shader type
		/// </summary>
		/// <param name="type">Shader type</param>
		protected internal PdfShader(int type)
		{
			this.type = type;
		}

		/// <summary>
		/// Factory method to get the corresonding shader type from the shader dictionary
		/// </summary>
		/// <param name="dic">Shader dictionary</param>
		/// <returns>The corresponding shader</returns>
		public static PdfShader GetShader(Dictionary<string, object> dic)
		{
			PdfShader shader = null;
			double shadName;
			object o = null;

			// Find tyhe shader type from the parameter
			if (dic.TryGetValue("/ShadingType", out o))
			{
				if (o != null && double.TryParse(o.ToString(), out shadName))
				{
					// Create the shader corresponding to the type
					switch ((int)shadName)
					{
						// Only axial shading is built; every other type, including unknown
						// numbers, throws before the colour space is read.
						case AXIAL_SHADING:
							shader = new ShaderType2();
							break;

						case LATTICE_SHADING:
						case COONS_PATCH_MESH_SHADING:
						case TENSOR_PRODUCTS_MESH_SHADING:
						case FUNCTION_SHADING:
						case RADIAL_SHADING:
						default:
							throw new PdfParserException("Unsupported shader type: " + shadName);
					}
				}
			}
			// If /ShadingType is absent or not numeric, shader stays null and the colour space
			// switch below throws a NullReferenceException instead of a PdfParserException.
			o = null;
			// Parse the correct colorspace from the dictionary
			if (dic.TryGetValue("/ColorSpace", out o))
			{
				switch (o.ToString())
				{
					case "/Pattern":
						{
							shader.ColorSpace = ColorSpace.Pattern;
							break;
						}
					case "/DeviceGray":
						{
							shader.ColorSpace = ColorSpace.Gray;
							break;
						}
					case "/DeviceRGB":
						{
							shader.ColorSpace = ColorSpace.RGB;
							break;
						}
					case "/DeviceCMYK":
						{
							shader.ColorSpace = ColorSpace.CMYK;
							break;
						}
					// An unlisted colour space leaves the shader's default ColorSpace value, and
					// GetColor then produces no colour channels.
					default: break;
				}
			}
			else
			{
				throw new PdfParserException("No colorspace defined!");
			}
			// Parsing runs after the colour space is set; GetColor reads ColorSpace to decide how
			// many outputs to request.
			shader.parse(dic);
			return shader;
		}

		/// <summary>
		/// Get the shader type
		/// </summary>
		public virtual int Type
		{
			get { return type; }
		}

		/// <summary>
		/// Get the colorspace of the shader
		/// </summary>
		internal virtual ColorSpace ColorSpace
		{
			get { return colorSpace; }
			set { colorSpace = value; }
		}
	}

	/// <summary>
	/// This represents a Type2 shader in the Pdf specification
	/// </summary>
	class ShaderType2 : PdfShader
	{
		private Point axisStart; // Starting pint of the axis; only for type2 shaders
		private Point axisEnd; // End point of teh axis; only for type2 shaders
		private float minT = 0; // Beginning of the parametric variable for the shader gradient
		private float maxT = 1; // End of the parametric variable for the shader gradient
		private bool extendStart = false; // Should the starting edge of the shader gradient be extended
		private bool extendEnd = false; // Should the ending edge of the shader gradient be extended
		private PdfFunction[] functions; // Functions associated with the shader type

		/// <summary>
		/// Initializes an axial (Type2) shader
		/// </summary>
		public ShaderType2() : base(AXIAL_SHADING)
		{
		}

		/// <summary>
		/// Parse the shader dictionary and populate the necessary properties
		/// </summary>
		/// <param name="dic">Shader dictionary</param>
		public override void parse(Dictionary<string, object> dic)
		{
			object o = null;
			// Get the axis coordinates
			if (dic.TryGetValue("/Coords", out o) && o is List<object>)
			{
				List<object> coords = o as List<object>;
				// Coords must hold at least four numbers (x0 y0 x1 y1); fewer throws
				// ArgumentOutOfRangeException, and non-numeric text throws FormatException.
				Point startPoint = new Point(double.Parse(coords[0].ToString()), double.Parse(coords[1].ToString()));
				Point endPoint = new Point(double.Parse(coords[2].ToString()), double.Parse(coords[3].ToString()));
				this.AxisStart = startPoint;
				this.AxisEnd = endPoint;
			}
			else
			{
				throw new PdfParserException("No coordinates found!");
			}
			// Get the parametric variable bounds
			object o1 = null;
			// Without /Domain the defaults 0 and 1 are kept.
			if (dic.TryGetValue("/Domain", out o1) && o1 is List<object>)
			{
				List<object> domain = o1 as List<object>;
				this.MinT = float.Parse(domain[0].ToString());
				this.MaxT = float.Parse(domain[1].ToString());
			}
			object o2 = null;
			if (dic.TryGetValue("/Function", out o2))
			{
				// A /Function may be a reference, a direct dictionary or an array of functions;
				// any other form raises a PdfParserException.
				if (o2 is List<object>)
				{
					List<object> funcList = o2 as List<object>;
					functions = new PdfFunction[funcList.Count];
					for (int i = 0; i < funcList.Count; i++)
					{
						functions[i] = ReadFunction(funcList[i]);
					}
				}
				else
				{
					functions = new PdfFunction[] { ReadFunction(o2) };
				}
			}
			else
			{
				throw new PdfParserException("No function defined for shader!");
			}
			object o3 = null;
			//Get the extendibility of the shader
			if (dic.TryGetValue("/Extend", out o3) && o3 is List<object>)
			{
				List<object> ext = o3 as List<object>;
				// bool.Parse accepts only "true" or "false" text, ignoring case and surrounding
				// whitespace, so another token form throws FormatException.
				this.ExtendStart = bool.Parse(ext[0].ToString());
				this.ExtendEnd = bool.Parse(ext[1].ToString());
			}
		}

		/// <summary>
		/// Read one function from a reference or a direct dictionary
		/// </summary>
		/// <param name="item">Function entry</param>
		/// <returns>The function</returns>
		private static PdfFunction ReadFunction(object item)
		{
			PdfObject obj = item as PdfObject;
			Dictionary<string, object> funcDic = obj != null ? obj.Content as Dictionary<string, object> : item as Dictionary<string, object>;
			if (funcDic == null)
			{
				throw new PdfParserException("Invalid function defined for shader!");
			}
			PdfFunction f = PdfFunction.getFunction(funcDic);
			// Sampled functions need their stream data loaded before calculate can run; other
			// function types are stored as they are.
			if (obj != null && f is FunctionType0)
			{
				(f as FunctionType0).readSamples(obj.GetStreamData());
			}
			return f;
		}

		/// <summary>
		/// Starting point of the axis
		/// </summary>
		public virtual Point AxisStart
		{
			get { return axisStart; }
			set { axisStart = value; }
		}

		/// <summary>
		/// Ending point of the axis
		/// </summary>
		public virtual Point AxisEnd
		{
			get { return axisEnd; }
			set { axisEnd = value; }
		}

		/// <summary>
		/// Start of the parametric variable bound
		/// </summary>
		public virtual float MinT
		{
			get { return minT; }
			set { minT = value; }
		}

		/// <summary>
		/// End of the parametric variable bound
		/// </summary>
		public virtual float MaxT
		{
			get { return maxT; }
			set { maxT = value; }
		}

		/// <summary>
		/// Extendability of the shader domain from the start
		/// </summary>
		public virtual bool ExtendStart
		{
			get { return extendStart; }
			set { extendStart = value; }
		}

		/// <summary>
		/// Extendability of the shader domain from the end
		/// </summary>
		public virtual bool ExtendEnd
		{
			get { return extendEnd; }
			set { extendEnd = value; }
		}

		/// <summary>
		/// Get the array of functions that create the shader
		/// </summary>
		public virtual PdfFunction[] Functions
		{
			get { return functions; }
			set { functions = value; }
		}

		/// <summary>
		/// Get a Silverlight LinearGradientBrush to represent the shader
		/// </summary>
		/// <returns>Brush representing the shader</returns>
		public override System.Windows.Media.Brush GetBrush()
		{
			LinearGradientBrush brush = new LinearGradientBrush();
			// Absolute mapping places the axis in the shape's own coordinates rather than in 0..1
			// of its bounding box.
			brush.MappingMode = BrushMappingMode.Absolute;
			brush.StartPoint = AxisStart;
			brush.EndPoint = AxisEnd;
			Dictionary<double, Color> colorMap = new Dictionary<double, Color>();
			List<double> colorProgression = new List<double>();
			// A single stitching function gets one stop at 0, one at each bound, and one at 1,
			// with a bound equal to an earlier one added once; other functions are sampled at
			// fixed steps of 0.1.
			if (Functions.Length == 1 && Functions[0] is FunctionType3)
			{
				FunctionType3 f3 = Functions[0] as FunctionType3;

				// Stops use offsets 0..1 directly as the function input, so MinT and MaxT are not
				// applied here.
				colorMap[0] = GetColor(0, 1, 1);
				colorProgression.Add(0);
				for (int i = 0; i < f3.bounds.Length; i++)
				{
					float ind = f3.bounds[i];
					if (!colorMap.ContainsKey(ind))
					{
						colorMap[ind] = GetColor(ind, 1, 1);
						colorProgression.Add(ind);
					}
				}
				colorMap[1] = GetColor(1, 1, 1);
				colorProgression.Add(1);
			}
			else
			{
				// Repeated addition of 0.1 drifts, so the last step lands just below 1 or just
				// above it, and 1 itself may get no stop.
				for (double i = 0; i <= 1; i += 0.1)
				{

					colorMap[i] = GetColor(i, 1, 1);
					colorProgression.Add(i);
				}
			}
			GradientStopCollection gsc = new GradientStopCollection();
			foreach (double entry in colorProgression)
			{
				double gradPoint = (double)entry;
				// Offsets come from colorProgression, so stops keep the order they were added in;
				// the dictionary only supplies each offset's colour.
				gsc.Add(new GradientStop() { Color = colorMap[gradPoint], Offset = gradPoint });
			}
			brush.GradientStops = gsc;
			return brush;
		}

		/// <summary>
		/// Calculate the color of the shader at a parametric variable value
		/// </summary>
		/// <param name="t">Value of the parametric variable</param>
		/// <param name="w">Width of the drawing canvas</param>
		/// <param name="h">Height of the drawing canvas</param>
		/// <returns>A color calculated from the function(s)</returns>
		public virtual Color GetColor(double t, int w, int h)
		{
			PdfFunction[] sint = Functions;
			int x = 0;
			switch (this.ColorSpace)
			{
				case ColorSpace.RGB:
					// RGB, Gray and CMYK ask the functions for output channels; every other colour
					// space leaves x at 0, so each pixel holds only the alpha byte.
					x = 3;
					break;
				case ColorSpace.Gray:
					x = 1;
					break;
				case ColorSpace.CMYK:
					x = 4;
					break;
				case ColorSpace.Separation:
					break;
				case ColorSpace.Undefined:
					break;
				case ColorSpace.YCbCr:
					break;
				case ColorSpace.YCbCrK:
					break;
				case ColorSpace.Unknown:
					break;
				case ColorSpace.Pattern:
					break;
				case ColorSpace.Unsupported:
					break;
				default: break;
			}
			double[] inOut = new double[1];
			double[] numOut = new double[x];
			// Each pixel takes x colour bytes plus one alpha byte, e.g. RGB at 1 by 1 gives 4
			// bytes.
			byte[] rgb = new byte[w * h * (x + 1)];
			for (int i = 0; i < h; i++)
			{
				// Columns are walked in blocks of 8; w + 8 as the limit lets a last partial block
				// run, and the inner loop stops at w.
				for (int j = 0; j < w + 8; j += 8)
				{
					// Update input
					inOut[0] = t;

					// Fill in array
					if (sint.Length == 1)
					{
						sint[0].NumOutputs = x;
						sint[0].calculate(inOut, 0, numOut, 0);
					}
					else
					{
						for (int s = 0; s < sint.Length; s++)
						{
							sint[s].NumOutputs = 1;
							// With several functions, each writes its one result at an offset s in
							// numOut, one function per output slot.
							sint[s].calculate(inOut, 0, numOut, s);
						}
					}
					for (int deltaX = j; deltaX < j + 8 && deltaX < w; deltaX++)
					{
						int location = ((i * w) + deltaX) * (x + 1);
						for (int n = 0; n < x; n++)
						{
							// Outputs are taken to lie in 0..1; the cast to byte does not clamp
							// values outside that range.
							rgb[location + n] = (byte)(numOut[n] * 255);
						}
						rgb[location + x] = 255;
					}
				}
			}
			if (x == 1)
			{
				return System.Windows.Media.Color.FromArgb(rgb[1], rgb[0], rgb[0], rgb[0]);
			}
			if (x == 4)
			{
				return System.Windows.Media.Color.FromArgb(rgb[4],
					(byte)((255 - rgb[0]) * (255 - rgb[3]) / 255),
					(byte)((255 - rgb[1]) * (255 - rgb[3]) / 255),
					(byte)((255 - rgb[2]) * (255 - rgb[3]) / 255));
			}
			// With x of 0, rgb has only one byte, so reading index 3 throws
			// IndexOutOfRangeException.
			return System.Windows.Media.Color.FromArgb(rgb[3], rgb[0], rgb[1], rgb[2]);
		}
	}
}
