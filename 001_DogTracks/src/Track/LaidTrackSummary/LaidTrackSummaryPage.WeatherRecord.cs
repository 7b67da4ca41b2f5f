/*
 * Declares, inside the laid-track summary page, a private record that pairs an optional weather
 * image with an optional key.
 */
using BrilaTix.Data;
using BrilaTix.LaidTracking;
using BrilaTix.Logging;
using BrilaTix.MainApp;
using BrilaTix.Utilities;
using BrilaTix.CompletedTracking;
using BrilaTix.Awards;
using BrilaTix.Messaging;
using BrilaTix.Weather;
using System.Timers;
using Newtonsoft.Json.Linq;
using DogTracks.Track.FindClosest;

namespace DogTracks.Track.LaidTrackSummary;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class LaidTrackSummaryPage
{
    /// <summary>
    /// Omitted arguments default to null, and equality compares both members by value.
    /// </summary>
    private sealed record Weather(ImageSource? ImageSource = null, string? Key = null);
}
