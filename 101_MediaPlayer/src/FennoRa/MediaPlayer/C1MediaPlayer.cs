/*
 * Implements a templated media player around a single MediaElement and a playlist of C1MediaItem
 * objects seen through an ICollectionView. Moving the view's current item loads that item's stream
 * or source and, with AutoPlay on, starts it; the class commands step, seek and play through the
 * same view. A 50 ms polling timer copies the element's state, progress, duration and position
 * into dependency properties, and the _selfUpdate flag stops these internal writes from being
 * echoed back to the element. A second timer marks the player idle after two seconds without
 * interaction, and full screen moves the template's full-screen element into a popup.
 */
using System;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Markup;
using System.Windows.Media;
using System.Windows.Media.Animation;
using System.Windows.Threading;
// the player's states are named by the namespace's older name
using Silverlight = FennoRa;

namespace FennoRa.MediaPlayer
{
	/// <summary>Represents a media player.</summary>
	[StyleTypedProperty(Property = "ToolBarButtonBaseStyle", StyleTargetType = typeof(Button))]
	[ContentProperty("Items")]
	[TemplatePart(Name = FullScreenElementElementName, Type = typeof(FrameworkElement))]
	[TemplatePart(Name = MediaPanelElementName, Type = typeof(Panel))]
	[TemplatePart(Name = NormalControlPanelElementName, Type = typeof(FrameworkElement))]
	[TemplatePart(Name = FullScreenControlPanelElementName, Type = typeof(FrameworkElement))]
	[TemplateVisualState(Name = "Idle", GroupName = "IdleStates")]
	[TemplateVisualState(Name = "Interacting", GroupName = "IdleStates")]
	[TemplateVisualState(Name = "Unstarted", GroupName = "MediaStates")]
	[TemplateVisualState(Name = "Buffering", GroupName = "MediaStates")]
	[TemplateVisualState(Name = "Playing", GroupName = "MediaStates")]
	[TemplateVisualState(Name = "Paused", GroupName = "MediaStates")]
	[TemplateVisualState(Name = "NoMedia", GroupName = "MediaStates")]
	[TemplateVisualState(Name = "MouseOver", GroupName = "CommonStates")]
	[TemplateVisualState(Name = "Disabled", GroupName = "CommonStates")]
	[TemplateVisualState(Name = "Normal", GroupName = "CommonStates")]
	public partial class C1MediaPlayer : Control
	{
		/// <summary>
		/// Names of the template parts looked up in OnApplyTemplate; only MediaPanel must be
		/// present.
		/// </summary>
		internal const string FullScreenElementElementName = "FullScreenElement";
		internal const string MediaPanelElementName = "MediaPanel";
		internal const string NormalControlPanelElementName = "NormalControlPanel";
		internal const string FullScreenControlPanelElementName = "FullScreenControlPanel";
		/// <summary>
		/// Commands shared by all players; the static constructor binds each one to a handler that
		/// casts the sender back to the player.
		/// </summary>
		private static readonly C1Command _playCommand = new C1Command("Play", typeof(C1MediaPlayer));
		private static readonly C1Command _pauseCommand = new C1Command("Pause", typeof(C1MediaPlayer));
		private static readonly C1Command _stopCommand = new C1Command("Stop", typeof(C1MediaPlayer));
		private static readonly C1Command _seekCommand = new C1Command("Seek", typeof(C1MediaPlayer));
		private static readonly C1Command _previousCommand = new C1Command("Previous", typeof(C1MediaPlayer));
		private static readonly C1Command _nextCommand = new C1Command("Next", typeof(C1MediaPlayer));
		private static readonly C1Command _moveCurrentToCommand = new C1Command("MoveCurrentTo", typeof(C1MediaPlayer));

		public static C1Command PlayCommand
		{
			get { return _playCommand; }
		}
		public static C1Command PauseCommand
		{
			get { return _pauseCommand; }
		}
		public static C1Command StopCommand
		{
			get { return _stopCommand; }
		}
		public static C1Command SeekCommand
		{
			get { return _seekCommand; }
		}
		public static C1Command PreviousCommand
		{
			get { return _previousCommand; }
		}
		public static C1Command NextCommand
		{
			get { return _nextCommand; }
		}
		public static C1Command MoveCurrentToCommand
		{
			get { return _moveCurrentToCommand; }
		}

