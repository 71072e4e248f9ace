using System.Linq;
using System.Threading.Tasks;
using Database;
using Norrelix.Mvvm.ViewModel;
using TALVEVO.TourManagerV3.Properties;

namespace TALVEVO.TourManagerV3.ViewModel
{
    /// <summary>
    /// Copies the open project into a new project of the same master: its categories, levels,
    /// tours and POIs with their texts become new rows; the media they use are shared.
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

            foreach (var category in Db.TblCategories.Where(x => x.ProjectId == _source.Id).ToList())
            {
                Db.TblCategories.Add(new TblCategory
                {
                    ProjectId = copy.Id,
                    Description = category.Description,
                    IsDeactived = category.IsDeactived,
                    SortIndex = category.SortIndex,
                    HeaderText = CopyText(category.HeaderText, copy),
                    DetailText = CopyText(category.DetailText, copy),
                    ImageId = category.ImageId
                });
            }
            foreach (var level in Db.TblLevel.Where(x => x.ProjectId == _source.Id).ToList())
            {
                Db.TblLevel.Add(new TblLevel
                {
                    ProjectId = copy.Id,
                    Description = level.Description,
                    IsDeactived = level.IsDeactived,
                    SortIndex = level.SortIndex,
                    HeaderText = CopyText(level.HeaderText, copy),
                    OverlayId = level.OverlayId
                });
            }
            foreach (var tour in Db.TblTours.Where(x => x.ProjectId == _source.Id).ToList())
            {
                var tourCopy = new TblTour
                {
                    ProjectId = copy.Id,
                    Description = tour.Description,
                    IsCircularCourse = tour.IsCircularCourse,
                    TblVideo360ContainerId = tour.TblVideo360ContainerId
                };
                foreach (var point in tour.TblTourPoints)
                {
                    tourCopy.TblTourPoints.Add(new TblCoordinates { Vector = new Exchange.Export.ExVector { Alt = point.Vector.Alt, Lat = point.Vector.Lat, Lon = point.Vector.Lon } });
                }
                foreach (var syncPoint in tour.TblTourSyncPoints)
                {
                    tourCopy.TblTourSyncPoints.Add(new TblTourSyncPoints { TimeId = syncPoint.TimeId, Latitude = syncPoint.Latitude, Longitude = syncPoint.Longitude });
                }
                Db.TblTours.Add(tourCopy);
            }
            foreach (var poi in Db.TblPois.Where(x => x.ProjectId == _source.Id).ToList())
            {
                Db.TblPois.Add(new TblPoi { ProjectId = copy.Id, Description = poi.Description });
            }
            await Db.SaveChangesAsync();
            await OnNavigateBack();
        }

        /// <summary>
        /// A new text row with the same texts, belonging to the copy.
        /// </summary>
        private TblLanguage CopyText(TblLanguage text, TblProject copy)
        {
            if (text == null)
            {
                return null;
            }
            var textCopy = new TblLanguage { TblProject = copy };
            var values = Db.Entry(text).CurrentValues.Clone();
            values[nameof(TblLanguage.Id)] = 0;
            values[nameof(TblLanguage.ProjectId)] = copy.Id;
            Db.Entry(textCopy).State = System.Data.Entity.EntityState.Added;
            Db.Entry(textCopy).CurrentValues.SetValues(values);
            return textCopy;
        }
    }
}
