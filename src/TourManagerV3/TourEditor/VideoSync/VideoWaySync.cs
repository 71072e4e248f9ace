using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Database;
using GeoCoordinates;
using TALVEVO.TourManagerV3.TourEditor.Helper;
using MapHelper = TALVEVO.TourManager.Classes.MapHelper;

namespace TALVEVO.TourManagerV3.TourEditor.VideoSync
{
    /// <summary>
    /// Maps each time index of the video (a tenth of a second, as the player counts) to a point on
    /// the route; sync points pin given times to given positions and the points between two sync
    /// points are spread evenly along the route.
    /// </summary>
    public class VideoWaySync
    {
        readonly bool _isLoading = false;
        private readonly int _currentTourId;
        public long TimePointsCount { get; set; }
        public List<VideoSyncPoint> VideoSyncPoints { get; set; }
        public List<Point> OriginalGraph { get; set; }

        /// <summary>
        /// Automatically loads the current Tour and its sync Points
        /// </summary>
        /// <param name="tourId"></param>
        /// <param name="originalWay"></param>
        public VideoWaySync(int tourId, List<Point> originalWay)
        {
            _showSave = false;
            long timePointsCount;
            List<TblTourSyncPoints> syncPointsFromDb = null;
            using (TalvevoDb ctx = new TalvevoDb())
            {
                var tour = ctx.TblTours.FirstOrDefault(t => t.Id == tourId);
                if (tour != null)
                {
                    // A video of length n yields n + 1 time points (0 to n); no video, or a zero or
                    // negative length, still gives 2, so the start and end points never share the
                    // same Id.
                    timePointsCount = tour.TblVideo360Container?.VideoLength > 0 ? tour.TblVideo360Container.VideoLength + 1 : 2;
                    syncPointsFromDb = tour.TblTourSyncPoints.ToList();
                }
                else
                    throw new Exception("Ungültige Tour Id!");
            }
            _currentTourId = tourId;
            TimePointsCount = timePointsCount;
            OriginalGraph = originalWay;
            // The first and last route points are always pinned to time 0 and to the last time,
            // so every stored sync point lies between two pinned ends.
            var startPoint = new VideoSyncPoint { Id = 0, SyncPoint = OriginalGraph.First() };
            var endPoint = new VideoSyncPoint { Id = (TimePointsCount - 1), SyncPoint = OriginalGraph.Last() };
            VideoSyncPoints = new List<VideoSyncPoint>();
            VideoSyncPoints.Add(startPoint);
            VideoSyncPoints.Add(endPoint);
            // Blocks CalculateData while stored sync points are replayed, so the data is computed
            // once after all of them are added instead of once per point.
            _isLoading = true;
            foreach (var syncPoint in syncPointsFromDb)
            {
                AddNewFixPoint(syncPoint.TimeId, new Point(syncPoint.Latitude, syncPoint.Longitude), true);
            }
            // CalculateData walks neighbouring pairs, so the list has to be in ascending Id order
            // before it runs.
            VideoSyncPoints.Sort();//Liste sortieren nach aufsteigender Id -> damit man vor und auf jeden Punkt zugreifen kann
            _isLoading = false;

            CalculateData();
            _showSave = true;

        }

        public Dictionary<long, Point> PointTimeData = new Dictionary<long, Point>();
        private readonly bool _showSave = true;

        /// <summary>
        /// Asked after each recalculation whether the route points are exported to the database
        /// now; by default the user is asked.
        /// </summary>
        public Func<bool> ConfirmExport { get; set; } = AskToExport;

