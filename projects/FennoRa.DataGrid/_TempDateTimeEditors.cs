// TEMPORARY: the three names of FennoRa.DateTimeEditors that the grid uses, until that assembly (issue 21,
// branch schedule) lands; this file goes when the grid references it.
namespace FennoRa.DateTimeEditors
{
    public enum C1DatePickerFormat { Short, Long, Custom }
    public enum C1TimeEditorFormat { ShortTime, LongTime, TimeSpan, Custom }
    public class C1TimeEditor { public static System.Globalization.DateTimeFormatInfo GetCurrentDateTimeFormat() { return null; } }
}
