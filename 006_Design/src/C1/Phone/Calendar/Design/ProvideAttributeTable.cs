/*
 * Registers design-time metadata for the calendar control and converts its day-of-week settings to
 * and from text. AttributeTableHook attaches categories, editors, browsability and serialization
 * attributes to C1Calendar properties through helpers inherited from ProvideAttributeTableBase.
 * WorkDaysConverter, named by one of those attributes, turns a comma-separated list into a
 * WorkDays list and back, and hands each single name to DayOfWeekConverter. Both converters pass
 * the invariant culture for each day, so the stored text uses English day names whatever the
 * designer's locale.
 */
using System;
using System.Linq.Expressions;
using System.ComponentModel;
using System.Reflection;
using System.Windows;
using Microsoft.Windows.Design.Metadata;
using Microsoft.Windows.Design.PropertyEditing;
using System.Windows.Markup;
using C1.Phone.Calendar;
using System.ComponentModel.Design.Serialization;
using System.Globalization;


namespace C1.Phone.Calendar.Design
{
  public class ProvideAttributeTable : ProvideAttributeTableBase
  {
    /// <summary>
    /// Several properties appear in more than one call here; MinDate, for example, gets its editor
    /// in one call and its category in another.
    /// </summary>
    protected override void AttributeTableHook()
    {
      Main<C1Calendar>();
      NoBrowsable<DaySlotPresenter>();
      NoBrowsable<DayOfWeekSlotPresenter>();
      NoBrowsable<WeekNumberSlotPresenter>();
      Part<C1CalendarPresenter>();
      Part<DaysOfWeekPresenter>();
      Part<WeekNumbersPresenter>();

      AddCustomAttributes<C1Calendar>(x => x.MinDate, PropertyValueEditor.CreateEditorAttribute(typeof(FennoRa.Design.Common.DateTimeEditor)));
      AddCustomAttributes<C1Calendar>(x => x.MaxDate, PropertyValueEditor.CreateEditorAttribute(typeof(FennoRa.Design.Common.DateTimeEditor)));

      AddCustomAttributes<C1Calendar>(x => x.MaxDate, new CategoryAttribute("Common Properties"));
      AddCustomAttributes<C1Calendar>(x => x.MinDate, new CategoryAttribute("Common Properties"));

      // SelectedDate is the only property marked EditorBrowsableState.Never, while the two style
      // properties below use Advanced.
      AddCustomAttributes<C1Calendar>(x => x.SelectedDate, new EditorBrowsableAttribute(EditorBrowsableState.Never));

      AddCustomAttributes<C1Calendar>(x => x.DaySlotStyle, new CategoryAttribute("View"), new EditorBrowsableAttribute(EditorBrowsableState.Advanced));
      AddCustomAttributes<C1Calendar>(x => x.DayOfWeekSlotStyle, new CategoryAttribute("View"), new EditorBrowsableAttribute(EditorBrowsableState.Advanced));

      // WorkDays is serialized visibly as a single attribute value. WorkDaysConverter supplies
      // that text form, such as "Monday,Friday", and the TextBoxEditor lets the user type it
      // directly.
      AddCustomAttributes<C1Calendar>(
        x => x.WorkDays,
        new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible),
        PropertyValueEditor.CreateEditorAttribute(typeof(FennoRa.Design.Common.TextBoxEditor)),
        new DesignerSerializationOptionsAttribute(DesignerSerializationOptions.SerializeAsAttribute),
        new TypeConverterAttribute(typeof(WorkDaysConverter))
        );

      // The converter shows the day name for the given culture and also accepts English names.
      AddCustomAttributes<C1Calendar>(x => x.FirstDayOfWeek, new DesignerSerializationVisibilityAttribute(DesignerSerializationVisibility.Visible), new TypeConverterAttribute(typeof(DayOfWeekConverter)));

      // Brushes
      AddCustomAttributes<C1Calendar>(x => x.AdjacentDayBrush, new CategoryAttribute("Brushes"));
      AddCustomAttributes<C1Calendar>(x => x.DaysOfWeekBorderBrush, new CategoryAttribute("Brushes"));
      AddCustomAttributes<C1Calendar>(x => x.DisabledDayBrush, new CategoryAttribute("Brushes"));
      AddCustomAttributes<C1Calendar>(x => x.MonthHeaderBackground, new CategoryAttribute("Brushes"));
      AddCustomAttributes<C1Calendar>(x => x.MonthHeaderForeground, new CategoryAttribute("Brushes"));
      AddCustomAttributes<C1Calendar>(x => x.SelectedDayBrush, new CategoryAttribute("Brushes"));
      AddCustomAttributes<C1Calendar>(x => x.TodayBrush, new CategoryAttribute("Brushes"));
      AddCustomAttributes<C1Calendar>(x => x.WeekendBrush, new CategoryAttribute("Brushes"));

      // Text
      AddCustomAttributes<C1Calendar>(x => x.MonthHeaderFontFamily, new CategoryAttribute("Text"));
      AddCustomAttributes<C1Calendar>(x => x.MonthHeaderFontSize, new CategoryAttribute("Text"));

