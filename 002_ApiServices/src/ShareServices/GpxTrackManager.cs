using System;
using System.Collections.Generic;
using System.Globalization;
using System.Xml;
using BrilaTix.DbServices.Models;
using BrilaTix.Helpers;

namespace BrilaTix.ShareServices
{
    public static class GpxTrackManager
    {
        public static string Serialize(Track track)
        {
            var doc = new XmlDocument();

            var gpx = doc.CreateElement("gpx");
            var gpxVersionAttribute = doc.CreateAttribute("version");
            gpxVersionAttribute.Value = "1.1";
            gpx.Attributes.Append(gpxVersionAttribute);

            doc.AppendChild(gpx);

            var metaData = doc.CreateElement("metadata");
            var name = doc.CreateElement("name");
            name.InnerText = track.Name;
            metaData.AppendChild(name);
            gpx.AppendChild(metaData);

            if (track.PersonTrack != null)
            {
                gpx.AppendChild(CreateTrack(doc, "Person", track.PersonTrack));
            }

            if (track.DogTrack != null)
            {
                gpx.AppendChild(CreateTrack(doc, "Dog", track.DogTrack));
            }

            // Waypoints follow the tracks in the gpx element. Deserialize reads them after the
            // tracks, so the person track is complete when flags are placed.
            CreateWayPoints(doc, gpx, track.FlagList());

            return doc.OuterXml;
        }

        private static XmlElement CreateTrack(XmlDocument doc, string name, TrackSet set)
        {
            var track = doc.CreateElement("trk");
            var trackName = doc.CreateElement("name");
            trackName.InnerXml = name;
            track.AppendChild(trackName);

            var segment = track.AppendChild(doc.CreateElement("trkseg"));

            // All points go into one trkseg, in list order.
            foreach (var location in set.TrackLocations)
            {
                segment.AppendChild(CreateTrackPoint(doc, location));
            }

            return track;
        }

        private static XmlElement CreateTrackPoint(XmlDocument doc, TrackLocation loc)
        {
            var point = doc.CreateElement("trkpt");

            var latitudeAttribute = point.Attributes.Append(doc.CreateAttribute("lat"));
            var longitudeAttribute = point.Attributes.Append(doc.CreateAttribute("lon"));

            var altitudePoint = point.AppendChild(doc.CreateElement("ele"));
            var timePoint = point.AppendChild(doc.CreateElement("time"));

            // The invariant culture always writes a '.' decimal point, for example 47.5 rather
            // than "47,5", whatever the server culture.
            latitudeAttribute.Value = loc.Latitude.ToString(CultureInfo.InvariantCulture);
            longitudeAttribute.Value = loc.Longitude.ToString(CultureInfo.InvariantCulture);

            // A null altitude leaves ele empty, and Deserialize reads an empty ele as 0.
            altitudePoint.InnerText = loc.Altitude?.ToString(CultureInfo.InvariantCulture);
            timePoint.InnerText = DateHelper.FormatDateTime(loc.TimeStampUtc, true);

            return point;
        }

        private static void CreateWayPoints(XmlDocument doc, XmlElement gpx, List<FlagLocation> flags)
        {
            foreach (var flag in flags)
            {
                gpx.AppendChild(CreateWayPoint(doc, flag));
            }
        }

        private static XmlElement CreateWayPoint(XmlDocument doc, FlagLocation flag)
        {
            var point = doc.CreateElement("wpt");

            var latitudeAttribute = point.Attributes.Append(doc.CreateAttribute("lat"));
            var longitudeAttribute = point.Attributes.Append(doc.CreateAttribute("lon"));

            var altitudePoint = point.AppendChild(doc.CreateElement("ele"));
            var namePoint = point.AppendChild(doc.CreateElement("name"));

            latitudeAttribute.Value = flag.Latitude.ToString(CultureInfo.InvariantCulture);
            longitudeAttribute.Value = flag.Longitude.ToString(CultureInfo.InvariantCulture);

            altitudePoint.InnerText = flag.Altitude?.ToString(CultureInfo.InvariantCulture);
            // Sequence is 0-based and the name is 1-based: Sequence 0 becomes "Flag 1".
            // Deserialize does not read this name; it numbers flags by document order.
            namePoint.InnerText = $"Flag {flag.Sequence + 1}";

            return point;
        }

