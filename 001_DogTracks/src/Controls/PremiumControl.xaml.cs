/*
 * Code-behind for a premium prompt control that holds the current user view model in a bindable
 * property and sends each button tap to a Shell route named after an account page.
 */
using BrilaTix.Shared;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Shapes;

namespace DogTracks.Controls
{
    public partial class PremiumControl
    {
        /// <summary>
        /// One-way, null by default; the constructor sets it, and an outside binding can replace
        /// that value.
        /// </summary>
        public static BindableProperty UserProperty
            = BindableProperty.Create(
                nameof(User),
                typeof(IUserViewModel),
                typeof(IUserViewModel),
                null,
                BindingMode.OneWay);

        public IUserViewModel User
        {
            get => (IUserViewModel)GetValue(UserProperty);
            set => SetValue(UserProperty, value);
        }

        public PremiumControl()
        {
            InitializeComponent();

            // Set after InitializeComponent so bindings in the XAML see the change.
            User = ServiceProvider.Current.GetService<IUserViewModel>();
        }

        public async void PurchaseSubscriptionButton_Clicked(object sender, System.EventArgs e)
        {
            await Shell.Current.GoToAsync(nameof(Account.SubscriptionPage));
        }

        public async void SignInButton_Clicked(object sender, System.EventArgs e)
        {
            await Shell.Current.GoToAsync(nameof(Account.LoginPage));
        }

        /// <summary>
        /// Goes to the same subscription route as the purchase button.
        /// </summary>
        public async void RegisterButton_Clicked(object sender, System.EventArgs e)
        {
            await Shell.Current.GoToAsync(nameof(Account.SubscriptionPage));
        }
    }
}
