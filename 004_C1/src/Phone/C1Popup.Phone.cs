/*
 * Shows the popup's content over the whole current phone page. An inner Popup wraps a
 * ContentControl bound to Content and ContentTemplate, and it is inserted into the first Panel
 * found under the page and shifted so that it covers the page. It opens either directly or through
 * a storyboard that flips it in around the X axis. While it is open it hides the system tray and
 * application bar after saving their visibility, moves focus to the frame, closes on the hardware
 * Back key, and sets the other panel children to opacity 0. Close reverses each step, and after
 * the close animation the popup is removed from the panel unless IsOpen was set again in the
 * meantime.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Linq.Expressions;
using System.Windows.Media.Animation;
using System.Windows.Media;
using System.Windows.Data;
using Microsoft.Phone.Shell;
using System.Windows.Input;
using Microsoft.Phone.Controls;
using System.ComponentModel;

namespace C1.Phone
{
    public partial class C1Popup
    {
        private Popup _elementPopup = new Popup();
        private ContentControl _elementContent = new ContentControl();
        /// <summary>
        /// Panel the popup was inserted into by Open; it is cleared once the popup is removed on
        /// close.
        /// </summary>
        private Panel _parentPanel;
        private bool _savedSystemTrayIsVisible;
        private bool _savedApplicationBarIsVisible;
        private Storyboard _closeStoryboard;
        private Storyboard _openStoryboard;
        /// <summary>
        /// Prior opacity of each sibling hidden by HideParentPanel. Add throws on a duplicate key,
        /// so the map must be emptied by RestoreParentPanel before the siblings are hidden again.
        /// </summary>
        private Dictionary<UIElement, double> _parentPanelOpacityMap = new Dictionary<UIElement, double>();
        /// <summary>
        /// Control that had focus before opening; Close focuses it again and then clears it.
        /// </summary>
        private Control _oldFocus;
        /// <summary>
        /// When false, the IsOpen property callback skips raising IsOpenChanged; it starts true.
        /// </summary>
        private bool _throwIsOpenChanged = true;

        internal bool _isLoaded = false;

        private void SetCustomDefaultValues()
        {
            // The inner ContentControl takes Content and ContentTemplate from this control through
            // bindings, so the content is shown inside the popup.
            _elementContent.SetBinding(ContentControl.ContentProperty, new System.Windows.Data.Binding().From(this, x => x.Content));
            _elementContent.SetBinding(ContentControl.ContentTemplateProperty, new System.Windows.Data.Binding().From(this, x => x.ContentTemplate));
            // These names must match the TargetName values that InitAnimation gives its
            // animations.
            _elementContent.Name = "Content";
            // Only the popup is fixed left-to-right; AdjustPopupPosition copies this control's
            // FlowDirection onto the content and handles right-to-left pages in its offset.
            _elementPopup.FlowDirection = FlowDirection.LeftToRight;
            _elementPopup.Child = _elementContent;
            _elementPopup.Name = "Popup";
            // The PlaneProjection is what the RotationX animation targets.
            _elementContent.SetProjection(new PlaneProjection());
            // Manipulations that start on the content are marked handled, so they are not
            // processed further up the tree.
            _elementContent.ManipulationStarted += (s, e) =>
            {
                e.Handled = true;
            };
            this.Unloaded += (s, e) =>
            {
                RemovePopup(_parentPanel);
            };

            _closeStoryboard = new Storyboard();
            InitAnimation(_closeStoryboard, "Close");
            // Opacities are restored first. If IsOpen became true again while the close animation
            // ran, the popup stays in the panel.
            _closeStoryboard.Completed += (s, e) =>
            {
                RestoreParentPanel();
                if (this.IsOpen)
                {
                    return;
                }
                RemovePopup(_parentPanel);
                _parentPanel = null;
            };

            _openStoryboard = new Storyboard();
            InitAnimation(_openStoryboard, "Open");
            // Siblings are hidden only after the flip-in ends, so the page stays visible behind
            // the rotating content.
            _openStoryboard.Completed += (s, e) =>
            {
                HideParentPanel();
            };
        }

        // init open and close animation
        private void InitAnimation(Storyboard board, string name)
        {
            var closeIsOpenAnimation = new ObjectAnimationUsingKeyFrames();
            closeIsOpenAnimation.SetValue(Storyboard.TargetNameProperty, "Popup");
            closeIsOpenAnimation.SetValue(Storyboard.TargetPropertyProperty, new PropertyPath("Popup.IsOpen"));
            var discreteObjectKeyFrame = new DiscreteObjectKeyFrame();
            closeIsOpenAnimation.KeyFrames.Add(discreteObjectKeyFrame);
            discreteObjectKeyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.Zero);

            if (name == "Close")
            {
                discreteObjectKeyFrame.Value = false;
                // This delay equals the rotation length, so the popup is hidden only after the
                // flip-out finishes.
                closeIsOpenAnimation.BeginTime = TimeSpan.FromSeconds(0.3);
            }
            else// open
            {
                discreteObjectKeyFrame.Value = true;
            }
            board.Children.Add(closeIsOpenAnimation);

            var closeRotationAnimation = new DoubleAnimationUsingKeyFrames();
            closeRotationAnimation.SetValue(Storyboard.TargetNameProperty, "Content");
            // "(0).(1)" indexes the two properties passed, so the path reads Projection.RotationX.
            closeRotationAnimation.SetValue(Storyboard.TargetPropertyProperty, new PropertyPath("(0).(1)", ProjectionExtensions.ProjectionProperty, PlaneProjection.RotationXProperty));
            var discreteDoubleKeyFrame = new DiscreteDoubleKeyFrame();
            discreteDoubleKeyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.Zero);
            discreteDoubleKeyFrame.Value = name == "Close" ? 0 : -90;
            closeRotationAnimation.KeyFrames.Add(discreteDoubleKeyFrame);
            var easingDoubleKeyFrame = new EasingDoubleKeyFrame();
            easingDoubleKeyFrame.KeyTime = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0.3));
            easingDoubleKeyFrame.Value = name == "Close" ? 90 : 0;
            var ease = new PowerEase();
            ease.EasingMode = name == "Close" ? EasingMode.EaseIn : EasingMode.EaseOut;
            easingDoubleKeyFrame.EasingFunction = ease;
            closeRotationAnimation.KeyFrames.Add(easingDoubleKeyFrame);
            board.Children.Add(closeRotationAnimation);
            _elementPopup.Resources.Add(name, board);
        }

        private void OnIsOpenChanged(bool oldValue)
        {
            // Without a PhoneApplicationFrame as the root visual, changes to IsOpen do nothing,
            // and this check is what lets Close use Frame without testing it.
            if (this.Frame == null)
            {
                return;
            }

            if (this.IsOpen)
            {
                this.Open();
            }
            else
            {
                this.Close();
            }
        }

        private void OnIsAnimationEnabledChanged(bool oldValue)
        {
            _elementContent.SetProjection(new PlaneProjection());
        }

        private void Open()
        {
            if (this.Page == null)
            {
                return;
            }

            // The popup is inserted only when it has no parent yet. If no Panel exists under the
            // page yet, Open is queued on the dispatcher again and retries until one appears.
            if (_elementPopup.Parent == null)
            {
                var parentPanel = VTreeHelper.GetChildOfType(Page, typeof(Panel)) as Panel;
                if (parentPanel == null)
                {
                    this.Dispatcher.BeginInvoke(() =>
                    {
                        Open();
                    });
                    return;
                }

                _parentPanel = parentPanel;
                AddPopup(parentPanel);
            }

            // The previously focused control is saved before focus moves to the frame, so Close
            // can give focus back.
            this._oldFocus = Keyboard.FocusedElement as Control;
            this.Frame.Focus();

            // The rest of the opening work runs later on the dispatcher, after the popup has been
            // added to the panel.
            this.Dispatcher.BeginInvoke(() =>
            {
                if (this.HideTrayBarWhenOpen)
                {
                    Action hideSystemTrayAction = () =>
                    {
                        try
                        {
                            // The tray visibility is saved before it is hidden, so Close restores
                            // the value it had rather than forcing it visible.
                            this._savedSystemTrayIsVisible = SystemTray.IsVisible;
                            SystemTray.IsVisible = false;
                        }
                        catch (InvalidOperationException)// case: activate thread is not UI thread
                        {
                        }
                    };
                    try
                    {
                        hideSystemTrayAction();
                    }
                    catch (InvalidOperationException)// case: navigate thread is not UI thread
                    {
                        this.Dispatcher.BeginInvoke(hideSystemTrayAction);
                    }
                }

                // Close detaches this handler, so the Back key is captured only while the popup is
                // open.
                this.Frame.BackKeyPress += OnBackKeyPress;

                if (this.Page.ApplicationBar != null && this.HideApplicationBarWhenOpen)
                {
                    this._savedApplicationBarIsVisible = this.Page.ApplicationBar.IsVisible;
                    this.Page.ApplicationBar.IsVisible = false;
                }

                // The popup is positioned now and again on every page resize until Close detaches
                // the handler.
                this.AdjustPopupPosition();
                this.Page.SizeChanged += OnPageSizeChanged;

                if (this.IsAnimationEnabled)
                {
                    this._openStoryboard.Begin();
                }
                else
                {
                    // Without animation the popup opens at once and the siblings are hidden
                    // immediately.
                    this._elementPopup.IsOpen = true;
                    this.HideParentPanel();
                }
            });
        }

        private void Close()
        {
            if (this.Page != null)
            {
                this.Page.SizeChanged -= OnPageSizeChanged;
            }

            if (this.HideTrayBarWhenOpen)
            {
                Action showSystemTrayAction = () =>
                {
                    try
                    {
                        SystemTray.IsVisible = this._savedSystemTrayIsVisible;
                    }
                    catch (InvalidOperationException)// case: activate thread is not UI thread
                    {
                    }
                };
                try
                {
                    showSystemTrayAction();
                }
                catch (InvalidOperationException)// case: activate thread is not UI thread
                {
                    this.Dispatcher.BeginInvoke(showSystemTrayAction);
                }
            }

            if (this.Page != null && this.Page.ApplicationBar != null && this.HideApplicationBarWhenOpen)
            {
                this.Page.ApplicationBar.IsVisible = this._savedApplicationBarIsVisible;
            }

            this.Frame.BackKeyPress -= OnBackKeyPress;

            // With animation, removal from the panel and opacity restore happen in the
            // storyboard's Completed handler.
            if (this.IsAnimationEnabled)
            {
                this._closeStoryboard.Begin();
            }
            else
            {
                // Order here: the popup is closed, removed, the opacities are restored, then the
                // panel reference is dropped.
                this._elementPopup.IsOpen = false;
                this.RemovePopup(this._parentPanel);
                this.RestoreParentPanel();
                this._parentPanel = null;
            }

            if (this._oldFocus != null)
            {
                // Focus is restored on the dispatcher, after the current close work has finished.
                this.Dispatcher.BeginInvoke(() =>
                {
                    this._oldFocus.Focus();
                    this._oldFocus = null;
                });
            }
        }

        private PhoneApplicationFrame Frame
        {
            get
            {
                // Null when the root visual is not a PhoneApplicationFrame.
                return Application.Current.RootVisual() as PhoneApplicationFrame;
            }
        }

        private PhoneApplicationPage Page
        {
            get
            {
                // Null when there is no frame or its content is not a PhoneApplicationPage.
                return Frame == null ? null : Frame.Content as PhoneApplicationPage;
            }
        }

        private void OnPageSizeChanged(object sender, SizeChangedEventArgs e)
        {
            this.AdjustPopupPosition();
        }

        private void OnBackKeyPress(object sender, CancelEventArgs e)
        {
            // While open, Back only closes the popup; cancelling the event keeps the page from
            // navigating back.
            if (this.IsOpen)
            {
                this.IsOpen = false;
                e.Cancel = true;
            }
        }

        /// <summary>
        /// Only runs when Content is a FrameworkElement. The content is sized to the page, and then
        /// the popup is shifted by the negative of its own offset relative to the page, so its
        /// origin lands on the page's origin. For example, a popup found at (0, 32) on a
        /// left-to-right page gets a translation of (0, -32). For right-to-left pages the page
        /// width is also subtracted from X.
        /// </summary>
        private void AdjustPopupPosition()
        {
            if (this.Page == null)
            {
                return;
            }

            var content = this.Content as FrameworkElement;

            if (content != null)
            {
                content.FlowDirection = this.FlowDirection;
                content.Width = this.Page.ActualWidth;
                content.Height = this.Page.ActualHeight;

                // The old transform is cleared before measuring, so the offset does not include
                // the previous shift.
                this._elementPopup.RenderTransform = null;
                var popupTransform = this._elementPopup.C1TransformToVisual(this.Page);
                var transform = popupTransform.Transform(new Point());
                var translateTransform = new TranslateTransform();
                translateTransform.X = this.Page.FlowDirection == System.Windows.FlowDirection.LeftToRight ? -transform.X : transform.X - this.Page.ActualWidth;
                translateTransform.Y = -transform.Y;

                this._elementPopup.RenderTransform = translateTransform;
            }
        }

        private void RemovePopup(Panel parent)
        {
            // A null parent means the popup was never inserted, so there is nothing to remove.
            if (parent == null)
            {
                return;
            }

            var parentChildren = parent.Children;
            parent.Children.Remove(this._elementPopup);
        }

        private void AddPopup(Panel parent)
        {
            var parentChildren = parent.Children;
            // The Contains check keeps the popup from being added to the panel twice.
            if (!parentChildren.Contains(this._elementPopup))
            {
                parentChildren.Add(this._elementPopup);
            }
        }

        private void RestoreParentPanel()
        {
            // ResumeLayout
            foreach (var i in this._parentPanelOpacityMap)
            {
                var element = i.Key;
                element.Opacity = i.Value;
            }
            this._parentPanelOpacityMap.Clear();
        }

        private void HideParentPanel()
        {
            // SuspendLayout
            foreach (UIElement element in this._parentPanel.Children)
            {
                // The popup itself and this control keep their opacity; every other child is
                // hidden by opacity rather than removed, so the page layout does not change.
                if (element == this._elementPopup || element == this)
                {
                    continue;
                }
                this._parentPanelOpacityMap.Add(element, element.Opacity);
                element.Opacity = 0;
            }
        }
    }
}
