/*
 * Adds a design-time context menu for the selected element, with a drop-down group of four color
 * schemes. All four menu actions share one Execute handler. The handler maps the clicked action to
 * a scheme, gets a dictionary of property names and values from GetPalette, and writes each entry
 * onto the selection's properties. A null value clears the property instead of setting it, so
 * choosing Default undoes whatever an earlier scheme set. The two GetBrush overloads build the
 * solid and vertical gradient brushes the palettes use.
 */
using System.Collections.Generic;
using Microsoft.Windows.Design.Interaction;
using Microsoft.Windows.Design.Model;
using System.Windows.Media;

namespace C1.Phone.FlexGrid.Design
{
    class ColorSchemeMenuProvider : PrimarySelectionContextMenuProvider
    {
        enum ColorScheme { Default, Blue, Silver, Black }
        
        /// <summary>
        /// The actions are kept as fields so the shared handler can tell which one was clicked by
        /// comparing sender against each by reference.
        /// </summary>
        MenuAction _mnuDefault = new MenuAction("Default");
        MenuAction _mnuBlue = new MenuAction("Blue");
        MenuAction _mnuSilver = new MenuAction("Silver");
        MenuAction _mnuBlack = new MenuAction("Black");

        public ColorSchemeMenuProvider()
        {
            // Adding a scheme needs a new action, its subscription here, a group item, an enum
            // value and a palette case, or it will silently fall back to Default.
            _mnuDefault.Execute += _mnuColorScheme_Execute;
            _mnuBlue.Execute += _mnuColorScheme_Execute;
            _mnuSilver.Execute += _mnuColorScheme_Execute;
            _mnuBlack.Execute += _mnuColorScheme_Execute;

            MenuGroup grpColorScheme = new MenuGroup("ColorScheme", "C1FlexGrid Color Scheme");
            // HasDropDown shows the four actions as a submenu under the group title instead of
            // listing them inline in the context menu.
            grpColorScheme.HasDropDown = true;
            grpColorScheme.Items.Add(_mnuDefault);
            grpColorScheme.Items.Add(_mnuBlue);
            grpColorScheme.Items.Add(_mnuSilver);
            grpColorScheme.Items.Add(_mnuBlack);

            Items.Add(grpColorScheme);
        }

        void _mnuColorScheme_Execute(object sender, MenuActionEventArgs e)
        {
            // Starting at Default means any sender matching none of the other three actions also
            // resolves to Default, which clears every property.
            ColorScheme scheme = ColorScheme.Default;
            if (sender == _mnuBlue)
                scheme = ColorScheme.Blue;
            else if (sender == _mnuSilver)
                scheme = ColorScheme.Silver;
            else if (sender == _mnuBlack)
                scheme = ColorScheme.Black;

            var colorPallette = GetPalette(scheme);
            // Properties are looked up by name on the primary selection's model item, so each
            // palette key must name a property that exists on it.
            var grid = e.Selection.PrimarySelection;
            foreach (var pair in colorPallette)
            {
                var prop = grid.Properties[pair.Key];
                // A null entry calls ClearValue, which removes the locally set value so the
                // property returns to its default. For example, Default maps ShowMarquee to null
                // and clears it, while Blue sets it to true.
                if (pair.Value != null)
                {
                    prop.SetValue(pair.Value);
                }
                else
                {
                    prop.ClearValue();
                }
            }
        }

