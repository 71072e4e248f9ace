/*
 * Edits an existing category or creates a new one. The constructor either loads the category with
 * its header and detail text rows or builds an unsaved one marked by Id -1. InitializeInputs then
 * binds three validated inputs straight onto that entity: Description, and the default-language
 * column of each text row. Save adds a new category to the context, calls SaveChanges, refreshes
 * the main view model's category list and navigates back. Any error is logged and shown in a
 * message box instead. PickImage sends the user to the media picker, and its callback puts the
 * chosen image on the category.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using Norrelix.Log.Producer;
using Norrelix.Mvvm.ViewModel;
using System.Runtime.CompilerServices;
using System.Windows.Threading;
using Database.Enums;
using TALVEVO.TourManagerV3.NorrelixMvvm;
using TALVEVO.TourManagerV3.Enums;
using TALVEVO.TourManagerV3.Helpers;
using Database;
using System.Data.Entity.Validation;
using Telerik.Windows.Controls;

namespace TALVEVO.TourManagerV3.ViewModel
{
    /// <summary>
    /// Navigation argument for the editor; a negative CategoryId asks for a new category instead of
    /// loading one.
    /// </summary>
    public class VmEditCategoryDataArgs
    {
        public int CategoryId { get; set; }
    }

    public class VmEditCategoryData : VmTourManagerBase
    {
        #region Private Fields

        private TblCategory _category;
        /// <summary>
        /// Resolved once in the constructor and used for CurrentProjectId whenever new rows or the
        /// project lookup need it.
        /// </summary>
        private readonly TourManagerApplication _tma;

        #endregion

        #region Properties

        /// <summary>
        /// Hides the base property with a typed view; the explicit cast throws InvalidCastException
        /// if base.Args holds some other type.
        /// </summary>
        public new VmEditCategoryDataArgs Args
        {
            get { return (VmEditCategoryDataArgs) base.Args; }
            set { base.Args = value; }
        }

        public VmCommand Save { get; private set; }

        public VmCommand Cancel { get; private set; }

        public VmCommand PickImage { get; set; }

        public VmInput<string> Description { get; set; }

        public VmInput<string> DetailText { get; set; }

        public VmInput<string> HeaderText { get; set; }

        /// <summary>
        /// The setter raises a change notification so the view rereads the whole entity, which
        /// PickImageCallback relies on.
        /// </summary>
        public TblCategory Category
        {
            get { return _category; }
            set
            {
                _category = value;
                OnPropertyChanged(nameof(Category));
            }
        }

        #endregion

        #region Constructors

        public VmEditCategoryData(object args)
            : base(Properties.Resources.CopyProjectTitle, args)
        {
            _tma = Ioc.Instance.GetInstance<TourManagerApplication>();

            // A negative id makes a new category; Save later recognises it by the Id -1 set here.
            if (Args.CategoryId < 0)
            {
                // Both text rows are created up front so that InitializeInputs always has a
                // HeaderText and a DetailText to bind to.
                Category = new TblCategory
                {
                    Id = -1,
                    ProjectId = _tma.CurrentProjectId,
                    HeaderText = new TblLanguage
                    {
                        ContentType = EnumLanguageContentType.Label,
                        ProjectId = _tma.CurrentProjectId,
                        Description = "CATEGORY_HEADER"
                    },
                    DetailText = new TblLanguage
                    {
                        ContentType = EnumLanguageContentType.Label,
                        ProjectId = _tma.CurrentProjectId,
                        Description = "CATEGORY_DETAIL"
                    },
                    IsDeactived = false
                };

                // Places the new category after the listed ones: with three categories in the main
                // list it gets SortIndex 3.
                Category.SortIndex = ViewModelLocator.VmMain.Categories.Count;
            }
            else
            {
                // Include fetches both text rows in the same query. The id must exist, because
                // FirstOrDefault yields null otherwise and the HeaderText check below would throw.
                Category = Db.TblCategories
                    .Include(nameof(TblCategory.DetailText))
                    .Include(nameof(TblCategory.HeaderText))
                    .FirstOrDefault(x => x.Id == Args.CategoryId);

                // A stored category without a header or detail text gets a new row here so the
                // bindings have a target; the row hangs off a tracked entity, so SaveChanges
                // inserts it with the category.
                if (Category.HeaderText == null)
                {
                    Category.HeaderText = new TblLanguage
                    {
                        ContentType = EnumLanguageContentType.Label,
                        ProjectId = _tma.CurrentProjectId,
                        Description = "CATEGORY_HEADER"
                    };
                }

                if (Category.DetailText == null)
                {
                    Category.DetailText = new TblLanguage
                    {
                        ContentType = EnumLanguageContentType.Label,
                        ProjectId = _tma.CurrentProjectId,
                        Description = "CATEGORY_DETAIL"
                    };
                }
            }
        }

        #endregion

        /// <summary>
        /// Needs Category to be set already, since every binding targets it or its text rows.
        /// </summary>
        protected override void InitializeInputs()
        {
            // Required with at least five characters, so a four-letter name such as "Park" keeps
            // the input invalid and Save disabled.
            Description = new VmInput<string>(Properties.Resources.EditTourDataDescriptionLabel,
                    Validations.GetRequiredAndMinimumLengthValidation(5), "")
            { ToolTip = Properties.Resources.InternDescriptionTooltip };

            Description.SetBinding(Category, nameof(TblCategory.Description), NorrelixBindingMode.TwoWay);

            HeaderText = new VmInput<string>(Properties.Resources.EditPoiDataHeaderTextLabel,
                Validations.GetRequiredAndMinimumLengthValidation(5), "")
            {
                ToolTip = Properties.Resources.HeaderTextTooltip
            };
            DetailText = new VmInput<string>(Properties.Resources.EditPoiDataDetailTextLabel,
                Validations.GetRequiredAndMinimumLengthValidation(5), "")
            {
                ToolTip = Properties.Resources.DetailTextTooltip
            };

            // The project supplies the default language. If the project is missing, a warning is
            // logged and the two text inputs stay unbound.
            var project = Db.TblProjects.FirstOrDefault(x => x.Id == _tma.CurrentProjectId);
            if (project == null)
            {
                Logging.Log.LogWarning("Setup of Category Bindings failed, because the project reference for Project Id " +
                                       _tma.CurrentProjectId + " is null!");
                return;
            }
            var defaultLanguage = project.DefaultTourManagerLanguage;

            // The property name is the language name with its first letter upper-cased, so "en"
            // binds to the En column of the text row; the name must be non-empty.
            DetailText.SetBinding(Category.DetailText, $"{char.ToUpper(defaultLanguage[0])}{defaultLanguage.Substring(1)}", NorrelixBindingMode.TwoWay);
            HeaderText.SetBinding(Category.HeaderText, $"{char.ToUpper(defaultLanguage[0])}{defaultLanguage.Substring(1)}", NorrelixBindingMode.TwoWay);
        }

        protected override void InitializeCommands()
        {
            // Save_CanExecute ties the command's enabled state to the validity of all three
            // inputs.
            Save = new VmCommand(Properties.Resources.Save,
                async()=> await Save_Execute(),
                Save_CanExecute);

            Cancel = new VmCommand(Properties.Resources.Cancel, async () => await Cancel_Execute());

            PickImage = new VmCommand(Properties.Resources.Pick, async()=> await PickImage_Execute());
        }

        private async Task Save_Execute()
        {
            // Repeats the CanExecute check and returns silently, so nothing is written while any
            // input is invalid.
            if (!DetailText.IsValid || !HeaderText.IsValid || !Description.IsValid)
            {
                return;
            }

            var newCategory = false;

            // Only the Id -1 marker decides between insert and update; an existing category is
            // already tracked, so SaveChanges picks up its edits without Add.
            if (Category.Id < 0)
            {
                newCategory = true;
                Db.TblCategories.Add(Category);
            }

            // Stays empty on success; each catch below appends text, and the branch taken
            // afterwards depends only on whether it is still empty.
            string errors = string.Empty;
            try
            {
                Db.SaveChanges();
            }
            catch (DbEntityValidationException e)
            {
                errors += "Validation Errors occured: " + Environment.NewLine;
                // Every message from every failing entity goes on its own line.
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
                // Any other failure is recorded with the exception's full ToStringRecursive text.
                errors += "An error occured: " + Environment.NewLine + ex.ToStringRecursive();
            }

            if (string.IsNullOrEmpty(errors))
            {
                Logging.Log.LogInfo("Successfully saved Category with id: " + Category.Id + " and name: " + Category.Description);

                // A new category's id is passed along to UpdateCategories; an update calls it
                // without arguments.
                if (newCategory)
                {
                    ViewModelLocator.VmMain.UpdateCategories(Category.Id);
                }
                else
                {
                    ViewModelLocator.VmMain.UpdateCategories();
                }

                await OnNavigateBack();
            }
            else
            {
                Logging.Log.LogError(errors);
                // On failure the user sees the collected text, and pressing OK still leaves the
                // editor through the same back navigation.
                await OnMessageBoxAsync(new MessageBoxEventArgs()
                {
                    Message = errors,
                    Title = "An Error occured",
                    MessageBoxType = MessageBoxTypes.Ok,
                    OkAction = async () => await OnNavigateBack()
                });
            }
        }

        private bool Save_CanExecute()
        {
            return DetailText.IsValid && HeaderText.IsValid && Description.IsValid;
        }

        private async Task Cancel_Execute()
        {
            await OnNavigateBack();
        }

        private async Task PickImage_Execute()
        {
            var args = new VmMediaPickerArgs { LimitToContentType = EnumContentTypes.Image, FinishedPickingAction = PickImageCallback, Db = Db };
            await NavTo("MediaPicker", args);
        }

        /// <summary>
        /// A null pick leaves the current image unchanged; anything other than a TblImage makes the
        /// cast throw InvalidCastException.
        /// </summary>
        private void PickImageCallback(object pickedElement)
        {
            if (pickedElement == null)
            {
                return;
            }
            var image = (TblImage)pickedElement;

            Category.Image = image;
            // The entity raises no change, so the image's name is shown through the category.
            OnPropertyChanged(nameof(Category));
        }

    }
}