		/// <summary>
		/// The MediaElement that does the playback; it is created in SetCustomDefaultValues and
		/// later moved into the template's media panel.
		/// </summary>
		MediaElement MediaObject;
		/// <summary>
		/// Runs RefreshCurrentState every 50 ms.
		/// </summary>
		DispatcherTimer MediaElementPolling; 
		/// <summary>
		/// Counts two seconds from the last interaction before it sets IsIdle.
		/// </summary>
		DispatcherTimer HideTimer;
		/// <summary>
		/// Holds the template's full-screen element; it is open only while IsFullScreen is true.
		/// </summary>
		Popup _fullScreenPopup = new Popup();
		/// <summary>
		/// False until Play runs for the current item; while it is false, a loaded item reports
		/// Unstarted, and it is cleared again when a new current item does not autoplay.
		/// </summary>
		bool _started;
		/// <summary>
		/// Set by Play and cleared once the element reports Playing; while it is set, a paused or
		/// stopped element is told to play again on each poll.
		/// </summary>
		bool _forcePlay;
		/// <summary>
		/// True while the player writes its own properties, so the change callbacks neither forward
		/// the value to the element nor undo it as a read-only write.
		/// </summary>
		bool _selfUpdate;
		ObservableCollection<C1MediaItem> _items = new ObservableCollection<C1MediaItem>();
		/// <summary>
		/// View over _items whose current item is the media being played; Previous, Next,
		/// MoveCurrentTo and MediaEnded all move through it.
		/// </summary>
		ICollectionView _itemsView;
		/// <summary>
		/// Tracks mouse enter and leave on the control panels; while it is true the hide timer
		/// stays stopped.
		/// </summary>
		bool IsMouseOverControlPanel;

        FrameworkElement _windowedMediaObject
        {
            get { return MediaObject; }
        }

        /// <summary>
        /// The VideoBrush used in Windowed Mode. 
        /// This property is null in FullScreen mode.
        /// </summary>
        public Brush VideoBrush { get; private set; }

