/*
 * Stores and loads dog-tracking data in a local SQLite database: track rows, the GPS points
 * recorded for the person and the dog, and flags placed along the way. Connections and the
 * ExecuteScalarAsync/ExecuteNonQueryAsync helpers come from DbServiceBase. Almost every read goes
 * through GetTrackList, which maps each TRACK row with UnMarshallTrack and, unless told not to,
 * loads that track's locations and flags with further queries. Writes move a track through its
 * states: CreateNewTrack inserts it as Laying, AddTrackPerson inserts it as Laid, AddTrackDog
 * turns it Completed and AbortDogTrack sets it back to Laid. MODIFIED_UTC and WEB_ID together mark
 * what still has to go to the web side, and DELETED_UTC marks soft deletion, which most reads
 * filter out.
 */
using BrilaTix.Enums;
using BrilaTix.Helpers;
using System;
using System.Collections.Generic;
using Microsoft.Data.Sqlite;
using System.Globalization;
using System.Linq;
using BrilaTix.DbServices.Models;
using System.Threading.Tasks;
using System.Data;

namespace BrilaTix.DbServices
{
    public class TrackDbService : DbServiceBase, ITrackDbService
    {
        /// <summary>
        /// Returns the track with this local ID, or null when no row matches or the row is
        /// soft-deleted. The query also loads the track's locations and flags.
        /// </summary>
        public async Task<Track> GetTrack(long trackId)
        {
            string sql = "SELECT * FROM TRACK WHERE ID = @trackId AND DELETED_UTC IS NULL;";

            // With only a parameter after the SQL, this call goes to the overload that loads
            // linked entities.
            List<Track> track = await GetTrackList(sql,
                                            new SqliteParameter("trackId", trackId));

            if (track.Count == 0)
                return null;

            return track[0];
        }

        /// <summary>
        /// Returns every track that is not soft-deleted and has the given state, with locations and
        /// flags loaded.
        /// </summary>
        public async Task<List<Track>> GetTrackList(eTrackState state)
        {
            // The enum becomes the text stored in the STATE column and is bound as a parameter. It
            // is not placed into the SQL text.
            string stateName = EnumHelper.ParseState(state);

            string sql = $@"SELECT * FROM TRACK WHERE DELETED_UTC IS NULL " +
                $" AND STATE = @stateName " +
                $@" ORDER BY ifnull(STARTDATE_DOG_UTC, '') DESC " +
                    $", STARTDATE_PERSON_UTC DESC;";

            return await GetTrackList(sql,
                                            new SqliteParameter("stateName", stateName));
        }

        /// <summary>
        /// Returns all tracks in the same order as the state query. Soft-deleted rows are included
        /// only when includeDeletedTracks is true.
        /// </summary>
        public async Task<List<Track>> GetAllTracks(bool includeDeletedTracks = false)
        {
            string sqlLiving = $@"SELECT * FROM TRACK WHERE DELETED_UTC IS NULL " +
                $@" ORDER BY ifnull(STARTDATE_DOG_UTC, '') DESC " +
                    $", STARTDATE_PERSON_UTC DESC;";

            string sqlWithDeleted = $@"SELECT * FROM TRACK " +
                $@" ORDER BY ifnull(STARTDATE_DOG_UTC, '') DESC " +
                    $", STARTDATE_PERSON_UTC DESC;";

            return await GetTrackList(includeDeletedTracks ? sqlWithDeleted : sqlLiving);
        }

        /// <summary>
        /// Returns one page of tracks whose state is in the given list, in the same order as the
        /// other list queries.
        /// </summary>
        public async Task<List<Track>> GetTracksByState(List<eTrackState> states, int skip, int take, bool includeDeletedTracks = false)
        {
            // Each state becomes its stored text in single quotes, joined by commas. Two states
            // give IN ('a','b'), where a and b are whatever EnumHelper.ParseState returns.
            string sqlLiving = $"SELECT * FROM TRACK WHERE STATE IN ({string.Join(',', states.Select(s => "'" + EnumHelper.ParseState(s) + "'"))})" +
                $" AND DELETED_UTC IS NULL" +
                $" ORDER BY ifnull(STARTDATE_DOG_UTC, '') DESC" +
                $" , STARTDATE_PERSON_UTC DESC" +
                $" LIMIT {skip},{take}";

            string sqlWithDeleted = $"SELECT * FROM TRACK WHERE STATE IN ({string.Join(',', states.Select(s => "'" + EnumHelper.ParseState(s) + "'"))})" +
                $" ORDER BY ifnull(STARTDATE_DOG_UTC, '') DESC" +
                $" , STARTDATE_PERSON_UTC DESC" +
                $" LIMIT {skip},{take}";

            return await GetTrackList(includeDeletedTracks ? sqlWithDeleted : sqlLiving);
        }

        /// <summary>
        /// Picks completed tracks that still need syncing: ones with a local change stamp, or ones
        /// that have never been given a web id. There is no DELETED_UTC filter, so completed
        /// soft-deleted tracks are returned as well, because SetTrackAsDeleted sets MODIFIED_UTC.
        /// </summary>
        public async Task<List<Track>> GetNewOrModifiedTracks()
        {
            string sql = $"SELECT * FROM TRACK" +
                $" WHERE STATE = '{EnumHelper.ParseState(eTrackState.Completed)}'" +
                $" AND (MODIFIED_UTC IS NOT NULL OR WEB_ID IS NULL)";

            return await GetTrackList(sql);
        }

        /// <summary>
        /// Counts only tracks that are not soft-deleted.
        /// </summary>
        public async Task<int> GetTracksCount()
        {
            return (int)await ExecuteScalarAsync("SELECT COUNT(*) FROM TRACK WHERE DELETED_UTC IS NULL;");
        }

        /// <summary>
        /// Returns soft-deleted tracks, newest dog start first.
        /// </summary>
        public async Task<List<Track>> GetAllDeletedTracks()
        {
            string sql = $@"SELECT * FROM TRACK WHERE DELETED_UTC IS NOT NULL " +
                    $@" ORDER BY STARTDATE_DOG_UTC DESC;";
            // Passing false selects the overload with the bool flag, so these tracks come back
            // without locations or flags.
            return await GetTrackList(sql, false);
        }

        /// <summary>
        /// Shortcut overload that always loads linked entities.
        /// </summary>
        private async Task<List<Track>> GetTrackList(string sql, params SqliteParameter[] param)
        {
            return await GetTrackList(sql, true, param);
        }

