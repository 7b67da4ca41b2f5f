using System;
using Microsoft.Maui.Controls;
using Microsoft.Toolkit.Mvvm.ComponentModel;
using Microsoft.Toolkit.Mvvm.Messaging;

namespace DogTracks.Track;

public partial class Weather : ObservableObject
{
    [ObservableProperty]
    public string key;
    public string Type;
    [ObservableProperty]
    public ImageSource imageSource;

}
