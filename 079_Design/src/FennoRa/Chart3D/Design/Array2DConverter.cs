/*
 * Converts between text and rectangular double[,] arrays so the array can be shown and edited as a
 * string. ConvertFrom splits the text into rows on commas and each row into numbers on whitespace.
 * It sizes the array by the row count and the longest row. ConvertTo writes the same layout back.
 * Both directions use the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;

namespace FennoRa.Chart3D.Design
{
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Browsable(false)]
    public class Array2DConverter : TypeConverter
    {
        public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
        {
            if (sourceType == typeof(string))
                return true;
            return base.CanConvertFrom(context, sourceType);
        }

        public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
        {
            if (destinationType == typeof(string))
                return true;
            return base.CanConvertTo(context, destinationType);
        }

        public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
        {
            string svalue = value as string;
            if (!string.IsNullOrEmpty(svalue))
            {
                // assume the value is a comma-separated string of rows, which are
                // whitespace-separated strings of numbers
                // convert it to a 2D array of the rows with most columns
                var rows = svalue.Split(',');
                int rowCount = rows.Length;
                if (rowCount > 0)
                {
                    List<double>[] parsedRows = new List<double>[rowCount];
                    for (int iRow = 0; iRow < rowCount; iRow++)
                    {
                        // An empty row, such as between two adjacent commas, stays null here and
                        // ends up as a row of zeros.
                        if (!string.IsNullOrEmpty(rows[iRow]))
                        {
                            // An empty separator array splits on whitespace, and
                            // RemoveEmptyEntries drops the blanks left by repeated spaces or by
                            // the trailing space ConvertTo writes.
                            var items = rows[iRow].Split(new char[] { }, StringSplitOptions.RemoveEmptyEntries);
                            var parsedItems = new List<double>();
                            parsedRows[iRow] = parsedItems;
                            for (int iItem = 0; iItem < items.Length; iItem++)
                            {
                                double dvalue = 0;
                                if (double.TryParse(items[iItem], NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.InvariantCulture, out dvalue))
                                    parsedItems.Add(dvalue);
                                else
                                    parsedItems.Add(0);
                            }                 
                        }
                    }
                    // The width is that of the longest row, so ragged input still fits one
                    // rectangular array.
                    int colCount = 0;
                    for (int iRow = 0; iRow < rowCount; iRow++)
                    {
                        if (parsedRows[iRow] != null && parsedRows[iRow].Count > colCount)
                            colCount = parsedRows[iRow].Count;
                    }
                    if (rowCount > 0 && colCount > 0)
                    {
                        // Cells past the end of a shorter row keep the default 0: "1 2 3,4" yields
                        // {{1,2,3},{4,0,0}}.
                        double[,] values = new double[rowCount, colCount];
                        for (int iRow = 0; iRow < rowCount; iRow++)
                        {
                            if(parsedRows[iRow] != null)
                            {
                                for (int iCol = 0; iCol < parsedRows[iRow].Count; iCol++)
                                    values[iRow, iCol] = parsedRows[iRow][iCol];
                            }
                        }
                        return values;
                    }
                }
            }
            // Null or empty text, and text with no numbers at all, is passed to the base
            // converter.
            return base.ConvertFrom(context, culture, value);
        }

        public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
        {
            if (destinationType == typeof(string))
            {
                double[,] array = value as double[,];
                if (array != null)
                {
                    var sb = new StringBuilder();
                    for (int iRow = 0; iRow < array.GetLength(0); iRow++)
                    {
                        if (iRow > 0)
                            sb.Append(',');
                        for (int iCol = 0; iCol < array.GetLength(1); iCol++)
                        {
                            sb.Append(array[iRow, iCol].ToString(CultureInfo.InvariantCulture));
                            // Every value, including the last in a row, is followed by a space, so
                            // {{1,2},{3,4}} becomes "1 2 ,3 4 ".
                            sb.Append(' ');
                        }
                    }
                    return sb.ToString();
                }
            }
            return base.ConvertTo(context, culture, value, destinationType);
        }
    }
}
