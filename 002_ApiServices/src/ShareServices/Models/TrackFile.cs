/*
 * The wrapper that ShareTrackManager writes and reads. Because of opt-in serialization, only the
 * four [JsonProperty] members go into the JSON.
 */
using System;
using BrilaTix.Enums;
using BrilaTix.DbServices.Models;
using Newtonsoft.Json;

namespace BrilaTix.ShareServices.Models
{
    [JsonObject(MemberSerialization = MemberSerialization.OptIn)]
    public class TrackFile
    {
        public const int VERSION_ID = 1;

        [JsonProperty] public int Version { get; set; }
        [JsonProperty] public DateTime DateCreated { get; set; }
        [JsonProperty] public DateTime DateCreatedUtc { get; set; }
        [JsonProperty] public Track Track { get; set; }

        public TrackFile()
        {
        }

        /// <summary>
        /// Stamps the current VERSION_ID and the local and UTC creation times. The parameterless
        /// constructor leaves these at their defaults so the deserializer can fill them.
        /// </summary>
        public TrackFile(Track track)
        {
            Version = VERSION_ID;
            DateCreated = DateTime.Now;
            DateCreatedUtc = DateTime.UtcNow;
            Track = track;
        }
    }
}
