/*
 * Keeps the local dog database and the web API in step, and wraps local dog changes so that each
 * one is also pushed to the API. RefreshDogs fetches the user's server dogs and the local rows.
 * RefreshLocalDogs then applies server changes locally, the local rows are reloaded, and
 * RefreshApiDogs uploads local additions, updates and deletions, with UpdateApiImage sending local
 * images. DogId is the local key and WebDogId links a row to its server copy. Deletion is soft:
 * DeletedUtc marks a dog, and GetAllDogs hides such dogs unless asked not to.
 */
using BrilaTix.ApiServices;
using BrilaTix.ApiServices.Models.Request;
using BrilaTix.DbServices;
using BrilaTix.DbServices.Models;
using BrilaTix.Helpers;
using BrilaTix.Shared;

namespace BrilaTix.Services;

public class DogService
{
    private readonly DogApiService _dogApiService;
    private readonly IDogDbService _dogDbService;
    private readonly IUserViewModel _userViewModel;

    /// <summary>
    /// Stays 0 when idle and 1 while a refresh runs; it is only changed through Interlocked, so of
    /// several concurrent callers only one sees 0 and proceeds.
    /// </summary>
    private int _isRefreshingDogs = 0;

    public DogService(DogApiService dogApiService, IDogDbService dogDbService, IUserViewModel userViewModel)
    {
        _dogApiService = dogApiService;
        _dogDbService = dogDbService;
        _userViewModel = userViewModel;
    }

    public async Task RefreshDogs()
    {
        // Check here if we are already refreshing dogs
        if (Interlocked.Exchange(ref _isRefreshingDogs, 1) == 1)
        {
            // Another refresh already holds the flag, so this call returns at once rather than
            // waiting for that refresh to finish.
            return;
        }

        // The fetch happens before the try block, so its error path must clear the flag itself, or
        // every later refresh would return early.
        var (apiDogs, apiError) = await _dogApiService.List(_userViewModel.Id);
        if (apiError != null)
        {
            Interlocked.Exchange(ref _isRefreshingDogs, 0);
            return;
        }

        try
        {
            // SyncingDogs is only raised after a successful fetch, so a failed fetch never flips
            // it.
            _userViewModel.SyncingDogs = true;

            // Materialized once because both passes scan these lists repeatedly inside their LINQ
            // predicates.
            var apiDogsList = apiDogs.ToList();
            var localDogs = (await _dogDbService.GetAllDogs()).ToList();

            // Check: Online added/updated/deleted dogs that need to be updated in the local database
            await RefreshLocalDogs(apiDogsList, localDogs);

            // Check: Locally added/updated/deleted dogs that need to be uploaded
            localDogs = (await _dogDbService.GetAllDogs()).ToList();
            // The local rows were reloaded just before this, so the upload pass compares against
            // rows RefreshLocalDogs has already added, updated or soft-deleted, not the stale
            // snapshot.
            await RefreshApiDogs(localDogs, apiDogsList);
        }
        finally
        {
            // Runs even when a database or API call throws, so a failed sync never leaves the flag
            // at 1 or SyncingDogs stuck at true.
            Interlocked.Exchange(ref _isRefreshingDogs, 0);
            _userViewModel.SyncingDogs = false;
        }
    }

