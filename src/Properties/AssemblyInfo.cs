using System.Windows;

// Default styles (SliderLevel, NahimicSettingsResetButton) are in Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
