/*
 * Holds what the editor draws for one frame: background geometries, segment lines with their
 * display modes, and corner markers. Generate turns these into WPF elements, while state handlers
 * set the modes of its entries.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using TALVEVO.TourManagerV3.TourEditor.Helper;
using Polygon = System.Windows.Shapes.Polygon;

namespace TALVEVO.TourManagerV3.TourEditor.StateHandler
{
    public class DisplayState
    {
        public List<SegLine> Segments = new List<SegLine>();
        public List<Marker> Corners = new List<Marker>();
        public List<Geometry> Geometries = new List<Geometry>();

        /// <summary>
        /// Output order is geometries, lines, markers, then each segment's adorners. Added to a
        /// panel in this order, later elements draw over earlier ones, so adorners end up on top.
        /// customColor and strokeWidth reach only the segment lines.
        /// </summary>
        public IEnumerable<UIElement> Generate(string customColor, int strokeWidth)
        {
            var ret = new List<UIElement>();
            foreach (var geom in Geometries)
            {
                ret.Add(ShapeGenerator.GeneratePath(geom));
            }

            foreach (var segline in Segments)
            {
                ret.Add(segline.Segment.GenerateLine(segline.Mode, customColor, strokeWidth));
            }

            foreach (var marker in Corners)
            {
                ret.Add(ShapeGenerator.GenerateMarker(marker.Position, marker.Style, marker.Mode));
            }

            foreach (var segline in Segments)
            {
                ret.AddRange(segline.Segment.GenerateAdorners( segline.Mode));
            }

            return ret;
        }
    }
}
