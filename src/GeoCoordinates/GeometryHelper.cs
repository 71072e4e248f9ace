using System;
using System.Windows;
using Library = TALVEVO.TourManager.Controls.MapEditor.GeometryHelper;

namespace GeoCoordinates
{
    /// <summary>
    /// Plane geometry on longitude/latitude points (X = longitude, Y = latitude), measured in
    /// degrees. The map-editor library does the work; only its clipped distance, which it measures
    /// in viewport pixels, is done here in degrees.
    /// </summary>
    public static class GeometryHelper
    {
        public static double PointDistance(ref Point pointA, ref Point pointB)
        {
            return Library.PointDistance(ref pointA, ref pointB);
        }

        /// <summary>
        /// The distance from a point to the segment: to the foot of the perpendicular where that
        /// lies on the segment, else to the nearer end.
        /// </summary>
        public static double NormalDistanceClipped(ref Point startPoint, ref Point endPoint, ref Point to)
        {
            if (Library.SmallAngle(ref startPoint, ref endPoint, ref to) <= Library.QUADRANT &&
                Library.SmallAngle(ref endPoint, ref startPoint, ref to) <= Library.QUADRANT)
            {
                var foot = Library.Normal(ref startPoint, ref endPoint, ref to);
                return Library.PointDistance(ref foot, ref to);
            }
            return Math.Min(Library.PointDistance(ref startPoint, ref to), Library.PointDistance(ref endPoint, ref to));
        }

        public static Point NormalCenter(ref Point startPoint, ref Point endPoint, ref Point approximate)
        {
            return Library.NormalCenter(ref startPoint, ref endPoint, ref approximate);
        }

        public static double LineAngle(ref Point center, ref Point pointA)
        {
            return Library.LineAngle(ref center, ref pointA);
        }

        public static void Translate(ref Point point, double x, double y)
        {
            Library.Translate(ref point, x, y);
        }

        public static void Scale(ref Point point, double scale)
        {
            Library.Scale(ref point, scale);
        }

        public static Point RotatePoint(ref Point origin, ref Point point, double angle)
        {
            return Library.RotatePoint(ref origin, ref point, angle);
        }

        /// <summary>
        /// The foot of the perpendicular from the point onto the line through start and end.
        /// </summary>
        public static Point Normal(ref Point startPoint, ref Point endPoint, ref Point approximate)
        {
            return Library.Normal(ref startPoint, ref endPoint, ref approximate);
        }
    }
}
