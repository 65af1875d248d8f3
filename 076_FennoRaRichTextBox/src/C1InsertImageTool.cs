using System;
using System.Collections.Generic;
using System.IO;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Media.Imaging;
using System.Windows.Resources;
using FennoRa;
using FennoRa.RichTextBox.Documents;
using FennoRa.RichTextBox.Resources;
using FennoRa.Toolbar;

namespace FennoRa.RichTextBox
{
    public class C1InsertImageTool : C1ButtonTool
    {
        /// <summary>
        /// Maps file extensions to MIME types case-insensitively, so ".PNG" and ".png" both give
        /// "image/png". It is used to record the format of images inserted from files.
        /// </summary>
        private static readonly Dictionary<string, string> ExtensionMimetype = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
        {
            {".bmp", "image/bmp"},
            {".cod", "image/cis-cod"},
            {".gif", "image/gif"},
            {".ief", "image/ief"},
            {".jpe", "image/jpeg"},
            {".jpeg", "image/jpeg"},
            {".jpg", "image/jpeg"},
            {".jfif", "image/pipeg"},
            {".png", "image/png"},
            {".svg", "image/svg+xml"},
            {".tif", "image/tiff"},
            {".tiff", "image/tiff"},
            {".ras", "image/x-cmu-raster"},
            {".cmx", "image/x-cmx"},
            {".ico", "image/x-icon"},
            {".pnm", "image/x-portable-anymap"},
            {".pbm", "image/x-portable-bitmap"},
            {".pgm", "image/x-portable-graymap"},
            {".ppm", "image/x-portable-pixmap"},
            {".rgb", "image/x-rgb"},
            {".xbm", "image/x-xbitmap"},
            {".xpm", "image/x-xpixmap"},
            {".xwd", "image/x-xwindowdump"}
        };

        /// <summary>
        /// Both properties default to true and are bound onto the dialog's matching properties in
        /// OnClick.
        /// </summary>
        public static readonly DependencyProperty CanUserInsertUrlProperty = DependencyProperty.Register("CanUserInsertUrl", typeof(bool), typeof(C1InsertImageTool), new PropertyMetadata(true));
        public static readonly DependencyProperty CanUserInsertFileProperty = DependencyProperty.Register("CanUserInsertFile", typeof(bool), typeof(C1InsertImageTool), new PropertyMetadata(true));

        // Setup the tool.
        public C1InsertImageTool()
        {
            this.DefaultStyleKey = typeof(C1InsertImageTool);
            ToolTipService.SetToolTip(this, FennoRa_RichTextBox_Toolbar.Insert_InsertImage);
        }

        public bool CanUserInsertUrl
        {
            get { return (bool)GetValue(CanUserInsertUrlProperty); }
            set { SetValue(CanUserInsertUrlProperty, value); }
        }

        public bool CanUserInsertFile
        {
            get { return (bool)GetValue(CanUserInsertFileProperty); }
            set { SetValue(CanUserInsertFileProperty, value); }
        }