    /// <summary>
    /// The three queries are lazy, so each Where is evaluated only when its foreach starts and sees
    /// the WebDogId values assigned by earlier loops.
    /// </summary>
    private async Task RefreshApiDogs(List<Dog> dogs, List<ApiServices.Models.Response.DogResponse> apiDogs)
    {
        // New means not soft-deleted and not matched by any server Id; a dog with a null WebDogId
        // always qualifies, because no server Id equals null.
        var newDogs = dogs.Where(x => !x.DeletedUtc.HasValue && apiDogs.All(y => y.Id != x.WebDogId));
        // Whether a dog counts as updated is left to DateHelper.CompareDates, given the local
        // ModifiedUtc and the matching server Modified, or null when nothing matches.
        var updatedDogs = dogs.Where(x => DateHelper.CompareDates(x.ModifiedUtc, apiDogs.FirstOrDefault(y => y.Id == x.WebDogId)?.Modified));
        var deletedDogs = dogs.Where(x => apiDogs.Any(y => y.Id == x.WebDogId) && x.DeletedUtc.HasValue);

        foreach (var dog in newDogs)
        {
            // Id = null asks the API to create the dog; the Id it returns becomes the local
            // WebDogId.
            var (newDog, newDogError) = await _dogApiService.AddOrUpdate(new DogRequest
            {
                Id = null,
                Name = dog.Name,
                Modified = dog.ModifiedUtc,
                Deleted = dog.DeletedUtc
            });

            // If there was an error storing the dog on the server, we just continue because we can try again later
            if (newDogError != null)
            {
                // The dog stays unmatched on the server, so the next refresh selects it as new
                // again.
                continue;
            }

            // Else update the local dog with the new web ID
            dog.WebDogId = newDog.Id;
            await _dogDbService.UpdateWebId(dog);
            // The image upload needs WebDogId, so it only runs after the link has been stored.
            await UpdateApiImage(dog);
        }

        foreach (var dog in updatedDogs)
        {
            // The result is ignored; a failed update is picked up again the next time the dates
            // are compared.
            await _dogApiService.AddOrUpdate(new DogRequest
            {
                Id = (int)dog.WebDogId!,
                Name = dog.Name,
                Modified = dog.ModifiedUtc,
                Deleted = dog.DeletedUtc
            });
            await UpdateApiImage(dog);
        }

        foreach (var dog in deletedDogs)
        {
            // A deletion goes through the same AddOrUpdate call, carrying the local DeletedUtc as
            // Deleted.
            await _dogApiService.AddOrUpdate(new DogRequest
            {
                Id = (int)dog.WebDogId!,
                Name = dog.Name,
                Modified = dog.ModifiedUtc,
                Deleted = dog.DeletedUtc
            });
        }
    }

    /// <summary>
    /// Uploads only paths that ImageHelper.IsLocal accepts; after a successful upload the stored
    /// path becomes the server URL and is flagged non-local, so later calls skip it.
    /// </summary>
    private async Task UpdateApiImage(Dog dog)
    {
        if (ImageHelper.IsLocal(dog.ImagePath))
        {
            // Any exception from reading, resizing or uploading is caught here, so an image
            // failure never stops the rest of a sync.
            try
            {
                // Send to API
                var imageData = await File.ReadAllBytesAsync(dog.ImagePath);
                if (imageData == null || imageData.Length == 0)
                {
                    // An empty file is not uploaded.
                    return;
                }
                
                // Resize to keep it at 600px
                imageData = ImageHelper.ResizeImage(imageData, 600);
                // The upload name always ends in .jpg, whatever the source extension; for example,
                // photo.png is sent as photo.jpg.
                var (newDog, error) = await _dogApiService.UpdateImage(new DogImageRequest
                {
                    DogId = (int)dog.WebDogId!,
                    ImageName = Path.GetFileNameWithoutExtension(dog.ImagePath) + ".jpg",
                    ImageData = imageData
                });

                // On error the stored path stays local, so a later call can upload it again.
                if (error == null)
                {
                    // Update the local dog image path to the synced one from the API
                    // Note: isLocalFile = false
                    await _dogDbService.UpdateDogImageUrl((long)dog.DogId!, newDog.ImageUrl, false);
                }
            }
            catch (Exception)
            {
            }
        }
    }