        public static Track Deserialize(string gpxData)
        {
            var doc = new XmlDocument();
            doc.LoadXml(gpxData);
            var gpx = doc.DocumentElement;
            // A missing metadata or name element leaves Name null instead of throwing.
            var track = new Track { Name = gpx["metadata"]?["name"]?.InnerText };

            foreach (XmlElement trk in gpx.GetElementsByTagName("trk"))
            {
                // Only a trk named exactly "Dog" fills the dog track. Any other name, or none,
                // goes to the person track, which matches the names Serialize writes.
                var isDog = trk["name"]?.InnerText == "Dog";
                // Both sets are used without a null check, so a new Track must already hold a
                // PersonTrack and a DogTrack. Several trk elements with the same name append to
                // one set, and Sequence keeps counting from the set's current size.
                var set = isDog ? track.DogTrack : track.PersonTrack;
                foreach (XmlElement point in trk.GetElementsByTagName("trkpt"))
                {
                    // lat and lon are required: an empty or missing attribute makes ParseDouble
                    // return null, and .Value then throws. A missing ele becomes 0 and a missing
                    // time becomes the current UTC time. A time without a zone is read in the
                    // current culture as local time and then converted to UTC.
                    var location = new TrackLocation
                    {
                        TrackType = isDog ? TrackLocation.eTrackType.Dog : TrackLocation.eTrackType.Person,
                        Sequence = set.TrackLocations.Count,
                        Latitude = ParseDouble(point.GetAttribute("lat")).Value,
                        Longitude = ParseDouble(point.GetAttribute("lon")).Value,
                        Altitude = ParseDouble(point["ele"]?.InnerText) ?? 0,
                        TimeStampUtc = point["time"] == null ? DateTime.UtcNow : DateTime.Parse(point["time"].InnerText, CultureInfo.CurrentCulture,
                            DateTimeStyles.AssumeLocal | DateTimeStyles.AdjustToUniversal)
                    };
                    // This must run before AddLocation. Otherwise LastTrackLocation would be the
                    // new point itself and every step would add 0. The first point adds 0 because
                    // there is no last point yet.
                    set.Length += set.LastTrackLocation?.DistanceTo(location) ?? 0;
                    set.AddLocation(location);
                }

                // Both stay null when the set got no points.
                set.StartTimeUtc = set.FirstLocation?.TimeStampUtc;
                set.EndTimeUtc = set.LastTrackLocation?.TimeStampUtc;
            }

            foreach (XmlElement point in gpx.GetElementsByTagName("wpt"))
            {
                var latitude = ParseDouble(point.GetAttribute("lat")).Value;
                var longitude = ParseDouble(point.GetAttribute("lon")).Value;
                // Flags are placed against the person track only, and PersonTrack must not be
                // null. If that track is empty, nearest is null, so the flag gets the current time
                // and a distance of 0.
                var (nearest, distanceFromStart) = FindNearest(track.PersonTrack.TrackLocations, latitude, longitude);
                track.AddFlag(new FlagLocation(nearest?.TimeStampUtc ?? DateTime.UtcNow, distanceFromStart)
                {
                    Sequence = track.GetFlagCount(),
                    Status = FlagLocation.eFlagStatus.NotFound,
                    Latitude = latitude,
                    Longitude = longitude,
                    Altitude = ParseDouble(point["ele"]?.InnerText) ?? 0
                });
            }

            return track;
        }

        private static double? ParseDouble(string value)
        {
            // Empty or whitespace text gives null. Any other text is parsed with the invariant
            // culture and throws FormatException if it is not a number.
            return string.IsNullOrWhiteSpace(value) ? null : double.Parse(value, CultureInfo.InvariantCulture);
        }

        // The track point nearest to a flag, and its distance from the start along the track
        private static (TrackLocation, double) FindNearest(List<TrackLocation> locations, double latitude, double longitude)
        {
            TrackLocation nearest = null;
            // fromStart adds up the steps between consecutive points, in DistanceTo's units. For
            // example, with points 100 apart and the flag nearest the third point, the result is
            // 200. The strict < keeps the first point on a tie. An empty list gives (null, 0).
            double fromStart = 0, nearestFromStart = 0, nearestDistance = double.MaxValue;
            for (var i = 0; i < locations.Count; i++)
            {
                fromStart += i > 0 ? locations[i].DistanceTo(locations[i - 1]) : 0;
                var distance = locations[i].DistanceTo(latitude, longitude);
                if (distance < nearestDistance)
                {
                    (nearest, nearestDistance, nearestFromStart) = (locations[i], distance, fromStart);
                }
            }

            return (nearest, nearestFromStart);
        }

        public class GpxDocument
        {
        }
    }
}
