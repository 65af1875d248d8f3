namespace FennoRa.PdfViewer
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// PDF Function type 3, stitching subfunctions 
    /// </summary>
    internal class FunctionType3 : PdfFunction
    {
        /// <summary>
        /// An array of k 1-input functions making up the stitching function.
        /// </summary>
        private PdfFunction[] functions;

        /// <summary>
        /// An array of k - 1 numbers that, in combination with Domain, 
        /// define the intervals to which each function from the Functions 
        /// array applies.
        /// 
        /// Bounds elements shall be in order of increasing value, and each 
        /// value shall be within the domain defined by Domain
        /// </summary>
        internal float[] bounds;

        /// <summary>
        /// An array of 2 * k numbers that, taken in pairs, map each 
        /// subset 1 input value to the domain of the corresponding 
        /// functions.
        /// </summary>
        private float[] encode;

        /// <summary>
        /// Constructor.
        /// </summary>
        protected internal FunctionType3()
            : base(TYPE_3)
        {
        }

        /// <summary>
        /// This will parse the function from the dictionary/stream
        /// combination for the PDF document.
        /// </summary>
        /// <param name="dic">The Dictionary entries for this function.</param>
        protected internal override void parse(Dictionary<string, object> dic)
        {

            // NumInputs comes from the Domain that getFunction sets before parse, so this check
            // can run before anything else is read.
            if (NumInputs != 1)
            {
                throw new PdfParserException("Type 3 function only accepts a single input, so Domain should have just 2 elements");
            }

            // Parse "functions" array
            object val = null;
            if (dic.TryGetValue("/Functions", out val))
            {
                if (val is List<object>)
                {
                    List<object> list = val as List<object>;
                    functions = new PdfFunction[list.Count];
                    for (int i = 0; i < list.Count; i++)
                    {
                        if (list[i] is PdfObject)
                        {
                            functions[i] = PdfFunction.getFunction(
                                    (list[i] as PdfObject).Content as Dictionary<string, object>);
                        }
                    }
                }
            }
            else
            {
                throw new PdfParserException("Functions required for function type 3!");
            }

            // k is the number of subfunctions. Bounds must have exactly k - 1 entries to split the
            // domain into k intervals.
            int k = functions.Length;
            // Parse "bounds" array

            if (!dic.TryGetValue("/Domain", out val) || !(val is List<object>))
            {
                throw new PdfParserException("domain required for function type 3!");
            }
            if (dic.TryGetValue("/Bounds", out val) && val is List<object>)
            {
                List<object> list = val as List<object>;
                if (list.Count != k - 1)
                {
                    throw new PdfParserException("Bounds array length "
                            + list.Count + " should be " + (k - 1)
                            + " with functions array length " + functions.Length);
                }
                else
                {
                    bounds = new float[list.Count];
                    for (int i = 0; i < list.Count; i++)
                    {
                        bounds[i] = float.Parse(list[i].ToString());
                    }
                }
            }
            else
            {
                throw new PdfParserException("Bounds required for function type 3!");
            }
            // Encode needs two entries per subfunction, since doFunction reads encode[2i] and
            // encode[2i + 1].
            if (dic.TryGetValue("/Encode", out val) && val is List<object>)
            {
                List<object> list = val as List<object>;
                // Parse "encoding" array
                encode = new float[list.Count];
                for (int i = 0; i < list.Count; i++)
                {
                    encode[i] = float.Parse(list[i].ToString());
                }
            }
            else
            {
                throw new PdfParserException("Encode required for function type 3!");
            }
        }

        /// <summary>
        /// Execute the functions.
        /// </summary>
        /// <param name="inputs">The inputs to the function.</param>
        /// <param name="inputOffset">The offset into the inputs</param>
        /// <param name="outputs">The outputs of the function.</param>
        /// <param name="outputOffset">The offset into the outputs buffer</param>
        protected internal override void doFunction(double[] inputs,
                int inputOffset, double[] outputs, int outputOffset)
        {
            // Find the sub-function to call
            double x = inputs[inputOffset];
            // i counts the bounds at or below x, which selects the subfunction. A value equal to a
            // bound goes to the interval on its right. Example: Domain [0 1], Bounds [0.3 0.7] and
            // x 0.5 give i = 1 and the interval [0.3 0.7].
            int i = 0;
            while (i < bounds.Length && x >= bounds[i])
            {
                i++;
            }

            // Clip to our domain
            float rangeMin = (i == 0) ? getDomain(0) : bounds[i - 1];
            float rangeMax = (i == bounds.Length) ? getDomain(1) : bounds[i];

            // Encode the input to this range
            double newX = interpolate(x, rangeMin, rangeMax, encode[i * 2], encode[i * 2 + 1]);

            // The subfunction writes straight into the caller's outputs. NumOutputs is copied onto
            // it so that a subfunction without Range, whose count would otherwise stay 0, yields
            // the expected number of values. A subfunction with Range keeps its own count.
            double[] tmp = new double[] { newX };
            functions[i].NumOutputs = NumOutputs;
            functions[i].calculate(tmp, 0, outputs, outputOffset);
        }

        /// <summary>
        /// Converts x linearly from the scale (xmin, xmax) to the scale (ymin, ymax).
        /// 
        /// @param x Current value (needs to be converted)
        /// 
        /// @param xmin Minimum of the current scale
        /// 
        /// @param xmax Maximum of the current scale
        /// 
        /// @param ymin Minimum of the new scale
        /// 
        /// @param ymax Maximum of the new scale
        /// 
        /// @return Converted value x according to ymin and ymax
        /// 
        /// NOTE: ymax can also be smaller than ymin (e.g. during decoding).
        /// </summary>
        public static double interpolate(double x, double xmin, double xmax, double ymin, double ymax)
        {
            // Example: x 0.5 in [0.3, 0.7] mapped to [0, 1] gives 0.5. When xmin equals xmax, the
            // division yields infinity or NaN.
            double interpolatedvalue = ((ymax - ymin) / (xmax - xmin));

            interpolatedvalue *= (x - xmin);
            interpolatedvalue += ymin;

            return interpolatedvalue;
        }
    }
}
