/*
 * Loads one POI of the open project by id, or creates a new one for it, and fills in any missing
 * header text, detail text and content rows so the inputs always have an object to bind to. The
 * description input binds to the POI itself, while the header and detail inputs bind to the
 * language column of their text rows. The POI is also handed to a map editor, and the editor's
 * "PoiPosition" notices are relayed as Latitude and Longitude changes. Save adds a new POI to this
 * page's context, saves, asks the main page to reload its POIs selecting this one, and navigates
 * back.
 */
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Database;
using Database.Enums;
using Norrelix.Mvvm.ViewModel;
using TALVEVO.TourManagerV3.Enums;
using TALVEVO.TourManagerV3.NorrelixMvvm;
using TALVEVO.TourManagerV3.Properties;

namespace TALVEVO.TourManagerV3.ViewModel
{
    /// <summary>
    /// Edits a POI: its texts in the project's default language, level, position (also moved on
    /// the map), map image, content and jump into a tour. Cancel drops every change with this
    /// page's context.
    /// </summary>
    public class VmEditPoiData : VmTourManagerBase
    {
        private readonly TourManagerApplication _tma;
        private readonly string _languageColumn;

        public VmEditPoiData(object args)
            : base(Resources.EditPoiDataTitle, args)
        {
            _tma = Ioc.Instance.GetInstance<TourManagerApplication>();
            // First throws when no project row has the current project id.
            var project = Db.TblProjects.First(x => x.Id == _tma.CurrentProjectId);
            var language = project.DefaultTourManagerLanguage;
            // Builds the name of the TblLanguage property that holds this language by capitalising
            // its first letter, e.g. "en" becomes "En"; an empty language string throws at
            // language[0].
            _languageColumn = $"{char.ToUpper(language[0])}{language.Substring(1)}";

            // A negative id means a new POI of the open project, whose Id stays 0 until it is
            // saved. Otherwise the row is loaded, and First throws if it no longer exists.
            Poi = Args.PoiId < 0
                ? new TblPoi { ProjectId = project.Id }
                : Db.TblPois.First(x => x.Id == Args.PoiId);
            // New text rows carry their key in Description and are labels of the POI's project.
            Poi.HeaderText = Poi.HeaderText ?? NewText("POI_HEADER");
            Poi.DetailText = Poi.DetailText ?? NewText("POI_DETAIL");
            Poi.Content = Poi.Content ?? new TblContent();

            Levels = Db.TblLevel.Where(x => x.ProjectId == project.Id).OrderBy(x => x.SortIndex).ToList();
            Tours = Db.TblTours.Where(x => x.ProjectId == project.Id).OrderBy(x => x.Id).ToList();

            // OverlayUri is null when the POI has no level or its level has no overlay.
            TourEditor = new VmTourEditor(null) { Poi = Poi, OverlayUri = Poi.Level?.Overlay?.OverlayUri };
            TourEditor.Init();
            // Only "PoiPosition" is relayed, so that the coordinate fields read Poi.Coordinates
            // again after the marker moves on the map.
            TourEditor.PropertyChanged += (sender, e) =>
            {
                if (e.PropertyName == "PoiPosition")
                {
                    OnPropertyChanged(nameof(Latitude));
                    OnPropertyChanged(nameof(Longitude));
                }
            };
        }

        /// <summary>
        /// The page must be opened with VmEditPoiDataArgs; other args fail the cast.
        /// </summary>
        public new VmEditPoiDataArgs Args => (VmEditPoiDataArgs)base.Args;

        public TblPoi Poi { get; }

        /// <summary>
        /// This page's context, which the content and jump editors work in too.
        /// </summary>
        public new TalvevoDb Db => base.Db;

        public VmTourEditor TourEditor { get; }

        public IList<TblLevel> Levels { get; }

        public List<TblTour> Tours { get; }