        /// <summary>
        /// Each of the four cases fills the same thirteen keys. Switching from one scheme to
        /// another therefore overwrites every property the previous scheme touched. A value
        /// matching no case would return an empty dictionary and change nothing.
        /// </summary>
        static Dictionary<string, object> GetPalette(ColorScheme scheme)
        {
            // This single brush object is assigned to four properties in each non-default scheme.
            var transparentBrush = new SolidColorBrush(Colors.Transparent);
            var palette = new Dictionary<string, object>();

            switch (scheme)
            {
                case ColorScheme.Default:
                    palette["ShowMarquee"] = null;
                    palette["RowBackground"] = null;
                    palette["AlternatingRowBackground"] = null;
                    palette["CursorBackground"] = null;
                    palette["EditorBackground"] = null;
                    palette["TopLeftCellBackground"] = null;
                    palette["RowHeaderBackground"] = null;
                    palette["RowHeaderSelectedBackground"] = null;
                    palette["ColumnHeaderBackground"] = null;
                    palette["ColumnHeaderSelectedBackground"] = null;
                    palette["GridLinesBrush"] = null;
                    palette["HeaderGridLinesBrush"] = null;
                    palette["SelectionBackground"] = null;
                    break;
                case ColorScheme.Blue:
                    palette["ShowMarquee"] = true;
                    // In every non-default scheme, the row, alternating row, cursor and editor
                    // backgrounds are made transparent so the header and grid-line colors
                    // dominate.
                    palette["RowBackground"] = transparentBrush;
                    palette["AlternatingRowBackground"] = transparentBrush;
                    palette["CursorBackground"] = transparentBrush;
                    palette["EditorBackground"] = transparentBrush;
                    palette["TopLeftCellBackground"] = GetBrush(255, 169, 196, 233);
                    palette["RowHeaderBackground"] = GetBrush(255, 228, 236, 247);
                    palette["RowHeaderSelectedBackground"] = GetBrush(255, 255, 213, 141);
                    // The eight-byte overload takes the top color, then the bottom color. Here
                    // that is 246,250,251 at the top fading to 213,221,234 at the bottom, both
                    // with alpha 255.
                    palette["ColumnHeaderBackground"] = GetBrush(255, 246, 250, 251, 255, 213, 221, 234);
                    palette["ColumnHeaderSelectedBackground"] = GetBrush(255, 248, 215, 155, 255, 241, 194, 99);
                    palette["GridLinesBrush"] = GetBrush(255, 208, 215, 229);
                    palette["HeaderGridLinesBrush"] = GetBrush(255, 158, 182, 206);
                    palette["SelectionBackground"] = GetBrush(255, 234, 236, 245);
                    break;
                case ColorScheme.Silver:
                    palette["ShowMarquee"] = true;
                    palette["RowBackground"] = transparentBrush;
                    palette["AlternatingRowBackground"] = transparentBrush;
                    palette["CursorBackground"] = transparentBrush;
                    palette["EditorBackground"] = transparentBrush;
                    palette["TopLeftCellBackground"] = GetBrush(255, 198, 198, 198);
                    palette["RowHeaderBackground"] = GetBrush(255, 231, 231, 231);
                    palette["RowHeaderSelectedBackground"] = GetBrush(255, 245, 199, 149);
                    palette["ColumnHeaderBackground"] = GetBrush(255, 241, 243, 243, 255, 200, 201, 202);
                    palette["ColumnHeaderSelectedBackground"] = GetBrush(255, 255, 201, 150, 255, 255, 155, 104);
                    palette["GridLinesBrush"] = GetBrush(255, 208, 215, 229);
                    palette["HeaderGridLinesBrush"] = GetBrush(255, 144, 145, 146);
                    palette["SelectionBackground"] = GetBrush(255, 234, 236, 245);
                    break;
                case ColorScheme.Black:
                    palette["ShowMarquee"] = true;
                    palette["RowBackground"] = transparentBrush;
                    palette["AlternatingRowBackground"] = transparentBrush;
                    palette["CursorBackground"] = transparentBrush;
                    palette["EditorBackground"] = transparentBrush;
                    palette["TopLeftCellBackground"] = GetBrush(255, 201, 201, 201);
                    palette["RowHeaderBackground"] = GetBrush(255, 237, 237, 237);
                    palette["RowHeaderSelectedBackground"] = GetBrush(255, 255, 213, 141);
                    palette["ColumnHeaderBackground"] = GetBrush(255, 246, 246, 246, 255, 222, 222, 222);
                    palette["ColumnHeaderSelectedBackground"] = GetBrush(255, 248, 215, 155, 255, 241, 193, 95);
                    palette["GridLinesBrush"] = GetBrush(255, 208, 215, 229);
                    palette["HeaderGridLinesBrush"] = GetBrush(255, 182, 182, 182);
                    palette["SelectionBackground"] = GetBrush(255, 234, 236, 245);
                    break;
            }
            return palette;
        }

        /// <summary>
        /// Byte order is alpha, red, green, blue, each 0 to 255. Every palette call passes alpha
        /// 255, making the color fully opaque.
        /// </summary>
        static Brush GetBrush(byte a, byte r, byte g, byte b)
        {
            return new SolidColorBrush(Color.FromArgb(a, r, g, b));
        }

        static Brush GetBrush(byte a1, byte r1, byte g1, byte b1, byte a2, byte r2, byte g2, byte b2)
        {
            var brush = new LinearGradientBrush();
            brush.GradientStops.Add(new GradientStop() { Color = Color.FromArgb(a1, r1, g1, b1), Offset = 0});
            brush.GradientStops.Add(new GradientStop() { Color = Color.FromArgb(a2, r2, g2, b2), Offset = 1 });
            // StartPoint keeps its default of (0,0), so setting EndPoint to (0,1) makes the
            // gradient run straight down from the first stop at offset 0 to the second at offset
            // 1.
            brush.EndPoint = new System.Windows.Point(0d, 1d);
            return brush;
        }
        
    }
}
