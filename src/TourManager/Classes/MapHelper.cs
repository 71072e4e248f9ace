/*
 * Wraps one shared WPF map control and an HTTP elevation service. The viewport conversions all
 * delegate to the static MapControl, which must be assigned before any of them is called. Each
 * elevation method builds a query of comma-separated latitude,longitude pairs, with Point.Y as
 * latitude and Point.X as longitude. It sends the query through GetXmlResponse with the key from
 * settings and reads every integer under the Elevations element of the XML reply. The methods
 * differ in how many points go into one request and how a failed or short reply is reported.
 */
using System;
using static Norrelix.Log.Producer.Logging;
using Norrelix.Mvvm.ViewModel;
using TALVEVO.TourManager.Classes.GpsImport;
using Microsoft.Maps.MapControl.WPF;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Windows;
using System.Xml.XPath;
using TALVEVO.TourManagerV3.Properties;

namespace TALVEVO.TourManager.Classes
{
    public class MapHelper
    {
        /// <summary>
        /// The private constructor keeps the class from being instantiated; every member is static.
        /// </summary>
        private MapHelper()
        {
        }

        /// <summary>
        /// Read once from the application settings when the type is first used, so later changes to
        /// the setting are not picked up.
        /// </summary>
        private static string BingMapsKey = Settings.Default.BingKey;
        /// <summary>
        /// Shared by all callers; every conversion below dereferences it, so it has to be set
        /// first.
        /// </summary>
        public static Map MapControl { get; set; }

        public static Point LocationToViewportPoint(Location location)
        {
            // A null location maps to the viewport origin instead of throwing.
            if (location == null)
                return new Point(0, 0);
            return MapControl.LocationToViewportPoint(location);
        }

        public static Point LocationPointToViewportPoint(Point locationPoint)
        {
            return MapControl.LocationToViewportPoint(locationPoint.ConvertToLocation());
        }

        public static Location ViewportPointToLocation(Point viewportPoint)
        {
            return MapControl.ViewportPointToLocation(viewportPoint);
        }

        public static Point ViewportPointToLocationPoint(Point viewportPoint)
        {
            return MapControl.ViewportPointToLocation(viewportPoint).ConvertToPoint();
        }

        /// <summary>
        /// Returns the last elevation in the reply as a double. It returns -1 when the reply holds
        /// no elevation values and NaN when the request failed.
        /// </summary>
        public static double GetAlt(Point p)
        {
            var e = -1d;
            var strRequestUrl = new StringBuilder();
            // ToString uses the current culture, so a comma decimal separator is turned into a
            // dot, e.g. "48,1372" becomes "48.1372"; otherwise the service would read it as the
            // separator between coordinates.
            strRequestUrl.Append(p.Y.ToString().Replace(',', '.')).Append(",");
            strRequestUrl.Append(p.X.ToString().Replace(',', '.'));

            var strXmlResponse = GetXmlResponse(Settings.Default.ElevationServiceAddress + "?points=" + strRequestUrl + "&key=" + BingMapsKey + "&output=xml");
            if (string.IsNullOrEmpty(strXmlResponse))
            {
                return double.NaN;
            }

            var doc = new XPathDocument(XmlImporter.ToStream(strXmlResponse));
            var xPathNodeIterator = doc.CreateNavigator().Select("//*[name()='Elevations']/*[name()='int']");
            while (xPathNodeIterator.MoveNext())
            {
                // int.Parse throws on a value that is not an integer, and the exception reaches
                // the caller.
                e = int.Parse(xPathNodeIterator.Current.Value);
            }
            return e;
        }

        /// <summary>
        /// Sends all given points in one request and pairs the z-th elevation with the z-th point
        /// as Location(Y, X, elevation). loopIndex, from and to appear only in the log line. The
        /// list must hold at least one point, because the trailing comma is always removed.
        /// </summary>
        public static List<Location> GetAltV2(List<Point> points, int loopIndex, int from, int to)
        {
            List<Location> locations = new List<Location>();
            var strRequestUrl = new StringBuilder();
            foreach (var p in points)
            {
                strRequestUrl.Append(p.Y.ToString().Replace(',', '.')).Append(",");
                strRequestUrl.Append(p.X.ToString().Replace(',', '.')).Append(",");
            }
            // Drops the comma after the last longitude, e.g. "1.5,2.5,3.5,4.5," becomes
            // "1.5,2.5,3.5,4.5".
            strRequestUrl.Remove(strRequestUrl.Length - 1, 1);
            var requestUrl =
                $@"{Settings.Default.ElevationServiceAddress}?points={strRequestUrl}&key={
                        BingMapsKey
                    }&output=xml";
            Log.LogInfo(string.Format("Loop Index: {0} von Point Index {1} bis Point Index {2} ", loopIndex, from, to));
            var strXmlResponse = GetXmlResponse(requestUrl);
            var doc = new XPathDocument(XmlImporter.ToStream(strXmlResponse));
            var xPathNodeIterator = doc.CreateNavigator().Select("//*[name()='Elevations']/*[name()='int']");
            var z = 0;
            // Values are matched to points purely by their position in the reply.
            while (xPathNodeIterator.MoveNext())
            {
                var e = xPathNodeIterator.Current.Value;
                locations.Add(new Location(points[z].Y, points[z].X, int.Parse(e)));
                z++;
            }
            return locations;
        }

