/*
 * Shows a GPS accuracy reading as a localized text label plus a colour swatch. Both are refreshed
 * only inside the bindable property's change callback, so setting GpsAccuracy through the wrapper
 * or a two-way binding updates them. Tapping toggles whether the value element is visible.
 */
using DogTracks.Helper;
using DogTracks.Resources.Localization;

namespace DogTracks.Controls;

public partial class GpsAccuracyControl : ContentView
{
    public static BindableProperty GpsAccuracyProperty =
        BindableProperty.Create("GpsAccuracy", typeof(double), typeof(GpsAccuracyControl), defaultBindingMode: BindingMode.TwoWay, propertyChanged: (bindable, _, newValue) =>
        {
            var control = (GpsAccuracyControl)bindable;

            // Rounding happens once, before both the text and the colour checks, so the label and
            // swatch always agree. Math.Round uses banker's rounding: 4.6 becomes 5, 2.5 becomes
            // 2.
            var round = Math.Round((double)newValue);
            control.GpsAccuracyLabel.Text = $"{AppRes.GpsAllocationPopup_AccuracyLabel}: {DistanceFormatHelper.FormatLength(round)}";

            // The checks run in order and the first match wins; red applies when none of the
            // GpsHelper tests match.
            if (GpsHelper.NoGps(round))
                control.GpsAccuracyColor.BackgroundColor = Colors.Gray;
            else if (GpsHelper.GoodGps(round))
                control.GpsAccuracyColor.BackgroundColor = Colors.Green;
            else if (GpsHelper.LowGps(round))
                control.GpsAccuracyColor.BackgroundColor = Colors.Orange;
            else
                control.GpsAccuracyColor.BackgroundColor = Colors.Red;

        });

    public GpsAccuracyControl()
	{
		InitializeComponent();
	}

    public double GpsAccuracy
    {
        get => (double)GetValue(GpsAccuracyProperty); set => SetValue(GpsAccuracyProperty, value);
    }

    void OnGpsAccutacyClicked(System.Object sender, System.EventArgs e)
    {
        // Each tap flips the current visibility, so two taps restore the original state.
        GpsAccuracyValue.IsVisible = !GpsAccuracyValue.IsVisible;
    }
}