        private static bool AskToExport()
        {
            return MessageBox.Show("Sollen die Daten gleich in die Datenbank exportiert werden?", "Frage", MessageBoxButton.YesNo, MessageBoxImage.Question) == MessageBoxResult.Yes;
        }

        
        private void CalculateData()
        {
            if(_isLoading)
                return;
            PointTimeData = new Dictionary<long, Point>();
            VideoSyncPoint lastPoint = null;
            foreach (var videoSyncPoint in VideoSyncPoints)
            {
                if (lastPoint == null)
                    lastPoint = videoSyncPoint;
                else
                {
                    var endPoint = videoSyncPoint;
                    var startPoint = lastPoint;

                    List<Point> segment = new List<Point>();
                    // Route points are compared by exact coordinate equality; a segment runs from
                    // the first point equal to the start sync point up to the point equal to the
                    // end sync point. If the start is never matched, the segment stays empty.
                    bool start = false;
                    foreach (var orPoint in OriginalGraph)
                    {
                        if (orPoint == startPoint.SyncPoint)
                            start = true;
                        if (start)
                            segment.Add(orPoint);
                        if (orPoint == endPoint.SyncPoint)
                            break;
                    }
                    //merken/setzen der Punkte für den aktuellen Segment
                    var pointCount = endPoint.Id - startPoint.Id;
                    var points = UniformPoints(segment, pointCount);
                    int pointIndex = 0;
                    foreach (var point in points)
                    {
                        // Both ends of the segment get their time: the end is the next segment's
                        // start again, at the same position.
                        PointTimeData[startPoint.Id + pointIndex] = point;
                        pointIndex++;
                    }

                    lastPoint = videoSyncPoint;
                }
            }

            // Skipped while the constructor runs, so building the object never shows the export
            // question.
            if (_showSave)
            {
                if (ConfirmExport())
                {
                    SavePoints2Db();
                }
            }

        }

        public void SavePoints2Db()
        {
            using (TalvevoDb ctx = new TalvevoDb())
            {
                var tour = ctx.TblTours.FirstOrDefault(t => t.Id == _currentTourId);
                tour.TblTourPoints.Clear();
                int i = 0;
                double lastAlt = 0;
                string debugString = "";
                try
                {
                    foreach (var vsp in PointTimeData)
                    {
                        // The altitude lookup runs only for every tenth point and the next nine
                        // points reuse that value; with 25 points the lookup runs for points 0, 10
                        // and 20.
                        if (i % 10 == 0)
                        {
                            //Selbst HGT Data abfragen
                            lastAlt = MapHelper.GetAlt(vsp.Value);//Point.Y = Latitude
                        }
                        TblCoordinates coord = new TblCoordinates
                        {
                            TourId = tour.Id,
                            Vector = new Exchange.Export.ExVector
                            {
                                Alt = lastAlt,
                                Lon = vsp.Value.X,
                                Lat = vsp.Value.Y
                            }
                        };
                        debugString += "TblTourPoints " + i + ":  Lat => " + coord.Vector.Lat + " Lon => " + coord.Vector.Lon + " Alt => " + coord.Vector.Alt + Environment.NewLine;

                        tour.TblTourPoints.Add(coord);
                        i++;
                    }
                    ctx.SaveChanges();
                }
                catch (Exception e)
                {
                    // The message carries every point built so far, so a failure can be traced
                    // back to the exact coordinate.
                    var errMsg = "SavePoints2Db Crash für Tour mit Id " + _currentTourId + ": " + Environment.NewLine +  "Folgende Punkte sollten hinzugefügt werden: " + Environment.NewLine + Environment.NewLine + debugString + Environment.NewLine + Environment.NewLine + "Folgende Exception ist augetreten: " + Environment.NewLine + e.ToString();
                    Norrelix.Log.Producer.Logging.Log.LogError(errMsg);
                    throw new Exception(errMsg);
                }
            }
        }

        public Point GetTimePointPosition(int pointTimeId)
        {
            Point position;
            // An unknown second returns the default Point (0,0) instead of throwing.
            PointTimeData.TryGetValue(pointTimeId, out position);
            return position;
        }

        
        /// <summary>
        /// Gleichmäßig zwischen den Punkten verteilen: intervals + 1 points along the route, the
        /// first at its start and the last at its end, equally far apart along the route.
        /// </summary>
        /// <param name="startEndPoints"></param>
        /// <param name="intervals"></param>
        /// <returns></returns>
        private List<Point> UniformPoints(List<Point> startEndPoints, long intervals)
        {
            List<Point> points = new List<Point>();
            if (startEndPoints.Count == 0)
            {
                return points;
            }
            double distance = 0;
            for (int i = 1; i < startEndPoints.Count; i++)
            {
                distance += calcDistance(startEndPoints[i - 1], startEndPoints[i]);
            }

            int piece = 1;
            double pieceStart = 0;
            for (long k = 0; k <= intervals; k++)
            {
                double target = intervals == 0 ? 0 : distance * k / intervals;
                // Moves on to the route piece that holds this distance from the start.
                while (piece < startEndPoints.Count - 1 && pieceStart + calcDistance(startEndPoints[piece - 1], startEndPoints[piece]) < target)
                {
                    pieceStart += calcDistance(startEndPoints[piece - 1], startEndPoints[piece]);
                    piece++;
                }
                if (startEndPoints.Count == 1 || target <= pieceStart)
                {
                    points.Add(startEndPoints[Math.Max(piece - 1, 0)]);
                }
                else
                {
                    points.Add(CalculatePoint(startEndPoints[piece - 1], startEndPoints[piece], target - pieceStart));
                }
            }
            return points;
        }

