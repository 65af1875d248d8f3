using System.Windows;

// the default template of the group row with summaries and the summary row's styles are in Themes/generic.xaml
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
