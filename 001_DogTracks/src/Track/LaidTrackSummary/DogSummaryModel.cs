/*
 * Pairs an optional dog Id with a name whose generated property notifies bound views of changes.
 */
using CommunityToolkit.Maui.Alerts;
using Newtonsoft.Json;
using CommunityToolkit.Mvvm.Input;
using System.Timers;
using Newtonsoft.Json.Linq;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DogTracks.Track.LaidTrackSummary;

public partial class DogSummaryModel : ObservableObject
{   
    public long? Id;
    /// <summary>
    /// Assign through the generated Name property, because writing this field directly raises no
    /// change notification.
    /// </summary>
    [ObservableProperty]
    public string name;
}
