/*
 * Edits how a video maps onto the route. The user drags the current-position marker or a sync
 * point along the flattened route, and release writes the change into VideoWaySyncObject. Dragged
 * items are projected onto the nearest piece of the route. A position farther than
 * PointDeleteDistance from the route gives null, and on release that deletes the fix point instead
 * of moving it. After each change, TimePointData and SyncPoints are reloaded from
 * VideoWaySyncObject. InitVideoSync must run before any drag so that FlattenedPoints is set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Microsoft.Maps.MapControl.WPF;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Controls;
using System.Windows.Shapes;
using TALVEVO.TourManagerV3.TourEditor.Enums;
using static TALVEVO.TourManager.Classes.ViewPortLocationExt;
using GeoCoordinates;
using TALVEVO.TourManagerV3.TourEditor.Helper;
using TALVEVO.TourManagerV3.TourEditor.Segments;
using TALVEVO.TourManagerV3.TourEditor.VideoSync;
using Point = System.Windows.Point;
using MapHelper = TALVEVO.TourManager.Classes.MapHelper;

namespace TALVEVO.TourManagerV3.TourEditor.StateHandler
{
    public class VideoSyncStateHandler : StateHandler
    {
        /// <summary>
        /// Route polyline onto which drag positions are projected; set by InitVideoSync.
        /// </summary>
        public IEnumerable<Point> FlattenedPoints { get; set; }

        /// <summary>
        /// Setting this property or CurrentPoint redraws at once. The handler itself writes the
        /// backing fields directly and calls Redraw once at the end of each mouse event.
        /// </summary>
        public Dictionary<long, Point> TimePointData
        {
            get { return _timePointData; }
            set
            {
                _timePointData = value;
                this.Redraw();
            }
        }

        public Point CurrentPoint
        {
            get { return _currentPoint; }
            set
            {
                _currentPoint = value;
                this.Redraw();
            }
        }

        private bool _pointSelected = false;
        private bool _syncPointSelected = false;

        /// <summary>
        /// Projected position of the dragged marker; null while the marker is off the route.
        /// </summary>
        public Point? MovedPoint { get; set; }

        public VideoWaySync VideoWaySyncObject { get; set; }

        public long CurrentTime { get; set; }

        public KeyValuePair<long, Point> MovedTimePointPair { get; set; }

        /// <summary>
        /// Time point nearest the marker at the press; its key is the time that a marker drag ties
        /// to the new position, or that gets deleted.
        /// </summary>
        public KeyValuePair<long, Point> MovedStartTimePointPair { get; set; }

        public List<VideoSyncPoint> SyncPoints { get; set; }

        /// <summary>
        /// Projected position of the dragged sync point; null while it is off the route, which on
        /// release deletes it.
        /// </summary>
        public Point? MovedSyncPoint { get; set; }

        public VideoSyncPoint CurrentSyncPoint { get; set; }

        /// <summary>
        /// Largest distance, in the units of the flattened points, at which a position still counts
        /// as on the route.
        /// </summary>
        private const double PointDeleteDistance = 0.0002;

        private Point _currentPoint;
        private Dictionary<long, Point> _timePointData;
        private VideoSyncPoint _originalSyncPoint;

        public override void MouseDown(ViewPortLocation vpl, MouseEventArgs e)
        {
            // Without sync points the press is ignored entirely, including the base call, so
            // IsDown stays false and moves do nothing.
            if (this.SyncPoints == null || this.SyncPoints.Count == 0) return;
            base.MouseDown(vpl, e);

            _pointSelected = false;
            _syncPointSelected = false;
            // A press starts a new drag from the pressed item's own position (set below), so a
            // release without a move leaves it where it is; only a drag off the route deletes.
            MovedPoint = null;
            MovedSyncPoint = null;

            var currentPos = new Point(vpl.Location.Longitude, vpl.Location.Latitude);

            // The hit test is in viewport pixels, so the marker and the sync points can be hit at
            // any zoom. When the marker is hit, it wins over a sync point under it, because sync
            // points are only tested when the marker is missed.
            if (IsHit(vpl, this._currentPoint))
            {
                double distance;
                this.MovedStartTimePointPair = GetClosestPoint(this._currentPoint, this.TimePointData, out distance);
                this.MovedPoint = this._currentPoint;
                this._pointSelected = true;
            }

            if (!_pointSelected)
            {
                double distance;
                // The guard above makes SyncPoints non-empty, so the closest sync point found here
                // is never null.
                this.CurrentSyncPoint = GetClosestSyncPoint(currentPos, this.SyncPoints, out distance);
                Console.WriteLine($"CurrentSyncPointId: {CurrentSyncPoint.Id}");
                if (IsHit(vpl, CurrentSyncPoint.SyncPoint))
                {
                    this.MovedSyncPoint = CurrentSyncPoint.SyncPoint;
                    this._syncPointSelected = true;
                }
                else
                {
                    this.CurrentSyncPoint = null;
                }
            }

            this.Redraw();
        }

        public override void MouseMove(ViewPortLocation vpl, MouseEventArgs e)
        {
            if (!State.IsDown) return;

            base.MouseMove(vpl, e);

            double distance;

            if (_pointSelected)
            {
                // Off the route the marker falls back to the position of the time it was picked
                // at, while MovedPoint stays null.
                MovedPoint = GetPointCloseToPath(vpl.Location.ConvertToPoint(), out distance);


                if (MovedPoint != null) MoveCurrentPoint(this.MovedPoint.Value);
                else
                {
                    var p = this.VideoWaySyncObject.GetTimePointPosition((int)this.MovedStartTimePointPair.Key);

                    MoveCurrentPoint(p);
                }


                if (e != null) e.Handled = true;
            }
            else if (_syncPointSelected)
            {
                // An off-route sync point is not placed anywhere new; MovedSyncPoint stays null
                // until the pointer returns to the route.
                MovedSyncPoint = GetPointCloseToPath(vpl.Location.ConvertToPoint(), out distance);
                if (MovedSyncPoint != null)
                {
                    MoveSyncPoint(MovedSyncPoint.Value);
                }
                else
                {
                    MovedSyncPoint = null;
                }
                if (e != null) e.Handled = true;
            }

            this.Redraw();


        }

        /// <summary>
        /// Whether the press lies within the marker's radius (about 8 pixels) of a route position.
        /// </summary>
        private static bool IsHit(ViewPortLocation vpl, Point lonLat)
        {
            var position = vpl.ViewPort;
            var target = MapHelper.LocationPointToViewportPoint(lonLat);
            return GeometryHelper.PointDistance(ref position, ref target) < 8;
        }

        private void MoveSyncPoint(Point point)
        {
            if (MovedSyncPoint != null)
            {
                MovedSyncPoint = point;
            }
        }

        public override void MouseUp(ViewPortLocation vpl, MouseEventArgs e)
        {
            base.MouseUp(vpl, e);

            if (_pointSelected)
            {
                if (MovedPoint != null)
                {
                    // Ties the picked time to the new position on the route.
                    VideoWaySyncObject.AddNewFixPoint(MovedStartTimePointPair.Key, MovedPoint.Value, false);
                    this._timePointData = VideoWaySyncObject.PointTimeData;

                    this.SyncPoints = VideoWaySyncObject.VideoSyncPoints;
                }
                else
                {
                    // Released off the route: the fix point at the picked time is removed.
                    VideoWaySyncObject.DeleteFixPoint(MovedStartTimePointPair.Key, false);
                }

                this._timePointData = VideoWaySyncObject.PointTimeData;

                this.SyncPoints = VideoWaySyncObject.VideoSyncPoints;

                this._pointSelected = false;
                this.Redraw();
            }
            else if (_syncPointSelected)
            {
                if (MovedSyncPoint == null)
                {
                    VideoWaySyncObject.DeleteFixPoint(CurrentSyncPoint.Id, false);
                }
                else
                {
                    // A move is a delete followed by an add under the same id, so the sync point
                    // keeps its identity.
                    long movePointCurrentId = CurrentSyncPoint.Id;

                    VideoWaySyncObject.DeleteFixPoint(movePointCurrentId, true);

                    VideoWaySyncObject.AddNewFixPoint(movePointCurrentId, MovedSyncPoint.Value, false);
                }

                this._timePointData = VideoWaySyncObject.PointTimeData;
                this.SyncPoints = VideoWaySyncObject.VideoSyncPoints;

                // Goes through the setter, so the current marker is recomputed for CurrentTime
                // from the updated data and redrawn.
                CurrentPoint = VideoWaySyncObject.GetTimePointPosition((int)this.CurrentTime);
                MovedSyncPoint = null;
                _syncPointSelected = false;

                this.Redraw();
            }
        }

        private void MoveCurrentPoint(Point position)
        {
            this._currentPoint = position;
        }

        protected override void AddCorners(DisplayState state)
        {
            // Does not call the base, so the route's corner markers are not drawn in this mode.
            if (this.SyncPoints != null)
            {
                foreach (var syncPoint in SyncPoints)
                {
                    // The sync point being dragged is left out here and drawn at its moved
                    // position below; while it is off the route it is not drawn at all.
                    if (!_syncPointSelected || CurrentSyncPoint == null || syncPoint.Id != CurrentSyncPoint.Id )
                    {
                        state.Corners.Add(new Marker()
                        {
                            Mode = DisplayModes.Hover,
                            Position = syncPoint.SyncPoint,
                            Style = MarkerStyles.BigCircle
                        });
                    }
                }
            }
            // The current-position marker is always added, whether or not sync points exist.
            state.Corners.Add(new Marker()
            {
                Mode = DisplayModes.Current,
                Position = this._currentPoint,
                Style = MarkerStyles.BigCircle
            });
            if (CurrentSyncPoint != null)
            {
                if (MovedSyncPoint != null)
                {
                    state.Corners.Add(new Marker()
                    {
                        Mode = DisplayModes.Selected,
                        Position = this.MovedSyncPoint.Value,
                        Style = MarkerStyles.BigCircle
                    });
                }
            }

        }

        internal void InitVideoSync()
        {
            this.FlattenedPoints = State.GetFlattenedPoints();
            this.Redraw();
        }

        /// <summary>
        /// The Point on the Path closest to the given position.
        /// If there is no point close enough null will be returned.
        /// </summary>
        public Point? GetPointCloseToPath(Point position, out double distance)
        {
            // NaN marks that no piece has been found yet; these values are used only once some
            // distance beats double.MaxValue.
            Point lineStart = new Point(double.NaN, double.NaN);
            Point lineEnd = new Point(double.NaN, double.NaN);

            double currentDist = double.MaxValue;

            List<Point> flattenedList = this.FlattenedPoints.ToList();
            // Each pair of consecutive points forms one piece. With fewer than two points no piece
            // exists, currentDist stays double.MaxValue and null is returned.
            for (int i = 0; i < flattenedList.Count() - 1; i++)
            {
                Point startPoint = flattenedList[i];
                Point endPoint = flattenedList[i + 1];
                double dist = GeoCoordinates.GeometryHelper.NormalDistanceClipped(ref startPoint, ref endPoint, ref position);

                // The strict comparison keeps the first piece among equal distances.
                if (dist < currentDist)
                {
                    currentDist = dist;
                    lineStart = startPoint;
                    lineEnd = endPoint;
                }
            }

            distance = currentDist;
            Console.WriteLine($"Entfernung: {currentDist}");

            // Example: with pieces at distances 0.0001 and 0.0003, the first is chosen and its
            // projection returned; if every piece lay farther than 0.0002, null would be returned.
            if (currentDist > PointDeleteDistance)
            {
                return null;
            }

            // Returns the point that GeometryHelper.Normal computes from the chosen piece and the
            // position.
            return GeoCoordinates.GeometryHelper.Normal(ref lineStart, ref lineEnd, ref position);
        }

        public KeyValuePair<long, Point> GetClosestPoint(Point position, Dictionary<long, Point> timePoints, out double distance)
        {
            // Key -1 with the origin is the result for an empty dictionary, in which case distance
            // also stays double.MaxValue.
            var closestPair = new KeyValuePair<long, Point>(-1, new Point());
            double dist = Double.MaxValue;

            foreach (var pair in timePoints)
            {
                Point point = pair.Value;
                double d = GeometryHelper.PointDistance(ref position, ref point);

                if (d < dist)
                {
                    dist = d;
                    closestPair = pair;
                }
            }

            distance = dist;

            if (dist == Double.MaxValue)
            {
                return new KeyValuePair<long, Point>(-1, new Point());
            }

            return closestPair;
        }

        public VideoSyncPoint GetClosestSyncPoint(Point position, List<VideoSyncPoint> syncPoints, out double distance)
        {
            VideoSyncPoint closestSyncPoint = null;
            double dist = Double.MaxValue;

            // Linear scan: the first sync point among equal distances wins, and an empty list
            // gives null with distance double.MaxValue.
            foreach (var syncPoint in syncPoints)
            {
                Point point = syncPoint.SyncPoint;
                double d = GeometryHelper.PointDistance(ref position, ref point);

                if (d < dist)
                {
                    dist = d;
                    closestSyncPoint = syncPoint;
                }
            }

            distance = dist;

            if (dist == Double.MaxValue)
            {
                return null;
            }

            return closestSyncPoint;
        }
    }
}
