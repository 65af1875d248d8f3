/*
 * Holds the data for one chapter marker: a time position, a thumbnail image and a title. Each
 * setter stores the value and then raises PropertyChanged with the property's name, so bound views
 * pick up the change. The owning C1MediaItem sets the hidden _InternalCommandTarget on each of its
 * chapters.
 */
namespace FennoRa.MediaPlayer {

    public class C1MediaChapter : System.ComponentModel.INotifyPropertyChanged {
        private System.TimeSpan _position;
        private System.Windows.Media.ImageSource _thumbnailSource;
        private string _title;

        [System.CLSCompliant(false)]
        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Never)]
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
        public object _InternalCommandTarget {
            get;
            internal set;
        }

        public System.TimeSpan Position {
            get {
                return _position;
            }
            set {
                // The change notice fires on every assignment, even when the new value equals the
                // old one.
                _position = value;
                OnPropertyChanged("Position");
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

        public string Title {
            get {
                return _title;
            }
            set {
                _title = value;
                OnPropertyChanged("Title");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void OnPropertyChanged(string prop) {
            // Copying the delegate to a local means the null check and the call use the same
            // instance, so a handler removed between them cannot cause a NullReferenceException.
            System.ComponentModel.PropertyChangedEventHandler handler = PropertyChanged;
            if (handler != null) {
                handler(this, new System.ComponentModel.PropertyChangedEventArgs(prop));
            }
        }
    }
}
