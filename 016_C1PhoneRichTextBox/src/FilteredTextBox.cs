using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using C1.Phone.RichTextBox;

namespace C1.Phone.RichTextBox
{
    /// <summary>
    /// Represents text box that does not support any key combinations.
    /// </summary>
    internal class FilteredTextBox : TextBox
    {
        /// <summary>
        /// Shortcuts listed here are ignored by OnKeyDown. The list starts empty, so by default
        /// every key goes through.
        /// </summary>
        internal List<Shortcut> Filter { get; private set; }

        /// <summary>
        /// This is a minimal template with transparent, zero-thickness borders. Only ContentElement
        /// carries the text, and its padding follows the control's Padding.
        /// </summary>
        private string template =
@"<ControlTemplate xmlns=""http://schemas.microsoft.com/winfx/2006/xaml/presentation"" xmlns:x=""http://schemas.microsoft.com/winfx/2006/xaml"" TargetType=""TextBox"">
                        <Grid Background=""Transparent"">
                            <Border x:Name=""MainBorder"" BorderBrush=""Transparent"" BorderThickness=""0"" Background=""{TemplateBinding Background}"" Margin=""0""/>
                            <Border x:Name=""ReadonlyBorder"" BorderBrush=""Transparent"" BorderThickness=""0"" Background=""Transparent"" Margin=""0"" Visibility=""Collapsed""/>
                            <Border BorderBrush=""Transparent"" BorderThickness=""0"" Background=""Transparent"" Margin=""0"">
                                <ContentControl x:Name=""ContentElement"" BorderThickness=""0"" HorizontalContentAlignment=""Stretch"" Margin=""0"" Padding=""{TemplateBinding Padding}"" VerticalContentAlignment=""Stretch""/>
                            </Border>
                        </Grid>
                    </ControlTemplate>";

        /// <summary>
        /// Initializes a new instance of <see cref="FilteredTextBox"/>
        /// </summary>
        public FilteredTextBox()
        {
            // Filter is created before anything else, so OnKeyDown never sees a null list.
            Filter = new List<Shortcut>();
            //Fix issue with default template for text box on WP7.5 emulator.
            Style = null; 
            //Fix issue with default template for text box on WP7.1 devices.
            Template = PlatformIndependent.C1LoadXaml<ControlTemplate>(template);
        }

        /// <summary>
        /// Occurs when a key combination is pressed.
        /// </summary>
        /// <param name="e">The event data.</param>
        protected override void OnKeyDown(System.Windows.Input.KeyEventArgs e)
        {
            // A combination in Filter is swallowed whole: the base TextBox never sees it and
            // e.Handled is left untouched. Matching needs Shortcut equality over the modifiers and
            // key, since a new instance is built for each press.
            if (!Filter.Contains(new Shortcut(System.Windows.Input.Keyboard.Modifiers, e.Key)))
            {
                base.OnKeyDown(e);
                // A Back key the base left unhandled is marked handled while text remains. This
                // keeps it from reaching outer handlers. On an empty box it still bubbles.
                if (!e.Handled && Text.Length > 0 && e.Key == System.Windows.Input.Key.Back)
                    e.Handled = true;
            }
        }
    }

}
