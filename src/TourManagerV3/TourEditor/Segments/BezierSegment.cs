/*
 * Models one cubic Bézier piece of an editable tour path, built either from a mouse drag or from
 * four explicit points. It keeps a 21-point polyline approximation that GetDistance and
 * GetFlattenedPoints read. After any change to the four points, FinalizeChanges must run to
 * refresh those samples and the end angles; Translate, Scale, Rotate and Reverse call it
 * themselves. The two control points can be picked and dragged through GetDraggable and
 * MoveDraggable, and holding Shift snaps them via GeometryHelper.NormalCenter. GenerateSegment and
 * ToMarkup emit the curve as a WPF BezierSegment or as a path-markup "C" command.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using TALVEVO.TourManagerV3.TourEditor.Enums;
using TALVEVO.TourManagerV3.TourEditor.Helper;
using GeoCoordinates;
using MapHelper = TALVEVO.TourManager.Classes.MapHelper;

namespace TALVEVO.TourManagerV3.TourEditor.Segments
{
    /// <summary>
    /// The four points are stored in the order start, first control, second control, end; the curve
    /// passes through only the start and the end.
    /// </summary>
    public class CubicBezierSegment : Segment
    {
        #region Fields

        private Point _controlPoint1;
        private Point _controlPoint2;
        private Point _endPoint;
        private Point _startPoint;
        /// <summary>
        /// Cache of curve samples rebuilt by CalculateFlattenedPoints; GetDistance and
        /// GetFlattenedPoints read it without recomputing.
        /// </summary>
        private readonly List<Point> FlattenedPoints = new List<Point>();

        #endregion

        #region Constructors

        /// <summary>
        /// Builds the curve from a mouse drag. The pressed point becomes the end, the current
        /// pointer position (snapped when Shift is held) becomes the second control point, and the
        /// first control point sits on the start. Example: Start (0, 0), MouseDown (10, 0) and
        /// MouseMove (8, 4) without Shift give controls (0, 0) and (8, 4) and end (10, 0).
        /// </summary>
        public CubicBezierSegment(Point Start, Point MouseDown, Point MouseMove, ModifierKeys Modifiers)
        {
            MouseMove = AdaptPosition(Modifiers, Start, MouseDown, MouseMove);

            StartPoint = Start;
            ControlPoint1 = Start;
            ControlPoint2 = MouseMove;
            EndPoint = MouseDown;

            // Only the samples are built; StartAngle and EndAngle stay 0 until FinalizeChanges
            // runs.
            CalculateFlattenedPoints();
        }

        public CubicBezierSegment(Point Start, Point Control1, Point Control2, Point EndPoint)
        {
            StartPoint = Start;
            ControlPoint1 = Control1;
            ControlPoint2 = Control2;
            this.EndPoint = EndPoint;

            CalculateFlattenedPoints();
        }

        #endregion

        #region Properties

        public override Point StartPoint
        {
            get { return _startPoint; }
            set
            {
                _startPoint = value;
            }
        }

        public override Point EndPoint
        {
            get { return _endPoint; }
            set
            {
                _endPoint = value;
            }
        }

        public override double StartAngle { get; protected set; }
        public override double EndAngle { get; protected set; }

        public Point ControlPoint1
        {
            get { return _controlPoint1; }
            set
            {
                _controlPoint1 = value;
            }
        }

        public Point ControlPoint2
        {
            get { return _controlPoint2; }
            set
            {
                _controlPoint2 = value;
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Returns Control unchanged unless Shift is held, in which case it returns
        /// GeometryHelper.NormalCenter for Start, End and Control. The same rule applies both when
        /// creating a curve and when dragging a control point.
        /// </summary>
        private Point AdaptPosition(ModifierKeys Modifiers, Point Start, Point End, Point Control)
        {
            if (Modifiers.HasFlag(ModifierKeys.Shift))
            {
                return GeometryHelper.NormalCenter(ref Start, ref End, ref Control);
            }

            return Control;
        }

        protected override void CalculateFlattenedPoints()
        {
            FlattenedPoints.Clear();

            // Counted in whole steps, so the 21 samples run from t = 0 to exactly t = 1 and the
            // end point is always among them.
            for (var step = 0; step <= 20; step++) //means by default an arc is 20 straights
            {
                var i = step / 20.0;
                Point startPoint = StartPoint;
                Point controlPoint1 = ControlPoint1;
                Point controlPoint2 = ControlPoint2;
                Point endPoint = EndPoint;

                // Cubic Bernstein form (1−t)³P0 + 3(1−t)²tP1 + 3(1−t)t²P2 + t³P3 with t = i.
                // Example at t = 0.5, where the weights are 0.125, 0.375, 0.375 and 0.125: with
                // points (0,0), (0,0), (8,4) and (10,0) the sample is x = 3 + 1.25 = 4.25, y =
                // 1.5.
                var x =
                    Math.Pow(1 - i, 3) * startPoint.X +
                    3 * Math.Pow(1 - i, 2) * i * controlPoint1.X +
                    3 * (1 - i) * Math.Pow(i, 2) * controlPoint2.X +
                    Math.Pow(i, 3) * endPoint.X;
                var y =
                    Math.Pow(1 - i, 3) * startPoint.Y +
                    3 * Math.Pow(1 - i, 2) * i * controlPoint1.Y +
                    3 * (1 - i) * Math.Pow(i, 2) * controlPoint2.Y +
                    Math.Pow(i, 3) * endPoint.Y;

                FlattenedPoints.Add(new Point(x, y));
            }
        }

        /// <summary>
        /// WPF's BezierSegment holds no start point; it begins where the figure or the previous
        /// segment ends, which GenerateGeometry sets from StartPoint.
        /// </summary>
        public override PathSegment GenerateSegment()
        {
            BezierSegment segment = new BezierSegment
            {
                Point1 = ControlPoint1,
                Point2 = ControlPoint2,
                Point3 = EndPoint
            };

            return segment;
        }

        /// <summary>
        /// Selected shows handles on both control points. Changing also draws the control polygon
        /// start → first control → second control → end beneath the handles. Normal and Hover yield
        /// nothing.
        /// </summary>
        public override IEnumerable<UIElement> GenerateAdorners(DisplayModes selection)
        {
            switch (selection)
            {
                case DisplayModes.Selected:
                    yield return ShapeGenerator.GenerateMarker(ControlPoint1, MarkerStyles.BigCircle, DisplayModes.Selected);
                    yield return ShapeGenerator.GenerateMarker(ControlPoint2, MarkerStyles.BigCircle, DisplayModes.Selected);
                    break;
                case DisplayModes.Changing:

                    yield return ShapeGenerator.GenerateLine(StartPoint, ControlPoint1);
                    yield return ShapeGenerator.GenerateLine(ControlPoint1, ControlPoint2);
                    yield return ShapeGenerator.GenerateLine(ControlPoint2, EndPoint);

                    yield return ShapeGenerator.GenerateMarker(ControlPoint1, MarkerStyles.BigCircle, DisplayModes.Changing);
                    yield return ShapeGenerator.GenerateMarker(ControlPoint2, MarkerStyles.BigCircle, DisplayModes.Changing);
                    break;
                case DisplayModes.Normal:
                    break;
                case DisplayModes.Hover:
                    break;
            }
        }

        /// <summary>
        /// Smallest clipped distance from the point to any of the 20 chords between consecutive
        /// samples, so accuracy is limited by the sampling.
        /// </summary>
        public override double GetDistance(Point to)
        {
            double minDistance = double.MaxValue;

            for (int i = 0; i < FlattenedPoints.Count - 1; ++i)
            {
                Point a = FlattenedPoints[i];
                Point b = FlattenedPoints[i + 1];

                double distance = GeometryHelper.NormalDistanceClipped(ref a, ref b, ref to);
                if (distance < minDistance)
                {
                    minDistance = distance;
                }
            }

            return minDistance;
        }

        public override DraggableObject GetDraggable(Point at)
        {
            // The control points and the click are all converted with
            // MapHelper.LocationPointToViewportPoint before measuring, so MaxSelectionDistance is
            // compared in those converted units.
            Point controlPoint1Vis = MapHelper.LocationPointToViewportPoint(_controlPoint1);
            Point controlPoint2Vis = MapHelper.LocationPointToViewportPoint(_controlPoint2);
            Point atVis = MapHelper.LocationPointToViewportPoint(at);

            double startCPointDistance = GeometryHelper.PointDistance(ref controlPoint1Vis, ref atVis);
            double endCPointDistance = GeometryHelper.PointDistance(ref controlPoint2Vis, ref atVis);

            // Only the nearer control point is tested, with ties going to the second. Example:
            // distances 3 and 7 give Index 1; distances 6 and 7 give null because the nearer one
            // is not under 5.
            if (startCPointDistance < endCPointDistance)
            {
                if (startCPointDistance < DraggableObject.MaxSelectionDistance)
                {
                    // Index values 1 and 2 are the cases MoveDraggable switches on.
                    return new DraggableObject { Index = 1, OriginalPosition = ControlPoint1 };
                }
            }
            else
            {
                if (endCPointDistance < DraggableObject.MaxSelectionDistance)
                {
                    return new DraggableObject { Index = 2, OriginalPosition = ControlPoint2 };
                }
            }

            return null;
        }

        /// <summary>
        /// Any other Index is ignored, and Shift snapping uses the current start and end. Neither
        /// the samples nor the angles are refreshed here, so callers must run FinalizeChanges after
        /// dragging.
        /// </summary>
        public override void MoveDraggable(DraggableObject obj, Point to, ModifierKeys modifiers)
        {
            switch (obj.Index)
            {
                case 1:
                    ControlPoint1 = AdaptPosition(modifiers, StartPoint, EndPoint, to);
                    break;
                case 2:
                    ControlPoint2 = AdaptPosition(modifiers, StartPoint, EndPoint, to);
                    break;
            }
        }

        /// <summary>
        /// A Bézier curve leaves its start heading toward the first control point and reaches its
        /// end coming from the second, so these two lines give the curve's directions at its ends.
        /// </summary>
        protected override void RecalculateAngles()
        {
            StartAngle = GeometryHelper.LineAngle(ref _controlPoint1, ref _startPoint);
            EndAngle = GeometryHelper.LineAngle(ref _controlPoint2, ref _endPoint);
        }

        public override IEnumerable<Point> GetFlattenedPoints()
        {
            foreach (Point point in FlattenedPoints)
            {
                yield return point;
            }
        }

        /// <summary>
        /// A cubic Bézier lies inside the convex hull of these four points, so they bound the curve
        /// even though it does not pass through the controls.
        /// </summary>
        public override IEnumerable<Point> GetExtremePoints()
        {
            yield return _startPoint;
            yield return _controlPoint1;
            yield return _controlPoint2;
            yield return _endPoint;
        }

        /// <summary>
        /// Translate, Scale and Rotate act on the backing fields through ref and then call
        /// FinalizeChanges once, since the property setters refresh nothing.
        /// </summary>
        public override void Translate(double x, double y)
        {
            GeometryHelper.Translate(ref _startPoint, x, y);
            GeometryHelper.Translate(ref _controlPoint1, x, y);
            GeometryHelper.Translate(ref _controlPoint2, x, y);
            GeometryHelper.Translate(ref _endPoint, x, y);

            FinalizeChanges();
        }

        public override void Scale(double scale)
        {
            GeometryHelper.Scale(ref _startPoint, scale);
            GeometryHelper.Scale(ref _controlPoint1, scale);
            GeometryHelper.Scale(ref _controlPoint2, scale);
            GeometryHelper.Scale(ref _endPoint, scale);

            FinalizeChanges();
        }

        /// <summary>
        /// The controls are swapped before the base swaps start and end, which keeps the same curve
        /// shape traced the other way; the base then calls FinalizeChanges.
        /// </summary>
        public override void Reverse()
        {
            Point controlPointReverse = ControlPoint1;
            ControlPoint1 = ControlPoint2;
            ControlPoint2 = controlPointReverse;

            base.Reverse();
        }

        /// <summary>
        /// The start is implied by the preceding command. Each FormatPoint ends in a space, so
        /// controls (1,2) and (3,4) with end (5,6) at scale 1 give "C 1,2  3,4  5,6 ".
        /// </summary>
        public override string ToMarkup(double scaleX = 1, double scaleY = 1, double shiftX = 0, double shiftY = 0)
        {
            return $"C {FormatPoint(scaleX, scaleY, _controlPoint1, shiftX, shiftY)} {FormatPoint(scaleX, scaleY, _controlPoint2, shiftX, shiftY)} {FormatPoint(scaleX, scaleY, _endPoint, shiftX, shiftY)}";
        }

        public override void Rotate(ref Point origin, double angle)
        {
            _startPoint = GeometryHelper.RotatePoint(ref origin, ref _startPoint, angle);
            _controlPoint1 = GeometryHelper.RotatePoint(ref origin, ref _controlPoint1, angle);
            _controlPoint2 = GeometryHelper.RotatePoint(ref origin, ref _controlPoint2, angle);
            _endPoint = GeometryHelper.RotatePoint(ref origin, ref _endPoint, angle);

            FinalizeChanges();
        }

        #endregion
    }

    /// <summary>
    /// Records a picked handle: Index names the control point (1 or 2), and OriginalPosition keeps
    /// where it was when picked.
    /// </summary>
    public class DraggableObject
    {
        /// <summary>
        /// Static and settable, so one value applies to every segment. The comparisons use a strict
        /// "&lt;", so a distance of exactly 5 does not pick.
        /// </summary>
        public static double MaxSelectionDistance = 5;
        #region Properties

        public int Index { get; set; }

        public Point OriginalPosition { get; set; }

        #endregion
    }
}
