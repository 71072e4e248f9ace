/*
 * Models one cubic Bézier piece of a map path, defined by a start point, two control points and an
 * end point. Either constructor stores the four points and samples the curve into a cached
 * polyline, which GetDistance and GetFlattenedPoints read. The control points are the only
 * handles: GetDraggable picks one by comparing viewport distances, and MoveDraggable moves it,
 * snapping with Shift through AdaptPosition. Translate, Scale and Rotate change the backing fields
 * directly and then call FinalizeChanges.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using TALVEVO.TourManager.Classes;
using DraggableObject = TALVEVO.TourManagerV3.TourEditor.Segments.DraggableObject;

namespace TALVEVO.TourManager.Controls.MapEditor
{
    public class CBezierSeg : Seg
    {
        /// <summary>
        /// Polyline approximation of the curve, rebuilt by CalculateFlattenedPoints. The property
        /// setters only store their value and don't refresh it.
        /// </summary>
        readonly List<Point> FlattenedPoints = new List<Point>();
        #region Constructors
        /// <summary>
        /// Builds the curve from a mouse gesture. The press point becomes the end, the first
        /// control sits on the start, and the current mouse position (possibly snapped) becomes the
        /// second control.
        /// </summary>
        public CBezierSeg(Point Start, Point MouseDown, Point MouseMove, ModifierKeys Modifiers)
            : base()
        {
            // With Shift held, the mouse position is replaced by the result of
            // GeometryHelper.NormalCenter for start, press point and mouse position. Otherwise it
            // is used unchanged.
            MouseMove = AdaptPosition(Modifiers, Start, MouseDown, MouseMove);
            StartPoint = Start;
            ControlPoint1 = Start;
            ControlPoint2 = MouseMove;
            EndPoint = MouseDown;
            CalculateFlattenedPoints();
        }

        public CBezierSeg(Point Start, Point Control1, Point Control2, Point EndPoint)
            : base()
        {
            StartPoint = Start;
            ControlPoint1 = Control1;
            ControlPoint2 = Control2;
            this.EndPoint = EndPoint;
            CalculateFlattenedPoints();
        }
        #endregion

        #region Public Methods

        #region Properties
        private Point _startPoint;
        public override Point StartPoint
        {
            get
            {
                return _startPoint;
            }
            set
            {
                _startPoint = value;
            }
        }
        private Point _endPoint;
        public override Point EndPoint
        {
            get
            {
                return _endPoint;
            }
            set
            {
                _endPoint = value;
            }
        }
        public override double StartAngle { get; protected set; }
        public override double EndAngle { get; protected set; }

        private Point _controlPoint1;
        public Point ControlPoint1
        {
            get
            {
                return _controlPoint1;
            }
            set
            {
                _controlPoint1 = value;
            }
        }
        private Point _controlPoint2;
        public Point ControlPoint2
        {
            get
            {
                return _controlPoint2;
            }
            set
            {
                _controlPoint2 = value;
            }
        }

        #endregion Properties
        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Shared snapping rule for creation and dragging: Shift routes the control through
        /// GeometryHelper.NormalCenter relative to the segment's ends, and any other modifier state
        /// returns the control untouched.
        /// </summary>
        private Point AdaptPosition(ModifierKeys Modifiers, Point Start, Point End, Point Control)
        {
            if (Modifiers.HasFlag(ModifierKeys.Shift))
            {
                return GeometryHelper.NormalCenter(ref Start, ref End, ref Control);
            }
            else
            {
                return Control;
            }
        }

        /// <summary>
        /// Samples the cubic Bernstein form B(t) = (1-t)^3 P0 + 3(1-t)^2 t C1 + 3(1-t) t^2 C2 + t^3
        /// P3 in steps of 0.05. Note that ControlPoint1 pairs with the start and ControlPoint2 with
        /// the end.
        /// </summary>
        protected override void CalculateFlattenedPoints()
        {
            // Cleared first so repeated calls replace the samples instead of appending to them.
            FlattenedPoints.Clear();
            const double step = 0.05;

            for (double t = 0; t <= 1; t += step)
            {
                Point start = this.StartPoint;
                Point start_control_point = this.ControlPoint1;
                Point end = this.EndPoint;
                Point end_control_point = this.ControlPoint2;

                var x =
                    Math.Pow(1 - t, 3) * start.X + 
                    3.0 * Math.Pow(1 - t, 2) * t * start_control_point.X +
                    3.0 * (1 - t) * t * t * end_control_point.X + 
                    t * t * t * end.X;

                var y =
                    Math.Pow(1 - t, 3) * start.Y + 
                    3.0 * Math.Pow(1 - t, 2) * t * start_control_point.Y +
                    3.0 * (1 - t) * t * t * end_control_point.Y + 
                    t * t * t * end.Y;

                // The first sample is the stored start, and samples with t of 0.95 or more are
                // written as the stored end. The list therefore ends exactly on EndPoint even
                // though t accumulates floating-point error from adding 0.05 repeatedly.
                if (t == 0)
                    FlattenedPoints.Add(this.StartPoint);
                else if (t >= 0.95)
                    FlattenedPoints.Add(this.EndPoint);
                else FlattenedPoints.Add(new Point(x, y));
            }
        }

        /// <summary>
        /// Only the controls and end go into the WPF segment, because a path segment takes its
        /// start from the current point of the figure.
        /// </summary>
        public override PathSegment GenerateSegment()
        {
            return new BezierSegment() { Point1 = ControlPoint1, Point2 = ControlPoint2, Point3 = EndPoint };
        }

        /// <summary>
        /// Selected shows the two control handles. Changing also draws the control polygon
        /// start→C1→C2→end. Any other mode yields nothing.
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
            }
        }

        /// <summary>
        /// Minimum clipped distance from the point to each consecutive pair of samples. With fewer
        /// than two samples the loop doesn't run and double.MaxValue is returned.
        /// </summary>
        public override double GetDistance(Point to)
        {
            double min_distance = double.MaxValue;

            for (int i = 0; i < FlattenedPoints.Count - 1; i++)
            {
                Point a = FlattenedPoints[i];
                Point b = FlattenedPoints[i + 1];
                double distance = GeometryHelper.NormalDistanceClipped(ref a, ref b, ref to);
                if (distance < min_distance)
                {
                    min_distance = distance;
                }
            }

            return min_distance;
        }

        /// <summary>
        /// Distances are measured after converting to viewport coordinates, so MaxSelectionDistance
        /// applies in screen units regardless of zoom.
        /// </summary>
        public override DraggableObject GetDraggable(Point at)
        {
            var a = MapHelper.LocationPointToViewportPoint(_controlPoint1);
            var b = MapHelper.LocationPointToViewportPoint(_controlPoint2);
            var d = MapHelper.LocationPointToViewportPoint(at);

            var d_a = GeometryHelper.PointDistance(ref a, ref d);
            var d_b = GeometryHelper.PointDistance(ref b, ref d);
            
            // Only the nearer control is tested against the threshold. On a tie, control 2 is
            // chosen. The returned Index (1 or 2) is what MoveDraggable switches on.
            if(d_a < d_b)
            {
                if(d_a < DraggableObject.MaxSelectionDistance)
                {
                    return new DraggableObject { Index = 1, OriginalPosition = ControlPoint1 };
                }
            }
            else
            {
                if(d_b < DraggableObject.MaxSelectionDistance)
                {
                    return new DraggableObject { Index = 2, OriginalPosition = ControlPoint2 };
                }
            }

            return null;
        }

        /// <summary>
        /// Indexes other than 1 and 2 are ignored. Snapping is measured against the current start
        /// and end, as in the gesture constructor.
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

        #endregion Private Methods

        /// <summary>
        /// The fields are passed because properties can't be passed by ref. Each angle is taken
        /// along the line from a control point to its own end.
        /// </summary>
        protected override void RecalculateAngles()
        {
            StartAngle = GeometryHelper.LineAngle(ref _controlPoint1, ref _startPoint);
            EndAngle = GeometryHelper.LineAngle(ref _controlPoint2, ref _endPoint);
        }

        public override IEnumerable<Point> GetFlattenedPoints()
        {
            foreach (var p in FlattenedPoints)
                yield return p;
        }

        /// <summary>
        /// A cubic Bézier lies inside the convex hull of its four defining points, so these bound
        /// the whole curve.
        /// </summary>
        public override IEnumerable<Point> GetExtremePoints()
        {
            yield return _startPoint;
            yield return _controlPoint1;
            yield return _controlPoint2;
            yield return _endPoint;
        }

        /// <summary>
        /// Translate, Scale and Rotate work on the backing fields through GeometryHelper and then
        /// call FinalizeChanges.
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
        /// Traversed backward, the curve meets its controls in the opposite order, so they are
        /// swapped before base.Reverse runs.
        /// </summary>
        public override void Reverse()
        {
            var reverse_control_point = ControlPoint1;
            ControlPoint1 = ControlPoint2;
            ControlPoint2 = reverse_control_point;
            base.Reverse();
        }

        /// <summary>
        /// Emits a path-markup cubic command "C c1 c2 end". The start is omitted because the
        /// preceding command leaves it as the current point. Every point passes through FormatPoint
        /// with the same scale and shift.
        /// </summary>
        public override string ToMarkup(double scaleX = 1, double scaleY = 1, double shiftX = 0, double shiftY = 0)
        {
            return string.Format("C {0} {1} {2}",
                FormatPoint(scaleX, scaleY, _controlPoint1, shiftX, shiftY),
                FormatPoint(scaleX, scaleY, _controlPoint2, shiftX, shiftY),
                FormatPoint(scaleX, scaleY, _endPoint, shiftX, shiftY));
        }

        public override void Rotate(ref Point origin, double angle)
        {
            _startPoint = GeometryHelper.RotatePoint(ref origin, ref _startPoint, angle);
            _controlPoint1 = GeometryHelper.RotatePoint(ref origin, ref _controlPoint1, angle);
            _controlPoint2 = GeometryHelper.RotatePoint(ref origin, ref _controlPoint2, angle);
            _endPoint = GeometryHelper.RotatePoint(ref origin, ref _endPoint, angle);

            FinalizeChanges();
        }
    }
}
