/*
 * Lets design-time tools accept typed text such as "0,0,10,20" for an envelope while keeping the
 * expandable sub-property view of the base converter. String input goes to a private parser, and
 * every other source type is handled by the base class.
 */
using System;
using System.ComponentModel;
using ESRI.ArcGIS.Client;

namespace ESRI.ArcGIS.Client.Design
{
    // Converts string to envelope.
    class ExpandableEnvelopeConverter : ExpandableObjectConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            // Reporting strings as convertible lets the user type the value directly.
            if (sourceType == typeof(string))
                return true;
            return base.CanConvertFrom(context, sourceType);
        }
        //  ConvertFrom method
        public override object ConvertFrom(ITypeDescriptorContext context, System.Globalization.CultureInfo culture, object value)
        {
            if (value is string)
                return (convertFromString(value as string));
            return base.ConvertFrom(context, culture, value);
        }
        // Helper method for converting strings to envelope
        private object convertFromString(string text)
        {
            if (text == null) return null;
            string trimmed = text.Trim();
            // Null or whitespace-only text yields null rather than an error.
            if (trimmed.Length == 0) return null;
            // Attempt to convert the string into 4 double values
            System.Globalization.CultureInfo cul = System.Globalization.CultureInfo.InvariantCulture;
            // The invariant culture's list separator is a comma, so splitting does not depend on
            // the user's locale.
            char chartouse = cul.TextInfo.ListSeparator[0];
            string[] doublestrings = trimmed.Split(chartouse);
            double[] doublevals = new double[doublestrings.Length];
            for (int i = 0; i < doublestrings.Length; i++)
            {
                // A part that is not a number throws during parsing, before the count check runs.
                doublevals[i] = double.Parse(doublestrings[i], cul);
            }

            // Only exactly four numbers are accepted, so "1,2,3" is rejected here.
            if (doublevals.Length != 4)
            {
                throw new ArgumentException("Input string was not in a correct format", "XMin,YMin,XMax,YMax");
            }
            // Create an Envelope and return it
            return ESRI.ArcGIS.Client.Design.Types.Core.PlatformTypes.Envelope(doublevals[0], doublevals[1], doublevals[2], doublevals[3]);
        }
    }
}