        /// <summary>
        /// Runs a TRACK query and maps each row to a Track. When mountLinkedEntities is true, each
        /// track also gets its locations and flags, at the cost of two more queries per row.
        /// </summary>
        private async Task<List<Track>> GetTrackList(string sql, bool mountLinkedEntities = true, params SqliteParameter[] param)
        {
            List<Track> tracks = new List<Track>();
            using (var cnn = GetCnn())
            {
                cnn.Open();
                using var cmd = cnn.CreateCommand();
                cmd.CommandText = sql;
                cmd.CommandType = CommandType.Text;

                // Null checks params arrays, which is what a caller gets when it passes an
                // explicit null.
                if (param != null)
                    cmd.Parameters.AddRange(param);

                using var reader = await cmd.ExecuteReaderAsync();

                // With no rows the result stays an empty list, never null, and callers check
                // Count.
                if (reader.HasRows)
                {
                    while (reader.Read())
                    {
                        var track = UnMarshallTrack(reader);
                        if (mountLinkedEntities)
                        {
                            // Locations come back in timestamp order and are split by TrackType.
                            // Each subset keeps that order, and locations of any other type are
                            // dropped.
                            var locations = await GetAllTrackLocations(track.TrackId);

                            track.PersonTrack.TrackLocations = locations.FindAll(l => l.TrackType == TrackLocation.eTrackType.Person);
                            track.DogTrack.TrackLocations = locations.FindAll(l => l.TrackType == TrackLocation.eTrackType.Dog);
                            // Flags are loaded on a separate connection while this reader is still
                            // open.
                            track.AddFlag(await GetAllFlagLocations(track.TrackId));
                        }

                        tracks.Add(track);
                    }
                }
            }

            return tracks;
        }

        /// <summary>
        /// Builds a Track from the current reader row. IsOriginLocalDB marks it as loaded from this
        /// database. Each nullable column is read only when it is not NULL, so the property keeps
        /// its default otherwise.
        /// </summary>
        private Track UnMarshallTrack(SqliteDataReader reader)
        {
            // Column ordinals are looked up by name, so the mapping does not depend on the column
            // order that SELECT * returns.
            int colCreatedUTC = reader.GetOrdinal("CREATED_UTC");
            int colModifiedUTC = reader.GetOrdinal("MODIFIED_UTC");
            int colDeletedUTC = reader.GetOrdinal("DELETED_UTC");

            int colWebId = reader.GetOrdinal("WEB_ID");
            int colWebCreatedUTC = reader.GetOrdinal("WEB_CREATED_UTC");
            int colWebModifiedUTC = reader.GetOrdinal("WEB_MODIFIED_UTC");

            int colOwnerId = reader.GetOrdinal("OWNER_ID");
            int colTrackName = reader.GetOrdinal("NAME");
            int colDogId = reader.GetOrdinal("DOGID");

            int personStart = reader.GetOrdinal("STARTDATE_PERSON_UTC");
            int personEnd = reader.GetOrdinal("ENDDATE_PERSON_UTC");
            int lengthPerson = reader.GetOrdinal("DISTANCE_PERSON");

            int dogStart = reader.GetOrdinal("STARTDATE_DOG_UTC");
            int dogEnd = reader.GetOrdinal("ENDDATE_DOG_UTC");
            int lengthDog = reader.GetOrdinal("DISTANCE_DOG");

            int colWeather = reader.GetOrdinal("SUM_WEATHER");
            int colWind = reader.GetOrdinal("SUM_WIND");
            int colWindDirection = reader.GetOrdinal("SUM_WIND_DIRECTION");

            int colComments = reader.GetOrdinal("SUM_COMMENTS");

            int colSocialLikesCount = reader.GetOrdinal("SOCIAL_LIKES_COUNT");
            int colSocialLikesILikeIt = reader.GetOrdinal("SOCIAL_LIKES_I_LIKE");
            int colSocialCommentsCount = reader.GetOrdinal("SOCIAL_COMMENTS_COUNT");

            var track = new Track
            {
                IsOriginLocalDB = true,
                TrackId = reader.GetInt64(reader.GetOrdinal("ID")),
            };

            if (!reader.IsDBNull(colCreatedUTC))
            {
                // Stored dates are parsed by DateHelper.FormatDateTimeZ. Here .Value is taken on
                // its result, which must therefore not be null for a non-NULL column.
                track.CreatedUTC = DateHelper.FormatDateTimeZ(reader.GetString(colCreatedUTC)).Value;
            }
            if (!reader.IsDBNull(colModifiedUTC))
            {
                track.ModifiedUTC = DateHelper.FormatDateTimeZ(reader.GetString(colModifiedUTC)).Value;
            }

            // A created date earlier than 1 Jan 1990 is replaced by 2 Jan 1990. An unset date such
            // as 0001-01-01 ends up as 1990-01-02.
            if(track.CreatedUTC < new DateTime(1990,1,1))
            {
                track.CreatedUTC = new DateTime(1990, 1, 2);
            }

            // This fallback runs after the created-date adjustment. A NULL MODIFIED_UTC, which
            // UpdateWebIdAndClearLocalModifyDate and UpdateTrackForWebId write, therefore shows up
            // on the object as the possibly adjusted created date and not as null.
            if (track.ModifiedUTC == null)
                track.ModifiedUTC = track.CreatedUTC;

            if (!reader.IsDBNull(colDeletedUTC))
            {
                track.DeletedUTC = DateHelper.FormatDateTimeZ(reader.GetString(colDeletedUTC)).Value;
            }

            if (!reader.IsDBNull(colOwnerId))
            {
                track.Owner = new TrackOwner { Id = reader.GetString(colOwnerId) };
            }

            if (!reader.IsDBNull(colTrackName))
            {
                track.Name = reader.GetString(colTrackName);
            }

            // STATE and VISIBILITY are read without a NULL check. Every insert in this class
            // writes both.
            track.State = EnumHelper.ParseState(reader.GetString(reader.GetOrdinal("STATE")));
            track.Visibility = EnumHelper.ParseVisibility(reader.GetString(reader.GetOrdinal("VISIBILITY")));

            // WEB_ID links the row to the server copy and is null until the track has been
            // uploaded or received from the web.
            if (!reader.IsDBNull(colWebId))
            {
                track.WebTrackId = reader.GetInt64(colWebId);
            }

            if (!reader.IsDBNull(colWebCreatedUTC))
            {
                track.WebCreatedUTC = DateHelper.FormatDateTimeZ(reader.GetString(colWebCreatedUTC));
            }

            if (!reader.IsDBNull(colWebModifiedUTC))
            {
                track.WebModifiedUTC = DateHelper.FormatDateTimeZ(reader.GetString(colWebModifiedUTC));
            }

            if (!reader.IsDBNull(colDogId))
            {
                // Only the dog's id is set here. Other dog details are not loaded by this class.
                track.Dog = new Dog { DogId = reader.GetInt64(colDogId) };
            }

            // The person start is read without a NULL check. CreateNewTrack and AddTrackPerson
            // always write it.
            track.PersonTrack.StartTimeUtc = DateHelper.FormatDateTimeZ(reader.GetString(personStart));
            if (!reader.IsDBNull(personEnd))
            {
                track.PersonTrack.EndTimeUtc = DateHelper.FormatDateTimeZ(reader.GetString(personEnd));
            }
            if (!reader.IsDBNull(lengthPerson))
            {
                // Person distance is read as a double, while dog distance below is read as Int64.
                track.PersonTrack.Length = reader.GetDouble(lengthPerson);
            }

            if (!reader.IsDBNull(dogStart))
            {
                track.DogTrack.StartTimeUtc = DateHelper.FormatDateTimeZ(reader.GetString(dogStart));
            }
            if (!reader.IsDBNull(dogEnd))
            {
                track.DogTrack.EndTimeUtc = DateHelper.FormatDateTimeZ(reader.GetString(dogEnd));
            }
            if (!reader.IsDBNull(lengthDog))
            {
                track.DogTrack.Length = reader.GetInt64(lengthDog);
            }

            if (!reader.IsDBNull(colWeather))
            {
                track.Weather = EnumHelper.ParseWeather(reader.GetString(colWeather));
            }
            if (!reader.IsDBNull(colWind))
            {
                track.Wind = EnumHelper.ParseWind(reader.GetString(colWind));
            }
            if (!reader.IsDBNull(colWindDirection))
            {
                track.WindDirection = EnumHelper.ParseWindDirection(reader.GetString(colWindDirection));
            }
            if (!reader.IsDBNull(colComments))
            {
                track.Description = reader.GetString(colComments);
            }

            if (!reader.IsDBNull(colSocialLikesCount))
            {
                // Social counts are read as doubles and cast to int, so a stored 3.0 becomes 3.
                track.LikesCount = (int)reader.GetDouble(colSocialLikesCount);
            }
            if (!reader.IsDBNull(colSocialLikesILikeIt))
            {
                // Any positive stored value counts as liked. Zero or a negative value means not
                // liked.
                track.ILike = reader.GetDouble(colSocialLikesILikeIt) > 0;
            }
            if (!reader.IsDBNull(colSocialCommentsCount))
            {
                track.CommentsCount = (int)reader.GetDouble(colSocialCommentsCount);
            }

            return track;
        }

