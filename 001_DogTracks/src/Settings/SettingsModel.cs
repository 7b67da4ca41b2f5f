/*
 * Exposes the app's settings to data binding as an observable view model. Most properties read and
 * write straight through the static SettingsHelper and keep no state of their own. The unit,
 * temperature, audio-interval and map-type properties are grouped like radio buttons, and each
 * setter raises change notifications for every member of its group so bound controls refresh
 * together. Map-type setters also broadcast a MapTypeChangedMessage. Audio-interval reads depend
 * on IsLoggedIn, which callers must set first.
 */
using CommunityToolkit.Mvvm.Messaging;
using DogTracks.Controls;
using BrilaTix.Helpers;
using Microsoft.Maui.Maps;
using CommunityToolkit.Mvvm.ComponentModel;

namespace DogTracks.Settings;
public partial class SettingsModel : ObservableObject
{
    /// <summary>
    /// The toolkit generates a public notifying property for each field marked ObservableProperty;
    /// these values live only in this instance, not in SettingsHelper.
    /// </summary>
    [ObservableProperty]
    public string baseUrl;
    [ObservableProperty]
    public bool prod;
    [ObservableProperty]
    public bool test;
    [ObservableProperty]
    public bool custom;
    [ObservableProperty]
    public bool developer;
    [ObservableProperty]
    public string appVersion;
    [ObservableProperty]
    public string oSType;
    [ObservableProperty]
    public string oSVersion;
    [ObservableProperty]
    public string subscriptionExpires;

    public bool UseMetric
    {
        // Metric reads true only while paces is off, so with UsePaces on, both UseMetric and
        // UseImperial read false, whatever SettingsHelper.UseMetric holds.
        get { return SettingsHelper.UseMetric && !SettingsHelper.UsePaces; }
        set
        {
            // Assigning false stores nothing, as with a deselected radio button; only selecting
            // the option writes, but all three notifications are raised either way.
            if (value == true)
            {
                SettingsHelper.UseMetric = true;
                SettingsHelper.UsePaces = false;
            }
            OnPropertyChanged("UseMetric");
            OnPropertyChanged("UseImperial");
            OnPropertyChanged("UsePaces");
        }
    }
    public bool UseImperial
    {
        get { return !SettingsHelper.UseMetric && !SettingsHelper.UsePaces; }
        set
        {
            if (value == true)
            {
                SettingsHelper.UseMetric = false;
                SettingsHelper.UsePaces = false;
            }
            OnPropertyChanged("UseImperial");
            OnPropertyChanged("UseMetric");
            OnPropertyChanged("UsePaces");
        }
    }
    public bool UsePaces
    {
        get { return SettingsHelper.UsePaces; }
        set
        {
            // Unlike metric and imperial, false is stored too; turning paces off makes metric or
            // imperial read true again, depending on the stored UseMetric flag.
            SettingsHelper.UsePaces = value;
            OnPropertyChanged("UsePaces");
            OnPropertyChanged("UseMetric");
            OnPropertyChanged("UseImperial");
        }
    }
    public bool UseCentigrades
    {
        get { return SettingsHelper.UseCentigrades; }
        set
        {
            SettingsHelper.UseCentigrades = value;
            OnPropertyChanged("UseCentigrades");
            OnPropertyChanged("UseFahrenheit");
        }
    }

    public bool UseFahrenheit
    {
        get { return !SettingsHelper.UseCentigrades; }
        set
        {
            // Fahrenheit is the inverse of the single UseCentigrades flag, so the two properties
            // can never read true at the same time.
            SettingsHelper.UseCentigrades = !value;
            OnPropertyChanged("UseFahrenheit");
            OnPropertyChanged("UseCentigrades");
        }
    }
    /// <summary>
    /// Plain field with no change notification, so changing it does not refresh bound
    /// audio-interval controls; set it before those bindings read.
    /// </summary>
    public bool IsLoggedIn;

