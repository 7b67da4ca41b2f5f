/*
 * A reusable view that exposes a Track bindable property, so a parent can bind a
 * TrackListViewModel one-way into the layout loaded from XAML.
 */
using Microsoft.Maui.Controls;

namespace DogTracks.Controls
{
    public partial class TrackLaidControl : ContentView
    {
        /// <summary>
        /// The view starts with no track, because the default value is null, until a binding
        /// supplies one.
        /// </summary>
        public static BindableProperty TrackProperty = BindableProperty.Create(
            "Track",
            typeof(DogTracks.Track.TrackListViewModel),
            typeof(TrackLaidControl),
            null,
            BindingMode.OneWay);

        public DogTracks.Track.TrackListViewModel Track
        {
            get => (DogTracks.Track.TrackListViewModel)GetValue(TrackProperty);
            set => SetValue(TrackProperty, value);
        }

        public TrackLaidControl()
        {
            InitializeComponent();
        }
    }
}
