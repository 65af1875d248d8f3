/*
 * Abstract base control for a single line in a multi-line filter. It declares a Format string and
 * six brush dependency properties that an item template uses for hover, pressed, focus, selection
 * and input-panel styling. The brushes are registered with no metadata, so each stays null until a
 * style, binding or caller sets it, and Format starts as an empty string. Derived line types reset
 * DefaultStyleKey to their own type so each gets its own template.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace FennoRa.DataGrid.Filters
{
    public abstract class DataGridMultiLineItem :  Control
    {
        /// <summary>
        /// Defaults to string.Empty. The numeric filter binds this to its own Format, so a line
        /// shows values the way the filter specifies.
        /// </summary>
        public static readonly DependencyProperty FormatProperty =
           DependencyProperty.Register("Format", typeof(string), typeof(DataGridMultiLineItem), new PropertyMetadata(string.Empty));
        /// <summary>
        /// Specify Format of each value (example DateTime ("d")
        /// </summary>
        public string Format
        {
            // Like every wrapper in this class, this only calls GetValue/SetValue; bindings and
            // styles write the dependency property directly and never run extra code placed in
            // these accessors.
            get { return (string)GetValue(FormatProperty); }
            set { SetValue(FormatProperty, value); }
        }

        /// <summary>
        /// Passing null metadata gives no default value, so this Brush reads as null until it is
        /// set. The same holds for the other five brush properties below.
        /// </summary>
        public static readonly DependencyProperty MouseOverBrushProperty =
            DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(DataGridMultiLineItem), null);

        public static readonly DependencyProperty PressedBrushProperty =
            DependencyProperty.Register("PressedBrush", typeof(Brush), typeof(DataGridMultiLineItem), null);

        public static readonly DependencyProperty InputBackgroundProperty =
            DependencyProperty.Register("InputBackground", typeof(Brush), typeof(DataGridMultiLineItem), null);

        public static readonly DependencyProperty InputForegroundProperty =
            DependencyProperty.Register("InputForeground", typeof(Brush), typeof(DataGridMultiLineItem), null);

        public static readonly DependencyProperty FocusBrushProperty =
            DependencyProperty.Register("FocusBrush", typeof(Brush), typeof(DataGridMultiLineItem), null);

        /// <summary>
        /// Meant for the background of selected entries in a list box inside the line's template.
        /// </summary>
        public static readonly DependencyProperty SelectedBackgroundProperty =
            DependencyProperty.Register("SelectedBackground", typeof(Brush), typeof(DataGridMultiLineItem), null);

        /// <summary>
        /// Brush for background when hover
        /// </summary>
        public Brush MouseOverBrush
        {
            get { return (Brush)GetValue(MouseOverBrushProperty); }
            set { SetValue(MouseOverBrushProperty, value); }
        }

        /// <summary>
        /// Brush for background when pressed
        /// </summary>
        public Brush PressedBrush
        {
            get { return (Brush)GetValue(PressedBrushProperty); }
            set { SetValue(PressedBrushProperty, value); }
        }
     
        /// <summary>
        /// Background for input pannel
        /// </summary>
        public Brush InputBackground
        {
            get { return (Brush)GetValue(InputBackgroundProperty); }
            set { SetValue(InputBackgroundProperty, value); }
        }

        /// <summary>
        /// Foreground for input pannel
        /// </summary>
        public Brush InputForeground
        {
            get { return (Brush)GetValue(InputForegroundProperty); }
            set { SetValue(InputForegroundProperty, value); }
        }

        /// <summary>
        /// BorderBrush when Focus Multiline filter
        /// </summary>
        public Brush FocusBrush
        {
            get { return (Brush)GetValue(FocusBrushProperty); }
            set { SetValue(FocusBrushProperty, value); }
        }

        /// <summary>
        /// Selected Background for Items in listbox
        /// </summary>
        public Brush SelectedBackground
        {
            get { return (Brush)GetValue(SelectedBackgroundProperty); }
            set { SetValue(SelectedBackgroundProperty, value); }
        }



        /// <summary>
        /// Derived constructors run after this one and replace the key, so this value applies only
        /// to types that do not set their own.
        /// </summary>
        public DataGridMultiLineItem()
        {
            this.DefaultStyleKey = typeof(DataGridMultiLineItem);
        }
    }
}
