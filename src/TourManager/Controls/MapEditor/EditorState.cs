/*
 * Keeps the path being edited on the map: an ordered list of segments, built so each starts where
 * the previous ends, plus a start and an end point, each held both as a point and as a location.
 * The path is read from and written to space-separated markup and edited by adding, removing,
 * merging, reversing or rotating segments, with the start and end fields moved to match. Point
 * index 0 is the start and index i the end of segment i-1, a numbering shared by GetPointPosition,
 * GetClosestPoint and RemovePoint.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using TALVEVO.TourManager.Classes;
using TALVEVO.TourManager.Classes.MapShapes;
using Microsoft.Maps.MapControl.WPF;
using System.Windows.Controls;
using System.Text;

namespace TALVEVO.TourManager.Controls.MapEditor
{
    public class EditorState
    {
        /// <summary>
        /// Point preference radius: GetClosestElement returns a segment only if the nearest point
        /// is farther than this, so a point within 5 wins even when a segment is nearer.
        /// </summary>
        private const double MaxPointPreverenceDistance = 5.0;

        private DrawModes _drawMode = DrawModes.DrawLine;

        /// <summary>
        /// Null while there are no segments, as is LastSegment; with a single segment both return
        /// the same object.
        /// </summary>
        public Seg FirstSegment
        {
            get
            {
                if (this.Segments.Count > 0)
                {
                    return this.Segments[0];
                }
                return null;
            }
        }

        public Seg LastSegment
        {
            get
            {
                if (this.Segments.Count > 0)
                {
                    return this.Segments[this.Segments.Count - 1];
                }
                return null;
            }
        }

        private DisplayState _dispState;

        public event EventHandler RefreshRequired;

        public event EventHandler ModeChanged;

        public MapOverlay CurrentMapOverlay;

        public bool IsDown;

        /// <summary>
        /// Copies by writing the path to markup at scale 1 untrimmed and reading it back without
        /// refitting, so coordinates stay as they are. Only what the markup and arguments hold
        /// carries over; events, map references, POI fields and IsOnePointTour stay at their
        /// defaults.
        /// </summary>
        public EditorState Duplicate()
        {
            EditorState es = new EditorState();
            es.LoadPathMarkupData(this.SavePathMarkupData(1, false), this.CustomColor, this.StrokeWidth, 1, false);
            return es;
        }

        /// <summary>
        /// Turns the start point, end point and every segment about (0,0), not about the path's
        /// centre, then rebuilds both location fields from the turned points.
        /// </summary>
        public void Rotate(double angle)
        {
            Point origin = new Point(0, 0);
            this._currentEndPoint = GeometryHelper.RotatePoint(ref origin, ref _currentEndPoint, angle);
            this._currentEndPointVPL = new ViewPortLocation() { Location = ViewPortLocationExt.ConvertToLocation(this._currentEndPoint) };
            this._currentStartPoint = GeometryHelper.RotatePoint(ref origin, ref _currentStartPoint, angle);
            this._currentStartPointVPL = new ViewPortLocation() { Location = ViewPortLocationExt.ConvertToLocation(this._currentStartPoint) };
            foreach (var seg in this.Segments)
                seg.Rotate(ref origin, angle);
        }

        public void OnModeChanged()
        {
            if (this.ModeChanged != null)
                this.ModeChanged(this, EventArgs.Empty);
        }

        

        public void OnRefreshRequired()
        {
            if (this.RefreshRequired != null)
                this.RefreshRequired(this, EventArgs.Empty);
        }

        /// <summary>
        /// Index 0 gives the start point and 1..Count the end of segment index-1; anything else
        /// gives (0,0). With three segments, index 3 returns the end of Segments[2] and index 4
        /// returns (0,0).
        /// </summary>
        public Point GetPointPosition(int index)
        {
            if (index == 0)
                return this._currentStartPoint;
            if (index < 0 || index > this.Segments.Count)
                return new Point(0, 0);
            return this.Segments[index - 1].EndPoint;
        }

        /// <summary>
        /// The segment wins only when strictly nearer and the nearest point lies beyond
        /// MaxPointPreverenceDistance; otherwise point gets the index and segment is null. Segment
        /// 3 and point 4 away gives the point; segment 3 and point 8 gives the segment. Both
        /// searches already drop hits past MaxSelectionDistance, so segment 20 and point 30 away
        /// yields null and -1.
        /// </summary>
        public void GetClosestElement(Point position, out Seg segment, out int point)
        {
            double segmentDistance;
            double pointDistance;
            Seg ClosestSegment = this.GetClosestSegment(position, out segmentDistance);
            int ClosestPoint = this.GetClosestPoint(position, out pointDistance);
            if (segmentDistance < pointDistance && pointDistance > MaxPointPreverenceDistance)
            {
                segment = ClosestSegment;
                point = -1;
            }
            else
            {
                segment = null;
                point = ClosestPoint;
            }

        }

        /// <summary>
        /// Selection radius for both searches: GetClosestSegment drops a segment farther than this,
        /// GetClosestPoint drops a point at this distance or more.
        /// </summary>
        public double MaxSelectionDistance = 15;
        public double MaxSnapDistance = 10;

        private Point _lastDownPosition;
        private Point _lastMovePosition;

        /// <summary>
        /// Scans every segment with GetDistance, keeping the first of equal distances. distance
        /// reports the smallest value found even when the result is nulled for exceeding
        /// MaxSelectionDistance, and is double.MaxValue with no segments.
        /// </summary>
        public Seg GetClosestSegment(Point position, out double distance)
        {
            Seg result = null;
            double d = double.MaxValue;
            foreach (Seg t in this.Segments)
            {
                double _d = t.GetDistance(position);
                if (_d < d)
                {
                    d = _d;
                    result = t;
                }
            }
            if (d > this.MaxSelectionDistance)
                result = null;
            distance = d;
            return result;
        }
        public Seg GetClosestSegment(Point position)
        {
            double d = 0;
            return GetClosestSegment(position, out d);
        }
        /// <summary>
        /// Finds the nearest of the start point and each segment end, all converted by MapHelper
        /// before measuring, so position must be in that same space. Ties keep the lower index. A
        /// path not yet started yields -1 and double.MaxValue.
        /// </summary>
        public int GetClosestPoint(Point position, out double distance)
        {

            if (!this.IsStarted)
            {
                distance = double.MaxValue;
                return -1;
            }
            int index = 0;
            // The start is measured from its location field, so that field must be set once the
            // path is started.
            Point startPoint = MapHelper.LocationToViewportPoint(this._currentStartPointVPL.Location);
            double d = GeometryHelper.PointDistance(ref startPoint, ref position);
            for (int i = 0; i < this.Segments.Count; i++)
            {
                Point endPoint = MapHelper.LocationPointToViewportPoint(this.Segments[i].EndPoint);
                double _d = GeometryHelper.PointDistance(ref position, ref endPoint);
                if (_d < d)
                {
                    d = _d;
                    index = i + 1;
                }
            }
            distance = d;
            if (d >= this.MaxSelectionDistance)
                return -1;
            return index;
        }
        public int GetClosestPoint(Point position)
        {
            double d = 0;
            return GetClosestPoint(position, out d);
        }
        /// <summary>
        /// Removes a segment and reopens the shape; which points become start and end depends on
        /// where the segment sat.
        /// </summary>
        public void RemoveSegment(Seg segment)
        {
            this.IsClosed = false;
            // First segment, including a sole one: the start moves to its far end, and an emptied
            // list means the path is no longer started.
            if (segment == this.FirstSegment)
            {

                this._currentStartPoint = segment.EndPoint;
                this._currentStartPointVPL = new ViewPortLocation() { Location = ViewPortLocationExt.ConvertToLocation(segment.EndPoint) };
                this.Segments.Remove(segment);
                if (this.Segments.Count == 0)
                {
                    this.IsStarted = false;
                }
                return;
            }
            // Last segment: the end steps back to its start point.
            if (segment == this.LastSegment)
            {
                this._currentEndPoint = segment.StartPoint;
                this._currentEndPointVPL = new ViewPortLocation() { Location = ViewPortLocationExt.ConvertToLocation(segment.StartPoint) };
                this.Segments.Remove(segment);
                return;
            }
            // Middle segment: the segments after it move ahead of those before it. Removing C from
            // A, B, C, D leaves D, A, B, starting at D's start and ending at C's start; on a ring
            // where D ends at A's start this opens the ring at C's gap.
            int index = this.Segments.IndexOf(segment);
            List<Seg> l = this.Segments.GetRange(index + 1, this.Segments.Count - index - 1);
            this.Segments.RemoveRange(index, this.Segments.Count - index);
            this.Segments.InsertRange(0, l);
            this._currentStartPoint = this.FirstSegment.StartPoint;
            this._currentStartPointVPL = new ViewPortLocation() { Location = ViewPortLocationExt.ConvertToLocation(this.FirstSegment.StartPoint) };
            this._currentEndPoint = segment.StartPoint;
            this._currentEndPointVPL = new ViewPortLocation() { Location = ViewPortLocationExt.ConvertToLocation(segment.StartPoint) };
        }
        /// <summary>
        /// Removes a point by index while keeping the path continuous, by dropping or merging the
        /// segments that meet there.
        /// </summary>
        public void RemovePoint(int point)
        {
            if (!this.IsClosed)
            {
                // Open path, start point: dropping the first segment moves the start forward; with
                // no segments the path just stops being started.
                if (point == 0)
                {
                    if (this.FirstSegment != null)
                    {
                        this.RemoveSegment(this.FirstSegment);
                        return;
                    }
                    this.IsStarted = false;
                    return;
                }
                else
                {
                    if (point == this.Segments.Count)
                    {
                        this.RemoveSegment(this.LastSegment);
                        return;
                    }
                    // Interior point p: Segments[p-1] and Segments[p] become one straight LineSeg
                    // from the first's start to the second's end, so a curve there turns into a
                    // line. Three segments with point 1 removed leave two.
                    Point start = this.Segments[point - 1].StartPoint;
                    Point end = this.Segments[point].EndPoint;
                    Seg se = new LineSeg(start, end);
                    this.Segments.RemoveRange(point - 1, 2);
                    this.Segments.Insert(point - 1, se);
                    this._currentStartPoint = this.FirstSegment.StartPoint;
                    this._currentStartPointVPL = new ViewPortLocation() { Location = ViewPortLocationExt.ConvertToLocation(this.FirstSegment.StartPoint) };
                    this._currentEndPoint = this.LastSegment.EndPoint;
                    this._currentEndPointVPL = new ViewPortLocation() { Location = ViewPortLocationExt.ConvertToLocation(this.LastSegment.EndPoint) };
                }
            }
            else if (point == 0)
            {
                // Closed path, start point: with a last segment ending at the start, dropping
                // first and last removes that point, and a line from the new last end to the new
                // first start closes the gap. A, B, C, D becomes B, C plus a line from C's end to
                // B's start.
                this.Segments.Remove(this.FirstSegment);
                this.Segments.Remove(this.LastSegment);
                if (this.FirstSegment != null)
                {
                    Point start = LastSegment.EndPoint;
                    Point end = FirstSegment.StartPoint;
                    Seg se = new LineSeg(start, end);
                    this.Segments.Add(se);
                    this._currentStartPoint = this.FirstSegment.StartPoint;
                    this._currentStartPointVPL = new ViewPortLocation() { Location = ViewPortLocationExt.ConvertToLocation(this.FirstSegment.StartPoint) };
                    this._currentEndPoint = this.LastSegment.EndPoint;
                    this._currentEndPointVPL = new ViewPortLocation() { Location = ViewPortLocationExt.ConvertToLocation(this.LastSegment.EndPoint) };
                }
                else
                {
                    // Two or fewer segments leave none after the removal, so the shape is cleared.
                    this.IsClosed = false;
                    this.IsStarted = false;
                }
            }
            else if (point == this.Segments.Count)
            {
                // Closed by the close command, the last point has no segment after it: without its
                // segment the close line runs from the point before. A shape left without segments
                // is neither started nor closed.
                this.RemoveSegment(this.LastSegment);
                this.IsClosed = this.IsStarted;
            }
            else
            {
                Point start = this.Segments[point - 1].StartPoint;
                Point end = this.Segments[point].EndPoint;
                Seg se = new LineSeg(start, end);
                this.Segments.RemoveRange(point - 1, 2);
                this.Segments.Insert(point - 1, se);
                this._currentStartPoint = this.FirstSegment.StartPoint;
                this._currentStartPointVPL = new ViewPortLocation() { Location = ViewPortLocationExt.ConvertToLocation(this.FirstSegment.StartPoint) };
                this._currentEndPoint = this.LastSegment.EndPoint;
                this._currentEndPointVPL = new ViewPortLocation() { Location = ViewPortLocationExt.ConvertToLocation(this.LastSegment.EndPoint) };
            }
        }

        public string CustomColor { get; set; } = "255,0,0"; 

        public int StrokeWidth { get; set; } = 5;
        /// <summary>
        /// The path in drawing order; being a public list, direct changes skip the start and end
        /// upkeep done by AddSegment and the remove methods.
        /// </summary>
        public List<Seg> Segments = new List<Seg>();

        /// <summary>
        /// Writes F1 and an M at the first segment's start when started, each segment's markup,
        /// then Z when closed; with trim every point is offset by the GetBounds top-left. A started
        /// path without segments writes only F1 unless it is a one-point tour.
        /// </summary>
        public string SavePathMarkupData(double scale = 1, bool trim = false)
        {
            StringBuilder sb = new StringBuilder();
            // Computed even without trim; enumerating GetFlattenedPoints also resets the start
            // point from its location field.
            Rect bounds = this.GetBounds();
            double xOffset = 0, yOffset = 0;
            if (trim)
            {
                xOffset = bounds.X;
                yOffset = bounds.Y;
            }
            if (this.IsStarted)
            {
                sb.Append("F1 ");
                // A one-point tour is an M plus a C repeating the end location three times,
                // returned before segments or Z.
                if (IsOnePointTour)
                {
                    sb.AppendFormat("M {0}", Seg.FormatPoint(scale, ViewPortLocationExt.ConvertToPoint(this._currentEndPointVPL.Location), xOffset, yOffset));
                    sb.AppendFormat("C {0} {0} {0}", Seg.FormatPoint(scale, ViewPortLocationExt.ConvertToPoint(this._currentEndPointVPL.Location), xOffset, yOffset));
                    return sb.ToString().Trim().Replace("  ", " ");
                }
                if (this.Segments.Count > 0)
                    sb.AppendFormat("M {0} ", Seg.FormatPoint(scale, this.Segments[0].StartPoint, xOffset, yOffset));
            }
            foreach (var segment in Segments)
                sb.Append(segment.ToMarkup(scale, xOffset, yOffset));
            if (this.IsClosed)
                sb.Append("Z ");
            return sb.ToString().Trim().Replace("  ", " ");
        }

        /// <summary>
        /// Scales each axis separately so the GetBounds box fills width by height, offset by the
        /// box's top-left: bounds 200 by 100 into 400 by 400 give xScale 2 and yScale 4. A zero
        /// bounds side gives an infinite or NaN scale. The M uses the start point field, just
        /// refreshed by GetBounds.
        /// </summary>
        public string SavePathMarkupStretched(double width, double height)
        {
            StringBuilder sb = new StringBuilder();
            Rect bounds = this.GetBounds();
            double xScale = width / bounds.Width, yScale = height / bounds.Height;

            if (this.IsStarted)
            {
                sb.Append("F1 ");
                sb.AppendFormat("M {0} ", Seg.FormatPoint(xScale, yScale, this._currentStartPoint, bounds.X, bounds.Y));
            }
            foreach (var segment in Segments)
                sb.Append(segment.ToMarkup(xScale, yScale, bounds.X, bounds.Y));
            if (this.IsClosed)
                sb.Append("Z ");
            return sb.ToString().Trim().Replace("  ", " ");
        }

        /// <summary>
        /// Tokens split on spaces, so each command stands alone and each coordinate is an x,y
        /// token; commands are upper-cased, so lower-case ones are read as absolute, and unknown
        /// tokens are skipped. Each M clears the segments, leaving only the last subpath. A missing
        /// argument makes Queue.Dequeue throw InvalidOperationException.
        /// </summary>
        public void LoadPathMarkupData(string markup, string color, int width, double scale = 1, bool trimToBounds = true)
        {
            this.CustomColor = color;
            this.StrokeWidth = width;
            Queue<string> strings = new Queue<string>(markup.Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries));
            this.IsClosed = false;
            this.IsStarted = false;
            this.Segments.Clear();
            bool reduced = false;
            // A scale of zero or less is a flag: coordinates are read unscaled and the path is
            // fitted into 900 by 670 after parsing.
            if (scale <= 0)
            {
                reduced = true;
                scale = 1;
            }
            while (strings.Count > 0)
            {
                string command = strings.Dequeue().ToUpper();
                switch (command)
                {
                    case "M":
                        this.Segments.Clear(); this.IsStarted = true;
                        this._currentStartPoint = this.ReadCoordinate(strings.Dequeue(), scale);
                        if (this._currentStartPointVPL == null)
                            this._currentStartPointVPL = new ViewPortLocation();
                        this._currentStartPointVPL.Location = ViewPortLocationExt.ConvertToLocation(this._currentStartPoint);
                        this._currentEndPoint = this._currentStartPoint;
                        if (this._currentEndPointVPL == null)
                            this._currentEndPointVPL = new ViewPortLocation();
                        this._currentEndPointVPL.Location = ViewPortLocationExt.ConvertToLocation(this._currentEndPoint);
                        break;
                    case "L":
                        Point lStartPoint = this._currentEndPoint;
                        Point lEndPoint = this.ReadCoordinate(strings.Dequeue(), scale);
                        Seg line = new LineSeg(lStartPoint, lEndPoint);
                        this.Segments.Add(line);
                        this._currentEndPoint = lEndPoint;
                        this._currentEndPointVPL.Location = ViewPortLocationExt.ConvertToLocation(this._currentEndPoint);
                        break;
                    case "H":
                        Point hStartPoint = this._currentEndPoint;
                        // H and V read one number and keep the other coordinate of the current end
                        // point.
                        Point hEndPoint = new Point(ReadDouble(strings.Dequeue(), scale), hStartPoint.Y);
                        Seg hline = new LineSeg(hStartPoint, hEndPoint);
                        this.Segments.Add(hline);
                        this._currentEndPoint = hEndPoint;
                        this._currentEndPointVPL.Location = ViewPortLocationExt.ConvertToLocation(this._currentEndPoint);
                        break;
                    case "V":
                        Point vStartPoint = this._currentEndPoint;
                        Point vEndPoint = new Point(vStartPoint.X, ReadDouble(strings.Dequeue(), scale));
                        Seg vLine = new LineSeg(vStartPoint, vEndPoint);
                        this.Segments.Add(vLine);
                        this._currentEndPoint = vEndPoint;
                        this._currentEndPointVPL.Location = ViewPortLocationExt.ConvertToLocation(this._currentEndPoint);
                        break;
                    case "C":
                        Point cStartPoint = this._currentEndPoint;
                        Point cControlPoint1 = ReadCoordinate(strings.Dequeue(), scale);
                        Point cControlPoint2 = ReadCoordinate(strings.Dequeue(), scale);
                        Point cEndPoint = ReadCoordinate(strings.Dequeue(), scale);
                        Seg cLine = new CBezierSeg(cStartPoint, cControlPoint1, cControlPoint2, cEndPoint);
                        this.Segments.Add(cLine);
                        this._currentEndPoint = cEndPoint;
                        this._currentEndPointVPL.Location = ViewPortLocationExt.ConvertToLocation(this._currentEndPoint);
                        break;
                    case "Q":
                        Point qStartPoint = this._currentEndPoint;
                        Point qControlPoint = this.ReadCoordinate(strings.Dequeue(), scale);
                        Point qEndPoint = this.ReadCoordinate(strings.Dequeue(), scale);
                        Seg qLine = new QBezierSeg(qStartPoint, qControlPoint, qEndPoint);
                        this.Segments.Add(qLine);
                        this._currentEndPoint = qEndPoint;
                        this._currentEndPointVPL.Location = ViewPortLocationExt.ConvertToLocation(this._currentEndPoint);
                        break;
                    case "S":
                        Point sStartPoint = this._currentEndPoint;
                        Point sControlPoint2 = this.ReadCoordinate(strings.Dequeue(), scale);
                        Point sEndPoint = this.ReadCoordinate(strings.Dequeue(), scale);
                        // S uses its single control coordinate for both control points of the
                        // cubic.
                        Point sControlPoint1 = sControlPoint2;
                        Seg sLine = new CBezierSeg(sStartPoint, sControlPoint1, sControlPoint2, sEndPoint);
                        this.Segments.Add(sLine);
                        this._currentEndPoint = sEndPoint;
                        this._currentEndPointVPL.Location = ViewPortLocationExt.ConvertToLocation(this._currentEndPoint);
                        break;
                    case "Z":
                        this.IsClosed = true;
                        break;
                    // Fill-rule tokens are accepted and ignored.
                    case "F0":
                        break;
                    case "F1":
                        break;
                }
            }
            // Untrimmed, the parsed coordinates stay as read, including any scale applied while
            // reading.
            if (!trimToBounds)
                return;
            Rect ext = this.GetExtremeBounds();
            // Fit factor for the flagged case; taking the smaller ratio keeps the aspect. Extreme
            // bounds of 1800 by 670 give min(0.5, 1) = 0.5.
            double sc = Math.Min(900 / ext.Width, 670 / ext.Height);

            if (reduced)
            {

                foreach (Seg sg in this.Segments)
                    sg.Scale(sc);
                GeometryHelper.Scale(ref this._currentStartPoint, sc);
                GeometryHelper.Scale(ref this._currentEndPoint, sc);
            }

            // Bounds are taken again after any scaling, then everything shifts so the top-left
            // lands at (10,10): left -50 and top 20 give shifts of 60 and -10.
            ext = this.GetExtremeBounds();
            double xT = -ext.Left + 10;
            double yT = -ext.Top + 10;
            foreach (Seg s in this.Segments)
                s.Translate(xT, yT);
            GeometryHelper.Translate(ref this._currentStartPoint, xT, yT);
            GeometryHelper.Translate(ref this._currentEndPoint, xT, yT);
            // The start and end locations follow the moved points.
            this._currentStartPointVPL = new ViewPortLocation() { Location = ViewPortLocationExt.ConvertToLocation(this._currentStartPoint) };
            this._currentEndPointVPL = new ViewPortLocation() { Location = ViewPortLocationExt.ConvertToLocation(this._currentEndPoint) };

        }

        /// <summary>
        /// Read here only by SavePathMarkupData, which then writes the single-point form.
        /// </summary>
        public bool IsOnePointTour { get; set; } 

        /// <summary>
        /// Each end is held as a point and as a location; AddSegment, Rotate, parsing and the
        /// remove methods rebuild the location from the point, while Reverse and the public
        /// properties change one half alone.
        /// </summary>
        Point _currentEndPoint;
        ViewPortLocation _currentEndPointVPL;

        public Point CurrentStartPoint { get { return this._currentStartPoint; } set { this._currentStartPoint = value; } }
        public ViewPortLocation CurrentEndPointVPL { get { return this._currentEndPointVPL; } set { this._currentEndPointVPL = value; } }
        public ViewPortLocation CurrentStartPointVPL { get { return this._currentStartPointVPL; } set { this._currentStartPointVPL = value; } }
        public Point CurrentEndPoint { get { return this._currentEndPoint; } set { this._currentEndPoint = value; } }

        Point _currentStartPoint;
        ViewPortLocation _currentStartPointVPL;

        /// <summary>
        /// Always includes the start point, so with no segments the box has zero size at the start
        /// instead of inverted limits.
        /// </summary>
        public Rect GetExtremeBounds()
        {
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;
            foreach (Point p in this.GetExtremePoints())
            {
                if (p.X > maxX)
                    maxX = p.X;
                if (p.Y > maxY)
                    maxY = p.Y;
                if (p.X < minX)
                    minX = p.X;
                if (p.Y < minY)
                    minY = p.Y;
            }
            return new Rect(new Point(minX, minY), new Point(maxX, maxY));
        }
        /// <summary>
        /// Used by both save methods; it always has at least one point, the start or (0,0).
        /// </summary>
        public Rect GetBounds()
        {
            double minX = double.MaxValue;
            double minY = double.MaxValue;
            double maxX = double.MinValue;
            double maxY = double.MinValue;

            foreach (Point p in this.GetFlattenedPoints())
            {
                if (p.X > maxX)
                    maxX = p.X;
                if (p.Y > maxY)
                    maxY = p.Y;
                if (p.X < minX)
                    minX = p.X;
                if (p.Y < minY)
                    minY = p.Y;
            }
            return new Rect(new Point(minX, minY), new Point(maxX, maxY));
        }

        /// <summary>
        /// Lazily yields the start and each segment's flattened points, skipping a point equal to
        /// the one just yielded, so shared joints appear once. Enumerating overwrites the start
        /// point with the value from its location field; without that field (0,0) is yielded and
        /// the start is left alone.
        /// </summary>
        public IEnumerable<Point> GetFlattenedPoints()
        {
            Point previousPoint;
            if (this._currentStartPointVPL == null)
            {
                previousPoint = new Point(0, 0);
                yield return previousPoint;
            }
            else
            {
                previousPoint = ViewPortLocationExt.ConvertToPoint(this._currentStartPointVPL.Location);
                this._currentStartPoint = previousPoint;
                yield return this._currentStartPoint;
            }
            foreach (Seg segment in this.Segments)
                foreach (Point point in segment.GetFlattenedPoints())
                    if (previousPoint != point)
                    {
                        yield return point;
                        previousPoint = point;
                    }
        }

        /// <summary>
        /// Same listing from segment extreme points, starting at the start point field as it
        /// stands, without reading the location.
        /// </summary>
        public IEnumerable<Point> GetExtremePoints()
        {
            Point previousPoint = this._currentStartPoint;
            yield return this._currentStartPoint;
            foreach (Seg segment in this.Segments)
                foreach (Point point in segment.GetExtremePoints())
                    if (previousPoint != point)
                    {
                        yield return point;
                        previousPoint = point;
                    }
        }

        /// <summary>
        /// A token without a comma fails with IndexOutOfRangeException at sp[1].
        /// </summary>
        public Point ReadCoordinate(string term, double scale = 1)
        {
            string[] sp = term.Split(new char[] { ',' });
            double x = EditorState.ReadDouble(sp[0], scale);
            double y = EditorState.ReadDouble(sp[1], scale);
            return new Point(x, y);
        }

        /// <summary>
        /// Accepts "." as the decimal mark under any culture by swapping in the current culture's
        /// number decimal separator before parsing. The result is multiplied by scale.
        /// </summary>
        private static double ReadDouble(string term, double scale = 1)
        {
            return double.Parse(term.Replace(".", System.Globalization.CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator),
                System.Globalization.CultureInfo.CurrentCulture) * scale;
        }

        /// <summary>
        /// IsClosed marks closing by Z, separate from any explicit closing segment.
        /// </summary>
        public bool IsStarted { get; set; }
        public bool IsClosed { get; set; }

        public DrawModes DrawMode
        {
            get { return this._drawMode; }
            // Raises ModeChanged on every assignment, even with an unchanged value.
            set
            {
                this._drawMode = value;
                this.OnModeChanged();
            }
        }

        /// <summary>
        /// Raises RefreshRequired on every assignment, even with the same object.
        /// </summary>
        public DisplayState DispState { get { return this._dispState; } set { this._dispState = value; this.OnRefreshRequired(); } }

        public Point LastMovePosition { get { return this._lastMovePosition; } set { this._lastMovePosition = value; } }

        public Point LastDownPosition { get { return this._lastDownPosition; } set { this._lastDownPosition = value; } }

        public ViewPortLocation LastMovePositionVPL { get; set; }

        public ViewPortLocation LastDownPositionVPL { get; set; }

        public Map MapControl { get; set; }
        public MapEditor MapEditor { get; set; }

        public MapLayer POI;
        public Image POIImage;
        public Location POILocation;

        /// <summary>
        /// Moves only the end; the start point and IsStarted must already be set, and the segment
        /// is not checked to begin at the current end.
        /// </summary>
        public void AddSegment(Seg segment)
        {
            segment.FinalizeChanges();
            this.Segments.Add(segment);
            this._currentEndPoint = segment.EndPoint;
            this._currentEndPointVPL = new ViewPortLocation() { Location = ViewPortLocationExt.ConvertToLocation(segment.EndPoint) };
        }

        /// <summary>
        /// Reverses each segment and then their order; only the point fields change, the location
        /// fields keep their old values. Empty paths are left alone.
        /// </summary>
        public void Reverse()
        {
            if (this.Segments.Count <= 0)
                return;
            foreach (Seg s in this.Segments)
                s.Reverse();
            this.Segments.Reverse();
            this._currentEndPoint = LastSegment.EndPoint;
            this._currentStartPoint = FirstSegment.StartPoint;
        }

        /// <summary>
        /// Constructor.
        /// </summary>
        public EditorState()
        {
        }

        /// <summary>
        /// Constructor that builds a closed shape from the given points.
        /// </summary>
        /// <param name="points"></param>
        public EditorState(IEnumerable<Point> points)
        {
            // The first point becomes start and end and marks the path started; each later point
            // adds a line from the one before.
            bool first = true;
            Point j = new Point(0, 0);
            foreach (Point p in points)
            if (first)
            {
                first = false;
                j = p;
                this._currentStartPoint = p;
                this._currentStartPointVPL = new ViewPortLocation() { Location = ViewPortLocationExt.ConvertToLocation(p) };
                this._currentEndPoint = p;
                this._currentEndPointVPL = new ViewPortLocation() { Location = ViewPortLocationExt.ConvertToLocation(p) };
                this.IsStarted = true;
            }
            else
            {
                AddSegment(new LineSeg(j, p));
                j = p;
            }
            // Closes the ring with an explicit line back to the first point, leaving IsClosed
            // false; with fewer than two points LastSegment is null here.
            AddSegment(new LineSeg(this.LastSegment.EndPoint, this.FirstSegment.StartPoint));
        }
    }
}
