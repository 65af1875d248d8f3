using System;
using System.Windows;
using System.Windows.Media;

namespace FennoRa.MediaPlayer
{
	public partial class C1MediaPlayer
	{

		#region IsFullScreen Property

		/// <summary>Identifies the IsFullScreen dependency property.</summary>
		public static readonly DependencyProperty IsFullScreenProperty;

		/// <summary>Gets or sets a value indicating whether the player should display full screen or windowed..</summary>
		/// <value>
		/// <c>True</c> if the player should display full screen; otherwise, <c>false</c>.
		/// The default value is <c>false</c>.</value>
		public bool IsFullScreen
		{
			get { return (bool)GetValue(IsFullScreenProperty); }
			set { SetValue(IsFullScreenProperty, value); }
		}
		/// <summary>
		/// A refused full-screen request makes OnIsFullScreenChanged set the property back, so this
		/// callback can run twice for one set.
		/// </summary>
		private static void OnIsFullScreenPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var target = d as C1MediaPlayer;
			var oldValue = (bool)e.OldValue;
			target.OnIsFullScreenChanged(oldValue);
		}
		#endregion

		#region AutoPlay Property

		/// <summary>Identifies the AutoPlay dependency property.</summary>
		public static readonly DependencyProperty AutoPlayProperty;

		/// <summary>Gets or sets a value indicating whether the first available media should start playing when this control loads.</summary>
		/// <value>
		/// <c>True</c> if the first available media should start playing when this control loads; otherwise, <c>false</c>.
		/// The default value is <c>true</c>.</value>
		public bool AutoPlay
		{
			// Read only when the current item changes; changing it does not start or stop the item
			// already loaded.
			get { return (bool)GetValue(AutoPlayProperty); }
			set { SetValue(AutoPlayProperty, value); }
		}
		#endregion

		#region NaturalDuration Property

		/// <summary>Identifies the NaturalDuration dependency property.</summary>
		public static readonly DependencyProperty NaturalDurationProperty;

