namespace DogTracks.Account
{
    public partial class EditProfilePage : ContentPage
    {
        public EditProfilePage(EditProfileViewModel editProfileViewModel)
        {
            InitializeComponent();

            BindingContext = editProfileViewModel;
        }
    }
}
