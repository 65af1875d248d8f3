/*
 * Represents a result row built from one outer and one inner source row. It exposes their values
 * as its two arguments and routes updates to the side that its owning BinaryView marks as
 * updatable. Both source references are set through properties that wrap the assignment in the
 * scope returned by BeginChangingSourcesToPin, and this holds during construction too.
 */
using System;

namespace C1.LiveLinq.LiveViews
{
    internal class BinaryRow<TOuter, TInner, TResult>
        : ViewRow<TResult>
    {
        private ViewRow<TOuter> _outer;
        private ViewRow<TInner> _inner;

        public ViewRow<TOuter> Outer
        {
            get { return _outer; }
            set
            {
                using (BeginChangingSourcesToPin())
                {
                    _outer = value;
                }
            }
        }

        public ViewRow<TInner> Inner
        {
            get { return _inner; }
            set
            {
                using (BeginChangingSourcesToPin())
                {
                    _inner = value;
                }
            }
        }

        internal sealed override object ArgItem1
        {
            get { return Outer.ValueInternal; }
        }

        internal sealed override object ArgItem2
        {
            get { return Inner.ValueInternal; }
        }

        /// <summary>
        /// Rows count as sharing a source when the base says so or when either side matches, so a
        /// match on only the outer or only the inner row is enough.
        /// </summary>
        internal override bool HasSameSourceAs(ViewRow other)
        {
            if (base.HasSameSourceAs(other))
            {
                return true;
            }
            BinaryRow<TOuter, TInner, TResult> other2 = other as BinaryRow<TOuter, TInner, TResult>;
            if (other2 == null)
            {
                return false;
            }
            return Outer.HasSameSourceAs(other2.Outer) || Inner.HasSameSourceAs(other2.Inner);
        }

        internal BinaryRow(ViewRow<TOuter> outer, ViewRow<TInner> inner, TResult item, BinaryView<TOuter, TInner, TResult> owner)
            : base(item, owner)
        {
            Outer = outer;
            Inner = inner;
        }

        /// <summary>
        /// Owner is cast to the binary view type, so the row must belong to a BinaryView with the
        /// same type arguments; None yields null, meaning there is no row to update.
        /// </summary>
        internal override ViewRow GetUpdateTarget()
        {
            BinaryView<TOuter, TInner, TResult> ownerView = (BinaryView<TOuter, TInner, TResult>)Owner;
            switch (ownerView.UpdateSide)
            {
                case UpdateSide.None:
                    return null;
                case UpdateSide.Outer:
                    return Outer;
                case UpdateSide.Inner:
                    return Inner;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }
}
