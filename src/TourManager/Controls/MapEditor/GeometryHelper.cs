/*
 * Static plane-geometry helpers for the map editor that work on WPF Point values passed by ref;
 * among the Point arguments, only Translate and Scale modify theirs. LineAngle measures the
 * direction from Center to a point with Math.Atan2. ClockwiseAngle, SmallAngle and
 * IsClockwiseSmaller measure the reversed vectors, from the point to Center, which shifts both
 * angles by half a turn and leaves their differences unchanged. NearestNormal projects a point
 * onto a line and feeds NormalDistance, NormalDistanceClipped and NormalCenter, while SnapAngle,
 * RotatePoint, ShiftPoint and CenterOfCircle support snapping, rotating and circle construction.
 * The class holds only constants, so no state carries over between calls.
 */
using TALVEVO.TourManager.Classes;
using System;
using System.Linq;
using System.Windows;

namespace TALVEVO.TourManager.Controls.MapEditor
{
    public static class GeometryHelper
    {
        #region Shortcuts
        /// <summary>
        /// Angles throughout are in radians, and these constants are fractions of a full turn, from
        /// 2π down to π/8.
        /// </summary>
        public const double CIRCLE = 2 * Math.PI;
        public const double HALF_CIRCLE = Math.PI;
        public const double QUADRANT = Math.PI / 2;
        public const double HALF_QUADRANT = Math.PI / 4;
        public const double QUARTER_QUADRANT = Math.PI / 8;

        public static void Translate(ref Point P, Double X, Double Y)
        {
            P.X += X;
            P.Y += Y;
        }

        /// <summary>
        /// Scales about the origin (0,0), not about any other point, and the factor applies to both
        /// axes equally.
        /// </summary>
        public static void Scale(ref Point P, Double Scale)
        {
            P.X *= Scale;
            P.Y *= Scale;
        }

        public static Point PointCenter(ref Point PointA, ref Point PointB)
        {
            return new Point((PointA.X + PointB.X) / 2, (PointA.Y + PointB.Y) / 2);
        }

        public static Double PointDistance(ref Point PointA, ref Point PointB)
        {
            return Math.Sqrt(Math.Pow(PointA.X - PointB.X, 2) + Math.Pow(PointA.Y - PointB.Y, 2));
        }

        #endregion

        #region Private Helper

        /// <summary>
        /// Turns the vector a quarter turn so that (x, y) becomes (y, -x), e.g. (1, 0) becomes (0,
        /// -1). RotateCounterClockwise below is its exact inverse.
        /// </summary>
        private static void RotateClockwise(ref Double SlopeX, ref Double SlopeY)
        {
            Double c = SlopeX;
            SlopeX = SlopeY;
            SlopeY = -c;

        }
        private static void RotateCounterClockwise(ref Double SlopeX, ref Double SlopeY)
        {
            Double c = SlopeX;
            SlopeX = -SlopeY;
            SlopeY = c;
        }

        #region Measuring Angles
        /// <summary>
        /// Retruns Clockwise from A to B
        /// </summary>
        /// <param name="Center"></param>
        /// <param name="PointA"></param>
        /// <param name="PointB"></param>
        /// <returns></returns>
        public static Double ClockwiseAngle(ref Point Center, ref Point PointA, ref Point PointB)
        {
            // Both angles come from Atan2 and lie in (-π, π]. The next steps shift them into [0,
            // 2π), so the difference also lands in [0, 2π) after one wrap.
            Double angleA = Math.Atan2(Center.Y - PointA.Y, Center.X - PointA.X);
            Double angleB = Math.Atan2(Center.Y - PointB.Y, Center.X - PointB.X);
            if (angleA < 0)
                angleA += 2 * Math.PI;
            if (angleB < 0)
                angleB += 2 * Math.PI;

            Double angle = angleB - angleA;

            if (angle < 0)
            {
                angle += CIRCLE;
            }

            return angle;
        }
        public static Double SmallAngle(ref Point Center, ref Point PointA, ref Point PointB)
        {
            Double AngleA = Math.Atan2(Center.Y - PointA.Y, Center.X - PointA.X);
            Double AngleB = Math.Atan2(Center.Y - PointB.Y, Center.X - PointB.X);
            // A single pass suffices because both Atan2 results lie in (-π, π], and it leaves
            // AngleA - AngleB in [0, 2π). Example: AngleA 3π/4 and AngleB -3π/4 give a raw
            // difference of 3π/2, which folds to π/2.
            while (AngleA < AngleB)
            {
                AngleA += CIRCLE;
            }
            Double ret = Math.Abs(AngleA - AngleB);

            if (ret > HALF_CIRCLE)
            {
                return CIRCLE - ret;
            }
            return ret;
        }
        /// <summary>
        /// Folds the Center-to-point direction into [0, π/2] by removing whole quarter turns. For
        /// example, 5π/6 becomes π/3, and exactly π/2 stays π/2.
        /// </summary>
        private static Double QuadrantAngle(ref Point Center, ref Point PointA)
        {
            Double angle = LineAngle(ref Center, ref PointA);
            while (angle > QUADRANT)
                angle -= QUADRANT;
            while (angle < 0)
            {
                angle += QUADRANT;
            }

            return angle;
        }
        public static Double LineAngle(ref Point Center, ref Point PointA)
        {
            // Unlike the angle helpers above, this measures the vector from Center to PointA. The
            // result is normalised into [0, 2π).
            Double ret = Math.Atan2(PointA.Y - Center.Y, PointA.X - Center.X);

            //Normalising it to 0 - 2*Pi
            if (ret < 0)
                return CIRCLE + ret;
            return ret;
        }
        /// <summary>
        /// Whether Angle Between A # B clockwise is < than angle between PointB#Center#PointA anticlockwise
        /// </summary>
        /// <param name="Center"></param>
        /// <param name="PointA"></param>
        /// <param name="PointB"></param>
        /// <returns></returns>

