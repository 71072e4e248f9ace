/*
 * Builds and restyles WPF Path shapes for the map editor: vertex markers, plain lines and filled
 * geometry. GenerateMarker chooses a geometry from MarkerStyles and a brush set from DisplayModes.
 * The ApplyStyle overloads restyle an existing Path in place when its display mode changes. Every
 * call creates new brushes, so shapes never share brush instances. The class keeps no state.
 */
using TALVEVO.TourManager.Classes;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using System.Windows.Media;
using System.Windows.Controls.Primitives;

namespace TALVEVO.TourManager.Controls.MapEditor
{
    /// <summary>
    /// Adding macros to the helper function
    /// </summary>
    public static class ShapeGenerator
    {
        /// <summary>
        /// Generating Markers
        /// </summary>
        /// <param name="Center">Center of marker</param>
        /// <param name="Style">Marker Size</param>
        /// <param name="Mode">Marker Modes</param>
        /// <returns></returns>
        #region Markers
        public static UIElement GenerateMarker(Point Center, MarkerStyles Style, DisplayModes Mode)
        {
            // A style without a case falls through to default, which returns null. Within each
            // style, a mode without a case leaves both brushes unset, so the marker paints
            // nothing.
            switch (Style)
            {
                case MarkerStyles.Square:
                    Path path = new Path();

                    // The rectangle spans from Center to Center + (6,6), so Center is its top-left
                    // corner. The circle styles below are centred on Center instead.
                    Rect r = new Rect(new Point(Center.X, Center.Y), new Point(Center.X + 6, Center.Y + 6));
                    path.Data = new RectangleGeometry() { Rect = r };
                    // UseLayoutRounding makes WPF round layout positions and sizes to whole
                    // pixels, which keeps small markers sharp.
                    path.StrokeThickness = 1.5;
                    path.UseLayoutRounding = true;
                    switch (Mode)
                    {
                        case DisplayModes.Normal:
                            path.StrokeThickness = 1.5;
                            path.Stroke = new SolidColorBrush(Colors.Black);
                            break;
                        // Only Fill is set here, and Stroke stays null, so the larger thickness
                        // draws no outline.
                        case DisplayModes.Hover:
                            path.Fill = new SolidColorBrush(Colors.Black);
                            path.StrokeThickness = 2.5;
                            break;
                        case DisplayModes.Selected:
                            path.Fill = new SolidColorBrush(Colors.Blue);
                            break;
                        case DisplayModes.Changing:
                            path.Fill = new SolidColorBrush(Colors.Purple);
                            break;
                    }

                    return path;
                case MarkerStyles.Circle:
                    Path circle = new Path();
                    EllipseGeometry ellipse = new EllipseGeometry();
                    ellipse.Center = Center;
                    // Plain circles have radius 2. SmallCircle uses 1.5 and BigCircle uses 4. The
                    // same-colour fills per mode recur across the three sizes.
                    ellipse.RadiusX = 2;
                    ellipse.RadiusY = 2;

                    circle.Data = ellipse;
                    circle.StrokeThickness = 1;
                    circle.UseLayoutRounding = true;
                    switch (Mode)
                    {
                        case DisplayModes.Normal:
                            circle.Stroke = new SolidColorBrush(Colors.Black);
                            break;
                        case DisplayModes.Hover:
                            circle.Fill = new SolidColorBrush(Colors.Black);
                            break;
                        case DisplayModes.Selected:
                            circle.Fill = new SolidColorBrush(Colors.Blue);
                            break;
                        case DisplayModes.Changing:
                            circle.Fill = new SolidColorBrush(Colors.Purple);
                            break;
                        // Current is handled only by Circle and BigCircle, and it fills them red.
                        case DisplayModes.Current:
                            circle.Fill = new SolidColorBrush(Colors.Red);
                            break;
                    }

                    return circle;
                case MarkerStyles.SmallCircle:
                    Path smallcircle = new Path();
                    EllipseGeometry smallellipse = new EllipseGeometry();
                    smallellipse.Center = Center;
                    smallellipse.RadiusX = 1.5;
                    smallellipse.RadiusY = 1.5;

                    smallcircle.Data = smallellipse;
                    smallcircle.StrokeThickness = 1;
                    smallcircle.UseLayoutRounding = true;
                    switch (Mode)
                    {
                        case DisplayModes.Normal:
                            smallcircle.Stroke = new SolidColorBrush(Colors.Black);
                            break;
                        case DisplayModes.Hover:
                            smallcircle.Fill = new SolidColorBrush(Colors.Black);
                            break;
                        case DisplayModes.Selected:
                            smallcircle.Fill = new SolidColorBrush(Colors.Blue);
                            break;
                        case DisplayModes.Changing:
                            smallcircle.Fill = new SolidColorBrush(Colors.Purple);
                            break;
                    }

                    return smallcircle;
                case MarkerStyles.BigCircle:
                    Path bigcircle = new Path();
                    EllipseGeometry bigellipse = new EllipseGeometry();
                    bigellipse.Center = Center;
                    bigellipse.RadiusX = 4;
                    bigellipse.RadiusY = 4;

                    bigcircle.Data = bigellipse;
                    bigcircle.StrokeThickness = 1;
                    bigcircle.UseLayoutRounding = true;
                    switch (Mode)
                    {
                        case DisplayModes.Normal:
                            bigcircle.Stroke = new SolidColorBrush(Colors.Black);
                            break;
                        case DisplayModes.Hover:
                            bigcircle.Fill = new SolidColorBrush(Colors.Black);
                            // The alpha of 127 makes this outline a half-transparent white ring
                            // around the filled big marker.
                            bigcircle.Stroke = new SolidColorBrush(Color.FromArgb(127, 255, 255, 255));
                            break;
                        case DisplayModes.Selected:
                            bigcircle.Fill = new SolidColorBrush(Colors.Blue);
                            bigcircle.Stroke = new SolidColorBrush(Color.FromArgb(127, 255, 255, 255));
                            break;
                        case DisplayModes.Changing:
                            bigcircle.Fill = new SolidColorBrush(Colors.Purple);
                            break;
                        // For the current marker, the ring is half-transparent black rather than
                        // white.
                        case DisplayModes.Current:
                            bigcircle.Fill = new SolidColorBrush(Colors.Red);
                            bigcircle.Stroke = new SolidColorBrush(Color.FromArgb(127, 0, 0, 0));
                            break;
                    }

                    return bigcircle;

                // Callers must handle null here, because no default shape is produced.
                default:
                    return null;
            }
        }
        #endregion

