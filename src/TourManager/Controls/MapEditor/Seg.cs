using System.Collections.Generic;
using System.Windows;
using System.Windows.Shapes;
using TourEditor = TALVEVO.TourManagerV3.TourEditor;

namespace TALVEVO.TourManager.Controls.MapEditor
{
    /// <summary>
    /// The segment base of the map-editor library: the tour editor's Segment, drawn in this
    /// library's display modes (which match the tour editor's member for member).
    /// </summary>
    public abstract class Seg : TourEditor.Segments.Segment
    {
        public abstract IEnumerable<UIElement> GenerateAdorners(DisplayModes selection);

        public override IEnumerable<UIElement> GenerateAdorners(TourEditor.Enums.DisplayModes selection)
        {
            return GenerateAdorners((DisplayModes)selection);
        }

        public virtual UIElement GenerateLine(DisplayModes style, string customColor, int strokeWidth)
        {
            var path = new Path { Data = GenerateGeometry() };
            ShapeGenerator.ApplyStyle(path, style, customColor, strokeWidth);
            return path;
        }
    }

    /// <summary>
    /// A straight piece: the cubic Bezier whose control points lie on the line at a third and
    /// two thirds, written to markup as a line.
    /// </summary>
    public class LineSeg : CBezierSeg
    {
        public LineSeg(Point start, Point end)
            : base(start, start + (end - start) / 3, start + (end - start) * 2 / 3, end)
        {
        }

        public override string ToMarkup(double scaleX = 1, double scaleY = 1, double shiftX = 0, double shiftY = 0)
        {
            return "L " + FormatPoint(scaleX, scaleY, EndPoint, shiftX, shiftY);
        }
    }

    /// <summary>
    /// A quadratic Bezier piece, held as the cubic that draws the same curve.
    /// </summary>
    public class QBezierSeg : CBezierSeg
    {
        public QBezierSeg(Point start, Point control, Point end)
            : base(start, start + (control - start) * 2 / 3, end + (control - end) * 2 / 3, end)
        {
        }
    }
}