        private Point CalculatePoint(Point a, Point b, double distance)
        {
            double deltaLongitude = b.X - a.X;
            double deltaLatitude = (b.Y - a.Y);
            // Scales the direction vector to the wanted length; if a and b are equal the divisor
            // is 0 and the result is not a number.
            double ratio = distance / Math.Sqrt(deltaLongitude * deltaLongitude + deltaLatitude * deltaLatitude);

            deltaLongitude *= ratio;
            deltaLatitude *= ratio;

            double x = a.X + deltaLongitude;
            double y = a.Y + deltaLatitude;
            Point newCoord = new Point(x, y);
            return newCoord;
        }


        /// <summary>
        /// Plain Euclidean distance in coordinate degrees, not a distance on the ground.
        /// </summary>
        private double calcDistance(Point a, Point b)
        {
            double tmpLon = b.X - a.X;
            double tmpLat = b.Y - a.Y;
            double distance = Math.Sqrt(tmpLon * tmpLon + tmpLat * tmpLat);
            return distance;
        }

        public bool AddNewFixPoint(long pointTimeId, Point newGoeCoordinate, bool isLoading)
        {
            // Second 0 is already taken by the start point, so it is refused; other existing
            // seconds are moved instead.
            if(pointTimeId == 0 && VideoSyncPoints.Any(x=> x.Id == pointTimeId))
                return false;

            //Wir benötigen den virtuellen Segmentendpunkt, also Start und Endpunkt des Segmentes
            bool isSet = false;
            Point? lastPoint = null;
            int oldGraphPosition = -1;

            //so nun haben wir einen Punkt -> nun suchen wir den Punkt auf dem Linienzug der am nähesten liegt
            //danach fügen wir diesen an dieser stelle in den ursprünglich vorhandenen Linienzug ein.
            //Auch muss die Stelle für die nachfolgenden Berechnungen gespeichert werden.
            for (int i = 0; i < OriginalGraph.Count; i++)
            {
                var point = OriginalGraph[i];

                if (lastPoint==null)
                {
                    lastPoint = point;
                }
                else
                {
                    Point lastPointCopy = lastPoint.Value;
                    Point pointCopy = point;
                    //Normaldistanz testen, aber auf Strecke beschränken

                    double distance = GeometryHelper.NormalDistanceClipped(ref lastPointCopy, ref pointCopy,
                        ref newGoeCoordinate);
                    // Only a point lying on the route (within 1e-6 of a route piece) is accepted
                    // as a sync point.
                    if (Math.Abs(distance) < 0.000001)
                    {
                        oldGraphPosition = i;
                        isSet = true;
                        break;
                    }
                    lastPoint = point;
                }
            }
            //If nichts gefunden worden -> Der gesetzte Punkt ist Schrott
            //Rollback
            if (isSet == false)
            {
                // A stored sync point that no longer lies on the route is removed from the tour's
                // sync points.
                if (isLoading)
                {
                    using (TalvevoDb ctx = new TalvevoDb())
                    {
                        var tour = ctx.TblTours.FirstOrDefault(t => t.Id == _currentTourId);
                        var tourSyncPoint = tour.TblTourSyncPoints.FirstOrDefault(e => e.TimeId == pointTimeId);
                        if (tourSyncPoint != null)
                            tour.TblTourSyncPoints.Remove(tourSyncPoint);
                        ctx.SaveChanges();
                    }
                }
                return false;
            }
            var newGraph = new List<Point>();
            for (int i = 0; i < OriginalGraph.Count; i++)
            {
                newGraph.Add(OriginalGraph[i]);
                // Inserts the new coordinate between the two route points of the piece it lies on,
                // so segment matching in CalculateData can find it by equality.
                if (i == (oldGraphPosition - 1))
                {
                    newGraph.Add(newGoeCoordinate);
                }
            }
            //Punkt eingefügt -> OriginalGraph ist nun der neue Linienzug
            OriginalGraph = newGraph;

            var existingTimePoint = VideoSyncPoints.FirstOrDefault(x => x.Id == pointTimeId);
            if (existingTimePoint == null)
            {
                var newPoint = new VideoSyncPoint { Id = pointTimeId, SyncPoint = newGoeCoordinate };
                VideoSyncPoints.Add(newPoint);
                VideoSyncPoints.Sort();
                CalculateData();

                // While loading, the point already exists in the database, so it is not added a
                // second time.
                if(isLoading == false)
                using (TalvevoDb ctx = new TalvevoDb())
                {
                    var tour = ctx.TblTours.FirstOrDefault(t => t.Id == _currentTourId);
                    tour.TblTourSyncPoints.Add(new TblTourSyncPoints {Latitude = newPoint.SyncPoint.X, Longitude = newPoint.SyncPoint.Y, TimeId = (int)newPoint.Id });
                    ctx.SaveChanges();
                }
            }
            else
            {
                // A second that already has a sync point is moved to the new position and keeps
                // its Id.
                existingTimePoint.SyncPoint = new Point(newGoeCoordinate.X, newGoeCoordinate.Y);
                CalculateData();
                using (TalvevoDb ctx = new TalvevoDb())
                {
                    var tour = ctx.TblTours.FirstOrDefault(t => t.Id == _currentTourId);
                    var tourSyncPoint = tour.TblTourSyncPoints.FirstOrDefault(e => e.TimeId == pointTimeId);
                    if (tourSyncPoint != null)
                    {
                        tourSyncPoint.Latitude = newGoeCoordinate.X;
                        tourSyncPoint.Longitude = newGoeCoordinate.Y;
                        ctx.SaveChanges();
                    }
                }
            }

            return true;
        }