		/// <summary>
		/// Registers every dependency property and the class command bindings once for the type.
		/// Properties whose metadata names no default start at the type's default, such as false,
		/// zero or TimeSpan.Zero.
		/// </summary>
		static C1MediaPlayer()
		{
			#region Property Definitions

			BufferingTimeProperty = DependencyProperty.Register("BufferingTime", typeof(TimeSpan), typeof(C1MediaPlayer), null);
			IsFullScreenProperty = DependencyProperty.Register("IsFullScreen", typeof(bool), typeof(C1MediaPlayer), new PropertyMetadata(false, OnIsFullScreenPropertyChanged));
			AutoPlayProperty = DependencyProperty.Register("AutoPlay", typeof(bool), typeof(C1MediaPlayer), new PropertyMetadata(true));
			// Registered with only a callback, so it starts at zero; Volume is registered the same
			// way and is later set to 1 in SetCustomDefaultValues.
			NaturalDurationProperty = DependencyProperty.Register("NaturalDuration", typeof(TimeSpan), typeof(C1MediaPlayer), new PropertyMetadata(OnNaturalDurationPropertyChanged));
			BufferingProgressProperty = DependencyProperty.Register("BufferingProgress", typeof(double), typeof(C1MediaPlayer), new PropertyMetadata(OnBufferingProgressPropertyChanged));
			DownloadProgressProperty = DependencyProperty.Register("DownloadProgress", typeof(double), typeof(C1MediaPlayer), new PropertyMetadata(OnDownloadProgressPropertyChanged));
			IsChapterListVisibleProperty = DependencyProperty.Register("IsChapterListVisible", typeof(bool), typeof(C1MediaPlayer), new PropertyMetadata(false));
			IsItemListVisibleProperty = DependencyProperty.Register("IsItemListVisible", typeof(bool), typeof(C1MediaPlayer), new PropertyMetadata(false));
			IsMutedProperty = DependencyProperty.Register("IsMuted", typeof(bool), typeof(C1MediaPlayer), new PropertyMetadata(OnIsMutedPropertyChanged));
			IsPlayingProperty = DependencyProperty.Register("IsPlaying", typeof(bool), typeof(C1MediaPlayer), new PropertyMetadata(OnIsPlayingPropertyChanged));
			PositionProperty = DependencyProperty.Register("Position", typeof(TimeSpan), typeof(C1MediaPlayer), new PropertyMetadata(OnPositionPropertyChanged));
			VolumeProperty = DependencyProperty.Register("Volume", typeof(double), typeof(C1MediaPlayer), new PropertyMetadata(OnVolumePropertyChanged));
			IsLoopingProperty = DependencyProperty.Register("IsLooping", typeof(bool), typeof(C1MediaPlayer), new PropertyMetadata(false));
			IsIdleProperty = DependencyProperty.Register("IsIdle", typeof(bool), typeof(C1MediaPlayer), new PropertyMetadata(OnIsIdlePropertyChanged));
			ToolBarExtensionProperty = DependencyProperty.Register("ToolBarExtension", typeof(DataTemplate), typeof(C1MediaPlayer), null);
			ToolBarButtonBaseStyleProperty = DependencyProperty.Register("ToolBarButtonBaseStyle", typeof(Style), typeof(C1MediaPlayer), null);
			ScreenExtensionProperty = DependencyProperty.Register("ScreenExtension", typeof(DataTemplate), typeof(C1MediaPlayer), null);
			IsItemListButtonVisibleProperty = DependencyProperty.Register("IsItemListButtonVisible", typeof(bool), typeof(C1MediaPlayer), new PropertyMetadata(true));
			IsChapterListButtonVisibleProperty = DependencyProperty.Register("IsChapterListButtonVisible", typeof(bool), typeof(C1MediaPlayer), new PropertyMetadata(true));
			UnstartedTemplateProperty = DependencyProperty.Register("UnstartedTemplate", typeof(DataTemplate), typeof(C1MediaPlayer), null);
			BufferingTemplateProperty = DependencyProperty.Register("BufferingTemplate", typeof(DataTemplate), typeof(C1MediaPlayer), null);
			PausedTemplateProperty = DependencyProperty.Register("PausedTemplate", typeof(DataTemplate), typeof(C1MediaPlayer), null);
			IsStopButtonVisibleProperty = DependencyProperty.Register("IsStopButtonVisible", typeof(bool), typeof(C1MediaPlayer), new PropertyMetadata(true));
			IsNextButtonVisibleProperty = DependencyProperty.Register("IsNextButtonVisible", typeof(bool), typeof(C1MediaPlayer), new PropertyMetadata(true));
			IsPreviousButtonVisibleProperty = DependencyProperty.Register("IsPreviousButtonVisible", typeof(bool), typeof(C1MediaPlayer), new PropertyMetadata(true));
			IsFullScreenButtonVisibleProperty = DependencyProperty.Register("IsFullScreenButtonVisible", typeof(bool), typeof(C1MediaPlayer), new PropertyMetadata(true));
			IsVolumeControlVisibleProperty = DependencyProperty.Register("IsVolumeControlVisible", typeof(bool), typeof(C1MediaPlayer), new PropertyMetadata(true));
			IsLoopButtonVisibleProperty = DependencyProperty.Register("IsLoopButtonVisible", typeof(bool), typeof(C1MediaPlayer), new PropertyMetadata(true));
			IsPositionSliderVisibleProperty = DependencyProperty.Register("IsPositionSliderVisible", typeof(bool), typeof(C1MediaPlayer), new PropertyMetadata(true));
			IsTimePresenterVisibleProperty = DependencyProperty.Register("IsTimePresenterVisible", typeof(bool), typeof(C1MediaPlayer), new PropertyMetadata(true));
			MediaStateProperty = DependencyProperty.Register("MediaState", typeof(MediaState), typeof(C1MediaPlayer), new PropertyMetadata(OnMediaStatePropertyChanged));
			IsTitleVisibleProperty = DependencyProperty.Register("IsTitleVisible", typeof(bool), typeof(C1MediaPlayer), new PropertyMetadata(true));
			IsPlayButtonVisibleProperty = DependencyProperty.Register("IsPlayButtonVisible", typeof(bool), typeof(C1MediaPlayer), new PropertyMetadata(true));
			SuperimposeButtonsWindowedProperty = DependencyProperty.Register("SuperimposeButtonsWindowed", typeof(bool), typeof(C1MediaPlayer), new PropertyMetadata(true));
			SuperimposeButtonsFullScreenProperty = DependencyProperty.Register("SuperimposeButtonsFullScreen", typeof(bool), typeof(C1MediaPlayer), new PropertyMetadata(true));
			MediaTransformProperty = DependencyProperty.Register("MediaTransform", typeof(Transform), typeof(C1MediaPlayer), null);
			AutoAdvanceProperty = DependencyProperty.Register("AutoAdvance", typeof(bool), typeof(C1MediaPlayer), new PropertyMetadata(true));
			IsMouseOverProperty = DependencyProperty.Register("IsMouseOver", typeof(bool), typeof(C1MediaPlayer), new PropertyMetadata(OnIsMouseOverPropertyChanged));
			ForceMouseOverProperty = DependencyProperty.Register("ForceMouseOver", typeof(bool), typeof(C1MediaPlayer), new PropertyMetadata(OnForceMouseOverPropertyChanged));
			MouseOverBrushProperty = DependencyProperty.Register("MouseOverBrush", typeof(Brush), typeof(C1MediaPlayer), null);
			PressedBrushProperty = DependencyProperty.Register("PressedBrush", typeof(Brush), typeof(C1MediaPlayer), null);
			FocusBrushProperty = DependencyProperty.Register("FocusBrush", typeof(Brush), typeof(C1MediaPlayer), null);
			ButtonBackgroundProperty = DependencyProperty.Register("ButtonBackground", typeof(Brush), typeof(C1MediaPlayer), null);
			ButtonForegroundProperty = DependencyProperty.Register("ButtonForeground", typeof(Brush), typeof(C1MediaPlayer), null);
			#endregion

			#region Command Bindings

            // Play first hides the item and chapter lists.
            CommandManager.RegisterClassCommandBinding(typeof(C1MediaPlayer), new CommandBinding(PlayCommand,
                (s, e) =>
                {
                    var self = (C1MediaPlayer)s;
                    self.IsItemListVisible = false;
                    self.IsChapterListVisible = false;
                    self.Play();
                }));

            CommandManager.RegisterClassCommandBinding(typeof(C1MediaPlayer), new CommandBinding(PauseCommand,
                (s, e) =>
                {
                    var self = (C1MediaPlayer)s;
                    self.Pause();
                }));

            CommandManager.RegisterClassCommandBinding(typeof(C1MediaPlayer), new CommandBinding(StopCommand,
                (s, e) =>
                {
                    var self = (C1MediaPlayer)s;
                    self.Stop();
                }));

            // The parameter must be a TimeSpan or the cast throws; the seek goes straight to the
            // element, and Position catches up on the next poll.
            CommandManager.RegisterClassCommandBinding(typeof (C1MediaPlayer), new CommandBinding(SeekCommand,
                (s, e) =>
                {
                    var self = (C1MediaPlayer)s;
                    self.IsItemListVisible = false;
                    self.IsChapterListVisible = false;
                    self.MediaObject.Position = (TimeSpan)e.Parameter;
                }));

			// Previous wraps from the first item to the last whatever IsLooping says: with three
			// items at index 0, MoveCurrentToPrevious leaves the view before the first item and
			// MoveCurrentToLast then selects index 2.
			CommandManager.RegisterClassCommandBinding(typeof(C1MediaPlayer), new CommandBinding(PreviousCommand,
				(s, e) =>
				{
                    var self = (C1MediaPlayer)s;
                    self.IsItemListVisible = false;
                    self.IsChapterListVisible = false;
					self._itemsView.MoveCurrentToPrevious();
					if (self._itemsView.IsCurrentBeforeFirst)
					{
						self._itemsView.MoveCurrentToLast();
					}
				}));

			// Next wraps the other way, from the last item back to the first, also regardless of
			// IsLooping.
			CommandManager.RegisterClassCommandBinding(typeof(C1MediaPlayer), new CommandBinding(NextCommand,
				(s, e) =>
				{
                    var self = (C1MediaPlayer)s;
                    self.IsItemListVisible = false;
                    self.IsChapterListVisible = false;
					self._itemsView.MoveCurrentToNext();
					if (self._itemsView.IsCurrentAfterLast)
					{
						self._itemsView.MoveCurrentToFirst();
					}
				}));

            // The parameter is the item to select; moving to it raises CurrentChanged, which loads
            // the item and may autoplay it.
            CommandManager.RegisterClassCommandBinding(typeof(C1MediaPlayer), new CommandBinding(MoveCurrentToCommand,
                (s, e) =>
                {
                    var self = (C1MediaPlayer)s;
                    if (self != null)
                    {
                        self.IsItemListVisible = false;
                        self.IsChapterListVisible = false;
                        self._itemsView.MoveCurrentTo(e.Parameter);
                    }
                }));
			#endregion
		}

