/*
 * Edits or creates a level. Unlike the category editor, the inputs are bound to a separate copy,
 * LevelLocal, built in the constructor. Save loads the stored level again, or creates one, as
 * LevelFromDatabase. It then copies over the description, the deactivation flag, the
 * default-language header text and any changed overlay id, and calls SaveChanges. After that it
 * refreshes the main view model's level list and navigates back, or it logs the errors and shows
 * them. PickOverlay opens the media picker, and its callback writes the choice onto LevelLocal, so
 * the overlay reaches the stored level only through Save.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Norrelix.Log.Producer;
using Norrelix.Mvvm.ViewModel;
using TALVEVO.TourManagerV3.NorrelixMvvm;
using TALVEVO.TourManagerV3.Enums;
using TALVEVO.TourManagerV3.Helpers;
using Database;
using Database.Enums;

namespace TALVEVO.TourManagerV3.ViewModel
{
    /// <summary>
    /// Navigation argument for the editor; a negative LevelId asks for a new level.
    /// </summary>
    public class VmEditLevelDataArgs
    {
        public int LevelId { get; set; }
    }

    public class VmEditLevelData : VmTourManagerBase
    {
        #region Private Fields

        /// <summary>
        /// The entity that Save writes to and SaveChanges persists; it is null until Save first
        /// runs.
        /// </summary>
        private TblLevel _levelFromDatabase;

        /// <summary>
        /// The copy that the inputs and the overlay picker modify; Save reads from it.
        /// </summary>
        private TblLevel _levelLocal;

        private readonly TourManagerApplication _tma;

        #endregion

        #region Properties

        /// <summary>
        /// Typed view over base.Args; the explicit cast throws InvalidCastException for any other
        /// argument type.
        /// </summary>
        public new VmEditLevelDataArgs Args
        {
            get { return (VmEditLevelDataArgs) base.Args; }
            set { base.Args = value; }
        }

        public VmCommand Save { get; private set; }

        public VmCommand Cancel { get; private set; }

        /// <summary>
        /// This Command will call the Medialib to pick an overlay
        /// </summary>
        public VmCommand PickOverlay { get; private set; }

        public TblLevel LevelFromDatabase
        {
            get { return _levelFromDatabase; }
            set
            {
                _levelFromDatabase = value;
                OnPropertyChanged(nameof(LevelFromDatabase));
            }
        }

        /// <summary>
        /// Raising the change here lets the view reread the copy after PickOverlayCallback replaces
        /// its overlay.
        /// </summary>
        public TblLevel LevelLocal
        {
            get { return _levelLocal; }
            set
            {
                _levelLocal = value;
                OnPropertyChanged(nameof(LevelLocal));
            }
        }

        public VmInput<string> Description { get; set; }

        public VmInput<string> HeaderText { get; set; }

        #endregion

        #region Constructors

        public VmEditLevelData(object args)
            : base(Properties.Resources.CopyProjectTitle, args)
        {
            _tma = Ioc.Instance.GetInstance<TourManagerApplication>();

            // A new level gets Id -1, which Save uses to decide whether to insert, and a header
            // row so the HeaderText binding has a target.
            if (Args.LevelId < 0)
            {
                LevelLocal = new TblLevel
                {
                    Id = -1,
                    HeaderText = new TblLanguage
                    {
                        ContentType = EnumLanguageContentType.Label,
                        ProjectId = _tma.CurrentProjectId,
                        Description = "LEVEL_HEADER"
                    },
                    OverlayId = null
                };

                // Appends after the listed levels: with four levels in the main list, SortIndex
                // becomes 4. Save copies this value only for new levels.
                LevelLocal.SortIndex = ViewModelLocator.VmMain.Levels.Count;
            }
            else
            {
                // First throws InvalidOperationException when no level has this id.
                var level = Db.TblLevel.First(x => x.Id == Args.LevelId);
                // ProjectId and SortIndex are not copied, and OverlayId is taken from the loaded
                // Overlay rather than from the stored foreign key. The header row is the loaded
                // one when it exists, otherwise a new label row.
                this.LevelLocal = new TblLevel
                {
                    Id = level.Id,
                    Description = level.Description,
                    Overlay = level.Overlay,
                    OverlayId = level.Overlay?.Id,
                    IsDeactived = level.IsDeactived,
                    HeaderText = level.HeaderText ?? new TblLanguage
                    {
                        ContentType = EnumLanguageContentType.Label,
                        ProjectId = _tma.CurrentProjectId,
                        Description = "LEVEL_HEADER"
                    }
                };
            }
        }

        #endregion

        /// <summary>
        /// Binds to LevelLocal, so typing changes the copy, not the entity Save later writes.
        /// </summary>
        protected override void InitializeInputs()
        {
            Description = new VmInput<string>(Properties.Resources.EditTourDataDescriptionLabel,
                                                Validations.GetRequiredAndMinimumLengthValidation(5), "")
                                            { ToolTip = Properties.Resources.InternDescriptionTooltip };

            // At least five characters are required, so "Roof" leaves Description invalid and Save
            // disabled.
            Description.SetBinding(LevelLocal, nameof(TblLevel.Description), NorrelixBindingMode.TwoWay);

            HeaderText = new VmInput<string>(Properties.Resources.EditPoiDataHeaderTextLabel,
                Validations.GetRequiredAndMinimumLengthValidation(5), "")
            {
                ToolTip = Properties.Resources.HeaderTextTooltip
            };

            // Without the project there is no default language, and the header input is left
            // unbound.
            var project = Db.TblProjects.FirstOrDefault(x => x.Id == _tma.CurrentProjectId);
            if (project == null)
            {
                Logging.Log.LogWarning("Setup of Level Bindings failed, because the project reference for Project Id " +
                                       _tma.CurrentProjectId + " is null!");
                return;
            }
            var defaultLanguage = project.DefaultTourManagerLanguage;

            // The language name with an upper-cased first letter names the TblLanguage column, for
            // example "en" becomes En; the name must be non-empty.
            HeaderText.SetBinding(LevelLocal.HeaderText, $"{char.ToUpper(defaultLanguage[0])}{defaultLanguage.Substring(1)}", NorrelixBindingMode.TwoWay);
        }

        protected override void InitializeCommands()
        {
            // Save_CanExecute enables the command only while both inputs are valid.
            Save = new VmCommand(Properties.Resources.Save,
                                    async () => await Save_Execute(),
                                    Save_CanExecute);

            Cancel = new VmCommand(Properties.Resources.Cancel, async () => await Cancel_Execute());

            PickOverlay = new VmCommand(Properties.Resources.Pick, async () => await PickOverlay_Execute());
        }

        private async Task Save_Execute()
        {
            // Repeats the CanExecute condition so an invalid form writes nothing.
            if (!Description.IsValid || !HeaderText.IsValid)
            {
                return;
            }

            var errors = string.Empty;

            bool newLevel = false;

            // Only Description, IsDeactived, the default-language header text and the overlay are
            // copied across, and for a new level its SortIndex.
            if (this.LevelLocal.Id < 0)
            {
                newLevel = true;
                // The new entity gets its own header row; only the default-language text is copied
                // into it below, so other columns of LevelLocal's header row are not carried over.
                LevelFromDatabase = new TblLevel { Id = -1, 
                    ProjectId = this._tma.CurrentProjectId,
                    SortIndex = this.LevelLocal.SortIndex,
                    HeaderText = new TblLanguage
                    {
                        ContentType = EnumLanguageContentType.Label,
                        ProjectId = _tma.CurrentProjectId,
                        Description = "LEVEL_HEADER"
                    }
                };
                // Add registers the level and its new header row, so SaveChanges inserts both.
                this.Db.TblLevel.Add(LevelFromDatabase);
            }
            else
            {
                // The stored level is fetched again so the copied values land on an entity the
                // context tracks.
                LevelFromDatabase = this.Db.TblLevel.First(x => x.Id == LevelLocal.Id);
                // A level stored without a header text gets the row the constructor made for it.
                LevelFromDatabase.HeaderText = LevelFromDatabase.HeaderText ?? LevelLocal.HeaderText;
            }


            LevelFromDatabase.Description = this.LevelLocal.Description;
            LevelFromDatabase.IsDeactived = this.LevelLocal.IsDeactived;

            var project = Db.TblProjects.FirstOrDefault(x => x.Id == _tma.CurrentProjectId);
            if (project == null)
            {
                Logging.Log.LogWarning("Save_Execute of Level Data failed, because the project reference for Project Id " +
                                       _tma.CurrentProjectId + " is null!");
                // Returns without saving, refreshing or navigating.
                return;
            }
            var defaultLanguage = project.DefaultTourManagerLanguage;
            // The column is looked up by reflection under the same capitalised name the binding
            // uses, so TblLanguage must have a property with that name. For "en", LevelLocal's En
            // value is written to the stored header's En.
            var currentHeaderTextProperties =
                typeof(TblLanguage).GetProperty($"{char.ToUpper(defaultLanguage[0])}{defaultLanguage.Substring(1)}");
            currentHeaderTextProperties.SetValue(this.LevelFromDatabase.HeaderText, currentHeaderTextProperties.GetValue(this.LevelLocal.HeaderText));

            // The overlay is touched only when the ids differ. With stored id 4 and local id 7,
            // Overlay is cleared and OverlayId set to 7; with both null nothing happens.
            if (this.LevelFromDatabase.OverlayId != this.LevelLocal.OverlayId)
            {
                // Clearing the loaded navigation first leaves the new foreign key as the only
                // description of the link.
                this.LevelFromDatabase.Overlay = null;
                this.LevelFromDatabase.OverlayId = this.LevelLocal.OverlayId;
            }

            // On success errors stays empty. A validation failure adds one line per message, and
            // any other exception adds its ToStringRecursive text.
            try
            {
                Db.SaveChanges();
            }
            catch (System.Data.Entity.Validation.DbEntityValidationException e)
            {
                errors += "Validation Errors occured: " + Environment.NewLine;
                foreach (var eve in e.EntityValidationErrors)
                {
                    foreach (var ve in eve.ValidationErrors)
                    {
                        errors += "Property: " + ve.ErrorMessage + Environment.NewLine;
                    }
                }
            }
            catch (Exception ex)
            {
                errors += "An error occured: " + Environment.NewLine + ex.ToStringRecursive();
            }

            if (string.IsNullOrEmpty(errors))
            {
                Logging.Log.LogInfo("Successfully saved Level with id: " + LevelFromDatabase.Id + " and name: " + LevelFromDatabase.Description);

                // Only a new level passes its id to UpdateLevels; an edit calls it without
                // arguments.
                if (newLevel)
                {
                    ViewModelLocator.VmMain.UpdateLevels(LevelFromDatabase.Id);
                }
                else
                {
                    ViewModelLocator.VmMain.UpdateLevels();
                }

                await OnNavigateBack();
            }
            else
            {
                Logging.Log.LogError(errors);
                // Errors are logged and shown, and pressing OK navigates back just as a successful
                // save does.
                await OnMessageBoxAsync(new MessageBoxEventArgs
                {
                    Message = errors,
                    Title = "Window will be closed due to unexpected error",
                    MessageBoxType = MessageBoxTypes.Ok,
                    OkAction = async () => await OnNavigateBack()
                });
            }

        }

        private bool Save_CanExecute()
        {
            return HeaderText.IsValid && Description.IsValid;
        }

        private async Task Cancel_Execute()
        {
            await OnNavigateBack();
        }

        private async Task PickOverlay_Execute()
        {
            var args = new VmMediaPickerArgs { LimitToContentType = EnumContentTypes.Overlay, FinishedPickingAction = PickOverlayCallback, Db = Db };
            await NavTo("MediaPicker", args);
        }

        /// <summary>
        /// A null pick keeps the current overlay. Setting both Overlay and OverlayId makes the
        /// comparison in Save see the new id, and a non-TblOverlay pick makes the cast throw.
        /// </summary>
        private void PickOverlayCallback(object pickedElement)
        {
            if (pickedElement == null)
            {
                return;
            }
            var overlay = (TblOverlay)pickedElement;
            LevelLocal.Overlay = overlay;
            LevelLocal.OverlayId = overlay.Id;
            // The entity raises no change, so the overlay's name is shown through the level.
            OnPropertyChanged(nameof(LevelLocal));
        }
    }
}