        public TblLevel Level
        {
            get { return Poi.Level; }
            set
            {
                Poi.Level = value;
                // Changing the level also swaps the map editor's overlay, so the map shows the
                // chosen level's image.
                TourEditor.OverlayUri = value?.Overlay?.OverlayUri;
                OnPropertyChanged();
            }
        }

        public double Latitude
        {
            // Reads and writes straight through to the POI's coordinates, which is why the map
            // relay only needs to raise change notices.
            get { return Poi.Coordinates.Lat; }
            set
            {
                Poi.Coordinates.Lat = value;
                OnPropertyChanged();
            }
        }

        public double Longitude
        {
            get { return Poi.Coordinates.Lon; }
            set
            {
                Poi.Coordinates.Lon = value;
                OnPropertyChanged();
            }
        }

        public VmInput Description { get; private set; }

        public VmInput HeaderText { get; private set; }

        public VmInput DetailText { get; private set; }

        public VmCommand PickImage { get; private set; }

        public VmCommand Save { get; private set; }

        public VmCommand Cancel { get; private set; }

        private TblLanguage NewText(string key)
        {
            // Reads Poi.ProjectId, so it must run after Poi is set, as it does in the constructor.
            return new TblLanguage { ContentType = EnumLanguageContentType.Label, ProjectId = Poi.ProjectId, Description = key };
        }

        protected override void InitializeInputs()
        {
            // Only the description is required. It gates Save, while the header and detail inputs
            // accept any text, including empty.
            Description = new VmInput(Resources.EditTourDataDescriptionLabel, s => !string.IsNullOrEmpty(s), Resources.ValidationInputRequiredError)
            {
                ToolTip = Resources.InternDescriptionTooltip
            };
            Description.SetBinding(Poi, nameof(TblPoi.Description), NorrelixBindingMode.TwoWay);
            HeaderText = new VmInput(Resources.EditPoiDataHeaderTextLabel, s => true) { ToolTip = Resources.HeaderTextTooltip };
            // Binding to the default language's column means only that language's text is edited
            // here.
            HeaderText.SetBinding(Poi.HeaderText, _languageColumn, NorrelixBindingMode.TwoWay);
            DetailText = new VmInput(Resources.EditPoiDataDetailTextLabel, s => true) { ToolTip = Resources.DetailTextTooltip };
            DetailText.SetBinding(Poi.DetailText, _languageColumn, NorrelixBindingMode.TwoWay);
        }

        protected override void InitializeCommands()
        {
            // The picker shares this page's context, so the picked image and the POI are tracked
            // by the same context.
            PickImage = new VmCommand(Resources.Pick, async () => await NavTo("MediaPicker", new VmMediaPickerArgs
            {
                LimitToContentType = EnumContentTypes.Image,
                Db = Db,
                FinishedPickingAction = image =>
                {
                    // A null result leaves the current image unchanged.
                    if (image != null)
                    {
                        Poi.ImageMapVideo = (TblImage)image;
                        // Raises a change for the whole POI so that bindings read its new image.
                        OnPropertyChanged(nameof(Poi));
                        // The map editor shows the POI with its image.
                        TourEditor.Poi = Poi;
                    }
                }
            }));
            // Save can run only while the description is non-empty.
            Save = new VmCommand(Resources.Save, async () => await Save_Execute(), () => Description.IsValid);
            // Cancel never calls SaveChangesAsync.
            Cancel = new VmCommand(Resources.Cancel, async () => await OnNavigateBack());
        }

        private async Task Save_Execute()
        {
            // Id 0 marks a POI never saved. A loaded POI is already tracked, so saving writes its
            // edits without Add.
            if (Poi.Id == 0)
            {
                Db.TblPois.Add(Poi);
            }
            await Db.SaveChangesAsync();
            // After the save, Poi.Id holds the database key, which the main page uses to select
            // the POI again.
            ViewModelLocator.VmMain.UpdatePois(Poi.Id);
            await OnNavigateBack();
        }
    }
}
