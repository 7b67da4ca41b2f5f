/*
 * Holds the dog list state. The list is built the first time the page appears and rebuilt by
 * Refresh, which first syncs with the server for a subscriber. Messenger messages reload the list,
 * replace one entry or remove one entry. The _loadingDogs flag, true only inside LoadDogs, makes a
 * Refresh that arrives mid-load end at once.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Maui.Core.Extensions;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using DogTracks.Messages;
using DogTracks.Shared;
using BrilaTix.Helpers;
using BrilaTix.Services;
using BrilaTix.Shared;

namespace DogTracks.Dog;

public partial class DogListViewModel : BasePageViewModel, IRecipient<RefreshDogMessage>, IRecipient<UpdateDogMessage>,
    IRecipient<DeleteDogMessage>
{
    private readonly DogService _dogService;
    private bool _loadingDogs;

    [ObservableProperty]
    public ObservableCollection<DogListModel> dogs;

    [ObservableProperty]
    public DogListModel selectedDog;

    [ObservableProperty]
    public bool isRefreshing;

    public IUserViewModel User { get; }

    public DogListViewModel(DogService dogService, IUserViewModel userViewModel,
        IFirebaseAnalyticsService firebaseAnalyticsService) : base(firebaseAnalyticsService)
    {
        _dogService = dogService;
        User = userViewModel;
        // RegisterAll subscribes this instance to the three message types it implements. The weak
        // messenger does not keep the view model alive.
        WeakReferenceMessenger.Default.RegisterAll(this);
    }

    protected override async Task InitOnce()
    {
        Loading = true;
        await LoadDogs();
        Loading = false;
    }

    [RelayCommand]
    public async Task Refresh()
    {
        // A refresh that starts during a load is dropped, and IsRefreshing is cleared so the bound
        // refresh state does not stay on.
        if (_loadingDogs)
        {
            IsRefreshing = false;
            return;
        }

        IsRefreshing = true;
        try
        {
            // a subscriber's dogs sync with the server first
            if (User.ValidSubscription)
                await _dogService.RefreshDogs();

            await LoadDogs();
        }
        finally
        {
            IsRefreshing = false;
        }
    }

    [RelayCommand]
    public async Task AddDog()
    {
        await Shell.Current.GoToAsync(nameof(DogEditPage));
    }

    [RelayCommand]
    public async Task SelectedDogTapped()
    {
        if (SelectedDog is null)
            return;

        // The id is kept before the selection is cleared, so the same dog can be selected again
        // later.
        var dogId = SelectedDog.DogId;
        SelectedDog = null;

        await Shell.Current.GoToAsync($"{nameof(DogEditPage)}?dogId={dogId}");
    }

    private async Task LoadDogs()
    {
        _loadingDogs = true;
        try
        {
            var dogs = new List<DogListModel>();
            foreach (var dog in await _dogService.GetAllDogs())
                dogs.Add(await ToDogListModel(dog));

            Dogs = dogs.ToObservableCollection();
        }
        finally
        {
            _loadingDogs = false;
        }
    }

    /// <summary>
    /// The nullable long DogId is unwrapped and narrowed to int, and a dog without an id throws
    /// InvalidOperationException.
    /// </summary>
    private static async Task<DogListModel> ToDogListModel(BrilaTix.DbServices.Models.Dog dog) => new()
    {
        DogId = (int)dog.DogId!.Value,
        DogName = dog.Name,
        ImageUrl = await ImageHelper.GetImage(dog.ImagePath, 450)
    };

    public void Receive(RefreshDogMessage message)
    {
        MainThread.BeginInvokeOnMainThread(async () => { await LoadDogs(); });
    }

    public void Receive(UpdateDogMessage message)
    {
        // The handler runs on the main thread because it changes the bound collection.
        MainThread.BeginInvokeOnMainThread(async () =>
        {
            var dog = await _dogService.GetDog(message.Value);
            // The index is -1 when Dogs is null or lacks the id. In that case, or when the dog is
            // no longer stored, the whole list is reloaded. Otherwise only that entry is replaced:
            // for example, dog 7 at position 2 replaces Dogs[2].
            var index = Dogs?.ToList().FindIndex(d => d.DogId == message.Value) ?? -1;
            if (dog == null || index < 0)
            {
                await LoadDogs();
                return;
            }

            Dogs[index] = await ToDogListModel(dog);
        });
    }

    public void Receive(DeleteDogMessage message)
    {
        MainThread.BeginInvokeOnMainThread(() =>
        {
            // An id that is not in the list, or a list not yet loaded, changes nothing.
            var dog = Dogs?.FirstOrDefault(d => d.DogId == message.Value);
            if (dog != null)
                Dogs.Remove(dog);
        });
    }
}
