#pragma warning disable
using CommunityToolkit.Maui.Behaviors;
using CommunityToolkit.Maui.Converters;
using DogTracks.Controls;
using DogTracks.Converters;
using DogTracks.Resources.Localization;
using Microsoft.Maui;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DogTracks.Track.LaidTrack
{
    public partial class LaidTrackPage : ContentPage
    {
        [System.CodeDom.Compiler.GeneratedCode("Microsoft.Maui.Controls.SourceGen", "1.0.0.0")]
        private void InitializeComponent()
        {
            object AppResource(string key) => Application.Current.Resources[key];

            var resources = new ResourceDictionary();
            Resources = resources;
            var invertedBoolConverter = new CommunityToolkit.Maui.Converters.InvertedBoolConverter();
            resources.Add("InvertedBoolConverter", invertedBoolConverter);
            resources.Add("IsNotNullConverter", new IsNotNullConverter());
            resources.Add("VariableMultiValueConverter", new VariableMultiValueConverter { ConditionType = MultiBindingCondition.All });
            var toFormatLengthConverter = new ToFormatLengthConverter();
            resources.Add("ToFormatLengthConverter", toFormatLengthConverter);

            SetBinding(Page.TitleProperty, new Binding("LaidTrackModel.TrackName"));
            Shell.SetTabBarIsVisible(this, false);

            var startupBehavior = new EventToCommandBehavior { EventName = "Appearing" };
            startupBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("StartupCommand"));
            Behaviors.Add(startupBehavior);

            var moreToolbarItem = new ToolbarItem
            {
                Priority = 1,
                Order = ToolbarItemOrder.Primary,
                IconImageSource = ImageSource.FromFile("ic_more_dark.png"),
            };
            moreToolbarItem.SetBinding(MenuItem.CommandProperty, new Binding("ShowBottomSheetCommand"));
            ToolbarItems.Add(moreToolbarItem);

            var rootGrid = new Grid();

            var activityIndicator = new ActivityIndicator
            {
                Color = (Color)AppResource("DT_DarkGreen"),
                HeightRequest = 50,
                ZIndex = 9999,
            };
            activityIndicator.SetBinding(ActivityIndicator.IsRunningProperty, new Binding("Loading"));
            rootGrid.Children.Add(activityIndicator);

            var mainGrid = new Grid();
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            mainGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var headerGrid = new Grid
            {
                Padding = new Thickness(5, 0, 5, 5),
                VerticalOptions = LayoutOptions.Start,
            };
            Grid.SetRow(headerGrid, 0);
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            headerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });

            var distanceCaptionLabel = new Label
            {
                Style = (Style)AppResource("TrackHeaderCaptionLabel"),
                Text = AppRes.Track_LaidTrack_DistanceLabel,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            Grid.SetColumn(distanceCaptionLabel, 0);
            Grid.SetRow(distanceCaptionLabel, 0);
            headerGrid.Children.Add(distanceCaptionLabel);

            var timeCaptionLabel = new Label
            {
                Style = (Style)AppResource("TrackHeaderCaptionLabel"),
                Text = AppRes.Track_LaidTrack_TimeLabel,
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            Grid.SetColumn(timeCaptionLabel, 1);
            Grid.SetRow(timeCaptionLabel, 0);
            headerGrid.Children.Add(timeCaptionLabel);

            var distanceLayout = new HorizontalStackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            Grid.SetColumn(distanceLayout, 0);
            Grid.SetRow(distanceLayout, 1);

            var distanceDogLabel = new Label { Style = (Style)AppResource("TrackHeaderValueLabel") };
            distanceDogLabel.SetBinding(Label.TextProperty, new Binding("DistanceDog", converter: toFormatLengthConverter));
            distanceLayout.Children.Add(distanceDogLabel);

            var distancePersonLabel = new Label { Style = (Style)AppResource("TrackHeaderValueLabel") };
            distancePersonLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("LaidTrackModel.IsBlindTrack", converter: invertedBoolConverter));
            distancePersonLabel.SetBinding(Label.TextProperty, new Binding("DistancePerson", converter: toFormatLengthConverter, stringFormat: " ({0})"));
            distanceLayout.Children.Add(distancePersonLabel);

            var distanceUnknownLabel = new Label
            {
                Text = " (?)",
                Style = (Style)AppResource("TrackHeaderValueLabel"),
            };
            distanceUnknownLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("LaidTrackModel.IsBlindTrack"));
            distanceLayout.Children.Add(distanceUnknownLabel);
            headerGrid.Children.Add(distanceLayout);

            var durationLayout = new HorizontalStackLayout
            {
                HorizontalOptions = LayoutOptions.Center,
                VerticalOptions = LayoutOptions.Center,
            };
            Grid.SetColumn(durationLayout, 1);
            Grid.SetRow(durationLayout, 1);

            var durationDogLabel = new Label { Style = (Style)AppResource("TrackHeaderValueLabel") };
            durationDogLabel.SetBinding(Label.TextProperty, new Binding("DurationDog"));
            durationLayout.Children.Add(durationDogLabel);

            var durationPersonLabel = new Label { Style = (Style)AppResource("TrackHeaderValueLabel") };
            durationPersonLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("LaidTrackModel.IsBlindTrack", converter: invertedBoolConverter));
            durationPersonLabel.SetBinding(Label.TextProperty, new Binding("DurationPerson", stringFormat: " ({0})"));
            durationLayout.Children.Add(durationPersonLabel);

            var durationUnknownLabel = new Label
            {
                Style = (Style)AppResource("TrackHeaderValueLabel"),
                Text = " (?)",
            };
            durationUnknownLabel.SetBinding(VisualElement.IsVisibleProperty, new Binding("LaidTrackModel.IsBlindTrack"));
            durationLayout.Children.Add(durationUnknownLabel);
            headerGrid.Children.Add(durationLayout);

            mainGrid.Children.Add(headerGrid);

            var map = new CustomMap();
            Grid.SetRow(map, 1);
            map.SetBinding(Microsoft.Maui.Controls.Maps.Map.IsShowingUserProperty, new Binding("IsShowingUser"));
            map.SetBinding(CustomMap.ShowAsBlindTrackProperty, new Binding("LaidTrackModel.IsBlindTrack"));
            map.SetBinding(Microsoft.Maui.Controls.Maps.Map.MapTypeProperty, new Binding("MapType"));
            map.SetBinding(CustomMap.CenterRegionProperty, new Binding("CurrentLocation"));
            map.SetBinding(CustomMap.ZoomToMeCounterProperty, new Binding("ZoomToMeCounter"));
            map.SetBinding(CustomMap.ZoomToExtentCounterProperty, new Binding("ZoomToExtentCounter"));
            map.SetBinding(CustomMap.HasManuallyPannedProperty, new Binding("HasManuallyPanned"));
            map.SetBinding(CustomMap.PersonTrackProperty, new Binding("LaidTrackModel.LocationsPerson"));
            map.SetBinding(CustomMap.DogTrackProperty, new Binding("LaidTrackModel.LocationsDog"));
            map.SetBinding(CustomMap.ArticlesProperty, new Binding("LaidTrackModel.Articles"));
            map.SetBinding(CustomMap.SelectedArticleCommandProperty, new Binding("SelectedArticleCommand"));
            map.SetBinding(CustomMap.SelectedArticleCommandParameterProperty, new Binding("SelectedArticle", BindingMode.OneWayToSource));
            mainGrid.Children.Add(map);

            var gpsAccuracyControl = new GpsAccuracyControl
            {
                ZIndex = 2,
                Margin = new Thickness(5),
                VerticalOptions = LayoutOptions.Start,
                HorizontalOptions = LayoutOptions.Start,
            };
            Grid.SetRow(gpsAccuracyControl, 1);
            gpsAccuracyControl.SetBinding(GpsAccuracyControl.GpsAccuracyProperty, new Binding("GpsAccuracy"));
            mainGrid.Children.Add(gpsAccuracyControl);

            var footerGrid = new Grid { VerticalOptions = LayoutOptions.EndAndExpand };
            Grid.SetRow(footerGrid, 2);
            for (int i = 0; i < 5; i++)
            {
                footerGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            }
            footerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Star });
            footerGrid.RowDefinitions.Add(new RowDefinition { Height = GridLength.Auto });

            var locateMeButton = new Button
            {
                Style = (Style)AppResource("TrackFooterTabCaption"),
                Text = AppRes.Track_LaidTrack_LocateMeButton,
            };
            Grid.SetColumn(locateMeButton, 0);
            Grid.SetRow(locateMeButton, 1);
            locateMeButton.SetBinding(Button.CommandProperty, new Binding("LocateMeCommand"));
            footerGrid.Children.Add(locateMeButton);

            var locateMeImageButton = new ImageButton
            {
                Margin = new Thickness(0, 10, 0, 0),
                HeightRequest = 24,
            };
            Grid.SetColumn(locateMeImageButton, 0);
            Grid.SetRow(locateMeImageButton, 0);
            locateMeImageButton.SetBinding(ImageButton.CommandProperty, new Binding("LocateMeCommand"));
            locateMeImageButton.SetAppTheme<ImageSource>(ImageButton.SourceProperty, "ic_locate_me_light.png", "ic_locate_me_dark.png");
            footerGrid.Children.Add(locateMeImageButton);

            var extentButton = new Button
            {
                Style = (Style)AppResource("TrackFooterTabCaption"),
                Text = AppRes.Track_LaidTrack_ExtentButton,
            };
            Grid.SetColumn(extentButton, 1);
            Grid.SetRow(extentButton, 1);
            extentButton.SetBinding(Button.CommandProperty, new Binding("ZoomToExtentCommand"));
            footerGrid.Children.Add(extentButton);

            var extentImageButton = new ImageButton
            {
                Margin = new Thickness(0, 10, 0, 0),
                HeightRequest = 24,
            };
            Grid.SetColumn(extentImageButton, 1);
            Grid.SetRow(extentImageButton, 0);
            extentImageButton.SetBinding(ImageButton.CommandProperty, new Binding("ZoomToExtentCommand"));
            extentImageButton.SetAppTheme<ImageSource>(ImageButton.SourceProperty, "ic_extent_light.png", "ic_extent_dark.png");
            footerGrid.Children.Add(extentImageButton);

            var recordButton = new ImageButton
            {
                BackgroundColor = Colors.DarkRed,
                CornerRadius = 30,
                HeightRequest = 60,
                WidthRequest = 60,
                Aspect = Aspect.AspectFit,
            };
            Grid.SetColumn(recordButton, 2);
            Grid.SetRowSpan(recordButton, 2);
            recordButton.SetBinding(ImageButton.CommandProperty, new Binding("RecordCommand"));
            recordButton.SetBinding(ImageButton.SourceProperty, new Binding("RecordButtonImageSource"));
            footerGrid.Children.Add(recordButton);

            var mapTypeButton = new Button
            {
                Style = (Style)AppResource("TrackFooterTabCaption"),
                Text = AppRes.Track_LaidTrack_MapTypeButton,
            };
            Grid.SetColumn(mapTypeButton, 3);
            Grid.SetRow(mapTypeButton, 1);
            mapTypeButton.SetBinding(Button.CommandProperty, new Binding("ToggleMapTypeCommand"));
            footerGrid.Children.Add(mapTypeButton);

            var mapTypeImageButton = new ImageButton
            {
                Margin = new Thickness(0, 10, 0, 0),
                HeightRequest = 24,
            };
            Grid.SetColumn(mapTypeImageButton, 3);
            Grid.SetRow(mapTypeImageButton, 0);
            mapTypeImageButton.SetBinding(ImageButton.CommandProperty, new Binding("ToggleMapTypeCommand"));
            mapTypeImageButton.SetAppTheme<ImageSource>(ImageButton.SourceProperty, "ic_maptype_light.png", "ic_maptype_dark.png");
            footerGrid.Children.Add(mapTypeImageButton);

            mainGrid.Children.Add(footerGrid);
            rootGrid.Children.Add(mainGrid);

            var confirmStopLayout = new StackLayout
            {
                Orientation = StackOrientation.Vertical,
                VerticalOptions = LayoutOptions.EndAndExpand,
            };
            confirmStopLayout.SetAppThemeColor(VisualElement.BackgroundColorProperty, Colors.White, Colors.Black);
            confirmStopLayout.SetBinding(VisualElement.IsVisibleProperty, new Binding("ShowConfirmStopRecording"));

            var doneTitleLabel = new Label
            {
                Text = AppRes.Track_LaidTrack_DoneTrackingTitleLabel,
                FontAttributes = FontAttributes.Bold,
                FontSize = Device.GetNamedSize(NamedSize.Title, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
                Margin = new Thickness(20),
            };
            confirmStopLayout.Children.Add(doneTitleLabel);

            var doneMessageLabel = new Label
            {
                Text = AppRes.Track_LaidTrack_DoneTrackingMessageLabel,
                FontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label)),
                HorizontalTextAlignment = TextAlignment.Center,
            };
            confirmStopLayout.Children.Add(doneMessageLabel);

            var confirmButtonsGrid = new Grid();
            confirmButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });
            confirmButtonsGrid.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Star });

            var continueButton = new Button
            {
                Text = AppRes.Track_LaidTrack_DoneTrackingNoButton,
                Padding = new Thickness(10),
                Margin = new Thickness(20),
                TextColor = Colors.White,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button)),
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = new Color(0.33333334f, 0.33333334f, 0.33333334f, 1f),
            };
            Grid.SetColumn(continueButton, 0);
            continueButton.SetBinding(Button.CommandProperty, new Binding("ContinueRecordingCommand"));
            confirmButtonsGrid.Children.Add(continueButton);

            var doneButton = new Button
            {
                Text = AppRes.Track_LaidTrack_DoneTrackingYesButton,
                Padding = new Thickness(10),
                Margin = new Thickness(20),
                TextColor = Colors.White,
                FontSize = Device.GetNamedSize(NamedSize.Large, typeof(Button)),
                FontAttributes = FontAttributes.Bold,
                BackgroundColor = Colors.Green,
            };
            Grid.SetColumn(doneButton, 1);
            doneButton.SetBinding(Button.CommandProperty, new Binding("DoneRecordingCommand"));
            confirmButtonsGrid.Children.Add(doneButton);

            confirmStopLayout.Children.Add(confirmButtonsGrid);
            rootGrid.Children.Add(confirmStopLayout);

            var trackOptionsSheet = new BottomSheet();
            trackOptionsSheet.SetValue(BottomSheet.HeaderTextProperty, AppRes.Track_LaidTrack_TrackOptionsTitle);
            trackOptionsSheet.SetAppTheme<string>(BottomSheet.ThemeProperty, "Light", "Dark");
            trackOptionsSheet.SetBinding(BottomSheet.ShowBottomSheetProperty, new Binding("ShowBottomSheetBool"));

            var trackOptionsGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Star)),
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto)),
            };

            var shareAsGpxButton = new Button
            {
                Margin = new Thickness(0, 10, 0, 10),
                Text = AppRes.Track_LaidTrack_TrackOptionShareAsGpxButton,
                FontAttributes = FontAttributes.Bold,
                MinimumWidthRequest = 300,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
            };
            Grid.SetRow(shareAsGpxButton, 0);
            shareAsGpxButton.SetBinding(Button.CommandProperty, new Binding("ExportAsGpxCommand"));
            trackOptionsGrid.Children.Add(shareAsGpxButton);

            var editTrackButton = new Button
            {
                Margin = new Thickness(0, 10, 0, 10),
                Text = AppRes.Track_LaidTrack_TrackOptionEditButton,
                MinimumWidthRequest = 300,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
            };
            Grid.SetRow(editTrackButton, 1);
            editTrackButton.SetBinding(Button.CommandProperty, new Binding("EditTrackCommand"));
            trackOptionsGrid.Children.Add(editTrackButton);

            var deleteTrackButton = new Button
            {
                Margin = new Thickness(0, 0, 0, 10),
                Text = AppRes.Track_LaidTrack_TrackOptionDeleteButton,
                TextColor = Colors.White,
                BackgroundColor = Colors.Red,
                FontAttributes = FontAttributes.Bold,
                MinimumWidthRequest = 300,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
            };
            Grid.SetRow(deleteTrackButton, 2);
            deleteTrackButton.SetBinding(Button.CommandProperty, new Binding("DeleteTrackCommand"));
            trackOptionsGrid.Children.Add(deleteTrackButton);

            var cancelTrackOptionsButton = new Button
            {
                Margin = new Thickness(0, 20, 0, 20),
                Text = AppRes.Core_CancelButton,
                FontAttributes = FontAttributes.Bold,
                MinimumWidthRequest = 300,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
            };
            Grid.SetRow(cancelTrackOptionsButton, 3);
            cancelTrackOptionsButton.SetBinding(Button.CommandProperty, new Binding("HideBottomSheetCommand"));
            trackOptionsGrid.Children.Add(cancelTrackOptionsButton);

            trackOptionsSheet.BottomSheetContent.Add(trackOptionsGrid);
            rootGrid.Children.Add(trackOptionsSheet);

            var articleOptionsSheet = new BottomSheet();
            articleOptionsSheet.SetValue(BottomSheet.HeaderTextProperty, AppRes.Track_LaidTrack_ArticleOptionsTitle);
            articleOptionsSheet.SetAppTheme<string>(BottomSheet.ThemeProperty, "Light", "Dark");
            articleOptionsSheet.SetBinding(BottomSheet.ShowBottomSheetProperty, new Binding("ShowArticleBottomSheetBool"));

            var articleOptionsGrid = new Grid
            {
                ColumnDefinitions = new ColumnDefinitionCollection(new ColumnDefinition(GridLength.Star)),
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto)),
            };

            var articleDistanceGrid = new Grid
            {
                HorizontalOptions = LayoutOptions.Center,
                ColumnDefinitions = new ColumnDefinitionCollection(
                    new ColumnDefinition(GridLength.Auto),
                    new ColumnDefinition(GridLength.Auto)),
                RowDefinitions = new RowDefinitionCollection(
                    new RowDefinition(GridLength.Auto),
                    new RowDefinition(GridLength.Auto)),
            };
            Grid.SetRow(articleDistanceGrid, 1);

            var fromStartValueLabel = new Label
            {
                Margin = new Thickness(0, 0, 0, 10),
                HorizontalOptions = LayoutOptions.End,
                FontAttributes = FontAttributes.Bold,
            };
            Grid.SetColumn(fromStartValueLabel, 0);
            Grid.SetRow(fromStartValueLabel, 0);
            fromStartValueLabel.SetBinding(Label.TextProperty, new Binding("ArticleDistanceFromStart", converter: toFormatLengthConverter));
            articleDistanceGrid.Children.Add(fromStartValueLabel);

            var fromStartCaptionLabel = new Label
            {
                Margin = new Thickness(0, 0, 0, 10),
                HorizontalOptions = LayoutOptions.Start,
                Text = AppRes.Track_LaidTrack_FromStartLabel,
            };
            Grid.SetColumn(fromStartCaptionLabel, 1);
            Grid.SetRow(fromStartCaptionLabel, 0);
            articleDistanceGrid.Children.Add(fromStartCaptionLabel);

            var fromPreviousValueLabel = new Label
            {
                Margin = new Thickness(0, 0, 0, 20),
                HorizontalOptions = LayoutOptions.End,
                FontAttributes = FontAttributes.Bold,
            };
            Grid.SetColumn(fromPreviousValueLabel, 0);
            Grid.SetRow(fromPreviousValueLabel, 1);
            fromPreviousValueLabel.SetBinding(Label.TextProperty, new Binding("ArticleDistanceFromPreviousArticle", converter: toFormatLengthConverter));
            articleDistanceGrid.Children.Add(fromPreviousValueLabel);

            var fromPreviousCaptionLabel = new Label
            {
                Margin = new Thickness(0, 0, 0, 20),
                HorizontalOptions = LayoutOptions.Start,
                Text = AppRes.Track_LaidTrack_FromPreviousLabel,
            };
            Grid.SetColumn(fromPreviousCaptionLabel, 1);
            Grid.SetRow(fromPreviousCaptionLabel, 1);
            articleDistanceGrid.Children.Add(fromPreviousCaptionLabel);

            articleOptionsGrid.Children.Add(articleDistanceGrid);

            var setAsFoundButton = new Button
            {
                Margin = new Thickness(0, 0, 0, 10),
                Text = AppRes.Track_LaidTrack_ArticleOptionSetAsFoundButton,
                FontAttributes = FontAttributes.Bold,
                MinimumWidthRequest = 300,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
            };
            Grid.SetRow(setAsFoundButton, 2);
            setAsFoundButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("SelectedArticleIsFound", converter: invertedBoolConverter));
            setAsFoundButton.SetBinding(Button.CommandProperty, new Binding("SetArticleAsFoundCommand"));
            articleOptionsGrid.Children.Add(setAsFoundButton);

            var setAsNotFoundButton = new Button
            {
                Margin = new Thickness(0, 0, 0, 10),
                Text = AppRes.Track_LaidTrack_ArticleOptionSetAsNotFoundButton,
                FontAttributes = FontAttributes.Bold,
                MinimumWidthRequest = 300,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
            };
            Grid.SetRow(setAsNotFoundButton, 2);
            setAsNotFoundButton.SetBinding(VisualElement.IsVisibleProperty, new Binding("SelectedArticleIsFound"));
            setAsNotFoundButton.SetBinding(Button.CommandProperty, new Binding("SetArticleAsNotFoundCommand"));
            articleOptionsGrid.Children.Add(setAsNotFoundButton);

            var deleteArticleButton = new Button
            {
                Margin = new Thickness(0, 0, 0, 10),
                Text = AppRes.Track_LaidTrack_ArticleOptionDeleteButton,
                TextColor = Colors.White,
                BackgroundColor = Colors.Red,
                FontAttributes = FontAttributes.Bold,
                MinimumWidthRequest = 300,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
            };
            Grid.SetRow(deleteArticleButton, 3);
            deleteArticleButton.SetBinding(Button.CommandProperty, new Binding("DeleteArticleCommand"));
            articleOptionsGrid.Children.Add(deleteArticleButton);

            var cancelArticleOptionsButton = new Button
            {
                Margin = new Thickness(0, 20, 0, 20),
                Text = AppRes.Core_CancelButton,
                FontAttributes = FontAttributes.Bold,
                MinimumWidthRequest = 300,
                VerticalOptions = LayoutOptions.Center,
                HorizontalOptions = LayoutOptions.Center,
            };
            Grid.SetRow(cancelArticleOptionsButton, 4);
            cancelArticleOptionsButton.SetBinding(Button.CommandProperty, new Binding("HideArticleBottomSheetCommand"));
            articleOptionsGrid.Children.Add(cancelArticleOptionsButton);

            articleOptionsSheet.BottomSheetContent.Add(articleOptionsGrid);
            rootGrid.Children.Add(articleOptionsSheet);

            Content = rootGrid;
        }
    }
}
