using System.Windows;
using Microsoft.Maps.MapControl.WPF;

namespace TALVEVO.TourManagerV3.TourEditor.Helper
{
    /// <summary>
    /// The map-editor library's ViewPortLocation under the name the tour editor uses: a map
    /// location with its viewport point.
    /// </summary>
    public class ViewPortLocation : TALVEVO.TourManager.Classes.ViewPortLocation
    {
        public ViewPortLocation()
        {
        }

        public ViewPortLocation(Point point, Map map)
            : base(point, map)
        {
        }
    }
}
