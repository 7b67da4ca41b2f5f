/*
 * Plain data holder for one purchasable plan, with its regular pricing, an optional offer and two
 * derived read-only values.
 */
namespace BrilaTix.Models;

public class SubscriptionModel
{
    public string ProductId { get; set; }
    public string BasePlanId { get; set; }
    public string Token { get; set; }
    public string Name { get; set; }
    public decimal Price { get; set; }
    public string LocalizedPrice { get; set; }
    public string Period { get; set; }
    public bool FreeTrialPeriod { get; set; }
    public string P2 { get; set; }
    /// <summary>
    /// Decimal division throws DivideByZeroException while Days is 0. Example: Price 30 and Days 30
    /// give 1.
    /// </summary>
    public decimal PricePerDay => Price / Days;
    public string CurrencyCode { get; set; }
    public bool Offer { get; set; }
    public decimal OfferPrice { get; set; }
    /// <summary>
    /// True only when an offer exists and its price is exactly zero.
    /// </summary>
    public bool OfferFree => Offer && OfferPrice == 0;
    public string OfferPeriod { get; set; }
    public int Days { get; set; }
    public int OfferDays { get; set; }
    public int Amount { get; set; }
    public int OfferAmount { get; set; }
    public int OfferBillingCycleCount { get; set; }
    public int BillingCycleCount { get; set; }
    public string OfferLocalizedPrice { get; set; }
    public string OfferText { get; set; }
}
