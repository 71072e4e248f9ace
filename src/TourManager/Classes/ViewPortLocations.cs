/*
 * Pairs a viewport point with its map location and keeps the two in step, each setter recomputing
 * the other through MapHelper. The extensions convert between Location and Point with X as
 * longitude and Y as latitude.
 */
using System.Windows;
using Microsoft.Maps.MapControl.WPF;

namespace TALVEVO.TourManager.Classes
{
    public class ViewPortLocation
    {
        private Location location;
        private Point viewPort;

        public ViewPortLocation()
        { }

        /// <summary>
        /// ViewPort is set first, then Location from the given map control. That setter recomputes
        /// the viewport point through MapHelper, so ViewPort ends up as the round trip of point.
        /// </summary>
        public ViewPortLocation(Point point, Map mapControl)
        {
            ViewPort = point;
            Location =  mapControl.ViewportPointToLocation(point);
        }

        public Point ViewPort
        {
            get { return viewPort; }
            set
            {
                location = MapHelper.ViewportPointToLocation(value);
                viewPort = value;
            }
        }

        public Location Location
        {
            get { return location; }
            set
            {
                viewPort = MapHelper.LocationToViewportPoint(value);
                location = value;
            }
        }
    }

    public static class ViewPortLocationExt
    {
        public static Point ConvertToPoint(this Location location)
        {
            return new Point { X = location.Longitude, Y = location.Latitude };
        }

        public static Location ConvertToLocation(this Point point)
        {
            return new Location { Longitude = point.X, Latitude = point.Y };
        }
    }
}
