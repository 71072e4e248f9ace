/*
 * Mirrors a WPF Path whose data is a PathGeometry onto the map as a shape that follows geographic
 * coordinates. The constructor walks the first figure's start point and each supported segment's
 * points, in order, into Locations, taking Y as latitude and X as longitude. When the map control
 * sets ProjectedPoints in that same order, UpdatePathData writes them back into the segments with
 * a running index. The reading order in the constructor and the writing order below must therefore
 * match one for one. Only line, quadratic Bézier, cubic Bézier and polyline segments are read;
 * other kinds add no locations and are left unchanged.
 */
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Maps.MapControl.WPF;
using Location = Microsoft.Maps.MapControl.WPF.Location;

namespace TALVEVO.TourManagerV3.TourEditor.MapShapes
{
    public class MapTourPath : MapShapeBase
    {
        private System.Windows.UIElement _element;
        private PointCollection _projectedPoints = new PointCollection();

        public MapTourPath(System.Windows.UIElement elem) : base(new Path())
        {
            Element = elem;
            Locations = new LocationCollection();
            // Only the first figure is used; if Data is not a PathGeometry with at least one
            // figure this line throws.
            PathFigure pathFigure = (((Path) elem).Data as PathGeometry).Figures[0];
            Locations.Add(new Location(pathFigure.StartPoint.Y, pathFigure.StartPoint.X));
            for (int i = 0; i < pathFigure.Segments.Count; i++)
            {
                
                // Each kind adds its own number of locations: one for a line, two for a quadratic,
                // three for a cubic and one per point for a polyline. Example: a start, a line and
                // a cubic give 1 + 1 + 3 = 5 locations.
                if (pathFigure.Segments[i] is LineSegment)
                {
                    LineSegment segment = (pathFigure.Segments[i] as LineSegment);
                    Locations.Add(new Location(segment.Point.Y, segment.Point.X));
                }
                else if (pathFigure.Segments[i] is QuadraticBezierSegment)
                {
                    QuadraticBezierSegment bezSegment = (pathFigure.Segments[i] as QuadraticBezierSegment);
                    Locations.Add(new Location(bezSegment.Point1.Y, bezSegment.Point1.X));
                    Locations.Add(new Location(bezSegment.Point2.Y, bezSegment.Point2.X));
                }
                else if (pathFigure.Segments[i] is BezierSegment)
                {
                    BezierSegment bezSegment = (pathFigure.Segments[i] as BezierSegment);
                    Locations.Add(new Location(bezSegment.Point1.Y, bezSegment.Point1.X));
                    Locations.Add(new Location(bezSegment.Point2.Y, bezSegment.Point2.X));
                    Locations.Add(new Location(bezSegment.Point3.Y, bezSegment.Point3.X));
                }
                else if (pathFigure.Segments[i] is PolyLineSegment)
                {
                    PolyLineSegment pointCollection = pathFigure.Segments[i] as PolyLineSegment;
                    foreach (var point in pointCollection.Points)
                    {
                        Locations.Add(new Location(point.Y, point.X));
                    }
                }
                
            }
        }

        public System.Windows.UIElement Element
        {
            get { return _element; }
            // Also set from the constructor before Locations exists, while ProjectedPoints is
            // still empty, so that first call only clears the data and copies styling.
            set
            {
                _element = value;
                UpdatePathData();
            }
        }

        /// <summary>
        /// Expected to hold one projected point per entry in Locations, in the same order;
        /// UpdatePathData indexes it without checking the count.
        /// </summary>
        protected override System.Windows.Media.PointCollection ProjectedPoints
        {
            get { return _projectedPoints; }
            set
            {
                _projectedPoints = value;
                UpdatePathData();
            }
        }

        private void UpdatePathData()
        {
            // An empty projection clears the drawing; the style copy at the end still runs.
            if (_projectedPoints == null || _projectedPoints.Count == 0)
            {
                ((Path) EncapsulatedShape).Data = null;
            }
            else
            {
                ((Path) EncapsulatedShape).Data = ((Path) _element).Data;
                // The wrapped path now shares the source element's geometry, so the writes below
                // move the source path's points as well.
                PathFigure pathFigure = (((Path)EncapsulatedShape).Data as PathGeometry).Figures[0];

                // Index 0 is the figure start, so segment points are read from index 1. Continuing
                // the example above, the line takes point 1 and the cubic takes points 2, 3 and 4.
                pathFigure.StartPoint = _projectedPoints[0];
                int pointIndex = 1;
                for (int i = 0; i < pathFigure.Segments.Count; i++)
                {

                    if (pathFigure.Segments[i] is LineSegment)
                    {
                        (pathFigure.Segments[i] as LineSegment).Point = _projectedPoints[pointIndex++];
                    }
                    else if (pathFigure.Segments[i] is QuadraticBezierSegment)
                    {
                        QuadraticBezierSegment bezSegment = (pathFigure.Segments[i] as QuadraticBezierSegment);
                        bezSegment.Point1 = _projectedPoints[pointIndex++];
                        bezSegment.Point2 = _projectedPoints[pointIndex++];
                    }
                    else if (pathFigure.Segments[i] is BezierSegment)
                    {
                        BezierSegment bezSegment = (pathFigure.Segments[i] as BezierSegment);
                        bezSegment.Point1 = _projectedPoints[pointIndex++];
                        bezSegment.Point2 = _projectedPoints[pointIndex++];
                        bezSegment.Point3 = _projectedPoints[pointIndex++];
                    }
                    else if (pathFigure.Segments[i] is PolyLineSegment)
                    {
                        PolyLineSegment pointCollection = pathFigure.Segments[i] as PolyLineSegment;
                        for (int j = 0; j < pointCollection.Points.Count; j++)
                        {
                            // Overwrites each polyline point in place, keeping the point count it
                            // had when the constructor read it.
                            pointCollection.Points[j] = _projectedPoints[pointIndex++];
                        }
                    }

                }
            }


            // Excluded from hit testing. Stroke, thickness and layout rounding are copied from the
            // source on every update, but fill is not.
            IsHitTestVisible = false;
            Stroke = ((Path) _element).Stroke;
            StrokeThickness = ((Path) _element).StrokeThickness;
            UseLayoutRounding = ((Path)_element).UseLayoutRounding;
        }
    }
}
