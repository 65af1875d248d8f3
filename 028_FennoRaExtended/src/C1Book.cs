using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;

namespace FennoRa.Extended
{
    /// <summary>
    /// Shows its items as the pages of a book, two at a time (<see cref="C1BookItem"/> pages or data
    /// shown through the item template). A click in a corner of <see cref="FoldSize"/> turns the page.
    /// </summary>
    [TemplatePart(Name = SpreadElementName, Type = typeof(UniformGrid))]
    [TemplatePart(Name = LeftPageElementName, Type = typeof(ContentPresenter))]
    [TemplatePart(Name = RightPageElementName, Type = typeof(ContentPresenter))]
    public class C1Book : ItemsControl
    {
        internal const string SpreadElementName = "Spread";
        internal const string LeftPageElementName = "LeftPage";
        internal const string RightPageElementName = "RightPage";

        private UniformGrid _elementSpread;
        private ContentPresenter _elementLeftPage;
        private ContentPresenter _elementRightPage;

        /// <summary>
        /// Identifies the <see cref="CurrentPage"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty CurrentPageProperty =
            DependencyProperty.Register("CurrentPage", typeof(int), typeof(C1Book),
                new PropertyMetadata(0, OnCurrentPageChanged, CoerceCurrentPage));

        /// <summary>
        /// Identifies the <see cref="FoldSize"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty FoldSizeProperty =
            DependencyProperty.Register("FoldSize", typeof(double), typeof(C1Book), new PropertyMetadata(50.0));

        /// <summary>
        /// Identifies the <see cref="Orientation"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(C1Book),
                new PropertyMetadata(Orientation.Vertical, (d, e) => ((C1Book)d).UpdateSpread()));

        /// <summary>
        /// Initializes a new instance of the <see cref="C1Book"/> class.
        /// </summary>
        public C1Book()
        {
            DefaultStyleKey = typeof(C1Book);
        }

        /// <summary>
        /// Occurs when <see cref="CurrentPage"/> changes.
        /// </summary>
        public event EventHandler<PropertyChangedEventArgs<int>> CurrentPageChanged;

        /// <summary>
        /// Gets or sets the index of the first page of the spread shown (always even: the pages
        /// 0-1, 2-3, ...).
        /// </summary>
        public int CurrentPage
        {
            get { return (int)GetValue(CurrentPageProperty); }
            set { SetValue(CurrentPageProperty, value); }
        }

        /// <summary>
        /// Gets or sets the size of the square corners that turn the page when clicked.
        /// </summary>
        public double FoldSize
        {
            get { return (double)GetValue(FoldSizeProperty); }
            set { SetValue(FoldSizeProperty, value); }
        }

        /// <summary>
        /// Gets or sets the orientation of the spine: vertical puts the pages side by side,
        /// horizontal one above the other.
        /// </summary>
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }

        /// <summary>
        /// Shows the next spread (forward) or the previous one.
        /// </summary>
        public void TurnPage(bool forward)
        {
            CurrentPage += forward ? 2 : -2;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            _elementSpread = GetTemplateChild(SpreadElementName) as UniformGrid;
            _elementLeftPage = GetTemplateChild(LeftPageElementName) as ContentPresenter;
            _elementRightPage = GetTemplateChild(RightPageElementName) as ContentPresenter;
            UpdateSpread();
            UpdatePages();
        }

        protected override void OnItemsChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            base.OnItemsChanged(e);
            CoerceValue(CurrentPageProperty);
            UpdatePages();
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // the corners turn as the automation peer's zones do: with a vertical spine the right
            // corners turn forward, with a horizontal one the bottom corners
            var p = e.GetPosition(this);
            bool left = p.X <= FoldSize, right = p.X >= ActualWidth - FoldSize;
            bool top = p.Y <= FoldSize, bottom = p.Y >= ActualHeight - FoldSize;
            if ((left || right) && (top || bottom))
            {
                TurnPage(Orientation == Orientation.Vertical ? right : bottom);
                e.Handled = true;
            }
        }

        protected override System.Windows.Automation.Peers.AutomationPeer OnCreateAutomationPeer()
        {
            return AutomationPeerFactory.CreateAutomationPeer(this, typeof(C1Book)) ?? base.OnCreateAutomationPeer();
        }

        private static object CoerceCurrentPage(DependencyObject d, object value)
        {
            var book = (C1Book)d;
            int page = Math.Min((int)value, book.Items.Count - 1);
            page = Math.Max(page, 0);
            return page - page % 2;
        }

        private static void OnCurrentPageChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var book = (C1Book)d;
            book.UpdatePages();
            if (book.CurrentPageChanged != null)
            {
                book.CurrentPageChanged(book, new PropertyChangedEventArgs<int> { OldValue = (int)e.OldValue, NewValue = (int)e.NewValue });
            }
        }

        private void UpdateSpread()
        {
            if (_elementSpread == null)
                return;
            bool sideBySide = Orientation == Orientation.Vertical;
            _elementSpread.Columns = sideBySide ? 2 : 1;
            _elementSpread.Rows = sideBySide ? 1 : 2;
        }

        private void UpdatePages()
        {
            if (_elementLeftPage == null || _elementRightPage == null)
                return;
            // an element page can have one parent only: both presenters let go before they take
            // their new pages
            _elementLeftPage.Content = null;
            _elementRightPage.Content = null;
            ShowPage(_elementLeftPage, CurrentPage);
            ShowPage(_elementRightPage, CurrentPage + 1);
        }

        private void ShowPage(ContentPresenter presenter, int index)
        {
            var item = index < Items.Count ? Items[index] : null;
            presenter.ContentTemplate = item is UIElement ? null : ItemTemplate;
            presenter.Content = item;
        }
    }
}
