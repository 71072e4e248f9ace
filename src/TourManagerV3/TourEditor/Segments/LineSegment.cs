/*
 * Models a straight piece of a tour path between two points. It has no handles or adorners:
 * GetDraggable always returns null and MoveDraggable does nothing, so it changes only through
 * Translate, Scale, Rotate and the inherited Reverse. Each of these finishes with FinalizeChanges
 * to refresh the angles. It emits a WPF LineSegment or an "L" command holding only the end point,
 * leaving the start to the enclosing figure or the preceding command.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using TALVEVO.TourManagerV3.TourEditor.Enums;
using GeoCoordinates;

namespace TALVEVO.TourManagerV3.TourEditor.Segments
{
    public class LineSegment : Segment
    {
        #region Fields

        private Point _endPoint;
        private Point _startPoint;

        #endregion

        #region Constructors

        /// <summary>
        /// StartPoint keeps the default (0, 0) until it is assigned.
        /// </summary>
        public LineSegment(Point EndPoint)
        {
            this.EndPoint = EndPoint;
        }

        public LineSegment(Point StartPoint, Point EndPoint)
        {
            this.StartPoint = StartPoint;
            this.EndPoint = EndPoint;
        }

        #endregion

        #region Properties

        public override Point EndPoint
        {
            get { return _endPoint; }
            set
            {
                _endPoint = value;
            }
        }

        public override Point StartPoint
        {
            get { return _startPoint; }
            set
            {
                _startPoint = value;
            }
        }

        public override double StartAngle { get; protected set; }
        public override double EndAngle { get; protected set; }

        #endregion

        #region Methods

        /// <summary>
        /// Carries only the end point; the start comes from the enclosing figure or the previous
        /// segment.
        /// </summary>
        public override PathSegment GenerateSegment()
        {
            return new System.Windows.Media.LineSegment { Point = EndPoint };
        }

        /// <summary>
        /// A straight line has no handles, so no adorners are drawn in any display mode.
        /// </summary>
        public override IEnumerable<UIElement> GenerateAdorners(DisplayModes selection)
        {
            yield break;
        }

        public override double GetDistance(Point to)
        {
            return GeometryHelper.NormalDistanceClipped(ref _startPoint, ref _endPoint, ref to);
        }

        public override DraggableObject GetDraggable(Point at)
        {
            return null;
        }

        public override void MoveDraggable(DraggableObject obj, Point to, ModifierKeys modifiers)
        {
            return;
        }

        /// <summary>
        /// Follows the argument pattern of CubicBezierSegment, with the opposite endpoint standing
        /// in for the control point, so both angles use the same line with its points swapped. No
        /// CalculateFlattenedPoints override is needed because GetFlattenedPoints returns the
        /// endpoints directly.
        /// </summary>
        protected override void RecalculateAngles()
        {
            StartAngle = GeometryHelper.LineAngle(ref _endPoint, ref _startPoint);
            EndAngle = GeometryHelper.LineAngle(ref _startPoint, ref _endPoint);
        }

        /// <summary>
        /// A line is already straight, so its two endpoints serve both as its flattening and as its
        /// extreme points.
        /// </summary>
        public override IEnumerable<Point> GetFlattenedPoints()
        {
            yield return _startPoint;
            yield return _endPoint;
        }

        public override IEnumerable<Point> GetExtremePoints()
        {
            yield return _startPoint;
            yield return _endPoint;
        }

        public override void Translate(double x, double y)
        {
            GeometryHelper.Translate(ref _startPoint, x, y);
            GeometryHelper.Translate(ref _endPoint, x, y);

            FinalizeChanges();
        }

        public override void Scale(double scale)
        {
            GeometryHelper.Scale(ref _startPoint, scale);
            GeometryHelper.Scale(ref _endPoint, scale);

            FinalizeChanges();
        }

        /// <summary>
        /// Example: end (3, 4) at scale 1 gives "L 3,4 ".
        /// </summary>
        public override string ToMarkup(double scaleX = 1, double scaleY = 1, double shiftX = 0, double shiftY = 0)
        {
            return $"L {FormatPoint(scaleX, scaleY, _endPoint, shiftX, shiftY)}";
        }

        public override void Rotate(ref Point origin, double angle)
        {
            _startPoint = GeometryHelper.RotatePoint(ref origin, ref _startPoint, angle);
            _endPoint = GeometryHelper.RotatePoint(ref origin, ref _endPoint, angle);

            FinalizeChanges();
        }

        #endregion
    }
}
