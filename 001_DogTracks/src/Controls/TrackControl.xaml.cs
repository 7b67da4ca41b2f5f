/*
 * A MAUI content view whose XAML layout binds to two bindable properties: a track view model and a
 * flag that defaults to true.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;
using CommunityToolkit.Maui.Converters;
using CommunityToolkit.Maui.Markup;

namespace DogTracks.Controls;

public partial class TrackControl : ContentView
{
    /// <summary>
    /// Defaults to null and binds two-way, so a parent binding both supplies the view model and
    /// receives values set here.
    /// </summary>
    public static BindableProperty TrackProperty = BindableProperty.Create(nameof(Track), typeof(DogTracks.Track.TrackListViewModel), typeof(TrackControl), null, BindingMode.TwoWay);
    public DogTracks.Track.TrackListViewModel Track
    {
        get { return (DogTracks.Track.TrackListViewModel)GetValue(TrackProperty); }
        set { SetValue(TrackProperty, value); }
    }

    public static BindableProperty DisplaySocialContentProperty = BindableProperty.Create(nameof(DisplaySocialContent), typeof(bool), typeof(TrackControl), true, BindingMode.TwoWay);
    public bool DisplaySocialContent
    {
        get { return (bool)GetValue(DisplaySocialContentProperty); }
        set { SetValue(DisplaySocialContentProperty, value); }
    }

    public TrackControl()
	{
		// Builds the view from its XAML markup.
		InitializeComponent();
	}
}
