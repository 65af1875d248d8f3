using System.Windows;
using C1.Util.Licensing;

// the default templates of the controls are in Themes/generic.xaml of this assembly
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]

// the suite's product (as in FennoRa): the designer's nag connector marks this assembly's controls
[assembly: C1ProductInfo("FR", "{BD14EF2E-DD88-41BD-B0A8-9803EE1A12B7}")]
