#if FENNORA
namespace FennoRa.Tile
#else
namespace C1.Phone.Tile
#endif
{
	using System;
	using System.Collections.Generic;
	using System.Windows;
	using System.Windows.Media.Animation;
	using System.Windows.Threading;
	using System.Windows.Media;
	using System.Windows.Input;
#if FENNORA
	using FennoRa;
#else
	using C1.Phone;
#endif
	using System.ComponentModel;

	/// <summary>
	/// This class is a tile animation launcher.
	/// </summary>
	public static class C1TileService
	{
		/// <summary>
		/// Tiles are held through weak references so registration does not keep a page's tiles
		/// alive; every tile lives in at most one of the three lists at a time.
		/// </summary>
		private static List<WeakReference>
			_enabledTiles,
			_frozenTiles,
			_suspendedTiles;

		private static DispatcherTimer _timer;
		private static Random _random;

		// the number of animations played simulteniously
		private static int _maxAnimationNumber;

		// interval for update tiles
		private static TimeSpan _updateInterval;

		// suspension ticks
		private static int _maxHalfSeconds;

		#region Constructor
		/// <summary>
		/// Static constructor for the <see cref="C1TileService" />
		/// </summary>
		static C1TileService()
		{
			_enabledTiles = new List<WeakReference>();
			_frozenTiles = new List<WeakReference>();
			_suspendedTiles = new List<WeakReference>();

			_timer = new DispatcherTimer();
			_random = new Random();

			_maxAnimationNumber = 1;
			_updateInterval = TimeSpan.FromSeconds(5);
			_maxHalfSeconds = 10;

			_timer.Tick += OnTimerTick;

            // Going through the setter rather than the field starts the timer with the default
            // five-second interval.
            MaxAnimationNumber = 1;
		}

		#endregion
		
		#region Public Properties

		/// <summary>
		/// Defines the number of animations played simulteniously.
		/// </summary>
		public static int MaxAnimationNumber
		{
			get
			{
				return _maxAnimationNumber;
			}
			set
			{
				_maxAnimationNumber = value;
				StartTimer();
			}
		}


		/// <summary>
		/// Defines an interval between animations.
		/// </summary>
		public static TimeSpan UpdateInterval
		{
			get
			{
				return _updateInterval;
			}
			set
			{
				_updateInterval = value;
				// The interval is kept in half-second units for the random tick delay; 5 seconds
				// gives 10, so the next tick waits between 0.5 and 5 seconds. Intervals under 500
				// ms give 0, which makes every later tick wait 500 ms.
				_maxHalfSeconds = (int)value.TotalMilliseconds / 500;
                StartTimer();
			}
		}
		#endregion

        #region PreservePointerCapture
        /// <summary>
        /// Dependency property used for preserving mouse capture outside limints of element.
        /// </summary>
        public static readonly DependencyProperty PreservePointerCaptureProperty =
            DependencyProperty.RegisterAttached("PreservePointerCapture", typeof(bool), typeof(C1TileService), new PropertyMetadata(false));

        /// <summary>
        /// Gets a value that indicates whether mouse capture is preserved outside limints of element.
        /// </summary>
        public static bool GetPreservePointerCapture(FrameworkElement obj)
        {
            return (bool)obj.GetValue(PreservePointerCaptureProperty);
        }

        /// <summary>
        /// Sets a value that indicates whether mouse capture is preserved outside limints of element.
        /// </summary>
        /// <param name="value">true if mouse capture should be preserved, false otherwise.</param>
        public static void SetPreservePointerCapture(FrameworkElement obj, bool value)
        {
            obj.SetValue(PreservePointerCaptureProperty, value);
        }

        #endregion
        #region Pointer Down animation
        private static readonly string PointerDownStoryboard = "PointerDownAnimation";
        /// <summary>
        /// An offset from the centre of half the element's width maps to 15 degrees of rotation;
        /// smaller results are raised to MIN_ROTATION degrees so a press near the centre still
        /// tilts visibly.
        /// </summary>
        private static int ROTATION_FACTOR = 30;
        private static int MIN_ROTATION = 6;


        /// <summary>
        /// Dependency property used to show push down or rotate animation.
        /// </summary>
        public static readonly DependencyProperty PointerDownAnimationProperty =
            DependencyProperty.RegisterAttached("PointerDownAnimation", typeof(bool), typeof(C1TileService), new PropertyMetadata(false, OnPointerDownAnimationChanged));

        /// <summary>
        /// Gets a value that indicates whether show a push down or rotate animation.
        /// </summary>
        public static bool GetPointerDownAnimation(FrameworkElement obj)
        {
            return (bool)obj.GetValue(PointerDownAnimationProperty);
        }

        /// <summary>
        /// Sets a value that indicates whether show a push down or rotate animation.
        /// </summary>
        /// <param name="value">true if enable, false otherwise.</param>
        public static void SetPointerDownAnimation(FrameworkElement obj, bool value)
        {
            obj.SetValue(PointerDownAnimationProperty, value);
        }

        private static void OnPointerDownAnimationChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var el = d as FrameworkElement;
            if (el != null)
            {
                if ((bool)e.NewValue)
                {
                    // Only the start handler is attached here; completion, delta and capture-loss
                    // handlers are added per press and removed by StopPointerAnimation.
                    el.ManipulationStarted += new EventHandler<ManipulationStartedEventArgs>(el_ManipulationStarted);
                }
                else
                {
                    ClearPointerDownAnimation(el);
                }

            }
        }

        private static void ClearPointerDownAnimation(FrameworkElement target)
        {
            if (target != null )
            {
                target.ManipulationStarted -= new EventHandler<ManipulationStartedEventArgs>(el_ManipulationStarted);
                target.ManipulationCompleted -= new EventHandler<ManipulationCompletedEventArgs>(el_ManipulationCompleted);
                target.ManipulationDelta -= new EventHandler<ManipulationDeltaEventArgs>(el_ManipulationDelta);
                target.LostMouseCapture -= new MouseEventHandler(el_LostMouseCapture);


                if (target.Resources.Contains(PointerDownStoryboard))
                {
                    var sb = target.Resources[PointerDownStoryboard] as Storyboard;
                    sb.Stop();
                    // The marker resource shows the storyboard was added by this class, so only
                    // such storyboards are removed and one the application placed under the same
                    // key is kept.
                    if (target.Resources.Contains("removePointerDownStoryboard"))
                    {
                        target.Resources.Remove(PointerDownStoryboard);
                        target.Resources.Remove("removePointerDownStoryboard");
                    }
                }
                target.ReleaseMouseCapture();
            }
        }

        /// <summary>
        /// Stop rotation animation and release mouse capture.
        /// </summary>
        /// <param name="target">Target element</param>
        public static void StopPointerAnimation(FrameworkElement target)
        {

            if (target != null)
            {
                target.ManipulationCompleted -= new EventHandler<ManipulationCompletedEventArgs>(el_ManipulationCompleted);
                target.ManipulationDelta -= new EventHandler<ManipulationDeltaEventArgs>(el_ManipulationDelta);
                target.LostMouseCapture -= new MouseEventHandler(el_LostMouseCapture);

                if (target.Resources.Contains(PointerDownStoryboard))
                {
                    var sb = target.Resources[PointerDownStoryboard] as Storyboard;
                    sb.Stop();
                    if (target.Resources.Contains("removePointerDownStoryboard"))
                    {
                        target.Resources.Remove(PointerDownStoryboard);
                        target.Resources.Remove("removePointerDownStoryboard");
                    }
                }
                // With PreservePointerCapture set, the capture taken on press stays after the
                // animation is stopped.
                if (!GetPreservePointerCapture(target))
                {
                    target.ReleaseMouseCapture();
                }
            }
        }

        private static void el_ManipulationStarted(object sender, ManipulationStartedEventArgs e)
        {
            var target = sender as FrameworkElement;
            if (target != null)
            {
                // Clearing first removes handlers from an earlier press, so the += below never
                // leaves them attached twice.
                StopPointerAnimation(target);
                var mtov = ((Visual)e.ManipulationContainer).TransformToVisual(target);
                Point origin = mtov.Transform(e.ManipulationOrigin);
                Point center = new Point(target.ActualWidth / 2, target.ActualHeight / 2);
                Storyboard sb = null;

                if (!target.Resources.Contains(PointerDownStoryboard))
                {
                    sb = new Storyboard();
                    target.Resources.Add(PointerDownStoryboard, sb);
                    target.Resources.Add("removePointerDownStoryboard", true);
                    var xOffset = origin.X - center.X;
                    var yOffset = origin.Y - center.Y;
                    // A press within 20 pixels of the centre on both axes shrinks the element to
                    // 95%; elsewhere it tilts toward the pressed edge around whichever axis has
                    // the larger offset.
                    if (Math.Abs(xOffset) < 20 && Math.Abs(yOffset) < 20)
                    {
                        // Any other RenderTransform the element had is replaced by the
                        // ScaleTransform.
                        if (target.RenderTransform == null || !(target.RenderTransform is ScaleTransform))
                        {
                           target.RenderTransform = new ScaleTransform();
                        }
                        (target.RenderTransform as ScaleTransform).CenterX =
                        center.X;
                        (target.RenderTransform as ScaleTransform).CenterY =
                            center.Y;
                       DoubleAnimation daa = new DoubleAnimation
                        {
                            To = 0.95,
                            From = 1,
                            Duration = new Duration(TimeSpan.FromMilliseconds(100))
                        };
                        Storyboard.SetTarget(daa, ((target.RenderTransform)));
                        Storyboard.SetTargetProperty(daa, new PropertyPath("ScaleX"));
                        sb.Children.Add(daa);
                        daa = new DoubleAnimation
                        {
                            To = 0.95,
                            From = 1,
                            Duration = new Duration(TimeSpan.FromMilliseconds(100))
                        };
                        Storyboard.SetTarget(daa, (target.RenderTransform));
                        Storyboard.SetTargetProperty(daa, new PropertyPath("ScaleY"));
                        sb.Children.Add(daa);
                    }
                    else
                    {
                        if (target.GetProjection() == null)
                        {
                            target.SetProjection(new PlaneProjection());
                        }
                        if (Math.Abs(xOffset) > Math.Abs(yOffset))
                        {
                            DoubleAnimation da = new DoubleAnimation();
                            Storyboard.SetTarget(da, target);
                            (target.GetProjection() as PlaneProjection).CenterOfRotationX = 0.5;
                            (target.GetProjection() as PlaneProjection).CenterOfRotationY = 0.5;
                            da.SetValue(Storyboard.TargetPropertyProperty, new PropertyPath("(0).(1)", ProjectionExtensions.ProjectionProperty, PlaneProjection.RotationYProperty));
                            // Example: on a 200-wide tile pressed 100 to the right of centre,
                            // RotationY goes to -100 * 30 / 200 = -15 degrees.
                            da.To = -xOffset * ROTATION_FACTOR / target.ActualWidth;
                            if (Math.Abs(da.To.Value) < MIN_ROTATION)
                                da.To = Math.Sign(da.To.Value) * MIN_ROTATION;
                            
                           da.Duration = new Duration(TimeSpan.FromMilliseconds(100));
                            sb.Children.Add(da);
                        }
                        else
                        {
                            DoubleAnimation da = new DoubleAnimation();
                            Storyboard.SetTarget(da, target);
                            (target.GetProjection() as PlaneProjection).CenterOfRotationX = 0.5;
                            (target.GetProjection() as PlaneProjection).CenterOfRotationY = 0.5;
                            da.SetValue(Storyboard.TargetPropertyProperty, new PropertyPath("(0).(1)", ProjectionExtensions.ProjectionProperty, PlaneProjection.RotationXProperty));
                            da.To = yOffset * ROTATION_FACTOR / target.ActualHeight;
                            if (Math.Abs(da.To.Value) < MIN_ROTATION)
                                da.To = Math.Sign(da.To.Value) * MIN_ROTATION;
                            da.Duration = new Duration(TimeSpan.FromMilliseconds(100));
                            sb.Children.Add(da);
                        }
                    }
                }
                else
                {
                    sb = target.Resources[PointerDownStoryboard] as Storyboard;
                }
                target.CaptureMouse();
                target.ManipulationCompleted += new EventHandler<ManipulationCompletedEventArgs>(el_ManipulationCompleted);
                target.ManipulationDelta += new EventHandler<ManipulationDeltaEventArgs>(el_ManipulationDelta);
                target.LostMouseCapture += new MouseEventHandler(el_LostMouseCapture);
                // Because any movement, release or loss of capture calls StopPointerAnimation, the
                // tilt lasts only while the finger stays still.
                sb.Begin();
            }
        }

        private static void el_LostMouseCapture(object sender, MouseEventArgs e)
        {
            StopPointerAnimation(sender as FrameworkElement);
        }

        private static void el_ManipulationDelta(object sender, ManipulationDeltaEventArgs e)
        {
            StopPointerAnimation(sender as FrameworkElement);
        }



        private static void el_ManipulationCompleted(object sender, ManipulationCompletedEventArgs e)
        {
            StopPointerAnimation(sender as FrameworkElement);
        }
        #endregion

		#region Implementation

		private static void OnTimerTick(object sender, object e)
		{
            // The timer is stopped so each tick can set a new random interval and decide whether
            // to run again.
            _timer.Stop();

			//go through previous animation list and update it if time has come
			for (int i = _suspendedTiles.Count - 1; i >= 0; i--)
			{
				var animatedTile = _suspendedTiles[i].Target as C1TileBase;
				if (animatedTile == null)
				{
					_suspendedTiles.RemoveAt(i);
					continue;
				}

				// A tile waits two ticks after updating before it can be chosen again; entries
				// whose tile was collected are dropped above.
				animatedTile._suspendCount--;
				if (animatedTile._suspendCount == 0)
				{
					_enabledTiles.Add(_suspendedTiles[i]);
					_suspendedTiles.RemoveAt(i);
				}
			}

			if (_enabledTiles.Count > 0)
			{
				// Between 1 and MaxAnimationNumber tiles update per tick, fewer if not enough are
				// enabled.
				var tilesToAnimateCount = _random.Next(1, MaxAnimationNumber + 1);
				for (int i = 0; i < tilesToAnimateCount && _enabledTiles.Count > 0; i++)
				{
					var tileIndex = _random.Next(_enabledTiles.Count);
					var animatedTile = _enabledTiles[tileIndex].Target as C1TileBase;
					if (animatedTile == null)
					{
						_enabledTiles.RemoveAt(tileIndex);
						continue;
					}
					animatedTile.UpdateTile();

					animatedTile._suspendCount = 2;

					_suspendedTiles.Add(_enabledTiles[tileIndex]);
					_enabledTiles.RemoveAt(tileIndex);
				}
			}
			else if (_suspendedTiles.Count == 0)
			{
				// With no enabled or waiting tiles the timer stays stopped until Register or
				// UnfreezeTile restarts it.
				return;
			}

            _timer.Interval = TimeSpan.FromMilliseconds(_random.Next(1, _maxHalfSeconds + 1) * 500);
            _timer.Start();
		}

		/// <summary>
		/// Adds specified tile to animation chain.
		/// </summary>
		/// <param name="tile">C1Tile to add.</param>
		public static void Register(C1TileBase tile)
		{
			if (IsDesignTime)
			{
				return;
			}

			// A tile already in the chosen list is not added twice, but Register does not remove
			// it from the other lists.
			AddTile(tile.IsFrozen ? _frozenTiles : _enabledTiles, tile);

			StartTimer();
		}

		/// <summary>
		/// Removes specified tile from any list.
		/// </summary>
		/// <param name="tile">C1Tile to remove.</param>
		public static void Unregister(C1TileBase tile)
		{
			RemoveTile(_enabledTiles, tile);
			RemoveTile(_frozenTiles, tile);
			RemoveTile(_suspendedTiles, tile);
		}

		private static void RemoveTile(List<WeakReference> list, C1TileBase tile)
		{
			var i = 0;
			while (i < list.Count)
			{
				if (list[i].Target == tile)
				{
					list.RemoveAt(i);
					// Only the first match is removed, which suffices because AddTile keeps
					// entries unique.
					return;
				}
				i++;
			}
		}

		private static void AddTile(List<WeakReference> list, C1TileBase tile)
		{
			// Walking backwards lets dead references be removed during the scan without skipping
			// entries.
			var i = list.Count - 1;
			while (i >= 0)
			{
				var item = list[i];
				if (!item.IsAlive)
				{
					list.RemoveAt(i);
				}
				else if (item.Target == tile)
				{
					return;
				}
				i--;
			}
			list.Add(new WeakReference(tile));
		}

		/// <summary>
		/// Freezes the tile from animation.
		/// </summary>
		/// <param name="tile">Tile to freeze.</param>
		public static void FreezeTile(C1TileBase tile)
		{
			RemoveTile(_suspendedTiles, tile);
			RemoveTile(_enabledTiles, tile);
			// Removing from the other lists first keeps a frozen tile out of the random selection
			// on the next tick.
			AddTile(_frozenTiles, tile);
		}

		/// <summary>
		/// Frees the <seealso cref="C1Tile"/> from freezing.
		/// </summary>
		/// <param name="tile">Tile to unfreeze.</param>
		public static void UnfreezeTile(C1TileBase tile)
		{
			RemoveTile(_suspendedTiles, tile);
			RemoveTile(_frozenTiles, tile);
			AddTile(_enabledTiles, tile);
			StartTimer();
		}

		private static bool IsDesignTime
		{
			get
			{
				return (bool)DesignerProperties.IsInDesignModeProperty.GetMetadata(typeof(DependencyObject)).DefaultValue;
			}
		}

		private static void StartTimer()
		{
			if (_timer.IsEnabled)
			{
				// A zero or negative count or interval stops an already running timer; a running
				// timer with valid settings keeps its current interval.
				if (_maxAnimationNumber <= 0 || _updateInterval.TotalMilliseconds <= 0)
				{
					_timer.Stop();
				}
			}
            else if (_maxAnimationNumber > 0 && _updateInterval.TotalMilliseconds > 0)
            {
                _timer.Interval = _updateInterval;
                _timer.Start();
            }
		}

		#endregion
	}

	/// <summary>
	/// Specifies an interface that has Load() method and IsLoaded property.
	/// </summary>
	public interface ILoadable
	{
		/// <summary>
		/// Gets a value that indicates whether object is loaded.
		/// </summary>
		bool IsLoaded { get; }

		/// <summary>
		/// Loads object
		/// </summary>
		/// <returns>True if object was loaded; otherwise - false. Also returns false if object is already loaded.</returns>
		bool Load();
	}
}
