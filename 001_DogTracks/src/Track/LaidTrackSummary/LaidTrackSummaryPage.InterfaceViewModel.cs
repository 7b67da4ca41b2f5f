/*
 * Builds the summary page and makes the injected view model both the page's binding source and its
 * stored field.
 */
using DogTracksApp.Common.TestInstrumentation.Interface;
using DogTracksApp.Common.Utterance.Interface;
using DogTracksApp.Helpers;
using DogTracksApp.Properties;
using DogTracksApp.Track.LaidTrackSummary.Interface;
using BrilaTix.Track.BusinessEntities;
using BrilaTix.Track.Utilities.Interface;

namespace DogTracks.Track.LaidTrackSummary;

public partial class LaidTrackSummaryPage : ContentPage
{
  /// <summary>
  /// The constructor always assigns this field, so default! only suppresses the nullable warning.
  /// </summary>
  private ILaidTrackSummaryViewModel _vm = default!;

  public LaidTrackSummaryPage(ILaidTrackSummaryViewModel viewModel,
                              IUtterance utterance)
  {
    InitializeComponent();

    // One chained assignment gives the field and the page's binding context the same instance.
    BindingContext = _vm = viewModel;
  }
}
