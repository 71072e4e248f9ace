/*
 * A map shape drawn with a Rectangle that only stores the projected points it is given. Reading or
 * writing those points also reads the shared map control's BoundingRectangle and discards the
 * value.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using Microsoft.Maps.MapControl.WPF;

namespace TALVEVO.TourManager.Classes.MapShapes
{
    public class MapOverlay : MapShapeBase
    {
        private PointCollection _projectedPoints = new PointCollection();

        public MapOverlay()
            : base(new Rectangle())
        {
        }

        protected override PointCollection ProjectedPoints
        {
            get
            {
                UpdateOverlay();
                return _projectedPoints;
            }
            set
            {
                _projectedPoints = value;
                UpdateOverlay();
            }
        }

        private void UpdateOverlay()
        {
            _ = MapHelper.MapControl.BoundingRectangle;
        }
    }
}
