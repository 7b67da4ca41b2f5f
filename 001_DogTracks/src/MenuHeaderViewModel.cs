/*
 * Backs the flyout menu header: it exposes the shared user view model for binding and offers
 * commands to sign out after confirmation, or to close the flyout and navigate to login or profile
 * editing.
 */
using DogTracks.Resources.Localization;
using DogTracks.Services;
using BrilaTix.Shared;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

namespace DogTracks
{
    public partial class MenuHeaderViewModel : ObservableObject
    {
        private readonly IMessageService _messageService;

        public MenuHeaderViewModel(IUserViewModel userViewModel, IMessageService messageService)
        {
            _messageService = messageService;
            User = userViewModel;
        }

        public IUserViewModel User { get; }

        /// <summary>
        /// Generated as SignOutCommand; User.SignOut runs only when the user confirms the popup,
        /// and a cancel leaves the session as it is.
        /// </summary>
        [RelayCommand]
        async Task SignOut()
        {
            var result = await _messageService.ConfirmAsync(AppRes.LeftMenu_LogoutPopupTitle, AppRes.LeftMenu_LogoutPopupMessage);

            if (result)
                User.SignOut();

            return;
        }

        [RelayCommand]
        async Task SignIn()
        {
            Shell.Current.FlyoutIsPresented = false;
            await Shell.Current.GoToAsync("LoginPage");
        }

        [RelayCommand]
        async Task EditProfile()
        {
            Shell.Current.FlyoutIsPresented = false;
            await Shell.Current.GoToAsync("EditProfilePage");
        }
    }
}
