/*
 * Holds a list of WPF points together with two indices into it, a first and a last point.
 */
using System.Collections.Generic;
using System.Windows;

namespace TALVEVO.TourManager.Classes.Geometry
{
    internal class DouglasPeuckerReductionParams
    {
        public List<Point> Points { get; set; }
        public int FirstPoint { get; set; }
        public int LastPoint { get; set; }
    }
}