        protected override void OnClick()
        {
            // Without an attached box there is nowhere to insert, so no dialog opens.
            if (this.RichTextBox == null)
                return;
            var dialog = new C1ImageDialog();
            dialog.SetBinding(C1ImageDialog.CanUserInsertUrlProperty, (new Binding()).From(this, x => x.CanUserInsertUrl));
            dialog.SetBinding(C1ImageDialog.CanUserInsertFileProperty, (new Binding()).From(this, x => x.CanUserInsertFile));
            var window = CreateWindow(dialog, FennoRa_RichTextBox_Toolbar.Insert_InsertImage);
            dialog.UrlSelected += (sender, e) =>
            {
                // The window closes before any validation, so an empty or invalid URL still
                // dismisses it.
                window.Close();
                if (!string.IsNullOrEmpty(dialog.Url))
                {
                    Uri url = null;
                    try
                    {
                        url = new Uri(dialog.Url, UriKind.Absolute);
                    }
                    catch (UriFormatException)
                    {
                        try
                        {
                            url = new Uri("http://" + dialog.Url, UriKind.Absolute);
                        }
                        catch (UriFormatException)
                        {
                            C1MessageBox.Show(string.Format(FennoRa_RichTextBox_Toolbar.Insert_InsertImage_InvalidURL, dialog.Url), FennoRa_RichTextBox_Toolbar.Insert_InsertImage, C1MessageBoxIcon.Error);
                            return;
                        }
                    }
                    // Deleting the selection and inserting the image share one history group, so a
                    // single undo reverts both.
                    using (new DocumentHistoryGroup(this.RichTextBox.DocumentHistory))
                    {
                        this.RichTextBox.Selection.Delete(true, false);
                        // Loading from the URL can fail after the element is already in the
                        // document, which is why the failure handler removes it again.
                        var bitmap = new BitmapImage(url);
                        var newElement = new C1InlineUIContainer
                        {
                            Content = bitmap,
                            ContentTemplate = ImageAttach.ImageTemplate
                        };
                        this.RichTextBox.Selection.Start.InsertInline(newElement);

                        // Shared failure action: take the inserted element back out and report the
                        // URL. The event arguments are not used.
                        EventHandler<ExceptionRoutedEventArgs> imageFailedHandler = (r, @as) =>
                            {
                                newElement.Remove();
                                C1MessageBox.Show(string.Format(FennoRa_RichTextBox_Toolbar.Insert_InsertImage_NotLoaded, dialog.Url), FennoRa_RichTextBox_Toolbar.Insert_InsertImage, C1MessageBoxIcon.Error);
                            };
                        bitmap.DownloadFailed += (s, e) => imageFailedHandler(s, null);
                    }
                }
                this.RichTextBox.Focus();
            };
            dialog.FileSelected += (sender, e) =>
            {
                window.Close();

                if (dialog.Stream != null)
                {
                    // The failure handler is hooked up before the source is set, so it is already
                    // in place for any decode failure that follows.
                    var image = new BitmapImage();
                    var newElement = new C1InlineUIContainer()
                    {
                        Content = image,
                        ContentTemplate = ImageAttach.ImageTemplate
                    };
                    var imageFailedHanlder = new EventHandler<ExceptionRoutedEventArgs>((r, @as) =>
                    {
                        newElement.Remove();
                        C1MessageBox.Show(string.Format(FennoRa_RichTextBox_Toolbar.Insert_InsertImage_NotLoaded, dialog.Filename), FennoRa_RichTextBox_Toolbar.Insert_InsertImage, C1MessageBoxIcon.Error);
                    });
                    image.DecodeFailed += (s, e) => imageFailedHanlder(s, null);

                    // A new MemoryStream wraps the byte array for decoding, while the raw bytes
                    // are also stored on the image through ImageAttach.
                    image.SetSource(new MemoryStream(dialog.Stream));

                    ImageAttach.SetStream(image, dialog.Stream);

                    string format;
                    // For example, "photo.JPG" yields ".JPG", which is found as image/jpeg; an
                    // unknown or missing extension leaves no format set.
                    if (ExtensionMimetype.TryGetValue(Path.GetExtension(dialog.Filename), out format))
                        ImageAttach.SetFormat(image, format);

                    // The selection is replaced in one undoable step, the same way as on the URL
                    // path.
                    using (new DocumentHistoryGroup(this.RichTextBox.DocumentHistory))
                    {
                        this.RichTextBox.Selection.Delete(true, false);
                        this.RichTextBox.Selection.Start.InsertInline(newElement);
                    }
                }
                this.RichTextBox.Focus();
            };
            window.ShowModal();
        }

        /// <summary>
        /// Insertion is driven entirely by the dialog handlers in OnClick, so the range action does
        /// nothing.
        /// </summary>
        protected override void Do(C1TextRange range)
        {
        }
    }
}
