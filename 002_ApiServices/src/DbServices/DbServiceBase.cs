using System.Data;
using Dapper;
using BrilaTix.DbServices.Models;
using BrilaTix.Helpers;
using Microsoft.Data.Sqlite;
using JsonSerializer = System.Text.Json.JsonSerializer;
#if ANDROID
using Path = System.IO.Path;
#endif

namespace BrilaTix.DbServices;

public class DbServiceBase
{
    private const int DB_VERSION = 15;

    #region DB Instance Constructor

    private static bool DbIsUpToDate { get; set; }

    private string GetDBPath()
    {
        string dbFilePath;
#if ANDROID
        dbFilePath = Android.App.Application.Context.GetDatabasePath("se.milalix.tracker.db").AbsolutePath;
#endif
#if APPLE
        string documentsPath = Environment.GetFolderPath(Environment.SpecialFolder.Personal);
        dbFilePath = Path.Combine(documentsPath, "se.milalix.tracker.db");
#endif

        return dbFilePath;
    }

    public DbServiceBase()
    {
        if (DbIsUpToDate) return;

        GetSqLiteVersion();

        int userVersion = GetUserVersion();
        
        bool result = false;
        
        // Create db
        if (userVersion < 1)
        {
            string[] queryArrayCreate = CreateDatabaseSql();
            result = DoSql(queryArrayCreate);
        }

        // Upgrade
        if (userVersion > 0)
        {
            string[] queryArrayUpgrade = UpdateDatabaseSql(userVersion, DB_VERSION);
            result = DoSql(queryArrayUpgrade);
        }

        if (result) SetUserVersion(DB_VERSION);

        DbIsUpToDate = true;

        // Convert db values
        if (userVersion < 14) ConvertLocalTimeToUTC();
        if (userVersion < 14) Task.Run(ConvertDogImages).Wait();
    }

