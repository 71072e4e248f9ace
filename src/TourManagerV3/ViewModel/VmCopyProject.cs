using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Database;
using Norrelix.Mvvm.ViewModel;
using TALVEVO.TourManagerV3.Properties;

namespace TALVEVO.TourManagerV3.ViewModel
{
    /// <summary>
    /// Copies the open project into a new project of the same master: its categories, levels,
    /// tours, POIs (with their content and jump actions) and links with their texts become new
    /// rows that point at each other; the media they use are shared.
    /// </summary>
    public class VmCopyProject : VmTourManagerBase
    {
        private readonly TourManagerApplication _tma;
        private readonly TblProject _source;

        public VmCopyProject(object args)
            : base(Resources.CopyProjectTitle, args)
        {
            _tma = Ioc.Instance.GetInstance<TourManagerApplication>();
            _source = Db.TblProjects.First(x => x.Id == _tma.CurrentProjectId);
        }

        public VmInput Name { get; private set; }

        public VmCommand Copy { get; private set; }

        public VmCommand Cancel { get; private set; }

        protected override void InitializeInputs()
        {
            Name = new VmInput(Resources.ProjectSettingName, s => !string.IsNullOrEmpty(s), Resources.ValidationInputRequiredError)
            {
                Val = $"{Resources.CopyOfPlaceholder} {_source.Name}"
            };
        }

        protected override void InitializeCommands()
        {
            Copy = new VmCommand(Resources.CopyProject, async () => await Copy_Execute(), () => Name.IsValid);
            Cancel = new VmCommand(Resources.Cancel, async () => await OnNavigateBack());
        }

        private async Task Copy_Execute()
        {
            var copy = new TblProject
            {
                Name = Name.Val,
                Description = _source.Description,
                DefaultTourManagerLanguage = _source.DefaultTourManagerLanguage,
                ProjectMasterId = _source.ProjectMasterId
            };
            Db.TblProjects.Add(copy);
            // The children name the project by id, so the copy is stored first.
            await Db.SaveChangesAsync();

            var categories = new Dictionary<int, TblCategory>();
            foreach (var category in Db.TblCategories.Where(x => x.ProjectId == _source.Id).ToList())
            {
                categories[category.Id] = CopyRow(category, copy, x =>
                {
                    x.HeaderText = CopyRow(category.HeaderText, copy);
                    x.DetailText = CopyRow(category.DetailText, copy);
                });
            }
            var levels = new Dictionary<int, TblLevel>();
            foreach (var level in Db.TblLevel.Where(x => x.ProjectId == _source.Id).ToList())
            {
                levels[level.Id] = CopyRow(level, copy, x => x.HeaderText = CopyRow(level.HeaderText, copy));
            }
            var tours = new Dictionary<int, TblTour>();
            var iconPositions = new List<Action>();
            foreach (var tour in Db.TblTours.Where(x => x.ProjectId == _source.Id).ToList())
            {
                tours[tour.Id] = CopyRow(tour, copy, tourCopy =>
                {
                    tourCopy.HeaderText = CopyRow(tour.HeaderText, copy);
                    tourCopy.DetailText = CopyRow(tour.DetailText, copy);
                    tourCopy.Level = CopyOf(levels, tour.LevelId);
                    tourCopy.Category = CopyOf(categories, tour.CategoryId);
                    // The icon's point belongs to the tour, so it is set once both are stored.
                    tourCopy.TourIconPositionId = tourCopy.TourIconPositionTourId = null;
                    foreach (var point in tour.TblTourPoints)
                    {
                        var pointCopy = new TblCoordinates { Vector = new Exchange.Export.ExVector { Alt = point.Vector.Alt, Lat = point.Vector.Lat, Lon = point.Vector.Lon } };
                        tourCopy.TblTourPoints.Add(pointCopy);
                        if (point.Id == tour.TourIconPositionId)
                        {
                            iconPositions.Add(() => tourCopy.TourIconPosition = pointCopy);
                        }
                    }
                    foreach (var syncPoint in tour.TblTourSyncPoints)
                    {
                        tourCopy.TblTourSyncPoints.Add(new TblTourSyncPoints { TimeId = syncPoint.TimeId, Latitude = syncPoint.Latitude, Longitude = syncPoint.Longitude });
                    }
                });
            }
            foreach (var poi in Db.TblPois.Where(x => x.ProjectId == _source.Id).ToList())
            {
                CopyRow(poi, copy, x =>
                {
                    x.HeaderText = CopyRow(poi.HeaderText, copy);
                    x.DetailText = CopyRow(poi.DetailText, copy);
                    x.Level = CopyOf(levels, poi.LevelId);
                    x.Content = CopyRow(poi.Content, copy);
                    x.JumpToTourAction = CopyRow(poi.JumpToTourAction, copy, action => action.Tour = CopyOf(tours, action.TourId));
                });
            }
            foreach (var link in _source.TblLinks.ToList())
            {
                CopyRow(link, copy, x =>
                {
                    x.Link = CopyRow(link.Link, copy);
                    x.Title = CopyRow(link.Title, copy);
                });
            }
            await Db.SaveChangesAsync();
            iconPositions.ForEach(x => x());
            await Db.SaveChangesAsync();
            await OnNavigateBack();
        }

        /// <summary>
        /// A new row with the same stored values as <paramref name="row"/>, with a key of its own
        /// and, where it has one, the copy's project; <paramref name="relink"/> points its
        /// references at the copy's rows before it is added. Media are shared, not copied.
        /// </summary>
        private T CopyRow<T>(T row, TblProject copy, Action<T> relink = null) where T : class
        {
            if (row == null)
            {
                return null;
            }
            var values = Db.Entry(row).CurrentValues.Clone();
            values["Id"] = 0;
            if (values.PropertyNames.Contains("ProjectId"))
            {
                values["ProjectId"] = copy.Id;
            }
            var rowCopy = (T)values.ToObject();
            relink?.Invoke(rowCopy);
            Db.Set<T>().Add(rowCopy);
            return rowCopy;
        }

        /// <summary>
        /// The copy of the row with the id, or null when there is none.
        /// </summary>
        private static T CopyOf<T>(Dictionary<int, T> copies, int? id) where T : class
        {
            return id.HasValue && copies.TryGetValue(id.Value, out var rowCopy) ? rowCopy : null;
        }
    }
}