        public static Boolean IsClockwiseSmaller(ref Point Center, ref Point PointA, ref Point PointB)
        {
            // Uses the same wrapped difference as SmallAngle, but instead of folding it, reports
            // whether it exceeds half a circle.
            Double AngleA = Math.Atan2(Center.Y - PointA.Y, Center.X - PointA.X);
            Double AngleB = Math.Atan2(Center.Y - PointB.Y, Center.X - PointB.X);
            while (AngleA < AngleB)
            {
                AngleA += CIRCLE;
            }
            return (AngleA - AngleB) > HALF_CIRCLE;
        }

        /*
         * 
         * The Snap Code, deal with snapping a point to Center, 45degree increments
         * 
         * 
         */
        public static Point SnapAngle(ref Point Center, ref Point Point)
        {
            // The offset is kept as Center minus Point, so the returned point is rebuilt by
            // subtracting it again.
            Double XNew = Center.X - Point.X;
            Double YNew = Center.Y - Point.Y;
            Double ANew = QuadrantAngle(ref Center, ref Point);
            // Directions between π/8 and 3π/8 inside their quadrant snap to a diagonal, and all
            // others snap to the nearer axis. Example with Center (0,0): (10,6) is at about 0.54
            // rad and becomes (6,6). (10,4) is at about 0.38 rad, below π/8, and becomes (10,0).
            if ((ANew >= QUARTER_QUADRANT) && (ANew <= (1.5 * Math.PI) / 4.0))
            {
                Double s = Math.Min(Math.Abs(XNew), Math.Abs(YNew));
                XNew = Math.Sign(XNew) * s;
                YNew = Math.Sign(YNew) * s;
            }
            else if (Math.Abs(XNew) > Math.Abs(YNew))
            {
                YNew = 0;
            }
            else
            {
                XNew = 0;
            }
            return new Point(Center.X - XNew, Center.Y - YNew);
        }
        #endregion
        #region Distance Calculation
        //Restricting Normal Distance Line between ClickPoints
        public static Double NormalDistanceClipped(ref Point StartPoint, ref Point EndPoint, ref Point To)
        {
            // Only the two endpoints are converted with MapHelper.LocationPointToViewportPoint; To
            // is used as given.
            Point start =  MapHelper.LocationPointToViewportPoint(StartPoint);
            Point end = MapHelper.LocationPointToViewportPoint(EndPoint);
            // Both angles at the endpoints are at most a right angle only when the foot of the
            // perpendicular falls inside the segment. Otherwise, the nearer endpoint gives the
            // distance.
            if ((SmallAngle(ref start, ref end, ref To) <= QUADRANT) && (SmallAngle(ref end, ref start, ref To) <= QUADRANT))
                return NormalDistance(ref start, ref end, ref To);
            else return Math.Min(PointDistance(ref start, ref To), PointDistance(ref end, ref To));
        }

        //Helper for Normal Distance
        private static Double NormalDistance(ref Point StartPoint, ref Point EndPoint, ref Point To)
        {
            Point NearestNormalPoint = NearestNormal(ref StartPoint, ref EndPoint, ref To);
            return PointDistance(ref NearestNormalPoint, ref To);
        }

        //Find center of NormalLine for Circle
        public static Point NormalCenter(ref Point StartPoint, ref Point EndPoint, ref Point Approximate)
        {

            Point center = PointCenter(ref StartPoint, ref EndPoint);
            // Despite its name, radius is the full segment length. It serves only to turn the
            // rotated slope into a unit vector.
            Double radius = PointDistance(ref StartPoint, ref EndPoint);
            Double slopeX = StartPoint.X - EndPoint.X;
            Double slopeY = StartPoint.Y - EndPoint.Y;
            // The quarter-turn direction decides on which side of the segment the result lies, as
            // judged from StartPoint by IsClockwiseSmaller.
            if (IsClockwiseSmaller(ref StartPoint, ref EndPoint, ref Approximate))
            {
                RotateClockwise(ref slopeX, ref slopeY);
            }
            else
            {
                RotateCounterClockwise(ref slopeX, ref slopeY);
            }
            Point nearestPoint = NearestNormal(ref StartPoint, ref EndPoint, ref Approximate);
            Double nearestDist = PointDistance(ref nearestPoint, ref Approximate);
            // Moves from the midpoint along the perpendicular bisector by the distance of
            // Approximate from the line, so the result is as far from the line as Approximate is.
            return new Point(center.X + slopeX / radius * nearestDist, center.Y + slopeY / radius * nearestDist);
        }

