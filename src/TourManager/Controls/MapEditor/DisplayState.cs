/*
 * Holds the geometries, segments and corner markers of one view and turns them into WPF elements
 * in a fixed order.
 */
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace TALVEVO.TourManager.Controls.MapEditor
{
    public class DisplayState
    {
        public List<Marker> Corners = new List<Marker>();
        public List<Geometry> Geometries = new List<Geometry>();
        public List<SegLine> Segments = new List<SegLine>();

        /// <summary>
        /// Builds a path per geometry, a line per segment in its mode with the given color and
        /// stroke width, a marker per corner, then each segment's adorners; a panel filled in list
        /// order draws adorners above markers.
        /// </summary>
        public IEnumerable<UIElement> Generate(string customColor, int strokeWidth)
        {
            List<UIElement> result = new List<UIElement>();
            foreach (Geometry geo in this.Geometries)
                result.Add(ShapeGenerator.GeneratePath(geo));
            foreach (SegLine s in this.Segments)
                result.Add(s.Segment.GenerateLine(s.Mode, customColor, strokeWidth));
            foreach (Marker m in this.Corners)
                result.Add(ShapeGenerator.GenerateMarker(m.Position, m.Style, m.Mode));
            foreach (SegLine s in this.Segments)
                result.AddRange(s.Segment.GenerateAdorners(s.Mode));
            return result;
        }
        
    }
}
