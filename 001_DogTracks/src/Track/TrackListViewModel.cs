/*
 * Holds one track's data for display as observable properties, and works out the map region to
 * show for it. The CommunityToolkit generators turn each marked field into a public property that
 * raises change notifications, and the marked method into a command. The map region is read from
 * the generated IsBlindTrack, PersonTrack and DogTrack properties.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using DogTracks.Controls;
using BrilaTix.Enums;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices.Sensors;
using Microsoft.Maui.Maps;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DogTracks.Track
{
    public partial class TrackListViewModel : ObservableObject
    {
        /// <summary>
        /// Code reads these through their generated PascalCase properties, such as IsBlindTrack,
        /// not through the fields.
        /// </summary>
        [ObservableProperty] public long? trackId;
        [ObservableProperty] public long? webTrackId;
        [ObservableProperty] public bool isBlindTrack;
        [ObservableProperty] public bool showAsBlindTrack;
        [ObservableProperty] public string trackName;
        [ObservableProperty] public string personName;
        [ObservableProperty] public string ownerId;
        [ObservableProperty] public string imageUrl;
        [ObservableProperty] public string dogName;
        [ObservableProperty] public int nofArticles;
        [ObservableProperty] public int nofArticlesFound;

        [ObservableProperty] public DateTime? dogStartDateTime;
        [ObservableProperty] public DateTime? personStartDateTime;
        [ObservableProperty] public DateTime? webCreatedUtc;
        [ObservableProperty] public DateTime? createdUtc;
        [ObservableProperty] public TimeSpan? layTime;
        [ObservableProperty] public double distancePerson;
        [ObservableProperty] public double distanceDog;
        [ObservableProperty] public int personDuration;
        [ObservableProperty] public int dogDuration;
        [ObservableProperty] public Location firstLocation;
        [ObservableProperty] public bool iLike;
        [ObservableProperty] public int commentsCount;
        [ObservableProperty] public int likesCount;
        [ObservableProperty] public eTrackState state;

        /// <summary>
        /// PersonTrack and DogTrack must be non-null before CenterMapSpan is read, because LINQ's
        /// Concat and FirstOrDefault throw on a null source.
        /// </summary>
        [ObservableProperty] public ObservableCollection<ArticleLocation> articles;
        [ObservableProperty] public ObservableCollection<Location> personTrack;
        [ObservableProperty] public ObservableCollection<Location> dogTrack;
        [ObservableProperty]public bool showFullWarningMsg;
        [ObservableProperty]public MapType mapType;
        
        /// <summary>
        /// The generator exposes this as ToggleWarningMsgCommand for binding.
        /// </summary>
        [RelayCommand]
        public void ToggleWarningMsg(TrackListViewModel selectedTrack)
        {
            // Run on UI thread to prevent error ("must create Dependency Object on UI thread)
            MainThread.BeginInvokeOnMainThread(() =>
            {
                // Each call flips the flag, so two calls bring back the starting value.
                ShowFullWarningMsg = !ShowFullWarningMsg;
            });
        }

        /// <summary>
        /// Recomputed on every read, so it reflects the current contents of the track collections.
        /// </summary>
        public MapSpan CenterMapSpan
        {
            get
            {
                // A non-blind track fits every point, for example 3 person points and 4 dog points
                // give a 7-point list. A blind track centres on the first person point with a 100
                // m span, and passes null when PersonTrack is empty.
                return !IsBlindTrack
                    ? MapHelper.CreateMapSpan(PersonTrack.Concat(DogTrack).ToList())
                    : MapHelper.CreateMapSpan(PersonTrack.FirstOrDefault(), Distance.FromMeters(100));

            }
        }
    }
}
