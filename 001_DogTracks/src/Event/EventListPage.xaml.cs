/*
 * Loads the page's compiled XAML and binds it to the event list view model passed in.
 */
namespace DogTracks.Event;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class EventListPage : ContentPage
{
	public EventListPage( EventListViewModel eventListViewModel )
	{
		InitializeComponent();
		// Bindings declared in the XAML resolve against this view model.
		BindingContext = eventListViewModel;
	}
}
