using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

#if FENNORA
namespace FennoRa.RichTextBox.Documents
#else
namespace C1.Phone.RichTextBox.Documents
#endif
{
  public class C1TextDecoration
  {
    public C1TextDecoration()
    {
      Thickness = 0.05;
      ThicknessUnit = C1TextDecorationUnit.Font;
    }

    public Style Style
    {
      get;
      set;
    }

    public C1TextDecorationLocation Location
    {
      get;
      set;
    }

    public double Thickness
    {
      get;
      set;
    }

    public C1TextDecorationUnit ThicknessUnit
    {
      get;
      set;
    }

    public double LocationOffset
    {
      get;
      set;
    }

    public C1TextDecorationUnit LocationOffsetUnit
    {
      get;
      set;
    }
  }

  /// <summary>
  /// Lets XAML set decorations from strings such as "underline" or "underline line-through".
  /// </summary>
  [TypeConverter(typeof(C1TextDecorationCollectionConverter))]
  public class C1TextDecorationCollection : Collection<C1TextDecoration>
  {
    private string _name;

    public C1TextDecorationCollection()
    {
    }

    internal C1TextDecorationCollection(string name)
    {
      _name = name;
    }

    /// <summary>
    /// Produces CSS-like names separated by spaces. Strikethrough maps to "line-through". An empty
    /// collection gives "".
    /// </summary>
    public override string ToString()
    {
      var sb = new StringBuilder();

      for (int n = 0; n < this.Count; n++)
      {
        var loc = this[n].Location;

        switch (loc)
        {
          case C1TextDecorationLocation.Strikethrough:
            sb.AppendFormat("{0} ", "line-through");
            break;
          default:
            sb.AppendFormat("{0} ", this[n].Location.ToString().ToLowerInvariant());
            break;
        }
      }

      if (sb.Length > 1)
        sb.Remove(sb.Length - 1, 1);

      return sb.ToString();
    }

  }


  public class C1TextDecorationCollectionConverter : TypeConverter
  {
    public override bool CanConvertFrom(ITypeDescriptorContext context, System.Type sourceType)
    {
      return sourceType.IsAssignableFrom(typeof(string)) || sourceType.IsAssignableFrom(typeof(C1TextDecorationCollection));
    }

    public override bool CanConvertTo(ITypeDescriptorContext context, System.Type destinationType)
    {
      return destinationType.IsAssignableFrom(typeof(C1TextDecorationCollection));
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      if (value is string)
      {
        string s = value as string;

        if (s.Contains(" "))
        {
          // Each word is matched against the predefined collections by their ToString value, and
          // only the first decoration of each match is used. Unknown words and duplicates are
          // skipped.
          var items = s.Split(' ');
          var newCol = new C1TextDecorationCollection();
          C1TextDecorationCollection col;

          foreach (string item in items)
          {
            col = C1TextDecorations.All.FirstOrDefault(t => object.Equals(t.ToString(), item));

            if (col != null && col.Count > 0 && !newCol.Contains(col[0]) )
              newCol.Add(col[0]);
          }

          return newCol;
        }
        else
        {
          if (value.Equals("Strikethrough"))
          {
            value = "line-through";
          }
          else if (value.Equals("ErrorUnderline"))
          {
            // The three-part ErrorUnderline collection prints as "underline underline underline",
            // so this lookup finds it by its ToString value.
            value = "underline underline underline";
          }
          else
          {
            value = value.ToString().ToLowerInvariant();
          }
        }
      }

      // Returns null when nothing matches. A value that is not a string is compared directly
      // against the ToString value of each collection.
      return C1TextDecorations.All.FirstOrDefault(t => object.Equals(t.ToString(), value));
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, System.Type destinationType)
    {
      if (value != null && destinationType.IsAssignableFrom(typeof(string)))
      {
        return value.ToString();
      }

      return null;
    }
  }

  public static class C1TextDecorations
  {
    static C1TextDecorationCollection _underline;
    static C1TextDecorationCollection _overLine;
    static C1TextDecorationCollection _strikethrough;
    static C1TextDecorationCollection _baseline;
    static C1TextDecorationCollection _errorUnderline;



    /// <summary>
    /// Builds one red, 1-pixel dashed line. Three of these, offset by 0, 1 and 2 pixels with
    /// shifted dash phases, are stacked to draw the squiggle.
    /// </summary>
    static C1TextDecoration ErrorDecoration(double offset, double dashOffset, DoubleCollection dashes)
    {
      var dec = new C1TextDecoration()
      {
        Location = C1TextDecorationLocation.Underline,
        Thickness = 1f,
        ThicknessUnit = C1TextDecorationUnit.Pixel,
        LocationOffset = offset
      };

      dec.Style = new Style()
      {
        TargetType = typeof(Line)
      };

      dec.Style.Setters.Add(new Setter()
      {
        Property = Line.StrokeProperty,
        Value = new SolidColorBrush(Colors.Red)
      });

      dec.Style.Setters.Add(new Setter()
      {
        Property = Line.StrokeDashArrayProperty,
        Value = dashes
      });

      dec.Style.Setters.Add(new Setter()
      {
        Property = Line.StrokeDashOffsetProperty,
        Value = dashOffset
      });

      return dec;
    }

    static C1TextDecorations()
    {
      _underline = new C1TextDecorationCollection("Underline") 
      {
        new C1TextDecoration() { Location=C1TextDecorationLocation.Underline }
      };

      _overLine = new C1TextDecorationCollection("OverLine")
      {
        new C1TextDecoration() { Location=C1TextDecorationLocation.OverLine }
      };

      _strikethrough = new C1TextDecorationCollection("Strikethrough")
      {
        new C1TextDecoration() { Location=C1TextDecorationLocation.Strikethrough }
      };

      _baseline = new C1TextDecorationCollection("Baseline")
      {
        new C1TextDecoration() { Location=C1TextDecorationLocation.Baseline }
      };


      _errorUnderline = new C1TextDecorationCollection("ErrorUnderline")
      {
        ErrorDecoration(0,0,new DoubleCollection(){1, 3}), 
        ErrorDecoration(1,1,new DoubleCollection(){1}),  
        ErrorDecoration(2,2,new DoubleCollection(){1, 3})
      };
    }

    public static C1TextDecorationCollection Baseline { get { return _baseline; } }
    public static C1TextDecorationCollection OverLine { get { return _overLine; } }
    public static C1TextDecorationCollection Strikethrough { get { return _strikethrough; } }
    public static C1TextDecorationCollection Underline { get { return _underline; } }
    public static C1TextDecorationCollection ErrorUnderline { get { return _errorUnderline; } }

    /// <summary>
    /// The order matters to ConvertFrom, because FirstOrDefault picks the first entry whose
    /// ToString value matches.
    /// </summary>
    internal static IEnumerable<C1TextDecorationCollection> All
    {
      get
      {
        yield return Baseline;
        yield return OverLine;
        yield return Strikethrough;
        yield return Underline;
        yield return ErrorUnderline;
      }
    }
  }
}
