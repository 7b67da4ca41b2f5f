/*
 * Builds the settings page in code: each control binds to SettingsModel properties or commands on
 * the binding context, and styles are looked up in page resources before application resources.
 */
using CommunityToolkit.Maui.Behaviors;
using DogTracks.Controls;
using DogTracks.Converters;
using DogTracks.Resources.Localization;

namespace DogTracks.Settings
{
    public partial class SettingsPage : ContentPage
    {
        private void InitializeComponent() {
            var resourceDictionary = new ResourceDictionary();
            Resources = resourceDictionary;
            Resources.Add("InvertedBoolConverter", new CommunityToolkit.Maui.Converters.InvertedBoolConverter());
            Resources.Add("ToFormatDistanceLongConverter", new ToFormatDistanceLongConverter());
            Shell.SetTabBarIsVisible(this, false);
            Title = AppRes.Settings_PageTitle;
            var startupBehavior = new EventToCommandBehavior
            {
                EventName = "Appearing"
            };
            startupBehavior.SetBinding(EventToCommandBehavior.CommandProperty, new Binding("StartupCommand"));
            Behaviors.Add(startupBehavior);
            Resources = resourceDictionary;
            {
                var scrollView = new ScrollView
                {
                    Orientation = ScrollOrientation.Vertical
                };
                {
                    var stackLayout = new StackLayout
                    {
                        Orientation = StackOrientation.Vertical,
                        Margin = 5
                    };
                    stackLayout.Children.Add(new Label
                    {
                        Style = (Style)GetStaticResource("SettingsTitleLabel"),
                        Text = AppRes.Settings_DistanceTitle,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Start
                    });
                    {
                        var distanceGrid = new Grid()
                        {
                            ColumnDefinitions =
                              {
                                new ColumnDefinition(GridLength.Star),
                                new ColumnDefinition(GridLength.Auto)
                              },
                            RowDefinitions =
                              {
                                new RowDefinition(GridLength.Auto),
                                new RowDefinition(GridLength.Auto),
                                new RowDefinition(GridLength.Auto),
                                new RowDefinition(GridLength.Auto)
                              }
                        };
                        distanceGrid.Add(new Label
                        {
                            Style = (Style)GetStaticResource("SettingsValueLabel"),
                            Text = AppRes.Settings_DistanceOptionMetric,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalTextAlignment = TextAlignment.Center
                        }, 0, 0);
                        var metricCheckBox = new CheckBox { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center };
                        metricCheckBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("SettingsModel.UseMetric"));
                        distanceGrid.Add(metricCheckBox, 1, 0);
                        distanceGrid.Add(new Label
                        {
                            Style = (Style)GetStaticResource("SettingsValueLabel"),
                            Text = AppRes.Settings_DistanceOptionImperial,
                            FontSize = 12,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalTextAlignment = TextAlignment.Center
                        }, 0, 1);
                        var imperialCheckBox = new CheckBox { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center };
                        imperialCheckBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("SettingsModel.UseImperial"));
                        distanceGrid.Add(imperialCheckBox, 1, 1);
                        distanceGrid.Add(new Label
                        {
                            Style = (Style)GetStaticResource("SettingsValueLabel"),
                            Text = AppRes.Settings_DistanceOptionPaces,
                            FontSize = 12,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalTextAlignment = TextAlignment.Center
                        }, 0, 2);
                        var pacesCheckBox = new CheckBox { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center };
                        pacesCheckBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("SettingsModel.UsePaces"));
                        distanceGrid.Add(pacesCheckBox, 1, 2);
                        distanceGrid.Add(new Label
                        {
                            Style = (Style)GetStaticResource("SettingsValueLabel"),
                            Margin = new Thickness(5, -8, 0, 0),
                            Text = AppRes.Settings_DistanceOptionPacesDescription,
                            FontSize = 10,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalTextAlignment = TextAlignment.Center
                        }, 0, 3);
                        stackLayout.Children.Add(distanceGrid);
                    }
                    stackLayout.Children.Add(new Label
                    {
                        Style = (Style)GetStaticResource("SettingsTitleLabel"),
                        Text = AppRes.Settings_TemperatureTitle,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Start
                    });
                    {
                        var temperatureGrid = new Grid()
                        {
                            ColumnDefinitions =
                              {
                                new ColumnDefinition(GridLength.Star),
                                new ColumnDefinition(GridLength.Auto)
                              },
                            RowDefinitions =
                              {
                                new RowDefinition(GridLength.Auto),
                                new RowDefinition(GridLength.Auto),
                                new RowDefinition(GridLength.Auto),
                                new RowDefinition(GridLength.Auto)
                              }
                        };
                        temperatureGrid.Add(new Label
                        {
                            Style = (Style)GetStaticResource("SettingsValueLabel"),
                            Text = "°C",
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalTextAlignment = TextAlignment.Center
                        }, 0, 0);
                        var centigradesCheckBox = new CheckBox { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center };
                        centigradesCheckBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("SettingsModel.UseCentigrades"));
                        temperatureGrid.Add(centigradesCheckBox, 1, 0);
                        temperatureGrid.Add(new Label
                        {
                            Style = (Style)GetStaticResource("SettingsValueLabel"),
                            Text = "°F",
                            FontSize = 12,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalTextAlignment = TextAlignment.Center
                        }, 0, 1);
                        var fahrenheitCheckBox = new CheckBox { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center };
                        fahrenheitCheckBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("SettingsModel.UseFahrenheit"));
                        temperatureGrid.Add(fahrenheitCheckBox, 1, 1);
                        stackLayout.Children.Add(temperatureGrid);
                    }
                    {
                        var horizontalStack = new HorizontalStackLayout()
                        {
                            Margin = new Thickness(0, 15, 0, 0)
                        };
                        {
                            var image = new Image();
                            image.SetAppTheme<ImageSource>(Image.SourceProperty, "ic_premium_stars_dark.png", "ic_premium_stars_light.png");
                            horizontalStack.Children.Add(image);
                            horizontalStack.Children.Add(new Label
                            {
                                Style = (Style)GetStaticResource("SettingsTitleLabel"),
                                Margin = new Thickness(5, 0, 5, 0),
                                Text = AppRes.Settings_AudioIntervalTitle,
                                VerticalOptions = LayoutOptions.Center,
                                HorizontalOptions = LayoutOptions.Start
                            });
                            var trailingImage = new Image();
                            trailingImage.SetAppTheme<ImageSource>(Image.SourceProperty, "ic_premium_stars_dark.png", "ic_premium_stars_light.png");
                            horizontalStack.Children.Add(trailingImage);
                        }
                        stackLayout.Children.Add(horizontalStack);
                    }
                    {
                        var audioIntervalGrid = new Grid()
                        {
                            ColumnDefinitions =
                              {
                                new ColumnDefinition(GridLength.Star),
                                new ColumnDefinition(GridLength.Star)
                              },
                            RowDefinitions = {
                                new RowDefinition(GridLength.Star),
                                new RowDefinition(GridLength.Star),
                                new RowDefinition(GridLength.Star)
                            }
                        };
                        audioIntervalGrid.Add(new Label
                        {
                            Style = (Style)GetStaticResource("SettingsValueLabel"),
                            Text = AppRes.Settings_AudioIntervalOptionOff,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalTextAlignment = TextAlignment.Center
                        }, 0, 0);
                        var intervalOffCheckBox = new PremiumCheckbox { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center };
                        intervalOffCheckBox.SetBinding(PremiumCheckbox.IsCheckedProperty, new Binding("SettingsModel.AudioIntervalOff", BindingMode.TwoWay));
                        audioIntervalGrid.Add(intervalOffCheckBox, 1, 0);
                        var interval50Label = new Label
                        {
                            Style = (Style)GetStaticResource("SettingsValueLabel"),
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalTextAlignment = TextAlignment.Center
                        };
                        interval50Label.SetBinding(Label.TextProperty, new Binding("SettingsModel.UseMetric", converter: (IValueConverter)GetStaticResource("ToFormatDistanceLongConverter"), converterParameter: "50"));
                        audioIntervalGrid.Add(interval50Label, 0, 1);
                        var interval50CheckBox = new PremiumCheckbox { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center };
                        interval50CheckBox.SetBinding(PremiumCheckbox.IsCheckedProperty, new Binding("SettingsModel.AudioInterval50", BindingMode.TwoWay));
                        audioIntervalGrid.Add(interval50CheckBox, 1, 1);
                        var interval100Label = new Label
                        {
                            Style = (Style)GetStaticResource("SettingsValueLabel"),
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalTextAlignment = TextAlignment.Center
                        };
                        interval100Label.SetBinding(Label.TextProperty, new Binding("SettingsModel.UseMetric", converter: (IValueConverter)GetStaticResource("ToFormatDistanceLongConverter"), converterParameter: "100"));
                        audioIntervalGrid.Add(interval100Label, 0, 2);
                        var interval100CheckBox = new PremiumCheckbox { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center };
                        interval100CheckBox.SetBinding(PremiumCheckbox.IsCheckedProperty, new Binding("SettingsModel.AudioInterval100", BindingMode.TwoWay));
                        audioIntervalGrid.Add(interval100CheckBox, 1, 2);
                        stackLayout.Children.Add(audioIntervalGrid);
                    }
                    stackLayout.Children.Add(new Label
                    {
                        Style = (Style)GetStaticResource("SettingsTitleLabel"),
                        Text = AppRes.Settings_MapStyleTitle,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Start
                    });
                    {
                        var mapStyleGrid = new Grid()
                        {
                            ColumnDefinitions =
                              {
                                new ColumnDefinition(GridLength.Star),
                                new ColumnDefinition(GridLength.Star)
                              },
                            RowDefinitions = {
                                new RowDefinition(GridLength.Star),
                                new RowDefinition(GridLength.Star),
                                new RowDefinition(GridLength.Star)
                            }
                        };
                        mapStyleGrid.Add(new Label
                        {
                            Style = (Style)GetStaticResource("SettingsValueLabel"),
                            Text = AppRes.Settings_MapStyleOptionStandard,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalTextAlignment = TextAlignment.Center
                        }, 0, 0);
                        var standardMapCheckBox = new CheckBox { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center };
                        standardMapCheckBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("SettingsModel.UseStandardMap", BindingMode.TwoWay));
                        mapStyleGrid.Add(standardMapCheckBox, 1, 0);
                        mapStyleGrid.Add(new Label
                        {
                            Style = (Style)GetStaticResource("SettingsValueLabel"),
                            Text = AppRes.Settings_MapStyleOptionSatellite,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalTextAlignment = TextAlignment.Center
                        }, 0, 1);
                        var satelliteMapCheckBox = new CheckBox { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center };
                        satelliteMapCheckBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("SettingsModel.UseSatelliteMap", BindingMode.TwoWay));
                        mapStyleGrid.Add(satelliteMapCheckBox, 1, 1);
                        mapStyleGrid.Add(new Label
                        {
                            Style = (Style)GetStaticResource("SettingsValueLabel"),
                            Text = AppRes.Settings_MapStyleOptionHybrid,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalTextAlignment = TextAlignment.Center
                        }, 0, 2);
                        var hybridMapCheckBox = new CheckBox { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center };
                        hybridMapCheckBox.SetBinding(CheckBox.IsCheckedProperty, new Binding("SettingsModel.UseHybridMap", BindingMode.TwoWay));
                        mapStyleGrid.Add(hybridMapCheckBox, 1, 2);
                        stackLayout.Children.Add(mapStyleGrid);
                    }
                    stackLayout.Children.Add(new Label
                    {
                        Style = (Style)GetStaticResource("SettingsTitleLabel"),
                        Text = AppRes.Settings_ArticleAutoFindTitle,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Start
                    });
                    {
                        var articleAutoFindGrid = new Grid()
                        {
                            ColumnDefinitions =
                              {
                                new ColumnDefinition(GridLength.Star),
                                new ColumnDefinition(GridLength.Star),
                                new ColumnDefinition(GridLength.Auto)
                              },
                            RowDefinitions = {
                                new RowDefinition(GridLength.Star),
                                new RowDefinition(GridLength.Star)
                            }
                        };
                        articleAutoFindGrid.Add(new Label
                        {
                            Style = (Style)GetStaticResource("SettingsValueLabel"),
                            Text = AppRes.Settings_ArticleAutoFindOptionDistance,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalTextAlignment = TextAlignment.Center
                        }, 0, 0);
                        var distanceSlider = new Slider { Margin = new Thickness(5, 0, 10, 0), Minimum = 4, Maximum = 10 };
                        distanceSlider.SetBinding(Slider.ValueProperty, new Binding("SettingsModel.ProximityDistanceLimit", BindingMode.TwoWay));
                        articleAutoFindGrid.Add(distanceSlider, 1, 0);
                        var distanceValueLabel = new Label { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center };
                        distanceValueLabel.SetBinding(Label.TextProperty, new Binding("SettingsModel.ProximityDistanceLimit"));
                        articleAutoFindGrid.Add(distanceValueLabel, 2, 0);
                        articleAutoFindGrid.Add(new Label
                        {
                            Style = (Style)GetStaticResource("SettingsValueLabel"),
                            Text = AppRes.Settings_ArticleAutoFindOptionTime,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalTextAlignment = TextAlignment.Center
                        }, 0, 1);
                        var timeSlider = new Slider { Margin = new Thickness(5, 0, 10, 0), Minimum = 5, Maximum = 20 };
                        timeSlider.SetBinding(Slider.ValueProperty, new Binding("SettingsModel.ProximityTimeLimit", BindingMode.TwoWay));
                        articleAutoFindGrid.Add(timeSlider, 1, 1);
                        var timeValueLabel = new Label { HorizontalOptions = LayoutOptions.End, VerticalOptions = LayoutOptions.Center };
                        timeValueLabel.SetBinding(Label.TextProperty, new Binding("SettingsModel.ProximityTimeLimit"));
                        articleAutoFindGrid.Add(timeValueLabel, 2, 1);
                        stackLayout.Children.Add(articleAutoFindGrid);
                    }
                    stackLayout.Children.Add(new Label
                    {
                        Style = (Style)GetStaticResource("SettingsTitleLabel"),
                        Text = AppRes.Settings_VersionTitle,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Start
                    });
                    {
                        var versionGrid = new Grid()
                        {
                            ColumnDefinitions =
                              {
                                new ColumnDefinition(GridLength.Star),
                                new ColumnDefinition(GridLength.Star)
                              },
                            RowDefinitions = {
                                new RowDefinition(GridLength.Star),
                                new RowDefinition(GridLength.Star),
                            }
                        };
                        versionGrid.Add(new Label
                        {
                            Style = (Style)GetStaticResource("SettingsValueLabel"),
                            Text = AppRes.Settings_VersionAppLabel,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalTextAlignment = TextAlignment.Center
                        }, 0, 0);
                        var appVersionLabel = new Label
                        {
                            Style = (Style)GetStaticResource("SettingsValueLabel"),
                            HorizontalOptions = LayoutOptions.End,
                            VerticalTextAlignment = TextAlignment.Center
                        };
                        appVersionLabel.SetBinding(Label.TextProperty, new Binding("SettingsModel.AppVersion", BindingMode.TwoWay));
                        var developerTap = new TapGestureRecognizer();
                        developerTap.SetBinding(TapGestureRecognizer.CommandProperty, new Binding("DeveloperCommand"));
                        appVersionLabel.GestureRecognizers.Add(developerTap);
                        versionGrid.Add(appVersionLabel, 1, 0);
                        var osTypeLabel = new Label
                        {
                            Style = (Style)GetStaticResource("SettingsValueLabel"),
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalTextAlignment = TextAlignment.Center
                        };
                        osTypeLabel.SetBinding(Label.TextProperty, new Binding("SettingsModel.OSType"));
                        versionGrid.Add(osTypeLabel, 0, 1);
                        var osVersionLabel = new Label
                        {
                            Style = (Style)GetStaticResource("SettingsValueLabel"),
                            HorizontalOptions = LayoutOptions.End,
                            VerticalTextAlignment = TextAlignment.Center
                        };
                        osVersionLabel.SetBinding(Label.TextProperty, new Binding("SettingsModel.OSVersion"));
                        versionGrid.Add(osVersionLabel, 1, 1);
                        stackLayout.Children.Add(versionGrid);
                    }
                    stackLayout.Children.Add(new Label
                    {
                        Style = (Style)GetStaticResource("SettingsTitleLabel"),
                        Text = AppRes.Settings_SubscriptionTitle,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Start
                    });
                    {
                        var subscriptionGrid = new Grid()
                        {
                            ColumnDefinitions =
                              {
                                new ColumnDefinition(GridLength.Star),
                                new ColumnDefinition(GridLength.Star)
                              },
                            RowDefinitions =
                              {
                                new RowDefinition(GridLength.Star)
                              }
                        };
                        subscriptionGrid.Add(new Label
                        {
                            Style = (Style)GetStaticResource("SettingsValueLabel"),
                            Text = AppRes.Settings_SubscriptionExpirationLabel,
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalTextAlignment = TextAlignment.Center
                        }, 0, 0);
                        var expiresLabel = new Label
                        {
                            Style = (Style)GetStaticResource("SettingsValueLabel"),
                            HorizontalOptions = LayoutOptions.End,
                            VerticalTextAlignment = TextAlignment.Center
                        };
                        expiresLabel.SetBinding(Label.TextProperty, new Binding("SettingsModel.SubscriptionExpires", BindingMode.TwoWay));
                        subscriptionGrid.Add(expiresLabel, 1, 0);
                        stackLayout.Children.Add(subscriptionGrid);
                    }
                    stackLayout.Children.Add(new Label
                    {
                        Style = (Style)GetStaticResource("SettingsTitleLabel"),
                        Text = AppRes.Settings_AccountTitle,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Start
                    });
                    var deleteAccountButton = new Button()
                    {
                        Text = AppRes.Settings_AccountDeleteButton,
                        TextColor = Microsoft.Maui.Graphics.Colors.Red,
                        BackgroundColor = Microsoft.Maui.Graphics.Colors.Transparent,
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Center
                    };
                    deleteAccountButton.SetBinding(Button.CommandProperty, new Binding("DeleteAccountCommand"));
                    stackLayout.Children.Add(deleteAccountButton);
                    var developerTitle = new Label()
                    {
                        Style = (Style)GetStaticResource("SettingsTitleLabel"),
                        Text = "Developer",
                        VerticalOptions = LayoutOptions.Center,
                        HorizontalOptions = LayoutOptions.Start
                    };
                    developerTitle.SetBinding(VisualElement.IsVisibleProperty, new Binding("SettingsModel.Developer"));
                    stackLayout.Children.Add(developerTitle);
                    {
                        var developerGrid = new Grid()
                        {
                            ColumnDefinitions =
                              {
                                new ColumnDefinition(GridLength.Star),
                                new ColumnDefinition(GridLength.Star)
                              },
                            RowDefinitions =
                              {
                                new RowDefinition(GridLength.Star),
                                new RowDefinition(GridLength.Star),
                                new RowDefinition(GridLength.Star)
                              }
                        };
                        developerGrid.SetBinding(VisualElement.IsVisibleProperty, new Binding("SettingsModel.Developer"));
                        developerGrid.Add(new Label
                        {
                            Style = (Style)GetStaticResource("SettingsValueLabel"),
                            Text = "Developer",
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalTextAlignment = TextAlignment.Center
                        }, 0, 0);
                        var developerValueLabel = new Label
                        {
                            Style = (Style)GetStaticResource("SettingsValueLabel"),
                            HorizontalOptions = LayoutOptions.End,
                            VerticalTextAlignment = TextAlignment.Center
                        };
                        developerValueLabel.SetBinding(Label.TextProperty, new Binding("SettingsModel.Developer", BindingMode.TwoWay));
                        developerGrid.Add(developerValueLabel, 1, 0);
                        developerGrid.Add(new Label
                        {
                            Style = (Style)GetStaticResource("SettingsValueLabel"),
                            Text = "BaseUrl",
                            HorizontalOptions = LayoutOptions.Start,
                            VerticalTextAlignment = TextAlignment.Center
                        }, 0, 1);
                        var baseUrlLabel = new Label
                        {
                            Style = (Style)GetStaticResource("SettingsValueLabel"),
                            HorizontalOptions = LayoutOptions.End,
                            VerticalTextAlignment = TextAlignment.Center
                        };
                        baseUrlLabel.SetBinding(Label.TextProperty, new Binding("SettingsModel.BaseUrl"));
                        developerGrid.Add(baseUrlLabel, 1, 1);
                        {
                            var baseUrlButtonsGrid = new Grid()
                            {
                                Margin = new Thickness(0, 10, 0, 0),
                                ColumnDefinitions =
                              {
                                new ColumnDefinition(GridLength.Star),
                                new ColumnDefinition(GridLength.Star),
                                new ColumnDefinition(GridLength.Star)
                              },
                                HeightRequest = 40,
                                RowDefinitions =
                              {
                                new RowDefinition(GridLength.Star)
                              }
                            };
                            Grid.SetColumnSpan(baseUrlButtonsGrid, 2);

                            var prodButton = new Button()
                            {
                                Text = "Prod",
                                Margin = new Thickness(0, 0, 10, 0)
                            };
                            prodButton.SetBinding(Button.CommandProperty, new Binding("ChangeUrlProdCommand"));
                            var prodTrigger = new DataTrigger(typeof(Button))
                            {
                                Binding = new Binding("SettingsModel.Prod"),
                                Value = "true"
                            };
                            prodTrigger.Setters.Add(new Setter
                            {
                                Property = VisualElement.BackgroundColorProperty,
                                Value = Microsoft.Maui.Graphics.Colors.Green
                            });
                            prodButton.Triggers.Add(prodTrigger);
                            baseUrlButtonsGrid.Add(prodButton, 0, 0);

                            var testButton = new Button()
                            {
                                Text = "Test",
                                Margin = new Thickness(0, 0, 10, 0)
                            };
                            testButton.SetBinding(Button.CommandProperty, new Binding("ChangeUrlTestCommand"));
                            var testTrigger = new DataTrigger(typeof(Button))
                            {
                                Binding = new Binding("SettingsModel.Test"),
                                Value = "true"
                            };
                            testTrigger.Setters.Add(new Setter
                            {
                                Property = VisualElement.BackgroundColorProperty,
                                Value = Microsoft.Maui.Graphics.Colors.Green
                            });
                            testButton.Triggers.Add(testTrigger);
                            baseUrlButtonsGrid.Add(testButton, 1, 0);

                            var customButton = new Button()
                            {
                                Text = "Custom",
                                Margin = new Thickness(0, 0, 10, 0)
                            };
                            customButton.SetBinding(Button.CommandProperty, new Binding("ChangeUrlCustomCommand"));
                            var customTrigger = new DataTrigger(typeof(Button))
                            {
                                Binding = new Binding("SettingsModel.Custom"),
                                Value = "true"
                            };
                            customTrigger.Setters.Add(new Setter
                            {
                                Property = VisualElement.BackgroundColorProperty,
                                Value = Microsoft.Maui.Graphics.Colors.Green
                            });
                            customButton.Triggers.Add(customTrigger);
                            baseUrlButtonsGrid.Add(customButton, 2, 0);

                            developerGrid.Add(baseUrlButtonsGrid, 0, 2);
                        }
                        stackLayout.Children.Add(developerGrid);
                    }
                    scrollView.Content = stackLayout;
                    Content = scrollView;
                }
            }
        }

        private object GetStaticResource(string key)
        {
            if (Resources.TryGetValue(key, out var value))
                return value;
            if (Application.Current != null && Application.Current.Resources.TryGetValue(key, out value))
                return value;
            // A missing key returns null, so the (Style) casts at the call sites leave that
            // control unstyled.
            return null;
        }
    }
}
