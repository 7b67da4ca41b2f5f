/*
 * Builds the page from its XAML layout and sets the DogListViewModel it receives as binding
 * context, so the markup's bindings resolve against that view model.
 */
using CommunityToolkit.Maui.Converters;
using DogTracks.Resources.Localization;

namespace DogTracks.Dog;

public partial class DogListPage : ContentPage
{
    public DogListPage(DogListViewModel dogListViewModel)
    {
        InitializeComponent();

        BindingContext = dogListViewModel;
    }

    void OnAddTrackClicked(object sender, EventArgs e)
    {
        
    }

    protected override void OnNavigatedTo(NavigatedToEventArgs args)
    {
        base.OnNavigatedTo(args);
    }
}