        /// <summary>
        /// Starts playback of the current item, picking the first item when none is current; on an
        /// empty list nothing happens.
        /// </summary>
        public void Play()
        {
            if(_itemsView.CurrentItem == null)
            {
                if(_items.Count == 0)
                {
                    return;
                }

                // Moving to the first item raises CurrentChanged, which loads its source before
                // the element is told to play.
                _itemsView.MoveCurrentToFirst();
            }
            _started = true;
            _forcePlay = true;
            // Outside a self-update, this write re-enters Play once through OnIsPlayingChanged;
            // the inner call finds IsPlaying already true, so the nesting stops there.
            IsPlaying = true;
            MediaObject.Play();
        }
        /// <summary>
        /// As in Play, clearing IsPlaying here runs OnIsPlayingChanged, which calls Pause again
        /// before the element is paused.
        /// </summary>
        public void Pause()
        {
            IsPlaying = false;
            MediaObject.Pause();
        }
        /// <summary>
        /// Clearing IsPlaying outside a self-update goes through OnIsPlayingChanged to Pause, so
        /// the element is paused and then stopped.
        /// </summary>
        public void Stop()
        {
            IsPlaying = false;
            MediaObject.Stop();
        }

		/// <summary>
		/// Derives MediaState and IsPlaying from the current item, _started and the element's
		/// state. It then copies buffering, download, duration and position from the element, all
		/// under _selfUpdate so the callbacks treat these writes as internal.
		/// </summary>
		private void RefreshCurrentState()
		{
			_selfUpdate = true;
			try
			{
				// No current item, including after the view runs past the end, always means
				// NoMedia and not playing.
				if (_itemsView.CurrentItem == null)
				{
					this.MediaState = Silverlight.MediaPlayer.MediaState.NoMedia;
					this.IsPlaying = false;
				}
				else if (!_started)
				{
					// A loaded item that has not been played yet, for example with AutoPlay off,
					// reports Unstarted.
					this.MediaState = Silverlight.MediaPlayer.MediaState.Unstarted;
				}
				else
				{
					switch (MediaObject.CurrentState())
					{
						case System.Windows.Media.MediaElementState.Playing:
							this.MediaState = Silverlight.MediaPlayer.MediaState.Playing;
							this.IsPlaying = true;
							this._forcePlay = false;
							break;
						case System.Windows.Media.MediaElementState.Paused:
						case System.Windows.Media.MediaElementState.Stopped:
							// If Play was requested but the element has not yet reported Playing,
							// Play is called again on this tick and the state is shown as Playing.
							if (this.IsPlaying && this._forcePlay)
							{
								Play();
								this.MediaState = Silverlight.MediaPlayer.MediaState.Playing;
							}
							else
							{
								// Otherwise the element's paused or stopped state becomes the
								// player's: not playing, shown as Paused.
								this.IsPlaying = false;
								this.MediaState = Silverlight.MediaPlayer.MediaState.Paused;
							}
							break;
						// Any other element state maps to Buffering.
						default:
							this.MediaState = Silverlight.MediaPlayer.MediaState.Buffering;
							break;
					}
				}
				ChangeVisualStateMedia(true);

				this.BufferingProgress = MediaObject.BufferingProgress;
				this.DownloadProgress = MediaObject.DownloadProgress;
				// A duration with no time span, such as Automatic, is shown as zero.
				this.NaturalDuration = MediaObject.NaturalDuration.HasTimeSpan ? MediaObject.NaturalDuration.TimeSpan : TimeSpan.Zero;
				// Written under _selfUpdate so OnPositionChanged does not seek the element back to
				// the value it just reported.
				this.Position = MediaObject.Position;
			}
			finally
			{
				_selfUpdate = false;
			}
		}
		
