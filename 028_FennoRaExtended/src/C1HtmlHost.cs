/*
 * Overlays a real HTML div on the browser page, stacked above the Silverlight plugin and
 * positioned and clipped to match where this panel sits in the Silverlight layout. The content
 * comes from SourceHtml, which is written inside a wrapper div, or from SourceUri, which is
 * written as an iframe; _mode records which one is shown. The property-change handlers set _mode
 * and call UpdateContent, which rewrites the div's inner HTML and asks for a new measure. Each
 * LayoutUpdated event posts OnLayoutUpdated to the dispatcher, which works out visibility,
 * location and clip, adds the div to the page or removes it, and sizes its first child. When HTML
 * access is off, or when the windowless check is requested and the plugin is not windowless, the
 * panel shows a text message in a Border instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Browser;
using System.Windows.Controls;
using System.Windows.Media;
using System.ComponentModel;
using System.Windows.Controls.Primitives;

namespace FennoRa.Extended
{
    /// <summary>
    /// Allows Silverlight application host ScriptObject.
    /// </summary>
    public class C1HtmlHost : Panel, IDisposable
    {
        #region Constants

        /// <summary>
        /// Passed to DisplayMessage so the text is shown in place of the HTML overlay.
        /// </summary>
        private const string ERR_MUSTBEWINDOWLESS = 
            "To use this control the Silverlight plugin must have its 'windowless' " +
            "parameter set to true.";

        #endregion Constants

        #region Variables
        /// <summary>
        /// The positioned outer div that goes into the page; its first child is the iframe or
        /// wrapper div written by UpdateContent. It is null when HTML access is off, when the
        /// overlay was not created, or after Dispose.
        /// </summary>
        internal HtmlElement _element;
        /// <summary>
        /// Stores the size last returned by MeasureOverride; nothing shown here reads it back.
        /// </summary>
        private Size _lastMeasure;
        /// <summary>
        /// Name of this instance's iframe load callback on the global C1HtmlHost script object. The
        /// "f" prefix plus a GUID with its hyphens removed gives a valid JavaScript identifier: "f"
        /// followed by 32 hex digits.
        /// </summary>
        private string _onloadname = "f" + Guid.NewGuid().ToString().Replace("-", "");
        /// <summary>
        /// True when the plugin is windowless or when the windowless check was switched off. It
        /// decides whether measuring and arranging work against the DOM or against the message
        /// child.
        /// </summary>
        private bool _isWindowless;
		/// <summary>
		/// When both sources are set, the one set most recently with a non-empty value wins.
		/// </summary>
		private HtmlHostMode _mode;
        private Dictionary<string, string> _cssStyles;
        #endregion Variables

		#region Enums
		/// <summary>
		/// None writes an empty div, Uri writes an iframe, and Content writes SourceHtml.
		/// </summary>
		private enum HtmlHostMode
		{
			None,
			Uri,
			Content
		}
		#endregion Enums

		#region Ctor
        /// <summary>
        /// Passing false skips the windowless requirement, so the overlay is built even on a
        /// windowed plugin.
        /// </summary>
        internal C1HtmlHost(bool checkWindowless)
        {
            SetCustomDefaultValues(checkWindowless);
        }

        /// <summary>
        /// The params array lets the public constructor call this with no argument, which means the
        /// windowless check is required.
        /// </summary>
        internal void SetCustomDefaultValues(params bool[] checkWindowless)
        {
            FrameBorder = true;
            if (HtmlPage.IsEnabled)
            {                
                bool cWindowless = checkWindowless.Length > 0 ? checkWindowless[0] : true;
                // When cWindowless is false, !cWindowless is true, so the overlay is built
                // whatever the plugin setting is.
                _isWindowless = Application.Current.Host().Settings.Windowless || !cWindowless;
                if (_isWindowless)
                {
                    // The div starts at zero size at the origin. OnLayoutUpdated sets its real
                    // position, clip and child size later.
                    _element = HtmlPage.Document.CreateElement("div");
                    _element.SetStyleAttribute("position", "relative");
                    int z = 0;
                    // The div's z-index is one above the plugin's so it draws on top. If the
                    // plugin's zIndex does not parse, z stays 0 and the div gets 1.
                    int.TryParse(HtmlPage.Plugin.GetStyleAttribute("zIndex"), out z);
                    _element.SetStyleAttribute("zIndex", (z + 1).ToString());
                    _element.SetStyleAttribute("width", "0px");
                    _element.SetStyleAttribute("height", "0px");
                    _element.SetStyleAttribute("left", "0px");
                    _element.SetStyleAttribute("top", "0px");                    
                    LayoutUpdated += (s, e) => 
                    {
                        // Delay the positioning until later in layout to avoid 
                        // lockups in Safari/Chrome.
                        Dispatcher.BeginInvoke(() =>
                        {
                            OnLayoutUpdated();
                        });
                    };
                    // Writes the initial empty wrapper div (mode None), so the HtmlElement
                    // property and OnLayoutUpdated have a first child to work with.
                    UpdateContent();
                }
                // If not windowless, then there is no point in displaying
                // a ScriptObject - it will just overlay the entire Silverlight application.
                else
                {
                    DisplayMessage(ERR_MUSTBEWINDOWLESS);
                }
            }
            else
            {
                // With no DOM available, such as at design time or when the page blocks HTML
                // access, only placeholder text is shown.
                DisplayMessage("HTML Host");
            }
        }
        /// <summary>
        /// Replaces all children with a white Border that holds wrapped text. ArrangeOverride
        /// stretches this Border over the whole panel only when no overlay is in use.
        /// </summary>
        private void DisplayMessage(string message)
        {
            Children.Clear();
            Children.Add(
                new Border()
                {
                    HorizontalAlignment = HorizontalAlignment.Stretch,
                    VerticalAlignment = VerticalAlignment.Stretch,
                    Background = new SolidColorBrush(Colors.White),
                    Child = new TextBlock()
                    {
                        Text = message,
                        TextWrapping = TextWrapping.Wrap
                    }
                });
        }
		#endregion Ctor

		#region Dtor
        /// <summary>
        /// DOM calls are posted to the dispatcher because the finalizer runs on another thread.
        /// Exceptions are swallowed because the page may already be gone.
        /// </summary>
        ~C1HtmlHost()
        {
            if (_element != null && HtmlPage.IsEnabled)
            {
                Dispatcher.BeginInvoke(() =>
                {
                    try
                    {
                        CleanHtml();
                    }
                    catch { }
                });
            }
        }
		#endregion Dtor

        /// <summary>
        /// Removes the div and the global callback at once. Setting _element to null makes later
        /// layout and content updates return early and prevents a second cleanup.
        /// </summary>
        public void Dispose()
        {
            GC.SuppressFinalize(this);
            if (_element != null && HtmlPage.IsEnabled)
            {
                CleanHtml();
                _element = null;
            }
        }

        /// <summary>
        /// Returns the first child of the overlay div, which is the iframe or the wrapper div. It
        /// reads _element directly, so it throws when the overlay does not exist.
        /// </summary>
        public HtmlElement HtmlElement
        {
            get
            {
                return _element.Children[0] as HtmlElement;
            }
        }

        public event EventHandler UriLoaded;

        /// <summary>
        /// Defaults to true. In Uri mode it sets the iframe's frameborder attribute and makes the
        /// iframe 4 pixels smaller in each dimension.
        /// </summary>
        public bool FrameBorder
        {
            get;
            set;
        }

        /// <summary>
        /// Written into the iframe's allowTransparency attribute as the bool's text.
        /// </summary>
        public bool AllowTransparency
        {
            get;
            set;
        }
		#region DependencyPropertys
        /// <summary>
        /// Each key is a CSS selector and each value its declarations. Every call to UpdateContent
        /// appends one rule per entry to the last stylesheet, so the rules pile up across calls.
        /// </summary>
        public Dictionary<string, string> CSSStyles
        {
            get 
            {
                if (_cssStyles == null)
                    _cssStyles = new Dictionary<string, string>();
                return _cssStyles;
            }
        }

        /// <summary>
        /// Setting non-empty HTML always switches to Content. Clearing it while in Content falls
        /// back to Uri if SourceUri is set, and to None otherwise; clearing it while in Uri leaves
        /// the mode unchanged.
        /// </summary>
        private void OnSourceHtmlChanged(string oldValue)
		{			
			if (!String.IsNullOrEmpty(SourceHtml))
			{
				_mode = HtmlHostMode.Content;
			}
			else if (_mode == HtmlHostMode.Content)
			{
				if (SourceUri != null)
				{
					_mode = HtmlHostMode.Uri;
				}
				else
				{
					_mode = HtmlHostMode.None;
				}
			}
			UpdateContent();
		}

        /// <summary>
        /// Mirrors the HTML handler: a non-null URI switches to Uri, and clearing it while in Uri
        /// falls back to Content or None.
        /// </summary>
        private void OnSourceUriChanged(Uri oldValue)
		{
			if (SourceUri != null)
			{
				_mode = HtmlHostMode.Uri;
			}
			else if (_mode == HtmlHostMode.Uri)
			{
				if (!String.IsNullOrEmpty(SourceHtml))
				{
					_mode = HtmlHostMode.Content;
				}
				else
				{
					_mode = HtmlHostMode.None;
				}
			}
			UpdateContent();
        }
		#endregion DependencyPropertys

		#region Methods
        /// <summary>
        /// Runs after a layout pass, through the dispatcher, and brings the div's DOM state in line
        /// with the panel.
        /// </summary>
        private void OnLayoutUpdated()
        {
            if (_element == null)
            {
                return;
            }
            Point location = new Point(0, 0);

            // The last element in the parent chain is treated as the root. The panel counts as in
            // the visual tree when that root is the application's root visual or the child of an
            // open Popup.
            List<FrameworkElement> parents = this.GetParentsPopup();
            FrameworkElement rootVisual = parents.Last();

            // The panel counts as visible only when it has a nonzero size and every element in the
            // chain is Visible.
            bool isVisible = (this.ActualWidth != 0 || this.ActualHeight != 0) && parents.All((e) => e.Visibility == Visibility.Visible);
            bool inVisualTree = rootVisual == Application.Current.RootVisual() || rootVisual.Parent is Popup && (rootVisual.Parent as Popup).IsOpen;

            if (isVisible)
            {
                if (inVisualTree)
                {
                    try
                    {
                        // An ArgumentException from the transform is treated as the panel being
                        // detached, which hides the div and removes it below.
                        location = this.C1TransformToVisual(parents.Last()).Transform(new Point(0, 0));
                    }
                    catch (ArgumentException)
                    {
                        isVisible = inVisualTree = false;
                    }
                }
            }

            // Passed to CSS as rect(top right bottom left). Top and left are rounded up while
            // right and bottom are truncated, so a fractional edge shrinks the shown area: a top
            // of 2.3 becomes 3 and a bottom of 40.7 becomes 40.
            Rect clip = this.GetAccumulatedClip(location, null);


            // The div is added on the first layout pass that finds the panel in the tree, so it
            // never enters the page before it has a position.
            if (inVisualTree && !HtmlPage.Plugin.Parent.Children.Contains(_element))
            {
                HtmlPage.Plugin.Parent.AppendChild(_element, HtmlPage.Plugin);
            }

            _element.SetStyleAttribute("display", isVisible ? "block" : "none");
            _element.SetStyleAttribute("clip",
                                       string.Format(CultureInfo.InvariantCulture,
                                       "rect({0}px {1}px {2}px {3}px)",
                                           (int)Math.Ceiling(clip.Top),
                                           (int)clip.Right,
                                           (int)clip.Bottom,
                                           (int)Math.Ceiling(clip.Left)));
            // The location is truncated toward zero, so 10.9 becomes 10px.
            _element.SetStyleAttribute("left", (int)location.X + "px");
            _element.SetStyleAttribute("top", (int)location.Y + "px");            
            ((ScriptObject)_element).SetProperty("scrollTop", 0);
            ((ScriptObject)_element).SetProperty("scrollLeft", 0);

            // This is the iframe or wrapper div written by UpdateContent.
            HtmlElement child = (HtmlElement)((ScriptObject)_element).GetProperty("firstChild");

            if (_mode == HtmlHostMode.Uri)
            {
                // With FrameBorder on, a panel 300.2 wide gives Ceiling 301 minus 4, so the iframe
                // is 297px wide.
                int actualWidth = FrameBorder ? (int)Math.Ceiling(this.ActualWidth) - 4 : (int)Math.Ceiling(this.ActualWidth);
                int actualHeight = FrameBorder ? (int)Math.Ceiling(this.ActualHeight) - 4 : (int)Math.Ceiling(this.ActualHeight);

                child.SetStyleAttribute("width", actualWidth + "px");
                child.SetStyleAttribute("height", actualHeight + "px");
            }
            else
            {
                child.SetStyleAttribute("width", (int)Math.Ceiling(this.ActualWidth) + "px");
                child.SetStyleAttribute("height", (int)Math.Ceiling(this.ActualHeight) + "px");
            }

			// Removing the div after sizing keeps no overlay on the page once the panel leaves the
			// tree or its popup closes. The check above adds it back when the panel returns.
			if (!inVisualTree && HtmlPage.Plugin.Parent.Children.Contains(_element))
			{
				HtmlPage.Plugin.Parent.RemoveChild(_element);
			}
        }

        /// <summary>
        /// In overlay mode the HTML lives outside the Silverlight tree, so children are arranged
        /// only when the fallback message is shown.
        /// </summary>
        protected override Size ArrangeOverride(Size finalSize)
        {
            if (!HtmlPage.IsEnabled || !_isWindowless)
            {
                foreach (UIElement child in Children)
                {
                    child.Arrange(new Rect(0, 0,
                        finalSize.Width,
                        finalSize.Height));
                }
            }
            return finalSize;
        }


        /// <summary>
        /// In Content mode the desired size comes from measuring the DOM at the available width. An
        /// explicit Width or Height overrides the measured value, a NaN measurement becomes 0, and
        /// each dimension is capped by the available size.
        /// </summary>
        protected override Size MeasureOverride(Size availableSize)
        {
            if (HtmlPage.IsEnabled && !String.IsNullOrEmpty(SourceHtml) && _isWindowless)
            {
                // The wrapper div is measured when it holds a single child with a non-empty tag
                // name; otherwise the whole overlay div is measured.
                var desizeSize = DomUtil.Measure(HtmlElement.Children.Count == 1 && (HtmlElement.Children[0] as HtmlElement).TagName != "" ? HtmlElement : _element, availableSize.Width);

                return _lastMeasure = new Size(
                    Math.Min(double.IsNaN(Width) ? (double.IsNaN(desizeSize.Width) ? 0 : desizeSize.Width) : Width, availableSize.Width),
                    Math.Min(double.IsNaN(Height) ? (double.IsNaN(desizeSize.Height) ? 0 : desizeSize.Height) : Height, availableSize.Height)
                );
            }
            else
            {
                // Otherwise the panel takes all the available space, using 300 for an unbounded
                // dimension: an infinite available height gives 300.
                return _lastMeasure = new Size(
                              double.IsInfinity(availableSize.Width) ? 300 : availableSize.Width,
                              double.IsInfinity(availableSize.Height) ? 300 : availableSize.Height
                          );
            }
        }

        /// <summary>
        /// Detaches the div if it is attached and deletes this instance's callback from the global
        /// object. The script checks that both the object and the property exist before deleting.
        /// </summary>
        private void CleanHtml()
        {
            if (_element.Parent != null)
                _element.Parent.RemoveChild(_element);
            HtmlPage.Window.Eval(
                String.Format(CultureInfo.InvariantCulture, "if(this['C1HtmlHost'] && C1HtmlHost.{0}) delete C1HtmlHost.{0}", _onloadname)
            );
        }

        /// <summary>
        /// Rebuilds the div's inner HTML for the current mode and then asks for a new measure. It
        /// runs from construction and from each source change.
        /// </summary>
        private void UpdateContent()
        {
            if (HtmlPage.IsEnabled)
            {
                if (_element == null)
                {
                    return;
                }
                // For each entry the code evaluates a new JavaScript helper. The helper creates a
                // style element when the document has no stylesheets, then adds the rule with
                // addRule on IE and with insertRule elsewhere.
                if (CSSStyles.Count > 0)
                {
                    foreach (var k in CSSStyles.Keys)
                    {
                        var method = (((ScriptObject)(HtmlPage.Window.Eval(
                         @"[
                            function(name, value) {
                                var styles = document.styleSheets; 
                                if(!styles || styles.length <= 0){
                                    var s = document.createElement('style');
                                    s.type = 'text/css';
                                    var head = document.getElementsByTagName('head')[0];
                                    head.appendChild(s);
                                }
                                styles = document.styleSheets;
                                styles = styles[styles.length - 1];
                                var isIE = /MSIE/i.test(navigator.userAgent) && !window.opera;
                                if(isIE){
                                    styles.addRule(name, value);
                                }else{
                                    styles.insertRule(name + ' { ' + value + ' }', styles.cssRules.length);
                                }
                            }]"))).GetProperty(0)) as ScriptObject;

                        method.InvokeSelf(k, CSSStyles[k]);
                    }


                }
				// The load callback is registered before the iframe HTML is written, so its onload
				// attribute can find C1HtmlHost plus this instance's name.
				if (_mode == HtmlHostMode.Uri)
				{
					// The callback holds only a weak reference, so the global script object does
					// not keep the panel alive and the finalizer can still run.
					var weakThis = new WeakReference(this);

					// The JavaScript wrapper resets the div's scroll position before calling back
					// into managed code, undoing any scrolling that loading the frame caused.
					var methodPointer = ((ScriptObject)
						(HtmlPage.Window.Eval(
							@"[
                        function(el, f) {
                            return function() {
                                el.scrollTop = el.scrollLeft=0
                                f()
                                
                            }
                        }]"
				))).GetProperty(0);
					var method = methodPointer as ScriptObject;

					var onloadHandler = method.InvokeSelf(
						_element,
						new Action(() => OnUriLoaded(weakThis)));

					// The global object is created once per page and shared by every instance;
					// each instance stores its handler under its own name.
					if (HtmlPage.Window.GetProperty("C1HtmlHost") == null)
					{
						HtmlPage.Window.Eval("C1HtmlHost={}");
					}

					((HtmlPage.Window.GetProperty("C1HtmlHost")) as ScriptObject).SetProperty(_onloadname, onloadHandler);


					// On IE the callback fires from onreadystatechange, filtered to 'complete';
					// other browsers use onload. The URI is HTML-encoded before it goes into the
					// src attribute.
					var innerHtml = HtmlPage.BrowserInformation.ProductName == "MSIE" ?
						@"<iframe border=""2px"" width=""100%"" height=""100%"" src=""{0}"" onreadystatechange=""if(window.event.srcElement.readyState=='complete')C1HtmlHost.{1}();"" frameborder=""{2}"" allowTransparency=""{3}"" />" :
						@"<iframe border=""2px"" width=""100%"" height=""100%"" src=""{0}"" onload=""C1HtmlHost.{1}();"" frameborder=""{2}"" allowTransparency=""{3}"" />";

					((ScriptObject)_element).SetProperty("innerHTML",
						String.Format(CultureInfo.InvariantCulture,
						innerHtml,
						HttpUtility.HtmlEncode(SourceUri.OriginalString), _onloadname, FrameBorder ? "1" : "0",AllowTransparency)
					);

				}
				else if (_mode == HtmlHostMode.Content)
				{
					((ScriptObject)_element).SetProperty("innerHTML",
						String.Format(CultureInfo.InvariantCulture, "<div>{0}</div>", SourceHtml)
					);
				}
				else
				{
					((ScriptObject)_element).SetProperty("innerHTML", "<div></div>");
				}

				// New content can change the desired size in Content mode, so layout measures
				// again.
				InvalidateMeasure();
			}
			else if (_mode == HtmlHostMode.Uri)
			{
				// In Uri mode SourceUri is non-null, since the mode handlers pick Uri only when it
				// is set, so without a DOM its text is shown as the message.
				DisplayMessage(SourceUri.IsAbsoluteUri ? SourceUri.AbsoluteUri : SourceUri.OriginalString);
			}

            // The first child, whether iframe or wrapper div, gets its own scrollbars when its
            // content overflows.
            if (_element != null)
            {
                HtmlElement child = (HtmlElement)((ScriptObject)_element).GetProperty("firstChild");
                child.SetStyleAttribute("overflow", "auto");
            }
		}

		/// <summary>
		/// If the panel has already been collected, the load notification is dropped.
		/// </summary>
		private static void OnUriLoaded(WeakReference weakThis)
		{
			var thisElement = weakThis.Target as C1HtmlHost;
			if (thisElement != null)
			{
				if (thisElement.UriLoaded != null)
					thisElement.UriLoaded(thisElement, new EventArgs());
			}
		}

		#endregion Methods

		#region DependencyPropertys

		/// <summary>
		/// Identifies the <see cref="SourceHtml"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty SourceHtmlProperty =
			DependencyProperty.Register("SourceHtml",
				typeof(string), typeof(C1HtmlHost),
			new PropertyMetadata(
				OnSourceHtmlPropertyChanged));

		/// <summary>
		/// Gets or sets the source HTML.
		/// </summary>
		public string SourceHtml
		{
			get { return (string)GetValue(SourceHtmlProperty); }
			set { SetValue(SourceHtmlProperty, value); }
		}

		/// <summary>
		/// Forwards the dependency property change to the instance handler, which recomputes the
		/// mode and rewrites the content.
		/// </summary>
		private static void OnSourceHtmlPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1HtmlHost self = d as C1HtmlHost;
			string oldValue = (string)e.OldValue;
			self.OnSourceHtmlChanged(oldValue);
		}

		/// <summary>
		/// Identifies the <see cref="SourceUri"/> dependency property.
		/// </summary>
		public static readonly DependencyProperty SourceUriProperty =
			DependencyProperty.Register("SourceUri",
				typeof(Uri), typeof(C1HtmlHost),
			new PropertyMetadata(
				OnSourceUriPropertyChanged));

		/// <summary>
		/// Gets or sets the source URL.
		/// </summary>
		[TypeConverter(typeof(System.UriTypeConverter))]
		public Uri SourceUri
		{
			get { return (Uri)GetValue(SourceUriProperty); }
			set { SetValue(SourceUriProperty, value); }
		}

		/// <summary>
		/// Forwards the change to the instance handler, which recomputes the mode and rewrites the
		/// content.
		/// </summary>
		private static void OnSourceUriPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
		{
			C1HtmlHost self = d as C1HtmlHost;
			Uri oldValue = (Uri)e.OldValue;
			self.OnSourceUriChanged(oldValue);
		}

		#endregion DependencyPropertys

        #region ObsoleteCode
        /// <summary>
        /// Initializes a new instance of the <see cref="C1HtmlHost"/> class.
        /// </summary>
        public C1HtmlHost()        
        {
            // With no argument, the windowless check is required.
            SetCustomDefaultValues();
        }
		#endregion
        private void OnLayoutUpdatedHandler(object s, EventArgs e)
        {
            // Delay the positioning until later in layout to avoid 
            // lockups in Safari/Chrome.
            Dispatcher.BeginInvoke(() =>
            {
                OnLayoutUpdated();
            });
        }
    }


    /// <summary>
    /// ToString returns an empty string, so any control that shows an instance as text shows
    /// nothing.
    /// </summary>
    internal class BlankItem
    {
        public override string ToString()
        {
            return string.Empty;
        }
    }
}
