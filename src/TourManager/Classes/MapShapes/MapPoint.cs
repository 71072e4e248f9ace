/*
 * Turns a Path whose geometry is a rectangle or an ellipse into a map shape pinned to one
 * geographic location. The constructor reads the geometry's X as longitude and Y as latitude into
 * Locations. Each time projected points are set, UpdatePathData moves that same geometry object to
 * the first projected point and copies the source Path's stroke, fill, thickness and rounding.
 * Because the geometry is shared and overwritten, the source element holds screen coordinates
 * after the first projection.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Maps.MapControl.WPF;

namespace TALVEVO.TourManager.Classes.MapShapes
{
    public class MapPoint : MapShapeBase
    {
        private PointCollection _projectedPoints = new PointCollection();
        private UIElement element;

        /// <summary>
        /// The element must be a Path, or the casts throw. Setting Element runs UpdatePathData
        /// while no points are projected, which only clears the shape's data. Any geometry other
        /// than the two handled kinds leaves Locations unset.
        /// </summary>
        public MapPoint(UIElement element)
            : base(new Path())
        {
            Element = element;
            if (((Path) Element).Data is RectangleGeometry)
            {
                // For a rectangle the top-left corner becomes the location, while UpdatePathData
                // later centers the rectangle on the projected point.
                double lon = ((RectangleGeometry) ((Path) Element).Data).Rect.X;
                double lat = ((RectangleGeometry) ((Path) Element).Data).Rect.Y;
                Locations = new LocationCollection();
                Locations.Add(new Location(lat, lon));
            }
            else if (((Path) Element).Data is EllipseGeometry)
            {
                var lon = ((EllipseGeometry) ((Path) Element).Data).Center.X;
                var lat = ((EllipseGeometry) ((Path) Element).Data).Center.Y;
                Locations = new LocationCollection();
                Locations.Add(new Location(lat, lon));
            }
        }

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

        /// <summary>
        /// Updates path data.
        /// </summary>
        private void UpdatePathData()
        {
            var path = (Path) EncapsulatedShape;
            // With nothing projected the shape draws nothing.
            if (_projectedPoints == null || _projectedPoints.Count == 0)
            {
                path.Data = null;
                return;
            }

            if (path != null)
            {
                if (((Path) Element).Data is RectangleGeometry)
                {
                    var rectangle = ((Path) Element).Data as RectangleGeometry;
                    // Centering keeps the size: a 10 by 10 rectangle projected to (100, 50)
                    // becomes Rect(95, 45, 10, 10).
                    rectangle.Rect = new Rect(_projectedPoints[0].X - rectangle.Rect.Width / 2,
                        _projectedPoints[0].Y - rectangle.Rect.Height / 2, rectangle.Rect.Width, rectangle.Rect.Height);
                    path.Data = rectangle;
                }
                else if (((Path) Element).Data is EllipseGeometry)
                {
                    var ellipse = ((Path) Element).Data as EllipseGeometry;
                    ellipse.Center = new Point(_projectedPoints[0].X, _projectedPoints[0].Y);
                    path.Data = ellipse;
                }
            }

            // Hit testing is turned off, so the marker takes no mouse input.
            IsHitTestVisible = false;
            Stroke = ((Path) element).Stroke;
            Fill = ((Path) element).Fill;
            StrokeThickness = ((Path) element).StrokeThickness;
            UseLayoutRounding = ((Path) element).UseLayoutRounding;
        }
    }
}
