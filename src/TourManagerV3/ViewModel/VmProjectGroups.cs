/*
 * View model for sorting master projects into named groups. It keeps one list of ungrouped masters
 * and one list of groups, each with its assigned masters. Membership is stored only as
 * ProjectGroupId on the master records, which are written through the shared Db context.
 * InitializeViewModel fills both lists, and every delete saves first and then reloads both lists
 * as new collections. A master is assigned through AddToProjectGroup and leaves its group through
 * the DeleteProjectFromGroup command or by being added back to ProjectMasters.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Data.Entity;
using System.Data.Services.Client;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using static Norrelix.Log.Producer.Logging;
using Norrelix.Mvvm.ViewModel;
using Database;
using TALVEVO.TourManagerV3.Models;
using TALVEVO.TourManagerV3.Properties;

namespace TALVEVO.TourManagerV3.ViewModel
{
    public class VmProjectGroups : VmTourManagerBase
    {
        // fields -----------------------------------------------
        private ObservableCollection<ProjectGroupItem> _projectMasters = new DataServiceCollection<ProjectGroupItem>();
        private ObservableCollection<ProjectGroupModel> _projectGroups = new DataServiceCollection<ProjectGroupModel>();

        // commands ---------------------------------------------
        public VmCommand SaveNewGroup { get; set; }
        public VmCommand DeleteGroup { get; set; }
        public VmCommand DeleteProjectFromGroup { get; set; }

        // members ----------------------------------------------
        public ObservableCollection<ProjectGroupItem> ProjectMasters
        {
            get { return _projectMasters; }
            set
            {
                // The handler is moved from the old collection to the new one, so a replaced list
                // no longer triggers ungrouping. Collections built from a list in their
                // constructor raise no Add events, so reloading does not clear any groups.
                _projectMasters.CollectionChanged -= ProjectMastersOnCollectionChanged;
                _projectMasters = value;
                _projectMasters.CollectionChanged += ProjectMastersOnCollectionChanged;
                this.OnPropertyChanged("ProjectMasters");
            }
        }

        /// <summary>
        /// A master dragged out of a group is added to this list by the list's drag and drop
        /// behaviour; it leaves its group here.
        /// </summary>
        private async void ProjectMastersOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only additions matter here. When a master is dragged into a group and removed from
            // this list, that removal is ignored, and AddToProjectGroup records the assignment.
            if (e.Action != NotifyCollectionChangedAction.Add)
            {
                return;
            }
            foreach (ProjectGroupItem item in e.NewItems)
            {
                // Each call saves and then reloads both lists, so ProjectMasters is replaced while
                // this loop is still running. The remaining items in e.NewItems are still handled
                // one at a time.
                await DeleteGroupProject_Execute(item.Id);
            }
        }
        public ObservableCollection<ProjectGroupModel> ProjectGroups
        {
            get { return _projectGroups; }
            set
            {
                _projectGroups = value;
                this.OnPropertyChanged("ProjectGroups");
            }
        }

        // inputs -----------------------------------------------
        public VmInput<string> NewGroupName { get; set; }

        // methods ----------------------------------------------
        public VmProjectGroups(object args)
            : base(Resources.ProjectGroups, args)
        {
        }

        public override async Task InitializeViewModel()
        {
            //=========== read all master projects which are not allocated to a group
            await loadMasterProjects();

            //=========== read all groups | master projects which are allocated to this group
            await loadGroups();
        }

        public async override Task<bool> ShouldCloseAsync()
        {
            return await base.ShouldCloseAsync();
        }

        protected override void InitializeCommands()
        {
            // Save stays disabled while the name input fails its validator.
            SaveNewGroup = new VmCommand(Resources.Save, async () => await SaveNewGroup_Execute(), () => NewGroupName.IsValid);
            // The view passes the group id as an object, and DeleteGroup_Execute casts it to int.
            DeleteGroup = new VmCommand("", async (groupId) => await DeleteGroup_Execute(groupId));
            DeleteProjectFromGroup = new VmCommand("", async (masterId) => await DeleteGroupProject_Execute(masterId));
        }
        protected override void InitializeInputs()
        {
            NewGroupName = new VmInput<string>(Resources.NewGroupName, (s) => !String.IsNullOrEmpty(s) && s.Length > 0, Resources.ValidationInputRequiredError);
        }

        private async Task loadMasterProjects()
        {
            // Masters with a null ProjectGroupId are the ungrouped ones. They are projected to
            // ProjectGroupItem inside the query.
            List<ProjectGroupItem> projectMasters = await Db.TblProjectsMasters.
                Where(x => !x.ProjectGroupId.HasValue).
                Select(x => new ProjectGroupItem()
                {
                    Id = x.Id,
                    Name = x.Name
                }).ToListAsync();

            ProjectMasters = new ObservableCollection<ProjectGroupItem>(projectMasters);
        }
        private async Task loadGroups()
        {
            // Include loads each group's masters in the same query, so they are available when the
            // items are built below.
            var groups = await Db.TblProjectGroups.Include(x => x.TblProjectMasters).ToListAsync();

            ProjectGroups = new ObservableCollection<ProjectGroupModel>(groups.Select(x => new ProjectGroupModel()
            {
                Id = x.Id,
                GroupName = x.Name,
                Items = new ObservableCollection<ProjectGroupItem>(x.TblProjectMasters.Select(y => new ProjectGroupItem()
                {
                    Id = y.Id,
                    Name = y.Name
                }).ToList())
            }).ToList());
        }


        private async Task SaveNewGroup_Execute()
        {
            IsBusy = true;

            // The same check is made here even though the command's CanExecute also tests the
            // input, and the user gets a warning instead of a save.
            if (String.IsNullOrEmpty(NewGroupName.Val))
            {
                IsBusy = false;
                await ShowOkMessageBox(Resources.ErrorNameRequired, Resources.Error, null, MessageBoxIconTypes.Warning);
                return;
            }

            var newGroup = new TblProjectGroup() { Name = NewGroupName.Val };
            
            try
            {
                Db.TblProjectGroups.Add(newGroup);
                await Db.SaveChangesAsync();
            }
            catch (Exception exp)
            {
                Log.LogError(string.Format("SaveNewGroup_Execute Fehler: {0}", exp.ToStringRecursive()));
                // The unsaved group leaves the shared context, so later saves do not write it.
                Db.TblProjectGroups.Remove(newGroup);
                IsBusy = false;
                await ShowOkMessageBox(exp.Message, Resources.ErrorSavingChanges, null, MessageBoxIconTypes.Error);
                return;
            }

            // The new group is appended locally instead of reloading the lists. Its Id is read
            // from the entity after the save.
            ProjectGroups.Add(new ProjectGroupModel() { Id = newGroup.Id, GroupName = newGroup.Name, Items = new ObservableCollection<ProjectGroupItem>() });
            // Clearing the name makes the input invalid again, which disables Save until a new
            // name is typed.
            NewGroupName.Val = "";
            
            IsBusy = false;
        }

        private async Task DeleteGroup_Execute(object groupId)
        {
            IsBusy = true;
            try
            {
                int gId = (int)groupId;
                // For example, deleting group 5 that holds masters 12 and 14 sets both
                // ProjectGroupId values to null. The group removal is then written in the same
                // SaveChangesAsync, so no master is left pointing at a removed group.
                var projects = await Db.TblProjectsMasters.Where(x => x.ProjectGroupId == gId).ToListAsync();
                projects.ForEach(x => x.ProjectGroupId = null);
                
                // FirstAsync throws if the group no longer exists. The catch below logs that and
                // shows it as a save error.
                var group = await Db.TblProjectGroups.FirstAsync(x => x.Id == gId);
                Db.TblProjectGroups.Remove(group);

                await Db.SaveChangesAsync();
            }
            catch (Exception exp)
            {
                Log.LogError(string.Format("DeleteGroup_Execute Fehler: {0}", exp.ToStringRecursive()));
                IsBusy = false;
                await ShowOkMessageBox(exp.Message, Resources.ErrorSavingChanges, null, MessageBoxIconTypes.Error);
                return;
            }

            // Both lists are reloaded so that the released masters reappear among the ungrouped
            // ones.
            await loadGroups();
            await loadMasterProjects();

            IsBusy = false;
        }
        private async Task DeleteGroupProject_Execute(object masterId)
        {
            IsBusy = true;

            try
            {
                int mId = (int)masterId;
                
                // FirstAsync throws when no master has this id, and that case ends in the catch
                // below.
                var master = await Db.TblProjectsMasters.Where(x => x.Id == mId).FirstAsync();
                master.ProjectGroupId = null;

                await Db.SaveChangesAsync();
            }
            catch (Exception exp)
            {
                Log.LogError(string.Format("DeleteGroupProject_Execute Fehler: {0}", exp.ToStringRecursive()));
                IsBusy = false;
                await ShowOkMessageBox(exp.Message, Resources.ErrorSavingChanges, null, MessageBoxIconTypes.Error);
                return;
            }
            
            await loadGroups();
            await loadMasterProjects();

            IsBusy = false;
        }

        /// <summary>
        /// The item is shown in the group before anything is saved. SaveProjectAssignment reports a
        /// failure only to the log, so the list is not changed back. First throws if the group is
        /// not in ProjectGroups.
        /// </summary>
        public void AddToProjectGroup(ProjectGroupModel group, ProjectGroupItem item)
        {
            ProjectGroups.First(x => x.Id == group.Id).Items.Add(item);
            SaveProjectAssignment(group.Id, item.Id);
        }
        /// <summary>
        /// Unlike the other operations, this one queries and saves synchronously. IsBusy is set and
        /// cleared within the same call.
        /// </summary>
        private void SaveProjectAssignment(int groupId, int masterId)
        {
            IsBusy = true;
            
            try
            {
                var master = Db.TblProjectsMasters.First(x => x.Id == masterId);
                master.ProjectGroupId = groupId;

                // This single save commits the new ProjectGroupId along with any other pending
                // changes in the shared context.
                Db.SaveChanges();
            }
            catch (Exception exp)
            {
                Log.LogError(string.Format("SaveProjectAssignment Fehler: {0}", exp.ToStringRecursive()));
                IsBusy = false;
                return;
            }

            IsBusy = false;
        }
    }
}