        /// <summary>
        /// Requests elevations 50 points at a time and returns one Location per point. It returns
        /// null when any request fails or when the number of elevations differs from the number of
        /// points. Points are read back by key i for i = 0..Count-1 and matched to elevations in
        /// enumeration order, so the keys must be exactly 0..Count-1 in that order. An empty
        /// dictionary makes no request and returns an empty list.
        /// </summary>
        public static List<Location> GetElevationPoints(Dictionary<long, Point> locationPoints)
        {
            var resultLocations = new List<Location>();
            var resultElevations = new List<int>();
            var strRequestUrl = new StringBuilder();
            var counter = 0;
            foreach (var p in locationPoints)
            {
                strRequestUrl.Append(p.Value.Y.ToString().Replace(',', '.')).Append(",");
                strRequestUrl.Append(p.Value.X.ToString().Replace(',', '.'));
                // The last point always sends the remaining batch; any other point either sends at
                // counter 49, 99, ... or appends a separator. With 120 points the requests cover
                // points 0-49, 50-99 and 100-119.
                if (counter != locationPoints.Count - 1)
                {
                    if ((counter%50) == 49)
                    {
                        var strXmlResponse = GetXmlResponse(Settings.Default.ElevationServiceAddress + "?points=" + strRequestUrl + "&key=" + BingMapsKey + "&output=xml");
                        // A failed request was logged; the points then have no elevations.
                        if (strXmlResponse == null)
                            return null;
                        var doc = new XPathDocument(XmlImporter.ToStream(strXmlResponse));
                        var xPathNodeIterator = doc.CreateNavigator().Select("//*[name()='Elevations']/*[name()='int']");
                        while (xPathNodeIterator.MoveNext())
                        {
                            var e = xPathNodeIterator.Current.Value;
                            resultElevations.Add(int.Parse(e));
                        }
                        // Cleared so the next batch starts a fresh list of points.
                        strRequestUrl.Clear();
                    }
                    else
                    {
                        strRequestUrl.Append(",");
                    }
                }
                else
                {
                    var strXmlResponse = GetXmlResponse(Settings.Default.ElevationServiceAddress + "?points=" + strRequestUrl + "&key=" + BingMapsKey + "&output=xml");
                    if (strXmlResponse == null)
                        return null;
                    var doc = new XPathDocument(XmlImporter.ToStream(strXmlResponse));
                    var xPathNodeIterator = doc.CreateNavigator().Select("//*[name()='Elevations']/*[name()='int']");
                    while (xPathNodeIterator.MoveNext())
                    {
                        var e = xPathNodeIterator.Current.Value;
                        resultElevations.Add(int.Parse(e));
                    }
                    strRequestUrl.Clear();
                }
                counter++;
            }
            // Guards the pairing below: a reply with missing or extra values would shift every
            // later elevation onto the wrong point.
            if (locationPoints.Count != resultElevations.Count)
                return null;
            for (var i = 0; i < locationPoints.Count; i++)
            {
                resultLocations.Add(new Location(locationPoints[i].Y, locationPoints[i].X, resultElevations[i]));
            }
            return resultLocations;
        }

        /// <summary>
        /// Returns the response body, or null after logging when the request throws or the status
        /// is not 200 OK. Creating the request sits outside the try, so an invalid URL throws to
        /// the caller instead of returning null.
        /// </summary>
        private static string GetXmlResponse(string requestUrl)
        {
            var request = (HttpWebRequest) WebRequest.Create(requestUrl);

            try
            {
                using (var response = (HttpWebResponse) request.GetResponse())
                {
                    if (response.StatusCode != HttpStatusCode.OK)
                        throw new Exception(String.Format("Server error (HTTP {0}: {1}).", response.StatusCode,
                            response.StatusDescription));
                    var reader = new StreamReader(response.GetResponseStream());
                    return reader.ReadToEnd();
                }
            }
            catch (Exception e)
            {
                Log.LogError(e.ToStringRecursive());
                return null;
            }
        }
    }
}
