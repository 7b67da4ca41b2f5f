/*
 * Code-behind for a summary page whose only logic is building its XAML-declared user interface
 * when constructed.
 */
using DogTracks.Controls;
using DogTracks.Converters;
using BrilaTix.Enums;
using DogTracks.Resources.Localization;

namespace DogTracks.Track.LaidTrackSummary;

public partial class LaidTrackSummaryPage : ContentPage
{
    #region -   Life Cycle   -

    public LaidTrackSummaryPage()
    {
        // Builds the controls declared in the page's XAML, so it must run before any code uses
        // them.
        InitializeComponent();
    }

    #endregion
}
