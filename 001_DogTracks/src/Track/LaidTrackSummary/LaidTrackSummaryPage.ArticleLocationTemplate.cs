/*
 * Builds in code the list row for one article location: a ViewCell holding a one-row, four-column
 * Grid with a found or not-found flag, the distance from the previous article, the distance from
 * the start and a trailing arrow. The controls bind by property name to IsFound,
 * DistanceFromPrevArticle and DistanceFromStart on whatever binding context the cell receives.
 * Their value converters are looked up from application resources through GetConverter. Each call
 * to LoadDataTemplate creates new controls, so cells share none.
 */
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DogTracks.Track.LaidTrackSummary;

public partial class LaidTrackSummaryPage : ContentPage
{
	private sealed partial class ArticleLocationTemplate
	{
		/// <summary>
		/// The result is the ViewCell typed as object.
		/// </summary>
		internal object LoadDataTemplate()
		{
			ColumnDefinition flagColumn = new ColumnDefinition();
			ColumnDefinition distanceFromPrevColumn = new ColumnDefinition();
			ColumnDefinition distanceFromStartColumn = new ColumnDefinition();
			ColumnDefinition arrowColumn = new ColumnDefinition();
			RowDefinition rowDefinition = new RowDefinition();
			Image foundFlagImage = new Image();
			Image notFoundFlagImage = new Image();
			Label distanceFromPrevLabel = new Label();
			Label distanceFromStartLabel = new Label();
			Image arrowImage = new Image();
			Grid grid = new Grid();
			ViewCell viewCell = new ViewCell();

			// The first color applies in the light theme and the second in the dark theme.
			grid.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromArgb("#FFF"), Color.FromArgb("#000"));
			// Columns 0 and 3 size to their images, while columns 1 and 2 split the remaining
			// width equally between the two distance labels.
			flagColumn.SetValue(ColumnDefinition.WidthProperty, GridLength.Auto);
			grid.ColumnDefinitions.Add(flagColumn);
			distanceFromPrevColumn.SetValue(ColumnDefinition.WidthProperty, GridLength.Star);
			grid.ColumnDefinitions.Add(distanceFromPrevColumn);
			distanceFromStartColumn.SetValue(ColumnDefinition.WidthProperty, GridLength.Star);
			grid.ColumnDefinitions.Add(distanceFromStartColumn);
			arrowColumn.SetValue(ColumnDefinition.WidthProperty, GridLength.Auto);
			grid.ColumnDefinitions.Add(arrowColumn);
			rowDefinition.SetValue(RowDefinition.HeightProperty, GridLength.Star);
			grid.RowDefinitions.Add(rowDefinition);

			foundFlagImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFound"));
			foundFlagImage.SetAppTheme<ImageSource>(Image.SourceProperty, "ic_flag_found_light.png", "ic_flag_found_dark.png");
			foundFlagImage.SetValue(VisualElement.HeightRequestProperty, 12.0);
			foundFlagImage.SetValue(Grid.ColumnProperty, 0);
			foundFlagImage.SetValue(Grid.RowProperty, 0);
			grid.Children.Add(foundFlagImage);

			// Both flags sit in the same cell, and the inverted binding is what lets only one show
			// for a given IsFound value.
			notFoundFlagImage.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFound", converter: GetConverter("InvertedBoolConverter")));
			notFoundFlagImage.SetAppTheme<ImageSource>(Image.SourceProperty, "ic_flag_notfound_light.png", "ic_flag_notfound_dark.png");
			notFoundFlagImage.SetValue(VisualElement.HeightRequestProperty, 12.0);
			notFoundFlagImage.SetValue(Grid.ColumnProperty, 0);
			notFoundFlagImage.SetValue(Grid.RowProperty, 0);
			grid.Children.Add(notFoundFlagImage);

			distanceFromPrevLabel.SetValue(Grid.ColumnProperty, 1);
			distanceFromPrevLabel.SetValue(Grid.RowProperty, 0);
			distanceFromPrevLabel.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
			distanceFromPrevLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
			// The string format is applied to the converter's output, so a converted value of "25
			// m" displays as "+25 m".
			distanceFromPrevLabel.SetBinding(Label.TextProperty, new Binding("DistanceFromPrevArticle", converter: GetConverter("ToFormatLengthConverter"), stringFormat: "+{0}"));
			grid.Children.Add(distanceFromPrevLabel);

			distanceFromStartLabel.SetValue(Grid.ColumnProperty, 2);
			distanceFromStartLabel.SetValue(Grid.RowProperty, 0);
			distanceFromStartLabel.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
			distanceFromStartLabel.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
			distanceFromStartLabel.SetBinding(Label.TextProperty, new Binding("DistanceFromStart", converter: GetConverter("ToFormatLengthConverter"), stringFormat: "{0}"));
			grid.Children.Add(distanceFromStartLabel);

			arrowImage.SetAppTheme<ImageSource>(Image.SourceProperty, "ic_arrow_right_light.png", "ic_arrow_right_dark.png");
			// The 12-unit left margin keeps the arrow from touching the start-distance label.
			arrowImage.SetValue(View.MarginProperty, new Thickness(12.0, 0.0, 0.0, 0.0));
			arrowImage.SetValue(VisualElement.HeightRequestProperty, 12.0);
			arrowImage.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
			arrowImage.SetValue(Grid.ColumnProperty, 3);
			arrowImage.SetValue(Grid.RowProperty, 0);
			grid.Children.Add(arrowImage);

			viewCell.View = grid;
			return viewCell;
		}

		private static IValueConverter GetConverter(string key)
		{
			// Null results when there is no current Application, when the key is absent, or when
			// the resource is not an IValueConverter. The binding then passes the raw value
			// through unconverted.
			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object value))
			{
				return value as IValueConverter;
			}
			return null;
		}
	}
}
