/*
 * Holds editable profile fields. The toolkit's source generator turns each marked field into a
 * property that raises change notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace DogTracks.Account
{
    public partial class EditProfileModel : ObservableObject
    {
        [ObservableProperty]
        public string id;

        [ObservableProperty]
        public string firstName;

        [ObservableProperty]
        public string lastName;

        [ObservableProperty]
        public string email;

        [ObservableProperty]
        public string imageUrl;
    }
}
