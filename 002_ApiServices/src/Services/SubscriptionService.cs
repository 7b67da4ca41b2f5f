/*
 * Reads subscription products and purchases from the platform store through the in-app billing
 * plugin, and turns Android offer details into SubscriptionModel entries for display. Each public
 * method connects to the billing client, does its work and disconnects in a finally block.
 * Exceptions are swallowed, and callers get empty, null or false results instead. GetSubscriptions
 * asks for both subscription IDs but parses only the "online_sync" product. Each Android base plan
 * becomes one model, with prices converted from micros and ISO 8601 billing periods turned into
 * day counts.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BrilaTix.Models;
using Microsoft.Extensions.Localization;
using Microsoft.Maui.Storage;
using Plugin.InAppBilling;

namespace BrilaTix.Services;

/// <summary>
/// Service for managing subscriptions.
/// </summary>
public class SubscriptionService
{
    private readonly ILocalizer _localizer;
    /// <summary>
    /// Product IDs requested from the store; GetSubscriptions then keeps only the first one.
    /// </summary>
    private readonly string[] _subscriptionIds = new[] {"online_sync", "online_sync_year"};

    public SubscriptionService(ILocalizer localizer)
    {
        _localizer = localizer;
    }


    /// <summary>
    /// Gets information from the active subscription. The first value is a token that can be used at the backend,
    /// while the second is the subscription ID selected during payment.
    /// </summary>
    /// <returns></returns>
    public async Task<(string? token, string? subscriptionId)> GetActiveSubscriptions()
    {
        var billing = CrossInAppBilling.Current;

        try
        {
            // A failed connection returns (null, null), and the finally block still disconnects.
            if (!await billing.ConnectAsync())
            {
                return (null, null);
            }

            var purchases = await billing.GetPurchasesAsync(ItemType.Subscription);

            foreach (var purchase in purchases)
            {
                // Assuming only one value will be returned, we are only using the first one.
                return (purchase.PurchaseToken, purchase.ProductId);
            }
        }
        catch (Exception)
        {
            // Ignored
        }
        finally
        {
            // Runs on every exit path, including the early returns inside the try.
            await billing.DisconnectAsync();
        }

        // Reached when there are no purchases, the connection fails or an exception is thrown.
        return (null, null);
    }
    public async Task<IEnumerable<SubscriptionModel>> GetSubscriptions()
    {
        var billing = CrossInAppBilling.Current;

        try
        {
            if (!await billing.ConnectAsync())
            {
                return Enumerable.Empty<SubscriptionModel>();
            }

            var result = await billing.GetProductInfoAsync(ItemType.Subscription, _subscriptionIds);

            // We are seeing a weird test connection when connecting for the first time.
            // This will ignore that test item. The test items will also not be shown in the subscription list.
            var subscription = result.FirstOrDefault(x => x.ProductId == "online_sync");

            // Yields an empty sequence when the product is missing or has no Android extras, so
            // only Android offer data is ever turned into models.
            return ParseSubscription(subscription);
        }
        catch (Exception)
        {
            // Ignored
        }
        finally
        {
            await billing.DisconnectAsync();
        }

        return Enumerable.Empty<SubscriptionModel>();
    }

    public async Task<(bool success, string? purchaseToken)> PurchaseSubscription(string productId, string offerToken)
    {
        var billing = CrossInAppBilling.Current;

        try
        {
            if (!await billing.ConnectAsync())
            {
                return (false, null);
            }
            // The offer token picks which Android offer the store charges for; it comes from
            // SubscriptionModel.Token as built in ParseAndroidSubscription.
            var purchase = await billing.PurchaseAsync(productId, ItemType.Subscription, null, null, offerToken);

            var purchaseToken = purchase.PurchaseToken;
            // The token is saved before finalization, so it stays stored even if finalizing fails,
            // throws or returns nothing.
            Preferences.Set("PurchaseToken",purchaseToken);

            var result = (await billing.FinalizePurchaseAsync(new[] { purchase.TransactionIdentifier })).ToList();

            // Success is the Item2 flag of the first finalize result; an empty result gives
            // (false, null) even though the token was already saved.
            return result.Any() ? (result.First().Item2, purchaseToken) : new ValueTuple<bool, string?>(false, null);
        }
        catch (Exception)
        {
            // Ignored
        }
        finally
        {
            await billing.DisconnectAsync();
        }

        return new ValueTuple<bool, string?>(false, null);
    }
    private IEnumerable<SubscriptionModel> ParseSubscription(
        InAppBillingProduct? inAppBillingProduct)
    {
        if (inAppBillingProduct?.AndroidExtras != null)
        {
            return ParseAndroidSubscription(inAppBillingProduct);
        }

        return new List<SubscriptionModel>();
    }

    private IEnumerable<SubscriptionModel> ParseAndroidSubscription(
        InAppBillingProduct inAppBillingProduct)
    {
        var subscriptions = new List<SubscriptionModel>();
        var subscriptionOfferDetails = inAppBillingProduct.AndroidExtras!.SubscriptionOfferDetails;
        // Entries without an OfferId are the plain base plans; grouping by BasePlanId lists each
        // plan once, in first-seen order, so a plan that appears only with offers is never listed.
        var basePlans = subscriptionOfferDetails.Where(x => x.OfferId == null).GroupBy(x => x.BasePlanId)
            .Select(x => x.First()).Select(x => x.BasePlanId);

        foreach (var planId in basePlans)
        {
            // A discounted or trial offer on the plan is preferred, and the plain base plan entry
            // is the fallback.
            var selectedOffer = subscriptionOfferDetails.FirstOrDefault(x => x.BasePlanId == planId && x.OfferId != null);
            selectedOffer ??= subscriptionOfferDetails.FirstOrDefault(x => x.BasePlanId == planId && x.OfferId == null);

            if (selectedOffer?.PricingPhases == null)
            {
                continue;
            }

            // Phases are ranked by price, highest first, and the top two are kept. For a free week
            // followed by 4,990,000 micros, the paid phase becomes the base and the free week
            // becomes the trial.
            var priceOrderedPhases = selectedOffer.PricingPhases
                .OrderByDescending(x => x.PriceAmountMicros)
                .Take(2)
                .ToList();

            var basePhase = priceOrderedPhases.FirstOrDefault();
            if (basePhase == null)
            {
                continue;
            }

            PricingPhase? trialPhase = null;
            if (priceOrderedPhases.Count > 1)
            {
                // The second-highest phase is treated as the introductory or trial phase.
                trialPhase = priceOrderedPhases.ToArray()[1];
            }

            // Price conversion divides micros by one million and rounds to two places away from
            // zero, so 1,234,567 micros becomes 1.23. Name uses the plural key when amount is
            // above 1; P3M gives "3" plus the text for Account_Subscription_Months. Offer is set
            // only when the trial period parsed to more than zero days, and OfferPrice stays zero
            // for a free trial.
            var (days, amount, billingCycleCount, period) = ParseTime(basePhase);

            var (offerDays, offerAmount, offerBillingCycleCount, offerPeriod) = ParseTime(trialPhase);

            subscriptions.Add(new SubscriptionModel
            {
                ProductId = inAppBillingProduct.ProductId,
                BasePlanId = selectedOffer.BasePlanId,
                Token = selectedOffer.OfferToken,
                Price = decimal.Round(basePhase.PriceAmountMicros / 1000000m, 2, MidpointRounding.AwayFromZero),
                Name =
                    $"{amount} {(amount > 1 ? _localizer.GetString($"Account_Subscription_{period}s") : _localizer.GetString($"Account_Subscription_{period}"))}",
                CurrencyCode = basePhase.PriceCurrencyCode,
                LocalizedPrice = basePhase.FormattedPrice,
                Days = days,
                Amount = amount,
                Period = period,
                BillingCycleCount = billingCycleCount,
                FreeTrialPeriod = false,
                Offer = offerDays > 0,
                OfferPrice = trialPhase is { PriceAmountMicros: > 0 }
                    ? decimal.Round(trialPhase.PriceAmountMicros / 1000000m, 2, MidpointRounding.AwayFromZero)
                    : decimal.Zero,
                OfferLocalizedPrice = trialPhase?.FormattedPrice,
                OfferDays = offerDays,
                OfferAmount = offerAmount,
                OfferPeriod = offerPeriod,
                OfferBillingCycleCount = offerBillingCycleCount
            });
        }

        return subscriptions;
    }

    /// <summary>
    /// Parses a billing period that starts with "P" and ends in a single unit letter. Years count
    /// as 365 days, months as 30 and weeks as 7. For "P3M", the text after the P is "3M", dropping
    /// the unit leaves "3", and the result is amount 3, 90 days, "Month".
    /// </summary>
    private (int days, int amount, int billingCycleCount, string period) ParseTime(PricingPhase? pricingPhase)
    {
        var days = 0;
        var amount = 0;
        var billingCycleCount = 0;
        // "Month" is the default, kept for a null phase and for any unit letter not matched below.
        var period = "Month";

        if (pricingPhase == null)
        {
            return (days, amount, billingCycleCount, period);
        }

        billingCycleCount = pricingPhase.BillingCycleCount;
        var p = pricingPhase.BillingPeriod;

        if (p.StartsWith("P") && p.EndsWith("Y"))
        {
            var periodValue = p.Substring(1);
            // If the number does not parse, amount and days stay 0 while the period is still set.
            // "P1Y6M" ends in M, and "1Y6" fails to parse, so it gives 0 days and "Month".
            if (int.TryParse(periodValue.Remove(periodValue.Length - 1), out var periodAmount))
            {
                amount = periodAmount;
                days = periodAmount * 365;
            }

            period = "Year";
        }
        else if (p.StartsWith("P") && p.EndsWith("M"))
        {
            var periodValue = p.Substring(1);
            if (int.TryParse(periodValue.Remove(periodValue.Length - 1), out var periodAmount))
            {
                amount = periodAmount;
                // A month is counted as 30 days whatever its calendar length, so P1M gives 30.
                days = periodAmount * 30;
            }

            period = "Month";
        }
        else if (p.StartsWith("P") && p.EndsWith("W"))
        {
            var periodValue = p.Substring(1);
            if (int.TryParse(periodValue.Remove(periodValue.Length - 1), out var periodAmount))
            {
                amount = periodAmount;
                days = periodAmount * 7;
            }

            period = "Week";
        }
        else if (p.StartsWith("P") && p.EndsWith("D"))
        {
            var periodValue = p.Substring(1);
            if (int.TryParse(periodValue.Remove(periodValue.Length - 1), out var periodAmount))
            {
                amount = periodAmount;
                days = periodAmount;
            }

            period = "Day";
        }

        return (days, amount, billingCycleCount, period);
    }
}
