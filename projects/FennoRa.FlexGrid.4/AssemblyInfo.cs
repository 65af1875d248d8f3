using System.Windows;
using C1.Util.Licensing;

// the default templates of the grid, its combo editor and the filter editor are in Themes/generic.xaml
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

// the suite's product (as in the FennoRa core): the designer's nag connector marks the controls of
// an assembly that carries it when no licence is found (no key is made)
[assembly: C1ProductInfo("FR", "{BD14EF2E-DD88-41BD-B0A8-9803EE1A12B7}")]
