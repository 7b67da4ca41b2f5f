/*
 * Drives a page for creating, editing and deleting a dog. ApplyQueryAttributes loads an existing
 * dog and its statistics into DogEditModel when the query holds a parseable dogId; otherwise the
 * page stays in new-dog mode. A picked or captured photo is copied to a temporary local file, and
 * its path is kept in _tempImageFile until Save has stored the dog, then moved to a permanent file
 * and recorded. Save and Delete first validate or ask for confirmation, set Loading around the
 * database work, broadcast a message through WeakReferenceMessenger and navigate back one page.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using DogTracks.Messages;
using DogTracks.Shared;
using BrilaTix.DbServices.Models;
using BrilaTix.Helpers;
using BrilaTix.Services;
using Microsoft.Maui.Media;
using DogTracks.Services;
using Microsoft.Maui.Storage;
using System.Diagnostics;
using CommunityToolkit.Mvvm.Messaging;

namespace DogTracks.Dog;

public partial class DogEditViewModel : BasePageViewModel, IQueryAttributable
{
    private readonly IMessageService _messageService;
    private readonly ILocalizer _localizer;
    private readonly DogService _dogService;
    /// <summary>
    /// Prefix shared by every pending image copy, so RemoveLocalFiles can clear earlier copies
    /// before a new photo is stored.
    /// </summary>
    private const string TEMP_FILE_NAME = "temp_dog_image";

    /// <summary>
    /// Path of a photo chosen on this page but not yet attached to a dog; null means Save leaves
    /// the stored image unchanged.
    /// </summary>
    private string? _tempImageFile = null;

    [ObservableProperty]
    public DogEditModel dogEditModel;

    [ObservableProperty]
    public bool isNewDog = true;

    [ObservableProperty]
    public bool showBottomSheetBool;
    #region Commands
    [RelayCommand]
    public void ShowBottomSheet()
    {
        // Toggles, so the same command both opens and closes the image source sheet.
        ShowBottomSheetBool = !ShowBottomSheetBool;
    }

    [RelayCommand]
    public void HideBottomSheet()
    {
        ShowBottomSheetBool = false;
    }

    [RelayCommand]
    public async void Save()
    {
        // A failed validation returns before Loading is set, so no spinner is left running.
        var validatedResult = await ValidateFormAsync();

        if (!validatedResult)
            return;

        Loading = true;

        // A null id means the store returned no dog; the page then stays open and only Loading is
        // cleared.
        long? dogId = await SaveDog();

        if (dogId.HasValue)
        {
            // The image is attached only after the dog is saved, because a new dog has no id until
            // SaveDog returns.
            if (!string.IsNullOrEmpty(_tempImageFile))
                await SaveChangedImage((int)dogId, _tempImageFile);

            // inform listeners that a dog was saved / updated
            if (DogEditModel.DogId.HasValue)
            {
                // An existing dog gets a targeted update; a new dog, whose model DogId is still
                // null, triggers a full list refresh instead.
                WeakReferenceMessenger.Default.Send(new UpdateDogMessage(DogEditModel.DogId.Value));
            }
            else
            {
                WeakReferenceMessenger.Default.Send(new RefreshDogMessage(null));
            }

            await Shell.Current.GoToAsync("..");
        }

        Loading = false;
    }

    [RelayCommand]
    public async void Delete()
    {
        var validatedResult = await ValidateDeleteAsync();

        if (!validatedResult)
            return;

        Loading = true;

        // delete dog with all its tracks
        if (await DeleteDog())
        {
            if (DogEditModel.DogId.HasValue)
            {
                // The message carries the id so listeners can drop that dog.
                WeakReferenceMessenger.Default.Send(new DeleteDogMessage(DogEditModel.DogId.Value));
            }

            await Shell.Current.GoToAsync("..");
        }

        Loading = false;
    }

    [RelayCommand]
    public async void UploadImage()
    {
        Loading = true;

        // Any exception from picking or copying is printed and swallowed, and the sheet is closed
        // either way.
        try
        {
            var image = await MediaPicker.PickPhotoAsync();
            await ChangeImage(image);
        }
        catch (Exception ex)
        {
            Debug.Print(ex.Message);
        }

        ShowBottomSheetBool = false;
        Loading = false;
    }

    [RelayCommand]
    public async void TakeNewImage()
    {
        try
        {
            // Unlike UploadImage, Loading is not set while the camera is open.
            var image = await MediaPicker.CapturePhotoAsync();
            await ChangeImage(image);
        }
        catch (Exception ex)
        {
            Debug.Print(ex.Message);
        }

        ShowBottomSheetBool = false;
    }
    #endregion

    public DogEditViewModel(IMessageService messageService, DogService dogService, ILocalizer localizer,
        IFirebaseAnalyticsService firebaseAnalyticsService) : base(firebaseAnalyticsService)
	{
        _messageService = messageService;
        _dogService = dogService;
        dogEditModel = new DogEditModel();
        _localizer = localizer;
	}

    /// <summary>
    /// The id is parsed from its string form, so both an int 7 and the string "7" yield 7; a
    /// missing key or text such as "abc" keeps the new-dog defaults.
    /// </summary>
    public async void ApplyQueryAttributes(IDictionary<string, object> query)
    {
        // if there is no dogId, it is a new dog
        if (!query.TryGetValue("dogId", out var id) || !int.TryParse(id?.ToString(), out int dogId))
            return;

        Loading = true;
        IsNewDog = false;

        var dog = await _dogService.GetDog(dogId);
        DogStatistics dogStatistics = await _dogService.GetDogStatistics(dogId);
        // Stored seconds become TimeSpans, e.g. a TotalTime of 5400 shows as 1:30:00.
        DogEditModel = new DogEditModel
        {
            DogId = (int)dog.DogId.Value,
            DogName = dog.Name,
            ImageUrl = await ImageHelper.GetImage(dog.ImagePath, 450),
            TotalNofTracks = dogStatistics.NofTracks,
            TotalLength = dogStatistics.TotalLength,
            AverageLength = dogStatistics.AverageLength,
            TotalTime = TimeSpan.FromSeconds(dogStatistics.TotalTime),
            AverageTime = TimeSpan.FromSeconds(dogStatistics.AverageTime),
            TotalFlags = dogStatistics.TotalFlags,
            FoundFlags = dogStatistics.FoundFlags,
            AverageFlags = dogStatistics.AverageFlags,
            AverageFlagsFound = dogStatistics.AverageFlagsFound,
        };

        Loading = false;
    }

    private async Task ChangeImage(FileResult? file)
    {
        // A null file leaves the current image and pending path untouched.
        if(file == null)
            return;

        // remove old temp image
        ImageHelper.RemoveLocalFiles(TEMP_FILE_NAME);
        if (!File.Exists(_tempImageFile))
            _tempImageFile = null; // it was that temp image: nothing is left to save

        // create new image path
        string uniqueFileName = $"{TEMP_FILE_NAME}_{Guid.NewGuid().ToString()}{Path.GetExtension(file.FileName)}";
        // A GUID in the name keeps each copy distinct from earlier ones.
        string tempTargetFile = ImageHelper.GetLocalPathToImage(uniqueFileName);

        // copy temp file to the local location
        using (var sourceStream = await file.OpenReadAsync())
        using (var localFileStream = File.OpenWrite(tempTargetFile))
        {
            await sourceStream.CopyToAsync(localFileStream);
        }

        // resize image and use for display
        _tempImageFile = await ImageHelper.GetImage(tempTargetFile, 450);

        // The same path drives the preview now and the move in Save later.
        DogEditModel.ImageUrl = _tempImageFile;
    }

    /// <summary>
    /// Returns the permanent path; the temp file is moved, overwriting any file of that name, so it
    /// no longer exists under its temp name afterwards.
    /// </summary>
    private async Task<string?> SaveChangedImage(int dogId, string tempPath)
    {
        // copy temp to final file

        // generate new unique file name
        string uniqueFileName = $"{Guid.NewGuid().ToString()}{Path.GetExtension(tempPath)}";

        // create relative local path
        var localPath = ImageHelper.GetLocalPathToImage(uniqueFileName);

        // move temp file to final path with new lower resolution
        File.Move(tempPath, localPath, true);

        // save new image path of dog in database
        await _dogService.UpdateImage(dogId, localPath);

        return localPath;
    }

    /// <summary>
    /// Only the name is checked; a whitespace-only name counts as missing and shows a localized
    /// alert.
    /// </summary>
    private async Task<bool> ValidateFormAsync()
    {
        // dogname must not be empty
        if (string.IsNullOrWhiteSpace(DogEditModel?.DogName))
        {
            await _messageService.AlertAsync(
                _localizer.GetString("DogEdit_AlertDogNameMissingTitle")
                , _localizer.GetString("DogEdit_AlertDogNameMissingMessage"));

            return false;
        }

        return true;
    }
    /// <summary>
    /// Delete proceeds only when this returns true.
    /// </summary>
    private async Task<bool> ValidateDeleteAsync()
    {
        // ask user before deleting
        return await _messageService.ConfirmAsync(
                _localizer.GetString("DogEdit_AlertDeleteDogTitle"),
                _localizer.GetString("DogEdit_AlertDeleteDogMessage"));
    }

    private async Task<long?> SaveDog()
    {
        // Existing dogs are reloaded so their other stored fields keep their values; a new dog
        // starts empty and gets its id from AddOrUpdate.
        BrilaTix.DbServices.Models.Dog? dog = dogEditModel.DogId.HasValue ? await _dogService.GetDog(dogEditModel.DogId.Value) : new BrilaTix.DbServices.Models.Dog();

        dog.Name = DogEditModel.DogName;
        dog.ModifiedUtc = DateTime.UtcNow;

        dog = await _dogService.AddOrUpdate(dog!);

        // Null when AddOrUpdate returns no dog, which Save treats as failure.
        return dog?.DogId;
    }

    private async Task<bool> DeleteDog()
    {
        try
        {
            // The record is written back with DeletedUtc set rather than removed.
            BrilaTix.DbServices.Models.Dog? dog = await _dogService.AddOrUpdate(new BrilaTix.DbServices.Models.Dog
            {
                DogId = DogEditModel.DogId,
                Name = DogEditModel.DogName,
                ModifiedUtc = DateTime.UtcNow,
                DeletedUtc = DateTime.UtcNow
            });

            return dog != null;
        }
        catch (Exception e)
        {
            // Any exception counts as failure, so Delete leaves the page open and clears Loading.
            Console.WriteLine(e);
            return false;
        }
    }

}
