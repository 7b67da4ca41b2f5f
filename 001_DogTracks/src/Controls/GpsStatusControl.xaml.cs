/*
 * Displays the same accuracy label and colour swatch as GpsAccuracyControl, but with no tap
 * handling. Each time GpsAccuracy changes, the callback rounds the new value, writes the localized
 * label and picks gray, green, orange or red.
 */
using DogTracks.Helper;
using DogTracks.Resources.Localization;

namespace DogTracks.Controls;

public partial class GpsStatusControl : ContentView
{
    public static BindableProperty GpsAccuracyProperty =
       BindableProperty.Create("GpsAccuracy", typeof(double), typeof(GpsStatusControl), defaultBindingMode: BindingMode.TwoWay, propertyChanged: (bindable, _, newValue) =>
       {
           var control = (GpsStatusControl)bindable;

           // The rounded value feeds both the formatted length and the threshold tests, so the
           // text and colour never disagree.
           var round = Math.Round((double)newValue);
           control.GpsAccuracyLabel.Text = $"{AppRes.GpsAllocationPopup_AccuracyLabel}: {DistanceFormatHelper.FormatLength(round)}";
           // The order matters because the first true test wins, and red is the fallback.
           if (GpsHelper.NoGps(round))
               control.GpsAccuracyColor.BackgroundColor = Colors.Gray;
           else if (GpsHelper.GoodGps(round))
               control.GpsAccuracyColor.BackgroundColor = Colors.Green;
           else if (GpsHelper.LowGps(round))
               control.GpsAccuracyColor.BackgroundColor = Colors.Orange;
           else
               control.GpsAccuracyColor.BackgroundColor = Colors.Red;
       });

    public GpsStatusControl()
	{
		InitializeComponent();
	}

    public double GpsAccuracy
    {
        get => (double)GetValue(GpsAccuracyProperty); set => SetValue(GpsAccuracyProperty, value);
    }
}
