/*
 * Reads and writes dog rows in a local SQLite database through Dapper. Each method builds SQL from
 * the column-name constants on the Dog, Track and FlagLocation models and passes values as named
 * parameters whose names come from nameof or matching literals. Each call opens its own connection
 * through GetCnn or the base-class Execute helpers. Deleting is two-phase: soft deletes only stamp
 * the deleted column, and the purge methods later clear web links or remove rows. The web ID ties
 * a local row to its online copy, and the modified timestamp written by the add and update methods
 * carries the time used for sync.
 */
using Dapper;
using BrilaTix.DbServices.Dapper;
using BrilaTix.DbServices.Models;
using BrilaTix.Helpers;
using Microsoft.Data.Sqlite;
using System.Collections;

namespace BrilaTix.DbServices
{
    /// <summary>
    /// Database Service for anything to do with Dogs
    /// </summary>
    public class DogDbService : DbServiceBase, IDogDbService
    {
        /// <summary>
        /// Dapper's type map is process-wide, so each new instance re-registers the mapper for Dog;
        /// queries rely on it to fill Dog properties from the table's column names.
        /// </summary>
        public DogDbService() : base()
        {
            //Tell Dapper to use ColumnAttributeTypeMapper for Dog
            global::Dapper.SqlMapper.SetTypeMap(typeof(Models.Dog), new ColumnAttributeTypeMapper<Models.Dog>());
        }


        /// <summary>
        /// Get the dog object using the supplied dogId
        /// </summary>
        /// <param name="dogId"></param>
        /// <returns></returns>
        public async Task<Models.Dog> GetDog(long dogId)
        {
            // There is no deleted-date filter, so soft-deleted dogs are returned as well.
            var sql = $@"SELECT {Models.Dog.ID}, {Models.Dog.NAME}, {Models.Dog.IMAGE}, {Models.Dog.WEBID}, " +
                      $@"{Models.Dog.MODIFIED_UTC}, {Models.Dog.DELETED_UTC} " +
                      $@"FROM {Models.Dog.TABLE} WHERE {Models.Dog.ID} = @{nameof(dogId)}";

            using var cnn = GetCnn();
            // QueryFirstOrDefaultAsync yields null when no row has this ID, despite the
            // non-nullable return type.
            return await cnn.QueryFirstOrDefaultAsync<Models.Dog>(sql, new { dogId });
        }

        /// <summary>
        /// Get the dog object using the supplied webDogId
        /// </summary>
        /// <param name="webDogId"></param>
        /// <returns></returns>
        public async Task<Models.Dog> GetDogByWebId(long webDogId)
        {
            var sql = $@"SELECT {Models.Dog.ID}, {Models.Dog.NAME}, {Models.Dog.IMAGE}, {Models.Dog.WEBID}, " +
                      $@"{Models.Dog.MODIFIED_UTC}, {Models.Dog.DELETED_UTC} " +
                      $@"FROM {Models.Dog.TABLE} WHERE {Models.Dog.WEBID} = @{nameof(webDogId)}";

            using var cnn = GetCnn();
            // If several rows share the web ID, only the first one the database returns is used.
            return await cnn.QueryFirstOrDefaultAsync<Models.Dog>(sql, new { webDogId });
        }

        public async Task UpdateWebId(Models.Dog dog)
        {
            // Both IDs must be set, because casting a null long? to int throws
            // InvalidOperationException. Only the web ID changes; the modified timestamp is left
            // as it was.
            var webId = (int)dog.WebDogId!;
            var dogId = (int)dog.DogId!;

            var sql = $"UPDATE {Models.Dog.TABLE} SET {Models.Dog.WEBID} = @{nameof(webId)} " +
                       $"WHERE {Models.Dog.ID} = @{nameof(dogId)}";

            await ExecuteNonQueryAsync(sql, new { webId, dogId});

        }

        public async Task<IEnumerable<Models.Dog>> GetAllDogs()
        {
            var sql = $@"SELECT {Models.Dog.ID}, {Models.Dog.NAME}, {Models.Dog.IMAGE}, {Models.Dog.WEBID}, " +
                 $@"{Models.Dog.MODIFIED_UTC}, {Models.Dog.DELETED_UTC} FROM {Models.Dog.TABLE};";

            IEnumerable<Models.Dog> dogs;
            try
            {
                // The connection is disposed when the try block ends. Dapper's default buffered
                // query has already read every row by then, so the returned sequence stays usable.
                using var cnn = GetCnn();
                dogs = await cnn.QueryAsync<Models.Dog>(sql);
            }
            catch (Exception ex)
            {
                throw ex;
            }

            return dogs;
        }

        public async Task<int> PurgeOnlineData()
        {
            // This affects every row. It unlinks all dogs from their online copies and clears
            // their modified dates, and it returns the count reported by ExecuteNonQueryAsync.
            var sql = $"UPDATE {Models.Dog.TABLE} SET {Models.Dog.WEBID} = NULL , " +
                      $"{Models.Dog.MODIFIED_UTC} = NULL;";

           return await ExecuteNonQueryAsync(sql);
        }

