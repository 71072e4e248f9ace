/*
 * Turns a WPF Path whose geometry is a rectangle or an ellipse into a map shape pinned to one
 * geographic location. The constructor reads that geometry's position as the location, taking Y as
 * latitude and X as longitude because Location takes latitude first. Each time the map control
 * sets ProjectedPoints, UpdatePathData recentres the source geometry on the first projected point
 * and hands it to the wrapped path. It also copies the source's stroke, fill, thickness and layout
 * rounding. The source element must be a Path, or the casts throw.
 */
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Maps.MapControl.WPF;
using Location = Microsoft.Maps.MapControl.WPF.Location;

namespace TALVEVO.TourManagerV3.TourEditor.MapShapes
{
    public class MapPoint : MapShapeBase
    {
        private System.Windows.UIElement _element;
        private PointCollection _projectedPoints = new PointCollection();

        public MapPoint(System.Windows.UIElement element)
            : base(new Path())
        {
            // Runs UpdatePathData while nothing is projected yet, so here it only clears the
            // wrapped path's data.
            Element = element;
            Path pathHelper = (Path)element;
            // For a rectangle the stored location is the Rect's X and Y corner; for an ellipse it
            // is the centre. Any other geometry leaves Locations unset.
            if (pathHelper.Data is RectangleGeometry)
            {
                double offsetX = ((RectangleGeometry)pathHelper.Data).Rect.X;
                double offsetY = ((RectangleGeometry)pathHelper.Data).Rect.Y;

                Locations = new LocationCollection();
                Locations.Add(new Location(offsetY, offsetX));
            }
            else if (pathHelper.Data is EllipseGeometry)
            {
                double offsetX = ((EllipseGeometry)pathHelper.Data).Center.X;
                double offsetY = ((EllipseGeometry)pathHelper.Data).Center.Y;

                Locations = new LocationCollection();
                Locations.Add(new Location(offsetY, offsetX));
            }
        }

        public System.Windows.UIElement Element
        {
            get { return _element; }
            set
            {
                _element = value;
                UpdatePathData();
            }
        }

        /// <summary>
        /// Every assignment redraws through UpdatePathData; the map control assigns it after
        /// projecting Locations.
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
            Path EncapsulatedPath = (Path)EncapsulatedShape;

            // Returns before the style copying below, so an unprojected point keeps whatever
            // styling it had.
            if (_projectedPoints == null || _projectedPoints.Count == 0)
            {
                EncapsulatedPath.Data = null;
                return;
            }

            if (EncapsulatedPath != null)
            {
                Path elementHelper = (Path)Element;

                if (elementHelper.Data is RectangleGeometry)
                {
                    RectangleGeometry rectangleGeometry = elementHelper.Data as RectangleGeometry;

                    // Keeps the size and centres the rectangle on the projected point. Example: a
                    // 10 × 6 rectangle projected to (100, 50) becomes Rect(95, 47, 10, 6). The
                    // source element's own geometry object is changed and then shared with the
                    // wrapped path.
                    rectangleGeometry.Rect = new System.Windows.Rect(_projectedPoints[0].X - rectangleGeometry.Rect.Width / 2, _projectedPoints[0].Y - rectangleGeometry.Rect.Height / 2, rectangleGeometry.Rect.Width, rectangleGeometry.Rect.Height);
                    EncapsulatedPath.Data = rectangleGeometry;

                }
                else if (elementHelper.Data is EllipseGeometry)
                {
                    EllipseGeometry ellipseGeometry = elementHelper.Data as EllipseGeometry;


                    // Only the centre moves; the radii are kept.
                    ellipseGeometry.Center = new System.Windows.Point(_projectedPoints[0].X, _projectedPoints[0].Y);
                    EncapsulatedPath.Data = ellipseGeometry;
                }
            }



            // Excluded from hit testing, so this shape takes no mouse input. Styling is copied
            // again on every redraw, so changes to the source element show up after the next
            // projection.
            IsHitTestVisible = false;
            Stroke = ((Path)_element).Stroke;
            Fill = ((Path)_element).Fill;
            StrokeThickness = ((Path)_element).StrokeThickness;
            UseLayoutRounding = ((Path)_element).UseLayoutRounding;
        }
    }
}
