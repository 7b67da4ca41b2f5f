/*
 * Holds a two-way bindable error flag and refresh command, runs the command from the refresh
 * button, and clears both from the close button.
 */
using DogTracks.Resources.Localization;
using System.Windows.Input;

namespace DogTracks.Controls;

public partial class ErrorControl : ContentView
{
    public static BindableProperty ErrorProperty = BindableProperty.Create(nameof(Error), typeof(bool), typeof(ErrorControl), false, BindingMode.TwoWay);
    
    public static BindableProperty RefreshProperty = BindableProperty.Create(nameof(Refresh), typeof(ICommand), typeof(ErrorControl), null, BindingMode.TwoWay);
    
    public bool Error
    {
        get { return (bool)GetValue(ErrorProperty); }
        set { SetValue(ErrorProperty, value); }
    }

    public ICommand Refresh
    {
        get { return (ICommand)GetValue(RefreshProperty); }
        set { SetValue(RefreshProperty, value); }
    }

    public ErrorControl()
    {
        InitializeComponent();
    }

    public void RefreshButton_Clicked(object sender, EventArgs e)
    {
        // Does nothing when no command is bound; the command gets a null parameter.
        Refresh?.Execute(null);
    }

    public void CloseButton_Clicked(object sender, EventArgs e)
    {
        // Both properties bind two-way, so these writes push false and null back to the bound
        // source.
        Error = false;
        Refresh = null;
    }
}