        public async Task<bool> UpdateDogImageUrl(long dogId, string imageUrl, bool setModified = true)
        {
            var modifiedDateUtc = DateTime.UtcNow;

            // The fragment carries its own trailing comma. For example, with setModified true the
            // SQL reads "SET Modified = @modifiedDateUtc, Image = @imageUrl"; with false it reads
            // "SET  Image = @imageUrl".
            var sqlModified = setModified ? $"{Models.Dog.MODIFIED_UTC} = @{nameof(modifiedDateUtc)}," : "";
            var sql = $"UPDATE {Models.Dog.TABLE} SET {sqlModified} {Models.Dog.IMAGE} = @{nameof(imageUrl)} "
                      + $"WHERE {Models.Dog.ID} = @{nameof(dogId)}";

            // The result is true when at least one row changed, and false when no dog has this ID.
            return (await ExecuteNonQueryAsync(sql, new { modifiedDateUtc, imageUrl , dogId })) > 0;
        }

        

        /// <summary>
        /// Adds dog to local database
        /// </summary>
        /// <param name="dogName"></param>
        /// <param name="dogImagePath"></param>
        /// <param name="webDogId">Only when syncd</param>
        /// <param name="modifiedUtc">Only when syncd</param>
        /// <returns></returns>
        public async Task<Models.Dog> AddDog(long? webDogId, string dogName, string dogImagePath, DateTime? modifiedUtc)
        {
            // The web ID is stored as text: 42 becomes "42", and null becomes NULL.
            var webId = (webDogId is long ) ? webDogId.Value.ToString() : null;
            // Locally created dogs get the current time, while synced dogs keep the timestamp they
            // were given.
            var modified = modifiedUtc is null  ? DateTime.UtcNow : modifiedUtc.GetValueOrDefault();

            // New rows start with ISDELETED set to '0' and no deleted date. last_insert_rowid()
            // runs in the same command, so the scalar result is the new row's ID.
            var sql = $@"INSERT INTO {Models.Dog.TABLE} ({Models.Dog.NAME} ," +
                      $@"{Models.Dog.WEBID} ,{Models.Dog.IMAGE} ," +
                      $@"{Models.Dog.ISDELETED} ,{Models.Dog.MODIFIED_UTC} ,{Models.Dog.DELETED_UTC}) VALUES " +
                      $@"(@{nameof(dogName)}, @{nameof(webId)}, @{nameof(dogImagePath)}, " +
                      $@"'0', @{nameof(modified)}, NULL); SELECT last_insert_rowid();";

            // The stored name is CStrip's result, but the Dog built below is given the original
            // dogName.
            var id = await ExecuteScalarAsync(sql, new 
            {
                dogName = CStrip(dogName), 
                webId, 
                dogImagePath, 
                modified
            });

            return new Dog(id, webDogId, dogName, dogImagePath)
            {
                ModifiedUtc = modified
            };
        }

        /// <summary>
        /// Updates existing dog in local database. If we have an online one then we need to update the 
        /// the web id and modified date as well to ensure 
        /// that the remote sync only acts if its more recent.
        /// </summary>
        /// <param name="dogId"></param>
        /// <param name="webDogId"></param>
        /// <param name="name"></param>
        /// <param name="imagePath"></param>
        /// <param name="modifiedUtc"></param>
        /// <returns></returns>
        public async Task<Models.Dog> UpdateDog(long dogId, long? webDogId, string name, string? imagePath, DateTime? modifiedUtc)
        {
            // This uses the same text conversion as AddDog, and a null web ID writes NULL.
            var webId = webDogId is null ? null : webDogId.Value.ToString();

            modifiedUtc ??= DateTime.UtcNow;            

            // Setting DELETED_UTC to NULL means an update also restores a soft-deleted dog.
            // @dogName and @modified are literal names that must match the anonymous properties
            // below.
            var sql = $@"UPDATE {Models.Dog.TABLE} SET {Models.Dog.NAME} = @dogName ," +
                      $@"{Models.Dog.IMAGE} = @{nameof(imagePath)} ," +
                      $@"{Models.Dog.WEBID} = @{nameof(webId)} ," +
                      $@"{Models.Dog.MODIFIED_UTC} = @modified ," +
                      $@"{Models.Dog.DELETED_UTC} = NULL " +
                      $@"WHERE {Models.Dog.ID} = @{nameof(dogId)}";

            // The affected-row count is not checked, so a missing dogId updates nothing and a Dog
            // is still returned.
            await ExecuteNonQueryAsync(sql, new 
            { 
                dogId, 
                dogName = CStrip(name), 
                webId, 
                imagePath, 
                modified = modifiedUtc
            });

            return new Models.Dog(dogId, webDogId, name, imagePath)
            {
                ModifiedUtc = modifiedUtc
            };

        }

