using System.Windows;
using System.Windows.Media.Animation;

#if FENNORA
namespace FennoRa.Tile
#else
namespace C1.Phone.Tile
#endif
{
    /// <summary>
    /// Represents a sliding tile.   
    /// </summary>
    [TemplatePart(Name = ContentChangeAnimationUpName, Type = typeof(Storyboard))]
    [TemplatePart(Name = ContentChangeAnimationLeftName, Type = typeof(Storyboard))]
    [TemplatePart(Name = ContentChangeAnimationDownName, Type = typeof(Storyboard))]
    [TemplatePart(Name = ContentChangeAnimationRightName, Type = typeof(Storyboard))]
    public class C1SlideTile : C1Tile
    {
        /// <summary>
        /// These four storyboards are looked up by name as template parts and replace the pool
        /// built from the resources.
        /// </summary>
        internal const string ContentChangeAnimationUpName = "ContentChangeAnimationUp";
        internal const string ContentChangeAnimationLeftName = "ContentChangeAnimationLeft";
        internal const string ContentChangeAnimationDownName = "ContentChangeAnimationDown";
        internal const string ContentChangeAnimationRightName = "ContentChangeAnimationRight";

        #region SlideDirection
        /// <summary>
        /// Gets or sets the SlideDirections.
        /// </summary>
        public SlideDirection SlideDirection
        {
            get { return (SlideDirection)GetValue(SlideDirectionProperty); }
            set { SetValue(SlideDirectionProperty, value); }
        }

        /// <summary>
        /// Identifies the <see cref="SlideDirection"/> dependency property.
        /// </summary>
        public static readonly DependencyProperty SlideDirectionProperty =
            DependencyProperty.Register("SlideDirection", typeof(SlideDirection), typeof(C1SlideTile), new PropertyMetadata(SlideDirection.All, new PropertyChangedCallback(OnSlideDirectionChanged)));
        private static void OnSlideDirectionChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((C1SlideTile)d).UpdateContentAnimations();
        }
        #endregion SlideDirection

        private Storyboard _left, _up, _down, _right;

        /// <summary>
        /// Constructor of <see cref="C1SlideTile"/>
        /// </summary>
        public C1SlideTile()
        {    
            this.DefaultStyleKey = typeof(C1SlideTile);            
        }

        /// <summary>
        /// Builds the visual tree for the selector when a new template is applied.        
        /// </summary>
        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();

            _left = GetTemplateChild(ContentChangeAnimationLeftName) as Storyboard;
            _up = GetTemplateChild(ContentChangeAnimationUpName) as Storyboard;
            _down = GetTemplateChild(ContentChangeAnimationDownName) as Storyboard;
            _right = GetTemplateChild(ContentChangeAnimationRightName) as Storyboard;

            this.UpdateContentAnimations();
        }

        /// <summary>
        /// When this.SlideDirection changed, updates the content animation 
        /// according the new SlideDirection.
        /// </summary>
        private void UpdateContentAnimations()
        {
            // Rebuilds the pool from the direction flags. Storyboards missing from the template
            // are skipped, and if none match the pool stays empty and the content changes with no
            // animation.
            this._contentChangeAnimations.Clear();

            if ((this.SlideDirection & Tile.SlideDirection.Left) != 0 && this._left != null)
            {
                this._contentChangeAnimations.Add(this._left);
            }
            if ((this.SlideDirection & Tile.SlideDirection.Up) != 0 && this._up != null)
            {
                this._contentChangeAnimations.Add(this._up);
            }
            if ((this.SlideDirection & Tile.SlideDirection.Down) != 0 && this._down != null)
            {
                this._contentChangeAnimations.Add(this._down);
            }
            if ((this.SlideDirection & Tile.SlideDirection.Right) != 0 && this._right != null)
            {
                this._contentChangeAnimations.Add(this._right);
            }
        }
    }
}
