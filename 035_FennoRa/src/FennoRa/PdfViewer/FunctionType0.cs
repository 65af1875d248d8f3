namespace FennoRa.PdfViewer
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// FunctionType 0 for PdfFunction.
    /// </summary>
    internal class FunctionType0 : PdfFunction
    {

        /// <summary>
        /// linear interpolation for function 0, the default value.
        /// </summary>
        protected internal const int LINEAR_INTERPOLATION = 1;
        /// <summary>
        /// Cubic interpolation for function 0 (undocumented by the PDF spec).
        /// </summary>
        protected internal const int CUBIC_INTERPOLATION = 3;

        /// <summary>
        /// Each input parameter has a 'size', which is a number of possible
        /// values that that input parameter may take on. This array contains an
        /// entry for each input parameter.
        /// </summary>
        private int[] size;

        /// <summary>
        /// Bits per sample is the number of bits used to represent each sample.
        /// </summary>
        private int bitsPerSample;

        /// <summary>
        /// The order of interpolate to perform, probably linear or cubic.
        /// </summary>
        private int order = LINEAR_INTERPOLATION;

        /// <summary>
        /// An array of ranges for encoding each input parameter.  
        /// This is optional because this can be linear from 0 to size-1 
        /// which is the default.
        /// </summary>
        private float[] encode;

        /// <summary>
        /// An array of ranges for decoding each output parameter.  
        /// This is optional because this can be linear from range 0 to 
        /// (2^bitspersample)-1.
        /// </summary>
        private float[] decode;

        /// <summary>
        /// The samples table that defines this function
        /// The table has a table of samples for each input parameter
        /// the inner table is a table of samples for each output parameter.
        /// </summary>
        private int[][] samples;

        /// <summary>
        /// Constructor.
        /// </summary>
        protected internal FunctionType0()
                : base(TYPE_0)
        {
        }

        /// <summary>
        /// This will parse the function from the dictionary/stream 
        /// combination for the PDF document.
        /// </summary>
        /// <param name="dic">The Dictionary entries for this function.</param>
        protected internal override void parse(Dictionary<string, object> dic)
        {
            // parse runs after getFunction has set Domain and Range, so NumInputs and NumOutputs
            // are already known here. Size needs one entry of at least 1 per input. Extra entries
            // are accepted.
            object val = null;
            if (dic.TryGetValue("/Size", out val) && val is List<object>)
            {
                List<object> list = val as List<object>;
                int[] sizes = new int[list.Count];
                for (int i = 0; i < list.Count; i++)
                {
                    sizes[i] = int.Parse(list[i].ToString());
                    if (sizes[i] < 1)
                    {
                        throw new PdfParserException("Invalid Size in function type 0: " + sizes[i]);
                    }
                }
                if (sizes.Length < NumInputs)
                {
                    throw new PdfParserException("Size array too short for function type 0!");
                }
                Size = sizes;
            }
            else
            {
                throw new PdfParserException("No Domain specified in size!");
            }

            // BitsPerSample must lie in 1..32 because readSamples packs each sample into an int.
            if (dic.TryGetValue("/BitsPerSample", out val))
            {
                BitsPerSample = int.Parse(val.ToString());
                if (BitsPerSample < 1 || BitsPerSample > 32)
                {
                    throw new PdfParserException("Invalid BitsPerSample in function type 0: " + BitsPerSample);
                }
            }
            else
            {
                throw new PdfParserException("BitsPerSample required for function type 0!");
            }

            // Any Order other than LINEAR_INTERPOLATION takes the cubic branch in doFunction,
            // which also interpolates linearly.
            if (dic.TryGetValue("/Order", out val))
            {
                Order = int.Parse(val.ToString());
            }

            // Encode and Decode are optional. When they are absent, getEncode and getDecode supply
            // defaults. When present, they need two entries per input or output, and longer arrays
            // are accepted.
            if (dic.TryGetValue("/Encode", out val) && val is List<object>)
            {
                List<object> list = val as List<object>;
                float[] encoded = new float[list.Count];
                for (int i = 0; i < list.Count; i++)
                {
                    encoded[i] = float.Parse(list[i].ToString());
                }
                if (encoded.Length < 2 * NumInputs)
                {
                    throw new PdfParserException("Encode array too short for function type 0!");
                }
                Encode = encoded;
            }

            if (dic.TryGetValue("/Decode", out val) && val is List<object>)
            {
                List<object> list = val as List<object>;
                float[] decoded = new float[list.Count];
                for (int i = 0; i < list.Count; i++)
                {
                    decoded[i] = float.Parse(list[i].ToString());
                }
                if (decoded.Length < 2 * NumOutputs)
                {
                    throw new PdfParserException("Decode array too short for function type 0!");
                }
                Decode = decoded;
            }
        }

        /// <summary>
        /// Execute the functions.
        /// </summary>
        /// <param name="inputs">The inputs to the function.</param>
        /// <param name="inputOffset">The offset into the inputs</param>
        /// <param name="outputs">The outputs of the function.</param>
        /// <param name="outputOffset">The offset into the outputs buffer</param>
        protected internal override void doFunction(double[] inputs, int inputOffset,
                double[] outputs, int outputOffset)
        {
            // Each input is mapped from its Domain pair to its Encode pair, then clamped to [0,
            // Size_i - 1] so its floor and ceiling stay valid sample indexes. Example: Domain [0
            // 1], Size 5 and default Encode [0 4] turn input 0.3 into 1.2.
            double[] encoded = new double[NumInputs];
            for (int i = 0; i < NumInputs; i++)
            {
                // Encode input coordinates
                encoded[i] = interpolate(inputs[i + inputOffset], getDomain(2 * i),
                        getDomain(2 * i + 1), getEncode(2 * i), getEncode(2 * i + 1));

                // Encoded value is clipped to the domain of the function
                encoded[i] = Math.Max(encoded[i], 0);
                encoded[i] = Math.Min(encoded[i], getSize(i) - 1);
            }

            // Encode output coordinates
            for (int j = 0; j < NumOutputs; j++)
            {
                if (Order == LINEAR_INTERPOLATION)
                {
                    outputs[j + outputOffset] = multilinearInterpolate(encoded, j);
                }
                else
                {
                    outputs[j + outputOffset] = multicubicInterpolate(encoded, j);
                }
            }
            // Interpolated samples lie in 0..2^BitsPerSample - 1 and are mapped onto the Decode
            // pair, or the Range pair by default. Example: with 8 bits and Decode [0 1], sample
            // 127.5 gives 0.5.
            for (int j = 0; j < NumOutputs; j++)
            {
                outputs[j + outputOffset] = interpolate(outputs[j + outputOffset], 0,
                        (float)Math.Pow(2, BitsPerSample) - 1, getDecode(2 * j), getDecode(2 * j + 1));
            }
        }

        /// <summary>
        /// Get the size value at the specified dimension.
        /// </summary>
        /// <param name="dimension">The 0 based dimension index.</param>
        /// <returns>The size for the given dimension.</returns>
        protected internal virtual int getSize(int dimension)
        {
            return size[dimension];
        }

        /// <summary>
        /// gets the list of values indicating the number of samples in each dimension of the table.
        /// </summary>
        /// <param name="array">The new sizes.</param>
        protected internal virtual int[] Size
        {
            set
            {
                size = value;
            }
        }

        /// <summary>
        /// The number of bits per sample in the stream part of this PDF function.
        /// </summary>
        /// <returns>The number of bits per sample.</returns>
        protected internal virtual int BitsPerSample
        {
            get
            {
                return bitsPerSample;
            }
            set
            {
                bitsPerSample = value;
            }
        }

        /// <summary>
        /// gets the order of interpolation between samples. 
        /// 
        /// It will be one of LINEAR_INTERPOLATION or CUBIC_INTERPOLATION.  
        /// </summary>
        protected internal virtual int Order
        {
            get
            {
                return order;
            }
            set
            {
                order = value;
            }
        }

        /// <summary>
        /// Get an encode value for the given index.
        /// </summary>
        /// <param name="i">The index into the encode array.</param>
        /// <returns>An encode value.</returns>
        protected internal virtual float getEncode(int i)
        {
            if (encode != null)
            {
                return encode[i];
            }

            // The default Encode is [0, Size_i - 1] per input, and odd index i belongs to input i
            // / 2. Example: Size [5 3] gives [0 4 0 2].
            if (i % 2 == 0)
            {
                return 0;
            }
            else
            {
                return getSize(i / 2) - 1;
            }
        }

        /// <summary>
        /// gets an array of values providing the linear mapping of sample argument values 
        /// to the range of the function's sample table. It has two values for each input value,
        /// defaulting to [0 (Size_i - 1)] for each i from 0 to m-1.
        /// </summary>
        protected internal virtual float[] Encode
        {
            set
            {
                encode = value;
            }
        }

        /// <summary>
        /// gets an array of values providing the linear mapping of sample argument values 
        /// to the range of the function's sample table. It has two values for each output 
        /// value, defaulting to the function's Range array. If specified, this entry overrides 
        /// the Range array for the purpose of mapping interpolated sample values (but not for 
        /// clipping the final output.
        /// </summary>
        /// <param name="i">The index into the decode value to get.</param>
        /// <returns>A decode value.</returns>
        protected internal virtual float getDecode(int i)
        {
            if (decode != null)
            {
                return decode[i];
            }
            return getRange(i);
        }

        /// <summary>
        /// gets an array of values providing the linear mapping of sample argument values 
        /// to the range of the function's sample table. It has two values for each output 
        /// value, defaulting to the function's Range array. If specified, this entry overrides 
        /// the Range array for the purpose of mapping interpolated sample values (but not for 
        /// clipping the final output.
        /// </summary>
        protected internal virtual float[] Decode
        {
            set
            {
                decode = value;
            }
        }

        /// <summary>
        /// get the PDF function value from this table of values.
        /// The size of the values array must be the size of the input,
        /// the size of the od offset must be the size of the output
        /// </summary>
        /// <param name="values">The multi-dimensional array of values to look for.</param>
        /// <param name="od">The offset for output to look at.</param>
        /// <returns>The value from the array at specified offset for the output.</returns>
        protected internal virtual int getSample(int[] values, int od)
        {
            // Samples are stored with the first input varying fastest. Example: Size [4 3] with
            // indexes [2 1] gives 2 + 4 * 1 = 6.
            int nSamples = 1;
            int sampleIndex = 0;
            for (int i = 0; i < values.Length; i++)
            {
                sampleIndex += nSamples * values[i];
                nSamples *= getSize(i);
            }
            return samples[sampleIndex][od];
        }

        /// <summary>
        /// set the samples from the stream part of this pdf function.
        /// </summary>
        /// <param name="array">The new samples value.</param>
        protected internal virtual int[][] Samples
        {
            set
            {
                samples = value;
            }
        }

        /// <summary>
        /// Extract the samples from the given byte buffer.
        /// The number of samples will depend on the PdfFunction type.
        /// </summary>
        public void readSamples(byte[] buf)
        {
            // The buffer must hold a full entry of NumOutputs samples for every table cell.
            // Dividing maxSamples by the running product, rather than multiplying, keeps the check
            // from overflowing int. Example: 30 bytes with 3 outputs of 8 bits gives 240 / 24 = 10
            // cells, so Size [2 5] passes and Size [3 4] fails at 4 > 10 / 3.
            long availableBits = (long)buf.Length * 8;
            // Math.Max keeps the divisor nonzero when NumOutputs is 0.
            long bitsPerEntry = (long)Math.Max(NumOutputs, 1) * BitsPerSample;
            long maxSamples = Math.Min(availableBits / bitsPerEntry, int.MaxValue);
            int nSamples = 1;
            int i;
            for (i = 0; i < NumInputs; i++)
            {
                if (getSize(i) > maxSamples / nSamples)
                {
                    throw new PdfParserException("Sample data too short for function type 0!");
                }
                nSamples *= getSize(i);
            }

            // Create a new Array. This array is similar to the array read from the
            // Stream. However, each element in the array is itself an array of
            // length m, where m is the number of output parameters
            int[][] values = global::RectangularArrays.ReturnRectangularIntArray(nSamples, NumOutputs);
            int bitPos = 0;
            int bytePos = 0;
            int tableIndex = 0;
            // tableIndex stops the inner loop once all nSamples cells are filled, so only the
            // first pass of the outer loop reads data.
            for (i = 0; i < NumInputs; i++)
            {
                for (int j = 0; j < nSamples && tableIndex < nSamples; j++)
                {
                    for (int k = 0; k < NumOutputs; k++)
                    {
                        // Samples are read most significant bit first and may straddle byte
                        // boundaries. Example: with 4 bits per sample, byte 0xAB yields 0xA, then
                        // 0xB.
                        int value = 0;
                        int bitsNeeded = BitsPerSample;
                        byte currentByte = buf[bytePos];
                        while (bitsNeeded > 0)
                        {
                            int realBit = (currentByte >> (7 - bitPos) & 0x01);
                            value |= (realBit << (bitsNeeded - 1));
                            bitPos++;
                            if (bitPos == 8)
                            {
                                bitPos = 0;
                                bytePos++;
                                // The next byte is loaded only while bits of this sample remain,
                                // so a sample ending exactly at the buffer end does not index past
                                // it. The next sample loads buf[bytePos] itself.
                                if (bitsNeeded > 1)
                                {
                                    currentByte = buf[bytePos];
                                }
                            }
                            bitsNeeded--;
                        }
                        values[tableIndex][k] = value;
                    }
                    tableIndex++;
                }
            }

            Samples = values;
        }

        /// <summary>
        /// Perform multidimensional linear interpolation between the closest
        /// cell corners.
        /// 
        /// The upper bound for n is 2**m, where m = #inputs
        /// 
        /// </summary>
        private double multilinearInterpolate(double[] encoded, int od)
        {
            // Each fractional part lies in [0, 1).
            float[] distance = new float[encoded.Length];
            int i;
            for (i = 0; i < distance.Length; i++)
            {
                distance[i] = (float)(encoded[i] - Math.Floor(encoded[i]));
            }

            // The walk starts at the corner at the floor of every coordinate and heads toward the
            // ceiling corner, stepping each time along the input with the largest remaining
            // fraction. Bit i of map means input i uses its ceiling. Each step adds that fraction
            // times the difference between the new corner and the previous one. Example with two
            // inputs at (1.25, 3.5): start at s(1,3), add 0.5 * (s(1,4) - s(1,3)), then add 0.25 *
            // (s(2,4) - s(1,4)). This reads m + 1 samples rather than 2^m.
            int map = 0;
            double outer = getSample(encoded, map, od);
            double outerOld = outer;
            for (int x = 0; x < distance.Length; x++)
            {
                int minDistance = 0;
                // Starting at -1 lets a zero fraction still be picked. Setting a used entry to -1
                // removes it from later passes.
                float minValue = -1;
                for (int j = 0; j < distance.Length; j++)
                {
                    if (distance[j] > minValue)
                    {
                        minValue = distance[j];
                        minDistance = j;
                    }
                }
                map |= (1 << minDistance);
                double newSample = getSample(encoded, map, od);
                outer = outer + (distance[minDistance] * (newSample - outerOld));
                outerOld = newSample;
                distance[minDistance] = -1;
            }
            return outer;
        }

        /// <summary>
        /// Defaults to multi-linear interpolation.
        /// </summary>
        private double multicubicInterpolate(double[] encoded, int od)
        {
            return multilinearInterpolate(encoded, od);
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
            // Example: interpolate(0.5, 0, 1, 0, 255) gives 127.5, and swapping ymin and ymax
            // gives the mirrored value 127.5 from the other end. When xmin equals xmax, the
            // division yields infinity or NaN.
            double interpolatedvalue = ((ymax - ymin) / (xmax - xmin));

            interpolatedvalue *= (x - xmin);
            interpolatedvalue += ymin;

            return interpolatedvalue;
        }

        /// <summary>
        /// Gets the largest value previous to this value (index-wise) in the 
        /// sample array.
        /// </summary>
        /// <param name="encoded">The encoded values look at.</param>
        /// <param name="map">The current node in the sample space.</param>
        /// <param name="od">The offset for output to look at.</param>
        /// <returns>The value from the array float the specified offset for the output.</returns>
        private double getSample(double[] encoded, int map, int od)
        {
            int[] values = new int[encoded.Length];
            for (int i = 0; i < values.Length; i++)
            {
                if ((map & (1 << i)) == 0)
                {
                    values[i] = (int)Math.Floor(encoded[i]);
                }
                else
                {
                    values[i] = (int)Math.Ceiling(encoded[i]);
                }
            }
            return getSample(values, od);
        }
    }
}
