/*
 * Pairs a tour name with a list of map locations and holds data only.
 */
using System.Collections.Generic;
using Database;
using Microsoft.Maps.MapControl.WPF;

namespace TALVEVO.TourManager.Classes
{
    public class TourLocations
    {
        public string Tourname { get; set; }
        public List<Location> Locations { get; set; }
    }
}
