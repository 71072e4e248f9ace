/*
 * Assigns a map position to every time index of a tour's video by spreading the indexes along a
 * route polyline. Sync points pin chosen indexes to route positions: index 0 to the first route
 * point, the highest index to the last, and any stored points in between. Each stored point is
 * inserted into OriginalGraph as a vertex so it can be found by exact equality. CalculateData
 * rebuilds PointTimeData between each consecutive pair of sync points in index order. Adding or
 * deleting a sync point changes the route, recalculates and writes to the database, and
 * SavePoints2Db replaces the tour's stored points with these positions plus elevations fetched in
 * parallel batches.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using static Norrelix.Log.Producer.Logging;
using Norrelix.Mvvm.ViewModel;
using Database;
using Exchange.Export;
using GeoCoordinates;
using Microsoft.Maps.MapControl.WPF;

namespace TALVEVO.TourManager.Classes
{
    /// <summary>
    /// Pins one time index (Id) to a route point; CompareTo orders by Id, so List.Sort puts sync
    /// points in time order.
    /// </summary>
    public class VideoSyncPoint : IComparable
    {
        public long Id { get; set; }
        public Point SyncPoint { get; set; }

        public int CompareTo(object obj)
        {
            var p = obj as VideoSyncPoint;
            return Id.CompareTo(p.Id);
        }
    }

    public class VideoWaySync
    {
        private readonly int _currentTourId;
        private readonly bool _showSave = true;
        /// <summary>
        /// True only while the constructor replays stored sync points, so CalculateData runs once
        /// after all of them are added and sorted rather than once per point.
        /// </summary>
        private readonly bool _isLoading;

        /// <summary>
        /// Throws when the tour does not exist. originalWay must hold at least one point, because
        /// the start and end sync points take its first and last elements.
        /// </summary>
        public VideoWaySync(int tourId, List<Point> originalWay)
        {
            _showSave = false;
            List<TblTourSyncPoints> syncList = null;
            using (var con = new TalvevoDb())
            {
                var t = con.TblTours.FirstOrDefault(t1 => t1.Id == tourId);
                if (t != null)
                {
                    // A video length of 120 gives time indexes 0..120, so 121 points; a length of
                    // 0 or less still gives a start index and an end index.
                    TimePointsCount = t.TblVideo360Container.VideoLength > 0 ? t.TblVideo360Container.VideoLength + 1 : 2;
                    syncList = t.TblTourSyncPoints.ToList();
                }
                else
                {
                    throw new Exception("Ungültige Tour Id!");
                }
            }

            _currentTourId = tourId;
            OriginalGraph = originalWay;

            var start = new VideoSyncPoint
            {
                Id = 0,
                SyncPoint = OriginalGraph.First()
            };
            var ende = new VideoSyncPoint
            {
                Id = TimePointsCount - 1,
                SyncPoint = OriginalGraph.Last()
            };

            VideoSyncPoints = new List<VideoSyncPoint> {start, ende};
            _isLoading = true;
            foreach (var timeSync in syncList)
            {
                // Stored points are replayed with isLoading set, so any that no longer lie on the
                // route are deleted from the database instead of being added.
                AddNewFixPoint(timeSync.TimeId, new Point(timeSync.Latitude, timeSync.Longitude), true);
            }
            VideoSyncPoints.Sort();
            _isLoading = false;
            CalculateData();

            _showSave = true;
        }

        public long TimePointsCount { get; set; }
        public List<VideoSyncPoint> VideoSyncPoints { get; set; }

        /// <summary>
        /// Maps each time index to its calculated position. CalculateData replaces the whole
        /// dictionary, so a reference taken earlier keeps the old positions.
        /// </summary>
        public Dictionary<long, Point> PointTimeData = new Dictionary<long, Point>();
        public List<Point> OriginalGraph { get; set; }

        /// <summary>
        /// Replaces all stored points of the tour with the entries of PointTimeData in enumeration
        /// order, each with an elevation. Any failure is logged and rethrown as a new exception
        /// carrying the message, and SaveChanges is then not reached.
        /// </summary>
        public void SavePoints2Db()
        {
            using (var context = new TalvevoDb())
            {
                var dbTour = context.TblTours.FirstOrDefault(t => t.Id == _currentTourId);

                dbTour.TblTourPoints.Clear();
                var n = "";
                try
                {
                    // For a circular course the first position is appended under the next key when
                    // the route does not already end there; this changes PointTimeData itself. An
                    // error here, such as an empty dictionary, is only logged.
                    if (dbTour.IsCircularCourse)
                    {
                        try
                        {
                            var first = PointTimeData.First();
                            var last = PointTimeData.Last();
                            if (last.Value.X != first.Value.X || last.Value.Y != first.Value.Y)
                            {
                                PointTimeData.Add(last.Key + 1, new Point(first.Value.X, first.Value.Y));
                            }
                        }
                        catch (Exception e)
                        {
                            Log.LogError("SavePoints2Db Exception für Rundkurs für Tour mit Id " + _currentTourId + ": " +
                                         Environment.NewLine + "Folgende Exception ist augetreten: " +
                                         Environment.NewLine + e.ToStringRecursive());
                        }
                    }

                    Log.LogInfo("Video Sync für Tour " + dbTour.Id + " mit Altitudeberechnung wird durchgeführt...");
                    double maxPointsPerRequest = 50;
                    // 121 points give ceil(121 / 50) = 3 batches, covering positions 0-49, 50-99
                    // and 100-120.
                    var loopCount = (int)Math.Ceiling(PointTimeData.Count / maxPointsPerRequest);

                    var bags = new List<List<Location>>();
                    // One slot per batch: each parallel iteration writes only its own index, so
                    // the loop below keeps the original order whatever order the batches finish
                    // in.
                    for (var c = 0; c < loopCount; c++)
                    {
                        bags.Add(new List<Location>());
                    }

                    Parallel.For(0, loopCount, (index, loopState) =>
                    {
                        int from = index * (int)maxPointsPerRequest;
                        int to = (((index + 1) * ((int) maxPointsPerRequest)));
                        // Selects by enumeration position, not by key.
                        var points = PointTimeData.Where((x, i) => i >= from && i < to).Select(x => x.Value).ToList();
                        try
                        {
                            var locations = MapHelper.GetAltV2(points, index, from, to);
                            bags[index] = locations;
                        }
                        catch (Exception e)
                        {
                            // A failed batch fails the export: the stored route stays as it was.
                            Log.LogError(e.ToStringRecursive());
                            // Parallel.For gathers rethrown exceptions into an AggregateException,
                            // which reaches the outer catch.
                            throw;
                        }
                    });

                    foreach (var bag in bags)
                    {
                        foreach (var location in bag)
                        {
                            var p = new TblCoordinates
                            {
                                Vector = new ExVector
                                {
                                    Alt = location.Altitude,
                                    Lat = location.Latitude,
                                    Lon = location.Longitude
                                },
                                TourId = dbTour.Id
                            };
                            dbTour.TblTourPoints.Add(p);
                        }
                    }

                    context.SaveChanges();
                    return;
                }
                catch (Exception ex)
                {
                    var errMsg = "SavePoints2Db Crash für Tour mit Id " + _currentTourId + ": " +
                                 Environment.NewLine +
                                 "Folgende Punkte sollten hinzugefügt werden: " + Environment.NewLine + Environment.NewLine +
                                 n + Environment.NewLine + Environment.NewLine + "Folgende Exception ist augetreten: " +
                                 Environment.NewLine + ex;
                    Log.LogError(errMsg);
                    throw new Exception(errMsg);
                }
            }
        }

        public Point GetTimePointPosition(int pointTimeId)
        {
            // Returns the default Point (0,0) when the index has no calculated position.
            Point p;
            PointTimeData.TryGetValue(pointTimeId, out p);
            return p;
        }

        /// <summary>
        /// Walks the sync points in Id order and, for each consecutive pair, collects the route
        /// vertices from the one equal to the earlier point through the one equal to the later
        /// point. UniformPoints then spreads the indexes between them over that stretch. Exact
        /// Point equality is why sync points are inserted into OriginalGraph. The later point must
        /// follow the earlier one along the route; otherwise the scan stops before collecting
        /// anything.
        /// </summary>
        private void CalculateData()
        {
            if (_isLoading)
                return;
            PointTimeData = new Dictionary<long, Point>();
            VideoSyncPoint lastPoint = null;
            foreach (var syncPoint in VideoSyncPoints)
            {
                if (lastPoint == null)
                {
                    lastPoint = syncPoint;
                    continue;
                }
                var currentPoint = syncPoint;
                VideoSyncPoint lstPoint = lastPoint;
                var startEndPoints = new List<Point>();
                var found = false;
                foreach (var point in OriginalGraph)
                {
                    if (point == lstPoint.SyncPoint)
                        found = true;
                    if (found)
                        startEndPoints.Add(point);
                    if (point == currentPoint.SyncPoint)
                        break;
                }

                //jetzt punkte zw diesen Punkten ermitteln.
                var maxPoints = currentPoint.Id - lstPoint.Id - 1;
                // Ids 10 and 20 give maxPoints 9, the indexes strictly between them; the returned
                // list starts with the earlier sync point itself.
                var calculatedPoints = UniformPoints(startEndPoints, maxPoints);
                var idx = 0;
                foreach (var p in calculatedPoints)
                {
                    // Keys run from the earlier sync point's Id upward; the final point's Id is
                    // added after the loop.
                    PointTimeData.Add(lstPoint.Id + idx, p);
                    idx++;
                }
                lastPoint = syncPoint;
            }
            // The indexer sets or overwrites, unlike Add, so the final sync point's own coordinate
            // is what its Id maps to.
            if (lastPoint != null)
                PointTimeData[lastPoint.Id] = lastPoint.SyncPoint;
        }

        /// <summary>
        /// First sums the Euclidean lengths of the stretch, then steps along it in equal parts of
        /// total / maxPoints, starting with the first vertex. For a straight stretch of length 9
        /// and maxPoints 9 the step is 1 and the single segment gets interval 9. Points at
        /// distances 1 through 9 are added, ten points in all. Each later segment is measured from
        /// the last generated point rather than from its own start vertex.
        /// </summary>
        private List<Point> UniformPoints(List<Point> startEndPoints, long maxPoints)
        {
            Point? lastPoint = null;
            double gesamt = 0;
            var result = new List<Point>();

            foreach (var startEndPoint in startEndPoints)
            {
                if (lastPoint == null)
                {
                    lastPoint = startEndPoint;
                    continue;
                }
                var dx = calcDistance(lastPoint.Value, startEndPoint);
                gesamt += dx;
                lastPoint = startEndPoint;
            }

            lastPoint = null;
            var gleichschritt = gesamt / maxPoints;

            foreach (var startEndPoint in startEndPoints)
            {
                if (lastPoint == null)
                {
                    lastPoint = startEndPoint;
                    result.Add(lastPoint.Value);
                    continue;
                }

                var dx = calcDistance(lastPoint.Value, startEndPoint);

                var multiplyer = 1;
                gesamt = gesamt*multiplyer;
                dx = dx*multiplyer;

                // The segment's share of maxPoints by length; the loop below truncates it, so 4.7
                // yields four points.
                var interval = maxPoints / gesamt * dx;

                for (var i = 1; i <= interval; i++)
                {
                    result.Add(CalculatePoint(lastPoint.Value, startEndPoint, gleichschritt * i));
                }

                lastPoint = result.Last();
            }
            return result;
        }

        /// <summary>
        /// Moves distance units from a toward b along their line; a distance longer than a-b goes
        /// past b.
        /// </summary>
        private Point CalculatePoint(Point a, Point b, double distance)
        {
            var dx = b.X - a.X;
            var dy = b.Y - a.Y;
            var ratio = distance/Math.Sqrt(dx*dx + dy*dy);
            dx *= ratio;
            dy *= ratio;
            return new Point(a.X + dx, a.Y + dy);
        }

        /// <summary>
        /// Plain Euclidean distance in coordinate units, not a distance on the earth's surface.
        /// </summary>
        private double calcDistance(Point a, Point b)
        {
            var dx = b.X - a.X;
            var dy = b.Y - a.Y;
            return Math.Sqrt(dx*dx + dy*dy);
        }

        /// <summary>
        /// Inserts the coordinate into the route before the end vertex of the first segment it lies
        /// on, within 1e-6 as GeometryHelper.NormalDistanceClipped measures it. It then adds a new
        /// sync point or moves the one with that Id, recalculates, and writes to the database
        /// unless loading. Returns false when the Id is 0 and already present, or when the
        /// coordinate lies on no segment.
        /// </summary>
        public bool AddNewFixPoint(long pointTimeId, Point newGoeCoordinate, bool isLoading)
        {
            // Index 0 belongs to the start point created in the constructor, so it cannot be
            // redefined; other existing Ids are moved further below.
            if (pointTimeId == 0 && VideoSyncPoints.Any(x => x.Id == pointTimeId))
                return false;

            Point? lastPoint = null;
            var addPointIndex = -1;
            for (var i = 0; i < OriginalGraph.Count; i++)
            {
                var currentPoint = OriginalGraph[i];
                if (lastPoint == null)
                {
                    lastPoint = currentPoint;
                    continue;
                }

                Point p1 = lastPoint.Value,
                    p2 = currentPoint;
                var dist = GeometryHelper.NormalDistanceClipped(ref p1, ref p2, ref newGoeCoordinate);
                if (Math.Abs(dist) < 0.000001)
                {
                    // i is the end vertex of the matching segment: a point on the segment between
                    // vertices 2 and 3 gives 3 and is inserted after vertex 2.
                    addPointIndex = i;
                    break;
                }
                lastPoint = currentPoint;
            }

            if (addPointIndex == -1)
            {
                // While loading, a stored sync point that lies off the route is removed from the
                // database so it is not replayed again.
                if (isLoading)
                {
                    using (var context = new TalvevoDb())
                    {
                        var t = context.TblTours.FirstOrDefault(t1 => t1.Id == _currentTourId);
                        var d = t.TblTourSyncPoints.FirstOrDefault(e => e.TimeId == pointTimeId);
                        if (d != null)
                        {
                            t.TblTourSyncPoints.Remove(d);
                            context.SaveChanges();
                        }
                    }
                }
                return false;
            }

            var newWay = new List<Point>();

            for (var i = 0; i < OriginalGraph.Count; i++)
            {
                newWay.Add(OriginalGraph[i]);
                if (i == addPointIndex - 1)
                {
                    newWay.Add(newGoeCoordinate);
                }
            }
            OriginalGraph = newWay;

            var oldPoint = VideoSyncPoints.FirstOrDefault(x => x.Id == pointTimeId);
            if (oldPoint == null)
            {
                var newPoint = new VideoSyncPoint
                {
                    Id = pointTimeId,
                    SyncPoint = newGoeCoordinate
                };
                VideoSyncPoints.Add(newPoint);
                VideoSyncPoints.Sort();
                CalculateData();

                if (!isLoading)
                {
                    using (var context = new TalvevoDb())
                    {
                        var t = context.TblTours.FirstOrDefault(t1 => t1.Id == _currentTourId);
                        // X is stored as Latitude and Y as Longitude, matching how the constructor
                        // reads them back.
                        t.TblTourSyncPoints.Add(new TblTourSyncPoints
                        {
                            Latitude = newPoint.SyncPoint.X,
                            Longitude = newPoint.SyncPoint.Y,
                            TimeId = (int) newPoint.Id
                        });
                        context.SaveChanges();
                    }
                }
            }
            else
            {
                // Replaces the coordinate but leaves the previously inserted route vertex in
                // place; the stored sync point moves with it.
                oldPoint.SyncPoint = new Point(newGoeCoordinate.X, newGoeCoordinate.Y);
                CalculateData();

                if (!isLoading)
                {
                    using (var context = new TalvevoDb())
                    {
                        var t = context.TblTours.FirstOrDefault(t1 => t1.Id == _currentTourId);
                        var d = t.TblTourSyncPoints.FirstOrDefault(e => e.TimeId == pointTimeId);
                        if (d != null)
                        {
                            d.Latitude = newGoeCoordinate.X;
                            d.Longitude = newGoeCoordinate.Y;
                            context.SaveChanges();
                        }
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Removes the sync point's route vertex, its database record and the in-memory entry. The
        /// database record is removed even when no sync point with that Id is in memory. With
        /// skipRecalculation, PointTimeData keeps the old positions until a later call
        /// recalculates.
        /// </summary>
        public void DeleteFixPoint(long pointTimeId, bool skipRecalculation = false)
        {
            var point = VideoSyncPoints.FirstOrDefault(e => e.Id == pointTimeId);
            if (point != null)
            {
                // Removes the one vertex inserted for the sync point; an original vertex at the
                // same spot stays.
                var tmpS = OriginalGraph.Where(p => p == point.SyncPoint).Take(1).ToList();
                foreach (var p in tmpS)
                {
                    OriginalGraph.Remove(p);
                }
            }

            using (var context = new TalvevoDb())
            {
                var t = context.TblTours.FirstOrDefault(t1 => t1.Id == _currentTourId);
                var d = t.TblTourSyncPoints.FirstOrDefault(e => e.TimeId == pointTimeId);
                if (d != null)
                {
                    t.TblTourSyncPoints.Remove(d);
                    context.SaveChanges();
                }
            }

            VideoSyncPoints.Remove(point);
            VideoSyncPoints.Sort();
            if (skipRecalculation)
                return;
            CalculateData();
        }

        /// <summary>
        /// Sums the Euclidean lengths of consecutive segments; the result is 0 for fewer than two
        /// points.
        /// </summary>
        private double CalculateWay(List<Point> startEndPoints)
        {
            Point? lastPoint = null;
            double gesamt = 0;

            foreach (var startEndPoint in startEndPoints)
            {
                if (lastPoint == null)
                {
                    lastPoint = startEndPoint;
                    continue;
                }
                var dx = CalcDistance(lastPoint.Value, startEndPoint);
                gesamt += dx;
                lastPoint = startEndPoint;
            }
            return gesamt;
        }

        private static double CalcDistance(Point a, Point b)
        {
            var dx = b.X - a.X;
            var dy = b.Y - a.Y;
            return Math.Sqrt(dx * dx + dy * dy);
        }
    }
}
