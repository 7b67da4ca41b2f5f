/*
 * Builds the row template for the completed-track page's article locations: each row shows a found
 * checkbox, a check mark visible only when found, and two distances.
 */
namespace DogTracks.Track.CompletedTrack;

public partial class CompletedTrackPage : ContentPage
{
    private static DataTemplate CreateArticleLocationTemplate()
    {
        // The factory runs once per generated row, so each row gets its own controls bound to that
        // item.
        return new DataTemplate(() =>
        {
            var foundCheckBox = new CheckBox { VerticalOptions = LayoutOptions.Center };
            // Two-way binding writes a tick back to IsFound, which also toggles the check mark.
            foundCheckBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("IsFound", BindingMode.TwoWay));

            var foundLabel = new Label { Text = "✓", VerticalOptions = LayoutOptions.Center };
            foundLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFound"));

            var distanceFromPrevLabel = new Label { VerticalOptions = LayoutOptions.Center };
            // F0 rounds to whole metres, so 12.6 shows as "13 m".
            distanceFromPrevLabel.SetBinding(Label.TextProperty, new Binding("DistanceFromPrevArticle", stringFormat: "{0:F0} m"));

            var distanceFromStartLabel = new Label { VerticalOptions = LayoutOptions.Center };
            distanceFromStartLabel.SetBinding(Label.TextProperty, new Binding("DistanceFromStart", stringFormat: "{0:F0} m"));

            return new HorizontalStackLayout
            {
                Spacing = 8,
                Children =
                {
                    foundCheckBox,
                    foundLabel,
                    distanceFromPrevLabel,
                    distanceFromStartLabel,
                },
            };
        });
    }
}
