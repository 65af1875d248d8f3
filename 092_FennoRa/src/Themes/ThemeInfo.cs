using System.Windows;

// WPF looks up a control's default style (DefaultStyleKey) in Themes/generic.xaml of this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
