/*
 * Edits the open project through this page's own context. The Name and Description inputs are
 * bound two-way to the tracked TblProject, and DefaultLanguage and ProjectMaster write straight to
 * it, so Save needs only SaveChangesAsync. Links shows a copy of the project's link collection;
 * OpenLink passes the same context to the link editor and, on return, adds a new link to both the
 * project and the shown list.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using Database;
using Norrelix.Mvvm.ViewModel;
using TALVEVO.TourManagerV3.Properties;

namespace TALVEVO.TourManagerV3.ViewModel
{
    /// <summary>
    /// The open project's name, description, default language, master and links; Save writes
    /// them all at once, Cancel drops them with this page's context.
    /// </summary>
    public class VmProjectSettings : VmTourManagerBase
    {
        private readonly TourManagerApplication _tma;
        private TblLink _selectedLink;

        public VmProjectSettings(object args)
            : base(Resources.ProjectSettingsTitle, args)
        {
            _tma = Ioc.Instance.GetInstance<TourManagerApplication>();
            // First throws when no project has the current id, so a project must be open before
            // this page is built.
            Project = Db.TblProjects.First(x => x.Id == _tma.CurrentProjectId);
            // Read through the same context that tracks Project, so the master chosen here is an
            // entity this context already knows.
            ProjectMasters = Db.TblProjectsMasters.OrderBy(x => x.Name).ToList();
            // A separate observable copy for the view; it does not follow Project.TblLinks by
            // itself, which is why OpenLink adds to both.
            Links = new ObservableCollection<TblLink>(Project.TblLinks);
        }

        public TblProject Project { get; }

        /// <summary>
        /// The language codes, each naming a text column of TblLanguage once upper-cased.
        /// </summary>
        public IList<string> Languages { get; } = new[] { "ar", "de", "en", "es", "fr", "it", "pt", "tr", "zh" };

        public string DefaultLanguage
        {
            get { return Project.DefaultTourManagerLanguage; }
            set
            {
                Project.DefaultTourManagerLanguage = value;
                OnPropertyChanged();
            }
        }

        public IList<TblProjectMaster> ProjectMasters { get; }

        public TblProjectMaster ProjectMaster
        {
            get { return Project.ProjectMaster; }
            set
            {
                Project.ProjectMaster = value;
                OnPropertyChanged();
            }
        }

        public ObservableCollection<TblLink> Links { get; }

        public TblLink SelectedLink
        {
            get { return _selectedLink; }
            set
            {
                _selectedLink = value;
                OnPropertyChanged();
                VmCommand.RaiseCanExecuteChanged();
            }
        }

        public VmInput Name { get; private set; }

        public VmInput Description { get; private set; }

        public VmCommand NewLink { get; private set; }

        public VmCommand EditLink { get; private set; }

        public VmCommand Save { get; private set; }

        public VmCommand Cancel { get; private set; }

        protected override void InitializeInputs()
        {
            Name = new VmInput(Resources.ProjectSettingName, s => !string.IsNullOrEmpty(s), Resources.ValidationInputRequiredError)
            {
                ToolTip = Resources.ProjectDescriptionLabel
            };
            // The text is written into the tracked project as it changes, so Save has nothing to
            // copy back.
            Name.SetBinding(Project, nameof(TblProject.Name), NorrelixBindingMode.TwoWay);
            Description = new VmInput(Resources.ProjectSettingDescription, s => true)
            {
                ToolTip = Resources.ProjectSettingDescriptionTooltip
            };
            Description.SetBinding(Project, nameof(TblProject.Description), NorrelixBindingMode.TwoWay);
        }

        protected override void InitializeCommands()
        {
            // The new link exists only in memory; it joins the project just when the editor hands
            // back a result.
            NewLink = new VmCommand(Resources.RadioButtonNew, async () => await OpenLink(new TblLink(), true));
            EditLink = new VmCommand(Resources.EditItemToolTip, async () => await OpenLink(SelectedLink, false), () => SelectedLink != null);
            Save = new VmCommand(Resources.Save, async () => await Save_Execute(), () => Name.IsValid);
            Cancel = new VmCommand(Resources.Cancel, async () => await OnNavigateBack());
        }

        /// <summary>
        /// Opens the link editor on this page's context; a new link is kept only when the editor
        /// hands it back.
        /// </summary>
        private Task OpenLink(TblLink link, bool isNew)
        {
            return NavTo("EditLink", new VmEditLinkArgs
            {
                TableLink = link,
                Db = Db,
                DefaultProjectLanguage = Project.DefaultTourManagerLanguage,
                TblProject = Project,
                FinishedPickingAction = edited =>
                {
                    // A new link joins both collections only on a non-null result; an existing
                    // link already belongs to the project.
                    if (edited != null && isNew)
                    {
                        Project.TblLinks.Add(link);
                        Links.Add(link);
                    }
                    // Null keeps the current selection; otherwise the link passed in is selected,
                    // not the object handed back.
                    SelectedLink = edited == null ? SelectedLink : link;
                }
            });
        }

        private async Task Save_Execute()
        {
            // Commits everything this page's context tracks, including link edits made in the
            // editor on the same context.
            await Db.SaveChangesAsync();
            await OnNavigateBack();
        }
    }
}
