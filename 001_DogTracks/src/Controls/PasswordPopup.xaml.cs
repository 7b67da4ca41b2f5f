using System;
using CommunityToolkit.Maui.Views;

namespace DogTracks.Controls
{
	public partial class PasswordPopup : Popup
	{
		public PasswordPopup(string title, string text, string password, string placeholder, string cancel, string confirm) {
			// InitializeComponent must run first, because it creates TitleLabel, PasswordEntry and
			// the buttons that the following lines fill in.
			InitializeComponent();
			TitleLabel.Text = title;
			TextLabel.Text = text;
			PasswordEntry.Text = password;
			PasswordEntry.Placeholder = placeholder;
			CancelButton.Text = cancel;
			ConfirmButton.Text = confirm;
		}

		private void CancelButton_Clicked(object sender, EventArgs e) {
			// Closing without a result hands the awaiting caller null, which tells a cancel apart
			// from a confirm.
			Close();
		}

		private void ConfirmButton_Clicked(object sender, EventArgs e) {
			// Returns the entered password with surrounding whitespace removed as the popup's
			// result.
			Close(PasswordEntry.Text.Trim());
		}
	}
}