        /// <summary>
        /// Looks up one track by web id and loads its locations and flags. Returns null when
        /// nothing matches.
        /// </summary>
        public async Task<Track> GetTrackForWebId(int webTrackId)
        {
            var tracks = await GetTracksForWebId(new int[] { webTrackId }, true);

            if (tracks == null || tracks.Count < 1)
                return null;

            return tracks[0];
        }

        /// <summary>
        /// Returns the tracks whose WEB_ID is in the given array and which are not soft-deleted.
        /// Linked entities are loaded only on request.
        /// </summary>
        public async Task<List<Track>> GetTracksForWebId(int[] webTrackIds, bool mountLinkedEntities = false)
        {
            // An empty array returns an empty list right away, so no query with an empty IN list
            // is built.
            if (webTrackIds.Length < 1)
                return new List<Track>();

            // The ids are ints, so joining them gives plain numeric SQL. { 5, 9 } becomes IN
            // (5,9).
            string ids = string.Join(",", webTrackIds);

            string sql = "SELECT *" +
                        " FROM TRACK WHERE DELETED_UTC IS NULL" +
                        $" AND WEB_ID in ({ids});";

            return await GetTrackList(sql, mountLinkedEntities);
        }

        private DateTime TryGetDateTime(SqliteDataReader reader, int ordinal)
        {
            DateTime date = DateTime.MinValue;

            try
            {
                date = DateTime.ParseExact(reader.GetString(ordinal), "yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
            }
            catch (Exception ex)
            {
                _ = ex.Message;
            }

            return date;
        }

        /// <summary>
        /// Inserts a new track in the Laying state with Normal visibility and returns its local ID.
        /// CREATED_UTC, MODIFIED_UTC and the person start all take the current UTC time.
        /// </summary>
        public async Task<long> CreateNewTrack(string ownerId)
        {
            string sql = "INSERT INTO TRACK (CREATED_UTC ,MODIFIED_UTC ,OWNER_ID ,STARTDATE_PERSON_UTC ,STATE ,VISIBILITY) " +
                         "VALUES (" +
                            "  @created " +
                            ", @modified " +
                            ", @ownerId " +
                            ", @startTime " +
                            ", @state " +
                            ", @visibility " +
                            "); SELECT last_insert_rowid();";

            var dynParams = new
            {
                created = DateHelper.FormatDateTimeSQLite(DateTime.UtcNow),
                modified = DateHelper.FormatDateTimeSQLite(DateTime.UtcNow),
                ownerId = ownerId,
                startTime = DateHelper.FormatDateTimeSQLite(DateTime.UtcNow),
                state = EnumHelper.ParseState(eTrackState.Laying),
                visibility = EnumHelper.ParseVisibility(eTrackVisibility.Normal),
            };

            return await ExecuteScalarAsync(sql, dynParams);
        }

        /// <summary>
        /// Writes the person distance as given. There is no change stamp, so this update alone does
        /// not make the track show up in GetNewOrModifiedTracks.
        /// </summary>
        public async Task UpdateTrackLengthPerson(long trackId, double length)
        {
            var dynParams = new { trackId, length };
            await ExecuteScalarAsync("UPDATE TRACK " +
                " SET DISTANCE_PERSON = @length " +
                " WHERE ID = @trackId ",
                dynParams);
        }

        /// <summary>
        /// Writes the dog distance without touching MODIFIED_UTC.
        /// </summary>
        public async Task UpdateTrackLengthDog(long trackId, double length)
        {
            var dynParams = new { trackId, length };
            await ExecuteScalarAsync("UPDATE TRACK " +
                " SET DISTANCE_DOG = @length " +
                " WHERE ID = @trackId ",
                dynParams);
        }

        /// <summary>
        /// Inserts a finished person track as a new row in the Laid state and returns its local ID.
        /// overrideModifyDateWithLocalTime chooses between the current time and the modified date
        /// already on the track.
        /// </summary>
        public async Task<long> AddTrackPerson(TrackSet personTrack, bool overrideModifyDateWithLocalTime)
        {
            // A missing start or end is stored as DateTime.MinValue, which formats as "0001-01-01
            // 00:00:00", so these columns are never NULL after this insert.
            DateTime startDate = personTrack.StartTimeUtc ?? DateTime.MinValue;
            DateTime endDate = personTrack.EndTimeUtc ?? DateTime.MinValue;
            string modifyDate = overrideModifyDateWithLocalTime
                ? DateHelper.FormatDateTimeSQLite(DateTime.UtcNow)
                : DateHelper.FormatDateTimeSQLite(personTrack.Track.ModifiedUTC);

            string sql = "INSERT INTO TRACK (CREATED_UTC ,MODIFIED_UTC, OWNER_ID ,NAME ,DISTANCE_PERSON ,STARTDATE_PERSON_UTC ,ENDDATE_PERSON_UTC ,STATE ,VISIBILITY, WEB_ID) " +
                         "VALUES (" +
                            " @created " +
                            ",@modified " +
                            ",@ownerId " +
                            ",@trackName " +
                            ",@length " +
                            ",@startTime " +
                            ",@endTime " +
                            ",@state " +
                            ",@visibility " +
                            ",@webId " +
                            "); SELECT last_insert_rowid();";

            var dynParams = new
            {
                created = DateHelper.FormatDateTimeSQLite(DateTime.UtcNow),
                modified = modifyDate,
                ownerId = personTrack.Track.Owner?.Id,
                trackName = personTrack.TrackName,
                length = (long)personTrack.Length,
                startTime = startDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                endTime = endDate.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                state = EnumHelper.ParseState(eTrackState.Laid),
                visibility = EnumHelper.ParseVisibility(personTrack.Track.Visibility),
                webId = personTrack.WebId,
            };

            return await ExecuteScalarAsync(sql, dynParams);
        }

        /// <summary>
        /// Writes this owner id into every TRACK row, since the statement has no WHERE clause.
        /// </summary>
        public async Task SetTrackOwner(string ownerId)
        {
            string sql = $"UPDATE TRACK SET OWNER_ID = @ownerId";
            await ExecuteNonQueryAsync(sql, new { ownerId });
        }

        /// <summary>
        /// Copies server-side fields onto the local row with this WEB_ID and returns how many rows
        /// changed. The result is 0 when no local track has that web id.
        /// </summary>
        public async Task<int> UpdateTrackForWebId(int webId, string name, string ownerId, long? dogId, DateTime modifiedUtc, string description, string weather, string windStrength, string windDirection)
        {
            // Blank or whitespace-only values become NULL in the database instead of empty text.
            if (string.IsNullOrWhiteSpace(weather))
                weather = null;
            if (string.IsNullOrWhiteSpace(windStrength))
                windStrength = null;
            if (string.IsNullOrWhiteSpace(windDirection))
                windDirection = null;
            if (string.IsNullOrWhiteSpace(ownerId))
                ownerId = null;

            string sql = $"UPDATE TRACK SET NAME = @name " +
                $", OWNER_ID = @ownerId" +
                $", WEB_MODIFIED_UTC = @modified" +
                 ", MODIFIED_UTC = NULL" +
                $", DOGID = @dogId" +
                $", SUM_COMMENTS = @description" +
                $", SUM_WEATHER = @weather" +
                $", SUM_WIND = @windStrength" +
                $", SUM_WIND_DIRECTION = @windDirection" +
                $" WHERE WEB_ID = @webId ;";

            // modifiedUtc is passed as a DateTime, while other methods pass dates already
            // formatted by DateHelper.FormatDateTimeSQLite.
            var dynParams = new { name, ownerId, modified = modifiedUtc, dogId, description, weather, windStrength, windDirection, webId };

            return await ExecuteNonQueryAsync(sql, dynParams);
        }

        /// <summary>
        /// Completes an existing track with the dog's run: times, dog, distance, summary and
        /// weather. It sets the state to Completed and matches the row by dogTrack.TrackId.
        /// </summary>
        public async Task AddTrackDog(TrackSet dogTrack, bool setLocalModifiedDate)
        {
            DateTime startDate = dogTrack.StartTimeUtc ?? DateTime.MinValue;
            DateTime endDate = dogTrack.EndTimeUtc ?? DateTime.MinValue;

            // When setLocalModifiedDate is false, MODIFIED_UTC is set to NULL instead of being
            // left as it was.
            string modified = setLocalModifiedDate
                ? DateHelper.FormatDateTimeSQLite(DateTime.UtcNow)
                : null;

            string sql = $"UPDATE TRACK SET " +
                $"MODIFIED_UTC = @modified" +
                $",STARTDATE_DOG_UTC = @startTime" +
                $",ENDDATE_DOG_UTC = @endTime" +
                $",DOGID = @dogId" +
                $",STATE = @state" +
                $",DISTANCE_DOG = @length" +
                $",SUM_COMMENTS = @comments" +
                $",SUM_WEATHER = @weather" +
                $",SUM_WIND = @wind" +
                $",SUM_WIND_DIRECTION=@windDirection " +
                $" WHERE ID = @trackId";

            var dynParams = new
            {
                modified,
                startTime = DateHelper.FormatDateTimeSQLite(startDate),
                endTime = DateHelper.FormatDateTimeSQLite(endDate),
                dogId = dogTrack.Track.Dog?.DogId,
                state = EnumHelper.ParseState(eTrackState.Completed),
                length = (long)dogTrack.Length,
                comments = dogTrack.Comments,
                weather = EnumHelper.ParseWeather(dogTrack.Track.Weather),
                wind = EnumHelper.ParseWind(dogTrack.Track.Wind),
                windDirection = EnumHelper.ParseWindDirection(dogTrack.Track.WindDirection),
                trackId = dogTrack.TrackId,
            };

            await ExecuteNonQueryAsync(sql, dynParams);
        }

        /// <summary>
        /// Renames a track and stamps MODIFIED_UTC so the change counts as local. Returns false
        /// when no row has this ID.
        /// </summary>
        public async Task<bool> RenameTrack(long trackId, string name)
        {
            var utcTime = DateHelper.FormatDateTimeSQLite(DateTime.UtcNow);

            string sql = $"UPDATE TRACK SET MODIFIED_UTC = @utcTime" +
                $",NAME = @name WHERE ID = @trackId";

            var param = new { utcTime, name, trackId };
            var rows = await ExecuteNonQueryAsync(sql, param);

            Console.WriteLine($"TrackHandler: Track {trackId} renamed to {name} at {utcTime}");

            return rows > 0;
        }

        /// <summary>
        /// Changes the state and stamps MODIFIED_UTC. Returns false when the ID does not exist.
        /// </summary>
        public async Task<bool> SetTrackState(long trackId, eTrackState state)
        {
            var utcTime = DateHelper.FormatDateTimeSQLite(DateTime.UtcNow);

            string stateName = EnumHelper.ParseState(state);

            string sql = $"UPDATE TRACK SET MODIFIED_UTC = @utcTime" +
                $",STATE = @stateName WHERE ID = @trackId";

            var param = new { utcTime, stateName, trackId };
            var rows = await ExecuteNonQueryAsync(sql, param);

            Console.WriteLine($"TrackHandler: Track {trackId} state changed to {stateName} at {utcTime}");

            return rows > 0;
        }

        /// <summary>
        /// Uses the same timestamp for the change stamp and the dog start, so the two columns hold
        /// identical text.
        /// </summary>
        public async Task<bool> SetDogTrackStartTime(long trackId)
        {
            var utcTime = DateHelper.FormatDateTimeSQLite(DateTime.UtcNow);

            string sql = $"UPDATE TRACK SET MODIFIED_UTC = @utcTime" +
                $",STARTDATE_DOG_UTC = @utcTime WHERE ID = @trackId";

            var param = new { utcTime, trackId };
            var rows = await ExecuteNonQueryAsync(sql, param);

            Console.WriteLine($"TrackHandler: Track {trackId} dog track started at {utcTime}");

            return rows > 0;
        }

        /// <summary>
        /// Same as the overload below, using the current UTC time as the stop time.
        /// </summary>
        public async Task<bool> SetPersonTrackEndTime(long trackId)
        {
            return await SetPersonTrackEndTime(trackId, DateTime.UtcNow);
        }

        /// <summary>
        /// The given stop time, formatted by DateHelper.FormatDateTimeSQLite, becomes both
        /// ENDDATE_PERSON_UTC and MODIFIED_UTC.
        /// </summary>
        public async Task<bool> SetPersonTrackEndTime(long trackId, DateTime? recordingStopped)
        {
            var utcTime = DateHelper.FormatDateTimeSQLite(recordingStopped);

            string sql = $"UPDATE TRACK SET MODIFIED_UTC = @utcTime" +
                $",ENDDATE_PERSON_UTC = @utcTime WHERE ID = @trackId";

            var param = new { utcTime, trackId };
            var rows = await ExecuteNonQueryAsync(sql, param);

            Console.WriteLine($"TrackHandler: Track {trackId} person track stopped at {utcTime}");

            return rows > 0;
        }

        /// <summary>
        /// The given stop time becomes both ENDDATE_DOG_UTC and MODIFIED_UTC.
        /// </summary>
        public async Task<bool> SetDogTrackEndTime(long trackId, DateTime? recordingStopped)
        {
            var utcTime = DateHelper.FormatDateTimeSQLite(recordingStopped);

            string sql = $"UPDATE TRACK SET MODIFIED_UTC = @utcTime" +
                $",ENDDATE_DOG_UTC = @utcTime WHERE ID = @trackId";

            var param = new { utcTime, trackId };
            var rows = await ExecuteNonQueryAsync(sql, param);

            Console.WriteLine($"TrackHandler: Track {trackId} dog track stopped at {utcTime}");

            return rows > 0;
        }

        /// <summary>
        /// Same as the overload above, with the current UTC time as the stop time.
        /// </summary>
        public async Task<bool> SetDogTrackEndTime(long trackId)
        {
            var utcTime = DateHelper.FormatDateTimeSQLite(DateTime.UtcNow);

            string sql = $"UPDATE TRACK SET MODIFIED_UTC = @utcTime" +
                $",ENDDATE_DOG_UTC = @utcTime WHERE ID = @trackId";

            var param = new { utcTime, trackId };
            var rows = await ExecuteNonQueryAsync(sql, param);

            Console.WriteLine($"TrackHandler: Track {trackId} dog track stopped at {utcTime}");

            return rows > 0;
        }

        /// <summary>
        /// Links a dog to the track and stamps MODIFIED_UTC. Returns false when the ID does not
        /// exist.
        /// </summary>
        public async Task<bool> SetDogId(long trackId, long dogId)
        {
            var utcTime = DateHelper.FormatDateTimeSQLite(DateTime.UtcNow);

            string sql = $"UPDATE TRACK SET MODIFIED_UTC = @utcTime" +
                $",DOGID = @dogId WHERE ID = @trackId";

            var param = new { utcTime, dogId, trackId};
            var rows = await ExecuteNonQueryAsync(sql, param);

            Console.WriteLine($"TrackHandler: Track {trackId} dog updated to {dogId}");

            return rows > 0;
        }

        /// <summary>
        /// Gives every track that has no owner yet to this owner and returns how many rows were
        /// claimed. Tracks that already have an owner are not touched.
        /// </summary>
        public async Task<int> UpdateTrackOwner(TrackOwner owner)
        {
            var utcTime = DateHelper.FormatDateTimeSQLite(DateTime.UtcNow);

            string sql = $"UPDATE TRACK SET MODIFIED_UTC = @utcTime,OWNER_ID = @ownerId WHERE OWNER_ID IS NULL;";

            var param = new { utcTime, ownerId = owner.Id };
            var rows = await ExecuteNonQueryAsync(sql, param);

            Console.WriteLine($"TrackHandler: {rows} track owners updated at {utcTime}");

            return rows;
        }

        /// <summary>
        /// Replaces the summary fields and stamps MODIFIED_UTC. A null argument clears its column.
        /// </summary>
        public async Task<bool> UpdateTrack(long trackId, string description, eWeather? weather, eWind? windStrength, eWindDirection? windDirection)
        {
            var utcTime = DateHelper.FormatDateTimeSQLite(DateTime.UtcNow);

            string sql = $"UPDATE TRACK SET MODIFIED_UTC = @utcTime" +
               $",SUM_COMMENTS = @description" +
               $",SUM_WEATHER = @weather" +
               $",SUM_WIND = @windStrength" +
               $",SUM_WIND_DIRECTION = @windDirection" +
               $" WHERE ID = @trackId";

            var rows = await ExecuteNonQueryAsync(sql, new
            {
                utcTime,
                description,
                weather = weather?.ToString(),
                windStrength = windStrength?.ToString(),
                windDirection = windDirection?.ToString(),
                trackId,
            });

            Console.WriteLine($"TrackHandler: Track {trackId} updated at {utcTime}");

            return rows > 0;
        }

        /// <summary>
        /// Records the server id after an upload and clears MODIFIED_UTC. This is what takes a
        /// completed track out of the GetNewOrModifiedTracks result until it changes again.
        /// </summary>
        public async Task<bool> UpdateWebIdAndClearLocalModifyDate(long trackId, long webTrackId)
        {
            string sql = $"UPDATE TRACK SET WEB_ID = @webTrackId" +
                $",MODIFIED_UTC = NULL " +
                $" WHERE ID = @trackId";

            var rows = await ExecuteNonQueryAsync(sql, new
            {
                webTrackId,
                trackId,
            });

            return rows > 0;
        }

        /// <summary>
        /// Removes the TRACK rows with these IDs for good. Their TRACKLOCATION and TRACKFLAG rows
        /// are not removed by this statement.
        /// </summary>
        public async Task<int> DeleteTracks(List<long> ids)
        {
            // The ids are longs, so joining them yields numeric SQL. [3, 7] becomes IN (3,7).
            string idsToDelete = string.Join(",", ids);

            string sql = $"DELETE FROM TRACK" +
                $" WHERE ID IN ({idsToDelete});";

            return await ExecuteNonQueryAsync(sql, null);
        }

        /// <summary>
        /// Removes for good the TRACK rows whose WEB_ID is in the list. Child rows are not removed
        /// here.
        /// </summary>
        public async Task<int> DeleteTracksByWebId(IEnumerable<int> webIds)
        {
            string idsToDelete = string.Join(",", webIds);

            string sql = $"DELETE FROM TRACK" +
                $" WHERE WEB_ID IN ({idsToDelete});";

            return await ExecuteNonQueryAsync(sql, null);
        }

        /// <summary>
        /// Marks a track as deleted without removing it. Stamping MODIFIED_UTC as well lets the
        /// deletion be picked up as a local change.
        /// </summary>
        public async Task SetTrackAsDeleted(long trackId, DateTime? deletedUtc = null)
        {
            var utcTime = DateHelper.FormatDateTimeSQLite(deletedUtc ?? DateTime.UtcNow);

            string sql = $"UPDATE TRACK SET DELETED_UTC = @deletionUtc" +
                $" , MODIFIED_UTC = @deletionUtc" +
                $" WHERE ID = @trackId";

            await ExecuteNonQueryAsync(sql, new { deletionUtc = utcTime, trackId });
        }

        /// <summary>
        /// Deletes only the TRACK row. Locations and flags need DeleteTrackLocations and
        /// DeleteFlags.
        /// </summary>
        public async Task DeleteTrack(long trackId)
        {
            string sql = "DELETE FROM TRACK WHERE ID = @trackId";
            await ExecuteNonQueryAsync(sql, new { trackId });
        }

        /// <summary>
        /// Clears the dog distance and times and puts the track back in the Laid state. DOGID, the
        /// dog's locations and the flags are kept, and MODIFIED_UTC is not changed.
        /// </summary>
        public async Task AbortDogTrack(long trackId)
        {
            string sql = "UPDATE TRACK SET DISTANCE_DOG = NULL , STARTDATE_DOG_UTC = NULL ,ENDDATE_DOG_UTC = NULL ,STATE = @state WHERE ID = @trackId";
            string state = EnumHelper.ParseState(eTrackState.Laid);
            await ExecuteNonQueryAsync(sql, new { trackId, state });
        }

        public async Task DeleteFlags(long trackId)
        {
            string sql = "DELETE FROM TRACKFLAG WHERE TRACKID = @trackId";
            await ExecuteNonQueryAsync(sql, new { trackId });
        }

        public async Task DeleteFlag(long trackId, long flagId)
        {
            string sql = "DELETE FROM TRACKFLAG WHERE TRACKID = @trackId AND ID = @flagId";
            await ExecuteNonQueryAsync(sql, new { trackId, flagId });
        }

        /// <summary>
        /// The bool is turned into a status value and then into the text stored in FLAGSTATUS.
        /// </summary>
        public async Task SetFlagStatus(long trackId, long flagId, bool isFound)
        {
            string status = FlagLocation.ParseStatus(FlagLocation.ParseStatus(isFound));
            string sql = "UPDATE TRACKFLAG SET FLAGSTATUS = @status WHERE TRACKID = @trackId AND ID = @flagId";
            await ExecuteNonQueryAsync(sql, new { trackId, flagId, status });
        }

        public async Task DeleteTrackLocations(long trackId)
        {
            string sql = "DELETE FROM TRACKLOCATION WHERE TRACKID = @trackId";
            await ExecuteNonQueryAsync(sql, new { trackId });
        }

        /// <summary>
        /// The type literal has to match the text that TrackLocation.ParseTrackType writes for
        /// person points, or nothing is deleted.
        /// </summary>
        public async Task DeletePersonTrackLocations(long trackId)
        {
            string sql = "DELETE FROM TRACKLOCATION WHERE TRACKID = @trackId AND TRACKTYPE = @type";
            await ExecuteNonQueryAsync(sql, new { trackId, type = "PERSON"});
        }

        /// <summary>
        /// Cuts the link to online data for every track. Web ids, owners and all dates except the
        /// track times become NULL, and social counts go to zero, but no rows are deleted.
        /// </summary>
        public async Task<int> PurgeOnlineData()
        {
            string sql = "UPDATE TRACK SET WEB_ID = NULL , OWNER_ID = NULL , MODIFIED_UTC = NULL , CREATED_UTC = NULL , WEB_MODIFIED_UTC = NULL , SOCIAL_LIKES_COUNT = 0 , SOCIAL_LIKES_I_LIKE = 0 , SOCIAL_COMMENTS_COUNT = 0;";

            return await ExecuteNonQueryAsync(sql, null);
        }
        /// <summary>
        /// Deletes every downloaded track (WEB_ID set) that belongs to someone else, together with
        /// its locations and flags, and returns the number of TRACK rows deleted.
        /// </summary>
        public async Task<int> PurgeOthersOnlineTracks(string ownerId)
        {
            string trackLocationSql = @"
DELETE FROM
    TRACKLOCATION
WHERE
    TRACKID IN (
        SELECT
            ID
        FROM
            TRACK
        WHERE
            WEB_ID IS NOT NULL
            AND OWNER_ID != @ownerId
    )";

            string trackFlagSql = @"
DELETE FROM
    TRACKFLAG
WHERE
    TRACKID IN (
        SELECT
            ID
        FROM
            TRACK
        WHERE
            WEB_ID IS NOT NULL
            AND OWNER_ID != @ownerId
    )";

            string trackSql = @"
DELETE FROM
    TRACK
WHERE
    WEB_ID IS NOT NULL
    AND OWNER_ID != @ownerId";

            // The child tables are cleared first because their subqueries find the tracks through
            // TRACK. If the TRACK rows were deleted first, their locations and flags would no
            // longer be matched.
            await ExecuteNonQueryAsync(trackLocationSql, new { ownerId });
            await ExecuteNonQueryAsync(trackFlagSql, new { ownerId });
            return await ExecuteNonQueryAsync(trackSql, new { ownerId });
        }

        /// <summary>
        /// The trackingSessionId argument is matched against WEB_ID, so only tracks known to the
        /// server are updated.
        /// </summary>
        public async Task UpdateSocialCountForWebId(int trackingSessionId, int likesCount, int iLikeIt, int commentsCount)
        {
            string sql = @"UPDATE TRACK SET SOCIAL_LIKES_COUNT = @likesCount , SOCIAL_LIKES_I_LIKE = @iLikeIt , SOCIAL_COMMENTS_COUNT = @commentsCount WHERE WEB_ID = @trackingSessionId";

            await ExecuteNonQueryAsync(sql,
                new { likesCount, iLikeIt, commentsCount, trackingSessionId });
        }

        public async Task DeleteDogTrackLocations(long trackId)
        {
            string sql = "DELETE FROM TRACKLOCATION WHERE TRACKID = @trackId AND TRACKTYPE = @type";
            await ExecuteNonQueryAsync(sql, new { trackId, type = "DOG"});
        }

        /// <summary>
        /// Returns the newest location of the track, of either type, or null when it has none.
        /// </summary>
        public async Task<TrackLocation> GetLastTrackLocation(long trackId)
        {
            // The :trackId form still binds to the parameter added as "trackId".
            // Microsoft.Data.Sqlite matches a name without a prefix against the @, : and $ forms.
            string sql = "SELECT * FROM TRACKLOCATION WHERE TRACKID = :trackId ORDER BY TIMESTAMP_UTC DESC " +
                " LIMIT 1";

            var locations = await GetTrackLocations(trackId, sql);

            if (locations.Count > 0)
                return locations[0];

            return null;
        }

        /// <summary>
        /// Returns all locations of the track, person and dog together, oldest first. GetTrackList
        /// depends on this order.
        /// </summary>
        public async Task<List<TrackLocation>> GetAllTrackLocations(long trackId)
        {
            string sql = "SELECT * FROM TRACKLOCATION WHERE TRACKID = :trackId ORDER BY TIMESTAMP_UTC ASC ";

            return await GetTrackLocations(trackId, sql);
        }

        /// <summary>
        /// Runs a TRACKLOCATION query that takes a single trackId parameter and maps every row. The
        /// result is an empty list when nothing matches.
        /// </summary>
        private async Task<List<TrackLocation>> GetTrackLocations(long trackId, string sql)
        {
            List<TrackLocation> locations = new List<TrackLocation>();

            using (var cnn = GetCnn())
            {
                cnn.Open();

                using (var cmd = cnn.CreateCommand())
                {
                    cmd.CommandText = sql;
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.Add(new SqliteParameter("trackId", trackId));

                    using var reader = await cmd.ExecuteReaderAsync();

                    if (reader.HasRows)
                    {
                        // Ordinals are looked up once, before the loop, and reused for every row.
                        int id = reader.GetOrdinal("ID");
                        int colTrackId = reader.GetOrdinal("TRACKID");
                        int colTrackType = reader.GetOrdinal("TRACKTYPE");
                        int sequenz = reader.GetOrdinal("SEQUENCE");
                        int timestamp = reader.GetOrdinal("TIMESTAMP_UTC");
                        int lat = reader.GetOrdinal("LATITUDE");
                        int lng = reader.GetOrdinal("LONGITUDE");
                        int alt = reader.GetOrdinal("ALTITUDE");
                        int speed = reader.GetOrdinal("SPEED");
                        int bearing = reader.GetOrdinal("BEARING");
                        int gpsAccuracy = reader.GetOrdinal("GPSACCURACY");

                        while (reader.Read())
                        {
                            var location = new TrackLocation
                            {
                                Id = reader.GetInt64(id),
                                TrackId = reader.GetInt64(colTrackId),
                                TrackType = TrackLocation.ParseTrackType(reader.GetString(colTrackType)),
                                Sequence = reader.GetInt64(sequenz),
                                TimeStampUtc = DateHelper.FormatDateTimeZ(reader.GetString(timestamp)).Value,
                                Latitude = reader.GetDouble(lat),
                                Longitude = reader.GetDouble(lng),
                                Altitude = reader.IsDBNull(alt) ? null : reader.GetDouble(alt),
                            };

                            if (!reader.IsDBNull(speed))
                            {
                                location.Speed = reader.GetDouble(speed);
                            }

                            if (!reader.IsDBNull(bearing))
                            {
                                location.Bearing = reader.GetDouble(bearing);
                            }
                            if (!reader.IsDBNull(gpsAccuracy))
                            {
                                location.GpsAccuracy = reader.GetDouble(gpsAccuracy);
                            }

                            locations.Add(location);
                        }
                    }
                }
            }

            return locations;
        }

        /// <summary>
        /// Inserts all given locations over one shared connection, setting each one's TrackId to
        /// trackId first. The inserts run one after another in list order.
        /// </summary>
        public async Task AddTrackLocations(long trackId, List<TrackLocation> trackLocations)
        {
            using (var cnn = GetCnn())
            {
                cnn.Open(); //und öffne eine Connection

                foreach (var location in trackLocations)
                {
                    location.TrackId = trackId;
                    await AddTrackLocation(cnn, location);
                }
            }
        }

        private async Task<TrackLocation> AddTrackLocation(TrackLocation trackLocation)
        {
            return await AddTrackLocation(null, trackLocation);
        }

        /// <summary>
        /// Inserts one location and writes the new rowid into its Id. With a null connection the
        /// base class opens its own, and otherwise the caller's open connection is reused.
        /// </summary>
        public async Task<TrackLocation> AddTrackLocation(SqliteConnection cnn, TrackLocation trackLocation)
        {
            string sql = @"INSERT INTO TRACKLOCATION (TRACKID , 'TRACKTYPE' ,SEQUENCE ,'TIMESTAMP_UTC' ,LATITUDE ,LONGITUDE ,ALTITUDE ,SPEED ,BEARING ,GPSACCURACY) VALUES (@trackId ,@type ,@sequence ,@timestamp ,@latitude ,@longitude ,@altitude ,@speed ,@bearing ,@accuracy ); SELECT last_insert_rowid();";

            var param = new
            {
                trackId = trackLocation.TrackId,
                type = TrackLocation.ParseTrackType(trackLocation.TrackType),
                sequence = trackLocation.Sequence,
                timestamp = trackLocation.TimeStampUtc.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                latitude = trackLocation.Latitude.ToString(CultureInfo.InvariantCulture),
                longitude = trackLocation.Longitude.ToString(CultureInfo.InvariantCulture),
                altitude = trackLocation.Altitude?.ToString(CultureInfo.InvariantCulture),
                speed = trackLocation.Speed?.ToString(CultureInfo.InvariantCulture),
                bearing = trackLocation.Bearing?.ToString(CultureInfo.InvariantCulture),
                accuracy = trackLocation.GpsAccuracy?.ToString(CultureInfo.InvariantCulture),
            };

            if (cnn == null)
            {
                trackLocation.Id = await ExecuteScalarAsync(sql, param);
            }
            else
            {
                trackLocation.Id = await ExecuteScalarAsync(cnn, sql, param);
            }

            return trackLocation;
        }

        /// <summary>
        /// Loads all flags of a track, in whatever order SQLite returns them. The query orders by
        /// nothing.
        /// </summary>
        public async Task<List<FlagLocation>> GetAllFlagLocations(long trackId)
        {
            List<FlagLocation> locations = new List<FlagLocation>();

            string sql = "SELECT * FROM TRACKFLAG WHERE TRACKID = :trackId";

            using (var cnn = GetCnn())
            {
                cnn.Open();

                using (var cmd = cnn.CreateCommand())
                {
                    cmd.CommandText = sql;
                    cmd.CommandType = CommandType.Text;
                    cmd.Parameters.Add(new SqliteParameter("trackId", trackId));

                    using var reader = await cmd.ExecuteReaderAsync();

                    if (reader.HasRows)
                    {
                        int id = reader.GetOrdinal("ID");
                        int colTrackId = reader.GetOrdinal("TRACKID");
                        int sequenz = reader.GetOrdinal("SEQUENCE");
                        int colStatus = reader.GetOrdinal("FLAGSTATUS");
                        int timestamp = reader.GetOrdinal("TIMESTAMP_UTC");
                        int lat = reader.GetOrdinal("LATITUDE");
                        int lng = reader.GetOrdinal("LONGITUDE");
                        int alt = reader.GetOrdinal("ALTITUDE");
                        int dist = reader.GetOrdinal("DISTANCE_FLAG");

                        while (reader.Read())
                        {
                            // A timestamp that FormatDateTimeZ cannot turn into a date becomes
                            // DateTime.MinValue. The stored distance goes to the constructor
                            // together with the time.
                            var location = new FlagLocation(DateHelper.FormatDateTimeZ(reader.GetString(timestamp)) ?? DateTime.MinValue, reader.GetDouble(dist))
                            {
                                Id = reader.GetInt64(id),
                                TrackId = reader.GetInt64(colTrackId),
                                Status = FlagLocation.ParseStatus(reader.GetString(colStatus)),
                                Sequence = reader.GetInt64(sequenz),
                                Latitude = reader.GetDouble(lat),
                                Longitude = reader.GetDouble(lng),
                                Altitude = reader.IsDBNull(alt) ? null : reader.GetDouble(alt),
                            };

                            locations.Add(location);
                        }
                    }
                }
            }

            return locations;
        }

        /// <summary>
        /// Numbers the flags 0, 1, 2 … in list order, overwriting any existing Sequence, and
        /// inserts them one by one so that the order is kept.
        /// </summary>
        public async Task AddFlagLocations(long trackId, List<FlagLocation> flagLocations)
        {
            int flagSeq = 0;
            foreach (var flagLocation in flagLocations)
            {
                flagLocation.Sequence = flagSeq++;
                await AddFlagLocation(trackId, flagLocation);
            }
        }

        /// <summary>
        /// Inserts one flag for the given track and stores the new rowid in flagLocation.Id. The
        /// trackId argument is used, not any TrackId already set on the flag.
        /// </summary>
        public async Task<FlagLocation> AddFlagLocation(long trackId, FlagLocation flagLocation)
        {
            string sql = @"INSERT INTO TRACKFLAG (TRACKID ,FLAGSTATUS ,SEQUENCE ,'TIMESTAMP_UTC' ,LATITUDE ,LONGITUDE ,ALTITUDE ,DISTANCE_FLAG) VALUES ( @trackId ,@status ,@sequence ,@timestamp ,@latitude ,@longitude ,@altitude ,@distance ); SELECT last_insert_rowid();";

            var param = new
            {
                trackId = trackId,
                status = FlagLocation.ParseStatus(flagLocation.Status),
                sequence = flagLocation.Sequence,
                timestamp = flagLocation.TimeStampUtc.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture),
                latitude = flagLocation.Latitude.ToString(CultureInfo.InvariantCulture),
                longitude = flagLocation.Longitude.ToString(CultureInfo.InvariantCulture),
                altitude = flagLocation.Altitude?.ToString(CultureInfo.InvariantCulture),
                distance = flagLocation.GetDistanceFromStart().ToString(CultureInfo.InvariantCulture),
            };

            flagLocation.Id = await ExecuteScalarAsync(sql, param);

            return flagLocation;
        }

