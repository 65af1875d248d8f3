using System.ComponentModel;

using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.ComponentModel.Design;
using System.Design;
using System.Windows.Forms;

namespace C1.Web.iPhone.C1NavigationList
{
    /// <summary>
    /// Represents a text item of a <see cref="C1NavigationList"/> control.
    /// </summary>
    [ToolboxItem(false)]
    [DefaultProperty("Text")]
    public class C1NavigationListTextItem : C1NavigationListItem
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="C1NavigationListTextItem"/> class.
        /// </summary>
        public C1NavigationListTextItem()
            : base()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="C1NavigationListTextItem"/> class.
        /// </summary>
        /// <param name="text">Specify the text value of this item.</param>
        public C1NavigationListTextItem(string text)
            : base(text)
        {
        }

        #region Properties

        /// <summary>
        /// This property is not applicable for <see cref="C1NavigationListTextItem"/>.
        /// For internal use only.
        /// </summary>
        /// <remarks>Setting this property has no effect.</remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string DetailText
        {
            // Forwards to the base unchanged; the override only hides the property from designers
            // and IntelliSense.
            get { return base.DetailText; }
            
            set { base.DetailText = value; }
        }
        
        /// <summary>
        /// This property is not applicable for <see cref="C1NavigationListTextItem"/>.
        /// For internal use only.
        /// </summary>
        /// <remarks>Setting this property has no effect.</remarks>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override Unit DetailImageHeight
        {
            get { return base.DetailImageHeight; }

            set { base.DetailImageHeight = value; }
        }
                
        /// <summary>
        /// This property is not applicable for <see cref="C1NavigationListTextItem"/>.
        /// For internal use only.
        /// </summary>
        /// <remarks>Setting this property has no effect.</remarks>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override Unit DetailImagePaddingRight
        {
            get { return base.DetailImagePaddingRight; }

            set { base.DetailImagePaddingRight = value; }
        }

        /// <summary>
        /// This property is not applicable for <see cref="C1NavigationListTextItem"/>.
        /// For internal use only.
        /// </summary>
        /// <remarks>Setting this property has no effect.</remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Unit DetailImagePaddingTop
        {
            get { return base.DetailImagePaddingTop; }

            set { base.DetailImagePaddingTop = value; }
        }

        /// <summary>
        /// This property is not applicable for <see cref="C1NavigationListTextItem"/>.
        /// For internal use only.
        /// </summary>
        /// <remarks>Setting this property has no effect.</remarks>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override Unit DetailImageWidth
        {
            get { return base.DetailImageWidth; }
            
            set { base.DetailImageWidth = value; }
        }        

        /// <summary>
        /// This property is not applicable for <see cref="C1NavigationListTextItem"/>.
        /// For internal use only.
        /// </summary>
        /// <remarks>Setting this property has no effect.</remarks>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override DetailImageVisibility DetailImageVisibility
        {
            get { return base.DetailImageVisibility; }

            set { base.DetailImageVisibility = value; }
        }

        /// <summary>
        /// This property is not applicable for <see cref="C1NavigationListTextItem"/>.
        /// For internal use only.
        /// </summary>
        /// <remarks>Setting this property has no effect.</remarks>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string DetailImageUrl
        {
            get { return base.DetailImageUrl; }

            set { base.DetailImageUrl = value; }
        }

        /// <summary>
        /// This property is not applicable for <see cref="C1NavigationListTextItem"/>.
        /// For internal use only.
        /// </summary>
        /// <remarks>Setting this property has no effect.</remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override bool AllowEdit
        {
            // Hidden from designers and IntelliSense; the value still passes through to the base.
            get { return base.AllowEdit; }
            
            set { base.AllowEdit = value; }
        }        

