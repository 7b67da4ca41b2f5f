/*
 * Shows a popup that closes itself with a boolean result: false from the cancel button, true from
 * confirm.
 */
using CommunityToolkit.Maui.Views;

namespace DogTracks.Controls;

public partial class BackgroundPolicyPopup : Popup
{
	public BackgroundPolicyPopup()
	{
		InitializeComponent();
	}
    private void CancelButton_Clicked(object sender, EventArgs e)
    {

        Close(false);
    }

    private void ConfirmButton_Clicked(object sender, EventArgs e)
    {
        Close(true);
    }


}
