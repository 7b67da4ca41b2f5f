/*
 * Polls location permission and battery optimization status once a second, shows an ok or not-ok
 * icon for each, and closes the popup once both pass. A timer drives UpdateStatus, which stops the
 * timer while it works and restarts it afterwards. A _closed flag, set under a lock on the timer,
 * is shared with the close button so that neither path starts the timer again after closing. The
 * buttons ask the service to change each setting.
 */
using DogTracks.Services;
using System.Timers;

namespace DogTracks.Controls;
public partial class BackgroundSettingsPopup : CommunityToolkit.Maui.Views.Popup
{
	private BackgroundSettingsService _backgroundSettingsService;
	private System.Timers.Timer _statusLoop;
	/// <summary>
	/// Each flag only moves from false to true, so a passed check is never queried again.
	/// </summary>
	private bool locationStatusOk = false;
	private bool batteryStatusOk = false;
	private bool _closed;

	private ImageSource _iconOk;
	private ImageSource _iconNotOk;
	
	public BackgroundSettingsPopup(BackgroundSettingsService backgroundSettingsService)
	{
		InitializeComponent();

		_iconOk = ImageSource.FromFile("ic_green_circle_ok.png");
		_iconNotOk = ImageSource.FromFile("ic_red_circle_notok.png");

		_backgroundSettingsService = backgroundSettingsService;

		if (!_backgroundSettingsService.HasBatteryOptimization)
		{
			BatteryStatus.IsVisible = false;
			BatteryTitleLabel.IsVisible = false;
			BatteryTextLabel.IsVisible = false;
			BatteryButton.IsVisible = false;
		}

		_statusLoop = new System.Timers.Timer();
		_statusLoop.Interval = 1000;
		_statusLoop.Elapsed += UpdateStatus;
		_statusLoop.Enabled = true;
		Task.Run(() => UpdateStatus(null, null)); // the permission check is awaited off the UI thread
	}

	private void UpdateStatus(object source, ElapsedEventArgs e)
	{
		// Stopping first keeps a slow permission check from overlapping the next tick.
		_statusLoop.Stop();

		// Both checks passed on an earlier run, so this run only ends the loop and closes the
		// popup on the main thread.
		if ((locationStatusOk && batteryStatusOk))
		{
			lock (_statusLoop)
			{
				_closed = true;
				_statusLoop.Dispose();
			}
			MainThread.BeginInvokeOnMainThread(() => { Close(); });
			return;
		}

		if (!locationStatusOk)
		{
			// The async check is waited on synchronously because this timer handler returns void.
			locationStatusOk = Task.Run(async () =>
			{
				return await _backgroundSettingsService.LocationPermissionIsOk();
			}).Result;
		}

		if (!batteryStatusOk) 
		{
			batteryStatusOk = _backgroundSettingsService.BatteryOptimizationIsOk();
		}

		MainThread.BeginInvokeOnMainThread(() =>
		{
			LocationStatus.Source = locationStatusOk ? _iconOk : _iconNotOk;
			LocationButton.IsVisible = locationStatusOk ? false : true;

			BatteryStatus.Source = batteryStatusOk ? _iconOk : _iconNotOk;
			BatteryButton.IsVisible = batteryStatusOk ? false : true;
		});


		// The lock pairs with the close paths, so a timer they disposed is never restarted.
		lock (_statusLoop)
		{
			if (!_closed)
				_statusLoop.Start();
		}
	}

	private void LocationButton_Clicked(object? sender, EventArgs e)
	{
		MainThread.BeginInvokeOnMainThread(async () =>
		{
			await _backgroundSettingsService.UpdateLocationPermission();
		});
	}

	private void BatteryButton_Clicked(object? sender, EventArgs e)
	{
		_backgroundSettingsService.UpdateBatteryOptimization();
	}

	private void CloseButton_Clicked(object? sender, EventArgs e)
	{
		lock (_statusLoop)
		{
			_closed = true;
			_statusLoop.Stop();
			_statusLoop.Dispose();
		}
		Close();
	}
}