		#region Progress Properties
		/// <summary>
		/// Keeps BufferingProgress read-only for outside code that calls SetValue with the public
		/// identifier. A change made outside a self-update is undone to oldValue, with _selfUpdate
		/// set so the undo itself is accepted, and then an InvalidOperationException is thrown.
		/// </summary>
		private void OnBufferingProgressChanged(double oldValue)
		{
			if (!_selfUpdate)
			{
				_selfUpdate = true;
				try
				{
					BufferingProgress = oldValue;
				}
				finally
				{
					_selfUpdate = false;
				}
				throw new InvalidOperationException("Property is read-only.");
			}
		}
		/// <summary>
		/// Same undo-and-throw rule as OnBufferingProgressChanged, applied to DownloadProgress.
		/// </summary>
		private void OnDownloadProgressChanged(double oldValue)
		{
			if (!_selfUpdate)
			{
				_selfUpdate = true;
				try
				{
					DownloadProgress = oldValue;
				}
				finally
				{
					_selfUpdate = false;
				}
				throw new InvalidOperationException("Property is read-only.");
			}
		}
		#endregion

		#region Full Screen WPF Window Implementation
		private void UpdateFullScreenWPFWindow()
		{
			if (DesignerProperties.GetIsInDesignMode(this)) return;
		}
		#endregion

