/*
 * Lets tour-editor code draw markers, lines and paths by passing each call on to the map-editor
 * library and casting its enums to the library's enums.
 */
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;
using TALVEVO.TourManagerV3.TourEditor.Enums;
using Library = TALVEVO.TourManager.Controls.MapEditor;

namespace TALVEVO.TourManagerV3.TourEditor.Helper
{
    /// <summary>
    /// The map-editor library's ShapeGenerator for the tour editor's display and marker modes,
    /// which match the library's member for member.
    /// </summary>
    public static class ShapeGenerator
    {
        public static UIElement GenerateMarker(Point center, MarkerStyles style, DisplayModes mode)
        {
            // Enum casts go by underlying number, not by name, so a member added out of step in
            // either enum would pick a different marker style or mode.
            return Library.ShapeGenerator.GenerateMarker(center, (Library.MarkerStyles)style, (Library.DisplayModes)mode);
        }

        public static UIElement GenerateLine(Point startPoint, Point endPoint)
        {
            // Lines and paths take no enums, so they pass through unchanged.
            return Library.ShapeGenerator.GenerateLine(startPoint, endPoint);
        }

        public static void ApplyStyle(Path path, DisplayModes mode, string customColor, int strokeWidth)
        {
            Library.ShapeGenerator.ApplyStyle(path, (Library.DisplayModes)mode, customColor, strokeWidth);
        }

        public static UIElement GeneratePath(Geometry geometry)
        {
            return Library.ShapeGenerator.GeneratePath(geometry);
        }
    }
}