        /// <summary>
        /// Sets the same status on every flag of the track.
        /// </summary>
        public async Task SetFlagStatus(long trackId, FlagLocation.eFlagStatus status)
        {
            string sql = "UPDATE TRACKFLAG SET FLAGSTATUS = @status WHERE TRACKID = @trackId";
            var param = new { trackId, status = FlagLocation.ParseStatus(status) };

            await ExecuteNonQueryAsync(sql, param);
        }

        /// <summary>
        /// Updates only the flag whose Id matches. The flag must already have been saved, for
        /// example by AddFlagLocation, so that its Id is set.
        /// </summary>
        public async Task SetFlagStatus(long trackId, FlagLocation flagLocation)
        {
            string sql = "UPDATE TRACKFLAG SET FLAGSTATUS = @status WHERE TRACKID = @trackId AND ID = @id";
            var param = new { trackId, id = flagLocation.Id, status = FlagLocation.ParseStatus(flagLocation.Status) };

            await ExecuteNonQueryAsync(sql, param);
        }

        /// <summary>
        /// Removes all flags of the track, the same statement that DeleteFlags runs.
        /// </summary>
        public async Task ClearFlags(long trackId)
        {
            string sql = "DELETE FROM TRACKFLAG WHERE TRACKID = @trackId";
            await ExecuteNonQueryAsync(sql, new { trackId });
        }
    }
}
