/*
 * Declares asynchronous dog operations on a local store. It covers listing, lookup by local or web
 * id, add, update, image and web id changes, soft delete, purging of synced or online data, and
 * per-dog statistics.
 */
using BrilaTix.DbServices.Models;

namespace BrilaTix.DbServices
{
    public interface IDogDbService
    {
        Task<IEnumerable<Dog>> GetAllDogs();
        Task<Dog> GetDog(long dogId);
        Task<Dog> GetDogByWebId(long webDogId);
        Task UpdateWebId(Dog dog);
        Task<bool> UpdateDogImageUrl(long dogId, string imageUrl, bool setModified = true);
        Task<Dog> AddDog(long? webDogId, string dogName, string dogImagePath, DateTime? modifiedUtc);
        Task<Dog> UpdateDog(long dogId, long? webDogId, string name, string? imagePath, DateTime? modifiedUtc);
        Task SoftDeleteDog(long dogId);
        Task<int> PurgeOnlineData();
        Task PurgeLocalSyncedDogs();
        Task<DogStatistics> GetDogStatistics(long dogId);
    }
}