		/// <summary>Gets the natural duration of the media.</summary>
		/// <value>The natural duration of the media.</value>
		public TimeSpan NaturalDuration
		{
			get { return (TimeSpan)GetValue(NaturalDurationProperty); }
			// Writable only by this class, and the change callback rejects writes from anywhere
			// else. It is zero when the media has no finite duration.
			private set { SetValue(NaturalDurationProperty, value); }
		}
		/// <summary>
		/// Reverts the value and throws unless the write came during a self-update.
		/// </summary>
		private static void OnNaturalDurationPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var target = d as C1MediaPlayer;
			var oldValue = (TimeSpan)e.OldValue;
			target.OnNaturalDurationChanged(oldValue);
		}
		#endregion

		#region BufferingProgress Property

		/// <summary>Identifies the BufferingProgress dependency property.</summary>
		public static readonly DependencyProperty BufferingProgressProperty;
		/// <summary>Gets the amount downloaded for the current buffer..</summary>
		/// <value>The amount downloaded for the current buffer.</value>
		public double BufferingProgress
		{
			// Copied from the element on each poll, in the element's range of 0 to 1.
			get { return (double)GetValue(BufferingProgressProperty); }
			// Set only by RefreshCurrentState, under _selfUpdate.
			private set { SetValue(BufferingProgressProperty, value); }
		}
		private static void OnBufferingProgressPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var target = d as C1MediaPlayer;
			var oldValue = (double)e.OldValue;
			target.OnBufferingProgressChanged(oldValue);
		}
		#endregion

		#region DownloadProgress Property
		/// <summary>Identifies the DownloadProgress dependency property.</summary>
		public static readonly DependencyProperty DownloadProgressProperty;
		/// <summary>Gets the amount downloaded for the current source.</summary>
		/// <value>The amount downloaded for the current source.</value>
		public double DownloadProgress
		{
			// Copied from the element on each poll, in the element's range of 0 to 1.
			get { return (double)GetValue(DownloadProgressProperty); }
			private set { SetValue(DownloadProgressProperty, value); }
		}
		private static void OnDownloadProgressPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var target = d as C1MediaPlayer;
			var oldValue = (double)e.OldValue;
			target.OnDownloadProgressChanged(oldValue);
		}
		#endregion

		#region IsChapterListVisible Property
		/// <summary>Identifies the IsChapterListVisible dependency property.</summary>
		public static readonly DependencyProperty IsChapterListVisibleProperty;
		/// <summary>Gets or sets a value indicating whether the ChapterList is visible.</summary>
		/// <value>
		/// <c>True</c> if the ChapterList should be visible; otherwise, otherwise, <c>false</c>.
		/// The default value is <c>false</c>.</value>
		public bool IsChapterListVisible
		{
			get { return (bool)GetValue(IsChapterListVisibleProperty); }
			// Cleared by the Play, Seek, Previous, Next and MoveCurrentTo commands.
			set { SetValue(IsChapterListVisibleProperty, value); }
		}
		#endregion

		#region IsItemListVisible Property
		/// <summary>Identifies the IsItemListVisible dependency property.</summary>
		public static readonly DependencyProperty IsItemListVisibleProperty;
		/// <summary>Gets or sets a value indicating whether the ItemList is visible.</summary>
		/// <value>
		/// <c>True</c> if the ItemList should be visible; otherwise, <c>false</c>.
		/// The default value is <c>false</c>.</value>
		public bool IsItemListVisible
		{
			get { return (bool)GetValue(IsItemListVisibleProperty); }
			// Cleared by the same commands as IsChapterListVisible.
			set { SetValue(IsItemListVisibleProperty, value); }
		}
		#endregion

		#region IsMuted Property

		/// <summary>Identifies the IsMuted dependency property.</summary>
		public static readonly DependencyProperty IsMutedProperty;

		/// <summary>Gets or sets a value indicating whether the media should currently be muted..</summary>
		/// <value>
		/// <c>True</c> if the media should currently be muted; otherwise, <c>false</c>.
		/// The default value is <c>false</c>.</value>
		public bool IsMuted
		{
			get { return (bool)GetValue(IsMutedProperty); }
			// Pushed straight to the element, with no self-update check.
			set { SetValue(IsMutedProperty, value); }
		}
		private static void OnIsMutedPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var target = d as C1MediaPlayer;
			var oldValue = (bool)e.OldValue;
			target.OnIsMutedChanged(oldValue);
		}
		#endregion

		#region IsPlaying Property

		/// <summary>Identifies the IsPlaying dependency property.</summary>
		public static readonly DependencyProperty IsPlayingProperty;

		/// <summary>Gets or sets a value that indicates whether the media player is currently playing.</summary>
		/// <value>
		/// <c>True</c> if the media player is currently playing; otherwise, <c>false</c>.
		/// The default value is <c>false</c>.</value>
		public bool IsPlaying
		{
			get { return (bool)GetValue(IsPlayingProperty); }
			// Two-way: polling overwrites it from the element state, and a write from outside
			// starts or pauses playback. It can read true before the element is playing, while a
			// forced play is pending.
			set { SetValue(IsPlayingProperty, value); }
		}
		private static void OnIsPlayingPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var target = d as C1MediaPlayer;
			var oldValue = (bool)e.OldValue;
			target.OnIsPlayingChanged(oldValue);
		}
		#endregion

		#region Position Property

		/// <summary>Identifies the Position dependency property.</summary>
		public static readonly DependencyProperty PositionProperty;

		/// <summary>Gets or sets the current position of the media.</summary>
		/// <value>The current position of the media.</value>
		public TimeSpan Position
		{
			get { return (TimeSpan)GetValue(PositionProperty); }
			// Updated every 50 ms by polling, and a write from outside seeks the element, so a
			// slider bound two-way both follows playback and seeks.
			set { SetValue(PositionProperty, value); }
		}
		private static void OnPositionPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var target = d as C1MediaPlayer;
			var oldValue = (TimeSpan)e.OldValue;
			target.OnPositionChanged(oldValue);
		}
		#endregion

		#region Volume Property

		/// <summary>Identifies the Volume dependency property.</summary>
		public static readonly DependencyProperty VolumeProperty;

		/// <summary>Gets or sets a value that determines the volume level of individual streams in a media file..</summary>
		/// <value>A value that determines the volume level of individual streams in a media file.
		///The default value is 1.</value>
		public double Volume
		{
			get { return (double)GetValue(VolumeProperty); }
			// Values outside 0 to 1 are clamped in the change callback, so a caller can read back
			// a different value than it set; for example, 3 reads back as 1.
			set { SetValue(VolumeProperty, value); }
		}
		private static void OnVolumePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var target = d as C1MediaPlayer;
			var oldValue = (double)e.OldValue;
			target.OnVolumeChanged(oldValue);
		}
		#endregion

		#region IsLooping Property

		/// <summary>Identifies the IsLooping dependency property.</summary>
		public static readonly DependencyProperty IsLoopingProperty;

		/// <summary>Gets or sets a value indicating whether the media player <see cref="C1MediaPlayer"/> should automatically return to first media when it finishes the list.</summary>
		/// <value>
		/// <c>True</c> if the player should automatically return to first media when it finishes the list; otherwise, <c>false</c>.
		/// The default value is <c>false</c>.</value>
		public bool IsLooping
		{
			get { return (bool)GetValue(IsLoopingProperty); }
			// Consulted only when media ends with AutoAdvance set; the Next command wraps
			// regardless of it.
			set { SetValue(IsLoopingProperty, value); }
		}
		#endregion

		#region IsIdle Property

		/// <summary>Identifies the IsIdle dependency property.</summary>
		private static readonly DependencyProperty IsIdleProperty;

		/// <summary>Gets a value indicating whether the player is idle.</summary>
		/// <value>
		/// <c>True</c> if the player is idle; otherwise, <c>false</c>.
		/// The default value is <c>false</c>.</value>
		private bool IsIdle
		{
			get { return (bool)GetValue(IsIdleProperty); }
			// Set by the hide timer and cleared by any interaction; each change moves between the
			// Idle and Interacting visual states.
			set { SetValue(IsIdleProperty, value); }
		}
		private static void OnIsIdlePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var target = d as C1MediaPlayer;
			target.ChangeVisualStateIdle(true);
		}
		#endregion

		#region ToolBarExtension Property

		/// <summary>Identifies the ToolBarExtension dependency property.</summary>
		public static readonly DependencyProperty ToolBarExtensionProperty;

		/// <summary>Gets or sets a data template to extend the toolbar.</summary>
		/// <value>A data template to extend the toolbar.</value>
		public DataTemplate ToolBarExtension
		{
			get { return (DataTemplate)GetValue(ToolBarExtensionProperty); }
			set { SetValue(ToolBarExtensionProperty, value); }
		}
		#endregion

		#region ToolBarButtonBaseStyle Property

		/// <summary>Identifies the ToolBarButtonBaseStyle dependency property.</summary>
		public static readonly DependencyProperty ToolBarButtonBaseStyleProperty;

		/// <summary>Gets or sets the style to use for toolbar buttons.</summary>
		/// <value>The style to use for toolbar buttons.</value>
		public Style ToolBarButtonBaseStyle
		{
			get { return (Style)GetValue(ToolBarButtonBaseStyleProperty); }
			set { SetValue(ToolBarButtonBaseStyleProperty, value); }
		}
		#endregion

		#region ScreenExtension Property

		/// <summary>Identifies the ScreenExtension dependency property.</summary>
		public static readonly DependencyProperty ScreenExtensionProperty;

		/// <summary>Gets or sets a data tempalte to extend the screen (for example a play progress ellipse).</summary>
		/// <value>A data tempalte to extend the screen (for example a play progress ellipse).</value>
		public DataTemplate ScreenExtension
		{
			get { return (DataTemplate)GetValue(ScreenExtensionProperty); }
			set { SetValue(ScreenExtensionProperty, value); }
		}
		#endregion

		#region IsItemListButtonVisible Property

		/// <summary>Identifies the IsItemListButtonVisible dependency property.</summary>
		public static readonly DependencyProperty IsItemListButtonVisibleProperty;
		/// <summary>Gets or sets a value that determines whether to show the ItemList button.</summary>
		/// <value>
		/// <c>True</c> to show the ItemList button; otherwise, <c>false</c>.
		/// The default value is <c>true</c>.</value>
		public bool IsItemListButtonVisible
		{
			get { return (bool)GetValue(IsItemListButtonVisibleProperty); }
			set { SetValue(IsItemListButtonVisibleProperty, value); }
		}
		#endregion

		#region IsChapterListButtonVisible Property
		/// <summary>Identifies the IsChapterListButtonVisible dependency property.</summary>
		public static readonly DependencyProperty IsChapterListButtonVisibleProperty;
		/// <summary>Gets or sets a value that determines whether to show the ChapterList button.</summary>
		/// <value>
		/// <c>True</c> to show the ChapterList button; otherwise, <c>false</c>.
		/// The default value is <c>true</c>.</value>
		public bool IsChapterListButtonVisible
		{
			get { return (bool)GetValue(IsChapterListButtonVisibleProperty); }
			set { SetValue(IsChapterListButtonVisibleProperty, value); }
		}
		#endregion

		#region UnstartedTemplate Property

		/// <summary>Identifies the UnstartedTemplate dependency property.</summary>
		public static readonly DependencyProperty UnstartedTemplateProperty;

		/// <summary>Gets or sets a data template for use when no media plays yet (NoMedia state).</summary>
		/// <value>A data template for use when no media plays yet.</value>
		public DataTemplate UnstartedTemplate
		{
			get { return (DataTemplate)GetValue(UnstartedTemplateProperty); }
			set { SetValue(UnstartedTemplateProperty, value); }
		}
		#endregion

		#region BufferingTemplate Property

		/// <summary>Identifies the BufferingTemplate dependency property.</summary>
		public static readonly DependencyProperty BufferingTemplateProperty;

		/// <summary>Gets or sets a data template for use while buffering media.</summary>
		/// <value>A data template for use while buffering media.</value>
		public DataTemplate BufferingTemplate
		{
			get { return (DataTemplate)GetValue(BufferingTemplateProperty); }
			set { SetValue(BufferingTemplateProperty, value); }
		}
		#endregion

		#region PausedTemplate Property

		/// <summary>Identifies the PausedTemplate dependency property.</summary>
		public static readonly DependencyProperty PausedTemplateProperty;
		/// <summary>Gets or sets a data template for use while paused.</summary>
		/// <value>A data template for use while paused.</value>
		public DataTemplate PausedTemplate
		{
			get { return (DataTemplate)GetValue(PausedTemplateProperty); }
			set { SetValue(PausedTemplateProperty, value); }
		}
		#endregion

		#region IsStopButtonVisible Property

		/// <summary>Identifies the IsStopButtonVisible dependency property.</summary>
		public static readonly DependencyProperty IsStopButtonVisibleProperty;

		/// <summary>Gets or sets a value that determines whether to show the Stop button.</summary>
		/// <value>
		/// <c>True</c> to show the Stop button; otherwise, <c>false</c>.
		/// The default value is <c>true</c>.</value>
		public bool IsStopButtonVisible
		{
			get { return (bool)GetValue(IsStopButtonVisibleProperty); }
			set { SetValue(IsStopButtonVisibleProperty, value); }
		}
		#endregion

		#region IsNextButtonVisible Property

		/// <summary>Identifies the IsNextButtonVisible dependency property.</summary>
		public static readonly DependencyProperty IsNextButtonVisibleProperty;
		/// <summary>Gets or sets a value that determines whether to show the Next button.</summary>
		/// <value>
		/// <c>True</c> to show the Next button; otherwise, <c>false</c>.
		/// The default value is <c>true</c>.</value>
		public bool IsNextButtonVisible
		{
			get { return (bool)GetValue(IsNextButtonVisibleProperty); }
			set { SetValue(IsNextButtonVisibleProperty, value); }
		}
		#endregion

		#region IsPreviousButtonVisible Property

		/// <summary>Identifies the IsPreviousButtonVisible dependency property.</summary>
		public static readonly DependencyProperty IsPreviousButtonVisibleProperty;

		/// <summary>Gets or sets a value that determines whether to show the Previous button.</summary>
		/// <value>
		/// <c>True</c> to show the Previous button; otherwise, <c>false</c>.
		/// The default value is <c>true</c>.</value>
		public bool IsPreviousButtonVisible
		{
			get { return (bool)GetValue(IsPreviousButtonVisibleProperty); }
			set { SetValue(IsPreviousButtonVisibleProperty, value); }
		}
		#endregion

		#region IsFullScreenButtonVisible Property

		/// <summary>Identifies the IsFullScreenButtonVisible dependency property.</summary>
		public static readonly DependencyProperty IsFullScreenButtonVisibleProperty;

		/// <summary>Gets or sets a value that determines whether to show the FullScreen button.</summary>
		/// <value>
		/// <c>True</c> to show the FullScreen button; otherwise, <c>false</c>.
		/// The default value is <c>true</c>.</value>
		public bool IsFullScreenButtonVisible
		{
			get { return (bool)GetValue(IsFullScreenButtonVisibleProperty); }
			set { SetValue(IsFullScreenButtonVisibleProperty, value); }
		}
		#endregion
		#region IsVolumeControlVisible Property

		/// <summary>Identifies the IsVolumeControlVisible dependency property.</summary>
		public static readonly DependencyProperty IsVolumeControlVisibleProperty;

		/// <summary>Gets or sets a value that determines whether to show the VolumeControl.</summary>
		/// <value>
		/// <c>True</c> to show the VolumeControl; otherwise, <c>false</c>.
		/// The default value is <c>true</c>.</value>
		public bool IsVolumeControlVisible
		{
			get { return (bool)GetValue(IsVolumeControlVisibleProperty); }
			set { SetValue(IsVolumeControlVisibleProperty, value); }
		}
		#endregion

		#region IsLoopButtonVisible Property

		/// <summary>Identifies the IsLoopButtonVisible dependency property.</summary>
		public static readonly DependencyProperty IsLoopButtonVisibleProperty;

		/// <summary>Gets or sets a value that determines whether to show the Loop button.</summary>
		/// <value>
		/// <c>True</c> to show the Loop button; otherwise, <c>false</c>.
		/// The default value is <c>true</c>.</value>
		public bool IsLoopButtonVisible
		{
			get { return (bool)GetValue(IsLoopButtonVisibleProperty); }
			set { SetValue(IsLoopButtonVisibleProperty, value); }
		}
		#endregion

		#region IsPositionSliderVisible Property

		/// <summary>Identifies the IsPositionSliderVisible dependency property.</summary>
		public static readonly DependencyProperty IsPositionSliderVisibleProperty;

		/// <summary>Gets or sets a value that determines whether to show the PositionSlider.</summary>
		/// <value>
		/// <c>True</c> to show the PositionSlider; otherwise, <c>false</c>.
		/// The default value is <c>true</c>.</value>
		public bool IsPositionSliderVisible
		{
			get { return (bool)GetValue(IsPositionSliderVisibleProperty); }
			set { SetValue(IsPositionSliderVisibleProperty, value); }
		}
		#endregion

		#region IsTimePresenterVisible Property

		/// <summary>Identifies the IsTimePresenterVisible dependency property.</summary>
		public static readonly DependencyProperty IsTimePresenterVisibleProperty;

		/// <summary>Gets or sets a value that determines whether to show the TimePresenter.</summary>
		/// <value>
		/// <c>True</c> to show the TimePresenter; otherwise, <c>false</c>.
		/// The default value is <c>true</c>.</value>
		public bool IsTimePresenterVisible
		{
			get { return (bool)GetValue(IsTimePresenterVisibleProperty); }
			set { SetValue(IsTimePresenterVisibleProperty, value); }
		}
		#endregion

		#region MediaState Property

		/// <summary>Identifies the MediaState dependency property.</summary>
		public static readonly DependencyProperty MediaStateProperty;

		/// <summary>Gets the current state of the media player.</summary>
		/// <value>The current state of the media player.</value>
		public MediaState MediaState
		{
			get { return (MediaState)GetValue(MediaStateProperty); }
			// Set only by RefreshCurrentState; a change raises MediaStateChanged and updates the
			// visual state.
			private set { SetValue(MediaStateProperty, value); }
		}

		/// <summary>
		/// Backing delegate for MediaStateChanged, invoked directly from the property callback.
		/// </summary>
		private EventHandler<PropertyChangedEventArgs<MediaState>> MediaStateChangedHandler;
		/// <summary>
		/// Gates MediaStateChanged; it starts true.
		/// </summary>
		private bool _throwMediaStateChanged = true;
		public event EventHandler<PropertyChangedEventArgs<MediaState>> MediaStateChanged
		{
			add { MediaStateChangedHandler += value; }
			remove { MediaStateChangedHandler -= value; }
		}
		/// <summary>
		/// Raises MediaStateChanged before the visual state is changed, so handlers run while the
		/// previous visual state is still applied.
		/// </summary>
		private static void OnMediaStatePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var target = d as C1MediaPlayer;
			if (target.MediaStateChangedHandler != null && target._throwMediaStateChanged)
			{
				target.MediaStateChangedHandler(target, new PropertyChangedEventArgs<MediaState>()
				{
					OldValue = (MediaState)e.OldValue,
					NewValue = (MediaState)e.NewValue
				});
			}
			target.ChangeVisualStateMedia(true);
		}
		#endregion

		#region IsTitleVisible Property

		/// <summary>Identifies the IsTitleVisible dependency property.</summary>
		public static readonly DependencyProperty IsTitleVisibleProperty;

		/// <summary>Gets or sets a value that determines whether to show the title.</summary>
		/// <value>
		/// <c>True</c> to show the title; otherwise, <c>false</c>.
		/// The default value is <c>true</c>.</value>
		public bool IsTitleVisible
		{
			get { return (bool)GetValue(IsTitleVisibleProperty); }
			set { SetValue(IsTitleVisibleProperty, value); }
		}
		#endregion

		#region IsPlayButtonVisible Property

		/// <summary>Identifies the IsPlayButtonVisible dependency property.</summary>
		public static readonly DependencyProperty IsPlayButtonVisibleProperty;

		/// <summary>Gets or sets a value that determines whether to show the Play button.</summary>
		/// <value>
		/// <c>True</c> to show the Play button; otherwise, <c>false</c>.
		/// The default value is <c>true</c>.</value>
		public bool IsPlayButtonVisible
		{
			get { return (bool)GetValue(IsPlayButtonVisibleProperty); }
			set { SetValue(IsPlayButtonVisibleProperty, value); }
		}
		#endregion

		#region SuperimposeButtonsWindowed Property

		/// <summary>Identifies the SuperimposeButtonsWindowed dependency property.</summary>
		public static readonly DependencyProperty SuperimposeButtonsWindowedProperty;

		/// <summary>Gets or sets a value that determines whether the buttons should be superimposed or below the media, when playing windowed.</summary>
		/// <value>
		/// <c>True</c> if the buttons should be superimposed; otherwise, <c>false</c>.
		/// The default value is <c>true</c>.</value>
		public bool SuperimposeButtonsWindowed
		{
			get { return (bool)GetValue(SuperimposeButtonsWindowedProperty); }
			set { SetValue(SuperimposeButtonsWindowedProperty, value); }
		}
		#endregion

		#region SuperimposeButtonsFullScreen Property

		/// <summary>Identifies the SuperimposeButtonsFullScreen dependency property.</summary>
		public static readonly DependencyProperty SuperimposeButtonsFullScreenProperty;

		/// <summary>Gets or sets a value that determines whether the buttons should be superimposed or below the media, when playing in full screen mode.</summary>
		/// <value>
		/// <c>True</c> if the buttons should be superimposed; otherwise, <c>false</c>.
		/// The default value is <c>true</c>.</value>
		public bool SuperimposeButtonsFullScreen
		{
			get { return (bool)GetValue(SuperimposeButtonsFullScreenProperty); }
			set { SetValue(SuperimposeButtonsFullScreenProperty, value); }
		}
		#endregion

		#region MediaTransform Property

		/// <summary>Identifies the MediaTransform dependency property.</summary>
		public static readonly DependencyProperty MediaTransformProperty;

		/// <summary>Gets or sets a media transform on the media itself (e.g. ScaleTransform).</summary>
		/// <value>A media transform on the media itself (e.g. ScaleTransform).</value>
		public Transform MediaTransform
		{
			get { return (Transform)GetValue(MediaTransformProperty); }
			set { SetValue(MediaTransformProperty, value); }
		}
		#endregion

		#region AutoAdvance Property
		/// <summary>Identifies the AutoAdvance dependency property.</summary>
		public static readonly DependencyProperty AutoAdvanceProperty;
		/// <summary>Gets or sets a value that determines whether to automatically advance to the next media item, when the current one has ended.</summary>
		/// <value>
		/// <c>True</c> if automatically advance to the next media item; otherwise, <c>false</c>.
		/// The default value is <c>true</c>.</value>
		public bool AutoAdvance
		{
			get { return (bool)GetValue(AutoAdvanceProperty); }
			// Read when the element raises MediaEnded; when it is false, the current item stays on
			// the one that ended.
			set { SetValue(AutoAdvanceProperty, value); }
		}
		#endregion

		#region IsMouseOver Property
		/// <summary>Identifies the IsMouseOver dependency property.</summary>
		public static readonly DependencyProperty IsMouseOverProperty;
		/// <summary>Gets or sets a value indicating whether the mouse is over the control.</summary>
		/// <value>
		/// <c>True</c> if mouse is over the control; otherwise, otherwise, <c>false</c>.
		/// The default value is <c>false</c>.</value>
		public bool IsMouseOver
		{
			get { return (bool)GetValue(IsMouseOverProperty); }
			// Changed by mouse enter and leave for mouse pointers only, and cleared when the
			// control is disabled.
			internal set { SetValue(IsMouseOverProperty, value); }
		}

		/// <summary>
		/// Backing delegate for IsMouseOverChanged, following the same pattern as
		/// MediaStateChanged.
		/// </summary>
		private EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChangedHandler;
		private bool _throwIsMouseOverChanged = true;
		public event EventHandler<PropertyChangedEventArgs<bool>> IsMouseOverChanged
		{
			add { IsMouseOverChangedHandler += value; }
			remove { IsMouseOverChangedHandler -= value; }
		}
		/// <summary>
		/// Raises IsMouseOverChanged and then recomputes the common visual state.
		/// </summary>
		private static void OnIsMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var target = d as C1MediaPlayer;
			if (target.IsMouseOverChangedHandler != null && target._throwIsMouseOverChanged)
			{
				target.IsMouseOverChangedHandler(target, new PropertyChangedEventArgs<bool>()
				{
					OldValue = (bool)e.OldValue,
					NewValue = (bool)e.NewValue
				});
			}
			target.ChangeVisualStateCommon(true);
		}
		#endregion

		#region ForceMouseOver Property

		internal static readonly DependencyProperty ForceMouseOverProperty;

		/// <summary>
		/// Keeps the MouseOver visual state while the control is enabled, even when the pointer is
		/// not over it.
		/// </summary>
		internal bool ForceMouseOver
		{
			get { return (bool)GetValue(ForceMouseOverProperty); }
			set { SetValue(ForceMouseOverProperty, value); }
		}
		/// <summary>
		/// Only the common visual state depends on this value.
		/// </summary>
		private static void OnForceMouseOverPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			var target = d as C1MediaPlayer;
			target.ChangeVisualStateCommon(true);
		}
		#endregion

		/// <summary>Identifies the MouseOverBrush dependency property.</summary>
		public static readonly DependencyProperty MouseOverBrushProperty;

		/// <summary>Gets or sets the MouseOver color.</summary>
		/// <value>The MouseOver color.</value>
		public Brush MouseOverBrush
		{
			get { return (Brush)GetValue(MouseOverBrushProperty); }
			set { SetValue(MouseOverBrushProperty, value); }
		}
		#region PressedBrush Property
		/// <summary>Identifies the PressedBrush dependency property.</summary>
		public static readonly DependencyProperty PressedBrushProperty;

		/// <summary>Gets or sets the Pressed brush.</summary>
		/// <value>The PressedBrush.</value>
		public Brush PressedBrush
		{
			get { return (Brush)GetValue(PressedBrushProperty); }
			set { SetValue(PressedBrushProperty, value); }
		}
		#endregion
		#region FocusBrush Property
		/// <summary>Identifies the FocusBrush dependency property.</summary>
		public static readonly DependencyProperty FocusBrushProperty;

		/// <summary>Gets or sets the Focus brush.</summary>
		/// <value>The FocusBrush.</value>
		public Brush FocusBrush
		{
			get { return (Brush)GetValue(FocusBrushProperty); }
			set { SetValue(FocusBrushProperty, value); }
		}
		#endregion
		#region ButtonBackground Property
		/// <summary>Identifies the ButtonBackground dependency property.</summary>
		public static readonly DependencyProperty ButtonBackgroundProperty;

		/// <summary>Gets or sets the Background brush of the buttons.</summary>
		/// <value>The ButtonBackground.</value>
		public Brush ButtonBackground
		{
			get { return (Brush)GetValue(ButtonBackgroundProperty); }
			set { SetValue(ButtonBackgroundProperty, value); }
		}
		#endregion
		#region ButtonForeground Property
		/// <summary>Identifies the ButtonForeground dependency property.</summary>
		public static readonly DependencyProperty ButtonForegroundProperty;

		/// <summary>Gets or sets the Foreground brush of the buttons.</summary>
		/// <value>The ButtonForeground.</value>
		public Brush ButtonForeground
		{
			get { return (Brush)GetValue(ButtonForegroundProperty); }
			set { SetValue(ButtonForegroundProperty, value); }
		}
		#endregion
	}
}
