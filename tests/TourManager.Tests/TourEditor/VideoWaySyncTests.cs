/*
 * Tests how video times are pinned to a three-point route. Each test creates a tour in a fresh
 * database with a video length of 10, then builds a VideoWaySync over a copy of the route.
 * Positions are checked by interpolation along the route. Stored sync points are checked by
 * loading a new instance, which reads them back from the database. The last test uses the
 * library's VideoWaySync class rather than the tour editor's.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Database;
using TALVEVO.TourManagerV3.TourEditor.VideoSync;
using TourManager.Tests.Data;
using Xunit;

namespace TourManager.Tests.TourEditor
{
    /// <summary>
    /// Pinning video times to the route: a video of 10 tenths of a second on an L-shaped route.
    /// </summary>
    public class VideoWaySyncTests
    {
        /// <summary>
        /// Two legs of 0.002 each, first east and then north, so the route is 0.004 long in total.
        /// </summary>
        private readonly List<Point> _route = new List<Point> { new Point(11.0, 47.0), new Point(11.002, 47.0), new Point(11.002, 47.002) };

        private static int AddTour()
        {
            // A new database for each test keeps the Assert.Empty on sync points free of rows left
            // by other tests.
            TestDatabase.UseNewDatabase();
            using (var db = new TalvevoDb())
            {
                var tour = new TblTour { TblVideo360Container = new TblVideo360Container { VideoLength = 10 } };
                db.TblTours.Add(tour);
                db.SaveChanges();
                return tour.Id;
            }
        }

        private VideoWaySync Load(int tourId)
        {
            // The route is copied so each instance gets its own list, and ConfirmExport answers
            // false in every case.
            return new VideoWaySync(tourId, _route.ToList()) { ConfirmExport = () => false };
        }

        [DatabaseFact]
        public void TimesBetweenTwoPinnedPointsAreSpreadAlongTheRouteFromEndToEnd()
        {
            var sync = Load(AddTour());

            // A length of 10 yields 11 keys, from time 0 to time 10 inclusive.
            Assert.Equal(Enumerable.Range(0, 11).Select(x => (long)x), sync.PointTimeData.Keys.OrderBy(x => x));
            Assert.Equal(_route[0], sync.GetTimePointPosition(0));
            // Time 5 is half of 10, so it lies 0.002 along the route, exactly at the corner.
            Assert.Equal(11.002, sync.GetTimePointPosition(5).X, 9);
            Assert.Equal(47.0, sync.GetTimePointPosition(5).Y, 9);
            // Time 8 lies 0.8 × 0.004 = 0.0032 along the route, which is 0.0012 into the north
            // leg, giving 47.0012.
            Assert.Equal(47.0012, sync.GetTimePointPosition(8).Y, 9);
            Assert.Equal(_route[2].X, sync.GetTimePointPosition(10).X, 9);
            Assert.Equal(_route[2].Y, sync.GetTimePointPosition(10).Y, 9);
        }

        [DatabaseFact]
        public void SyncPointIsStoredForTheTourAndDeletingItRemovesIt()
        {
            var tourId = AddTour();
            var pinned = new Point(11.001, 47.0);

            Assert.True(Load(tourId).AddNewFixPoint(2, pinned, false));

            var reloaded = Load(tourId);
            Assert.Contains(reloaded.VideoSyncPoints, x => x.Id == 2 && x.SyncPoint == pinned);
            Assert.Equal(pinned, reloaded.GetTimePointPosition(2));
            // Time 1 sits halfway between time 0 at 11.0 and the pin at 11.001, giving 11.0005.
            Assert.Equal(11.0005, reloaded.GetTimePointPosition(1).X, 9);

            reloaded.DeleteFixPoint(2);

            Assert.DoesNotContain(Load(tourId).VideoSyncPoints, x => x.Id == 2);
            using (var db = new TalvevoDb())
            {
                // Deleting must also remove the database row, not just the in-memory entry.
                Assert.Empty(db.Set<TblTourSyncPoints>());
            }
        }

        [DatabaseFact]
        public void TheLibrarysSyncStoresASyncPointMovedAlongTheRoute()
        {
            var tourId = AddTour();
            var moved = new Point(11.002, 47.001);
            var sync = new TALVEVO.TourManager.Classes.VideoWaySync(tourId, _route.ToList());
            Assert.True(sync.AddNewFixPoint(2, new Point(11.001, 47.0), false));

            // Adding id 2 again at a point on the second leg must store the new position.
            Assert.True(sync.AddNewFixPoint(2, moved, false));

            var reloaded = new TALVEVO.TourManager.Classes.VideoWaySync(tourId, _route.ToList());
            Assert.Contains(reloaded.VideoSyncPoints, x => x.Id == 2 && x.SyncPoint == moved);
        }
    }
}
