using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Microsoft.Win32;

namespace FennoRa
{
    /// <summary>
    /// A box that shows the names of the chosen files and a button that opens the file dialog to
    /// choose them.
    /// </summary>
    [TemplatePart(Name = BrowseButtonElementName, Type = typeof(ButtonBase))]
    public class C1FilePicker : Control
    {
        internal const string BrowseButtonElementName = "BrowseButton";

        public static readonly DependencyProperty FilterProperty = DependencyProperty.Register("Filter", typeof(string), typeof(C1FilePicker), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty MultiselectProperty = DependencyProperty.Register("Multiselect", typeof(bool), typeof(C1FilePicker), new PropertyMetadata(false));
        public static readonly DependencyProperty WatermarkProperty = DependencyProperty.Register("Watermark", typeof(object), typeof(C1FilePicker), new PropertyMetadata(global::FennoRa.Resources.FennoRa.SelectAFile));
        public static readonly DependencyProperty BrowseContentProperty = DependencyProperty.Register("BrowseContent", typeof(object), typeof(C1FilePicker), new PropertyMetadata("..."));
        private static readonly DependencyPropertyKey SelectedFilesTextPropertyKey = DependencyProperty.RegisterReadOnly("SelectedFilesText", typeof(string), typeof(C1FilePicker), new PropertyMetadata(string.Empty));
        public static readonly DependencyProperty SelectedFilesTextProperty = SelectedFilesTextPropertyKey.DependencyProperty;

        private IList<FileInfo> _selectedFiles = new FileInfo[0];

        public C1FilePicker()
        {
            DefaultStyleKey = typeof(C1FilePicker);
        }

        /// <summary>
        /// Occurs when other files have been chosen.
        /// </summary>
        public event EventHandler SelectedFilesChanged;

        /// <summary>
        /// Gets or sets the file types that the dialog offers ("Images|*.png;*.jpg").
        /// </summary>
        public string Filter
        {
            get { return (string)GetValue(FilterProperty); }
            set { SetValue(FilterProperty, value); }
        }

        public bool Multiselect
        {
            get { return (bool)GetValue(MultiselectProperty); }
            set { SetValue(MultiselectProperty, value); }
        }

        /// <summary>
        /// Gets or sets what the box shows while no file is chosen.
        /// </summary>
        public object Watermark
        {
            get { return GetValue(WatermarkProperty); }
            set { SetValue(WatermarkProperty, value); }
        }

        /// <summary>
        /// Gets or sets the content of the button that opens the dialog.
        /// </summary>
        public object BrowseContent
        {
            get { return GetValue(BrowseContentProperty); }
            set { SetValue(BrowseContentProperty, value); }
        }

        /// <summary>
        /// Gets the names of the chosen files, as the box shows them.
        /// </summary>
        public string SelectedFilesText
        {
            get { return (string)GetValue(SelectedFilesTextProperty); }
        }

        public IList<FileInfo> SelectedFiles
        {
            get { return _selectedFiles; }
        }

        public FileInfo SelectedFile
        {
            get { return _selectedFiles.FirstOrDefault(); }
        }

        public bool HasSelectedFiles
        {
            get { return _selectedFiles.Count > 0; }
        }

        /// <summary>
        /// Gets the name of the first chosen file.
        /// </summary>
        public string SelectedFileName
        {
            get { return HasSelectedFiles ? SelectedFile.Name : null; }
        }

        /// <summary>
        /// Opens the first chosen file for reading.
        /// </summary>
        public Stream OpenRead()
        {
            return SelectedFile.OpenRead();
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            var button = GetTemplateChild(BrowseButtonElementName) as ButtonBase;
            if (button != null)
            {
                button.Click += (s, e) => Browse();
            }
        }

        /// <summary>
        /// Opens the file dialog; the files chosen there replace the chosen files.
        /// </summary>
        public void Browse()
        {
            var dialog = new OpenFileDialog { Filter = Filter ?? string.Empty, Multiselect = Multiselect };
            if (dialog.ShowDialog(Window.GetWindow(this)) == true)
            {
                SetSelectedFiles(dialog.FileNames.Select(name => new FileInfo(name)).ToArray());
            }
        }

        private void SetSelectedFiles(IList<FileInfo> files)
        {
            _selectedFiles = files;
            SetValue(SelectedFilesTextPropertyKey, string.Join("; ", files.Select(f => f.Name).ToArray()));
            if (SelectedFilesChanged != null)
            {
                SelectedFilesChanged(this, EventArgs.Empty);
            }
        }
    }
}
