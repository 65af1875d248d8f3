/*
 * Adapts a DomainDataSource to the grid's collection view and translates filters in both
 * directions between the grid's per-column filter states and the source's FilterDescriptors.
 * Assigning C1FilterDescriptions clears the source's descriptors and rebuilds them inside one
 * deferred load, one descriptor per filter info. Reading it builds one column value per descriptor
 * whose property path matches a grid column. Both directions need DataGrid and DomainDataSource
 * set; otherwise the setter does nothing and the getter returns an empty array. Two enums for
 * pager behaviour and button layout follow the class.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Media;
using FennoRa.DataGrid.Data;
using FennoRa.DataGrid;

namespace FennoRa.DataGrid.Ria
{
    /// <summary>
    /// Represents a collection view that provides filtering support for a <see cref="FennoRa.DataGrid.C1DataGrid"/>.
    /// </summary>
    public class RiaCollectionView : BaseCollectionView, ICollectionViewFilterExtension
    {
        /// <summary>
        /// Visual presenter for the CollectionView
        /// </summary>
        public C1DataGrid DataGrid { get; set; }

        /// <summary>
        /// Gets data source for the collection view.
        /// </summary>
        public DomainDataSource DomainDataSource { get; set; }

        /// <summary>
        /// Gets sets logical operator for Filter Descriptors
        /// </summary>
        public FilterDescriptorLogicalOperator FilterOperator { get; set; }

        /// <summary>
        /// Indicates whether filtering is supported. Returns true when the data source can load.
        /// </summary>
        public override bool CanFilter
        {
            // Filtering is reported as available only while the source can load, because the
            // descriptors this view writes act on the source rather than on an in-memory view.
            get { return DomainDataSource.CanLoad; }
        }

        /// <summary>
        /// Indicates whether grouping is supported.
        /// </summary>
        public override bool CanGroup
        {
            // Both conditions must hold: the source's data view must support grouping and the
            // source must be able to load.
            get { return ((ICollectionView)DomainDataSource.DataView).CanGroup && DomainDataSource.CanLoad; }
        }


        #region ICollectionViewFilterExtension Members

        /// <summary>
        /// Gets the filter descriptions
        /// </summary>
        /// <value>Returns an array of DataGridColumnValues.</value>
        public DataGridColumnValue<DataGridFilterState>[] C1FilterDescriptions
        {
            get
            {
                // Each read builds a new array from the source's current descriptors, so editing
                // the returned array changes nothing until it is assigned back through the setter.
                return ToC1FilterDescriptions();
            }

            set
            {
                // Assigning replaces every existing descriptor on the source, so an empty array
                // removes all filtering.
                ToRiaFilterDescriptions(value);
            }
        }

        #endregion

        /// <summary>
        /// Flattens the grid's column filter states into RIA filter descriptors on the
        /// DomainDataSource, using ToRiaDescriptor for each individual filter info.
        /// </summary>
        void ToRiaFilterDescriptions(DataGridColumnValue<DataGridFilterState>[] FilterDescriptions)
        {
            // With no source or no grid attached, the passed filters are silently ignored.
            if (DomainDataSource != null && this.DataGrid != null)
            {
                // DeferLoad holds back reloading until the using block disposes it, so the clear
                // and every add below cause one load instead of one per change.
                using (DomainDataSource.DeferLoad())
                {
                    // Clearing first keeps descriptors from an earlier assignment from piling up
                    // with the new ones.
                    DomainDataSource.FilterDescriptors.Clear();

                    // A single logical operator joins every descriptor, both across columns and
                    // within one column; the FilterCombination of each info is not used here.
                    DomainDataSource.FilterOperator = FilterOperator;

                    string propertyName = "";
                    foreach (DataGridColumnValue<DataGridFilterState> cv in FilterDescriptions)
                    {
                        // For example, a column whose filter path is Name with two infos, Contains
                        // "a" and EndsWith "z", yields two descriptors, both with PropertyPath
                        // Name.
                        propertyName = cv.Column.ActualFilterMemberPath;

                        foreach (DataGridFilterInfo fi in cv.Value.FilterInfo)
                        {
                            var fd = ToRiaDescriptor(propertyName, fi);
                            DomainDataSource.FilterDescriptors.Add(fd);
                        }

                    }
                }
            }
        }

        /// <summary>
        /// Builds one case-insensitive descriptor with the info's value, then picks the RIA
        /// operator from the grid operation. Operations not listed in the switch keep the operator
        /// the descriptor was constructed with.
        /// </summary>
        FilterDescriptor ToRiaDescriptor(string propertyName, DataGridFilterInfo fi)
        {
            var FD = new FilterDescriptor() { PropertyPath = propertyName, IsCaseSensitive = false, Value = fi.Value };

            switch (fi.FilterOperation)
            {
                case DataGridFilterOperation.Contains:
                    FD.Operator = System.Windows.Controls.FilterOperator.Contains;
                    break;
                case DataGridFilterOperation.BeginsWith:
                    FD.Operator = System.Windows.Controls.FilterOperator.StartsWith;
                    break;
                case DataGridFilterOperation.EndsWith:
                    FD.Operator = System.Windows.Controls.FilterOperator.EndsWith;
                    break;
                case DataGridFilterOperation.EqualTo:
                    FD.Operator = System.Windows.Controls.FilterOperator.IsEqualTo;
                    break;
                case DataGridFilterOperation.NotEqualTo:
                    FD.Operator = System.Windows.Controls.FilterOperator.IsNotEqualTo;
                    break;
                case DataGridFilterOperation.LessThan:
                    FD.Operator = System.Windows.Controls.FilterOperator.IsLessThan;
                    break;
                case DataGridFilterOperation.GreaterThan:
                    FD.Operator = System.Windows.Controls.FilterOperator.IsGreaterThan;
                    break;
                case DataGridFilterOperation.LessThanOrEqualTo:
                    FD.Operator = System.Windows.Controls.FilterOperator.IsLessThanOrEqualTo;
                    break;
                case DataGridFilterOperation.GreaterThanOrEqualTo:
                    FD.Operator = System.Windows.Controls.FilterOperator.IsGreaterThanOrEqualTo;
                    break;
                // Null and NotNull compare with null, and EmptyString with the empty string,
                // whatever value the info holds.
                case DataGridFilterOperation.Null:
                    // A Null filter becomes IsEqualTo null; when read back it returns as EqualTo
                    // with the Attributes type, not as Null.
                    FD.Operator = System.Windows.Controls.FilterOperator.IsEqualTo;
                    FD.Value = null;
                    break;
                case DataGridFilterOperation.NotNull:
                    FD.Operator = System.Windows.Controls.FilterOperator.IsNotEqualTo;
                    FD.Value = null;
                    break;
                case DataGridFilterOperation.EmptyString:
                    FD.Operator = System.Windows.Controls.FilterOperator.IsEqualTo;
                    // EmptyString becomes IsEqualTo "", which reads back as a String EqualTo
                    // filter with an empty value.
                    FD.Value = string.Empty;
                    break;
            }

            return FD;
        }

        /// <summary>
        /// Rebuilds grid filter states from the source's descriptors, pairing each descriptor with
        /// a grid column through its property path.
        /// </summary>
        DataGridColumnValue<DataGridFilterState>[] ToC1FilterDescriptions()
        {
            List<DataGridColumnValue<DataGridFilterState>> CVS = new List<DataGridColumnValue<DataGridFilterState>>();

            // Any missing piece, or an empty descriptor list, yields an empty array.
            if (DomainDataSource != null && DomainDataSource.FilterDescriptors != null && DomainDataSource.FilterDescriptors.Count > 0 && this.DataGrid != null)
            {
                foreach (var fd in DomainDataSource.FilterDescriptors)
                {
                    // Matching is exact string equality on the filter member path, and the first
                    // matching column wins; descriptors with no matching column are dropped.
                    DataGridColumn column = this.DataGrid.Columns.FirstOrDefault(col => col.ActualFilterMemberPath.Equals(fd.PropertyPath));
                    if (column != null)
                    {
                        // Each descriptor becomes its own entry with a single info. The
                        // two-descriptor Name example therefore comes back as two entries for the
                        // same column rather than one entry holding two infos.
                        CVS.Add(new DataGridColumnValue<DataGridFilterState>(column, new DataGridFilterState()
                        {
                            FilterInfo = new List<DataGridFilterInfo>()
                                {ToFilterInfo(fd)}
                        }));
                    }
                }
            }

            return CVS.ToArray();
        }

        /// <summary>
        /// Converts one descriptor into a grid filter info, choosing the filter type from the
        /// operator and, for equality, from the runtime type of the value.
        /// </summary>
        DataGridFilterInfo ToFilterInfo(FilterDescriptor fd)
        {
            // The combination is always And, whatever FilterOperator the view currently uses.
            DataGridFilterInfo fi = new DataGridFilterInfo()
                {
                    Value = fd.Value,
                    FilterCombination = DataGridFilterCombination.And
                };

            // Both flags are false for a null value, so a null equality filter falls through to
            // Attributes.
            var isNumeric = fd.Value != null && fd.Value.GetType().IsNumeric();
            var isString = fd.Value != null && fd.Value is string;

            switch (fd.Operator)
            {
                case System.Windows.Controls.FilterOperator.Contains:
                    fi.FilterType = DataGridFilterType.String;
                    fi.FilterOperation = DataGridFilterOperation.Contains;
                    break;
                case System.Windows.Controls.FilterOperator.IsContainedIn:
                    fi.FilterType = DataGridFilterType.MultiValue;
                    fi.FilterOperation = DataGridFilterOperation.IsOneOf;
                    break;
                case System.Windows.Controls.FilterOperator.EndsWith:
                    fi.FilterType = DataGridFilterType.String;
                    fi.FilterOperation = DataGridFilterOperation.EndsWith;
                    break;
                case System.Windows.Controls.FilterOperator.IsEqualTo:
                    // For example, an int value 5 gives Numeric, "abc" gives String, and null or a
                    // bool gives Attributes.
                    fi.FilterType = isNumeric ? DataGridFilterType.Numeric : (isString ? DataGridFilterType.String : DataGridFilterType.Attributes);
                    fi.FilterOperation = DataGridFilterOperation.EqualTo;
                    break;
                case System.Windows.Controls.FilterOperator.IsGreaterThan:
                    // Ordering operators are always typed Numeric, even when the value is a string
                    // or a date.
                    fi.FilterType = DataGridFilterType.Numeric;
                    fi.FilterOperation = DataGridFilterOperation.GreaterThan;
                    break;
                case System.Windows.Controls.FilterOperator.IsGreaterThanOrEqualTo:
                    fi.FilterType = DataGridFilterType.Numeric;
                    fi.FilterOperation = DataGridFilterOperation.GreaterThanOrEqualTo;
                    break;
                case System.Windows.Controls.FilterOperator.IsLessThan:
                    fi.FilterType = DataGridFilterType.Numeric;
                    fi.FilterOperation = DataGridFilterOperation.LessThan;
                    break;
                case System.Windows.Controls.FilterOperator.IsLessThanOrEqualTo:
                    fi.FilterType = DataGridFilterType.Numeric;
                    fi.FilterOperation = DataGridFilterOperation.LessThanOrEqualTo;
                    break;
                case System.Windows.Controls.FilterOperator.IsNotEqualTo:
                    fi.FilterType = isNumeric ? DataGridFilterType.Numeric : (isString ? DataGridFilterType.String : DataGridFilterType.Attributes);
                    fi.FilterOperation = DataGridFilterOperation.NotEqualTo;
                    break;
                case System.Windows.Controls.FilterOperator.StartsWith:
                    fi.FilterType = DataGridFilterType.String;
                    fi.FilterOperation = DataGridFilterOperation.BeginsWith;
                    break;
            }

            return fi;
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="RiaCollectionView"/> class.
        /// </summary>
        /// <param name="domainDataSource"></param>
        public RiaCollectionView(DomainDataSource domainDataSource)
        {
            // In design mode CollectionView is left unset; otherwise the source's Data is used,
            // and the as cast leaves it null if Data is not an ICollectionView.
            if (!System.ComponentModel.DesignerProperties.GetIsInDesignMode(domainDataSource))
                this.CollectionView = domainDataSource.Data as ICollectionView;

            this.DomainDataSource = domainDataSource;
            // And is the starting operator, so several descriptors must all match unless this is
            // changed before filters are assigned.
            this.FilterOperator = FilterDescriptorLogicalOperator.And;
        }
    }

    /// <summary>
    /// Specifies how pager interacts with data source if changes are not accepted.
    /// </summary>
    public enum InteractionMode
    {
        /// <summary>
        /// Pager wont change position, if data change is refused. NOT RECOMENDED TO USE.
        /// </summary>
        Preventive,
        /// <summary>
        /// Pager will ask on page changin.
        /// </summary>
        Prompt,
        /// <summary>
        /// Pager will just ignore if data change is refused.
        /// </summary>
        None
    }

    /// <summary>
    /// Specifies how pager displays buttons, pressing of wich moves to first, last,
    /// previous and next pages.
    /// </summary>
    public enum PagerDisplayMode
    {
        FirstLastNumeric,
        FirstLastPreviousNext,
        FirstLastPreviousNextNumeric,
        Numeric,
        PreviousNext,
        PreviousNextNumeric
    }
}
