/*
 * Turns one Filter string into a full-text search over a C1DataGrid. After a delay, the string
 * becomes one text filter per filterable column, and each cell whose text contains it shows the
 * matched parts coloured. Setting the attached property stores the grid and hooks its cell
 * presenter load and unload events. A change of Filter schedules UpdateFilters through
 * DelayHelper, while HighlightCell and ClearHighlightedCell run for each cell as its presenter
 * loads and unloads. HighlightCell reads Filter at load time, so a cell's highlighting reflects
 * the search text current when its presenter loads.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;

namespace FennoRa.DataGrid.Filters
{
    /// <summary>
    /// Each grid gets its own instance as the value of the attached property, and that instance
    /// holds the grid reference, the search text and the highlight brushes.
    /// </summary>
    public class C1FullTextSearchBehavior : DependencyObject
    {
        /// <summary>
        /// When the attached value changes, the previous behavior unhooks its handlers before the
        /// new one stores the grid and hooks them; a null old or new value skips that half. The
        /// static accessors only accept a C1DataGrid, so d is expected to be one.
        /// </summary>
        public static readonly DependencyProperty FullTextSearchBehaviorProperty = DependencyProperty.RegisterAttached(
            "FullTextSearchBehavior",
            typeof(C1FullTextSearchBehavior),
            typeof(C1FullTextSearchBehavior),
            new PropertyMetadata(null, (d, a) =>
            {
                if (a.OldValue != null)
                {
                    C1FullTextSearchBehavior behavior = (C1FullTextSearchBehavior)a.OldValue;
                    behavior.OnDetaching();
                    behavior.AssociatedObject = d as C1DataGrid;
                }
                if (a.NewValue != null)
                {
                    C1FullTextSearchBehavior behavior = (C1FullTextSearchBehavior)a.NewValue;
                    behavior.AssociatedObject = d as C1DataGrid;
                    behavior.OnAttached();
                }
            }));

        public C1FullTextSearchBehavior()
        {
        }

        /// <summary>
        /// Set only by the attached property callback, and every instance method dereferences it,
        /// so the behavior must be attached by the time a scheduled UpdateFilters runs.
        /// </summary>
        private C1DataGrid AssociatedObject
        {
            get;
            set;
        }

        private void OnAttached()
        {
            // Turns off the grid's own per-column filter UI and sets the combination to Or, so the
            // per-column filters that UpdateFilters builds from one search text are combined with
            // Or rather than all having to hold.
            AssociatedObject.CanUserFilter = false;
            AssociatedObject.FiltersCombination = FennoRa.DataGrid.DataGridFilterCombination.Or;

            // Cells are coloured when their presenters load rather than in one pass over the grid,
            // and restored when they unload.
            AssociatedObject.LoadedCellPresenter += new EventHandler<DataGridCellEventArgs>(AssociatedObject_LoadedCellPresenter);
            AssociatedObject.UnloadedCellPresenter += new EventHandler<DataGridCellEventArgs>(AssociatedObject_UnloadedCellPresenter);
        }

        /// <summary>
        /// Removes the two handlers OnAttached added; CanUserFilter and FiltersCombination stay as
        /// OnAttached set them.
        /// </summary>
        private void OnDetaching()
        {
            AssociatedObject.UnloadedCellPresenter -= AssociatedObject_UnloadedCellPresenter;
            AssociatedObject.LoadedCellPresenter -= AssociatedObject_LoadedCellPresenter;
        }

        public static C1FullTextSearchBehavior GetFullTextSearchBehavior(FennoRa.DataGrid.C1DataGrid obj)
        {
            return (C1FullTextSearchBehavior)obj.GetValue(FullTextSearchBehaviorProperty);
        }

        public static void SetFullTextSearchBehavior(FennoRa.DataGrid.C1DataGrid obj, C1FullTextSearchBehavior value)
        {
            obj.SetValue(FullTextSearchBehaviorProperty, value);
        }

        /// <summary>
        /// Sets how long after the last Filter change the grid filter is rebuilt, 250 ms by
        /// default; null turns the scheduled update off entirely, because OnFilterChanged checks it
        /// first.
        /// </summary>
        public static readonly DependencyProperty TextChangedDelayProperty = DependencyProperty.Register(
            "Delay",
            typeof(TimeSpan?),
            typeof(C1FullTextSearchBehavior),
            new PropertyMetadata(TimeSpan.FromMilliseconds(250), OnDelayChanged));

        public TimeSpan? Delay
        {
            get
            {
                return (TimeSpan?)GetValue(TextChangedDelayProperty);
            }
            set
            {
                SetValue(TextChangedDelayProperty, value);
            }
        }

        private static void OnDelayChanged(DependencyObject sender, DependencyPropertyChangedEventArgs e)
        {
            var behavior = (C1FullTextSearchBehavior)sender;
        }

        /// <summary>
        /// Any change of Filter, including to null or empty, goes through OnFilterChanged; the grid
        /// filter is rebuilt later, not inside this callback.
        /// </summary>
        public static readonly DependencyProperty FilterProperty = DependencyProperty.Register("Filter", typeof(string), typeof(C1FullTextSearchBehavior),
           new PropertyMetadata(null, (d, a) =>
           {
               var behavior = d as C1FullTextSearchBehavior;
               behavior.OnFilterChanged();
           }));

        public string Filter
        {
            get
            {
                return (string)GetValue(FilterProperty);
            }
            set
            {
                SetValue(FilterProperty, value);
            }
        }

        private void OnFilterChanged()
        {
            // Skipped in the designer and when Delay is null. DelayHelper keys its timer on this
            // instance's UpdateFilters delegate, so rapid changes keep restarting one timer and
            // only the last text is applied, Delay after the final change.
            if (Delay != null && !DesignerProperties.GetIsInDesignMode(this))
                DelayHelper.ExecuteDelayed(UpdateFilters, Delay.Value);
        }

        /// <summary>
        /// Default is yellow at alpha 60 out of 255, a translucent tint; as metadata default, this
        /// one brush instance serves every behavior that does not set its own.
        /// </summary>
        public static readonly DependencyProperty HighlightedBackgroundProperty = DependencyProperty.Register(
          "HighlightedBackground",
          typeof(Brush),
          typeof(C1FullTextSearchBehavior),
          new PropertyMetadata(new SolidColorBrush(Color.FromArgb(60, 255, 255, 0)))
          );

        public Brush HighlightedBackground
        {
            get
            {
                return (Brush)GetValue(HighlightedBackgroundProperty);
            }
            set
            {
                SetValue(HighlightedBackgroundProperty, value);
            }
        }

        public static readonly DependencyProperty HighlightedForegroundProperty = DependencyProperty.Register(
          "HighlightedForeground",
          typeof(Brush),
          typeof(C1FullTextSearchBehavior),
          new PropertyMetadata(new SolidColorBrush(Colors.Red))
          );

        public Brush HighlightedForeground
        {
            get
            {
                return (Brush)GetValue(HighlightedForegroundProperty);
            }
            set
            {
                SetValue(HighlightedForegroundProperty, value);
            }
        }

        private void AssociatedObject_LoadedCellPresenter(object sender, DataGridCellEventArgs e)
        {
            HighlightCell(e.Cell.Presenter);
        }

        private void AssociatedObject_UnloadedCellPresenter(object sender, DataGridCellEventArgs e)
        {
            ClearHighlightedCell(e.Cell.Presenter);
        }

        /// <summary>
        /// Rebuilds the TextBlock's inlines when the cell text contains Filter, ignoring case;
        /// cells whose content is not a TextBlock are left alone. With no match the plain text is
        /// written back, which also drops runs left by an earlier highlight.
        /// </summary>
        private void HighlightCell(DataGridCellPresenter cell)
        {
            var htb = cell.Content as TextBlock;

            if (htb != null)
            {
                var content = cell.Cell.Text;
                // Do highlight
                if (!string.IsNullOrEmpty(Filter) && content.ToLower().Contains(Filter.ToLower()))
                {
                    // BuildRuns fills runsToHighlight with just the matched runs, so only those
                    // get the highlight foreground while the rest keep the TextBlock's own.
                    var runsToHighlight = new List<Run>();
                    var runs = BuildRuns(content, Filter, runsToHighlight);

                    // Clearing first removes the plain text or earlier runs; the runs added here
                    // concatenate back to the full cell text.
                    htb.Inlines.Clear();
                    foreach (var run in runs)
                        htb.Inlines.Add(run);
                    foreach (var run in runsToHighlight)
                        run.Foreground = HighlightedForeground;
                    // The background goes on the whole presenter, not on the runs, and is reset to
                    // transparent only in ClearHighlightedCell.
                    cell.Background = HighlightedBackground;
                }
                else
                    htb.Text = content;
            }
        }

       /// <summary>
       /// Splits text into plain and matching runs with a culture-aware case-insensitive search.
       /// Example: text "Banana", filter "an": index 1 gives "B" and match "an", position 3; index
       /// 3 gives match "an", position 5; no further match gives "a". Runs are B, an, an, a, with
       /// both "an" in runsToHighlight. filterText must be non-empty or position never advances;
       /// HighlightCell only calls it with a non-empty Filter.
       /// </summary>
       private List<Run> BuildRuns(string text, string filterText, List<Run> runsToHighlight)
        {
            var runs = new List<Run>();
            int position = 0;
            while (position < text.Length)
            {
                int index = text.IndexOf(filterText, position, StringComparison.CurrentCultureIgnoreCase);
                // Plain text before the match is added only when there is some, so a match right
                // at position yields no empty run; index -1 also fails this test and the tail is
                // left to the branch below.
                if (position < index)
                {
                    runs.Add(new Run()
                    {
                        Text = text.Substring(position, index - position)
                    });
                }
                if (index == -1)
                {
                    runs.Add(new Run()
                    {
                        Text = text.Substring(position)
                    });
                    position = text.Length;
                }
                else
                {
                    var run1 = new Run()
                    {
                        Text = text.Substring(index, filterText.Length)
                    };
                    runs.Add(run1);
                    runsToHighlight.Add(run1);
                    position = index + filterText.Length;
                }
            }
            return runs;
        }

        /// <summary>
        /// Static because it needs no behavior state; it resets the presenter to transparent and
        /// writes back the cell's plain text, which replaces any highlight runs.
        /// </summary>
        private static void ClearHighlightedCell(DataGridCellPresenter cellPresenter)
        {
            cellPresenter.Background = new SolidColorBrush(Colors.Transparent);
            var htb = cellPresenter.Content as TextBlock;
            if (htb != null)
            {
                htb.Text = cellPresenter.Cell.Text;
            }
        }

        /// <summary>
        /// Runs only when the grid allows row filtering. Every column with a filter member path
        /// gets a filter state built by DataGridTextFilterHelper from the same Filter text, and all
        /// of them go to FilterBy in one call.
        /// </summary>
        private void UpdateFilters()
        {
            if (AssociatedObject.IsFilteringRowsAllowed)
            {
                List<KeyValuePair<DataGridColumn, DataGridFilterState>> values = new List<KeyValuePair<DataGridColumn, DataGridFilterState>>();
                foreach (DataGridColumn column in AssociatedObject.Columns)
                {
                    if (!string.IsNullOrEmpty(column.ActualFilterMemberPath))
                    {
                        DataGridFilterState filterState = DataGridTextFilterHelper.BuildFilterState(column, Filter);
                        values.Add(new KeyValuePair<DataGridColumn, DataGridFilterState>(column, filterState));
                    }
                }
                AssociatedObject.FilterBy(values.ToArray());
            }
        }

    }
}
