/*
 * Drives a subscription screen. Init loads the offered plans, sorts them by daily price and builds
 * their display text. It then looks for an existing store subscription token; if the account
 * service verifies it, it refreshes a signed-in user or sends a guest to registration. Selecting a
 * plan runs the purchase, logs a success or failure analytics event with price and currency, and
 * follows the same signed-in or registration branch. Cancel signs out a signed-in user and returns
 * to the root; otherwise it goes back one page.
 */
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DogTracks.Services;
using DogTracks.Shared;
using BrilaTix.Enums;
using BrilaTix.Helpers;
using BrilaTix.Models;
using BrilaTix.Services;
using BrilaTix.Shared;
using System.Collections.ObjectModel;
using System.Globalization;

namespace DogTracks.Account;

public partial class SubscriptionPageViewModel : BasePageViewModel
{
    #region Private members

    private readonly SubscriptionService _subscriptionService;
    private readonly IAccountService _accountService;
    private readonly IMessageService _messageService;
    private readonly ILocalizer _localizer;
    private readonly IFirebaseAnalyticsService _firebaseAnalyticsService;

    #endregion Private members
    
    /// <summary>
    /// Initializes a new instance of the SubscriptionPageViewModel class.
    /// </summary>
    public SubscriptionPageViewModel(SubscriptionService subscriptionService, IUserViewModel userViewModel, IAccountService accountService,
        IMessageService messageService, ILocalizer localizer, IFirebaseAnalyticsService firebaseAnalyticsService) : base(firebaseAnalyticsService)
    {
        _subscriptionService = subscriptionService;
        User = userViewModel;
        _accountService = accountService;
        _messageService = messageService;
        _localizer = localizer;
        _firebaseAnalyticsService = firebaseAnalyticsService;
    }

    #region Public properties

    /// <summary>
    /// The toolkit generates the bindable properties (Subscriptions, SelectedSubscription, YouSave,
    /// FreeTrial) from these fields.
    /// </summary>
    [ObservableProperty]
    public ObservableCollection<SubscriptionModel>? subscriptions;

    [ObservableProperty]
    public SubscriptionModel? selectedSubscription;

    [ObservableProperty]
    public string youSave = "";

    [ObservableProperty]
    public bool freeTrial;

    public IUserViewModel User { get; }

    #endregion

    #region Public Methods

    protected override async Task Init()
    {
        var subscriptions = await _subscriptionService.GetSubscriptions();
        // The list must be assigned before ParseSubscriptions runs, because that method reads
        // Subscriptions; sorting puts the lowest daily price first.
        Subscriptions = subscriptions.OrderBy(x => x.PricePerDay).ToObservableCollection();
        ParseSubscriptions();

        var (token, productId) = await _subscriptionService.GetActiveSubscriptions();

        // Without a token there is no existing purchase to restore, so the page just shows the
        // plans.
        if (string.IsNullOrWhiteSpace(token))
            return;

        var verifyResponse = await _accountService.VerifySubscription(token, productId);
        if (!verifyResponse.success)
            return;

        // A verified existing purchase is refreshed on the account for a signed-in user, while a
        // guest must register first.
        if (User.SignedIn)
            await RefreshSubscription(token, productId);
        else
            await NavigateToRegistrationPage();
    }

    [RelayCommand]
    private async Task OnSubscriptionSelected(SubscriptionModel? subscription)
    {
        if (subscription == null)
            return;

        try
        {
            Loading = true;

            var productId = subscription.ProductId;
            (var purchaseResult, string? token) = await _subscriptionService.PurchaseSubscription(productId, subscription.Token);

            // The counter is reset after any purchase call that returns, successful or not; it is
            // left unchanged if the purchase throws.
            SettingsHelper.NotSignedInCounter = 0;

            if (purchaseResult)
            {
                _firebaseAnalyticsService.Log(EventName.subscription, new Dictionary<ParamName, string>
                {
                    { ParamName.value, "success" },
                    { ParamName.item_id, productId },
                    { ParamName.price, subscription.Price.ToString(CultureInfo.InvariantCulture) },
                    { ParamName.currency, subscription.CurrencyCode },
                });
            }
            else
            {
                _firebaseAnalyticsService.Log(EventName.subscription, new Dictionary<ParamName, string>
                {
                    { ParamName.value, "failure" },
                    { ParamName.item_id, productId },
                    { ParamName.price, subscription.Price.ToString(CultureInfo.InvariantCulture) },
                    { ParamName.currency, subscription.CurrencyCode },
                });
            }

            // A signed-in user always gets a refresh attempt with the token the purchase returned,
            // even after a failure, while a guest goes to registration only on success.
            if (User.SignedIn)
                await RefreshSubscription(token, productId);
            else
                 if (purchaseResult)
                    await NavigateToRegistrationPage();

        }
        catch (Exception ex)
        {
            string message = ex.Message;
            // The user sees only the generic localized error title and message, never the
            // exception text.
            await _messageService.AlertAsync(_localizer.GetString("Core_ErrorTitleLabel"), _localizer.GetString("Core_ErrorMessageLabel"));
        }
        finally
        {
            // Runs on success, failure and exception alike, so the loading state is always
            // cleared.
            Loading = false;
        }
    }

