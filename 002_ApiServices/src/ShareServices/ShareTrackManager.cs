/*
 * Converts tracks to and from the shareable JSON text wrapped in TrackFile. Serialize sets the
 * track's visibility and writes dates with colon separators. Deserialize checks that a Track
 * object is present and reads dates with MyIsoDateTimeConverter, which also accepts times written
 * with dots. If the first read throws FormatException, the text is read again from the start with
 * a second format. Schema violations raise InvalidJsonFileFormatException, and a failed version
 * check raises InvalidJsonFileVersionException.
 */
using System;
using System.IO;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using BrilaTix.DbServices.Models;
using Newtonsoft.Json.Schema;
using System.Collections.Generic;
using System.Globalization;
using BrilaTix.ShareServices.Models;

namespace BrilaTix.ShareServices
{
    public static class ShareTrackManager
    {
        private const string DATE_FORMAT = "yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fffZ";
        private const string DATE_FORMAT2 = "yyyy-MM-ddTHH.mm.ss.fffZ";

        public static string Serialize(Track track, bool shareAsBlindTrack)
        {
            // Sets Blind when shareAsBlindTrack is true and Normal otherwise, on the passed track
            // before it is wrapped.
            track.Visibility = shareAsBlindTrack ? Enums.eTrackVisibility.Blind : Enums.eTrackVisibility.Normal;

            var file = new TrackFile(track);

            // Null properties are left out, and every DateTime is written with DATE_FORMAT.
            // Formatting.None produces single-line output.
            var settings = new JsonSerializerSettings() { NullValueHandling = NullValueHandling.Ignore };
            settings.Converters.Add(new IsoDateTimeConverter() { DateTimeFormat = DATE_FORMAT });

            return JsonConvert.SerializeObject(file, Formatting.None, settings);
        }

        /// <summary>
        /// Sets targetVersionId to VERSION_ID and returns true. Deserialize throws the version
        /// exception only when this returns false.
        /// </summary>
        private static bool ValidateJsonFormat(TrackFile file, out int targetVersionId)
        {
            targetVersionId = TrackFile.VERSION_ID;

            // Common validation not working well with versioning where manditory fields could be added...
            return true;
        }

        public static Track Deserialize(string trackFile)
        {
            // The schema only requires Track to be an object property, so other fields, including
            // added ones, are not checked.
            string schemaJson = "{'description': 'A track file', 'type': 'object', 'properties': {'Track': {'type': 'object', 'required': true}}}";

            JsonValidatingReader jsonReader = new JsonValidatingReader(new JsonTextReader(new StringReader(trackFile)));
            jsonReader.Schema = JsonSchema.Parse(schemaJson);

            IList<string> messages = new List<string>();
            // Validation problems are collected rather than thrown, and they are checked only
            // after deserializing.
            jsonReader.ValidationEventHandler += (o, a) => messages.Add(a.Message);

            TrackFile file = null;

            try
            {
                // Problem is -> "DateCreated": "2023-04-19T15.37.22.026Z" or "DateCreated": "2023-04-19T15:37:22.026Z" 

                JsonSerializer serializer = new JsonSerializer();
                serializer.Converters.Add(new MyIsoDateTimeConverter() { DateTimeFormat = DATE_FORMAT });
                file = serializer.Deserialize<TrackFile>(jsonReader);
            }
            catch (FormatException)
            {
                JsonSerializer serializer = new JsonSerializer();
                serializer.Converters.Add(new MyIsoDateTimeConverter() { DateTimeFormat = DATE_FORMAT2 });
                // A new reader is built because the first one has already been read. It reuses the
                // same schema and message list.
                jsonReader = new JsonValidatingReader(new JsonTextReader(new StringReader(trackFile))) { Schema = jsonReader.Schema };
                jsonReader.ValidationEventHandler += (o, a) => messages.Add(a.Message);
                file = serializer.Deserialize<TrackFile>(jsonReader);
            }

            if (messages.Count != 0)
            {
                throw new InvalidJsonFileFormatException();
            }

            int targetVersionId = 0;
            if (!ValidateJsonFormat(file, out targetVersionId))
            {
                throw new InvalidJsonFileVersionException(targetVersionId, file.Version);
            }

            return file.Track;
        }

        public class MyIsoDateTimeConverter : IsoDateTimeConverter
        {
            public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
            {
                // Non-strings and strings shorter than 19 characters go to the base ISO converter,
                // which uses the configured DateTimeFormat.
                if (reader.Value is not string { Length: >= 19 })
                {
                    return base.ReadJson(reader, objectType, existingValue, serializer);
                }

                string value = reader.Value as string;

                string dateTime = value.Substring(0, 19).Replace(".", ":");
                string fraction = value.Substring(19);

                // RoundtripKind makes a trailing Z give a UTC DateTime. This path ignores
                // DateTimeFormat, so the two formats only matter for values the base converter
                // handles.
                return DateTime.Parse(dateTime + fraction, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind);
            }

            public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
            {
                base.WriteJson(writer, value, serializer);
            }
        }
    }
}
