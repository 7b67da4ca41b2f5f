/*
 * Shows a GPS-status popup whose single visible button depends on the accuracy passed to
 * SetGpsAccuracy, and raises the matching event before closing. Opened and Closed keep a
 * visibility flag, so accuracy updates only close the popup while it is shown. A good reading
 * closes it at once, unless Continue has been shown earlier; then a one-shot five-second timer
 * closes it and raises CloseButtonClicked. A worse reading cancels that timer.
 */
using CommunityToolkit.Maui.Core;
using CommunityToolkit.Maui.Views;
using DogTracks.Helper;
using Microsoft.Maui.ApplicationModel;
using Microsoft.Maui.Devices;
using Microsoft.Maui.Dispatching;
using Microsoft.Maui.Storage;
using System;
using System.Timers;
using static Microsoft.Maui.ApplicationModel.Permissions;

namespace DogTracks.Track;

public partial class GpsAllocationPopup : Popup
{
    private bool _closeImmediately = true;
    private System.Timers.Timer? _autoCloseTimer;
    private bool _isVisible;
    public event EventHandler? CloseButtonClicked; 
    public event EventHandler? ContinueButtonClicked; 
    public event EventHandler? NoGpsButtonClicked;

    public GpsAllocationPopup()
    {
        InitializeComponent();

        InitControls();

        var displaySize = DeviceDisplay.Current.MainDisplayInfo;
        // The width is cut to whole device-independent units before scaling: 1080 px at density
        // 2.625 gives 411, times 0.9 is 369.9, and the height is 480.87.
        var width = (int)(displaySize.Width / displaySize.Density) * 0.9f;
        var height = width * 1.3f;

        Size = new(width, height);

        Opened += (Object? _, PopupOpenedEventArgs _) => _isVisible = true;
        Closed += (Object? _, PopupClosedEventArgs _) => _isVisible = false;
    }

    private void InitControls()
    {
        NoGpsButton.IsVisible = true;
        ContinueButton.IsVisible = false;
        CloseButton.IsVisible = false;
    }

    public void OnCloseButtonClicked(object sender, EventArgs e)
    {
        CloseButtonClicked?.Invoke(this, new EventArgs());
        Close();
    }

    public void OnContinueButtonClicked(object sender, EventArgs e)
    {
        ContinueButtonClicked?.Invoke(this, new EventArgs());
        Close();
    }

    public void OnNoGpsButtonClicked(object sender, EventArgs e)
    {
        NoGpsButtonClicked?.Invoke(this, new EventArgs());
        Close();
    }

    public void SetGpsAccuracy(double? accuracy)
    {
        GpsStatusControl.GpsAccuracy = accuracy ?? 0;
        // A null accuracy counts as 0, and the GpsHelper checks get the rounded value.
        var accInteger = Math.Round(accuracy ?? 0);

        MainThread.BeginInvokeOnMainThread(() =>
        {
            NoGpsButton.IsVisible = GpsHelper.NoGps(accInteger);
            ContinueButton.IsVisible = GpsHelper.LowGps(accInteger) || GpsHelper.BadGps(accInteger);
            CloseButton.IsVisible = GpsHelper.GoodGps(accInteger);

            // Nothing resets this flag, so once Continue has appeared, later good readings use the
            // timer instead of closing at once.
            if (ContinueButton.IsVisible)
            {
                _closeImmediately = false;
            }
        });
        if (_isVisible)
        {
            if (GpsHelper.GoodGps(accInteger) && _closeImmediately)
            {
                Close();
            }
            else if (GpsHelper.GoodGps(accInteger))
            {
                StartAutoCloseTimer();
            }
            else
            {
                CancelAutoCloseTimer();
            }
        }
    }

    private void StartAutoCloseTimer()
    {
        // While a timer is running, repeated good readings keep it and do not restart the
        // countdown.
        if (_autoCloseTimer != null)
        {
            return;
        }

        _autoCloseTimer = new System.Timers.Timer(5000);
        _autoCloseTimer.Elapsed += OnTimedEvent;
        _autoCloseTimer.Interval = 5000;
        _autoCloseTimer.Enabled = true;
        // With AutoReset false, Elapsed fires only once.
        _autoCloseTimer.AutoReset = false;
        _autoCloseTimer.Start();
    }

    private void OnTimedEvent(System.Object? sender, ElapsedEventArgs e)
    {
        System.Console.WriteLine("Closing timer event");
        // The Elapsed handler runs off the UI thread, so the event and close are sent to the main
        // thread.
        MainThread.BeginInvokeOnMainThread(() =>
        {
            CloseButtonClicked?.Invoke(this, new EventArgs());
            Close();
        });
    }

    private void CancelAutoCloseTimer()
    {
        try
        {
            _autoCloseTimer?.Stop();
            // Clearing the field lets StartAutoCloseTimer create a new timer later.
            _autoCloseTimer = null;
        }
        catch (Exception ex)
        {
            string x = ex.Message;
        }
    }

    private void Close()
    {
        // The popup's own close paths come through here, so a pending timer is stopped before the
        // popup closes.
        CancelAutoCloseTimer();
        base.Close();
    }
}
