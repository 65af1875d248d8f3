namespace FennoRa.PdfViewer
{
    using System;
    using System.Collections.Generic;
    using Math = global::System.Math;

    /// <summary>
    /// A single function in a PDF document.
    /// </summary>
    internal abstract class PdfFunction
    {
        /// <summary>
        /// a type 0 function.
        /// </summary>
        public const int TYPE_0 = 0;
        /// <summary>
        /// a type 2 function.
        /// </summary>
        public const int TYPE_2 = 2;
        /// <summary>
        /// a type 3 function.
        /// </summary>
        public const int TYPE_3 = 3;
        /// <summary>
        /// a type 4 function.
        /// </summary>
        public const int TYPE_4 = 4;

        /// <summary>
        /// The type of this function, it will be on of the TYPE_X constants above.
        /// </summary>
        private int type;

        /// <summary>
        /// Optional array of 2^m values that must be within the specified Domain.
        /// </summary>
        private float[] domain;

        /// <summary>
        /// Optional array of 2^n values that must be within the specified Range.
        /// </summary>
        private float[] range;

        /// <summary>
        /// The number of outputs this function collapses to (n).
        /// </summary>
        private int numOutputs;

        /// <summary>
        /// The function to execute the function.
        /// </summary>
        /// <param name="inputs">The inputs to the function.</param>
        /// <param name="inputOffset">The offset into the inputs</param>
        /// <param name="outputs">The outputs of the function.</param>
        /// <param name="outputOffset">The offset into the outputs buffer</param>
        protected internal abstract void doFunction(double[] inputs, int inputOffset, double[] outputs, int outputOffset);

        /// <summary>
        /// Parses the function from its dictionary entries.
        /// </summary>
        /// <param name="obj">The dictionary entries for this function.</param>
        protected internal abstract void parse(Dictionary<string, object> obj);

        /// <summary>
        /// Get the FunctionType for the specified dictionary.
        /// </summary>
        /// <param name="dic">A document dictionary.</param>
        /// <returns>The function extracted from the dictionary.</returns>
        public static PdfFunction getFunction(Dictionary<string, object> dic)
        {
            PdfFunction retval = null;
            int functionType;
            float[] domain = null;
            float[] range = null;
            object val = null;
            // FunctionType and Domain are required for every type, and Range only for type 0.
            // TYPE_4 has no case, so it falls through to the unsupported-type error.
            if (dic.TryGetValue("/FunctionType", out val))
            {
                functionType = int.Parse(val.ToString());
            }
            else
            {
                throw new PdfParserException("No FunctionType specified in function!");
            }

            if (dic.TryGetValue("/Domain", out val) && val is List<object>)
            {
                List<object> array = val as List<object>;
                domain = new float[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    domain[i] = float.Parse(array[i].ToString());
                }
            }
            else
            {
                throw new PdfParserException("No Domain specified in function!");
            }

            if (dic.TryGetValue("/Range", out val) && val is List<object>)
            {
                List<object> array = val as List<object>;
                range = new float[array.Count];
                for (int i = 0; i < array.Count; i++)
                {
                    range[i] = float.Parse(array[i].ToString());
                }
            }

            switch (functionType)
            {
                case TYPE_0:
                    if (range == null)
                    {
                        throw new PdfParserException("No Range specified in Type 0 Function!");
                    }
                    retval = new FunctionType0();
                    break;
                case TYPE_2:
                    retval = new FunctionType2();
                    break;
                case TYPE_3:
                    retval = new FunctionType3();
                    break;
                default:
                    throw new PdfParserException("Unsupported function type: " + functionType);
            }

            // Domain and Range must be assigned before parse, because the subclasses read
            // NumInputs and NumOutputs while parsing.
            retval.Domain = domain;
            if (range != null)
            {
                retval.Range = range;
            }
            retval.parse(dic);
            return retval;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        protected internal PdfFunction(int type)
        {
            this.type = type;
        }

        /// <summary>
        /// The FunctionType of this PdfFunction.
        /// </summary>
        /// <returns>NumericType integer; one of the TYPE_X constants defined in this interface</returns>
        public virtual int Type
        {
            get
            {
                return type;
            }
        }

        /// <summary>
        /// The number of inputs to this function, will be m.
        /// </summary>
        /// <returns>An integer representing the number of inputs to this function</returns>
        public virtual int NumInputs
        {
            get
            {
                // Domain holds two entries per input, and an odd trailing entry is ignored.
                // Example: [0 1 0 1] gives 2.
                return domain.Length / 2;
            }
        }

        /// <summary>
        /// The number of output values, will be n.
        /// </summary>
        /// <returns>An integer representing the number of outputs from this function</returns>
        public virtual int NumOutputs
        {
            get
            {
                // A Range array takes precedence over the stored value, so the setter only takes
                // effect on functions without Range.
                if (range == null)
                {
                    return numOutputs;
                }
                else
                {
                    return range.Length / 2;
                }
            }
            set
            {
                this.numOutputs = value;
            }
        }

        /// <summary>
        /// get a domain element.
        /// </summary>
        /// <param name="i">The 0 based index into the domain array.</param>
        /// <returns>The domain value for the index.</returns>
        protected internal virtual float getDomain(int i)
        {
            return domain[i];
        }

        /// <summary>
        /// array of {@link #getNumberOfInputParameters() m} Domain.
        /// </summary>
        /// <param name="array">The new domain.</param>
        protected internal virtual float[] Domain
        {
            set
            {
                domain = value;
            }
        }

        /// <summary>
        /// get a range element.
        /// </summary>
        /// <param name="i">The 0 based index into the range array.</param>
        /// <returns>The range value for the index to the range array.</returns>
        protected internal virtual float getRange(int i)
        {
            if (range == null)
            {
                // Without Range, the lower bound is float.Epsilon, the smallest positive float,
                // not zero. calculate clips outputs only when Range exists, so these defaults
                // reach other callers such as getDecode.
                if ((i % 2) == 0)
                {
                    return float.Epsilon;
                }
                else
                {
                    return float.MaxValue;
                }
            }
            return range[i];
        }

        /// <summary>
        /// array of 2 * {@link #getNumberOfOutputParameters() n} elements, specifying
        /// the range of output values.
        /// </summary>
        /// <param name="array">The new array.</param>
        protected internal virtual float[] Range
        {
            set
            {
                range = value;
            }
        }

        /// <summary>
        /// Execute this function and return the outputs.  Optional inputs will be filled.
        /// </summary>
        /// <param name="inputs">The inputs used to execute this function.</param>
        /// <returns>The outputs of the function</returns>
        public virtual double[] calculate(double[] inputs)
        {
            // With no Range and NumOutputs never set, this array is empty.
            double[] outputs = new double[NumOutputs];
            calculate(inputs, 0, outputs, 0);
            return outputs;
        }

        /// <summary>
        /// Execute this function and return the outputs. 
        /// </summary>
        /// <param name="inputs">The inputs to the function.</param>
        /// <param name="inputOffset">The offset into the inputs</param>
        /// <param name="outputs">The outputs of the function.</param>
        /// <param name="outputOffset">The offset into the outputs buffer</param>
        /// <returns>The set of outputs that the function operated on.</returns>
        public virtual double[] calculate(double[] inputs, int inputOffset,
                double[] outputs, int outputOffset)
        {
            // Check validity of inputs
            if (inputs.Length - inputOffset < NumInputs)
            {
                throw new ArgumentException("Wrong number of inputs to function!");
            }

            // ... and outputs
            if (range != null && outputs.Length - outputOffset < NumOutputs)
            {
                // The outputs length is checked only when Range is set.
                throw new ArgumentException("Wrong number of outputs for function!");
            }

            // Clip inputs to domain
            for (int i = 0; i < NumInputs; i++)
            {
                // The clipped inputs are written back into the caller's array, so the caller sees
                // its inputs changed.
                inputs[inputOffset + i] = Math.Max(inputs[inputOffset + i], getDomain(2 * i));
                inputs[inputOffset + i] = Math.Min(inputs[inputOffset + i], getDomain(2 * i + 1));
            }

            // Do the calculation
            doFunction(inputs, inputOffset, outputs, outputOffset);

            // Clip outputs to range
            for (int i = 0; range != null && i < NumOutputs; i++)
            {
                // Clipping to Range happens after doFunction and only when Range exists. Values
                // decoded through a Decode array wider than Range are therefore pulled back here.
                outputs[outputOffset + i] = Math.Max(outputs[outputOffset + i], getRange(2 * i));
                outputs[outputOffset + i] = Math.Min(outputs[outputOffset + i], getRange(2 * i + 1));
            }

            return outputs;
        }

    }

}
