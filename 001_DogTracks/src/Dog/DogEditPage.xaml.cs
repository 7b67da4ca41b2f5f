using CommunityToolkit.Maui;

namespace DogTracks.Dog;

public partial class DogEditPage : ContentPage
{
	public DogEditPage(DogEditViewModel dogEditViewModel)
	{
		InitializeComponent();

		// Set after InitializeComponent, so the bindings declared in the XAML resolve against this
		// view model.
		BindingContext = dogEditViewModel;
	}
}
