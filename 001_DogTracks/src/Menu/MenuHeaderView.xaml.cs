/*
 * Builds the menu header from its compiled XAML, then binds it to a MenuHeaderViewModel obtained
 * from ServiceProvider.
 */
using DogTracks.Shared;
using Microsoft.Maui.Controls.Xaml;


namespace DogTracks.Menu
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MenuHeaderView : ContentView
    {
        public MenuHeaderView()
        {
            InitializeComponent();
            BindingContext = ServiceProvider.GetService<MenuHeaderViewModel>();
        }
    }
}
