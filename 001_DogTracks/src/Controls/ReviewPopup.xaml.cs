/*
 * Runs a two-step review prompt where yes swaps in a second question, agreeing requests an in-app
 * rating and stores 2 in ShownReviewCounter, and every other button just closes.
 */
using CommunityToolkit.Maui.Views;
using BrilaTix.Helpers;
using Plugin.Maui.AppRating;

namespace DogTracks.Controls;

public partial class ReviewPopup : Popup
{
	private readonly IAppRating _appRating;

	public ReviewPopup(IAppRating appRating)
	{
		_appRating = appRating;
        InitializeComponent();
    }

    private void NotYetButton_Clicked(object sender, EventArgs e)
    {
        Close();
    }

    private async void YesButton_Clicked(object sender, EventArgs e)
    {
        DoYouLike.IsVisible = false;
        Question.IsVisible = true;
    }

    private async void NoButton_Clicked(object sender, EventArgs e)
    {
        Close();
    }

    private async void SureButton_Clicked(object sender, EventArgs e)
    {
        await _appRating.PerformInAppRateAsync(false);
        // Only this path writes the counter, so closing through the other buttons leaves it
        // unchanged.
        SettingsHelper.ShownReviewCounter = 2;
        Close();
    }
}
