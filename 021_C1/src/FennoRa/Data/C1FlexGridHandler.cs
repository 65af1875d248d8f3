/*
 * Connects a grid control, reached only through dynamic calls, to lookup-column handling and
 * reports its visible rows for virtual mode. For each column with a simple bound path and no
 * converter values, GetLookupInfo supplies a dictionary that SetColumnValueConverter wraps in a
 * converter loaded by name from the column's assembly. GetVisibleRows reads the grid's ViewRange.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Collections;
using System.Windows.Data;
using C1.LiveLinq;
using FennoRa.Data;
using System.Windows.Controls.Primitives;
using SmartAssembly.Attributes;
using C1;

namespace FennoRa.Data
{
    internal class C1FlexGridHandler : ControlHandler
    {
        internal const string ControlTypeName = "FennoRa.FlexGrid.C1FlexGrid";

        public object Control { get { return base.Control; } }

        internal override void ApplyToLookupColumns(object columns)
        {
            // Runs the base processing through _synced rather than inline.
            _synced.Post(() => base.ApplyToLookupColumns(columns), false);
        }

        internal override bool ApplyToLookupColumn(object columns, int index)
        {
            if (Source == null) return false;
            dynamic col = ((dynamic)columns)[index];
            // Columns whose converter already holds values are left as they are.
            if (col.ValueConverter != null && col.ValueConverter.Values != null) return false;
            var binding = col.Binding as System.Windows.Data.Binding;
            if (binding == null) return false;
            var name = binding.Path.Path;
            if (binding.Path.Path.Contains(".")) return false;   // not supported yet...
            // Returns true only when GetLookupInfo yields a non-null result; the callback installs
            // the converter.
            return GetLookupInfo(
              name,
              dataMap => SetColumnValueConverter(col, dataMap)) != null;
        }

        [DoNotObfuscate]
        private void SetColumnValueConverter(dynamic column, IDictionary dict)
        {
            // The column gets a copy of its binding before the converter is attached.
            var binding = BindingHelper.CloneBinding((System.Windows.Data.Binding)column.Binding);
            column.Binding = binding;

            // Looks up the converter type by name in the column's own assembly and caches it in
            // _valConvType.
            if (_valConvType == null || _valConvType.GetType().Assembly != column.GetType().Assembly)
                _valConvType = column.GetType().Assembly.GetType("FennoRa.FlexGrid.ColumnValueConverter");
            // The lookup dictionary is passed to the converter's constructor.
            column.ValueConverter = Activator.CreateInstance(_valConvType, dict);
        }

        Type _valConvType;
        public override bool SupportsVirtualMode
        {
            get
            {
                return true;
            }
        }

        internal override bool GetVisibleRows(ScrollBar verticalScrollBar, out int first, out int count)
        {
            dynamic flex = Control;
            dynamic viewRange = flex.ViewRange;
            // An invalid or inverted range sets first and count to -1 and returns false.
            if (!(bool)viewRange.IsValid ||
              (int)viewRange.Row2 < (int)viewRange.Row)
            {
                first = count = -1;
                return false;
            }
            first = (int)viewRange.Row;
            // Row2 is inclusive, so a range of rows 10 to 14 gives count 5; callers receive
            // the number of rows spanned.
            count = (int)viewRange.Row2 - first + 1;
            return true;
        }
    }
}