    /// <summary>
    /// Applies the server state to the local database, adding, overwriting and soft-deleting rows.
    /// </summary>
    private async Task RefreshLocalDogs(List<ApiServices.Models.Response.DogResponse> apiDogs, List<Dog> dogs)
    {
        // Server dogs with no local row of the same WebDogId are inserted with the server id,
        // name, image URL and Modified.
        var addDogs = apiDogs.Where(x => !dogs.Any(y => y.WebDogId == x.Id));
        // Dogs just added above also appear here with a null local date, because dogs is the
        // snapshot taken before they were added; the DogId check in the loop skips them.
        var updatedDogs = apiDogs.Where(x => DateHelper.CompareDates(x.Modified, dogs.FirstOrDefault(y => y.WebDogId == x.Id)?.ModifiedUtc));
        // Only dogs that are linked (WebDogId set), not yet soft-deleted and absent from the
        // server list are removed; local-only dogs are left for the upload pass.
        var deletedDogs = dogs.Where(x => !x.DeletedUtc.HasValue && apiDogs.All(y => y.Id != x.WebDogId) && x.WebDogId.HasValue);

        foreach (var dog in addDogs)
        {
            await _dogDbService.AddDog(dog.Id, dog.Name, dog.ImageUrl, dog.Modified);
        }

        foreach (var dog in updatedDogs)
        {
            var localDog = dogs.FirstOrDefault(x => x.WebDogId == dog.Id);
            var dogId = localDog?.DogId;
            if (dogId != null)
            {
                // A changed server image URL means the old cached file is no longer used, so it is
                // removed before the path is overwritten.
                if (localDog!.ImagePath != dog.ImageUrl)
                {
                    // Cleanup cached image if the ImagePath has changed
                    ImageHelper.RemoveLocalFiles(localDog.ImagePath);
                }
                
                // The server values overwrite the local name, image URL and modified time.
                await _dogDbService.UpdateDog((long)dogId, dog.Id, dog.Name, dog.ImageUrl, dog.Modified);
            }
        }

        foreach (var dog in deletedDogs)
        {
            if (dog.DogId.HasValue)
            {
                await _dogDbService.SoftDeleteDog((long)dog.DogId);
            }
        }
    }

    public async Task<Dog?> GetDog(int id)
    {
        return await _dogDbService.GetDog(id);
    }

    public async Task<IEnumerable<Dog>> GetDogs()
    {
        return await _dogDbService.GetAllDogs();
    }

    /// <summary>
    /// Returns false for a dog that was never saved locally. The local soft delete comes first; if
    /// the API call fails, the next refresh still sends the deletion, since the dog is soft-deleted
    /// and still on the server.
    /// </summary>
    public async Task<bool> DeleteDog(Dog dog)
    {
        if (!dog.DogId.HasValue)
        {
            return false;
        }

        await _dogDbService.SoftDeleteDog(dog.DogId.Value);
        
        if (dog.WebDogId.HasValue)
        {
            await _dogApiService.AddOrUpdate(new DogRequest
            {
                Id = (int)dog.WebDogId,
                Name = dog.Name,
                Deleted = DateTime.UtcNow,
                Modified = DateTime.UtcNow
            });
        }

        return true;
    }

    /// <summary>
    /// Saves locally first (insert when DogId is null, soft delete when DeletedUtc is set,
    /// otherwise update with the current UTC time), then pushes the saved row to the API. If the
    /// API call fails, the change stays local until a refresh uploads it.
    /// </summary>
    public async Task<Dog> AddOrUpdate(Dog dog)
    {
        Dog updatedDog;

        if (!dog.DogId.HasValue)
        {
            updatedDog = await _dogDbService.AddDog(dog.WebDogId, dog.Name, dog.ImagePath, DateTime.UtcNow);
        }
        else
        {
            if (dog.DeletedUtc.HasValue)
            {
                await _dogDbService.SoftDeleteDog((long) dog.DogId);
                updatedDog = await _dogDbService.GetDog((long)dog.DogId);
                // A deleted dog's local image files are removed along with it.
                ImageHelper.RemoveLocalFiles(updatedDog.ImagePath);
            }
            else
            {
                updatedDog = await _dogDbService.UpdateDog((long) dog.DogId, dog.WebDogId, dog.Name, dog.ImagePath,
                    DateTime.UtcNow);
            }
        }

        var addUpdateResponse = await _dogApiService.AddOrUpdate(new DogRequest
        {
            Id = updatedDog.WebDogId == null ? null : (int) updatedDog.WebDogId,
            Name = updatedDog.Name,
            Deleted = updatedDog.DeletedUtc,
            Modified = updatedDog.ModifiedUtc
        });

        // Item1 is the returned server dog; it is only used when non-null.
        if (addUpdateResponse.Item1 != null)
        {
            // Store the web ID returned by the API
            await _dogDbService.UpdateWebId(new Dog { DogId = updatedDog.DogId, WebDogId = addUpdateResponse.Item1.Id});
        }

        // The row is read back so the returned dog carries the web id just stored.
        return updatedDog.DogId.HasValue ? await _dogDbService.GetDog((long)updatedDog.DogId) : null;
    }

