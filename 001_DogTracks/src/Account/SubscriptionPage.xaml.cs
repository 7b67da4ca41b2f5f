/*
 * Builds the subscription page from its XAML and binds it to the view model passed in.
 */
using DogTracks.Resources.Localization;

namespace DogTracks.Account;

public partial class SubscriptionPage : ContentPage
{
    public SubscriptionPage(SubscriptionPageViewModel subscriptionPageViewModel)
    {
        InitializeComponent();
        BindingContext = subscriptionPageViewModel;
    }
}
