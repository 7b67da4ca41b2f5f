/*
 * Runs periodic account and data refresh work on thread-pool timers. Start creates one timer per
 * TimerInterval: FIRE_ONCE fires immediately and once, the others repeat every 5, 30 and 300
 * seconds. Every tick goes through TimeElapsed, which skips work while paused and uses a
 * per-interval flag so an interval's work never overlaps itself, then blocks the timer thread
 * until that work finishes. Stop and Resume only toggle the pause flag while timers keep ticking,
 * and TriggerMidFrequentlyWork pulls the 30-second refresh forward.
 */
using System.Collections.Concurrent;
using DogTracks.Messages;
using BrilaTix.ApiServices;
using BrilaTix.Helpers;
using BrilaTix.ApiServices.Models.Response;
using BrilaTix.Shared;
using Microsoft.Maui.ApplicationModel;
using AppRes = DogTracks.Resources.Localization.AppRes;
using CommunityToolkit.Mvvm.Messaging;
using BrilaTix.Services;

namespace DogTracks.Services;
public class BackgroundService
{
    /// <summary>
    /// Each value is its timer period in seconds and also the key into _timers and _isRunning;
    /// FIRE_ONCE's 0 stands for a single immediate run.
    /// </summary>
    private enum TimerInterval
    {
        FIRE_ONCE = 0,
        MOST_FREQUENTLY = 5,
        MID_FREQUENTLY = 30,
        LEAST_FREQUENTLY = 300
    }

    private readonly IUserViewModel _userViewModel;
    private readonly AccountApiService _accountApiService;
    private readonly SocialService _socialService;
    private readonly TrackService _trackService;
    private readonly DogService _dogService;
    private readonly NotificationService _notificationService;
    private readonly IMessageService _messageService;
    private readonly SubscriptionService _subscriptionService;
    
    
    private Dictionary<TimerInterval, Timer> _timers;

    /// <summary>
    /// 0 means idle and 1 running, per interval; TryUpdate on it acts as an atomic
    /// compare-and-swap.
    /// </summary>
    private ConcurrentDictionary<TimerInterval, int> _isRunning; //int because of Compare and Swap

    private bool _paused;

    public BackgroundService(IUserViewModel userViewModel, AccountApiService accountApiService, SocialService socialService, TrackService trackService, DogService dogService, NotificationService notificationService, IMessageService messageService, SubscriptionService subscriptionService)
    {
        _userViewModel = userViewModel;
        _accountApiService = accountApiService;
        _socialService = socialService;
        _trackService = trackService;
        _dogService = dogService;
        _notificationService = notificationService;
        _messageService = messageService;
        _subscriptionService = subscriptionService;
    }

    /// <summary>
    /// Must run before TriggerMidFrequentlyWork, which reads _timers.
    /// </summary>
    public void Start()
    {
        Console.WriteLine("Background Service is starting.");
            
        _timers = new Dictionary<TimerInterval, Timer>();
        _isRunning = new ConcurrentDictionary<TimerInterval, int>();
        
        foreach (var interval in Enum.GetValues(typeof(TimerInterval)).Cast<TimerInterval>())
        {
            _isRunning.TryAdd(interval, 0);

            if (interval == TimerInterval.FIRE_ONCE)
            {
                // Due time zero with an infinite period gives exactly one callback right away.
                _timers.Add(interval, new Timer(TimeElapsed, interval, TimeSpan.Zero, Timeout.InfiniteTimeSpan));
            }
            else
            {
                // First tick comes after one full period, e.g. MID_FREQUENTLY first runs at 30 s
                // and then every 30 s.
                _timers.Add(interval, new Timer(TimeElapsed, interval, TimeSpan.FromSeconds((int)interval), TimeSpan.FromSeconds((int)interval)));
            }
        }
    }

    public void Stop()
    {
        Console.WriteLine("Background Service is stopping.");
        // Ticks still fire but return early in TimeElapsed; a FIRE_ONCE tick that lands while
        // paused is lost, since that timer never fires again.
        _paused = true;
    }

    public void Resume()
    {
        Console.WriteLine("Background Service is resuming.");
        _paused = false;
    }

    /* Trigger work on the next possibly timer run */
    public void TriggerMidFrequentlyWork()
    {
        _timers.TryGetValue(TimerInterval.MID_FREQUENTLY, out var timer);
        // A 1-microsecond due time fires almost at once, then the 30-second period resumes; if
        // that work is already running, the tick is skipped by the flag in TimeElapsed.
        timer?.Change(TimeSpan.FromMicroseconds(1), TimeSpan.FromSeconds((int)TimerInterval.MID_FREQUENTLY));
    }

