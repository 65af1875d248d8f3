using System.ComponentModel;
using System.Globalization;
using Xunit;

namespace FennoRaChart3D.Tests
{
    // The text form of a data series' grid of values (rows split by commas, values by spaces), as
    // the chart reads it from markup and the designer's converter writes and reads it.
    public class Array2DConverterTests
    {
        static readonly TypeConverter Runtime = new FennoRa.Chart3D.Array2DConverter();
        static readonly TypeConverter Designer = new FennoRa.Chart3D.Design.Array2DConverter();

        [Fact]
        public void TextBecomesAGridPaddedToItsLongestRowAndBack()
        {
            foreach (var converter in new[] { Runtime, Designer })
            {
                var grid = (double[,])converter.ConvertFrom(null, CultureInfo.InvariantCulture, "1 2.5 -3e1,4,,x 6");

                Assert.Equal(new double[,] { { 1, 2.5, -30 }, { 4, 0, 0 }, { 0, 0, 0 }, { 0, 6, 0 } }, grid);
                string text = (string)converter.ConvertTo(null, CultureInfo.InvariantCulture, grid, typeof(string));
                Assert.Equal(grid, (double[,])Runtime.ConvertFrom(null, CultureInfo.InvariantCulture, text));
            }
        }
    }
}
