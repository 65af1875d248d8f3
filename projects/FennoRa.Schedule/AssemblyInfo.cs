using System.Windows;
using C1.Util.Licensing;

// the default templates of the scheduler and calendar are in Themes/generic.xaml of this assembly
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

// the product of the FennoRa controls (as in FennoRa), so that the designers' nag connector reaches
// the scheduler and calendar
[assembly: C1ProductInfo("FR", "{BD14EF2E-DD88-41BD-B0A8-9803EE1A12B7}")]