		#region Full Screen Popup Implementation
		/// <summary>
		/// Switches the application host into or out of full screen and moves the display between
		/// the windowed element and the full-screen popup; in design mode it does nothing.
		/// </summary>
		private void OnIsFullScreenChanged(bool oldValue)
		{
			if (DesignerProperties.GetIsInDesignMode(this)) return;

			if (this.IsFullScreen)
			{
				// The host may refuse the request, so its flag is read back; if it stayed false,
				// IsFullScreen is reset, which runs this method again through the windowed branch.
				Application.Current.Host().Content.IsFullScreen = true;
				if (!Application.Current.Host().Content.IsFullScreen)
				{
					this.IsFullScreen = false;
					return;
				}
				// Listening lets a full-screen exit made by the host, not through this property,
				// flow back into IsFullScreen.
				Application.Current.Host().Content.FullScreenChanged += Content_FullScreenChanged;
				
				if (_elementFullScreenElement != null)
				{
					// The element is resized to the host's current size each time full screen is
					// entered.
					_elementFullScreenElement.Width = Application.Current.Host().Content.ActualWidth;
					_elementFullScreenElement.Height = Application.Current.Host().Content.ActualHeight;
				}
				_fullScreenPopup.IsOpen = true;
				_windowedMediaObject.Visibility = Visibility.Collapsed;
			}
			else
			{
				// The windowed branch undoes each full-screen step: it shows the element, leaves
				// host full screen, stops listening and closes the popup.
				_windowedMediaObject.Visibility = Visibility.Visible;
				Application.Current.Host().Content.IsFullScreen = false;
				Application.Current.Host().Content.FullScreenChanged -= Content_FullScreenChanged;
				_fullScreenPopup.IsOpen = false;
			}
			this.UpdateFullScreenWPFWindow();
		}
		/// <summary>
		/// Copies the host's full-screen flag back; a change to false runs the windowed branch of
		/// OnIsFullScreenChanged.
		/// </summary>
		void Content_FullScreenChanged(object sender, EventArgs e)
		{
            IsFullScreen = Application.Current.Host().Content.IsFullScreen;
		}
		#endregion

		#region Items Property
		/// <summary>
		/// The playlist and the XAML content property; any change rewires command targets and may
		/// select the first item.
		/// </summary>
		public ObservableCollection<C1MediaItem> Items
		{
			get { return _items; }
		}
		#endregion

		#region ItemsView Property
		public ICollectionView ItemsView
		{
			get { return _itemsView; }
		}
		#endregion

		#region NaturalDuration Property
		/// <summary>
		/// Same undo-and-throw rule as the progress properties, applied to NaturalDuration.
		/// </summary>
		private void OnNaturalDurationChanged(TimeSpan oldValue)
		{
			if (!_selfUpdate)
			{
				_selfUpdate = true;
				try
				{
					NaturalDuration = oldValue;
				}
				finally
				{
					_selfUpdate = false;
				}
				throw new InvalidOperationException("Property is read-only.");
			}
		}
		#endregion

		#region IsMuted Property
		/// <summary>
		/// Forwards every mute change to the element, whether internal or not.
		/// </summary>
		private void OnIsMutedChanged(bool oldValue)
		{
			MediaObject.IsMuted = IsMuted;
		}
		#endregion

		#region IsPlaying Property
		/// <summary>
		/// Only outside writes act: setting IsPlaying to true plays and false pauses, while the
		/// player's own writes during polling or item changes are skipped.
		/// </summary>
		private void OnIsPlayingChanged(bool oldValue)
		{
			if(!_selfUpdate)
			{
				if (IsPlaying)
				{
					Play();
				}
				else
				{
					Pause();
				}
			}
		}
		#endregion

		#region Position Property
		/// <summary>
		/// An outside write seeks the element; writes made while polling are ignored here.
		/// </summary>
		private void OnPositionChanged(TimeSpan oldValue)
		{
			if (!_selfUpdate)
			{
				MediaObject.Position = Position;
			}
		}
		#endregion

		#region Volume Property
		/// <summary>
		/// Clamps Volume to the range 0 to 1 before passing it to the element. Setting 1.5 makes
		/// this callback set Volume to 1, which runs the callback again with 1 and forwards it, and
		/// the outer call then forwards 1 as well.
		/// </summary>
		private void OnVolumeChanged(double oldValue)
		{
			if (Volume < 0)
			{
				Volume = 0;
			}
			if (Volume > 1)
			{
				Volume = 1;
			}
			MediaObject.Volume = Volume;
		}
		#endregion

		/// <summary>
		/// Moves the template's full-screen element into the popup, sized to the host, and makes
		/// mouse movement over it count as interaction, so the player leaves the idle state.
		/// </summary>
		private void InitializeFullScreenElementPart()
		{
			_elementFullScreenElement.MouseMove += (s, e) => { Interacting(); };
			// An element can have only one parent, so it is detached before it becomes the popup's
			// child.
			_elementFullScreenElement.RemoveFromParent();
			_fullScreenPopup.Child = _elementFullScreenElement;
			_elementFullScreenElement.Width = Application.Current.Host().Content.ActualWidth;
			_elementFullScreenElement.Height = Application.Current.Host().Content.ActualHeight;
		}

