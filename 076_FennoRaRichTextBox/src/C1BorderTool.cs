using System;
using System.Linq;
using FennoRa.RichTextBox.Documents;
using FennoRa.Toolbar;
using System.Windows.Controls;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;
using FennoRa.RichTextBox.Resources;

namespace FennoRa.RichTextBox
{
    /// <summary>
    /// Toolbar drop-down that adds, removes or clears borders on the current selection, using the
    /// chosen colour (Brush) and weight (Thickness).
    /// </summary>
    public class C1BorderTool : C1ToolbarDropDown, IUpdateableTool
    {
        /// <summary>
        /// Inner class used as an icon to support "states" in all menu items.
        /// Other solutions avaliable (MultiCombinedConverter), but this is simpler.
        /// </summary>
        public class Proxy : DependencyObject
        {
            /// <summary>
            /// Gets or sets the corresponding <see cref="C1BorderFlags"/>.
            /// </summary>
            public C1BorderFlags Flags { get; set; }
            /// <summary>
            /// Gets whether border to the bottom exists.
            /// </summary>
            public bool Bottom { get { return (Flags & C1BorderFlags.Bottom) != 0; } }
            /// <summary>
            /// Gets whether border to the top exists.
            /// </summary>
            public bool Top { get { return (Flags & C1BorderFlags.Top) != 0; } }
            /// <summary>
            /// Gets whether border to the left exists.
            /// </summary>
            public bool Left { get { return (Flags & C1BorderFlags.Left) != 0; } }
            /// <summary>
            /// Gets whether border to the right exists.
            /// </summary>
            public bool Right { get { return (Flags & C1BorderFlags.Right) != 0; } }

            /// <summary>
            /// Gets whether horizontal borders exists.
            /// </summary>
            public bool Horizontal { get { return (Flags & C1BorderFlags.Horizontal) != 0; } }

            /// <summary>
            /// Gets whether vertical borders exists.
            /// </summary>
            public bool Vertical { get { return (Flags & C1BorderFlags.Vertical) != 0; } }
        
            /// <summary>
            /// Used to determine whether the value is the same as current with an exception of C1BorderFlags.None which is always selected.
            /// </summary>
            public static readonly DependencyProperty SelectedProperty = DependencyProperty.Register(
                "Selected",
                typeof(bool),
                typeof(Proxy),
                new PropertyMetadata(false));
            /// <summary>
            /// Gets whether value is the same as current with the exception of C1BorderFlags.None which is always considered selected.
            /// </summary>
            public bool Selected
            {
                get { return (bool)GetValue(SelectedProperty); }
                set { SetValue(SelectedProperty, value); }
            }
        }

