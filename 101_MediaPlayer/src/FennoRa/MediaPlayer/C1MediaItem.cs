/*
 * Describes one playable media entry: a title, a source given either as a URI or as a stream, a
 * duration, a thumbnail and an ordered list of chapters. Each setter raises PropertyChanged with
 * the property's name. The constructor subscribes to changes in the chapter list so that every
 * chapter receives the item's _InternalCommandTarget. The two source setters reject a value while
 * the other source is set.
 */
namespace FennoRa.MediaPlayer {

    /// <summary>
    /// In XAML, child elements of an item are added to Chapters.
    /// </summary>
    [System.Windows.Markup.ContentProperty("Chapters")]
    public class C1MediaItem : System.ComponentModel.INotifyPropertyChanged {
        private string _title;
        private System.Uri _mediaSource;
        private System.IO.Stream _mediaStream;
        private System.TimeSpan _naturalDuration;
        private System.Windows.Media.ImageSource _thumbnailSource;
        /// <summary>
        /// The collection is created once and has no setter, so the constructor's subscription
        /// covers the item's whole lifetime.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<C1MediaChapter> _chapters = new System.Collections.ObjectModel.ObservableCollection<C1MediaChapter>();

        public C1MediaItem() {
            // On any add, remove, replace or reset, every chapter now in the list gets the item's
            // current target, not only the new ones.
            Chapters.CollectionChanged += (sender, e) => {
                foreach (C1MediaChapter chapter in Chapters) {
                    chapter._InternalCommandTarget = _InternalCommandTarget;
                }
            };
        }

        public System.Collections.ObjectModel.ObservableCollection<C1MediaChapter> Chapters {
            get {
                return _chapters;
            }
        }

        [System.CLSCompliant(false)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public object _InternalCommandTarget {
            get;
            // This is a plain auto-property, so changing it does not update existing chapters
            // until the next change to Chapters.
            internal set;
        }

        public string Title {
            get {
                return _title;
            }
            set {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        public System.Uri MediaSource {
            get {
                return _mediaSource;
            }
            set {
                // The two sources are exclusive. Setting MediaSource while MediaStream is set
                // throws, even when the new value is null. To switch from a stream to a URI, first
                // set MediaStream to null and then set MediaSource.
                if (MediaStream != null) {
                    throw new System.InvalidOperationException("Can't use both MediaSource and MediaStream");
                }
                _mediaSource = value;
                OnPropertyChanged("MediaSource");
            }
        }

        public System.IO.Stream MediaStream {
            get {
                return _mediaStream;
            }
            set {
                // This mirrors the check in MediaSource: a stream is accepted only while
                // MediaSource is null.
                if (MediaSource != null) {
                    throw new System.InvalidOperationException("Can't use both MediaSource and MediaStream");
                }
                _mediaStream = value;
                OnPropertyChanged("MediaStream");
            }
        }

        public System.TimeSpan NaturalDuration {
            get {
                return _naturalDuration;
            }
            set {
                // The value is stored as given, with no range check against the chapter positions.
                _naturalDuration = value;
                OnPropertyChanged("NaturalDuration");
            }
        }

        public System.Windows.Media.ImageSource ThumbnailSource {
            get {
                return _thumbnailSource;
            }
            set {
                _thumbnailSource = value;
                OnPropertyChanged("ThumbnailSource");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string prop) {
            // This uses the same local-copy pattern as C1MediaChapter to avoid a race with handler
            // removal.
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(prop));
            }
        }
    }
}
