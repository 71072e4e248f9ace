/*
 * Lets the user line up video time with a route on the map by dragging markers. It keeps a
 * current-position marker, a time-to-point table and a list of sync points, all in location
 * coordinates with X as longitude and Y as latitude, and converts them to viewport points only for
 * hit tests. MouseDown selects the marker if the click is within 15 viewport units of it,
 * otherwise the nearest sync point within 5. MouseMove snaps the dragged point onto the flattened
 * route, and MouseUp commits the result through the VideoWaySync object and reloads its time table
 * and sync points. InitVideoSync must run before any drag, because snapping reads flattenedPoints.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using TALVEVO.TourManager.Controls.MapEditor;
using Microsoft.Maps.MapControl.WPF;

namespace TALVEVO.TourManager.Classes.Statehandlers
{
    internal class VideoSyncHandler : StateHandler
    {
        /// <summary>
        /// At most one of these flags is true; MouseDown sets them and MouseUp clears the one that
        /// was set.
        /// </summary>
        private bool _pointSelected;
        private bool _syncPointSelected;
        private Point currentPoint;
        /// <summary>
        /// The route as a polyline in location coordinates, filled by InitVideoSync.
        /// </summary>
        private IEnumerable<Point> flattenedPoints;
        /// <summary>
        /// Maps a time key to a location point. Its setter redraws, while MouseUp assigns the field
        /// directly and redraws once afterwards.
        /// </summary>
        private Dictionary<long, Point> timePointData;
        private VideoWaySync videoWaySyncObject;

        public IEnumerable<Point> FlattenedPoints
        {
            get => flattenedPoints;
            set => flattenedPoints = value;
        }

        public Dictionary<long, Point> TimePointData
        {
            get => timePointData;
            set
            {
                timePointData = value;
                Redraw();
            }
        }

        public Point CurrentPoint
        {
            get => currentPoint;
            set
            {
                currentPoint = value;
                Redraw();
            }
        }

        /// <summary>
        /// Null while the dragged marker is too far from the route, which MouseUp turns into
        /// deleting the fix point.
        /// </summary>
        public Point? MovedPoint { get; set; }

        public VideoWaySync VideoWaySyncObject
        {
            get => videoWaySyncObject;
            set => videoWaySyncObject = value;
        }

        /// <summary>
        /// Used by MouseUp to place the marker again after a sync point is released.
        /// </summary>
        public long CurrentTime { get; set; }

        public KeyValuePair<long, Point> MovedTimePointPair { get; set; }
        /// <summary>
        /// The time entry nearest the marker when its drag began; its key names the fix point that
        /// MouseUp adds or deletes.
        /// </summary>
        public KeyValuePair<long, Point> MovedStartTimePointPair { get; set; }
        public List<VideoSyncPoint> SyncPoints { get; set; }
        public Point? MovedSyncPoint { get; set; }
        public VideoSyncPoint CurrentSyncPoint { get; set; }

        public override void MouseDown(ViewPortLocation vpl)
        {
            base.MouseDown(vpl);
            _pointSelected = false;
            _syncPointSelected = false;

            var viewPort = vpl.ViewPort;
            // The marker is projected so its distance to the click is measured in viewport units.
            var test = MapHelper.LocationPointToViewportPoint(currentPoint);

            var dist = GeometryHelper.PointDistance(ref viewPort, ref test);
            Console.WriteLine($"Distance: {dist}");
            if (dist < 15)
            {
                double dis = double.MaxValue;
                // Unlike the hit test above, this compares location points with no projection, so
                // the nearest time entry is picked geographically. TimePointData must be set, or
                // the loop throws.
                MovedStartTimePointPair = GetClosestPoint(currentPoint, TimePointData, out dis);
                // The drag starts where the marker stands, so a release without a move keeps it there.
                MovedPoint = currentPoint;
                _pointSelected = true;
                Console.WriteLine("POINT SELECTED");
            }

            // The marker wins when both it and a sync point are close to the click.
            if (!_pointSelected)
            {
                double distance2 = double.MaxValue;
                // SyncPoints must be set before a click that misses the marker, because it is
                // enumerated here. An empty list gives null with distance MaxValue, which fails
                // the check below, so the null is never dereferenced.
                CurrentSyncPoint = GetClosestSyncPoint(viewPort, SyncPoints, out distance2);
                Console.WriteLine($"Distance2: {distance2}");
                if (distance2 < 5)
                {
                    // Likewise a sync point: only a drag off the path deletes it.
                    MovedSyncPoint = CurrentSyncPoint.SyncPoint;
                    _syncPointSelected = true;
                    Console.WriteLine("SYNCPOINT SELECTED");
                }
                else
                {
                    // Clearing the selection stops AddCorners from drawing a selected sync point.
                    CurrentSyncPoint = null;
                }
            }
            Redraw();
        }

        public override void MouseMove(ViewPortLocation vpl, MouseEventArgs e)
        {
            base.MouseMove(vpl, e);
            if (_pointSelected)
            {
                double movedDistance = double.MaxValue;
                // ConvertToPoint gives (longitude, latitude), the same space as flattenedPoints.
                MovedPoint = GetPointCloseToPath(vpl.Location.ConvertToPoint(), out movedDistance);
                if (MovedPoint != null)
                {
                    MoveCurrentPoint(MovedPoint.Value, false);
                }
                else
                {
                    // Off the route, the marker falls back to the position of the time entry it
                    // was dragged from.
                    var originalPoint =
                        videoWaySyncObject.GetTimePointPosition((int) MovedStartTimePointPair.Key);
                    MoveCurrentPoint(originalPoint, false);
                }
                // Marking the event handled keeps later routed handlers from acting on this drag.
                e.Handled = true;
            }
            else if (_syncPointSelected)
            {
                double movedDistance = double.MaxValue;
                MovedSyncPoint = GetPointCloseToPath(vpl.Location.ConvertToPoint(), out movedDistance);
                if (MovedSyncPoint != null)
                {
                    MoveSyncPoint(MovedSyncPoint.Value, false);
                }
                else
                {
                    MovedSyncPoint = null;
                }
                e.Handled = true;
            }
            Redraw();
        }

        private void MoveSyncPoint(Point point, bool p)
        {
            if (MovedSyncPoint != null)
            {
                MovedSyncPoint = point;
            }
        }

        public override void MouseUp(ViewPortLocation vpl)
        {
            base.MouseUp(vpl);
            if (_pointSelected)
            {
                if (MovedPoint != null)
                {
                    // A drop on the route stores a fix point for the start entry's time at the new
                    // position.
                    videoWaySyncObject.AddNewFixPoint(MovedStartTimePointPair.Key, MovedPoint.Value, false);
                    timePointData = videoWaySyncObject.PointTimeData;
                    SyncPoints = videoWaySyncObject.VideoSyncPoints;
                }
                else
                    videoWaySyncObject.DeleteFixPoint(MovedStartTimePointPair.Key);
                timePointData = videoWaySyncObject.PointTimeData;
                SyncPoints = videoWaySyncObject.VideoSyncPoints;
                _pointSelected = false;
                Redraw();
            }else if (_syncPointSelected)
            {
                // A sync point released off the route is deleted by its Id.
                if (MovedSyncPoint == null)
                    videoWaySyncObject.DeleteFixPoint(CurrentSyncPoint.Id);
                timePointData = videoWaySyncObject.PointTimeData;
                SyncPoints = videoWaySyncObject.VideoSyncPoints;
                // The marker is placed again from CurrentTime against the reloaded table.
                CurrentPoint = videoWaySyncObject.GetTimePointPosition((int)CurrentTime);
                MovedSyncPoint = null;
                _syncPointSelected = false;
                Redraw();
            }
        }

        /// <summary>
        /// Writes the field, not the property, so no redraw happens here; MouseMove redraws once at
        /// its end.
        /// </summary>
        private void MoveCurrentPoint(Point position, bool finalise)
        {
            currentPoint = position;
        }

        /// <summary>
        /// Draws the sync points as hover markers, then the current marker, then the dragged sync
        /// point as selected. The sync point being dragged is left out of the first group, so it
        /// appears only at its moved spot, and not at all while MovedSyncPoint is null.
        /// </summary>
        protected override void AddCorners(DisplayState state)
        {
            if (SyncPoints != null)
            {
                foreach (var syncPoint in SyncPoints)
                {
                    if (_syncPointSelected && CurrentSyncPoint != null && syncPoint.Id == CurrentSyncPoint.Id)
                         continue;
                    state.Corners.Add(new Marker
                    {
                        Mode = DisplayModes.Hover,
                        Position = syncPoint.SyncPoint,
                        Style=MarkerStyles.BigCircle
                    });

                }
            }
            state.Corners.Add(new Marker
            {
                Mode = DisplayModes.Current,
                Position = currentPoint,
                Style = MarkerStyles.BigCircle
            });

            if (CurrentSyncPoint != null)
            {
                if (MovedSyncPoint != null)
                {
                    state.Corners.Add(new Marker
                    {
                        Mode = DisplayModes.Selected,
                        Position = MovedSyncPoint.Value,
                        Style = MarkerStyles.BigCircle
                    });

                }
            }

        }

        internal void InitVideoSync()
        {
            // The route is read once here, so later route changes reach snapping only after
            // another call or a FlattenedPoints assignment.
            flattenedPoints = State.GetFlattenedPoints();
            Redraw();
        }

        /// <summary>
        /// Returns the foot of the perpendicular on the closest flattened segment, or null beyond
        /// 15 units. The distance is measured with the segments and the position projected into
        /// the viewport; the foot is computed on the unprojected segment. With fewer than two points
        /// the loop never runs, so the result is always null.
        /// </summary>
        public Point? GetPointCloseToPath(Point position, out double distance)
        {
            var viewport = MapHelper.LocationPointToViewportPoint(position);

            Point firstPoint = new Point(double.NaN, double.NaN);
            Point secondPoint = new Point(double.NaN, double.NaN);
            double minDistance = double.MaxValue;
            var points = flattenedPoints.ToList();
            for (var i = 0; i < points.Count() - 1; i++)
            {
                var line = MapHelper.LocationPointToViewportPoint(points[i]);
                var nextLine = MapHelper.LocationPointToViewportPoint(points[i + 1]);
                var distanceToLine = GeometryHelper.NormalDistanceClipped(ref line, ref nextLine, ref viewport);
                if (distanceToLine < minDistance)
                {
                    minDistance = distanceToLine;
                    firstPoint = points[i];
                    secondPoint = points[i + 1];
                }
            }

            distance = minDistance;
            if (minDistance > 15)
            {
                return null;
            }
            // Reaching here means some segment was within 15 units, so firstPoint and secondPoint
            // hold real points, not the NaN placeholders.
            return GeometryHelper.Normal(ref firstPoint, ref secondPoint, ref position);
        }

        /// <summary>
        /// Compares the raw points in whatever space the caller uses, and ties keep the first entry
        /// found. An empty table gives key -1 with a default point and distance MaxValue.
        /// </summary>
        public KeyValuePair<long, Point> GetClosestPoint(Point position, Dictionary<long, Point> timePoints, out double distance)
        {
            var closestPair = new KeyValuePair<long, Point>(-1,new Point());
            var minDistance = double.MaxValue;
            foreach (var pair in timePoints)
            {
                var timePosition = pair.Value;
                var dist = GeometryHelper.PointDistance(ref position, ref timePosition);
                if (dist < minDistance)
                {
                    minDistance = dist;
                    closestPair = pair;
                }
            }
            distance = minDistance;
            if (minDistance == double.MaxValue)
                return new KeyValuePair<long, Point>(-1, new Point());
            return closestPair;
        }

        /// <summary>
        /// position must be a viewport point, because each sync point is projected before the
        /// comparison. An empty list gives null, and ties keep the first entry found.
        /// </summary>
        public VideoSyncPoint GetClosestSyncPoint(Point position, List<VideoSyncPoint> syncPoints, out double distance)
        {
            VideoSyncPoint closestPair = null;
            var minDistance = double.MaxValue;
            foreach (var pair in syncPoints)
            {
                var syncPosition = MapHelper.LocationPointToViewportPoint(pair.SyncPoint);
                var dist = GeometryHelper.PointDistance(ref position, ref syncPosition);
                if (dist < minDistance)
                {
                    minDistance = dist;
                    closestPair = pair;
                }
            }
            distance = minDistance;
            if (minDistance == double.MaxValue)
                return null;
            return closestPair;
        }
    }
}
