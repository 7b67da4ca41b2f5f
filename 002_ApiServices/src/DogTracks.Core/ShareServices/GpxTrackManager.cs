using System;
using System.Collections.Generic;
using System.Xml;
using BrilaTix.DbServices.Models;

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

            latitudeAttribute.Value = loc.Latitude.ToString().Replace(",", ".");
            longitudeAttribute.Value = loc.Longitude.ToString().Replace(",", ".");

            altitudePoint.InnerText = loc.Altitude.ToString().Replace(",", ".");
            timePoint.InnerText = loc.TimeStampUtc.ToLocalTime().ToString();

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

            latitudeAttribute.Value = flag.Latitude.ToString().Replace(",", ".");
            longitudeAttribute.Value = flag.Longitude.ToString().Replace(",", ".");

            altitudePoint.InnerText = flag.Altitude.ToString().Replace(",", ".");
            namePoint.InnerText = $"Flag {flag.Sequence + 1}";

            return point;
        }

        public class GpxDocument
        {
        }
    }
}
