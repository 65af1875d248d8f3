using System.Windows;

// the default templates of the controls are in Themes/generic.xaml of this assembly
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
