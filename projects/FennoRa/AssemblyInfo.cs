using System.Windows;
using C1.Util.Licensing;

// the default templates of the controls are in Themes/generic.xaml of this assembly
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

// the product whose licence the controls of this assembly need: the designer's nag connector
// marks the controls of an assembly that carries it (with C1NagScreen.Nag) when no licence is found
[assembly: C1ProductInfo("FR", "{BD14EF2E-DD88-41BD-B0A8-9803EE1A12B7}")]
