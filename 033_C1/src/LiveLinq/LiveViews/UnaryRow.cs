#region ================================================================================ USING

using System.Linq.Expressions;
using C1.LiveLinq.Transactions;
using C1.LiveLinq.LiveViews;

#endregion

namespace C1.LiveLinq.LiveViews
{
    /// <summary>
    /// Row of a view computed from exactly one row of another view; edits go back to that source
    /// row.
    /// </summary>
    internal class UnaryRow<TSource, TResult> : ViewRow<TResult>
    {
        public readonly ViewRow<TSource> Source;

        public TSource SourceItem
        {
            // Source may be null, in which case the default of TSource is returned.
            get { return Source == null ? default(TSource) : Source.Item; }
        }

        internal override object ArgItem1
        {
            get { return SourceItem; }
        }

        internal override bool HasSameSourceAs(ViewRow other)
        {
            if (base.HasSameSourceAs(other))
                return true;
            var sureOther = other as UnaryRow<TSource, TResult>;
            // Rows of the same closed UnaryRow type also match when their source rows share a
            // source.
            if (sureOther != null && Source.HasSameSourceAs(sureOther.Source))
                return true;
            return false;
        }

        internal UnaryRow(ViewRow<TSource> source, TResult result, ViewImpl<TResult> owner) : base(result, owner)
        {
            Source = source;
        }

        internal override ViewRow GetUpdateTarget()
        {
            // Updates through this row are applied to its source row.
            return Source;
        }
    }
}