    [RelayCommand]
    public async Task Cancel()
    {
        // A signed-in user is signed out before returning to the root page, while a guest simply
        // goes back one page.
        if (User.SignedIn)
        {
            User.SignOut();
            await Shell.Current.Navigation.PopToRootAsync();
        }
        else
        {
            await Shell.Current.GoToAsync("..");
        }
    }
    #endregion
    #region Private methods

    private static async Task NavigateToRegistrationPage()
    {
        // Removes the last page on the navigation stack before opening RegisterPage, so going back
        // from registration skips it.
        var prevPage = Shell.Current.Navigation.NavigationStack.LastOrDefault();
        if (prevPage != null)
            Shell.Current.Navigation.RemovePage(prevPage);

        await Shell.Current.GoToAsync("RegisterPage");
    }   

    /// <summary>
    /// Navigates back only when the account service reports success; otherwise the user stays on
    /// this page.
    /// </summary>
    private async Task<bool> RefreshSubscription(string token, string productId)
    {
        var verifyResult = await _accountService.RefreshSubscription(token, productId);
        if (verifyResult.success)
        {
            await Shell.Current.GoToAsync("..");
            return true;
        }
        return false;
    }

    private void ParseSubscriptions()
    {
        FreeTrial = Subscriptions.Any(x => x.OfferFree);
        // Savings need at least two plans; with fewer, YouSave keeps its current value, which
        // starts as an empty string.
        if (Subscriptions.Count > 1)
        {
            var mostExpensive = subscriptions.MaxBy(x => x.PricePerDay);
            var leastExpensive = subscriptions.MinBy(x => x.PricePerDay);
            if (mostExpensive == null || leastExpensive == null)
                return;

            // Uses the first specific culture whose region currency matches the cheapest plan's,
            // so the savings show that currency's symbol; if none matches, the culture is null and
            // formatting uses the current culture.
            var cultureInfo = CultureInfo.GetCultures(CultureTypes.SpecificCultures)
                .FirstOrDefault(x => new RegionInfo(x.Name).ISOCurrencySymbol == leastExpensive.CurrencyCode);

            leastExpensive.Name += " *";

            // Monthly difference between the dearest and cheapest daily rates: for 0.50 and 0.30
            // this is 0.20 × 365 / 12 = 6.0833, which rounds to 6.08.
            var savings = string.Format(cultureInfo, "{0:C}", decimal.Round((mostExpensive.PricePerDay - leastExpensive.PricePerDay) * 365 / 12, 2));
            YouSave = _localizer.GetString("Account_Subscription_YouSave", savings);

            string percent = string.Format("{0} %", decimal.Round((mostExpensive.PricePerDay - leastExpensive.PricePerDay) / mostExpensive.PricePerDay * 100, 0));
        }

        foreach (var subscription in Subscriptions)
        {
            // The period label comes from a key built from OfferPeriod, and a missing entry gives
            // an empty string.
            string period = _localizer.GetString($"Account_Subscription_{subscription.OfferPeriod}")?.Value ?? string.Empty;
            if (subscription.Offer)
            {
                if (subscription.OfferFree)
                {
                    // For free trials, an OfferAmount above 1 selects the plural key ending in
                    // "s"; for example, an amount of 2 gives "(2 <plural period> <free trial>)" in
                    // lower case, and continue skips the paid-offer text.
                    subscription.OfferText = $"({subscription.OfferAmount} {(subscription.OfferAmount > 1 ? _localizer.GetString($"Account_Subscription_{subscription.OfferPeriod}s")?.Value.ToLower() 
                        : _localizer.GetString($"Account_Subscription_{subscription.OfferPeriod}")?.Value.ToLower())} {_localizer.GetString("Account_Subscription_Free_Trial")?.Value.ToLower()})";

                    continue;
                }

                // The plural key is chosen only when OfferBillingCycleCount exceeds 1, and it
                // falls back to an empty string when missing.
                string amount = _localizer.GetString($"Account_Subscription_{subscription.OfferPeriod}{(subscription.OfferBillingCycleCount > 1 ? "s" : string.Empty)}")?.Value ?? string.Empty;
                // The format receives the cycle count, period word, offer price and period, then
                // the regular price and period, in that order.
                subscription.OfferText = $"({_localizer.GetString("Account_Subscription_X_For", 
                        subscription.OfferBillingCycleCount,
                        amount.ToLower(),
                        subscription.OfferLocalizedPrice,
                        period.ToLower(),
                        subscription.LocalizedPrice,
                        period.ToLower())})";
            }
        }
    }

    #endregion
}
