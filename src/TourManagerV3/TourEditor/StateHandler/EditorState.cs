/*
 * Holds the tour path being edited as an ordered list of segments, together with a start point, an
 * end point and flags for started and closed. The start and end are each kept both as a Point and
 * as a map ViewPortLocation. Points are addressed by index: 0 is the start point and i is the end
 * point of Segments[i-1]. The hit tests, point lookup and point removal all use that numbering.
 * Edits remove segments, rotate the list, or merge two segments into a straight cubic Bézier, then
 * resync the start and end. Path markup text is read into segments and written back out, shifted
 * by bounds taken from the flattened points.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows;
using Microsoft.Maps.MapControl.WPF;

using System.Windows.Controls;
using GeoCoordinates;
using static TALVEVO.TourManager.Classes.ViewPortLocationExt;
using TALVEVO.TourManagerV3.TourEditor.Helper;
using TALVEVO.TourManagerV3.TourEditor.Segments;

namespace TALVEVO.TourManagerV3.TourEditor.StateHandler
{
    public class EditorState
    {
        #region Fields
        #region Public Constants
        /// <summary>
        /// A point within this distance of the position is chosen over a nearer segment in
        /// GetClosestElement.
        /// </summary>
        public const double MaxPointPreverenceDistance = 0.00001;
        /// <summary>
        /// Hits farther than this are discarded: GetClosestSegment drops them above it, and
        /// GetClosestPoint drops them at or above it.
        /// </summary>
        public const double MaxSelectionDistance = 0.00005;
        public const double MaxSnapDistance = 10;
        #endregion

        #region Public Variables

        public bool IsDown;
        public MapLayer Poi;
        public Image PoiImage;
        public Location PoiLocation;
        #endregion

        #region Private

        private DisplayState _dispState;
        #endregion

        #region Protected

        /// <summary>
        /// Point numbering used throughout: point 0 is CurrentStartPoint and point i is
        /// Segments[i-1].EndPoint, so n segments give n+1 points.
        /// </summary>
        public List<Segment> Segments = new List<Segment>();
        #endregion

        #endregion

        public EditorState()
        {
        }

        /// <summary>
        /// Builds a closed polygon: a line segment between each pair of consecutive points, plus a
        /// final line from the last end point back to the first start point. It needs at least two
        /// points, since with fewer there is no FirstSegment or LastSegment for the closing line.
        /// Example: A, B, C gives A-B, B-C, C-A.
        /// </summary>
        public EditorState(IEnumerable<Point> points)
        {
            var first = true;
            var previous = new Point(0, 0);
            foreach (var point in points)
            {
                // The first point only sets the start and end; no segment is made for it.
                if (first)
                {
                    first = false;
                    previous = point;
                    CurrentStartPoint = point;
                    // Start and end get separate ViewPortLocation instances, so updating one later
                    // does not move the other.
                    CurrentStartPointVpl = new ViewPortLocation {Location = point.ConvertToLocation()};
                    CurrentEndPoint = point;
                    CurrentEndPointVpl = new ViewPortLocation {Location = point.ConvertToLocation()};
                    IsStarted = true;
                }
                else
                {
                    // AddSegment moves CurrentEndPoint and its location to each new end point.
                    AddSegment(new LineSegment(previous, point));
                    previous = point;
                }
            }

            AddSegment(new LineSegment(LastSegment.EndPoint, FirstSegment.StartPoint));
            IsClosed = true;
        }

        #region Properties

        /// <summary>
        /// Editing methods set each Point and its ViewPortLocation together; GetClosestPoint reads
        /// the start from CurrentStartPointVpl, not from CurrentStartPoint.
        /// </summary>
        public Point CurrentStartPoint { get; set; }
        public ViewPortLocation CurrentEndPointVpl { get; set; }
        public ViewPortLocation CurrentStartPointVpl { get; set; }
        public Point CurrentEndPoint { get; set; }
        public bool IsStarted { get; set; }
        public bool IsClosed { get; set; }
        public Point LastMovePosition { get; set; }
        public ViewPortLocation LastMovePositionVpl { get; set; }
        public ViewPortLocation LastDownPositionVpl { get; set; }

        /// <summary>
        /// FirstSegment and LastSegment return null for an empty list rather than throwing. With
        /// one segment both are the same object, so RemoveSegment takes its first-segment branch.
        /// </summary>
        public Segment FirstSegment
        {
            get
            {
                if (Segments.Count > 0)
                {
                    return Segments[0];
                }
                return null;
            }
        }

        public Segment LastSegment
        {
            get
            {
                if (Segments.Count > 0)
                {
                    return Segments[Segments.Count - 1];
                }
                return null;
            }
        }

        public DisplayState DispState
        {
            get { return _dispState; }
            // Every assignment raises RefreshRequired, even when the value is unchanged.
            set
            {
                _dispState = value; 
                OnRefreshRequired();
            }
        }

        public Map MapControl { get; set; }
        /// <summary>
        /// CustomColor and StrokeWidth are replaced by the arguments of LoadPathMarkupData.
        /// </summary>
        public string CustomColor { get; set; } = "255,0,128";
        public int StrokeWidth { get; set; } = 2;

        public UserControls.TourEditor MapEditor { get; set; }
        #endregion

        #region Events

        public event EventHandler RefreshRequired;
        #endregion

        #region Methodes

        /// <summary>
        /// Raised from the DispState setter; handlers receive this state as sender.
        /// </summary>
        public void OnRefreshRequired()
        {
            RefreshRequired?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Maps a point index to its position: 0 gives CurrentStartPoint, 1 to Segments.Count give
        /// that segment's end point, and any other index gives (0,0). Example: with 3 segments,
        /// index 2 returns Segments[1].EndPoint and index 4 returns (0,0).
        /// </summary>
        public Point GetPointPosition(int index)
        {
            Console.WriteLine("EditorState - GetPointPosition");
            if (index==0)
            {
                return CurrentStartPoint;
            }
            else if (index<0 || index>Segments.Count)
            {
                return new Point(0,0);
            }
            else
            {
                return Segments[index-1].EndPoint;
            }
        }


        /// <summary>
        /// Reports either a segment with point -1, or a point index with segment null. The segment
        /// wins only when it is nearer than the nearest point and that point is farther than
        /// MaxPointPreverenceDistance. Example: a segment 0.00002 away beats a point 0.00003 away,
        /// but a point 0.000005 away is picked even with a nearer segment. Either result can be
        /// null or -1 when nothing is within MaxSelectionDistance.
        /// </summary>
        public void GetClosestElement(Point position, out Segment segment, out int point)
        {
            Console.WriteLine("EditorState - GetClosestElement");
            var closestSegment = GetClosestSegment(position, out double segDist);
            var closestPoint = GetClosestPoint(position, out double pointDist);
            // Point will always have some distance to mouse, but shouldn't be selected if too big.
            if (segDist < pointDist && pointDist > MaxPointPreverenceDistance)
            {
                segment = closestSegment;
                point = -1;
                return;
            }

            segment = null;
            point = closestPoint;
        }

        /// <summary>
        /// Linear scan for the smallest Segment.GetDistance; ties keep the earlier segment. The
        /// distance is reported even when the segment is dropped for exceeding
        /// MaxSelectionDistance. An empty list gives null and double.MaxValue.
        /// </summary>
        public Segment GetClosestSegment(Point position, out double distance)
        {
            Console.WriteLine("EditorState - GetClosestSegment");
            Segment res = null;
            var minDist = double.MaxValue;
            foreach (var segment in Segments)
            {
                var dist = segment.GetDistance(position);
                if (dist < minDist)
                {
                    minDist = dist;
                    res = segment;
                }
            }

            if (minDist > MaxSelectionDistance)
            {
                res = null;
            }
            Console.WriteLine($"Closest Distance: {minDist}");

            distance = minDist;
            return res;
        }

        /// <summary>
        /// Returns the Index in the Segments Array all points are counted, as if the array was n+1 long! 0 is the first Point (inclusive)
        /// </summary>
        /// <param name="position"></param>
        public int GetClosestPoint(Point position, out double distance)
        {
            Console.WriteLine("EditorState - GetClosestPoint");
            // With no start point there are no points at all, so nothing can be hit.
            if (!IsStarted)
            {
                distance = double.MaxValue;
                return -1;
            }

            var res = 0;
            // The start is read from the map location, with Longitude as X and Latitude as Y.
            var start = new Point { X = CurrentStartPointVpl.Location.Longitude, Y = CurrentStartPointVpl.Location.Latitude};
            var minDist = GeometryHelper.PointDistance(ref start, ref position);
            // Segment i's end point is point i+1; strict less-than keeps the lowest index on ties.
            for (var i = 0; i < Segments.Count; i++)
            {
                var pos = Segments[i].EndPoint;
                var dist = GeometryHelper.PointDistance(ref position, ref pos);
                if (dist < minDist)
                {
                    minDist = dist;
                    res = i + 1;
                }
            }
            distance = minDist;
            // The distance is still reported when the hit is rejected.
            if (minDist >= MaxSelectionDistance)
            {
                return -1;
            }
            return res;
        }

        /// <summary>
        /// Removing any segment opens the path. Removing the first segment moves the start to its
        /// end point, and removing the last moves the end to its start point. Any other segment
        /// splits the list and the segments after it move to the front. Example: A B C D E minus C
        /// becomes D E A B, starting at D's start and ending at C's start.
        /// </summary>
        public void RemoveSegment(Segment segment)
        {
            Console.WriteLine("EditorState - RemoveSegment");
            IsClosed = false;
            if (segment == FirstSegment)
            {
                CurrentStartPoint = segment.EndPoint;
                CurrentStartPointVpl = new ViewPortLocation { Location = segment.EndPoint.ConvertToLocation()};
                Segments.Remove(segment);
                // Removing the only segment leaves no path, so IsStarted is cleared.
                if (Segments.Count == 0)
                {
                    IsStarted = false;
                }
            }
            else if (segment == LastSegment)
            {
                CurrentEndPoint = segment.StartPoint;
                CurrentEndPointVpl = new ViewPortLocation {  Location = segment.StartPoint.ConvertToLocation()};
                Segments.Remove(segment);
            }
            else
            {
                var index = Segments.IndexOf(segment);
                // Taken before RemoveRange, which drops the removed segment and everything after
                // it.
                var newStart = Segments.GetRange(index + 1, Segments.Count - index - 1);
                Segments.RemoveRange(index, Segments.Count - index);
                Segments.InsertRange(0, newStart);
                CurrentStartPoint = FirstSegment.StartPoint;
                CurrentStartPointVpl = new ViewPortLocation {Location = FirstSegment.StartPoint.ConvertToLocation()};
                CurrentEndPoint = segment.StartPoint;
                CurrentEndPointVpl = new ViewPortLocation { Location = segment.StartPoint.ConvertToLocation()};
            }
        }

        /// <summary>
        /// Deletes a point by index, using the numbering of GetClosestPoint. Removing an end point
        /// of an open path drops its segment. Removing an inner point replaces the two segments
        /// meeting there with one straight cubic Bézier, whose control points equal its ends,
        /// spanning their outer end points.
        /// </summary>
        public void RemovePoint(int point)
        {
            Console.WriteLine("EditorState - RemovePoint");
            if (!IsClosed)
            {
                if (point == 0)
                {
                    if (FirstSegment != null)
                    {
                        RemoveSegment(FirstSegment);
                    }
                    else
                    {
                        IsStarted = false;
                    }
                }
                else if (point == Segments.Count)
                {
                    RemoveSegment(LastSegment);
                }
                else
                {
                    // Example: with A(p0-p1), B(p1-p2), C(p2-p3), removing point 2 joins B and C
                    // into one curve from p1 to p3 at index 1.
                    var first = Segments[point - 1].StartPoint;
                    var second = Segments[point].EndPoint;
                    Segment temp = new CubicBezierSegment(first, first, second, second);
                    Segments.RemoveRange(point - 1, 2);
                    Segments.Insert(point - 1, temp);
                    // Resync start and end, since the merge may have replaced the first or last
                    // segment.
                    CurrentStartPoint = FirstSegment.StartPoint;
                    CurrentStartPointVpl = new ViewPortLocation { Location = FirstSegment.StartPoint.ConvertToLocation()};
                    CurrentEndPoint = LastSegment.EndPoint;
                    CurrentEndPointVpl = new ViewPortLocation {Location = LastSegment.EndPoint.ConvertToLocation()};
                }
            }
            else
            {
                // On a closed path point 0 touches both the first and the last segment, so both
                // go. The gap is bridged by a straight curve from the remaining last end point
                // back to the remaining first start point.
                if (point == 0)
                {
                    Segments.Remove(FirstSegment);
                    Segments.Remove(LastSegment);
                    // Nothing left after removing both segments means the shape is gone, so both
                    // flags are cleared.
                    if (FirstSegment != null)
                    {
                        var first = LastSegment.EndPoint;
                        var second = FirstSegment.StartPoint;
                        Segment temp = new CubicBezierSegment(first, first, second, second);
                        Segments.Add(temp);
                        CurrentStartPoint = FirstSegment.StartPoint;
                        CurrentStartPointVpl = new ViewPortLocation { Location = FirstSegment.StartPoint.ConvertToLocation()};
                        CurrentEndPoint = LastSegment.EndPoint;
                        CurrentEndPointVpl = new ViewPortLocation {Location = LastSegment.EndPoint.ConvertToLocation()};
                    }
                    else
                    {
                        IsClosed = false;
                        IsStarted = false;
                    }
                }
                else if (point == Segments.Count)
                {
                    // Closed by the close command, the last point has no segment after it: without
                    // its segment the close line runs from the point before. A shape left without
                    // segments is neither started nor closed.
                    RemoveSegment(LastSegment);
                    IsClosed = IsStarted;
                }
                else
                {
                    var first = Segments[point - 1].StartPoint;
                    var second = Segments[point].EndPoint;
                    Segment temp = new CubicBezierSegment(first, first, second, second);
                    Segments.RemoveRange(point - 1, 2);
                    Segments.Insert(point - 1, temp);
                    CurrentStartPoint = FirstSegment.StartPoint;
                    CurrentStartPointVpl = new ViewPortLocation {Location = FirstSegment.StartPoint.ConvertToLocation()};
                    CurrentEndPoint = LastSegment.EndPoint;
                    CurrentEndPointVpl = new ViewPortLocation {Location = LastSegment.EndPoint.ConvertToLocation()};
                }
            }
        }

        /// <summary>
        /// Writes the path as geometry markup: "F1", a move to the start point, each segment's
        /// markup, and "Z" when closed. With trim, every coordinate is shifted by the bounds'
        /// top-left corner, and scale is passed to each point's formatting.
        /// </summary>
        public string SavePathMarkupData(double scale = 1.0, bool trim = false)
        {
            Console.WriteLine("EditorState - SavePathMarkupData");
            var sb = new StringBuilder();
            // GetBounds runs even without trim, and enumerating the flattened points resets
            // CurrentStartPoint from CurrentStartPointVpl.
            var bounds = GetBounds();
            var dx = 0.0;
            var dy = 0.0;
            if (trim)
            {
                dx = bounds.X;
                dy = bounds.Y;
            }
            if (IsStarted)
            {
                sb.Append("F1 ");
                // A route of only its start point keeps that point.
                sb.AppendFormat("M {0} ", Segment.FormatPoint(scale, Segments.Count > 0 ? Segments[0].StartPoint : CurrentStartPoint, dx, dy));
            }
            // Segments are written even when IsStarted is false, and then there is no leading
            // move.
            foreach (var item in Segments)
            {
                sb.Append(item.ToMarkup(scale: scale, shiftX: dx, shiftY: dy));
            }
            if (IsClosed)
            {
                sb.Append("Z ");
            }
            // Trim drops the trailing space after the last token, and one pass of Replace turns
            // each double space into one.
            return sb.ToString().Trim().Replace("  ", " ");
        }

        /// <summary>
        /// Rebuilds the path from space-separated tokens, replacing the current segments and flags.
        /// Commands are upper-cased, so lowercase letters are read like uppercase. Each coordinate
        /// pair must be one "x,y" token after its own command letter, and tokens matching no case
        /// are skipped. Example: "M 0,0 L 10,0 V 5 Z" gives lines (0,0)-(10,0)-(10,5) with IsClosed
        /// set.
        /// </summary>
        public void LoadPathMarkupData(string markup,string color, int width, double scale = 1.0)
        {
            Console.WriteLine("EditorState - LoadPathMarkupData");
            CustomColor = color;
            StrokeWidth = width;
            var queue = new Queue<string>(markup.Split(new[] {' '}, StringSplitOptions.RemoveEmptyEntries));
            IsClosed = false;
            IsStarted = false;
            Segments.Clear();
            // A zero or negative scale falls back to 1, so coordinates are never zeroed or
            // mirrored.
            if (scale <= 0.0)
            {
                scale = 1.0;
            }

            while (queue.Count > 0)
            {
                var command = queue.Dequeue().ToUpper();
                switch (command)
                {
                    case "M":
                        //start a new set of points
                        Segments.Clear();
                        // Each move discards the segments read so far, so only the last subpath
                        // survives.
                        IsStarted = true;
                        CurrentStartPoint = ReadCoordinate(queue.Dequeue(), scale);
                        // Existing locations are reused with only their Location updated; new ones
                        // are made only when missing.
                        if (CurrentStartPointVpl == null)
                        {
                            CurrentStartPointVpl = new ViewPortLocation();
                        }

                        CurrentStartPointVpl.Location = CurrentStartPoint.ConvertToLocation();
                        CurrentEndPoint = CurrentStartPoint;
                        if (CurrentEndPointVpl == null)
                        {
                            CurrentEndPointVpl = new ViewPortLocation();
                        }

                        CurrentEndPointVpl.Location = CurrentEndPoint.ConvertToLocation();
                        break;

                    case "L":
                        //line to point (quicker way of repeating C with same first point)
                        var s1 = CurrentEndPoint;
                        var e1 = ReadCoordinate(queue.Dequeue(), scale);
                        // Segments are added directly rather than through AddSegment, so
                        // FinalizeChanges is not called for loaded segments.
                        Segment l = new LineSegment(s1, e1);
                        Segments.Add(l);
                        CurrentEndPoint = e1;
                        CurrentEndPointVpl.Location = CurrentEndPoint.ConvertToLocation();
                        break;

                    case "H":
                        //horizontal line to point (quicker way of repeating C when Y value is the same)
                        var h1 = CurrentEndPoint;
                        // Only the X token is read, and Y comes from the current end point.
                        // Example: end (2,3) and "H 7" give a line to (7,3).
                        var h2 = new Point(ReadDouble(queue.Dequeue(), scale), h1.Y);
                        Segment h = new LineSegment(h1, h2);
                        Segments.Add(h);
                        CurrentEndPoint = h2;
                        CurrentEndPointVpl.Location = CurrentEndPoint.ConvertToLocation();
                        break;

                    case "V":
                        //vertical line to point (quicker way of repeating C when X value is the same)
                        var v1 = CurrentEndPoint;
                        var v2 = new Point(v1.X, ReadDouble(queue.Dequeue(), scale));
                        Segment v = new LineSegment(v1, v2);
                        Segments.Add(v);
                        CurrentEndPoint = v2;
                        CurrentEndPointVpl.Location = CurrentEndPoint.ConvertToLocation();
                        break;

                    case "C":
                        //curve to end point using control points
                        var s = CurrentEndPoint;
                        var c1 = ReadCoordinate(queue.Dequeue(), scale);
                        var c2 = ReadCoordinate(queue.Dequeue(), scale);
                        var e = ReadCoordinate(queue.Dequeue(), scale);
                        Segment c = new CubicBezierSegment(s, c1, c2, e);
                        Segments.Add(c);
                        CurrentEndPoint = e;
                        if (CurrentEndPointVpl != null)
                        {
                            CurrentEndPointVpl.Location = CurrentEndPoint.ConvertToLocation();
                        }
                        break;

                    case "Z":
                        // Z only sets the flag; no closing segment is added.
                        IsClosed = true;
                        break;

                    // Fill-rule tokens are accepted and ignored.
                    case "F0":
                        break;

                    case "F1":
                        break;
                }
            }
        }

        /// <summary>
        /// Axis-aligned box over the flattened points. GetFlattenedPoints always yields at least
        /// the first point, so the seed values never reach the result; with no start location that
        /// point is (0,0).
        /// </summary>
        public Rect GetBounds()
        {
            Console.WriteLine("EditorState - GetBounds");
            var minx = double.MaxValue;
            var miny = double.MaxValue;
            var maxx = double.MinValue;
            var maxy = double.MinValue;
            foreach (var point in GetFlattenedPoints())
            {
                if (point.X > maxx)
                {
                    maxx = point.X;
                }
                if (point.Y > maxy)
                {
                    maxy = point.Y;
                }
                if (point.X < minx)
                {
                    minx = point.X;
                }
                if (point.Y < miny)
                {
                    miny = point.Y;
                }
            }
            return new Rect(new Point(minx, miny), new Point(maxx, maxy));
        }

        /// <summary>
        /// Lazy iterator that yields the start point first, then each segment's flattened points.
        /// Consecutive duplicates are dropped, so a point repeated across a segment boundary
        /// appears once. Enumerating it overwrites CurrentStartPoint from CurrentStartPointVpl.
        /// </summary>
        public IEnumerable<Point> GetFlattenedPoints()
        {
            Console.WriteLine("EditorState - GetFlattenedPoints");
            Point firstPoint;
            if (CurrentStartPointVpl == null)
            {
                firstPoint = new Point(0, 0);
                yield return firstPoint;
            }
            else
            {
                firstPoint = CurrentStartPointVpl.Location.ConvertToPoint();
                CurrentStartPoint = firstPoint;
                yield return CurrentStartPoint;
            }

            var previousPoint = firstPoint;
            foreach (var segment in Segments)
            {
                foreach (var point in segment.GetFlattenedPoints())
                {
                    if (previousPoint != point)
                    {
                        yield return point;
                        previousPoint = point;
                    }
                }
            }
        }

        /// <summary>
        /// Parses one "x,y" token and scales both parts. Example: "3.5,4" with scale 2 gives (7,8).
        /// </summary>
        public Point ReadCoordinate(string term, double scale = 1.0)
        {
            Console.WriteLine("EditorState - ReadCoordinate");
            var split = term.Split(',');
            var x = ReadDouble(split[0], scale);
            var y = ReadDouble(split[1], scale);
            return new Point
            {
                X = x,
                Y = y
            };
        }

        /// <summary>
        /// The parsed value is multiplied by scale; a malformed term makes double.Parse throw.
        /// </summary>
        private static double ReadDouble(string term, double scale = 1.0)
        {
            // The dot is swapped for the current culture's separator so markup written with dots
            // also parses where the comma is the decimal separator.
            return double.Parse(
                       term.Replace(".",CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator),
                       CultureInfo.CurrentCulture)
                   *
                   scale;
        }


        /// <summary>
        /// Finalizes a segment, appends it, and moves the end point and a fresh end location to its
        /// end. The start is left alone, so callers set it first.
        /// </summary>
        public void AddSegment(Segment segment)
        {
            Console.WriteLine("EditorState - AddSegment");
            segment.FinalizeChanges();
            Segments.Add(segment);
            CurrentEndPoint = segment.EndPoint;
            CurrentEndPointVpl = new ViewPortLocation { Location = segment.EndPoint.ConvertToLocation()};
        }
        #endregion
    }
}
