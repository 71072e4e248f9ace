/*
 * Abstract base for the pieces of an editable tour path. Subclasses supply endpoints, end angles,
 * WPF geometry, markup, hit distance and drag handling. The base builds geometry, styling, number
 * formatting and reversal on top of them. FinalizeChanges is the single refresh point: it rebuilds
 * the cached flattening and then the angles, and Reverse ends with it.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using TALVEVO.TourManagerV3.TourEditor.Enums;
using TALVEVO.TourManagerV3.TourEditor.Helper;

namespace TALVEVO.TourManagerV3.TourEditor.Segments
{
    public abstract class Segment
    {
        #region Properties

        public abstract Point EndPoint { get; set; }
        public abstract Point StartPoint { get; set; }
        public abstract double StartAngle { get; protected set; }
        public abstract double EndAngle { get; protected set; }

        /// <summary>
        /// Links for a doubly linked chain of segments; no code in these classes sets or reads
        /// them.
        /// </summary>
        public Segment PreviousSegment { get; set; }
        public Segment NextSegment { get; set; }

        #endregion

        #region Methods

        public abstract PathSegment GenerateSegment();
        public abstract IEnumerable<UIElement> GenerateAdorners(DisplayModes selection);
        public abstract double GetDistance(Point to);
        public abstract IEnumerable<Point> GetFlattenedPoints();
        public abstract IEnumerable<Point> GetExtremePoints();
        public abstract void Translate(double x, double y);
        public abstract void Rotate(ref Point origin, double angle);
        public abstract void Scale(double scale);
        public abstract DraggableObject GetDraggable(Point at);
        public abstract void MoveDraggable(DraggableObject obj, Point to, ModifierKeys modifiers);

        /// <summary>
        /// Subtracts the shift first, then multiplies by scaleX or scaleY, so callers can fit
        /// coordinates into another frame.
        /// </summary>
        public abstract string ToMarkup(double scaleX = 1, double scaleY = 1, double shiftX = 0, double shiftY = 0);

        /// <summary>
        /// Samples are rebuilt before the angles. Both hooks do nothing by default, so each
        /// subclass refreshes only what it overrides.
        /// </summary>
        public virtual void FinalizeChanges()
        {
            CalculateFlattenedPoints();
            RecalculateAngles();
        }

        protected virtual void CalculateFlattenedPoints()
        {
        }

        protected virtual void RecalculateAngles()
        {
        }

        /// <summary>
        /// Wraps this single segment in its own Path so it can be drawn and styled apart from the
        /// rest of the tour.
        /// </summary>
        public virtual UIElement GenerateLine(DisplayModes style, string customColor, int strokeWidth)
        {
            PathGeometry geo = GenerateGeometry();
            Path linepath = new Path {Data = geo};
            ShapeGenerator.ApplyStyle(linepath, style, customColor, strokeWidth);

            return linepath;
        }

        public PathGeometry GenerateGeometry()
        {
            // A PathSegment carries only the points after its start, so the figure has to supply
            // StartPoint.
            PathFigure figure = new PathFigure { StartPoint = StartPoint };
            figure.Segments.Add(GenerateSegment());

            PathGeometry geometry = new PathGeometry { Figures = { figure } };

            return geometry;
        }

        /// <summary>
        /// Forwards with the same scale for both axes.
        /// </summary>
        public virtual string ToMarkup(double scale = 1, double shiftX = 0, double shiftY = 0)
        {
            return ToMarkup(scale, scale, shiftX, shiftY);
        }

        public static string FormatDouble(double scale, double value)
        {
            // The number decimal separator of the current culture is swapped for ".", so
            // exported text uses a dot whatever the locale. Example: 2.5 × 1 under a culture with
            // a comma separator gives "2.5".
            return (value * scale).ToString().Replace(CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator, ".");
        }

        public static string FormatPoint(double scale, Point value, double shiftX = 0, double shiftY = 0)
        {
            // Example: X 12 with shiftX 2 at scale 0.5 gives "5". Each point ends in a space so
            // that consecutive points stay apart.
            return $"{FormatDouble(scale, value.X - shiftX)},{FormatDouble(scale, value.Y - shiftY)} ";
        }

        public static string FormatPoint(double scaleX, double scaleY, Point value, double shiftX = 0, double shiftY = 0)
        {
            return $"{FormatDouble(scaleX, value.X - shiftX)},{FormatDouble(scaleY, value.Y - shiftY)} ";
        }

        /// <summary>
        /// Swaps through the virtual properties and then refreshes. Subclasses with extra points,
        /// such as CubicBezierSegment with its controls, reorder those first and call this last.
        /// </summary>
        public virtual void Reverse()
        {
            Point startPointReverse = StartPoint;
            StartPoint = EndPoint;
            EndPoint = startPointReverse;

            FinalizeChanges();
        }

        #endregion
    }
}