    public bool AudioIntervalOff
    {
        get
        {
            // While logged out, Off reads true and the 50 and 100 options read false, regardless
            // of what SettingsHelper stores.
            if (!IsLoggedIn)
                return true;

            return SettingsHelper.AudioIntervalOff;
        }
        set
        {
            // When logged out the write is dropped and no notifications are raised; the 50 and 100
            // setters have no such check.
            if (!IsLoggedIn)
                return;

            if (value == true)
            {
                SettingsHelper.AudioIntervalOff = true;
            }
            OnPropertyChanged("AudioIntervalOff");
            OnPropertyChanged("AudioInterval50");
            OnPropertyChanged("AudioInterval100");
        }
    }
    public bool AudioInterval50
    {
        get
        {
            if (!IsLoggedIn)
                return false;

            return SettingsHelper.AudioInterval50;
        }
        set
        {
            // Only a true assignment is stored; assigning false leaves SettingsHelper unchanged
            // but still notifies all three properties.
            if (value == true)
            {
                SettingsHelper.AudioInterval50 = true;
            }
            OnPropertyChanged("AudioInterval50");
            OnPropertyChanged("AudioIntervalOff");
            OnPropertyChanged("AudioInterval100");
        }
    }
    public bool AudioInterval100
    {
        get
        {
            if (!IsLoggedIn)
                return false;

            return SettingsHelper.AudioInterval100;
        }
        set
        {
            if (value == true)
            {
                SettingsHelper.AudioInterval100 = true;
            }
            OnPropertyChanged("AudioInterval100");
            OnPropertyChanged("AudioIntervalOff");
            OnPropertyChanged("AudioInterval50");
        }
    }

    public bool UseStandardMap
    {
        get { return SettingsHelper.UseMapStandard; }
        set
        {
            // Only selecting a map type stores it and sends a MapTypeChangedMessage carrying the
            // matching MapType through the weak-reference messenger; deselecting sends nothing.
            if (value == true)
            {
                SettingsHelper.UseMapStandard = true;
                WeakReferenceMessenger.Default.Send(new MapTypeChangedMessage(MapType.Street));
            }
            OnPropertyChanged("UseStandardMap");
            OnPropertyChanged("UseSatelliteMap");
            OnPropertyChanged("UseHybridMap");
        }
    }
    public bool UseSatelliteMap
    {
        get { return SettingsHelper.UseMapSatellite; }
        set
        {
            if (value == true)
            {
                SettingsHelper.UseMapSatellite = true;
                WeakReferenceMessenger.Default.Send<MapTypeChangedMessage>(new MapTypeChangedMessage(MapType.Satellite));
            }
            OnPropertyChanged("UseSatelliteMap");
            OnPropertyChanged("UseStandardMap");
            OnPropertyChanged("UseHybridMap");
        }
    }
    public bool UseHybridMap
    {
        get { return SettingsHelper.UseMapHybrid; }
        set
        {
            if (value == true)
            {
                SettingsHelper.UseMapHybrid = true;
                WeakReferenceMessenger.Default.Send<MapTypeChangedMessage>(new MapTypeChangedMessage(MapType.Hybrid));
            }
            OnPropertyChanged("UseHybridMap");
            OnPropertyChanged("UseStandardMap");
            OnPropertyChanged("UseSatelliteMap");
        }
    }
    public int ProximityDistanceLimit
    {
        get { return SettingsHelper.ProximityDistanceLimit; }
        set
        {
            // Zero and negative values are ignored: the stored limit stays unchanged and no
            // notification is raised. For example, assigning 0 leaves the previous limit in place.
            if (value > 0)
            {
                SettingsHelper.ProximityDistanceLimit = value;
                OnPropertyChanged("ProximityDistanceLimit");
            }
        }
    }
    public int ProximityTimeLimit
    {
        get { return SettingsHelper.ProximityTimeLimit; }
        set
        {
            // Same rule as the distance limit: only positive values are stored and announced.
            if (value > 0)
            {
                SettingsHelper.ProximityTimeLimit = value;
                OnPropertyChanged("ProximityTimeLimit");
            }
        }
    }
}