		/// <summary>
		/// Forwards subscriptions to the inner element; MediaObject exists from construction, so
		/// handlers can be attached before the template is applied.
		/// </summary>
		public event TimelineMarkerRoutedEventHandler MarkerReached
		{
			add { MediaObject.AddMarkerReached(value); }
			remove { MediaObject.RemoveMarkerReached(value); }
		}
		public event EventHandler<ExceptionRoutedEventArgs> MediaFailed
		{
			add { MediaObject.MediaFailed += value; }
			remove { MediaObject.MediaFailed -= value; }
		}

		/// <summary>
		/// Puts the shared MediaElement into the template's media panel, first detaching it from
		/// any earlier parent, since it can have only one.
		/// </summary>
		private void InitializeMediaPanelPart()
		{
            _windowedMediaObject.RemoveFromParent();
            _elementMediaPanel.Children.Add(_windowedMediaObject);
		}
		/// <summary>
		/// Builds the runtime pieces in the order the callbacks rely on: first the view, then the
		/// MediaElement before Volume is set, because OnVolumeChanged writes to MediaObject.
		/// </summary>
		private void SetCustomDefaultValues()
		{
            _itemsView = (new CollectionViewSource() { Source = _items }).View;
            _items.CollectionChanged += _items_CollectionChanged;

            MediaObject = new MediaElement();
            // Manual loaded behavior lets the Play, Pause and Stop calls drive the element.
            MediaObject.LoadedBehavior = System.Windows.Controls.MediaState.Manual;
            VideoBrush v = new VideoBrush();
            v.SetSource(MediaObject);
            v.Stretch = Stretch.Uniform;
            VideoBrush = v;
            // IsMuted already defaults to false, so only the Volume change from 0 to 1 runs its
            // callback here.
            IsMuted = false;
            Volume = 1;

			_itemsView.CurrentChanged += _itemsView_CurrentChanged;
			// With no items yet, this first refresh reports NoMedia.
			RefreshCurrentState();

            MediaObject.MediaEnded += MediaElement_MediaEnded;
            // Keeps the element's attached BufferingTime and this player's BufferingTime in
            // two-way sync.
            MediaObject.SetBinding(MediaElementExtensions.BufferingTimeProperty, new Binding { Mode = BindingMode.TwoWay }.From(this, x => x.BufferingTime, null));

            MediaElementPolling = new DispatcherTimer();
            MediaElementPolling.Interval = TimeSpan.FromMilliseconds(50);
            MediaElementPolling.Tick += MediaElementPolling_Tick;
            MediaElementPolling.Start();

            HideTimer = new DispatcherTimer();
            // Started at once, so without any mouse movement the player goes idle two seconds
            // after construction.
            HideTimer.Interval = TimeSpan.FromSeconds(2);
            HideTimer.Tick += HideTimer_Tick;
            HideTimer.Start();
		}

        /// <summary>Identifies the BufferingTime dependency property.</summary>
        public static readonly DependencyProperty BufferingTimeProperty;

        public TimeSpan BufferingTime
        {
            get { return (TimeSpan)GetValue(BufferingTimeProperty); }
            set { SetValue(BufferingTimeProperty, value); }
        }

		/// <summary>
		/// Loads the new current item, from its stream when it has one and otherwise from its
		/// source. It starts the item when AutoPlay is on and the control is not in design mode;
		/// with no item or no autoplay, _started is cleared so the state reads NoMedia or
		/// Unstarted.
		/// </summary>
		private void _itemsView_CurrentChanged(object sender, EventArgs e)
		{
			_selfUpdate = true;
			try
			{
				var mediaItem = (C1MediaItem)_itemsView.CurrentItem;


				if (mediaItem != null)
				{
					if (mediaItem.MediaStream != null)
					{
						MediaObject.SetSource(mediaItem.MediaStream);
					}
					else
					{
						MediaObject.Source = mediaItem.MediaSource;
					}
				}

				// Written under _selfUpdate, so OnIsPlayingChanged does nothing and Play is called
				// explicitly below.
				IsPlaying = mediaItem != null && AutoPlay && !DesignerProperties.GetIsInDesignMode(this);
				if (IsPlaying)
				{
					Play();
				}
				else
				{
					_started = false;
				}
			}
			finally
			{
				_selfUpdate = false;
			}
		}
		/// <summary>
		/// After any change, every item and every chapter of each item gets this player as its
		/// command target, so the whole list is walked each time.
		/// </summary>
		private void _items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
		{
			foreach (var item in _items)
			{
				item._InternalCommandTarget = this;
				foreach (var chapter in item.Chapters)
				{
					chapter._InternalCommandTarget = this;
				}
			}
			// When the view sits before its first item, the first item is selected, which loads it
			// and autoplays it if AutoPlay is set; a view left after the last item is not moved
			// here.
			if (_itemsView.IsCurrentBeforeFirst)
			{
				_itemsView.MoveCurrentToFirst();
			}
		}
		/// <summary>
		/// With AutoAdvance on, moves to the next item. Past the last item it wraps to the first
		/// only when IsLooping is set; otherwise the view is left after the end and the player
		/// falls to NoMedia.
		/// </summary>
		private void MediaElement_MediaEnded(object sender, EventArgs e)
		{
			if (AutoAdvance)
			{
				_itemsView.MoveCurrentToNext();
				if (this.IsLooping && _itemsView.IsCurrentAfterLast)
				{
					_itemsView.MoveCurrentToFirst();
				}
			}
		}

