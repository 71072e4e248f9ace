/*
 * Holds two map locations as the top-left and bottom-right corners of a box.
 */
using Microsoft.Maps.MapControl.WPF;

namespace TALVEVO.TourManagerV3.TourEditor.Helper
{
    public class BoundingBox
    {
        public Location TopLeft { get; set; }
        public Location BottomRight { get; set; }
    }
}
