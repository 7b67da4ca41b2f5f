using CommunityToolkit.Maui.Alerts;
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using DogTracks.Track.LaidTrack.Article;
using Plugin.Firebase.Analytics;
using Plugin.Firebase.Shared;

namespace DogTracks.Track.LaidTrack;

public partial class LaidTrackPage : ContentPage
{

    public LaidTrackPage()
    {
        InitializeComponent();
        BindingContext = viewModel;
        MyMenuFlyoutItem.SetBinding(MenuItem.CommandProperty, nameof(LaidTrackViewModel.ExportAsGpxCommand));
        MyMenuFlyoutItem1.SetBinding(MenuItem.CommandProperty, nameof(LaidTrackViewModel.EditTrackCommand));
        MyMenuFlyoutItem2.SetBinding(MenuItem.CommandProperty, nameof(LaidTrackViewModel.DeleteTrackCommand));
        HideBottomSheetButton.SetBinding(Button.CommandProperty, nameof(LaidTrackViewModel.HideBottomSheetCommand));
        BottomSheet.SetBinding(VisualElement.IsVisibleProperty, nameof(LaidTrackViewModel.ShowArticleBottomSheetBool));
        ArticleDistanceFromStartLabel.SetBinding(Label.TextProperty, nameof(LaidTrackViewModel.ArticleDistanceFromStart));
        ArticleDistanceFromPreviousArticleLabel.SetBinding(Label.TextProperty, nameof(LaidTrackViewModel.ArticleDistanceFromPreviousArticle));
        SetArticleAsFoundButton.SetBinding(VisualElement.IsVisibleProperty,
            nameof(LaidTrackViewModel.SelectedArticleIsFound),
            converter: new BoolInverseConverter());
        SetArticleAsFoundButton.SetBinding(Button.CommandProperty, nameof(LaidTrackViewModel.SetArticleAsFoundCommand));
        SetArticleAsNotFoundButton.SetBinding(VisualElement.IsVisibleProperty, nameof(LaidTrackViewModel.SelectedArticleIsFound));
        SetArticleAsNotFoundButton.SetBinding(Button.CommandProperty, nameof(LaidTrackViewModel.SetArticleAsNotFoundCommand));
        DeleteArticleButton.SetBinding(Button.CommandProperty, nameof(LaidTrackViewModel.DeleteArticleCommand));
        HideArticleBottomSheetButton.SetBinding(Button.CommandProperty, nameof(LaidTrackViewModel.HideArticleBottomSheetCommand));
    }
}
