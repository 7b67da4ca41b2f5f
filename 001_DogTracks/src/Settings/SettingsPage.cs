/*
 * Settings screen whose view model arrives through its constructor.
 */
using DogTracks.Settings;

namespace DogTracks.Settings;

public partial class SettingsPage : ContentPage
{
    public SettingsPage(SettingsViewModel settingsViewModel)
    {
        InitializeComponent();
        // XAML bindings on this page resolve against the supplied view model.
        BindingContext = settingsViewModel;
    }
}