    /// <summary>
    /// Refreshes the signed-in user's profile, subscription, unacknowledged event count and device
    /// registration; signed-out users get the not-signed-in reminder instead. An error from
    /// GetAccountDetails ends the run without signing out, while null details with no error sign
    /// the user out.
    /// </summary>
    private async Task DoRunOnceWork()
    {
        Console.WriteLine("Background Service: App start");

        if (_userViewModel.SignedIn)
        {
            var (details, error) = await _accountApiService.GetAccountDetails();
            
            if (error != null)
            {
                return;
            }

            if (details == null)
            {
                _userViewModel.SignOut();
                return;
            }
            
            _userViewModel.FirstName = details.FirstName;
            _userViewModel.LastName = details.LastName;
            _userViewModel.ImageUrl = await ImageHelper.GetImage(details.ImageUrl, 450);
                
            // Refreshed only when the cached subscription is invalid; ValidSubscription is read
            // again just below.
            if (!_userViewModel.ValidSubscription)
            {
                await _accountApiService.RefreshSubscription();
            }

            if (_userViewModel.ValidSubscription)
            {
                _userViewModel.EventCount = (await _socialService.GetUnacknowledgedCount())?.Count ?? 0;
            }
            
            await _notificationService.RegisterDevice();
        }
        else
        {
            await WarnAboutNotSignedIn();
        }

        if (_userViewModel != null)
        {
            if (_userViewModel.SignedIn && !_userViewModel.ValidSubscription)
            {
                // Runs on the main thread because it shows a dialog and navigates through Shell;
                // confirming opens the subscription page.
                await MainThread.InvokeOnMainThreadAsync(async () =>
                {
                    if (await _messageService.ConfirmAsync(AppRes.Account_Subscription_ExpiredTitle, AppRes.Account_Subscription_ExpiredMessage))
                    {
                        await Shell.Current.GoToAsync(nameof(DogTracks.Account.SubscriptionPage));
                    }
                });
            }
        }
    }

    private async Task DoMostFrequentlyWork()
    {
        Console.WriteLine("Background Service: Most frequent");
    }

    private async Task DoMidFrequentlyWork()
    {
        Console.WriteLine("Background Service: Mid frequent");

        // TracksUpdatedMessage is sent only when RefreshTracks reports a change.
        if (_userViewModel.ValidSubscription)
        {
            await _dogService.RefreshDogs();

            var tracksChanged = await _trackService.RefreshTracks();
            if (tracksChanged)
            {
                WeakReferenceMessenger.Default.Send(new TracksUpdatedMessage(tracksChanged));
            }

            _userViewModel.EventCount = (await _socialService.GetUnacknowledgedCount())?.Count ?? 0;
        }
    }
    
    private async Task DoLeastFrequentlyWork()
    {
        Console.WriteLine("Background Service: Least frequent");
    }

    /* Each timed method will run only 1 instance at a time */
    private void TimeElapsed(object state)
    {
        if (_paused)
            return;

        var interval = (TimerInterval)state;

        // Moves this interval's flag from 0 to 1 atomically; if an earlier tick for the same
        // interval is still working, this one returns without doing anything.
        if (!_isRunning.TryUpdate(interval, 1, 0)) //Only run once at a time
            return; //Already running

        try
        {
            // Wait keeps the flag set until the async work completes; failures arrive wrapped in
            // AggregateException and each inner exception is logged.
            Task.Run(async () =>
            {
                switch (interval)
                {
                    case TimerInterval.FIRE_ONCE:
                        await DoRunOnceWork();
                        break;

                    case TimerInterval.MOST_FREQUENTLY:
                        await DoMostFrequentlyWork();
                        break;

                    case TimerInterval.MID_FREQUENTLY:
                        await DoMidFrequentlyWork();
                        break;

                    case TimerInterval.LEAST_FREQUENTLY:
                        await DoLeastFrequentlyWork();
                        break;
                }
            }).Wait();
        }
        catch (AggregateException ex)
        {
            foreach (var exInner in ex.InnerExceptions)
                Console.WriteLine($"Background Service ERROR: {exInner.Message}");
        }
        catch (Exception ex)
        {
            Console.WriteLine($"Background Service ERROR: {ex.Message}");
        }
        finally
        {
            // Reset in finally so a failed run does not block later ticks of the same interval.
            _isRunning[interval] = 0; //Done
        }
    }

    /// <summary>
    /// Reminds only when an active iOS subscription is reported, with growing gaps: reminder 1 at
    /// once, then waits of 0, 1, 3 and 7 days before reminders 2, 3, 4 and each later one. Example:
    /// counter 3 with the last reminder 2 days ago gives 2 &lt; 3, so nothing is shown.
    /// </summary>
    private async Task WarnAboutNotSignedIn()
    {
        var (activeIos, activeAndroid) = await _subscriptionService.GetActiveSubscriptions();

        if (string.IsNullOrEmpty(activeIos))
            return;
        
        if (SettingsHelper.NotSignedInCounter == 0)
        {
            SettingsHelper.NotSignedInDateTime = DateTime.UtcNow;
            SettingsHelper.NotSignedInCounter += 1;
            await ShowNotSignedIn();
        }
        else
        {
            int daysAfter;
            if (SettingsHelper.NotSignedInCounter == 1)
            {
                daysAfter = 0;
            }
            else if (SettingsHelper.NotSignedInCounter == 2)
            {
                daysAfter = 1;
            }
            else if (SettingsHelper.NotSignedInCounter == 3)
            {
                daysAfter = 3;
            }
            else
            {
                daysAfter = 7;
            }

            // Days counts whole days, so 47 hours counts as 1.
            if ((DateTime.UtcNow - SettingsHelper.NotSignedInDateTime).Days >= daysAfter)
            {
                SettingsHelper.NotSignedInCounter += 1;
                SettingsHelper.NotSignedInDateTime = DateTime.UtcNow;
                await ShowNotSignedIn();
            }
        }
    }

    private async Task ShowNotSignedIn()
    {
        await MainThread.InvokeOnMainThreadAsync(async () =>
        {
            if (await _messageService.ConfirmAsync(AppRes.Account_Subscription_NotSignedInTitle, AppRes.Account_Subscription_NotSignedInMessage))
            {
                await Shell.Current.GoToAsync(nameof(DogTracks.Account.LoginPage));
            }
        });
    }
}
