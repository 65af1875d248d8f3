using System.Windows;
using C1.Util.Licensing;

// the default templates of the rich text box are in Themes/generic.xaml of this assembly
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

// the phone product (as in C1.Phone.8), so that the designers' nag connector reaches the rich text box
[assembly: C1ProductInfo("WP", "{365D5CBA-52A1-4F31-9B59-5977783C1B61}")]

[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("RichTextBox.Tests")]
