/*
 * Shows a popup with caller-supplied title, message and button caption, and closes itself when the
 * button is clicked.
 */
using System;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Graphics;

namespace DogTracks.Controls;

public partial class AlertPopup : Popup
{
	public AlertPopup(string title, string text, string close)
	{
		// Must run first, because it builds the XAML-named labels and button that the next lines
		// set.
		InitializeComponent();
		TitleLabel.Text = title;
		TextLabel.Text = text;
		CloseButton.Text = close;
	}
	
	private void CloseButton_Clicked(object sender, EventArgs e)
	{
		Close();
	}
}