        #region Properties
        /// <summary>
        /// Gets or sets the template that is applied to the toolbar tool icon.
        /// </summary>
        public DataTemplate IconTemplate
        {
            get { return (DataTemplate)GetValue(IconTemplateProperty); }
            set { SetValue(IconTemplateProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="IconTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty IconTemplateProperty = DependencyProperty.Register(
            "IconTemplate",
            typeof(DataTemplate),
            typeof(C1BorderTool),
            new PropertyMetadata(null));

        /// <summary>
        /// Gets or sets the color of border.
        /// </summary>
        public Brush Brush
        {
            get { return (Brush)GetValue(BrushProperty); }
            set { SetValue(BrushProperty, value); }
        }
        /// <summary>
        /// Identifies the Brush dependency property.
        /// </summary>
        public static readonly DependencyProperty BrushProperty = DependencyProperty.Register(
            "Brush",
            typeof(Brush),
            typeof(C1BorderTool),
            new PropertyMetadata(new SolidColorBrush(Colors.Black)));

        /// <summary>
        /// Gets or sets the width of border.
        /// </summary>
        public double Thickness
        {
            get { return (double)GetValue(ThicknessProperty); }
            set { SetValue(ThicknessProperty, value); }
        }
        /// <summary>
        /// Identifies the Thickness dependency property.
        /// </summary>
        public static readonly DependencyProperty ThicknessProperty = DependencyProperty.Register(
            "Thickness",
            typeof(double),
            typeof(C1BorderTool),
            new PropertyMetadata((double)1));

        /// <summary>
        /// Gets or sets the <see cref="C1RichTextBox"/> instance that associated with this tool.
        /// </summary>
        public C1RichTextBox RichTextBox
        {
            get { return (C1RichTextBox)GetValue(RichTextBoxProperty); }
            set { SetValue(RichTextBoxProperty, value); }
        }
        /// <summary>
        /// Identifies the <see cref="RichTextBox"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty RichTextBoxProperty = C1RichTextTool.RegisterProperty(typeof(C1BorderTool));
        #endregion

        private C1ToolbarToggleButton _toggle;

        /// <summary>
        /// Initializes a new instance of the <see cref="C1BorderTool"/> class.
        /// </summary>
        public C1BorderTool()
        {
            DefaultStyleKey = typeof(C1BorderTool);
            C1RichTextTool.Initialize(this, RichTextBoxProperty);
            ToolTipService.SetToolTip(this, FennoRa_RichTextBox_Toolbar.Tools_BorderTool);
            
            // header
            Header = _toggle = new C1ToolbarToggleButton()
            {
                Padding = new Thickness(0),
            };
            _toggle.SetBinding(ContentControl.ContentTemplateProperty, new Binding().From(this, x => x.IconTemplate));
            
            // checked
            _toggle.Click += (s, e) => ToggleBorders(((Proxy)_toggle.Content).Flags);
            
            // content
            Border border = new Border();
            C1MenuList list = new C1MenuList();
            list.Items.Add(MenuItem(FennoRa_RichTextBox_Toolbar.Tools_BorderTool_BottomBorder, C1BorderFlags.Bottom));
            list.Items.Add(MenuItem(FennoRa_RichTextBox_Toolbar.Tools_BorderTool_TopBorder, C1BorderFlags.Top));
            list.Items.Add(MenuItem(FennoRa_RichTextBox_Toolbar.Tools_BorderTool_LeftBorder, C1BorderFlags.Left));
            list.Items.Add(MenuItem(FennoRa_RichTextBox_Toolbar.Tools_BorderTool_RightBorder, C1BorderFlags.Right));
            list.Items.Add(new C1Separator());
            list.Items.Add(MenuItem(FennoRa_RichTextBox_Toolbar.Tools_BorderTool_NoBorder, C1BorderFlags.None));
            list.Items.Add(MenuItem(FennoRa_RichTextBox_Toolbar.Tools_BorderTool_AllBorders, C1BorderFlags.All));
            list.Items.Add(MenuItem(FennoRa_RichTextBox_Toolbar.Tools_BorderTool_OutsideBorders, C1BorderFlags.Outside));
            list.Items.Add(MenuItem(FennoRa_RichTextBox_Toolbar.Tools_BorderTool_InsideBorders, C1BorderFlags.Inside));
            list.Items.Add(new C1Separator());
            list.Items.Add(MenuItem(FennoRa_RichTextBox_Toolbar.Tools_BorderTool_InsideHorizontalBorders, C1BorderFlags.Horizontal));
            list.Items.Add(MenuItem(FennoRa_RichTextBox_Toolbar.Tools_BorderTool_InsideVerticalBorders, C1BorderFlags.Vertical));
            list.Items.Add(new C1Separator());
            list.Items.Add(ColorMenuItem());
            list.Items.Add(BorderMenuItem());
            border.Child = list;
            Content = border;
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // The header button's Click handler casts Content to Proxy, so a Proxy must be present
            // before the first click. Bottom is the starting choice.
            _toggle.Content = new Proxy() { Flags = C1BorderFlags.Bottom };
        }

        C1MenuItem MenuItem(string header, C1BorderFlags flags)
        {
            ContentPresenter icon = new ContentPresenter();
            icon.SetBinding(ContentPresenter.ContentTemplateProperty, new Binding().From(this, x => x.IconTemplate));
            C1MenuItem item = new C1MenuItem()
            {
                Header = header,
                Icon = icon,
            };
            item.Click += (s, e) =>
            {
                // The header remembers the last flags picked from the menu, so clicking the header
                // button reapplies that same choice.
                _toggle.Content = new Proxy() { Flags = flags };
                ToggleBorders(flags);
                IsDropDownOpen = false;
            };
            // The Proxy is attached on Loaded. Update only finds proxies on items that have been
            // loaded this way.
            item.Loaded += (s, e) => 
                icon.Content = new Proxy() { Flags = flags };
            return item;
        }
        C1MenuItem ColorMenuItem()
        {
            C1ColorPickerMenuItem item = new C1ColorPickerMenuItem()
            {
                ItemsSource = C1ColorTool.Brushes,
                Header = FennoRa_RichTextBox_Toolbar.Tools_BorderTool_Color,
            };
            item.SetBinding(C1ColorPickerMenuItem.BrushProperty, new Binding() 
            {
                Mode = BindingMode.TwoWay
            }.From(this, x => x.Brush));
            return item;
        }
        C1MenuItem BorderMenuItem()
        {
            // The weights are doubles because C1ThicknessMenuItem copies only double items into
            // Thickness.
            C1ThicknessMenuItem item = new C1ThicknessMenuItem()
            {
                ItemsSource = new double[] { 1, 2, 3, 4, 6, 8 },
                Header = FennoRa_RichTextBox_Toolbar.Tools_BorderTool_Weight,
            };
            // Two-way, so picking a weight in the submenu updates this tool's Thickness, which
            // ToggleBorders then applies.
            item.SetBinding(C1ThicknessMenuItem.ThicknessProperty, new Binding()
            {
                Mode = BindingMode.TwoWay
            }.From(this, x => x.Thickness));
            return item;
        }

        void ToggleBorders(C1BorderFlags flags)
        {
            if (RichTextBox != null)
            {
                // Groups every border change from one click into a single undo step.
                using (new DocumentHistoryGroup(RichTextBox.DocumentHistory))
                {
                    C1TextRange range = RichTextBox.Selection;
                    // Reset borders
                    if (flags == C1BorderFlags.None)
                    {
                        // None clears all four sides by setting their weight to 0. Brush is passed
                        // but has no visible effect at zero weight.
                        RichTextBox.Selection.SetBorders(C1BorderFlags.All, Brush, 0);
                    }
                    else
                    {
                        // Acts as a toggle. If every requested side is already visible, weight 0
                        // removes them; otherwise they are drawn at Thickness. For example,
                        // choosing Outside on a cell with only a bottom border draws all outside
                        // sides at Thickness.
                        RichTextBox.Selection.SetBorders(
                            flags,
                            Brush,
                            Contains(range.GetVisibleBorders(), flags) ? 0 : Thickness);
                    }
                    // Returns focus to the editor so typing continues in the document.
                    RichTextBox.Focus();
                }
            }
        }

        #region IUpdateableTool
        /// <summary>Update the tool.
        /// </summary>
        public void Update()
        {
            // This line dereferences RichTextBox without a null check, so Update must only be
            // called while a RichTextBox is set.
            var border = RichTextBox.Selection.GetVisibleBorders();
            Proxy proxy = _toggle.Content as Proxy;
            if (proxy != null)
            {
                // The header is shown pressed only when all of its remembered sides are currently
                // visible.
                _toggle.IsChecked = Contains(border, proxy.Flags);
            }
            Border container = Content as Border;
            // Accepts the menu list either wrapped in a Border, as built in the constructor, or
            // set directly as Content.
            C1MenuList list = container != null ? container.Child as C1MenuList : Content as C1MenuList;
            if (list == null) return;
            foreach (C1MenuItem item in list.Items.OfType<C1MenuItem>())
            {
                var presenter = item.Icon as ContentPresenter;
                if (presenter != null)
                {
                    proxy = presenter.Content as Proxy;
                    if (proxy != null)
                    {
                        proxy.Selected = Contains(border, proxy.Flags);
                    }
                }
            }
        }
        /// <summary>
        /// Returns true when every bit of flags2 is set in flags. None never counts as contained,
        /// so it is never shown as selected. For example, Bottom|Left contains Bottom but does not
        /// contain Outside.
        /// </summary>
        bool Contains(C1BorderFlags flags, C1BorderFlags flags2)
        {
            return flags2 != C1BorderFlags.None && (flags & flags2) == flags2;
        }
        #endregion
    }
}
