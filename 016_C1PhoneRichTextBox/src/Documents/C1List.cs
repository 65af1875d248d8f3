using System;
using System.Windows;
using System.Windows.Markup;
using System.Windows.Media.Imaging;
using System.Windows.Controls;

namespace C1.Phone.RichTextBox.Documents
{
    /// <summary>
    /// Represents a <see cref="C1Block" /> element that organizes content into an ordered or unordered collection of list items.
    /// </summary>
    [ContentProperty("ListItems")]
    public class C1List : C1Block
    {
        /// <summary>
        /// Identifies the StartIndex dependency property.
        /// </summary>
        public static readonly StyleProperty StartIndexProperty = new StyleProperty(1, false);
        /// <summary>
        /// Gets or sets the start index.
        /// </summary>
        public int StartIndex
        {
            get
            {
                // Defaults to 1 unless set.
                return GetValue<int>(StartIndexProperty);
            }
            set { 
                SetValue<int>(StartIndexProperty, value); 
            }
        }

        /// <summary>
        /// Identifies the MarkerStyle dependency property.
        /// </summary>
        public static readonly StyleProperty MarkerStyleProperty = new StyleProperty(TextMarkerStyle.Disc, true);
        /// <summary>
        /// Gets or sets the style of the list item marker. This is a dependency property.
        /// </summary>
        public TextMarkerStyle MarkerStyle
        {
            get { return GetValue<TextMarkerStyle>(C1List.MarkerStyleProperty); }
            set { SetValue<TextMarkerStyle>(C1List.MarkerStyleProperty, value); }
        }

        /// <summary>
        /// Identifies the MarkerImage dependency property.
        /// </summary>
        public static readonly StyleProperty MarkerImageProperty = new StyleProperty(null, true);
        /// <summary>
        /// Gets or sets the image shown at the item marker.
        /// </summary>
        public BitmapSource MarkerImage
        {
            get { return GetValue<BitmapSource>(C1List.MarkerImageProperty); }
            set { SetValue<BitmapSource>(C1List.MarkerImageProperty, value); }
        }

        /// <summary>
        /// Identifies the MarkerTemplate dependency property.
        /// </summary>
        public static readonly StyleProperty MarkerTemplateProperty = new StyleProperty(null, true);
        /// <summary>
        /// Gets or sets the template to customize item markers.
        /// </summary>
        public DataTemplate MarkerTemplate
        {
            get { return GetValue<DataTemplate>(C1List.MarkerTemplateProperty); }
            set { SetValue<DataTemplate>(C1List.MarkerTemplateProperty, value); }
        }

        /// <summary>
        /// Initializes a new instance of <see cref="C1List" />.
        /// </summary>
        public C1List()
        {
            // WinRT: In Silverlight, paragraphs have no margins by default.
            //        List usually uses a paragraph as it's default child.
            //        Setting margin here to mimic the effect.
            _oldMargin = new Thickness(40, 0, 0, 10);
            // The 40 left and 10 bottom default is also stored in _oldMargin, so ResetMargin
            // restores this value until Margin is assigned.
            this.InternalSetValue<Thickness>(C1List.MarginProperty, _oldMargin);
        }

        /// <summary>
        /// Gets a collection of <see cref="C1ListItem"/> instances that are the sub-elements of this instance.
        /// </summary>
        public ProxyCollection<C1ListItem> ListItems
        {
            // Each access wraps the same Children collection in a new ProxyCollection.
            get { return new ProxyCollection<C1ListItem>(Children); }
        }

        /// <summary>
        /// Determines whether the specified type is a valid child.
        /// </summary>
        /// <param name="type">The type.</param>
        /// <returns>
        ///   <c>true</c> if the specified type is valid child; otherwise, <c>false</c>.
        /// </returns>
        public override bool IsValidChild(System.Type type)
        {
            // Nested lists are accepted directly as children, not only inside list items.
            return typeof(C1ListItem).IsAssignableFrom(type) || typeof(C1List).IsAssignableFrom(type);
        }

        internal void Add(C1ListItem item)
        {
            base.Children.Add(item);
        }

        /// <summary>
        /// Holds the last margin assigned through the Margin setter, or the constructor default;
        /// ResetMargin restores it.
        /// </summary>
        Thickness _oldMargin = new Thickness();
        /// <summary>
        /// Gets or sets the margin.
        /// </summary>
        /// <value>The margin.</value>
        public override Thickness Margin
        {
            get
            {
                return base.Margin;
            }
            set
            {
                // After any assignment through this setter, _oldMargin equals the new margin; the
                // equality check only skips storing an equal value.
                base.Margin = value;
                if (!_oldMargin.Equals(value))
                    _oldMargin = value;
            }
        }

        internal void ResetMargin()
        {
            // Only the Margin setter updates _oldMargin. This undoes margin changes made by other
            // means, such as InternalSetValue on MarginProperty.
            if (!Margin.Equals(_oldMargin))
            {
                // Goes through the setter, which leaves _oldMargin as it is because the values are
                // equal.
                Margin = _oldMargin;
            }
        }
    }
}
