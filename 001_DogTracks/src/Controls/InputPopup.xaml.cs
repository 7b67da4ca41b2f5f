/*
 * Shows a popup with caller-supplied title, message, prefilled entry and button captions, and
 * hands back the user's input as its result.
 */
using CommunityToolkit.Maui.Views;

namespace DogTracks.Controls;

public partial class InputPopup : Popup
{
	public InputPopup(string title, string text, string inputText, string placeholder, string cancel, string confirm)
	{
		InitializeComponent();

		TitleLabel.Text = title;
		TextLabel.Text = text;
		InputEntry.Text = inputText;
		InputEntry.Placeholder = placeholder;
		CancelButton.Text = cancel;
		ConfirmButton.Text = confirm;
	}

	private void CancelButton_Clicked(object sender, EventArgs e)
	{
		Close();
	}

	private void ConfirmButton_Clicked(object sender, EventArgs e)
	{
		// Trimming drops leading and trailing spaces, so "  Rex " returns "Rex".
		Close(InputEntry.Text.Trim());
	}
}