        public static Point CenterOfCircle(ref Point A, ref Point B, ref Point C)
        {
            // Works from the slopes of AB and BC. A vertical AB or BC, a horizontal AB, or
            // collinear points make a divisor zero and give infinite or NaN coordinates. Example:
            // A(0,0), B(1,1), C(2,0) give slopes 1 and -1, x = -4 / -4 = 1, y = 0, so the center
            // is (1,0).
            double slope1 = (B.Y - A.Y) / (B.X - A.X);
            double slope2 = (C.Y - B.Y) / (C.X - B.X);

            double x = ((slope1 * slope2 * (A.Y - C.Y)) +
                            (slope2 * (A.X + B.X)) -
                            (slope1 * (B.X + C.X)))
                            / (2 * (slope2 - slope1));

            double y = ((-1 * (x - ((A.X + B.X) / 2))) / slope1) + ((A.Y + B.Y) / 2);

            return new Point(x, y);
        }

        private static Point NearestNormal(ref Point StartPoint, ref Point EndPoint, ref Point Approximate)
        {
            Double tLength = PointDistance(ref StartPoint, ref EndPoint);
            Double approxD = PointDistance(ref EndPoint, ref Approximate);
            // The ratio is the projection length of EndPoint→Approximate onto the line, divided by
            // the segment length. It is 0 at EndPoint, 1 at StartPoint, and negative beyond
            // EndPoint. Example: Start (10,0), End (0,0), Approx (3,4) give cos 0.6 × 5 / 10 =
            // 0.3, hence (3,0). If Start equals End, tLength is zero and the coordinates become
            // NaN.
            Double nearestRatio = Math.Cos(SmallAngle(ref EndPoint, ref StartPoint, ref Approximate)) * approxD / tLength;
            Double x = EndPoint.X + (StartPoint.X - EndPoint.X) * nearestRatio;
            Double y = EndPoint.Y + (StartPoint.Y - EndPoint.Y) * nearestRatio;
            return new Point(x, y);
        }

        public static Point ShiftPoint(ref Point Position, Double Angle, Double Length)
        {
            // Polar offset: Length along direction Angle, with 0 pointing along +X and angles
            // growing toward +Y.
            Double x = Math.Cos(Angle) * Length;
            Double y = Math.Sin(Angle) * Length;
            return new Point(Position.X + x, Position.Y + y);
        }

        //Function for rotating point, counter clockwise with rad
        public static Point RotatePoint(ref Point Origin, ref Point P, Double Angle)
        {
            Double len = PointDistance(ref Origin, ref P);

            // Rotates by keeping the distance from Origin and adding Angle to the direction.
            // Example: Origin (0,0), P (1,0), Angle π/2 gives about (0,1), with cosine rounding
            // leaving a tiny X.
            Double lineAngle = LineAngle(ref Origin, ref P) + Angle;

            return ShiftPoint(ref Origin, lineAngle, len);
        }

        public static Point Normal(ref Point StartPoint, ref Point EndPoint, ref Point Approximate)
        {
            //Constructing normal line
            Point startPoint = StartPoint;
            Point endPoint = EndPoint;
            Vector v = endPoint - startPoint;
            Point newPoint = Approximate;
            // newPoint2 is Approximate shifted by v turned a quarter turn, so the second line
            // passes through Approximate perpendicular to the first.
            Point newPoint2 = new Point(newPoint.X - v.Y, newPoint.Y + v.X);
            // Both lines are written as A·x + B·y = C, and their intersection is solved by
            // Cramer's rule.
            Double A1 = endPoint.Y - startPoint.Y;
            Double B1 = startPoint.X - endPoint.X;
            Double C1 = A1 * startPoint.X + B1 * startPoint.Y;
            Double A2 = newPoint2.Y - newPoint.Y;
            Double B2 = newPoint.X - newPoint2.X;
            Double C2 = A2 * newPoint.X + B2 * newPoint.Y;

            // Det equals the squared length of v. It is zero only when StartPoint equals EndPoint,
            // which gives infinite or NaN coordinates.
            Double Det = A1 * B2 - A2 * B1;

            // Point of intersect
            Double x = (B2 * C1 - B1 * C2) / Det;
            // The result is the foot of the perpendicular from Approximate on the unbounded line.
            // Example: (0,0)→(10,0) with Approximate (3,4) gives Det 100 and the point (3,0).
            Double y = (A1 * C2 - A2 * C1) / Det;

            return new Point(x, y);
        }



        #endregion
        #endregion
    }
}
