using System.Windows;

// the default styles of the viewer and its toolbar are in this assembly's Themes/generic.xaml
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
