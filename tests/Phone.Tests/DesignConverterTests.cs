using System;
using System.ComponentModel;
using System.Globalization;
using C1.Phone.Chart.Design;
using Xunit;

namespace Phone.Tests
{
    /// <summary>
    /// The converters that the phone designers put on properties: the chart's item names (part 007)
    /// and the calendar's first day of the week (part 006, an internal class reached by reflection).
    /// </summary>
    public class DesignConverterTests
    {
        [Fact]
        public void ItemNamesSplitAtWhiteSpaceAndJoinWithSingleSpaces()
        {
            var converter = new ItemNamesConverter();
            var names = (string[])converter.ConvertFrom(null, CultureInfo.InvariantCulture, "P1 P2\tP3");
            Assert.Equal(new[] { "P1", "P2", "P3" }, names);
            Assert.Equal("P1 P2 P3", converter.ConvertTo(null, CultureInfo.InvariantCulture, names, typeof(string)));
            Assert.Throws<NotSupportedException>(() => converter.ConvertFrom(null, CultureInfo.InvariantCulture, null));
        }

        private static TypeConverter DayOfWeekConverter()
        {
            var assembly = typeof(C1.Phone.Calendar.Design.ProvideAttributeTable).Assembly;
            return (TypeConverter)Activator.CreateInstance(assembly.GetType("C1.Phone.Calendar.Design.DayOfWeekConverter", true));
        }

        [Fact]
        public void DayNamesParseInTheCultureOrInEnglish()
        {
            var converter = DayOfWeekConverter();
            var german = new CultureInfo("de-DE");
            Assert.Equal(DayOfWeek.Monday, converter.ConvertFrom(null, german, " Montag "));
            Assert.Equal(DayOfWeek.Friday, converter.ConvertFrom(null, german, "FRIDAY"));
            Assert.Equal("Mittwoch", converter.ConvertTo(null, german, DayOfWeek.Wednesday, typeof(string)));
            // neither a German nor an English day name: the enum's own parsing refuses it
            Assert.ThrowsAny<Exception>(() => converter.ConvertFrom(null, german, "Funday"));
        }
    }
}
