using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DogTracks.Track.LaidTrackSummary;

public partial class LaidTrackSummaryPage : ContentPage
{
	private sealed partial class ArticleLocationTemplate
	{
		internal object LoadDataTemplate()
		{
			ColumnDefinition columnDefinition = new ColumnDefinition();
			ColumnDefinition columnDefinition2 = new ColumnDefinition();
			ColumnDefinition columnDefinition3 = new ColumnDefinition();
			ColumnDefinition columnDefinition4 = new ColumnDefinition();
			RowDefinition rowDefinition = new RowDefinition();
			Image image = new Image();
			Image image2 = new Image();
			Label label = new Label();
			Label label2 = new Label();
			Image image3 = new Image();
			Grid grid = new Grid();
			ViewCell viewCell = new ViewCell();

			grid.SetAppThemeColor(VisualElement.BackgroundColorProperty, Color.FromArgb("#FFF"), Color.FromArgb("#000"));
			columnDefinition.SetValue(ColumnDefinition.WidthProperty, GridLength.Auto);
			grid.ColumnDefinitions.Add(columnDefinition);
			columnDefinition2.SetValue(ColumnDefinition.WidthProperty, GridLength.Star);
			grid.ColumnDefinitions.Add(columnDefinition2);
			columnDefinition3.SetValue(ColumnDefinition.WidthProperty, GridLength.Star);
			grid.ColumnDefinitions.Add(columnDefinition3);
			columnDefinition4.SetValue(ColumnDefinition.WidthProperty, GridLength.Auto);
			grid.ColumnDefinitions.Add(columnDefinition4);
			rowDefinition.SetValue(RowDefinition.HeightProperty, GridLength.Star);
			grid.RowDefinitions.Add(rowDefinition);

			image.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFound"));
			image.SetAppTheme<ImageSource>(Image.SourceProperty, "ic_flag_found_light.png", "ic_flag_found_dark.png");
			image.SetValue(VisualElement.HeightRequestProperty, 12.0);
			image.SetValue(Grid.ColumnProperty, 0);
			image.SetValue(Grid.RowProperty, 0);
			grid.Children.Add(image);

			image2.SetBinding(VisualElement.IsVisibleProperty, new Binding("IsFound", converter: GetConverter("InvertedBoolConverter")));
			image2.SetAppTheme<ImageSource>(Image.SourceProperty, "ic_flag_notfound_light.png", "ic_flag_notfound_dark.png");
			image2.SetValue(VisualElement.HeightRequestProperty, 12.0);
			image2.SetValue(Grid.ColumnProperty, 0);
			image2.SetValue(Grid.RowProperty, 0);
			grid.Children.Add(image2);

			label.SetValue(Grid.ColumnProperty, 1);
			label.SetValue(Grid.RowProperty, 0);
			label.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
			label.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
			label.SetBinding(Label.TextProperty, new Binding("DistanceFromPrevArticle", converter: GetConverter("ToFormatLengthConverter"), stringFormat: "+{0}"));
			grid.Children.Add(label);

			label2.SetValue(Grid.ColumnProperty, 2);
			label2.SetValue(Grid.RowProperty, 0);
			label2.SetValue(View.VerticalOptionsProperty, LayoutOptions.Center);
			label2.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
			label2.SetBinding(Label.TextProperty, new Binding("DistanceFromStart", converter: GetConverter("ToFormatLengthConverter"), stringFormat: "{0}"));
			grid.Children.Add(label2);

			image3.SetAppTheme<ImageSource>(Image.SourceProperty, "ic_arrow_right_light.png", "ic_arrow_right_dark.png");
			image3.SetValue(View.MarginProperty, new Thickness(12.0, 0.0, 0.0, 0.0));
			image3.SetValue(VisualElement.HeightRequestProperty, 12.0);
			image3.SetValue(View.HorizontalOptionsProperty, LayoutOptions.End);
			image3.SetValue(Grid.ColumnProperty, 3);
			image3.SetValue(Grid.RowProperty, 0);
			grid.Children.Add(image3);

			viewCell.View = grid;
			return viewCell;
		}

		private static IValueConverter GetConverter(string key)
		{
			if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out object value))
			{
				return value as IValueConverter;
			}
			return null;
		}
	}
}
