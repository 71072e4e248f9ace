// Stand-in for the Bing Maps WPF control's location types (no registry serves the control).
using System;
using System.Collections.ObjectModel;

namespace Microsoft.Maps.MapControl.WPF
{
    public class Location
    {
        public Location()
        {
        }

        public Location(double latitude, double longitude)
        {
            Latitude = latitude;
            Longitude = longitude;
        }

        public Location(double latitude, double longitude, double altitude)
            : this(latitude, longitude)
        {
            Altitude = altitude;
        }

        public double Latitude { get; set; }

        public double Longitude { get; set; }

        public double Altitude { get; set; }
    }

    public class LocationCollection : ObservableCollection<Location>
    {
    }

    /// <summary>
    /// The area between two corners, whichever two opposite corners are given.
    /// </summary>
    public class LocationRect
    {
        public LocationRect(Location corner1, Location corner2)
        {
            North = Math.Max(corner1.Latitude, corner2.Latitude);
            South = Math.Min(corner1.Latitude, corner2.Latitude);
            West = Math.Min(corner1.Longitude, corner2.Longitude);
            East = Math.Max(corner1.Longitude, corner2.Longitude);
        }

        public double North { get; }

        public double South { get; }

        public double West { get; }

        public double East { get; }
    }

    /// <summary>
    /// The point of an element that is placed on its location, as fractions of its width and
    /// height.
    /// </summary>
    public struct PositionOrigin
    {
        public PositionOrigin(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; }

        public double Y { get; }

        public static readonly PositionOrigin BottomCenter = new PositionOrigin(0.5, 1);
    }
}
