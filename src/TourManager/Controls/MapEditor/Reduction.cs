using TALVEVO.TourManager.Classes.Geometry;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace TALVEVO.TourManager.Controls.MapEditor
{
    /// <summary>
    /// Douglas-Peucker thinning keeps a point only when it lies more than Tolerance from the chord
    /// of its span, in the same units as the points.
    /// </summary>
    public static class Reduction
    {
        /// <summary>
        /// Reduces the number of points of a line (Douglas-Peucker).
        /// </summary>
        /// <param name="Points">Array points</param>
        /// <param name="Tolerance">Tolerance</param>
        /// <param name="recursive"> yes/no</param>
        /// <returns></returns>
        public static List<Point> DouglasPeuckerReduction(List<Point> Points, double Tolerance, bool recursive)
        {
            // Null, or fewer than three points, comes back as the same list instance; otherwise a
            // new list is returned.
            if (Points == null || Points.Count < 3)
                return Points;

            var firstPoint = 0;
            var lastPoint = Points.Count - 1;
            var pointIndexsToKeep = new List<int>();
            pointIndexsToKeep.Add(firstPoint);
            // The original last index stays kept even after the loop below trims trailing points
            // equal to the first. A closed ring therefore keeps its closing point while its base
            // line gets a nonzero length.
            pointIndexsToKeep.Add(lastPoint);

            // handle more then two points
            while (lastPoint > firstPoint && Points[firstPoint].Equals(Points[lastPoint]))
            {
                lastPoint--;
            }
            // The last distinct vertex of a closed ring ends its base line, so it is kept too.
            if (lastPoint != Points.Count - 1)
                pointIndexsToKeep.Add(lastPoint);

            if (recursive)
            {
                DouglasPeuckerReduction(Points, firstPoint, lastPoint, Tolerance, ref pointIndexsToKeep);
            }
            else
            {
                DouglasPeuckerReductionNonRecursive(Points, firstPoint, lastPoint, Tolerance, ref pointIndexsToKeep);
            }

            var returnPoints = new List<Point>();
            // Indices arrive depth-first, not in order, so sorting restores route order. Each
            // split point lies strictly inside its span, so no index is added twice.
            pointIndexsToKeep.Sort();
            foreach (var pointIndex in pointIndexsToKeep)
            {
                returnPoints.Add(Points[pointIndex]);
            }

            return returnPoints;
        }

        /// <summary>
        /// Keeps the farthest point of the span when it lies more than tolerance from the chord,
        /// then splits the span there.
        /// </summary>
        private static void DouglasPeuckerReduction(List<Point> points, Int32 firstPoint, Int32 lastPoint, Double tolerance, ref List<Int32> pointIndexsToKeep)
        {
            var maxDistance = 0.0;
            var indexFarthest = 0;

            for (var index = firstPoint; index < lastPoint; index++)
            {
                // If the span's endpoints coincide, the distance is 0/0 = NaN, the comparison
                // below fails and the span keeps no inner point.
                double distance = PerpendicularDistance(points[firstPoint], points[lastPoint], points[index]);
                if (distance > maxDistance)
                {
                    maxDistance = distance;
                    indexFarthest = index;
                }
            }

            // The test is strictly greater, so a point exactly tolerance away is dropped.
            if (maxDistance > tolerance && indexFarthest != 0)
            {
                //Add the largest point that exceeds the tolerance
                pointIndexsToKeep.Add(indexFarthest);

                DouglasPeuckerReduction(points, firstPoint, indexFarthest, tolerance, ref pointIndexsToKeep);
                DouglasPeuckerReduction(points, indexFarthest, lastPoint, tolerance, ref pointIndexsToKeep);
            }

        }

        private static void DouglasPeuckerReductionNonRecursive(List<Point> points, Int32 firstPoint, Int32 lastPoint, Double tolerance, ref List<Int32> pointIndexsToKeep)
        {
            Stack<DouglasPeuckerReductionParams> douglasPeuckerReductionParamsList = new Stack<DouglasPeuckerReductionParams>();
            douglasPeuckerReductionParamsList.Push(new DouglasPeuckerReductionParams { Points = points, FirstPoint = firstPoint, LastPoint = lastPoint });

            while (douglasPeuckerReductionParamsList.Count>0)
            {
                douglasPeuckerReductionParamsList.Pop();
            }

            // From here the work matches the recursive overload: the same farthest-point test,
            // with both halves handed to it, so both entry points keep the same indices.
            var maxDistance = 0.0;
            var indexFarthest = 0;

            for (var index = firstPoint; index < lastPoint; index++)
            {
                double distance = PerpendicularDistance(points[firstPoint], points[lastPoint], points[index]);
                if (distance > maxDistance)
                {
                    maxDistance = distance;
                    indexFarthest = index;
                }
            }

            if (maxDistance > tolerance && indexFarthest != 0)
            {
                //Add the largest point that exceeds the tolerance
                pointIndexsToKeep.Add(indexFarthest);

                DouglasPeuckerReduction(points, firstPoint, indexFarthest, tolerance, ref pointIndexsToKeep);
                DouglasPeuckerReduction(points, indexFarthest, lastPoint, tolerance, ref pointIndexsToKeep);
            }
        }

        /*
        1 -     (y2 - y1)x + (x1 - x2)y + x2y1 - x1y2 = 0
                
        2       distance = |Ax + By +C| / Sqrt(A^2 + B^2)
        */
        public static Double PerpendicularDistance(Point Point1, Point Point2, Point Point)
        {
            // Distance between Point1 and Point2 is d. Since it's single linear, not plane,
            // Area of the triangle is 0.5*d*h (d is base, h is height)
            // check: http://www.mathsisfun.com/geometry/herons-formula.html
            double area = Math.Abs(0.5 * (Point1.X * Point2.Y + Point2.X * Point.Y + Point.X * Point1.Y - Point2.X * Point1.Y - Point.X * Point2.Y - Point1.X * Point.Y));
            // Twice the triangle area over the base is the height, measured to the infinite line
            // through Point1 and Point2 rather than to the segment. Example: (0,0), (4,0) and
            // point (2,3) give area 6, bottom 4, result 3.
            double bottom = Math.Sqrt(Math.Pow(Point1.X - Point2.X, 2) + Math.Pow(Point1.Y - Point2.Y, 2));

            return area / bottom * 2;

        }
    }
}
