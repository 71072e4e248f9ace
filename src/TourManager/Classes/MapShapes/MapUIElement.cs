/*
 * Mirrors a Path drawn in geographic coordinates, X as longitude and Y as latitude, as a map
 * shape, reading only the first figure's start point and its LineSegments. UpdatePathData writes
 * the projected points back into those same places and skips every other segment kind, just as the
 * constructor does, so the two counts line up. The encapsulated Path shares the element's
 * PathGeometry, so projection overwrites the element's own coordinates.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Maps.MapControl.WPF;

namespace TALVEVO.TourManager.Classes.MapShapes
{
    internal class MapUIElement : MapShapeBase
    {
        private PointCollection _projectedPoints = new PointCollection();
        private UIElement element;

        /// <summary>
        /// elem must be a Path with a PathGeometry of at least one figure, or the constructor
        /// throws.
        /// </summary>
        public MapUIElement(UIElement elem)
            : base(new Path())
        {
            Element = elem;
            Locations = new LocationCollection();
            var figures = (((Path) elem).Data as PathGeometry).Figures[0];
            Locations.Add(new Location(figures.StartPoint.Y, figures.StartPoint.X));
            // A start point, a LineSegment, an ArcSegment and another LineSegment give 3
            // locations; the arc's point is never projected and keeps its geographic value.
            for (var i = 0; i < figures.Segments.Count; i++)
                if (figures.Segments[i] is LineSegment)
                {
                    var segment = figures.Segments[i] as LineSegment;
                    Locations.Add(new Location(segment.Point.Y, segment.Point.X));
                }
        }

        #region Public Properties

        /// <summary>
        /// Gets and sets the custom UIElement for this shape.
        /// </summary>
        public UIElement Element
        {
            get { return element; }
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
            // With nothing projected the shape is cleared.
            if (_projectedPoints == null || _projectedPoints.Count == 0)
            {
                (EncapsulatedShape as Path).Data = null;
                return;
            }

            (EncapsulatedShape as Path).Data = (element as Path).Data;
            var path = (EncapsulatedShape as Path).Data as PathGeometry;
            var figures = path.Figures[0];
            figures.StartPoint = _projectedPoints[0];
            // Only LineSegments have a location, so each takes the next projected point in turn.
            var p = 1;
            for (var i = 0; i < figures.Segments.Count; i++)
                if (figures.Segments[i] is LineSegment)
                {
                    var seg = figures.Segments[i] as LineSegment;
                    seg.Point = _projectedPoints[p++];
                }

            // Stroke settings are recopied from the element on every update.
            IsHitTestVisible = false;
            Stroke = (element as Path).Stroke;
            StrokeThickness = (element as Path).StrokeThickness;
            UseLayoutRounding = (element as Path).UseLayoutRounding;
        }

        #endregion
    }
}
