/*
 * Tests three GeometryHelper functions against a segment running due east from (11, 47), each
 * checked against hand-computed results to nine decimal places.
 */
using System;
using System.Windows;
using GeoCoordinates;
using Xunit;

namespace TourManager.Tests.TourEditor
{
    /// <summary>
    /// The tour editor's geometry on longitude/latitude points, in degrees.
    /// </summary>
    public class GeometryHelperTests
    {
        /// <summary>
        /// These are fields rather than readonly because GeometryHelper takes its points by ref,
        /// and a readonly field cannot be passed by ref outside a constructor.
        /// </summary>
        private Point _start = new Point(11.0, 47.0);
        private Point _end = new Point(11.002, 47.0);

        [Fact]
        public void DistanceToASegmentIsPerpendicularAlongItAndToTheNearerEndBeyondIt()
        {
            var beside = new Point(11.001, 47.0005);
            // This point is 0.0003 east of the end and 0.0004 north of it, so its distance to the
            // end is √(0.0003² + 0.0004²) = 0.0005.
            var beyondEnd = new Point(11.0023, 47.0004);

            Assert.Equal(0.0005, GeometryHelper.NormalDistanceClipped(ref _start, ref _end, ref beside), 9);
            Assert.Equal(0.0005, GeometryHelper.NormalDistanceClipped(ref _start, ref _end, ref beyondEnd), 9);
        }

        [Fact]
        public void NormalIsTheFootOfThePerpendicularOnTheLine()
        {
            var point = new Point(11.0015, 46.999);

            var foot = GeometryHelper.Normal(ref _start, ref _end, ref point);

            Assert.Equal(11.0015, foot.X, 9);
            Assert.Equal(47.0, foot.Y, 9);
        }

        [Fact]
        public void LineAngleRunsCounterClockwiseFromEastWithinAFullCircle()
        {
            var north = new Point(11.0, 47.001);
            var south = new Point(11.0, 46.999);

            Assert.Equal(0, GeometryHelper.LineAngle(ref _start, ref _end), 9);
            Assert.Equal(Math.PI / 2, GeometryHelper.LineAngle(ref _start, ref north), 9);
            // South comes back as 3π/2 rather than −π/2.
            Assert.Equal(3 * Math.PI / 2, GeometryHelper.LineAngle(ref _start, ref south), 9);
        }
    }
}
