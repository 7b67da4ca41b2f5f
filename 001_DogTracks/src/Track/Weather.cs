/*
 * Holds a weather entry's key, type and image; marked fields get generated properties that raise
 * change notifications.
 */
using System;
using Microsoft.Maui.Controls;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Messaging;

namespace DogTracks.Track;

public partial class Weather : ObservableObject
{
    [ObservableProperty]
    public string key;
    /// <summary>
    /// Plain field: assigning it raises no change notification.
    /// </summary>
    public string Type;
    [ObservableProperty]
    public ImageSource imageSource;

}
