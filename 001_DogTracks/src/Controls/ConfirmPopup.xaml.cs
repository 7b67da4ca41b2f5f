/*
 * Shows a confirmation popup whose title, message and two button captions come from the caller; it
 * closes with true on confirm and false on cancel.
 */
using CommunityToolkit.Maui.Views;

namespace DogTracks.Controls;

public partial class ConfirmPopup : Popup
{
	public ConfirmPopup(string title, string text, string cancel, string confirm)
	{
		InitializeComponent();

		TitleLabel.Text = title;
		TextLabel.Text = text;
		CancelButton.Text = cancel;
		ConfirmButton.Text = confirm;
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
