namespace C1.Util.Licensing {
    using System;
    
    
    /// <summary>
    /// Attribute class with no AttributeUsage declaration, so it can be applied to any program
    /// element, at most once per element, and is inherited by derived classes.
    /// </summary>
    public class C1ProductInfoAttribute : System.Attribute {
        
        /// <summary>
        /// Get-only auto-property: only an initializer or a constructor of this class can set it,
        /// so attribute syntax cannot assign it as a named argument.
        /// </summary>
        public string ProductCode {
            get;
        }
        
        public string ProductGUID {
            get;
        }
    }
}

namespace C1.Win.C1FlexGrid {
    using System;
    
    
    /// <summary>
    /// Each delegate here follows the event-handler pattern of a sender plus an arguments object of
    /// its matching args type.
    /// </summary>
    public delegate void BeforeMouseDownEventHandler(object sender, BeforeMouseDownEventArgs e);
    
    public delegate void DragRowColEventHandler(object sender, DragRowColEventArgs e);

    public delegate void GridChangedEventHandler(object sender, GridChangedEventArgs e);

    public delegate void GridErrorEventHandler(object sender, GridErrorEventArgs e);

    public delegate void KeyEditEventHandler(object sender, KeyEditEventArgs e);

    public delegate void KeyPressEditEventHandler(object sender, KeyPressEditEventArgs e);

    public delegate void OwnerDrawCellEventHandler(object sender, OwnerDrawCellEventArgs e);
    
    public delegate void RangeEventHandler(object sender, RangeEventArgs e);

    public delegate void RowColEventHandler(object sender, RowColEventArgs e); 

    public delegate void SortColEventHandler(object sender, SortColEventArgs e);
    
    public delegate void ValidateEditEventHandler(object sender, ValidateEditEventArgs e);
}
