/*
 * Exposes a client view whose filter state lives in its root FilteredViewOp, so FilterKey and
 * Operator read and write that op directly. BindFilterKey hands a binding to the op and returns
 * the view so calls can be chained.
 */
using System;
using System.Windows.Data;
using C1.Data.ClientViews;

namespace C1.Data
{
    public class FilteredView<T> : ClientView<T>
    {
        public static readonly object Unfiltered = FilteredViewOp<T>.Unfiltered;

        internal FilteredView(FilteredViewOp<T> op)
            : base(op)
        {
        }

        internal new FilteredViewOp<T> RootOp
        {
            get { return (FilteredViewOp<T>)base.RootOp; }
        }

        public object FilterKey
        {
            get { return RootOp.FilterKey; }
            set { RootOp.FilterKey = value; }
        }

        public Type FilterKeyType
        {
            // The key type is the result type of the key selector's body; for example, a selector
            // returning an int property gives int.
            get { return RootOp._keySelector.Body.Type; }
        }

        public System.Windows.Controls.FilterOperator Operator
        {
            get { return RootOp.Operator; }
            set { RootOp.Operator = value; }
        }

        public FilteredView<T> BindFilterKey(Binding binding)
        {
            if (!RootOp.BindFilterKey(binding))
            {
                // The path is null when the binding has no Path, and the message is still
                // formatted with it.
                string path = binding.Path != null ? binding.Path.Path : null;
                throw new ArgumentException(StringExtensions.InvariantFormat(EMData.FilteredView_ErrorInFilterKeyBindingPath, path));
            }
            return this;
        }

        public FilteredView<T> BindFilterKey(object source, string path)
        {
            Argument.NotNull<object>(source, "source");
            // Setting Source makes the path resolve against the given object rather than an
            // inherited data context.
            return BindFilterKey(new Binding(path) { Source = source });
        }
    }
}