      // Common Properties
      AddCustomAttributes<C1Calendar>(x => x.FirstDayOfWeek, new CategoryAttribute("Common Properties"));
      AddCustomAttributes<C1Calendar>(x => x.MaxSelectionCount, new CategoryAttribute("Common Properties"));
      AddCustomAttributes<C1Calendar>(x => x.ShowMonthHeader, new CategoryAttribute("Common Properties"));
      AddCustomAttributes<C1Calendar>(x => x.ShowWeekNumbers, new CategoryAttribute("Common Properties"));
      AddCustomAttributes<C1Calendar>(x => x.WorkDays, new CategoryAttribute("Common Properties"));
    }
  }

  /// <summary>
  /// Converts DayOfWeek values to day names for a culture. It parses names in that culture or in
  /// English before falling back to EnumConverter.
  /// </summary>
  internal class DayOfWeekConverter : EnumConverter
  {
    /// <summary>
    /// Holds the seven values in enum order, and both parsing loops scan this array.
    /// </summary>
    public static DayOfWeek[] AllWeekDays = new DayOfWeek[] { 
      DayOfWeek.Sunday, 
      DayOfWeek.Monday, 
      DayOfWeek.Tuesday, 
      DayOfWeek.Wednesday, 
      DayOfWeek.Thursday, 
      DayOfWeek.Friday, 
      DayOfWeek.Saturday 
    };

    public DayOfWeekConverter()
      : base(typeof(DayOfWeek))
    {
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      string s = value as string;
      if (s != null)
      {
        // Matching ignores case and surrounding spaces, so " Tuesday " and "TUESDAY" both become
        // DayOfWeek.Tuesday.
        s = s.Trim().ToLower();
        {
          foreach (DayOfWeek day in AllWeekDays)
          {
            if (culture.DateTimeFormat.GetDayName(day).ToLower() == s)
            {
              return day;
            }
          }
          // The second pass tries en-US names so English text parses under any culture. This
          // reassignment also means the fallback below receives en-US rather than the caller's
          // culture.
          culture = new CultureInfo("en-US"); // getting english dayname
          foreach (DayOfWeek day in AllWeekDays)
          {
            if (culture.DateTimeFormat.GetDayName(day).ToLower() == s)
            {
              return day;
            }
          }
        }
      }
      // Reached for non-string input or a name that matches neither culture.
      return base.ConvertFrom(context, culture, value);
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      if (destinationType == typeof(string))
      {
        if (value is DayOfWeek)
        {
          // Returns the day name of the supplied culture; for example, DayOfWeek.Monday with
          // InvariantCulture gives "Monday".
          return culture.DateTimeFormat.GetDayName((DayOfWeek)value);
        }
      }
      return base.ConvertTo(context, culture, value, destinationType);
    }
  }

  /// <summary>
  /// Text converter for the calendar's WorkDays property, which this code handles as a
  /// List&lt;DayOfWeek&gt;.
  /// </summary>
  internal class WorkDaysConverter : TypeConverter
  {
    public static Type workDaysType;

    /// <summary>
    /// Looks up the WorkDays type by name in the assembly that holds C1Calendar, once per type
    /// initialization, so FromString can create instances of it.
    /// </summary>
    static WorkDaysConverter()
    {
      Assembly assembly = Assembly.GetAssembly(typeof(C1Calendar));
      workDaysType = assembly.GetType("C1.Phone.Calendar.WorkDays");
    }

    public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
    {
      if (sourceType == typeof(string))
        return true;
      return false;
    }

    public override object ConvertFrom(ITypeDescriptorContext context, CultureInfo culture, object value)
    {
      if (value is string)
      {
        return FromString((string)value);
      }
      else
        return base.ConvertFrom(context, culture, value);
    }

    /// <summary>
    /// Also reports InstanceDescriptor as a target, although ConvertTo itself handles only string
    /// and passes every other target to the base class.
    /// </summary>
    public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
    {
      if (destinationType != typeof(InstanceDescriptor) && destinationType != typeof(string))
        return false;
      return true;
    }

    public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
    {
      if (destinationType == typeof(string))
        return ToString(value);
      return base.ConvertTo(context, culture, value, destinationType);
    }

    /// <summary>
    /// Splits on commas, trims each piece, converts it with DayOfWeekConverter and keeps only the
    /// first occurrence of each day, so "Monday, friday,Monday" yields [Monday, Friday].
    /// </summary>
    internal static System.Collections.Generic.List<DayOfWeek> FromString(string s)
    {
      // Created through Activator so the result is an instance of the type found by the static
      // constructor, not a plain list.
      System.Collections.Generic.List<DayOfWeek> list =
        Activator.CreateInstance(workDaysType) as System.Collections.Generic.List<DayOfWeek>;
      DayOfWeekConverter dayConverter = new DayOfWeekConverter();
      char[] delimiter = new char[] { ',' };
      CultureInfo culture = CultureInfo.InvariantCulture;
      string[] names = s.Split(delimiter);
      DayOfWeek item;
      foreach (string str in names)
      {
        item = (DayOfWeek)dayConverter.ConvertFrom(null, culture, str.Trim());
        if (!list.Contains(item))
        {
          list.Add(item);
        }
      }
      return list;
    }

    /// <summary>
    /// Joins the day names in list order, adding a comma after each and then removing the last one,
    /// so [Monday, Friday] gives "Monday,Friday" and an empty list gives an empty string.
    /// </summary>
    internal static string ToString(object value)
    {
      System.Collections.Generic.List<DayOfWeek> list =
        value as System.Collections.Generic.List<DayOfWeek>;
      char[] delimiter = new char[] { ',' };
      DayOfWeekConverter dayConverter = new DayOfWeekConverter();
      CultureInfo culture = CultureInfo.InvariantCulture;
      System.Text.StringBuilder builder = new System.Text.StringBuilder();
      foreach (DayOfWeek item in list)
      {
        builder.Append(dayConverter.ConvertTo(null, culture, item, typeof(string)));
        builder.Append(delimiter);
      }
      if (builder.Length > 0)
        builder.Remove(builder.Length - 1, 1);
      return builder.ToString();
    }
  }
}
