using System;
using System.Windows;

namespace TALVEVO.TourManager.Controls.MapEditor
{
    /// <summary>
    /// Computes control points for a smooth cubic Bezier curve through every knot, with the first
    /// derivative matching at each inner knot.
    /// </summary>
    public static class BezierSpline
    {
        /// <summary>
        /// Get open-ended Bezier Spline Control Points.
        /// </summary>
        /// <param name="knots">Input Knot Bezier spline points.</param>
        /// <param name="firstControlPoints">Output First Control points array of spline.</param>
        /// <param name="secondControlPoints">Output Second Control points array of spline.</param>
        /// <exception cref="ArgumentNullException"><paramref name="knots"/> parameter must be not null.</exception>
        /// <exception cref="ArgumentException"><paramref name="knots"/> array must contain at least two points.</exception>
        public static void GetCurveControlPoints(Point[] knots, out Point[] firstControlPoints, out Point[] secondControlPoints)
        {
            if (knots == null)
                throw new ArgumentNullException("knots");
            // n is the segment count; both output arrays get one entry per segment.
            int n = knots.Length - 1;
            if (n < 1)
                throw new ArgumentException("At least two knot points required", "knots");
            if (n == 1)
            { // Special case: Bezier curve should be a straight line.
                // With one segment the control points sit at the thirds of the chord, e.g. knots
                // (0,0) and (3,6) give (1,2) and (2,4).
                firstControlPoints = new Point[1];
                // 3P1 = 2P0 + P3
                firstControlPoints[0].X = (2 * knots[0].X + knots[1].X) / 3;
                firstControlPoints[0].Y = (2 * knots[0].Y + knots[1].Y) / 3;

                secondControlPoints = new Point[1];
                // P2 = 2P1 - P0
                secondControlPoints[0].X = 2 * firstControlPoints[0].X - knots[0].X;
                secondControlPoints[0].Y = 2 * firstControlPoints[0].Y - knots[0].Y;
                return;
            }

            double[] xs = new double[n];
            double[] ys = new double[n];

            // Inner rows of the system C[i-1] + 4C[i] + C[i+1] = 4P[i] + 2P[i+1]; with n == 2 this
            // loop does not run.
            for (int i = 1; i < n - 1; ++i)
            {
                xs[i] = 4 * knots[i].X + 2 * knots[i + 1].X;
            }

            // The first row is 2C[0] + C[1] = P[0] + 2P[1], and its diagonal of 2 is the starting
            // b in GetFirstControlPoints.
            xs[0] = knots[0].X + 2 * knots[1].X;
            // The last row is 2C[n-2] + 7C[n-1] = 8P[n-1] + P[n], halved, which is where the 3.5
            // diagonal in the solver comes from.
            xs[n - 1] = (8 * knots[n - 1].X + knots[n].X) / 2.0;

            double[] firstX = GetFirstControlPoints(xs);
            for (int i = 1; i < n - 1; ++i)
            {
                ys[i] = 4 * knots[i].Y + 2 * knots[i + 1].Y;
            }
            ys[0] = knots[0].Y + 2 * knots[1].Y;
            ys[n - 1] = (8 * knots[n - 1].Y + knots[n].Y) / 2.0;

            double[] firstY = GetFirstControlPoints(ys);

            firstControlPoints = new Point[n];
            secondControlPoints = new Point[n];
            for (int i = 0; i < n; ++i)
            {
                firstControlPoints[i] = new Point(firstX[i], firstY[i]);
                if (i < n - 1)
                {
                    // Mirroring the next first control point through the shared knot keeps the
                    // tangent continuous across that knot.
                    secondControlPoints[i] = new Point(2 * knots[i + 1].X - firstX[i + 1], 2 * knots[i + 1].Y - firstY[i + 1]);
                }
                else
                {
                    // The last segment's second control point is the midpoint of the end knot and
                    // that segment's first control point.
                    secondControlPoints[i] = new Point((knots[n].X + firstX[n - 1]) / 2, (knots[n].Y + firstY[n - 1]) / 2);
                }
            }
        }

        /// <summary>
        /// Solves a tridiagonal system for one of coordinates (x or y) of first Bezier control points.
        /// </summary>
        /// <param name="rhs">Right hand side vector.</param>
        /// <returns>Solution vector.</returns>
        private static double[] GetFirstControlPoints(double[] rhs)
        {
            // Thomas algorithm for off-diagonals of 1 and a diagonal of 2, then 4, then 3.5 in the
            // last row; tmp keeps the elimination factors for back substitution.
            int n = rhs.Length;
            double[] x = new double[n]; // Solution vector.
            double[] tmp = new double[n]; // Temp workspace.

            double b = 2.0;

            x[0] = rhs[0] / b;
            for (int i = 1; i < n; i++) // Decomposition and forward substitution.
            {
                tmp[i] = 1 / b;
                b = (i < n - 1 ? 4.0 : 3.5) - tmp[i];
                x[i] = (rhs[i] - x[i - 1]) / b;
            }
            for (int i = 1; i < n; i++)
            {
                x[n - i - 1] -= tmp[n - i] * x[n - i]; // Backsubstitution.
            }
            return x;
        }
    }
}
