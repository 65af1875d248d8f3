using System;
using System.Collections;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Animation;

#if FENNORA
namespace FennoRa.Tile
#else
namespace C1.Phone.Tile
#endif
{
    /// <summary>
    /// Represents a <see cref="C1TileBase"/> control which shows its content and back content
    /// and animates content changes.
    /// </summary>
    [TemplatePart(Name = C1Tile.RootElementName, Type = typeof(FrameworkElement))]
    [TemplatePart(Name = C1Tile.ContentChangeAnimationName, Type = typeof(Storyboard))]
    [TemplatePart(Name = C1Tile.ContentPresenterName, Type = typeof(ContentPresenter))]
    [TemplatePart(Name = C1Tile.BackContentPresenterName, Type = typeof(ContentPresenter))]
    public class C1Tile : C1TileBase
    {
        /// <summary>
        /// These names must match the part names in the control template.
        /// </summary>
        internal const string RootElementName = "LayoutRoot";

        internal const string ContentChangeAnimationName = "ContentChangeAnimation";

        internal const string ContentPresenterName = "ContentPresenter";

        internal const string BackContentPresenterName = "BackContentPresenter";

        #region Ctor
        public C1Tile()
        {
            this.DefaultStyleKey = typeof(C1Tile);
            this.SizeChanged += C1Tile_SizeChanged;
        }

        /// <summary>
        /// Clips drawing to the tile's bounds so slide animations never draw outside the tile.
        /// </summary>
        protected virtual void C1Tile_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var clip = new RectangleGeometry();
            clip.Rect = new Rect(new Point(), e.NewSize);
            this.Clip = clip;
        }
        #endregion Ctor

        #region BackContent
        /// <summary>
        /// Gets or sets the BackContent.
        /// </summary>
        public object BackContent
        {
            get { return GetValue(BackContentProperty); }
            set { SetValue(BackContentProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="BackContent"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BackContentProperty =
            DependencyProperty.Register("BackContent", typeof(object), typeof(C1Tile), new PropertyMetadata(null, new PropertyChangedCallback(OnBackContentChanged)));
        private static void OnBackContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((C1Tile)d).OnBackContentChanged(e.OldValue, e.NewValue);
        }

        private void OnBackContentChanged(object oldValue, object newValue)
        {
            if (this._backContentPresenter != null)
            {
                UpdateContentPresenter(this._backContentPresenter, newValue);
            }
        }
        #endregion BackContent
        #region BackContentTemplate
        /// <summary>
        /// Gets or sets the BackContentTemplate.
        /// </summary>
        public DataTemplate BackContentTemplate
        {
            get { return (DataTemplate)GetValue(BackContentTemplateProperty); }
            set { SetValue(BackContentTemplateProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="BackContentTemplate"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty BackContentTemplateProperty =
            DependencyProperty.Register("BackContentTemplate", typeof(DataTemplate), typeof(C1Tile),new PropertyMetadata(null));
        #endregion BackContentTemplate	
        #region ContentSource	
        /// <summary>
        /// Gets or sets the object that represents the source of the items to display.
        /// </summary>
        public IEnumerable ContentSource
        {
            get { return (IEnumerable)GetValue(ContentSourceProperty); }
            set { SetValue(ContentSourceProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="ContentSource"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty ContentSourceProperty =
            DependencyProperty.Register("ContentSource", typeof(IEnumerable), typeof(C1Tile), new PropertyMetadata(null, new PropertyChangedCallback(OnContentSourceChanged)));
        private static void OnContentSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((C1Tile)d).OnContentSourceChanged(e.OldValue, e.NewValue);
        }

        /// <summary>
        /// Setting the source to null keeps the old enumerator, so the tile keeps cycling through
        /// the previous items.
        /// </summary>
        private void OnContentSourceChanged(object oldValue, object newValue)
        {
            if (newValue != null)
            {
                this._contentEnumerator = ((IEnumerable)newValue).GetEnumerator();

                if (this._contentEnumerator != null)
                    this.PrepareContentFromContentSource();
            }
        }

        /// <summary>
        /// Wraps around at the end. An empty source gives null and clears the prepared item. The
        /// enumerator must support Reset.
        /// </summary>
        private object GetNextItem()
        {
            if (!_contentEnumerator.MoveNext())
            {
                _contentEnumerator.Reset();
                if (!_contentEnumerator.MoveNext())
                {
                    _preparedNextObject = null;
                    return null;
                }
            }

            object obj = _contentEnumerator.Current;

            LoadItem(obj);
            return obj;
        }

        private static void LoadItem(object item)
        {
            var cc = item as ILoadable;
            if (cc != null && !cc.IsLoaded)
                cc.Load();
        }

        private IEnumerator _contentEnumerator;

        private object _preparedNextObject;

        /// <summary>
        /// Keeps one item read ahead: the prepared item becomes Content, and the next one is loaded
        /// early. For items A,B,C the first call shows A and prepares B.
        /// </summary>
        private void PrepareContentFromContentSource()
        {
            if (_preparedNextObject == null)
            {
                _preparedNextObject = GetNextItem();
            }
            Content = _preparedNextObject;
            _preparedNextObject = GetNextItem();
        }
        #endregion ContentSource	
        /// <summary>
        /// Shared by all tiles, so they pick animations from one random sequence.
        /// </summary>
        private static Random _rand = new Random();

        [CLSCompliant(false)]
        protected List<Storyboard> _contentChangeAnimations = new List<Storyboard>();

        [CLSCompliant(false)]
        protected internal FrameworkElement _root;

        private ContentPresenter _contentPresenter;
        private ContentPresenter _backContentPresenter;

        /// <summary>
        /// Builds the visual tree for the selector when a new template is applied.        
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _root = GetTemplateChild(RootElementName) as FrameworkElement;
            if (_root != null)
            {
                // Every Storyboard in LayoutRoot's resources whose key starts with
                // "ContentChangeAnimation" joins the random pool. Keys must be strings or the cast
                // throws.
                foreach (var key in _root.Resources.Keys)
                {
                    if (((string)key).StartsWith(ContentChangeAnimationName))
                    {
                        var animation = _root.Resources[key] as Storyboard;
                        if (animation != null)
                            _contentChangeAnimations.Add(animation);
                    }
                }
            }

            _contentPresenter = GetTemplateChild(ContentPresenterName) as ContentPresenter;
            _backContentPresenter = GetTemplateChild(BackContentPresenterName) as ContentPresenter;
            // Pushes any content set before the template into the new presenters.
            this.OnBackContentChanged(null, this.BackContent);
            this.OnContentChanged(null, this.Content);

        }

        /// <summary>
        /// Update the <see cref="C1Tile"/>.
        /// The content presenter gets new content and animates it.
        /// </summary>
        public override void UpdateTile()
        {
            // Hidden tiles do not update, so their content stays the same.
            if (this.Visibility != System.Windows.Visibility.Visible)
                return;

            // Content that is ILoadable and fails to load blocks the update.
            if (this.Content != null && this.Content is ILoadable && !((ILoadable)this.Content).Load())
                return;

            if (this._contentEnumerator != null)
            {
                this.PrepareContentFromContentSource();
                return;
            }

            // With no back content, the same content is set again only to restart the animation.
            // DependencyObject content is skipped, likely because an element cannot be re-hosted
            // that way.
            if (this.BackContent == null)
            {
                if (this.IsEnabled && !(this.Content is DependencyObject))
                    this.OnContentChanged(this.Content, this.Content);
            }
            else
            {
                // Alternates between front and back: if the presenter shows Content, the next
                // content is BackContent, and the other way round.
                if (this._contentPresenter.Content != null && this._contentPresenter.Content.Equals(this.Content))
                {
                    this.OnContentChanged(this.Content, BackContent);
                }
                else
                {
                    this.OnContentChanged(BackContent, Content);
                }
            }
        }

        public virtual void AnimateTileContent()
        {
            if (IsFrozen)
                return;

            if (this._root != null && this._contentChangeAnimations != null && this._contentChangeAnimations.Count > 0)
            {
                // Picks one storyboard from the pool at random, each with equal chance.
                int index = _rand.Next(this._contentChangeAnimations.Count);
                var anim = this._contentChangeAnimations[index];
                if (anim != null)
                {
                    // A running storyboard is jumped to its end before it restarts, so the new run
                    // always starts from a settled state. It runs on the layout root, whose template
                    // name scope resolves the storyboard's target names (WPF's Begin() with no element
                    // has no name scope).
                    if (anim.GetCurrentState(this._root) == ClockState.Active)
                        anim.SkipToFill(this._root);
                    anim.Begin(this._root, true);
                }
            }
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            this.UpdateCanExecuteState();

            if (this._contentPresenter != null)
            {
                UpdateContentPresenter(this._contentPresenter, newContent);

                // A null old content marks the first show: the template is set with no animation.
                // Any later change moves the old content to the back presenter and animates.
                if (oldContent != null)
                {
                    if (this._backContentPresenter != null)
                    {
                        UpdateContentPresenter(this._backContentPresenter, oldContent);

                        if (this.ContentTemplateSelector != null)
                        {
                            // The back presenter takes over the front template so that the old
                            // content looks the same during the transition.
                            this._backContentPresenter.ContentTemplate = this._contentPresenter.ContentTemplate;
                            this._contentPresenter.ContentTemplate = this.ContentTemplateSelector.SelectTemplate(newContent, this);
                        }
                        else if (this.BackContentTemplate != null)
                        {
                            this._backContentPresenter.ContentTemplate = this._contentPresenter.ContentTemplate;
                            // With BackContentTemplate set, the front presenter toggles between it
                            // and ContentTemplate on each change.
                            this._contentPresenter.ContentTemplate = this._contentPresenter.ContentTemplate == BackContentTemplate ? base.ContentTemplate : BackContentTemplate;
                        }
                        // Layout is forced so the new content is measured before the animation
                        // starts.
                        this._contentPresenter.UpdateLayout();
                    }
                    else
                    {
                        if (this.ContentTemplateSelector != null)
                        {
                            this._contentPresenter.ContentTemplate = this.ContentTemplateSelector.SelectTemplate(newContent, this);
                        }
                        else if (this.BackContentTemplate != null)
                        {
                            this._contentPresenter.ContentTemplate = this._contentPresenter.ContentTemplate == BackContentTemplate ? this.ContentTemplate : BackContentTemplate;
                        }
                    }
                    this.AnimateTileContent();
                }
                else
                {
                    DataTemplate template = null;
                    if (this.ContentTemplateSelector != null)
                    {
                        template = this.ContentTemplateSelector.SelectTemplate(newContent, this);                        
                    }

                    this._contentPresenter.ContentTemplate = template ?? this.ContentTemplate;
                }
            }


        }

        /// <summary>
        /// An element can have only one visual parent, so it is removed from an old
        /// ContentPresenter before being placed in this one.
        /// </summary>
        private static void UpdateContentPresenter(ContentPresenter presenter, object newContent)
        {
            LoadItem(newContent);
            if (newContent is DependencyObject)
            {
                var parent = VisualTreeHelper.GetParent((DependencyObject)newContent) as ContentPresenter;
                if (parent != null)
                    parent.Content = null;
            }
            presenter.Content = newContent;
        }

        protected override void OnContentTemplateChanged(DataTemplate oldContentTemplate, DataTemplate newContentTemplate)
        {
            base.OnContentTemplateChanged(oldContentTemplate, newContentTemplate);

            if (this._contentPresenter != null)
            {
                // A new ContentTemplate replaces whatever template the front presenter was toggled
                // to.
                this._contentPresenter.ContentTemplate = base.ContentTemplate;
            }            
        }

        protected override void OnContentTemplateSelectorChanged(C1DataTemplateSelector oldContentTemplateSelector, C1DataTemplateSelector newContentTemplateSelector)
        {
            base.OnContentTemplateSelectorChanged(oldContentTemplateSelector, newContentTemplateSelector);

            DataTemplate template = null;            
            if (this.ContentTemplateSelector != null)
            {
                template = this.ContentTemplateSelector.SelectTemplate(base.Content, this);
            }
            else if (this.BackContentTemplate != null)
            {
                // Uses the same toggle as OnContentChanged, so the template alternates rather than
                // resets.
                template = this._contentPresenter != null && this._contentPresenter.ContentTemplate == BackContentTemplate ? base.ContentTemplate : BackContentTemplate;
            }

            if (template != null && this._contentPresenter != null)
            {
                this._contentPresenter.ContentTemplate = template;
            }
        }
    }
}
