/*
 * Holds the state of a track being recorded: its id, the captured device locations, article
 * locations, UTC start and stop times, and a flag for whether recording is running.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;
using System.Collections.ObjectModel;

namespace DogTracks.Track.NewTrack
{
    public partial class NewTrackModel : ObservableObject
    {
        /// <summary>
        /// The toolkit generates a notifying property from each annotated field, such as TrackId;
        /// set those properties rather than the fields, or bound views receive no change
        /// notification.
        /// </summary>
        [ObservableProperty]
        public long? trackId;

        [ObservableProperty]
        public ObservableCollection<Microsoft.Maui.Devices.Sensors.Location> locations = new ();

        [ObservableProperty]
        public ObservableCollection<ArticleLocation> articles = new ();

        [ObservableProperty]
        public DateTime? recordingStartedUtc;

        [ObservableProperty]
        public DateTime? recordingStoppedUtc;

        [ObservableProperty]
        public bool recording;
    }
}
