// Stand-in for Plugin.InAppBilling: the store connection of an UNPAID phone (no purchases; a purchase does not go through).
namespace Plugin.InAppBilling;

public enum ItemType
{
    InAppPurchase,
    Subscription
}

public partial class InAppBillingPurchase
{
    public string ProductId { get; set; }
    public string PurchaseToken { get; set; }
    public string TransactionIdentifier { get; set; }
}

public partial class PricingPhase
{
    public long PriceAmountMicros { get; set; }
    public string PriceCurrencyCode { get; set; }
    public string FormattedPrice { get; set; }
    public int BillingCycleCount { get; set; }
    public string BillingPeriod { get; set; }
}

public partial class SubscriptionOfferDetail
{
    public string BasePlanId { get; set; }
    public string OfferId { get; set; }
    public string OfferToken { get; set; }
    public List<PricingPhase> PricingPhases { get; set; } = new();
}

public partial class InAppBillingProductAndroidExtras
{
    public List<SubscriptionOfferDetail> SubscriptionOfferDetails { get; set; } = new();
}

public partial class InAppBillingProduct
{
    public string ProductId { get; set; }
    public InAppBillingProductAndroidExtras AndroidExtras { get; set; }
}

public partial interface IInAppBilling
{
    Task<bool> ConnectAsync();
    Task DisconnectAsync();
    Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
    Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);
    Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null,
        string obfuscatedProfileId = null, string subOfferToken = null);
    Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier);
}

public partial class InAppBillingImplementation : IInAppBilling
{
    private readonly List<InAppBillingPurchase> _purchases = new();

    /// <summary>For tests only: records a purchase as if the store had taken the payment.</summary>
    public void AddPurchaseForTest(InAppBillingPurchase purchase)
    {
        lock (_purchases)
            _purchases.Add(purchase);
    }

    /// <summary>
    /// Reports a connection without contacting any store.
    /// </summary>
    public Task<bool> ConnectAsync() => Task.FromResult(true);

    public Task DisconnectAsync() => Task.CompletedTask;

    public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
    {
        // Ignores itemType and copies every recorded purchase; the plugin asks the store for that
        // type only.
        lock (_purchases)
            return Task.FromResult<IEnumerable<InAppBillingPurchase>>(_purchases.ToList());
    }

    /// <summary>The store's catalogue: each product asked for has a monthly and a yearly base plan (prices in SEK).</summary>
    public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds) =>
        Task.FromResult(productIds.Select(id => new InAppBillingProduct
        {
            ProductId = id,
            AndroidExtras = new() { SubscriptionOfferDetails = { Plan("monthly", "P1M", 49), Plan("yearly", "P1Y", 399) } }
        }).ToList().AsEnumerable());

    private static SubscriptionOfferDetail Plan(string id, string period, int kronor) => new()
    {
        BasePlanId = id,
        OfferToken = id,
        PricingPhases = { new() { PriceAmountMicros = kronor * 1_000_000L, PriceCurrencyCode = "SEK", FormattedPrice = $"{kronor},00 kr", BillingPeriod = period } }
    };

    /// <summary>
    /// Throws at call time for every product, not through the returned task, where the plugin would
    /// start the store's payment flow.
    /// </summary>
    public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, string obfuscatedAccountId = null,
        string obfuscatedProfileId = null, string subOfferToken = null) =>
        throw new InvalidOperationException($"The purchase of {productId} did not go through: this phone has no payment.");

    public Task<IEnumerable<(string Id, bool Success)>> FinalizePurchaseAsync(params string[] transactionIdentifier)
    {
        // Success only for ids recorded by AddPurchaseForTest; the plugin asks the store to
        // acknowledge them.
        lock (_purchases)
            return Task.FromResult(transactionIdentifier
                .Select(id => (id, _purchases.Any(p => p.TransactionIdentifier == id))).ToList().AsEnumerable());
    }
}

public static partial class CrossInAppBilling
{
    public static IInAppBilling Current { get; } = new InAppBillingImplementation();
}