        /// <summary>
        /// This property is not applicable for <see cref="C1NavigationListTextItem"/>.
        /// For internal use only.
        /// </summary>
        /// <remarks>Setting this property has no effect.</remarks>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override C1NavigationListItemCollection Items
        {
            get
            {
                // Returns the base collection; hiding it only keeps the designer from showing
                // child items.
                return base.Items;
            }
        }

        /// <summary>
        /// This property is not applicable for <see cref="C1NavigationListTextItem"/>.
        /// For internal use only.
        /// </summary>
        /// <remarks>Setting this property has no effect.</remarks>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string TopText
        {
            get { return base.TopText; }

            set { base.TopText = value; }
        }

        /// <summary>
        /// This property is not applicable for <see cref="C1NavigationListTextItem"/>.
        /// For internal use only.
        /// </summary>
        /// <remarks>Setting this property has no effect.</remarks>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string BottomText
        {
            get { return base.BottomText; }

            set { base.BottomText = value; }
        }
        
        /// <summary>
        /// This property is not applicable for <see cref="C1NavigationListTextItem"/>.
        /// For internal use only.
        /// </summary>
        /// <remarks>Setting this property has no effect.</remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override Unit ImageHeight
        {
            get { return base.ImageHeight; }

            set { base.ImageHeight = value; }
        }
                
        /// <summary>
        /// This property is not applicable for <see cref="C1NavigationListTextItem"/>.
        /// For internal use only.
        /// </summary>
        /// <remarks>Setting this property has no effect.</remarks>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override Unit ImageWidth
        {
            get { return base.ImageWidth; }

            set { base.ImageWidth = value; }
        }

        /// <summary>
        /// This property is not applicable for <see cref="C1NavigationListTextItem"/>.
        /// For internal use only.
        /// </summary>
        /// <remarks>Setting this property has no effect.</remarks>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override Unit ImagePaddingLeft
        {
            get { return base.ImagePaddingLeft; }

            set { base.ImagePaddingLeft = value; }
        }
        
        /// <summary>
        /// This property is not applicable for <see cref="C1NavigationListTextItem"/>.
        /// For internal use only.
        /// </summary>
        /// <remarks>Setting this property has no effect.</remarks>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override Unit ImagePaddingTop
        {
            get { return base.ImagePaddingTop; }

            set { base.ImagePaddingTop = value; }
        }

        /// <summary>
        /// This property is not applicable for <see cref="C1NavigationListTextItem"/>.
        /// For internal use only.
        /// </summary>
        /// <remarks>Setting this property has no effect.</remarks>
        [EditorBrowsable(EditorBrowsableState.Never)]
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string ImageUrl
        {
            get { return base.ImageUrl; }

            set { base.ImageUrl = value; }
        }

        /// <summary>
        /// This property is not applicable for <see cref="C1NavigationListTextItem"/>.
        /// For internal use only.
        /// </summary>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override C1ViewPort.C1NavigationBarType ViewPortNavigationBarType
        {
            get { return base.ViewPortNavigationBarType; }

            set { base.ViewPortNavigationBarType = value; }
        }

        /// <summary>
        /// This property is not applicable for <see cref="C1NavigationListTextItem"/>.
        /// For internal use only.
        /// </summary>
        /// <remarks>Setting this property has no effect.</remarks>
        [Browsable(false)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [EditorBrowsable(EditorBrowsableState.Never)]
        public override string ViewPortText
        {
            get { return base.ViewPortText; }

            set { base.ViewPortText = value; }
        }

        #endregion

        #region methods

        /// <summary>
        /// Returns the CSS class names for item's element when *each item* is show in the default navigation list view port.
        /// </summary>
        protected override string DetermineListItemCssClasses()
        {
            string cssClasses = base.DetermineListItemCssClasses();

            // Adds a separator only when the base returned classes, so the result never starts
            // with a space.
            if (cssClasses != "")
                cssClasses += " ";

            // Always present, so styles can tell text items apart from other item types.
            cssClasses += "C1TextItem";

            return cssClasses;
        }



        #endregion
    }
}