        public void DeleteFixPoint(long pointTimeId, bool skipRecalculation = false)
        {
            // The route's start and end stay pinned to the first and last time.
            if (pointTimeId == 0 || pointTimeId == TimePointsCount - 1)
                return;
            VideoSyncPoint existingTimePoint = VideoSyncPoints.FirstOrDefault(x => x.Id == pointTimeId);
            if (existingTimePoint != null)
            {
                // Removes the one route point inserted for the sync point, so an original route
                // point at the same spot stays; ToList makes a copy, so the list can be changed
                // inside the loop.
                foreach (Point originalGraphEntry in OriginalGraph.ToList().Where(p => p == existingTimePoint.SyncPoint).Take(1))
                {
                    OriginalGraph.Remove(originalGraphEntry);
                }
            }
            using (TalvevoDb ctx = new TalvevoDb())
            {
                var tour = ctx.TblTours.FirstOrDefault(t => t.Id == _currentTourId);
                var tourSyncPoint = tour.TblTourSyncPoints.FirstOrDefault(e => e.TimeId == pointTimeId);
                if (tourSyncPoint != null)
                    tour.TblTourSyncPoints.Remove(tourSyncPoint);
                ctx.SaveChanges();
            }

            // VideoSyncPoints.Remove with null just returns false, so an unknown Id only removes
            // whatever the database holds for it.
            VideoSyncPoints.Remove(existingTimePoint);

            VideoSyncPoints.Sort();//Liste sortieren nach aufsteigender Id -> damit man vor und auf jeden Punkt zugreifen kann
            // Callers that delete several points can skip this step and recalculate once at the
            // end.
            if(skipRecalculation == false)
                CalculateData();
        }

        private double CalculateWay(List<Point> startEndPoints)
        {
            Point? last = null;
            double distance = 0;
            List<Point> points = new List<Point>();
            foreach (Point point in startEndPoints)
            {
                if (!last.HasValue)
                {
                    last = point;
                }
                else
                {
                    distance += CalcDistance(last.Value, point);
                    last = point;
                }
            }

            return distance;
        }

        private static double CalcDistance(Point a, Point b)
        {
            double tmpLon = b.X - a.X;
            double tmpLat = b.Y - a.Y;
            double distance = Math.Sqrt(tmpLon * tmpLon + tmpLat * tmpLat);
            return distance;
        }
    }


}
