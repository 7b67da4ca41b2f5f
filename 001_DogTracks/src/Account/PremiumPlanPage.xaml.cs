/*
 * Builds the page's XAML layout and binds it to the supplied view model.
 */
namespace DogTracks.Account;

public partial class PremiumPlanPage
{
	public PremiumPlanPage(PremiumPlanPageViewModel premiumPlanPageViewModel)
	{
		InitializeComponent();
		// The page's XAML bindings read from this object.
		this.BindingContext = premiumPlanPageViewModel;
	}
}
