// The OLAP controls that part 100's design names. No part holds their runtime, and the design only
// names the types, so only the types are written here.
using System.Windows.Controls;

namespace FennoRa.Olap
{
    /// <summary>The page that shows an OLAP panel with its grid and chart.</summary>
    public class C1OlapPage : Control
    {
    }

    /// <summary>The panel where the fields of an OLAP view are arranged.</summary>
    public class C1OlapPanel : Control
    {
    }

    /// <summary>The grid that shows an OLAP view.</summary>
    public class C1OlapGrid : Control
    {
    }

    /// <summary>The chart that shows an OLAP view.</summary>
    public class C1OlapChart : Control
    {
    }

    /// <summary>The editor of an OLAP field.</summary>
    public class C1OlapFieldEditor : Control
    {
    }

    /// <summary>The editor of an OLAP field's filter.</summary>
    public class C1OlapFilterEditor : Control
    {
    }

    /// <summary>The editor of a custom filter condition.</summary>
    public class CustomFilterEditor : Control
    {
    }

    /// <summary>The editor of a field's style.</summary>
    public class C1FieldStyleEditor : Control
    {
    }

    /// <summary>The editor of a field's conditional style.</summary>
    public class C1ConditionalFieldStyleEditor : Control
    {
    }

    /// <summary>The editor of a field's format.</summary>
    public class C1FormatEditor : Control
    {
    }

    /// <summary>The options of a printed OLAP report.</summary>
    public class C1OlapReportOptions : Control
    {
    }

    /// <summary>The header options of a printed OLAP report.</summary>
    public class C1OlapHeaderOptions : Control
    {
    }

    /// <summary>The content options of a printed OLAP report.</summary>
    public class C1OlapContentOptions : Control
    {
    }

    /// <summary>The margin options of a printed OLAP report.</summary>
    public class C1OlapMarginOptions : Control
    {
    }

    /// <summary>The template of a printed page.</summary>
    public class PrintPageTemplate : Control
    {
    }

    /// <summary>A field that can be dragged between the areas of the panel.</summary>
    public class DraggableItem : ContentControl
    {
    }

}
