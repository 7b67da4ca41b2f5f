/*
 * Shows a popup that asks for a username and password, prefilled and with placeholder texts from
 * the caller. Confirm closes it with both entries as the result, and cancel closes it with no
 * result.
 */
using CommunityToolkit.Maui.Views;

namespace DogTracks.Controls;

public partial class CredentialsPopup : Popup
{
	public CredentialsPopup(string title, string text, string username, string password, string placeholderUsername, string placeholderPassword, string cancel, string confirm)
	{
		InitializeComponent();

		TitleLabel.Text = title;
		TextLabel.Text = text;
		UsernameEntry.Text = username;
		UsernameEntry.Placeholder = placeholderUsername;
		PasswordEntry.Text = password;
		PasswordEntry.Placeholder = placeholderPassword;
		CancelButton.Text = cancel;
		ConfirmButton.Text = confirm;
	}

	private void CancelButton_Clicked(object sender, EventArgs e)
	{
		Close();
	}

	private void ConfirmButton_Clicked(object sender, EventArgs e)
	{
		// The result is a two-element array of username then password, each trimmed. An entry
		// whose Text is null gives null in its slot, so callers check both.
		Close(new[] { UsernameEntry.Text?.Trim(), PasswordEntry.Text?.Trim() });
	}
}
