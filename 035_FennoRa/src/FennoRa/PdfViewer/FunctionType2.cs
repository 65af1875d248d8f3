namespace FennoRa.PdfViewer
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// PDF Function type 2 processor, exponential interpolation function 
    /// </summary>
    internal class FunctionType2 : PdfFunction
    {
        /// <summary>
        /// var n.
        /// </summary>
        private float n;

        /// <summary>
        /// The array of c0's. 
        /// Default [0.0]
        /// </summary>
        private float[] c0 = new float[] { 0 };

        /// <summary>
        /// The array of c1's. 
        /// Default [1.0] 
        /// All numbers must each all be in range.
        /// </summary>
        private float[] c1 = new float[] { 1 };

        /// <summary>
        /// Constructor.
        /// </summary>
        public FunctionType2()
            : base(TYPE_2)
        {
        }

        /// <summary>
        /// parse this function and get it ready to be executed.
        /// </summary>
        /// <param name="dic">The dictionary that defines this function.</param>
        protected internal override void parse(Dictionary<string, object> dic)
        {
            // N is required. When C0 or C1 is absent, it keeps its one-element default, [0] or
            // [1], which only covers output 0.
            object val = null;
            if (dic.TryGetValue("/N", out val))
            {
                N = float.Parse(val.ToString());
            }
            else
            {
                throw new PdfParserException("Exponent required for function type 2!");
            }

            if (dic.TryGetValue("/C0", out val) && val is List<object>)
            {
                List<object> list = val as List<object>;
                float[] values = new float[list.Count];
                for (int i = 0; i < list.Count; i++)
                {
                    values[i] = float.Parse(list[i].ToString());
                }
                C0 = values;
            }

            if (dic.TryGetValue("/C1", out val) && val is List<object>)
            {
                List<object> list = val as List<object>;
                float[] values = new float[list.Count];
                for (int i = 0; i < list.Count; i++)
                {
                    values[i] = float.Parse(list[i].ToString());
                }
                this.C1 = values;
            }
        }

        /// <summary>
        /// Execute the functions.
        /// </summary>
        /// <param name="inputs">The inputs to the function.</param>
        /// <param name="inputOffset">The offset into the inputs</param>
        /// <param name="outputs">The outputs of the function.</param>
        /// <param name="outputOffset">The offset into the outputs buffer</param>
        protected internal override void doFunction(double[] inputs, int inputOffset, double[] outputs, int outputOffset)
        {
            // This computes C0 + x^N * (C1 - C0), so x = 0 gives C0 and x = 1 gives C1. Example:
            // C0 [0], C1 [1], N 2 and x 0.5 give 0.25. Math.Pow returns NaN for a negative x with
            // a non-integer N. The loop runs NumOutputs times, which is 0 without Range unless a
            // caller sets it.
            double x = inputs[inputOffset];
            for (int j = 0; j < NumOutputs; j++)
            {
                outputs[j + outputOffset] = getC0(j) +
                        (Math.Pow(x, N) * (getC1(j) - getC0(j)));
            }
        }

        /// <summary>
        /// var n. Any number may be raised to zero, so N can be any value 
        /// (zero and above). 
        /// A value less than 1.0 makes the graph reach Y faster.
        /// A value greater than 1.0 makes it slower.
        /// A value equal to 1.0 gives a linear relationship between the 
        /// X and Y axes
        /// </summary>
        public virtual float N
        {
            get { return n; }
            set { n = value; }
        }

        /// <summary>
        /// Get the value of C0 from the given index.
        /// </summary>
        /// <param name="index">The index into the C0 array.</param>
        /// <returns>A C0 value.</returns>
        public virtual float getC0(int index)
        {
            return c0[index];
        }

        /// <summary>
        /// the array of c0's.
        /// </summary>
        protected internal virtual float[] C0
        {
            set
            {
                this.c0 = value;
            }
        }

        /// <summary>
        /// Get the value of C1 from the given index.
        /// </summary>
        /// <param name="index">The index into the C1 array.</param>
        /// <returns>A C1 value.</returns>
        public virtual float getC1(int index)
        {
            return c1[index];
        }

        /// <summary>
        /// the array of c1's.
        /// </summary>
        protected internal virtual float[] C1
        {
            set
            {
                this.c1 = value;
            }
        }
    }
}
