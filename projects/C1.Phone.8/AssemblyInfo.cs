using System.Runtime.CompilerServices;
using System.Windows;
using C1.Util.Licensing;

// the default templates of the controls are in Themes/generic.xaml of this assembly
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

// the product whose licence the phone controls need: the designers' nag connector marks the
// controls of an assembly that is or references C1.Phone.8 and carries it, when no licence is found
[assembly: C1ProductInfo("WP", "{365D5CBA-52A1-4F31-9B59-5977783C1B61}")]

// the shared helpers are internal; the phone products built on this one use them
[assembly: InternalsVisibleTo("C1.Phone.Tile")]
[assembly: InternalsVisibleTo("C1.Phone.FlexGrid")]
[assembly: InternalsVisibleTo("C1.Phone.RichTextBox")]
[assembly: InternalsVisibleTo("C1.Phone.PdfViewer")]
[assembly: InternalsVisibleTo("C1.Phone.Gauge")]
[assembly: InternalsVisibleTo("C1.Phone.Extended")]