    public async Task<List<Dog>> GetAllDogs(bool includeSoftDeleted = false)
    {
        var dogs = await _dogDbService.GetAllDogs();
        // By default, soft-deleted dogs are left out.
        return includeSoftDeleted ? dogs.ToList() : dogs.Where(d => !d.DeletedUtc.HasValue).ToList();
    }

    public async Task<Dog?> GetDogByName(string dogName)
    {
        // Matches the name by case-insensitive ordinal comparison among dogs that are not deleted;
        // the first match wins when names repeat.
        return (await GetAllDogs()).FirstOrDefault(d => d.Name.Equals(dogName, StringComparison.OrdinalIgnoreCase));
    }

    /// <summary>
    /// A source dog that carries DeletedUtc is inserted and then soft-deleted, so a dog deleted on
    /// the server arrives deleted locally.
    /// </summary>
    public async Task<Dog> AddDog(Dog dog)
    {
        var addedDog = await AddDog(dog.WebDogId, dog.Name, dog.ImagePath, dog.ModifiedUtc);
        if (dog.DeletedUtc.HasValue)
        {
            await _dogDbService.SoftDeleteDog(addedDog.DogId!.Value);
            addedDog = await _dogDbService.GetDog(addedDog.DogId.Value);
        }
        return addedDog;
    }

    public async Task<Dog> AddDog(long? webDogId, string dogName, string? dogImagePath, DateTime? modifiedUtc)
    {
        var addedDog = await _dogDbService.AddDog(webDogId, dogName, dogImagePath, modifiedUtc);
        // The row is read back after the insert to return the stored state.
        return await _dogDbService.GetDog(addedDog.DogId!.Value);
    }

    public async Task<Dog> GetOrCreateDog(string dogName)
    {
        if (string.IsNullOrWhiteSpace(dogName))
        {
            // Blank or whitespace names create nothing and return null.
            return null;
        }
        
        var existingDog = await GetDogByName(dogName);
        if (existingDog != null)
        {
            return existingDog;
        }
        
        // The dog is only created locally; with no WebDogId it is uploaded as new on the next
        // refresh.
        var newDog = await AddDog(new Dog
        {
            Name = dogName
        });

        return newDog;
    }

    /// <summary>
    /// Looks up the local row by web id first; otherwise fetches the dog from the API and stores
    /// it, deleted state included. Returns null when the API call fails.
    /// </summary>
    public async Task<Dog?> GetOrCreateDogForWebId(long webDogId, string dogName)
    {
        var localDog = await _dogDbService.GetDogByWebId(webDogId);
        if (localDog != null)
        {
            return localDog;
        }

        var (dogResponse, error) = await _dogApiService.GetDog((int)webDogId);
        if (error != null)
        {
            return null;
        }

        return await AddDog(new Dog
        {
            WebDogId = dogResponse.Id,
            Name = dogResponse.Name,
            ImagePath = dogResponse.ImageUrl,
            ModifiedUtc = dogResponse.Modified,
            DeletedUtc = dogResponse.Deleted
        });
    }

    public void PurgeOnlineData()
    {
        _dogDbService.PurgeOnlineData();
    }

    public async Task PurgeLocalSyncedDogs()
    {
        await _dogDbService.PurgeLocalSyncedDogs();
    }

    public async Task UpdateImage(int dogId, string path)
    {
        var dog = await _dogDbService.GetDog(dogId);
        if (dog != null)
        {
            ImageHelper.RemoveLocalFiles(dog.ImagePath);
            // ImagePath is also set on the object because UpdateApiImage reads the path from the
            // dog it is given.
            await _dogDbService.UpdateDogImageUrl(dogId, path, true);
            dog.ImagePath = path;
            await UpdateApiImage(dog); // Update server API with image instantly (since otherwise you would have to wait for a sync)
        }
    }

    public async Task<DogStatistics?> GetDogStatistics(int dogId)
    {
        return await _dogDbService.GetDogStatistics(dogId);
    }
}