        /// <summary>
        /// This will set a dog as deleted but won't remove the database entry, 
        /// this remove entry is nessessary  for the remote sync to sync the delete. 
        /// once sync is complte then the entry is removed. (see PurgeLocalSyncedDogs)
        /// </summary>
        /// <param name="dogId"></param>
        /// <returns></returns>
        public async Task SoftDeleteDog(long dogId)
        {
            // The row stays in place, so GetDog and GetAllDogs still return it with its deleted
            // date set.
            var sql = $@"UPDATE {Models.Dog.TABLE} SET {Models.Dog.DELETED_UTC} = @deleted " +
                      $@"WHERE {Models.Dog.ID} = @{nameof(dogId)}";

            // The deleted date is written as a string from DateHelper, whereas the add and update
            // methods pass DateTime values directly.
            await ExecuteNonQueryAsync(sql, new { dogId, deleted = BrilaTix.Helpers.DateHelper.FormatDateTimeSQLite(DateTime.UtcNow) });
        }

        public async Task SoftDeleteDogByWebId(long dogWebId)
        {
            // Every row with this web ID is stamped.
            var sql = $@"UPDATE {Models.Dog.TABLE} SET {Models.Dog.DELETED_UTC} = @deleted " +
                      $@"WHERE {Models.Dog.WEBID} = @{nameof(dogWebId)}";

            await ExecuteNonQueryAsync(sql, new { dogWebId, deleted = BrilaTix.Helpers.DateHelper.FormatDateTimeSQLite(DateTime.UtcNow) });
        }

        public async Task PurgeAllDogs()
        {
            // This removes every dog, including ones never synced.
            var sql = $"DELETE FROM {Models.Dog.TABLE};";

            await ExecuteNonQueryAsync(sql);
        }

        /// <summary>
        /// This will purge all local dogs that have been synced online, ie that have a web id.
        /// </summary>
        /// <returns></returns>
        public async Task PurgeLocalSyncedDogs()
        {
            // Rows with a NULL web ID survive. After PurgeOnlineData has run, this statement
            // deletes nothing.
            var sql = $"DELETE FROM {Models.Dog.TABLE} WHERE {Models.Dog.WEBID} IS NOT NULL;";

            await ExecuteNonQueryAsync(sql);
        }


        public async Task<DogStatistics> GetDogStatistics(long dogId)
        {
            // Only tracks with no deleted date count. IFNULL turns the NULL that SUM gives over no
            // rows into 0. TotalTime sums each track's duration in whole seconds: a start of
            // 10:00:00 and an end of 10:30:00 differ by 0.0208333 days, and multiplying by 86400
            // gives 1800. Tracks with a missing date produce NULL, which SUM skips. COUNT over
            // FLAGSTATUS counts only non-null statuses. The Found status string is embedded as a
            // literal rather than a parameter.
            var sql = $@"SELECT

                         IFNULL(
                         (SELECT COUNT({Models.Track.ID})
                         FROM {Models.Track.TABLE}
                         WHERE {Models.Track.DOGID} = @{nameof(dogId)}
                         AND {Models.Track.DELETED_UTC} IS NULL),
                         0) AS NofTracks,

                         IFNULL(
                         (SELECT SUM({Models.Track.DISTANCE_DOG})
                         FROM {Models.Track.TABLE}
                         WHERE {Models.Track.DOGID} = @{nameof(dogId)}
                         AND {Models.Track.DELETED_UTC} IS NULL),
                         0) AS TotalLength,

                         IFNULL(
                         (SELECT SUM(CAST((JULIANDAY({Models.Track.ENDDATE_DOG_UTC}) - JULIANDAY({Models.Track.STARTDATE_DOG_UTC})) * 24 * 60 * 60 AS INTEGER))
                         FROM {Models.Track.TABLE}
                         WHERE {Models.Track.DOGID} = @{nameof(dogId)}
                         AND {Models.Track.DELETED_UTC} IS NULL),
                         0) AS TotalTime,

                         (SELECT COUNT({Models.FlagLocation.FLAGSTATUS})
                         FROM {Models.FlagLocation.TABLE}
                         WHERE {Models.FlagLocation.TRACKID} IN
                         (SELECT Id FROM {Models.Track.TABLE} WHERE {Models.Track.DOGID} = @{nameof(dogId)} AND {Models.Track.DELETED_UTC} IS NULL)
                         ) AS TotalFlags,

                         (SELECT COUNT({Models.FlagLocation.FLAGSTATUS})
                         FROM {Models.FlagLocation.TABLE}
                         WHERE {Models.FlagLocation.TRACKID} IN
                         (SELECT Id FROM {Models.Track.TABLE} WHERE {Models.Track.DOGID} = @{nameof(dogId)} AND {Models.Track.DELETED_UTC} IS NULL)
                         AND {Models.FlagLocation.FLAGSTATUS} = '{Models.FlagLocation.ParseStatus(Models.FlagLocation.eFlagStatus.Found)}'
                         ) AS FoundFlags ";

            using var cnn = GetCnn();
            // A SELECT made only of scalar subqueries always returns exactly one row, so
            // QueryFirstAsync has a row to map. The column aliases fill the DogStatistics
            // properties of the same names.
            return await cnn.QueryFirstAsync<DogStatistics>(sql, new { dogId } );
        }

    }
}
