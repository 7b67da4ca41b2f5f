/*
 * Works the dog pages as a user would: xUnit builds a new instance per test, so each test starts a
 * fresh app and shell against the backend the sync tests use. Helpers open the Dogs list from the
 * flyout, open the edit page by a tap, fill the name and photos and save, then wait on the view
 * models until the list shows the change. Dog names carry a Guid because all tests share one phone
 * database, and the sync test signs out and purges its synced dogs so no other test sees them.
 */
using Android.Content;
using Android.Runtime;
using BrilaTix.Helpers;
using BrilaTix.Services;
using BrilaTix.Shared;
using CommunityToolkit.Maui.Views;
using DogTracks.Dog;
using DogTracksApi;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Maui.Controls;
using Microsoft.Maui.Media;
using Microsoft.Maui.Storage;
using SkiaSharp;
using static DogTracks.Tests.CoreSetup;

namespace DogTracks.Tests;

// The dog jobs as the user does them: Dogs in the flyout, the list's add button, the edit page's entry, photo sheet and buttons
public class DogPagesTests
{
    /// <summary>
    /// Built by the field initializer before the constructor runs, but OnCreate is only called
    /// after an earlier app's sync has ended.
    /// </summary>
    private readonly MainApplication _app = new(IntPtr.Zero, JniHandleOwnership.DoNotTransfer);
    private readonly AppShell _shell;

    public DogPagesTests()
    {
        SettingsHelper.BaseUrl = DogSyncTests.Server.Value.Url; // the backend stand-in on loopback
        CoreSetup.AwaitEarlierApp();
        _app.OnCreate();
        new MainActivity { Intent = new Intent(Intent.ActionMain) }.Create();
        _shell = (AppShell)Application.Current.MainPage;
    }

    private async Task<DogListViewModel> OpenDogs()
    {
        // Matches the flyout item by its localized title, so the lookup follows the strings the
        // app's localizer returns.
        var menu = _shell.FlyoutItems.OfType<MenuShellItem>().Single(i => i.MenuItem.Text == Text("LeftMenu_DogsTitle"));
        menu.MenuItem.SendClicked();
        var page = await Eventually(() => _shell.CurrentPage as DogListPage);
        var list = (DogListViewModel)page.BindingContext;
        // Waits until the list has loaded, i.e. Dogs is no longer null.
        await Eventually(() => list.Dogs);
        return list;
    }

    /// <summary>
    /// Runs the tap on the current page, then waits for the edit page and for its load to finish.
    /// </summary>
    private async Task<DogEditViewModel> Edit(Action<Page> tap)
    {
        tap(_shell.CurrentPage);
        var page = await Eventually(() => _shell.CurrentPage as DogEditPage);
        var edit = (DogEditViewModel)page.BindingContext;
        await Eventually(() => edit.Loading ? null : edit);
        return edit;
    }

    private async Task<DogListModel> AddDog(DogListViewModel list, string name, params string[] photos)
    {
        var edit = await Edit(p => p.ToolbarItems[0].SendClicked());
        // Single: the edit page must have exactly one Entry, the name.
        All<Entry>(_shell.CurrentPage).Single().Text = name;
        foreach (var photo in photos)
        {
            // The next photo pick returns this path.
            MediaPicker.PickedFile = photo;
            All<ImageButton>(_shell.CurrentPage).Single().SendClicked(); // the camera button opens the sheet
            // The sheet's upload button is the one bound to UploadImageCommand; the loop then
            // waits for the sheet to close.
            All<Button>(_shell.CurrentPage).Single(b => b.Command == edit.UploadImageCommand).SendClicked();
            await Eventually(() => edit.ShowBottomSheetBool ? null : edit);
        }
        _shell.CurrentPage.ToolbarItems[0].SendClicked(); // Save
        await Eventually(() => _shell.CurrentPage as DogListPage);
        // Back on the list, the new dog is found by its unique name.
        return await Eventually(() => list.Dogs.FirstOrDefault(d => d.DogName == name));
    }

    [Fact]
    public async Task DogsAreAddedFromTheListOneWithAPhoto()
    {
        var list = await OpenDogs();
        var plain = await AddDog(list, "Rex " + Guid.NewGuid(), Photo(800, 600), Path.Combine(FileSystem.AppDataDirectory, "gone.jpg")); // then unreadable: none
        var photo = await AddDog(list, "Bella " + Guid.NewGuid(), Photo(800, 600));

        Assert.Null(plain.ImageUrl);
        using var image = SKBitmap.Decode(photo.ImageUrl); // resized by ImageHelper to a 450 px square
        Assert.Equal((450, 450), (image.Width, image.Height));
    }

