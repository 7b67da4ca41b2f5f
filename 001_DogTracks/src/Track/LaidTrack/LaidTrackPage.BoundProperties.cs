/*
 * Exposes the page's view-model state to XAML bindings by forwarding each property and command
 * either to the LaidTrackViewModel held in BindingContext or to that view model's LaidTrackModel.
 * Every accessor re-reads BindingContext on each access, so values follow whatever context is
 * current, and none of these members stores a value of its own. While the context is absent or of
 * another type, getters yield null or the type's default and setters discard what is written. Five
 * separate blind-track flags all read and write one model field.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Maui.Converters;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Maui.Views;
using Microsoft.Maui.Maps;
using Application = Microsoft.Maui.Controls.Application;

namespace DogTracks.Track.LaidTrack;

public partial class LaidTrackPage : ContentPage
{
    /// <summary>
    /// The as cast turns a BindingContext of any other type into null instead of throwing, and
    /// every guard below tests against that null.
    /// </summary>
    private LaidTrackViewModel LaidTrackViewModel => BindingContext as LaidTrackViewModel;

    #region BOUND NON SYNCABLE PROPERTIES

    #region Track name

    public string TrackName
    {
        // Model-backed members need two checks, the view model and its LaidTrackModel; if either
        // is null the name reads as null and a write is dropped without error.
        get => LaidTrackViewModel?.LaidTrackModel is not { } model ? null : model.TrackName;
        set
        {
            if (LaidTrackViewModel?.LaidTrackModel is not null)
                LaidTrackViewModel.LaidTrackModel.TrackName = value;
        }
    }

    #endregion

    #region Command

    /// <summary>
    /// Command members are evaluated on each read, so a binding that reads before the view model is
    /// assigned gets null and a later read gets the view model's instance.
    /// </summary>
    public IAsyncRelayCommand StartupCommand => LaidTrackViewModel == null ? null : LaidTrackViewModel.StartupCommand;

    #endregion

    #region Show Sheet

    public IRelayCommand ShowBottomSheetCommand =>
        LaidTrackViewModel == null ? null : LaidTrackViewModel.ShowBottomSheetCommand;

    #endregion

    #region Loading

    public bool Loading
    {
        // For a bool, default is false, so an unbound page reports that it is not loading.
        get => LaidTrackViewModel is not { } viewModel ? default : viewModel.Loading;

        set
        {
            if (LaidTrackViewModel is not null)
                LaidTrackViewModel.Loading = value;
        }
    }

    #endregion

    #region DistanceDog

    public double DistanceDog
    {
        // Reads 0 while unbound; unlike the blind-track flags, this value lives on the view model
        // itself rather than on LaidTrackModel.
        get => LaidTrackViewModel is not { } viewModel ? default : viewModel.DistanceDog;
        set
        {
            if (LaidTrackViewModel is not null)
                LaidTrackViewModel.DistanceDog = value;
        }
    }

    #endregion

    #region IsBlindTrackDog

    public bool IsBlindTrackDog
    {
        // IsBlindTrackDog, IsBlindTrackPerson, IsBlindTrackDuration, IsBlindTrackDurationPerson
        // and IsBlindTrack all map to LaidTrackModel.IsBlindTrack, so setting any one of them
        // changes what all five read.
        get => LaidTrackViewModel?.LaidTrackModel is not { } model ? default : model.IsBlindTrack;
        set
        {
            if (LaidTrackViewModel?.LaidTrackModel is not null)
                LaidTrackViewModel.LaidTrackModel.IsBlindTrack = value;
        }
    }

    #endregion

    #region DistancePerson

    public double DistancePerson
    {
        get => LaidTrackViewModel is not { } viewModel ? default : viewModel.DistancePerson;
        set
        {
            if (LaidTrackViewModel is not null)
                LaidTrackViewModel.DistancePerson = value;
        }
    }

    #endregion

    #region IsBlindTrackPerson

    public bool IsBlindTrackPerson
    {
        get => LaidTrackViewModel?.LaidTrackModel is not { } model ? default : model.IsBlindTrack;
        set
        {
            if (LaidTrackViewModel?.LaidTrackModel is not null)
                LaidTrackViewModel.LaidTrackModel.IsBlindTrack = value;
        }
    }

    #endregion

    #region Duration Dog

    public string DurationDog
    {
        // The default for string is null, so the dog duration reads as null, not as an empty
        // string, until a view model is bound.
        get => LaidTrackViewModel is not { } viewModel ? default : viewModel.DurationDog;
        set
        {
            if (LaidTrackViewModel is not null)
                LaidTrackViewModel.DurationDog = value;
        }
    }

    #endregion

    #region IsBlindTrackDuration

    public bool IsBlindTrackDuration
    {
        get => LaidTrackViewModel?.LaidTrackModel is not { } model ? default : model.IsBlindTrack;
        set
        {
            if (LaidTrackViewModel?.LaidTrackModel is not null)
                LaidTrackViewModel.LaidTrackModel.IsBlindTrack = value;
        }
    }

    #endregion

    #region DurationPerson

    public string DurationPerson
    {
        // Stored on the view model as a string, with no parsing or format check in this layer.
        get => LaidTrackViewModel is not { } viewModel ? default : viewModel.DurationPerson;
        set
        {
            if (LaidTrackViewModel is not null)
                LaidTrackViewModel.DurationPerson = value;
        }
    }

    #endregion

    #region IsBlindTrackDurationPerson

    public bool IsBlindTrackDurationPerson
    {
        get => LaidTrackViewModel?.LaidTrackModel is not { } model ? default : model.IsBlindTrack;
        set
        {
            if (LaidTrackViewModel?.LaidTrackModel is not null)
                LaidTrackViewModel.LaidTrackModel.IsBlindTrack = value;
        }
    }


    #endregion

    #region IsShowingUser

    public bool IsShowingUser
    {
        // Reads false while unbound; writes go straight to the view model.
        get => LaidTrackViewModel is not { } viewModel ? default : viewModel.IsShowingUser;
        set
        {
            if (LaidTrackViewModel is not null)
                LaidTrackViewModel.IsShowingUser = value;
        }
    }

    #endregion

    #region Blind track

    public bool IsBlindTrack
    {
        get => LaidTrackViewModel?.LaidTrackModel is not { } model ? default : model.IsBlindTrack;
        set
        {
            if (LaidTrackViewModel?.LaidTrackModel is not null)
                LaidTrackViewModel.LaidTrackModel.IsBlindTrack = value;
        }
    }

    #endregion

    #region Map actions

    public MapType MapType
    {
        // Reads as the MapType enum's default value while unbound.
        get => LaidTrackViewModel is not { } viewModel ? default : viewModel.MapType;
        set
        {
            if (LaidTrackViewModel is not null)
                LaidTrackViewModel.MapType = value;
        }
    }

    #region Zoom to me Pin

    public Location CurrentLocation
    {
        // A Location is a reference type, so this reads as null until a view model is bound;
        // callers of the getter must allow for that.
        get => LaidTrackViewModel is not { } viewModel ? default: viewModel.CurrentLocation;
        set
        {
            if (LaidTrackViewModel is not null)
                LaidTrackViewModel.CurrentLocation = value;
        }
    }

    public int ZoomToMeCounter
    {
        // An int counter that reads 0 while unbound; writes pass through with no range or overflow
        // check here.
        get => LaidTrackViewModel is not { } viewModel ? default : viewModel.ZoomToMeCounter;
        set
        {
            if (LaidTrackViewModel is not null)
                LaidTrackViewModel.ZoomToMeCounter = value;
        }
    }

    #endregion

    #region Zoom to Extent

    public int ZoomToExtentCounter
    {
        // Same pass-through as ZoomToMeCounter, forwarded to a separate view-model counter.
        get => LaidTrackViewModel is not { } viewModel ? default : viewModel.ZoomToExtentCounter;
        set
        {
            if (LaidTrackViewModel is not null)
                LaidTrackViewModel.ZoomToExtentCounter = value;
        }
    }

    public bool HasManuallyPanned
    {
        // Reads false while unbound, so an unbound page never reports a manual pan.
        get => LaidTrackViewModel is not { } viewModel ? default : viewModel.HasManuallyPanned;
        set
        {
            if (LaidTrackViewModel is not null)
                LaidTrackViewModel.HasManuallyPanned = value;
        }
    }

    #endregion

    #region Person locations

    public ObservableCollection<Location> PersonLocations
    {
        // The getter hands out the model's own collection instance, so items added or removed
        // through it change the model. The setter replaces the model's reference, and while
        // unbound the getter returns null.
        get => LaidTrackViewModel?.LaidTrackModel is not { } model ? default : model.LocationsPerson;
        set
        {
            if (LaidTrackViewModel?.LaidTrackModel is not null)
                LaidTrackViewModel.LaidTrackModel.LocationsPerson = value;
        }
    }
    #region Dog locations

    public ObservableCollection<Location> DogLocations
    {
        // Shares the same rules as PersonLocations but forwards to the model's separate dog list.
        get => LaidTrackViewModel?.LaidTrackModel is not { } model ? default : model.LocationsDog;
        set
        {
            if (LaidTrackViewModel?.LaidTrackModel is not null)
                LaidTrackViewModel.LaidTrackModel.LocationsDog = value;
        }
    }

    # endregion

    #region articles

    public ObservableCollection<ArticleLocation> Articles
    {
        // As with the location lists, the getter returns the model's instance and the setter swaps
        // the reference on LaidTrackModel.
        get => LaidTrackViewModel?.LaidTrackModel is not { } model ? default : model.Articles;
        set
        {
            if (LaidTrackViewModel?.LaidTrackModel is not null)
                LaidTrackViewModel.LaidTrackModel.Articles = value;
        }
    }

    /// <summary>
    /// Unlike the other command members, this one has a setter, and a write replaces the command
    /// object held by the view model.
    /// </summary>
    public RelayCommand SelectedArticleCommand
    {
        get => LaidTrackViewModel is not { } viewModel ? default : viewModel.SelectedArticleCommand;
        set
        {
            if (LaidTrackViewModel is not null)
                LaidTrackViewModel.SelectedArticleCommand = value;
        }
    }

    public object SelectedArticle
    {
        // Typed as object, so whatever a binding writes is stored on the view model without any
        // type check here.
        get => LaidTrackViewModel is not { } viewModel ? default : viewModel.SelectedArticle;
        set
        {
            if (LaidTrackViewModel is not null)
                LaidTrackViewModel.SelectedArticle = value;
        }
    }
    #endregion

    #region GPS

    public double GpsAccuracy
    {
        // Reads 0 while unbound; this layer does not check the accuracy value or its range.
        get => LaidTrackViewModel is not { } viewModel ? default : viewModel.GpsAccuracy;
        set
        {
            if (LaidTrackViewModel is not null)
                LaidTrackViewModel.GpsAccuracy = value;
        }
    }

    #endregion
    public IAsyncRelayCommand LocateMeCommand => LaidTrackViewModel == null ? null : LaidTrackViewModel.LocateMeCommand;

    public IAsyncRelayCommand ManualLocateMeCommand =>
        LaidTrackViewModel == null ? null : LaidTrackViewModel.LocateMeCommand;

    public IRelayCommand ZoomToExtentCommand =>
        LaidTrackViewModel == null ? null : LaidTrackViewModel.ZoomToExtentCommand;

    public IRelayCommand ZoomToMeCommand =>
        LaidTrackViewModel == null ? null : LaidTrackViewModel.LocateMeCommand;
    #endregion
    #endregion

    #region Record Track

    /// <summary>
    /// Evaluated on each read; it is null until BindingContext holds a LaidTrackViewModel.
    /// </summary>
    public IAsyncRelayCommand RecordCommand =>
        LaidTrackViewModel == null ? null : LaidTrackViewModel.RecordCommand;

    public string RecordButtonImageSource
    {
        // A string image source that reads as null while unbound, which leaves the button without
        // an image until a view model is bound.
        get => LaidTrackViewModel is not { } viewModel ? default : viewModel.RecordButtonImageSource;
        set
        {
            if (LaidTrackViewModel is not null)
                LaidTrackViewModel.RecordButtonImageSource = value;
        }
    }

    #endregion

    #region Map type button Commands

    public IRelayCommand ToggleMapTypeCommand =>
        LaidTrackViewModel == null ? null : LaidTrackViewModel.ToggleMapTypeCommand;

    public IRelayCommand ResetMapTypeCommand =>
        LaidTrackViewModel == null ? null : LaidTrackViewModel.ToggleMapTypeCommand;

    #endregion

    #region Pause

    public bool ShowConfirmStopRecording
    {
        // Reads false while unbound, so the stop-recording confirmation stays hidden before a view
        // model exists.
        get => LaidTrackViewModel is not { } viewModel ? default : viewModel.ShowConfirmStopRecording;
        set
        {
            if (LaidTrackViewModel is not null)
                LaidTrackViewModel.ShowConfirmStopRecording = value;
        }
    }

    public IRelayCommand ContinueRecordingCommand =>
        LaidTrackViewModel == null ? null : LaidTrackViewModel.ContinueRecordingCommand;

    /// <summary>
    /// Null until a view model is bound, like the other forwarded commands.
    /// </summary>
    public IAsyncRelayCommand DoneRecordingCommand =>
        LaidTrackViewModel == null ? null : LaidTrackViewModel.DoneRecordingCommand;

    #endregion

    #region Show General Bottom Sheet

    public bool ShowBottomSheetBool
    {
        // Reads false while unbound; a write before the view model exists is discarded, so setting
        // it early does not open the sheet later.
        get => LaidTrackViewModel is not { } viewModel ? default : viewModel.ShowBottomSheetBool;
        set
        {
            if (LaidTrackViewModel is not null)
                LaidTrackViewModel.ShowBottomSheetBool = value;
        }
    }

    #endregion

    #endregion
}
