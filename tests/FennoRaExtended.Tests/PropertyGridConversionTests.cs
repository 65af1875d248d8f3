/*
 * Tests the value converters that the property grid's editors use, and the helper that finds a
 * collection's item type. NumericValueConverter shows any number as a double for the numeric box
 * and writes the property's own type back, with Nullable unwrapped. StringValueConverter reads and
 * writes through the type's converter in the given culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using FennoRa.Extended.PropertyGrid;
using Xunit;

namespace FennoRaExtended.Tests
{
    public class PropertyGridConversionTests
    {
        private static readonly CultureInfo Invariant = CultureInfo.InvariantCulture;

        [Fact]
        public void NumericEditorShowsAnyNumberAsDoubleAndWritesThePropertyType()
        {
            var converter = new NumericValueConverter();
            // An int comes out as the double 5.0, and a null shows as NaN, which stands for an
            // empty box.
            Assert.Equal(5.0, converter.Convert(5, typeof(double), null, Invariant));
            Assert.Equal(double.NaN, converter.Convert(null, typeof(double), null, Invariant));
            Assert.Equal(7, converter.ConvertBack(7.0, typeof(int), null, Invariant));
            // The nullable target is unwrapped, so decimal? receives the decimal 2.5m.
            Assert.Equal(2.5m, converter.ConvertBack(2.5, typeof(decimal?), null, Invariant));
        }

        [Fact]
        public void EmptyNumericBoxIsNullOnlyForANullableProperty()
        {
            var converter = new NumericValueConverter();
            Assert.Null(converter.ConvertBack(double.NaN, typeof(int?), null, Invariant));
            // NaN has no int value, so a non-nullable int target throws.
            Assert.Throws<OverflowException>(() => converter.ConvertBack(double.NaN, typeof(int), null, Invariant));
        }

        [Fact]
        public void StringEditorReadsAndWritesTheTypeThroughItsConverter()
        {
            var converter = new StringValueConverter(typeof(TimeSpan));
            Assert.Equal("01:30:00", converter.Convert(TimeSpan.FromMinutes(90), typeof(string), null, Invariant));
            Assert.Equal(TimeSpan.FromSeconds(5), converter.ConvertBack("00:00:05", typeof(TimeSpan), null, Invariant));
            // Empty text gives null for TimeSpan, but stays "" for a string property.
            Assert.Null(converter.ConvertBack("", typeof(TimeSpan), null, Invariant));
            // The culture passed in decides the decimal separator, so "1,5" reads as 1.5 under
            // de-DE.
            Assert.Equal(1.5, new StringValueConverter(typeof(double)).ConvertBack("1,5", typeof(double), null, CultureInfo.GetCultureInfo("de-DE")));
            Assert.Equal("", new StringValueConverter(typeof(string)).ConvertBack("", typeof(string), null, Invariant));
        }

        [Fact]
        public void CollectionEditorFindsTheItemTypeOfAListThatStartsWithNull()
        {
            // Both lists are List<object>, so the type comes from the first item: "a" gives
            // string, while a leading null leaves object.
            Assert.Equal(typeof(string), GenericTypeHelper.GetEnumerableGenericType(new List<object> { "a", null }));
            Assert.Equal(typeof(object), GenericTypeHelper.GetEnumerableGenericType(new List<object> { null, "a" }));
        }

        [Fact]
        public void StringEditorRejectsTextTheTypeCannotRead()
        {
            var converter = new StringValueConverter(typeof(int));
            // ThrowsAny is used because the exception type comes from the type's own converter.
            Assert.ThrowsAny<Exception>(() => converter.ConvertBack("twelve", typeof(int), null, Invariant));
        }
    }
}
