/*
 * Mirrors a Path whose first PathFigure is drawn in geographic coordinates, X as longitude and Y
 * as latitude, as a map shape. The constructor flattens the figure's start point and every point
 * of its line, quadratic, cubic and polyline segments into Locations, in figure order. When
 * projected points arrive, UpdatePathData writes them back into the same segments in that same
 * order, so both walks must treat segment kinds identically. Only the first figure is read, and
 * other segment kinds add no locations and get no writes.
 */
using System.Windows;
using System.Windows.Shapes;
using System.Windows.Media;
using Microsoft.Maps.MapControl.WPF;

namespace TALVEVO.TourManager.Classes.MapShapes
{
    internal class MapTourPath : MapShapeBase
    {
        private UIElement element;
        private PointCollection _projectedPoints = new PointCollection();
        /// <summary>
        /// elem must be a Path holding a PathGeometry with at least one figure, or the constructor
        /// throws. Element is set before Locations, so that first UpdatePathData sees no projected
        /// points and only clears the data.
        /// </summary>
        public MapTourPath(UIElement elem)
            : base(new Path())
        {
            Element = elem;
            Locations = new LocationCollection();
            PathFigure figures = (((Path)elem).Data as PathGeometry).Figures[0];
            Locations.Add(new Location(figures.StartPoint.Y, figures.StartPoint.X));
            // A start point followed by a LineSegment and a BezierSegment gives 1 + 1 + 3 = 5
            // locations.
            for (int i = 0; i < figures.Segments.Count; i++)
            {
                if (figures.Segments[i] is LineSegment)
                {
                    var segment = figures.Segments[i] as LineSegment;
                    Locations.Add(new Location(segment.Point.Y, segment.Point.X));
                }
                else if (figures.Segments[i] is QuadraticBezierSegment)
                {
                    var segment = figures.Segments[i] as QuadraticBezierSegment;
                    Locations.Add(new Location(segment.Point1.Y, segment.Point1.X));
                    Locations.Add(new Location(segment.Point2.Y, segment.Point2.X));
                }
                else if (figures.Segments[i] is BezierSegment)
                {
                    var segment = figures.Segments[i] as BezierSegment;
                    Locations.Add(new Location(segment.Point1.Y, segment.Point1.X));
                    Locations.Add(new Location(segment.Point2.Y, segment.Point2.X));
                    Locations.Add(new Location(segment.Point3.Y, segment.Point3.X));
                }else if (figures.Segments[i] is PolyLineSegment)
                {
                    var segments = (figures.Segments[i] as PolyLineSegment).Points;
                    foreach (var item in segments)
                    {
                        Locations.Add(new Location(item.Y, item.X));
                    }
                }
            }
        }

        #region Public Properties

        /// <summary>
        /// Gets and sets the custom UIElement for this shape.
        /// </summary>
        public UIElement Element
        {
            get 
            {
                return element; 
            }
            set 
            { 
                element = value;
                UpdatePathData();
            }
        }

        /// <summary>
        /// Gets and sets the projected points for this shape.
        /// </summary>
        protected override PointCollection ProjectedPoints
        {
            get { return _projectedPoints; }
            set 
            { 
                _projectedPoints = value; 
                UpdatePathData(); 
            }
        }
        #endregion

        #region Private Methods

        /// <summary>
        /// Updates path data.
        /// </summary>
        private void UpdatePathData()
        {
            // With nothing projected the shape draws nothing.
            if (_projectedPoints == null || _projectedPoints.Count == 0)
            {
                (EncapsulatedShape as Path).Data = null;
                return;
            }

            (EncapsulatedShape as Path).Data = (element as Path).Data;
            // Data is the element's own PathGeometry, so the writes below also change the source
            // Path; the constructor reads its locations before any projection has happened.
            var path = (EncapsulatedShape as Path).Data as PathGeometry;
            var figures = path.Figures[0];
            figures.StartPoint = _projectedPoints[0];
            // i is the segment index and p the next projected point, taken in the order the
            // constructor added the locations.
            var p = 1;
            // The projected points must match the constructor's count. If the figure gained points
            // since then, the index runs past the end and throws.
            for (int i = 0; i < figures.Segments.Count; i++)
            {
                if (figures.Segments[i] is LineSegment)
                {
                    var seg = figures.Segments[i] as LineSegment;
                    seg.Point = _projectedPoints[p++];
                }
                else if (figures.Segments[i] is QuadraticBezierSegment)
                {
                    var seg = figures.Segments[i] as QuadraticBezierSegment;
                    seg.Point1 = _projectedPoints[p++];
                    seg.Point2 = _projectedPoints[p++];
                }
                else if (figures.Segments[i] is BezierSegment)
                {
                    var seg = figures.Segments[i] as BezierSegment;
                    seg.Point1 = _projectedPoints[p++];
                    seg.Point2 = _projectedPoints[p++];
                    seg.Point3 = _projectedPoints[p++];
                }else if (figures.Segments[i] is PolyLineSegment)
                {
                    var seg = figures.Segments[i] as PolyLineSegment;
                    for (int it = 0; it < seg.Points.Count; it++)
                    {
                        seg.Points[it] = _projectedPoints[p++];
                    }
                }
            }

            // Stroke settings are copied from the element on each update, Fill is not copied, and
            // hit testing is off so the shape takes no mouse input.
            IsHitTestVisible = false;
            Stroke = (element as Path).Stroke;
            StrokeThickness = (element as Path).StrokeThickness;
            UseLayoutRounding = (element as Path).UseLayoutRounding;
        }
        #endregion

    }
}
