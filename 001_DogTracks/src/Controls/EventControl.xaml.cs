/*
 * Exposes an EventViewModel as a bindable property, so XAML can bind an event into this reusable
 * view.
 */
using DogTracks.Event;

namespace DogTracks.Controls;

public partial class EventControl : ContentView
{
	/// <summary>
	/// With no default given, Event reads null until something sets it.
	/// </summary>
	public static BindableProperty EventProperty = BindableProperty.Create(nameof(Event), typeof(EventViewModel), typeof(EventControl));

	public EventViewModel Event
	{
		get => (EventViewModel)GetValue(EventProperty);
		set => SetValue(EventProperty, value);
	}

	public EventControl()
	{
		InitializeComponent();
	}
}
