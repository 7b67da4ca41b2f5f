/*
 * Builds the page's XAML layout and binds it to the friend list view model the caller passes in.
 */
using DogTracks.Resources.Localization;
using BrilaTix.Models;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Controls.Xaml;

namespace DogTracks.Friends
{
    public partial class FriendListPage : ContentPage
    {
        public FriendListPage(FriendListViewModel friendListViewModel)
        {
            InitializeComponent();
            // Set after InitializeComponent, so the XAML bindings resolve against this view model.
            BindingContext = friendListViewModel;
        }
    }
}
