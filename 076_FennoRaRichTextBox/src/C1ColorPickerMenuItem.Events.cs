/*
 * Declares the event the Brush property callback raises with the old and new brush whenever the
 * picked brush changes.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace FennoRa.RichTextBox
{
    public partial class C1ColorPickerMenuItem
    {
        public event EventHandler<PropertyChangedEventArgs<Brush>> BrushChanged;
    }
}
