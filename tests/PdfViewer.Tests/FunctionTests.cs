using System.Collections.Generic;
using Xunit;

namespace FennoRa.PdfViewer.Tests
{
    public class FunctionTests
    {
        static List<object> Array(params object[] items)
        {
            return new List<object>(items);
        }

        [Fact]
        public void ExponentialFunctionFillsPartOfALargerBuffer()
        {
            // three outputs into the four-slot buffer of a Separation tint, then one output at
            // offset 1 with its input at offset 1
            var rgb = PdfFunction.getFunction(new Dictionary<string, object> {
                { "/FunctionType", 2 }, { "/Domain", Array(0, 1) }, { "/Range", Array(0, 1, 0, 1, 0, 1) },
                { "/C0", Array(0, 0, 0) }, { "/C1", Array(1, 0, 1) }, { "/N", 1 } });
            Assert.Equal(new[] { 0.5, 0, 0.5, 0 }, rgb.calculate(new[] { 0.5 }, 0, new double[4], 0));

            var gray = PdfFunction.getFunction(new Dictionary<string, object> {
                { "/FunctionType", 2 }, { "/Domain", Array(0, 1) }, { "/Range", Array(0, 1) }, { "/N", 1 } });
            Assert.Equal(new[] { 0, 0.25, 0 }, gray.calculate(new[] { 9, 0.25 }, 1, new double[3], 1));
        }

        [Fact]
        public void SampledFunctionOfTwoInputsReadsAndInterpolatesEverySample()
        {
            // 2 x 3 samples of f(x, y) = 100 x; the Range maps samples to outputs as they are
            var f = (FunctionType0)PdfFunction.getFunction(new Dictionary<string, object> {
                { "/FunctionType", 0 }, { "/Domain", Array(0, 1, 0, 1) }, { "/Range", Array(0, 255) },
                { "/Size", Array(2, 3) }, { "/BitsPerSample", 8 } });
            f.readSamples(new byte[] { 0, 100, 0, 100, 0, 100 });

            Assert.Equal(100, f.calculate(new[] { 1.0, 1.0 })[0], 6);
            Assert.Equal(50, f.calculate(new[] { 0.5, 0.25 })[0], 6);
        }
    }
}
