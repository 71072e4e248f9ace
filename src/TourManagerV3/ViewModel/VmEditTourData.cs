/*
 * Loads one tour of the open project by id, or creates a new one with the colour "255,0,0" and
 * width 3, and fills in missing header and detail text rows. The project's levels, categories and
 * 360° video containers are listed so one of each can be chosen. A map editor gets the tour's id,
 * route data, colour, width and overlay. On Save, the editor's route data is copied back onto the
 * tour before the context is saved. The main page then reloads its tours selecting this one, and
 * the page navigates back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Database;
using Database.Enums;
using Norrelix.Mvvm.ViewModel;
using TALVEVO.TourManagerV3.Helpers;
using TALVEVO.TourManagerV3.NorrelixMvvm;
using TALVEVO.TourManagerV3.Properties;

namespace TALVEVO.TourManagerV3.ViewModel
{
    /// <summary>
    /// Edits a tour: its texts in the project's default language, level, category, colour, width,
    /// and its route in the map editor. Cancel drops every change with this page's context.
    /// </summary>
    public class VmEditTourData : VmTourManagerBase
    {
        private readonly TourManagerApplication _tma;
        private readonly string _languageColumn;

        public VmEditTourData(object args)
            : base(Resources.EditTourDataTitle, args)
        {
            _tma = Ioc.Instance.GetInstance<TourManagerApplication>();
            var project = Db.TblProjects.First(x => x.Id == _tma.CurrentProjectId);
            var language = project.DefaultTourManagerLanguage;
            // Capitalises the first letter to name the TblLanguage property for this language,
            // e.g. "en" becomes "En".
            _languageColumn = $"{char.ToUpper(language[0])}{language.Substring(1)}";

            // A negative id means a new tour whose Id stays 0 until it is saved. For an existing
            // id, First throws if the row is gone.
            Tour = Args.TourId < 0
                ? new TblTour { ProjectId = project.Id, Color = "255,0,0", TourWidth = 3 }
                : Db.TblTours.First(x => x.Id == Args.TourId);
            // The text keys come from LanguageDescriptions and are stored in each new row's
            // Description.
            Tour.HeaderText = Tour.HeaderText ?? NewText(LanguageDescriptions.TourHeader);
            Tour.DetailText = Tour.DetailText ?? NewText(LanguageDescriptions.TourDetail);

            Levels = Db.TblLevel.Where(x => x.ProjectId == project.Id).OrderBy(x => x.SortIndex).ToList();
            Categories = Db.TblCategories.Where(x => x.ProjectId == project.Id).OrderBy(x => x.SortIndex).ToList();
            // Videos are sorted by title, unlike tours, which are sorted by id.
            Videos = Db.Set<TblVideo360Container>().Where(x => x.ProjectId == project.Id).OrderBy(x => x.Title).ToList();

            // For a new tour, TourId is 0. OverlayUri is null when there is no level or the level
            // has no overlay.
            TourEditor = new VmTourEditor(null)
            {
                TourId = Tour.Id,
                Tour = Tour,
                TourData = Tour.TourData,
                RouteColor = Tour.Color,
                RouteWidth = Tour.TourWidth,
                OverlayUri = Tour.Level?.Overlay?.OverlayUri
            };
            // The mode buttons on this page bind to the editor's commands before the editor loads.
            TourEditor.Init();
        }

        public new VmEditTourDataArgs Args => (VmEditTourDataArgs)base.Args;

        public TblTour Tour { get; }

        public VmTourEditor TourEditor { get; }

        public IList<TblLevel> Levels { get; }

        public IList<TblCategory> Categories { get; }

        public IList<TblVideo360Container> Videos { get; }

        /// <summary>
        /// The tour's 360° video.
        /// </summary>
        public TblVideo360Container Video
        {
            get { return Tour.TblVideo360Container; }
            set
            {
                // Sets the navigation property, which is written with the tour on Save.
                Tour.TblVideo360Container = value;
                OnPropertyChanged();
            }
        }

        public TblLevel Level
        {
            get { return Tour.Level; }
            set
            {
                Tour.Level = value;
                // Choosing a level also swaps the map editor's overlay to that level's image.
                TourEditor.OverlayUri = value?.Overlay?.OverlayUri;
                OnPropertyChanged();
            }
        }

        public TblCategory Category
        {
            get { return Tour.Category; }
            set
            {
                Tour.Category = value;
                OnPropertyChanged();
            }
        }

        public VmInput Description { get; private set; }

        public VmInput HeaderText { get; private set; }

        public VmInput DetailText { get; private set; }

        public VmCommand Save { get; private set; }

        public VmCommand Cancel { get; private set; }

        private TblLanguage NewText(string key)
        {
            // Uses Tour.ProjectId, so it can only be called after Tour is set.
            return new TblLanguage { ContentType = EnumLanguageContentType.Label, ProjectId = Tour.ProjectId, Description = key };
        }

        protected override void InitializeInputs()
        {
            // Only the description is validated, and it gates Save. The header and detail inputs
            // accept anything.
            Description = new VmInput(Resources.EditTourDataDescriptionLabel, s => !string.IsNullOrEmpty(s), Resources.ValidationInputRequiredError)
            {
                ToolTip = Resources.InternDescriptionTooltip
            };
            Description.SetBinding(Tour, nameof(TblTour.Description), NorrelixBindingMode.TwoWay);
            HeaderText = new VmInput(Resources.EditPoiDataHeaderTextLabel, s => true) { ToolTip = Resources.HeaderTextTooltip };
            // Only the default language's column of each text row is bound, so other languages are
            // not edited here.
            HeaderText.SetBinding(Tour.HeaderText, _languageColumn, NorrelixBindingMode.TwoWay);
            DetailText = new VmInput(Resources.EditPoiDataDetailTextLabel, s => true) { ToolTip = Resources.DetailTextTooltip };
            DetailText.SetBinding(Tour.DetailText, _languageColumn, NorrelixBindingMode.TwoWay);
        }

        protected override void InitializeCommands()
        {
            // Save is enabled only while the description is non-empty.
            Save = new VmCommand(Resources.Save, async () => await Save_Execute(), () => Description.IsValid);
            // Cancel navigates back without calling SaveChangesAsync.
            Cancel = new VmCommand(Resources.Cancel, async () => await OnNavigateBack());
        }

        private async Task Save_Execute()
        {
            // Copies the editor's route onto the tour before saving, so the saved row holds what
            // the map editor has.
            Tour.TourData = TourEditor.TourData;
            // Id 0 marks an unsaved tour. A loaded tour is already tracked and needs no Add.
            if (Tour.Id == 0)
            {
                Db.TblTours.Add(Tour);
            }
            await Db.SaveChangesAsync();
            // Tour.Id now holds the database key, so the main page can select the tour again.
            ViewModelLocator.VmMain.UpdateTours(Tour.Id);
            await OnNavigateBack();
        }
    }
}
