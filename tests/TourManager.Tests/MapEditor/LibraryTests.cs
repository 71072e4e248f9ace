/*
 * Each test feeds a few hand-made points or a short KML string and checks results that can be
 * worked out by hand; none needs a database, network or window.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Maps.MapControl.WPF;
using TALVEVO.TourManager.Classes;
using TALVEVO.TourManager.Classes.GpsImport;
using TALVEVO.TourManager.Controls.MapEditor;
using Xunit;

namespace TourManager.Tests.MapEditor
{
    /// <summary>
    /// The map-editor library's pure logic: tour import, thinning, reduction and spline fit.
    /// </summary>
    public class LibraryTests
    {
        [Fact]
        public void ImportReadsEachTourPlacemarksNameAndCoordinates()
        {
            // Only the PlacemarkTour placemark becomes a tour and the PlacemarkPoi one is skipped.
            // Each coordinates line is longitude,latitude,altitude, the order KML uses.
            const string kml = @"<kml xmlns:xsi=""http://www.w3.org/2001/XMLSchema-instance""><Document>
  <Placemark xsi:type=""PlacemarkTour""><name>Harbour walk</name><LineString><coordinates>
    11.39,47.26,560
    11.40,47.27,565
  </coordinates></LineString></Placemark>
  <Placemark xsi:type=""PlacemarkPoi""><name>Lighthouse</name></Placemark>
</Document></kml>";

            List<TourLocations> tours;
            Assert.True(XmlImporter.Import(kml, 0, out tours));

            var tour = Assert.Single(tours);
            Assert.Equal("Harbour walk", tour.Tourname);
            Assert.Equal(new[] { 47.26, 47.27 }, tour.Locations.Select(x => x.Latitude));
            Assert.Equal(new[] { 11.39, 11.40 }, tour.Locations.Select(x => x.Longitude));

            // KML files declare their namespace; they are read the same way.
            Assert.True(XmlImporter.Import(kml.Replace("<kml ", @"<kml xmlns=""http://www.opengis.net/kml/2.2"" "), 0, out tours));
            Assert.Equal("Harbour walk", Assert.Single(tours).Tourname);
            Assert.Equal(new[] { 47.26, 47.27 }, tours[0].Locations.Select(x => x.Latitude));
        }

        [Fact]
        public void MinimumDistanceFilterDropsPointsCloserThanItAndKeepsTheOthers()
        {
            // At 47° north 0.001° of latitude is about 111 m.
            var route = new List<Location> { new Location(47.0, 11.0), new Location(47.0005, 11.0), new Location(47.00185, 11.0) };

            // The second point lies 0.0005° (about 55 m) from the first, under 120 m, so it is
            // dropped. The third, 0.00185° (about 205 m) from the first, is kept.
            var kept = route.FilterWithMinDistance(120);

            Assert.Equal(new[] { 47.0, 47.00185 }, kept.Select(x => x.Latitude));
        }

        [Fact]
        public void ReductionKeepsTheCornersAndDropsPointsWithinTheTolerance()
        {
            var open = new List<Point> { new Point(0, 0), new Point(5, 0.1), new Point(10, 0), new Point(10, 10) };
            var square = new List<Point> { new Point(0, 0), new Point(10, 0), new Point(10, 10), new Point(0, 10), new Point(0, 0) };

            // Against the first-to-last line (0,0)-(10,10), (10,0) lies about 7.07 away and is
            // kept. On the part (0,0)-(10,0), (5, 0.1) lies only 0.1 away, under the tolerance of
            // 1, and is dropped.
            Assert.Equal(new[] { new Point(0, 0), new Point(10, 0), new Point(10, 10) }, Reduction.DouglasPeuckerReduction(open, 1, true));
            // The closed square's first and last points coincide, and every corner lies far more
            // than 1 from the line between its neighbours, so all five points come back.
            Assert.Equal(square, Reduction.DouglasPeuckerReduction(square, 1, true));
        }

        [Fact]
        public void SplineControlPointsJoinThePiecesSmoothlyAtTheKnots()
        {
            var knots = new[] { new Point(0, 0), new Point(1, 1), new Point(2, 0), new Point(3, 1) };

            Point[] first, second;
            BezierSpline.GetCurveControlPoints(knots, out first, out second);

            // Four knots make three curve pieces, with one first and one second control point per
            // piece.
            Assert.Equal(3, first.Length);
            for (var i = 1; i < knots.Length - 1; i++)
            {
                // The curve runs through the knot with the same tangent on both sides.
                Assert.Equal(knots[i].X, (second[i - 1].X + first[i].X) / 2, 9);
                Assert.Equal(knots[i].Y, (second[i - 1].Y + first[i].Y) / 2, 9);
            }
        }
    }
}
