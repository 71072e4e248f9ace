/*
 * Reads tours from an XML string: every Placemark element whose xsi:type attribute is
 * PlacemarkTour becomes one TourLocations, named after its first name descendant and given the
 * coordinates of its first LineString as map Locations. Import walks the placemarks and
 * ParseCoordinates turns each coordinate block into Locations. The other public members are
 * standalone extension helpers: FilterWithMinDistance thins a location list using
 * GetDistanceBetweenPoints, a haversine distance on an ellipsoidal radius.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Microsoft.Maps.MapControl.WPF;

namespace TALVEVO.TourManager.Classes.GpsImport
{
    public static class XmlImporter
    {
        /// <summary>
        /// The out list is created before parsing, so a false return leaves it empty rather than
        /// null; malformed XML makes XElement.Parse throw instead.
        /// </summary>
        public static bool Import(string data, double minPointDistance, out List<TourLocations> gpsTourLocations)
        {
            gpsTourLocations = new List<TourLocations>();
            XElement doc = System.Xml.Linq.XElement.Parse(data);
            XNamespace xsi = "http://www.w3.org/2001/XMLSchema-instance";
            // Placemark is matched by local name, so its namespace does not matter, but the type
            // attribute must be in the XML Schema instance namespace. The query is lazy and is
            // enumerated twice, once by Count and once by the loop.
            var placemarks = doc.Descendants().Where(placemark => placemark.Name.LocalName == "Placemark").Where(placemark => (string)placemark.Attribute(xsi + "type") == "PlacemarkTour");
            if (placemarks.Count() == 0)
            {
                return false;
            }

            foreach (var placemark in placemarks)
            {
                var tour = new TourLocations();
                var names = placemark.Descendants().Where(element => element.Name.LocalName == "name")
                    .Select(element => element.Value);
                // This is the first name element anywhere beneath the placemark, nested ones
                // included, or null if there is none.
                tour.Tourname = names.FirstOrDefault();

                // Only the first LineString's coordinates are used, matched by local name like the
                // placemarks (KML files declare a namespace). A placemark without one gets no points.
                var coordinates = ParseCoordinates(placemark.Descendants().Where(x => x.Name.LocalName == "LineString").Descendants().Where(x => x.Name.LocalName == "coordinates").Select(linestring => linestring.Value).FirstOrDefault() ?? "");
                tour.Locations = coordinates;
                gpsTourLocations.Add(tour);
            }
            return true;
        }

        private static List<Location> ParseCoordinates(string linestring)
        {
            var locations = new List<Location>();
            // Each non-empty line is read as one coordinate tuple.
            var linestrings = linestring.Split(new string[] { "\r\n", "\n" }, StringSplitOptions.RemoveEmptyEntries);
            foreach (var data in linestrings)
            {
               
                var location = data.Trim();
                var splitted = location.Split(',');
                if (splitted.Length == 0) continue;
                // A whitespace-only line trims to an empty string, which splits into one empty
                // field and is skipped here; so is a line that starts with a comma.
                if (splitted.Length == 0 || splitted[0] != "")
                {
                    var locationData = new Location();
                    locationData.Latitude = Double.Parse(splitted[1], CultureInfo.InvariantCulture);
                    locationData.Longitude = Double.Parse(splitted[0], CultureInfo.InvariantCulture);
                    locations.Add(locationData);
                }
            }

            return locations;
        }

        /// <summary>
        /// Writes the string with the StreamWriter's default UTF-8 encoding and rewinds to position
        /// 0 so the caller reads from the start. The writer is left undisposed, because disposing
        /// it would close the returned stream.
        /// </summary>
        public static Stream ToStream(this string stringdata)
        {
            MemoryStream stream = new MemoryStream();
            StreamWriter writer = new StreamWriter(stream);
            writer.Write(stringdata);
            writer.Flush();
            stream.Position = 0;
            return stream;
        }

        /// <summary>
        /// The first location is always kept, and an empty list throws at that index. Each later
        /// location is compared with its predecessor in the input, not with the last one kept: with
        /// steps of 3 m and minDistance 5, both the second and third points are dropped even though
        /// the third lies 6 m from the first.
        /// </summary>
        public static List<Location> FilterWithMinDistance(this List<Location> locationList, double minDistance)
        {
            var newLocationList = new List<Location>();
            newLocationList.Add(locationList[0]);
            for (int i = 1; i < locationList.Count; i++)
            {
                var distance = GetDistanceBetweenPoints(locationList[i - 1].Latitude, locationList[i - 1].Longitude,
                    locationList[i].Latitude, locationList[i].Longitude);
                if (distance < minDistance)
                {
                    continue;
                }
                newLocationList.Add(locationList[i]);
            }

            return newLocationList;
        }

        /// <summary>
        /// Haversine central angle times the ellipsoid's geocentric radius at lat1, with 6378135 m
        /// equatorial and 6356750 m polar semi-axes. One degree at the equator is about 111 km.
        /// </summary>
        public static double GetDistanceBetweenPoints(double lat1, double long1, double lat2, double long2)
        {
            double dLat = (lat2 - lat1) / 180 * Math.PI;
            double dLong = (long2 - long1) / 180 * Math.PI;
            double a = Math.Sin(dLat / 2) * Math.Sin(dLat / 2)
                    + Math.Cos(lat1 / 180 * Math.PI) * Math.Cos(lat2 / 180 * Math.PI) * Math.Sin(dLong / 2) * Math.Sin(dLong / 2);
            double c = 2 * Math.Atan2(Math.Sqrt(a), Math.Sqrt(1 - a));
            double R = 6378135; // meters
            {
                // With lat1 at 0 this radius reduces to R, and at 90 degrees to 6356750, so the
                // central angle c in radians times num gives meters.
                var term1 = Math.Pow(R * R * Math.Cos((lat1 / 180) * Math.PI), 2) + Math.Pow(6356750d * 6356750 * Math.Sin((lat1 / 180) * Math.PI), 2);
                var term2 = Math.Pow(R * Math.Cos((lat1 / 180) * Math.PI), 2) + Math.Pow((6356750 * Math.Sin((lat1 / 180) * Math.PI)), 2);
                var num = term1 / term2;
                num = Math.Sqrt(num);
                var distance = num * c;
                return distance;
            }
        }
    }
}