        /// <summary>
        /// Line Shape for Map
        /// </summary>
        /// <param name="StartPoint">Begining Point</param>
        /// <param name="EndPoint">Ending Point</param>
        /// <returns>Path shape</returns>
        public static Path GenerateLine(Point StartPoint, Point EndPoint)
        {
            // The line is purple and 0.5 wide with no fill, independent of any DisplayModes value.
            return new Path
            {
                Data = new LineGeometry
                {
                    StartPoint = StartPoint,
                    EndPoint = EndPoint,
                },
                Stroke = new SolidColorBrush(Colors.Purple),
                StrokeThickness = 0.5,
            };
        }

        /// <summary>
        /// Applying style to a shape based on macros
        /// </summary>
        /// <param name="P">Shape</param>
        /// <param name="Style">Display Mode</param>
        public static void ApplyStyle(Path P, DisplayModes Style)
        {
            // Changes only Stroke and StrokeThickness, and Fill is kept. Modes without a case,
            // such as Current, leave P untouched.
            switch (Style)
            {
                case DisplayModes.Normal:
                    P.Stroke = new SolidColorBrush(Colors.Black);
                    P.StrokeThickness = 0.5;
                    break;
                case DisplayModes.Selected:
                    P.Stroke = new SolidColorBrush(Colors.Blue);
                    P.StrokeThickness = 1;
                    break;
                case DisplayModes.Hover:
                    P.Stroke = new SolidColorBrush(Colors.Black);
                    P.StrokeThickness = 1;
                    break;
                case DisplayModes.Changing:
                    P.Stroke = new SolidColorBrush(Colors.Purple);
                    P.StrokeThickness = 0.5;
                    break;
            }
        }

        /// <summary>
        /// Same mapping as the overload above, except that Normal uses customColor and every
        /// thickness derives from strokeWidth. Selected and Hover draw one unit thicker.
        /// </summary>
        public static void ApplyStyle(Path P, DisplayModes Style, string customColor, int strokeWidth)
        {
            switch (Style)
            {
                case DisplayModes.Normal:
                    // customColor is read only in Normal mode. It must hold at least three
                    // comma-separated decimal byte values, e.g. "255,128,0" gives
                    // Color.FromRgb(255,128,0). Fewer parts throw IndexOutOfRangeException, and
                    // non-numeric or out-of-range parts make byte.Parse throw.
                    var rgbColor = customColor.Split(',');
                    SolidColorBrush strokeColor = new SolidColorBrush();
                    strokeColor.Color = Color.FromRgb(byte.Parse(rgbColor[0]), byte.Parse(rgbColor[1]), byte.Parse(rgbColor[2]));
                    P.Stroke = strokeColor;
                    P.StrokeThickness = strokeWidth;
                    break;
                case DisplayModes.Selected:
                    P.Stroke = new SolidColorBrush(Colors.Blue);
                    P.StrokeThickness = strokeWidth+1;
                    break;
                case DisplayModes.Hover:
                    P.Stroke = new SolidColorBrush(Colors.Black);
                    P.StrokeThickness = strokeWidth+1;
                    break;
                case DisplayModes.Changing:
                    P.Stroke = new SolidColorBrush(Colors.Purple);
                    P.StrokeThickness = strokeWidth;
                    break;
            }
        }

        /// <summary>
        /// Polygon shape for Map
        /// </summary>
        /// <param name="G">Geometry of the shape</param>
        /// <returns>Polygon shape</returns>
        public static Path GeneratePath(Geometry G)
        {
            // The fill is black at alpha 50 and no Stroke is set, so only a faint fill shows until
            // an ApplyStyle overload gives the path an outline.
            return new Path
            {
                Data = G,
                Fill = new SolidColorBrush(Color.FromArgb(50, 00, 00, 00))
            };
        }

    }
}
