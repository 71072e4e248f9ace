/*
 * Represents a hand-drawn stroke as a list of captured points that is copied at construction and
 * never resized. The first and last entries act as the segment's ends. Rendering, hit distance,
 * flattening and bounds all read the same list. Transforms rewrite every point in place. The
 * stroke offers no drag handles and no adorners.
 */
using System.Collections.Generic;
using System.Text;
using System.Windows;
using System.Windows.Media;
using System.Windows.Controls;
using System.Windows.Input;
using TALVEVO.TourManager.Classes;
using DraggableObject = TALVEVO.TourManagerV3.TourEditor.Segments.DraggableObject;

namespace TALVEVO.TourManager.Controls.MapEditor
{
    public class FreehandSegment : Seg
    {
        /// <summary>
        /// Copied from the constructor argument, so later changes to the caller's sequence don't
        /// reach the segment.
        /// </summary>
        readonly List<Point> _points;

        /// <summary>
        /// The sequence must contain at least one point: indexing an empty list throws. With one
        /// point, start and end are the same entry.
        /// </summary>
        public FreehandSegment(IEnumerable<Point> points)
        {
            _points = new List<Point>(points);
            StartPoint = _points[0];
            EndPoint = _points[_points.Count - 1];
        }

        // The ends are the first and last captured points, so they follow every transform.
        public override Point EndPoint { get { return _points[_points.Count - 1]; } set { _points[_points.Count - 1] = value; } }
        public override Point StartPoint { get { return _points[0]; } set { _points[0] = value; } }
        public override double StartAngle { get; protected set; }

        public override double EndAngle { get; protected set; }

        /// <summary>
        /// Every captured point is added, including the first, so the polyline starts on the
        /// segment's own start point.
        /// </summary>
        public override PathSegment GenerateSegment()
        {
            PolyLineSegment pline = new PolyLineSegment();
            foreach (var point in _points)
            {
                pline.Points.Add(point);
            }
            return pline;
        }

        public override IEnumerable<UIElement> GenerateAdorners(DisplayModes selection)
        {
            yield break;
        }

        /// <summary>
        /// Closest clipped distance to any stroke piece between consecutive points. A single-point
        /// stroke returns double.MaxValue.
        /// </summary>
        public override double GetDistance(Point to)
        {
            double freehand_distance = double.MaxValue;

            for (int i = 0; i < _points.Count - 1; i++)
            {
                Point a = _points[i];
                Point b = _points[i + 1];
                double distance = GeometryHelper.NormalDistanceClipped(ref a, ref b, ref to);
                if (distance < freehand_distance)
                {
                    freehand_distance = distance;
                }
            }

            return freehand_distance;
        }

        public override IEnumerable<Point> GetFlattenedPoints()
        {
            foreach (var point in _points)
                yield return point;
        }

        /// <summary>
        /// Every captured point can be an extreme, so the whole list is returned for bounds.
        /// </summary>
        public override IEnumerable<Point> GetExtremePoints()
        {
            foreach (var point in _points)
                yield return point;
        }

        /// <summary>
        /// Point is a struct and the list indexer returns a copy, so each point is copied out,
        /// changed and written back. Rotate and Scale follow the same pattern.
        /// </summary>
        public override void Translate(double x, double y)
        {
            for (int i = 0; i < _points.Count; ++i)
            {
                Point p = _points[i];
                GeometryHelper.Translate(ref p, x, y);
                _points[i] = p;
            }
        }

        public override void Rotate(ref Point origin, double angle)
        {
            for (int i = 0; i < _points.Count; ++i)
            {
                Point p = _points[i];
                p = GeometryHelper.RotatePoint(ref origin, ref p, angle);
                _points[i] = p;
            }
        }

        public override void Scale( double scale)
        {
            for (int i = 0; i < _points.Count; ++i)
            {
                Point p = _points[i];
                GeometryHelper.Scale(ref p, scale);
                _points[i] = p;
            }
        }

        /// <summary>
        /// Freehand strokes have no handles: no draggable is ever offered, and MoveDraggable has
        /// nothing to move.
        /// </summary>
        public override DraggableObject GetDraggable(Point at)
        {
            return null;
        }

        public override void MoveDraggable(DraggableObject obj, Point to, ModifierKeys modifiers)
        {
            
        }

        /// <summary>
        /// Writes one "L" command per point after the first, since the current point already holds
        /// the start. A single-point stroke yields an empty string.
        /// </summary>
        public override string ToMarkup(double scaleX = 1, double scaleY = 1, double shiftX = 0, double shiftY = 0)
        {
            StringBuilder builder = new StringBuilder();
            for (int i = 1; i < _points.Count; ++i)
            {
                Point point = _points[i];
                builder.AppendFormat("L {0}", FormatPoint(scaleX, scaleY, point, shiftX, shiftY));
            }
            return builder.ToString();
        }
    }
}
