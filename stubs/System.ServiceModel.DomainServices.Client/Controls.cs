// Stand-in for the data source control's library (System.Windows.Controls.DomainServices): the
// filter descriptions and query parameters that a view source is given. Only the members that the
// client data source uses; the DomainDataSource control is in DomainDataSource.cs.
using System.Collections.ObjectModel;

namespace System.Windows.Controls
{
    public enum FilterOperator
    {
        IsLessThan,
        IsLessThanOrEqualTo,
        IsEqualTo,
        IsNotEqualTo,
        IsGreaterThanOrEqualTo,
        IsGreaterThan,
        StartsWith,
        EndsWith,
        Contains,
        IsContainedIn
    }

    public enum FilterDescriptorLogicalOperator
    {
        And,
        Or
    }

    /// <summary>
    /// A condition on one property of the items: PropertyPath Operator Value. A Value equal to
    /// IgnoredValue switches the condition off.
    /// </summary>
    public class FilterDescriptor : DependencyObject
    {
        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(FilterDescriptor));

        public FilterDescriptor()
        {
            IsCaseSensitive = false;
        }

        public FilterDescriptor(string propertyPath, FilterOperator filterOperator, object filterValue)
            : this()
        {
            PropertyPath = propertyPath;
            Operator = filterOperator;
            Value = filterValue;
        }

        public string PropertyPath { get; set; }

        public FilterOperator Operator { get; set; }

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        public object IgnoredValue { get; set; }

        public bool IsCaseSensitive { get; set; }
    }

    /// <summary>
    /// A named value passed to a query of the domain service.
    /// </summary>
    public class Parameter : DependencyObject
    {
        public static readonly DependencyProperty ParameterNameProperty = DependencyProperty.Register("ParameterName", typeof(string), typeof(Parameter));

        public static readonly DependencyProperty ValueProperty = DependencyProperty.Register("Value", typeof(object), typeof(Parameter));

        public string ParameterName
        {
            get { return (string)GetValue(ParameterNameProperty); }
            set { SetValue(ParameterNameProperty, value); }
        }

        public object Value
        {
            get { return GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }
    }

    public class ParameterCollection : ObservableCollection<Parameter>
    {
    }
}