    [Fact]
    public async Task SavingWithoutANameShowsTheAppsMessage()
    {
        await OpenDogs();
        await Edit(p => p.ToolbarItems[0].SendClicked());
        _shell.CurrentPage.ToolbarItems[0].SendClicked(); // Save

        // The missing-name alert; its only button closes it and the edit page stays.
        var alert = await Dialog("DogEdit_AlertDogNameMissingMessage");
        All<Button>(alert).Single().SendClicked();
        Assert.IsType<DogEditPage>(_shell.CurrentPage);
    }

    [Fact]
    public async Task ARenamedDogIsRenamedInTheList()
    {
        var list = await OpenDogs();
        var dog = await AddDog(list, "Max " + Guid.NewGuid());
        // Setting SelectedItem acts as the row tap that opens the edit page.
        await Edit(p => All<CollectionView>(p).Single().SelectedItem = dog); // a tap on the row
        All<Entry>(_shell.CurrentPage).Single().Text = "Maxi";
        _shell.CurrentPage.ToolbarItems[0].SendClicked();

        await Eventually(() => list.Dogs.FirstOrDefault(d => d.DogId == dog.DogId && d.DogName == "Maxi"));
        // The new name is also checked in storage, not only in the list.
        Assert.Equal("Maxi", (await _app.Services.GetRequiredService<DogService>().GetDog(dog.DogId)).Name);
    }

    [Fact]
    public async Task ADogIsDeletedAfterTheConfirmation()
    {
        var list = await OpenDogs();
        var dog = await AddDog(list, "Fido " + Guid.NewGuid());
        var edit = await Edit(p => All<CollectionView>(p).Single().SelectedItem = dog);

        All<Button>(_shell.CurrentPage).Single(b => b.Command == edit.DeleteCommand).SendClicked();
        var confirm = await Dialog("DogEdit_AlertDeleteDogMessage");
        // Of the popup's buttons, the confirm one is picked by StyleId.
        All<Button>(confirm).Single(b => b.StyleId == "ConfirmButton").SendClicked();

        await Eventually(() => list.Dogs.Any(d => d.DogId == dog.DogId) ? null : list);
        // The dog is still stored, with DeletedUtc set, so the delete is soft.
        Assert.NotNull((await _app.Services.GetRequiredService<DogService>().GetDog(dog.DogId)).DeletedUtc);
    }

    [Fact]
    public async Task ASubscribersDogsSyncWithTheServer()
    {
        var owner = await DogSyncTests.Subscriber("Secret-1");
        var user = _app.Services.GetRequiredService<IUserViewModel>();
        // The first item of the sign-in result must be true before the dog pages are used.
        Assert.True((await _app.Services.GetRequiredService<IAccountService>().SignIn(owner.Email, "Secret-1")).Item1);
        try
        {
            var list = await OpenDogs();
            var dog = await AddDog(list, "Sam " + Guid.NewGuid());
            var store = DogSyncTests.Server.Value.Store;
            Assert.Contains(store.Dogs, d => d.Owner == owner && d.Name == dog.DogName); // reached the server

            // A dog created only on the server, added under a lock on the Store because the server
            // runs in the same process.
            var remote = new DogRow { Id = store.NextId(), Owner = owner, Name = "Remote " + Guid.NewGuid(), Modified = DateTime.UtcNow };
            lock (store) store.Dogs.Add(remote);
            All<RefreshView>(_shell.CurrentPage).Single().IsRefreshing = true; // pull to refresh
            await Eventually(() => list.Dogs.FirstOrDefault(d => d.DogName == remote.Name));
        }
        finally
        {
            // Runs even on failure: signs out and removes this account's synced dogs from the
            // shared local database.
            user.SignOut();
            await _app.Services.GetRequiredService<DogService>().PurgeLocalSyncedDogs();
        }
    }

    private string Text(string key) => _app.Services.GetRequiredService<ILocalizer>().GetString(key);

    private Task<Popup> Dialog(string messageKey) =>
        Eventually(() => Popup.Open.LastOrDefault(p => All<Label>(p).Any(l => l.Text == Text(messageKey))));

    /// <summary>
    /// Writes a solid-colour PNG of the given size under a unique name in the app data folder and
    /// returns its path.
    /// </summary>
    internal static string Photo(int width, int height)
    {
        var path = Path.Combine(FileSystem.AppDataDirectory, Guid.NewGuid() + ".png");
        using var bitmap = new SKBitmap(width, height);
        using var canvas = new SKCanvas(bitmap);
        canvas.Clear(SKColors.SaddleBrown);
        using var data = bitmap.Encode(SKEncodedImageFormat.Png, 100);
        File.WriteAllBytes(path, data.ToArray());
        return path;
    }

    /// <summary>
    /// The element itself followed by all its logical descendants, filtered to type T.
    /// </summary>
    internal static IEnumerable<T> All<T>(Element element) =>
        new[] { element }.Concat(element.LogicalChildren.SelectMany(All<Element>)).OfType<T>();
}