		/// <summary>
		/// Fires once per countdown: it stops itself and marks the player idle, which switches to
		/// the Idle visual state.
		/// </summary>
		private void HideTimer_Tick(object sender, EventArgs e)
		{
			HideTimer.Stop();
			IsIdle = true;
		}

		protected override void OnMouseMove(MouseEventArgs e)
		{
			base.OnMouseMove(e);
			this.Interacting();
		}
		/// <summary>
		/// Any interaction leaves the idle state; the countdown to idle is stopped while the
		/// pointer is over a control panel and restarted otherwise.
		/// </summary>
		private void Interacting()
		{
			if (IsMouseOverControlPanel)
			{
				HideTimer.Stop();
			}
			else
			{
				HideTimer.Start();
			}
			IsIdle = false;
		}
		private void InitializeNormalControlPanelPart()
		{
			InitializeControlPanelPart(_elementNormalControlPanel);
		}
		private void InitializeFullScreenControlPanelPart()
		{
			InitializeControlPanelPart(_elementFullScreenControlPanel);
		}
		/// <summary>
		/// Entering or leaving either control panel updates IsMouseOverControlPanel and then counts
		/// as interaction.
		/// </summary>
		private void InitializeControlPanelPart(FrameworkElement part)
		{
			part.MouseEnter += (s, e) =>
			{
				this.IsMouseOverControlPanel = true;
				this.Interacting();
			};
			part.MouseLeave += (s, e) =>
			{
				this.IsMouseOverControlPanel = false;
				this.Interacting();
			};
		}

		private void MediaElementPolling_Tick(object sender, EventArgs e)
		{
			this.RefreshCurrentState();
		}

		/// <summary>Change to the correct visual state.</summary>
		/// <param name="useTransitions">True to use transitions when updating the visual state, false to snap directly to the new visual state.</param>
		protected void ChangeVisualStateIdle(bool useTransitions)
		{
			// Idle
			if (!IsIdle)
			{
				// Exactly one of Interacting or Idle is chosen, from IsIdle.
				VisualStateHelper.GoToState(this, "Interacting", useTransitions);
			}
			if (IsIdle)
			{
				VisualStateHelper.GoToState(this, "Idle", useTransitions);
			}
		}
		/// <summary>
		/// Maps each of the five MediaState values to the visual state of the same name; it runs
		/// from the MediaState callback, on every poll and on load.
		/// </summary>
		protected void ChangeVisualStateMedia(bool useTransitions)
		{
			// MediaState
			if (MediaState == Silverlight.MediaPlayer.MediaState.Paused)
			{
				VisualStateHelper.GoToState(this, "Paused", useTransitions);
			}
			if (MediaState == Silverlight.MediaPlayer.MediaState.NoMedia)
			{
				VisualStateHelper.GoToState(this, "NoMedia", useTransitions);
			}
			if (MediaState == Silverlight.MediaPlayer.MediaState.Buffering)
			{
				VisualStateHelper.GoToState(this, "Buffering", useTransitions);
			}
			if (MediaState == Silverlight.MediaPlayer.MediaState.Playing)
			{
				VisualStateHelper.GoToState(this, "Playing", useTransitions);
			}
			if (MediaState == Silverlight.MediaPlayer.MediaState.Unstarted)
			{
				VisualStateHelper.GoToState(this, "Unstarted", useTransitions);
			}
		}
		/// <summary>
		/// Disabled applies when the control is disabled; when it is enabled, MouseOver is entered
		/// first and then replaced by Normal unless IsMouseOver or ForceMouseOver is set.
		/// </summary>
		protected void ChangeVisualStateCommon(bool useTransitions)
		{
			// CommonStates
			if (!IsEnabled)
			{
				VisualStateHelper.GoToState(this, "Disabled", useTransitions);
			}
			if (IsEnabled)
			{
				VisualStateHelper.GoToState(this, "MouseOver", useTransitions);
			}
			if (IsEnabled && !IsMouseOver && !ForceMouseOver)
			{
				VisualStateHelper.GoToState(this, "Normal", useTransitions);
			}
			
		}
	}
}
