using CommunityToolkit.Maui.Alerts;
using DogTracks.Impl;
using BrilaTix.CompletedTracking;
using BrilaTix.Config.UserSettings;
using BrilaTix.Data;
using BrilaTix.DogTracksComms;
using BrilaTix.Logging;
using BrilaTix.LaidTracking;
using BrilaTix.Messaging;
using BrilaTix.MainApp;
using BrilaTix.Utilities;
using Newtonsoft.Json;
using BrilaTix.Awards;
using BrilaTix.FoundTracking;
using BrilaTix.Events;
using CommunityToolkit.Mvvm.Input;
using BrilaTix.Weather;
using System.Timers;
using Newtonsoft.Json.Linq;
using DogTracks.Track.FindClosest;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DogTracks.Track.LaidTrackSummary;

public partial class DogSummaryModel : ObservableObject
{   
    public long? Id;
    [ObservableProperty]
    public string name;
}