    private void DebugDatabase(string tableName)
    {
        string sql = $"SELECT * FROM {tableName} LIMIT 10";

        try
        {
            using (SqliteConnection cnn = GetCnn())
            {
                cnn.Open();

                using (SqliteCommand cmd = cnn.CreateCommand())
                {
                    cmd.CommandType = CommandType.Text;
                    cmd.CommandText = sql;

                    using (SqliteDataReader rdr = cmd.ExecuteReader())
                    {
                        if (rdr.HasRows)
                        {
                            string rowStr = string.Empty;
                            string colStr = string.Empty;

                            while (rdr.Read())
                            {
                                colStr = string.Empty;

                                for (int i = rdr.FieldCount, iCol = 0; iCol < i; iCol++)
                                {
                                    colStr = colStr + rdr.GetName(iCol) + " | ";
                                    rowStr = rowStr + rdr.GetValue(iCol)?.ToString() + " | ";
                                }

                                rowStr += Environment.NewLine;
                            }

                            Console.WriteLine($"***** {tableName} START SQL *****");
                            Console.WriteLine(colStr);
                            Console.WriteLine(rowStr);
                            Console.WriteLine($"***** {tableName} END SQL *****");
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            Console.WriteLine(ex.Message);
            throw;
        }
    }

    private string GetSqLiteVersion()
    {
        try
        {
            using (SqliteConnection cnn = GetCnn())
            {
                cnn.Open();

                using (SqliteCommand cmd = cnn.CreateCommand())
                {
                    cmd.CommandText = "select sqlite_version();";
                    cmd.CommandType = CommandType.Text;

                    using (SqliteDataReader rdr = cmd.ExecuteReader())
                    {
                        if (!rdr.HasRows) return null;

                        string value = null;

                        if (rdr.Read())
                        {
                            if (rdr.IsDBNull(0)) return null;

                            value = rdr.GetString(0);
                        }

                        return value;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            _ = ex.Message;
            throw;
        }
    }

    private DateTime? TestDateSql(string sql)
    {
        try
        {
            using (SqliteConnection cnn = GetCnn())
            {
                cnn.Open();

                using (SqliteCommand cmd = cnn.CreateCommand())
                {
                    cmd.CommandText = sql;
                    cmd.CommandType = CommandType.Text;

                    using (SqliteDataReader rdr = cmd.ExecuteReader())
                    {
                        if (!rdr.HasRows) return null;

                        DateTime value = DateTime.MinValue;
                        int count = 0;

                        while (rdr.Read())
                        {
                            try
                            {
                                if (rdr.IsDBNull(0)) return null;

                                value = rdr.GetDateTime(0);
                                count++;
                            }
                            catch (Exception ex)
                            {
                                _ = ex.Message;
                                throw;
                            }
                        }

                        return value;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            _ = ex.Message;
            throw;
        }
    }

    private void ConvertLocalTimeToUTC()
    {
        int timeZoneOffset = (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.Now).TotalMinutes * -1;
        if (timeZoneOffset == 0) return;

        var nsNeg = System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NegativeSign;
        System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NegativeSign = "-";

        string[] queryArray = new[]
        {
            string.Format("update TRACK set STARTDATE_PERSON_UTC = DATETIME(IFNULL(DATETIME(STARTDATE_PERSON_UTC), DATETIME('now')), '{0} minutes'), ENDDATE_PERSON_UTC = DATETIME(IFNULL(DATETIME(ENDDATE_PERSON_UTC), DATETIME('now')), '{0} minutes'), STARTDATE_DOG_UTC = DATETIME(STARTDATE_DOG_UTC, '{0} minutes'), ENDDATE_DOG_UTC = DATETIME(ENDDATE_DOG_UTC, '{0} minutes') ", timeZoneOffset),
            string.Format("update TRACKLOCATION set TIMESTAMP_UTC = DATETIME(TIMESTAMP_UTC, '{0} minutes')", timeZoneOffset),
            string.Format("update TRACKFLAG set TIMESTAMP_UTC = DATETIME(TIMESTAMP_UTC, '{0} minutes')", timeZoneOffset)
        };

        System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NegativeSign = nsNeg;

        try { DoSql(queryArray); }
        catch { }
    }

    private async Task ConvertDogImages()
    {
        IDogDbService dogDbService = ServiceProvider.GetService<IDogDbService>();

        IEnumerable<Dog> dogs = await dogDbService.GetAllDogs();

        foreach (Dog dog in dogs)
        {
            // If we have a local path. A dog can have either a local path og an url
            if (dog.DogId is not null && !string.IsNullOrEmpty(dog.ImagePath) && File.Exists(dog.ImagePath))
            {
                // Construct a new File URI for the old file path
                string destPath = ImageHelper.GetLocalPathToImage(Path.GetFileName(dog.ImagePath));
                File.Move(dog.ImagePath, destPath, true);

                await dogDbService.UpdateDogImageUrl(dog.DogId.Value, destPath, true);
            }
        }
    }
    
    private List<string> RenameDateTimeFieldsToUTC()
    {
        List<string> sql = new List<string>();

        string renameColumnSql = "ALTER TABLE {0} RENAME COLUMN {1} TO {2}";

        sql.Add(string.Format(renameColumnSql, "TRACK", "STARTDATE_PERSON", "STARTDATE_PERSON_UTC"));
        sql.Add(string.Format(renameColumnSql, "TRACK", "ENDDATE_PERSON", "ENDDATE_PERSON_UTC"));
        sql.Add(string.Format(renameColumnSql, "TRACK", "STARTDATE_DOG", "STARTDATE_DOG_UTC"));
        sql.Add(string.Format(renameColumnSql, "TRACK", "ENDDATE_DOG", "ENDDATE_DOG_UTC"));
        sql.Add(string.Format(renameColumnSql, "TRACKLOCATION", "TIMESTAMP", "TIMESTAMP_UTC"));
        sql.Add(string.Format(renameColumnSql, "TRACKFLAG", "TIMESTAMP", "TIMESTAMP_UTC"));

        return sql;
    }

    private int GetUserVersion()
    {
        long result = ExecuteScalar("PRAGMA user_version");

        Console.WriteLine($"BaseHandler: GetUserVersion user_version: {result}");

        // All iOS versions have user_version = 0, which we need to debug
        if (result < 1) result = GetUserVersionIOS();

        return Convert.ToInt32(result);
    }

    private int GetUserVersionIOS()
    {
        string sql = "SELECT name FROM sqlite_master WHERE type='table';";

        using (SqliteConnection cnn = GetCnn())
        {
            cnn.Open();

            using (SqliteCommand cmd = cnn.CreateCommand())
            {
                cmd.CommandText = sql;
                cmd.CommandType = CommandType.Text;

                using (SqliteDataReader rdr = cmd.ExecuteReader())
                {
                    if (rdr.HasRows)
                    {
                        while (rdr.Read())
                        {
                            try
                            {
                                string tableName = rdr.GetString(0);
                                Console.WriteLine($"BaseHandler: GetUserVersionIOS tableName: {tableName}");
                            }
                            catch (Exception ex)
                            {
                                Console.WriteLine($"BaseHandler: GetUserVersionIOS Exception: {ex.Message}");
                            }
                        }
                    }
                }
            }
        }

        string countTablesSql = "SELECT count(*) FROM sqlite_master WHERE type='table';";
        bool tableExists = ExecuteScalar(countTablesSql) > 0;

        Console.WriteLine($"BaseHandler: GetUserVersionIOS tableExists: {tableExists}");

        return tableExists ? 4 : 0;
    }

    private void SetUserVersion(int userVersion)
    {
        Console.WriteLine($"BaseHandler: SetUserVersion user_version: {userVersion}");
        ExecuteNonQuery($"PRAGMA user_version = {userVersion};");
    }

    private bool DoSql(string[] sqls)
    {
        bool success;

        try
        {
            using (SqliteConnection cnn = GetCnn())
            {
                cnn.Open();

                using (SqliteTransaction trans = cnn.BeginTransaction())
                {
                    Console.WriteLine("DoSql - Trans.Begin");

                    foreach (string sql in sqls)
                    {
                        using (SqliteCommand cmd = cnn.CreateCommand())
                        {
                            cmd.CommandType = CommandType.Text;
                            cmd.CommandText = sql;
                            cmd.ExecuteNonQuery();
                            Console.WriteLine("DoSql - ExecuteNonQuery: " + sql);
                        }
                    }

                    trans.Commit();
                    Console.WriteLine("DoSql - Trans.Commit");
                }
            }

            success = true;
        }
        catch (Exception ex)
        {
            Console.Write(ex.Message);
            throw;
        }

        return success;
    }

    private string[] CreateDatabaseSql()
    {
        Console.WriteLine("BaseHandler: CreateDatabaseSql");
        
        return new[]
        {
            "CREATE TABLE IF NOT EXISTS DOG (ID INTEGER PRIMARY KEY, WEB_ID INTEGER, NAME TEXT, IMAGE TEXT, ISDELETED BOOLEAN, MODIFIED_UTC TEXT, DELETED_UTC TEXT );", // ISDELETED = DbVersion 6 (redundant)
            "CREATE TABLE IF NOT EXISTS TRACK (ID INTEGER PRIMARY KEY, CREATED_UTC TEXT, MODIFIED_UTC TEXT, DELETED_UTC TEXT, WEB_ID INTEGER, WEB_CREATED_UTC TEXT, WEB_MODIFIED_UTC TEXT, NAME TEXT, OWNER_ID TEXT, DOGID INTEGER, STATE TEXT, VISIBILITY TEXT, DISTANCE_PERSON INTEGER, DISTANCE_DOG INTEGER, STARTDATE_PERSON_UTC TEXT, ENDDATE_PERSON_UTC TEXT, STARTDATE_DOG_UTC TEXT, ENDDATE_DOG_UTC TEXT, SUM_WEATHER TEXT, SUM_WIND TEXT, SUM_WIND_DIRECTION TEXT, SUM_TEMPERATURE REAL, SUM_COMMENTS TEXT, FACEBOOK_POST_ID TEXT, SOCIAL_LIKES_COUNT INTEGER, SOCIAL_LIKES_I_LIKE INTEGER, SOCIAL_COMMENTS_COUNT INTEGER );", // FACEBOOK_POST_ID = DbVersion 11
            "CREATE TABLE IF NOT EXISTS TRACKLOCATION (ID INTEGER PRIMARY KEY, TRACKTYPE TEXT, TRACKID INTEGER, SEQUENCE INTEGER, TIMESTAMP_UTC TEXT, ALTITUDE REAL, LATITUDE REAL, LONGITUDE REAL, BEARING REAL, GPSACCURACY REAL, SPEED REAL );",
            "CREATE TABLE IF NOT EXISTS TRACKFLAG (ID INTEGER PRIMARY KEY, FLAGSTATUS TEXT, TRACKID INTEGER, SEQUENCE INTEGER, TIMESTAMP_UTC TEXT, ALTITUDE REAL, LATITUDE REAL, LONGITUDE REAL, DISTANCE_FLAG REAL );"
        };
    }

    private string[] UpdateDatabaseSql(int oldVersion, int newVersion)
    {
        Console.WriteLine($"BaseHandler: UpdateDatabaseSql oldVersion: {oldVersion}, newVersion: {newVersion}");
        
        List<string> sql = new List<string>();

        if (newVersion >= 1 && oldVersion < 6)
        {
            // V6
            sql.Add("ALTER TABLE DOG ADD ISDELETED BOOLEAN");

            foreach (string fixDateSql in new[]
                     {
                         "UPDATE {0} SET {1} = REPLACE({1}, ';', ':');", "UPDATE {0} SET {1} = REPLACE({1}, '-', '');",
                         "UPDATE {0} SET {1} = SUBSTR({1}, 1, 4) || '-' || SUBSTR({1}, 5, 2) || '-' || SUBSTR({1}, 7);"
                     })
            {
                sql.Add(string.Format(fixDateSql, "TRACK", "STARTDATE_PERSON"));
                sql.Add(string.Format(fixDateSql, "TRACK", "ENDDATE_PERSON"));
                sql.Add(string.Format(fixDateSql, "TRACK", "STARTDATE_DOG"));
                sql.Add(string.Format(fixDateSql, "TRACK", "ENDDATE_DOG"));
                sql.Add(string.Format(fixDateSql, "TRACKLOCATION", "TIMESTAMP"));
                sql.Add(string.Format(fixDateSql, "TRACKFLAG", "TIMESTAMP"));
            }
        }

        if (oldVersion < 7)
        {

            // V7
            string addVisibilitySql = "ALTER TABLE TRACK ADD COLUMN VISIBILITY TEXT DEFAULT 'NORMAL'";
            Console.WriteLine("BaseHandler: UpdateDatabaseSql " + addVisibilitySql);
            sql.Add(addVisibilitySql);
        }

        if (oldVersion < 8)
        {
            // V8		'2012-07-28 09:51:30.0000000'
            // => 		'2012-07-28 09:51:30'
            string fixTimeSql = "UPDATE {0} SET {1} = SUBSTR({1}, 1, 13) || ':' || SUBSTR({1}, 15, 2) || ':' || SUBSTR({1}, 18);";
            sql.Add(string.Format(fixTimeSql, "TRACK", "STARTDATE_PERSON"));
            sql.Add(string.Format(fixTimeSql, "TRACK", "ENDDATE_PERSON"));
            sql.Add(string.Format(fixTimeSql, "TRACK", "STARTDATE_DOG"));
            sql.Add(string.Format(fixTimeSql, "TRACK", "ENDDATE_DOG"));
            sql.Add(string.Format(fixTimeSql, "TRACKLOCATION", "TIMESTAMP"));
            sql.Add(string.Format(fixTimeSql, "TRACKFLAG", "TIMESTAMP"));
        }

        if (oldVersion < 9)
        {
            // V9
            sql.Add("ALTER TABLE DOG ADD COLUMN WEB_ID INTEGER");
            Console.WriteLine("BaseHandler: UpdateDatabaseSql " + sql[sql.Count - 1]);
            sql.Add("ALTER TABLE TRACK ADD COLUMN CREATED_UTC TEXT");
            Console.WriteLine("BaseHandler: UpdateDatabaseSql " + sql[sql.Count - 1]);
            sql.Add("ALTER TABLE TRACK ADD COLUMN MODIFIED_UTC TEXT");
            Console.WriteLine("BaseHandler: UpdateDatabaseSql " + sql[sql.Count - 1]);
            sql.Add("ALTER TABLE TRACK ADD COLUMN DELETED_UTC TEXT");
            Console.WriteLine("BaseHandler: UpdateDatabaseSql " + sql[sql.Count - 1]);
            sql.Add("ALTER TABLE TRACK ADD COLUMN WEB_ID INTEGER");
            Console.WriteLine("BaseHandler: UpdateDatabaseSql " + sql[sql.Count - 1]);

            sql.Add("ALTER TABLE TRACK ADD COLUMN WEB_CREATED_UTC TEXT");
            Console.WriteLine("BaseHandler: UpdateDatabaseSql " + sql[sql.Count - 1]);
            sql.Add("ALTER TABLE TRACK ADD COLUMN WEB_MODIFIED_UTC TEXT");
            Console.WriteLine("BaseHandler: UpdateDatabaseSql " + sql[sql.Count - 1]);
            sql.Add(
                "UPDATE TRACK SET SUM_WIND_DIRECTION = NULL WHERE UPPER(SUM_WIND_DIRECTION) = 'NONE'");
            Console.WriteLine("BaseHandler: UpdateDatabaseSql " + sql[sql.Count - 1]);
        }

        if (oldVersion < 10)
        {
            // V10
            sql.Add("ALTER TABLE TRACK ADD COLUMN OWNER_ID TEXT");
            Console.WriteLine("BaseHandler: UpdateDatabaseSql " + sql[sql.Count - 1]);
        }

        if (oldVersion < 11)
        {
            // V11
            sql.Add("ALTER TABLE DOG ADD COLUMN MODIFIED_UTC TEXT");
            Console.WriteLine("BaseHandler: UpdateDatabaseSql " + sql[sql.Count - 1]);
            sql.Add("ALTER TABLE DOG ADD COLUMN DELETED_UTC TEXT");
            Console.WriteLine("BaseHandler: UpdateDatabaseSql " + sql[sql.Count - 1]);

            sql.Add("UPDATE DOG SET DELETED_UTC = date('now') WHERE ISDELETED = 1");
            Console.WriteLine("BaseHandler: UpdateDatabaseSql " + sql[sql.Count - 1]);
        }

        if (oldVersion < 12)
        {
            // V12 Social
            sql.Add("ALTER TABLE TRACK ADD COLUMN SOCIAL_LIKES_COUNT INTEGER");
            Console.WriteLine("BaseHandler: UpdateDatabaseSql " + sql[sql.Count - 1]);
            sql.Add("ALTER TABLE TRACK ADD COLUMN SOCIAL_LIKES_I_LIKE INTEGER");
            Console.WriteLine("BaseHandler: UpdateDatabaseSql " + sql[sql.Count - 1]);
            sql.Add("ALTER TABLE TRACK ADD COLUMN SOCIAL_COMMENTS_COUNT INTEGER");
            Console.WriteLine("BaseHandler: UpdateDatabaseSql " + sql[sql.Count - 1]);
        }

        if (oldVersion < 14)
        {
            // version 1.06.x UTC conversions - Alter table OBS doesn't work in SQLite on iOS!!!!!!!!
            sql.AddRange(RenameDateTimeFieldsToUTC());
            Console.WriteLine("BaseHandler: UpdateDatabaseSql " + sql[sql.Count - 1]);
        }

        if (oldVersion < DB_VERSION)
        {
            sql.Add("UPDATE TRACK SET STATE = 'LAID' WHERE UPPER(STATE) = 'NEW'");
            sql.Add("UPDATE TRACK SET STATE = 'COMPLETED' WHERE UPPER(STATE) = 'COMPLETED'");
            Console.WriteLine("BaseHandler: UpdateDatabaseSql " + sql[sql.Count - 1]);
        }

        return sql.ToArray();
    }

    private string GetCnnPath()
    {
        string dbFilePath = GetDBPath();

        return $"Data Source={dbFilePath}";
    }

    public SqliteConnection GetCnn()
    {
        return new SqliteConnection(GetCnnPath());
    }

    public int ExecuteNonQuery(string sql)
    {
        using (SqliteConnection cnn = GetCnn())
        {
            cnn.Open();

            return cnn.Execute(sql);
        }
    }

    public long ExecuteScalar(string sql)
    {
        using (SqliteConnection cnn = GetCnn())
        {
            cnn.Open();
            
            return cnn.ExecuteScalar<long>(sql);
        }
    }

    // ASYNC METHODS

    public async Task<int> ExecuteNonQueryAsync(string sql, object param = null)
    {
        await using (SqliteConnection cnn = GetCnn())
        {
            return await ExecuteNonQueryAsync(cnn, sql, param);
        }
    }

    public async Task<int> ExecuteNonQueryAsync(SqliteConnection cnn, string sql, object param)
    {
        await cnn.OpenAsync();

        try
        {
            return await cnn.ExecuteAsync(sql, param);
        }
        catch (Exception)
        {
            return -1;
        }
        finally
        {
            await cnn.CloseAsync();
        }
    }

    public async Task<long> ExecuteScalarAsync(string sql, object param = null)
    {
        await using (SqliteConnection cnn = GetCnn())
        {
            return await ExecuteScalarAsync(cnn, sql, param);
        }
    }

    public async Task<long> ExecuteScalarAsync(SqliteConnection cnn, string sql, object param)
    {
        cnn.Open();

        try
        {
            return await cnn.ExecuteScalarAsync<long>(sql, param);
        }
        catch (Exception)
        {
            return -1;
        }
    }

    internal string CStrip(string value)
    {
        return value?.Replace("'", "").Replace("\"", "");
    }

    #endregion
}
