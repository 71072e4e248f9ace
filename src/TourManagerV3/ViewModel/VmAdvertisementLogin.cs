/*
 * Edits the advertisement settings of the current project's master record: an availability flag, a
 * user name and a password. InitializeViewModel loads the master into the inputs and remembers any
 * stored password hash. InitializeCommands wires SaveCommand to Save_Execute. Saving checks that
 * the user name is unique, pulls the password from the view through the HarvestPassword event and
 * enforces at least six characters. It hashes and stores the password only when it changed, then
 * navigates back. IsBusy is cleared before each early return and before navigating back.
 */
using System;
using System.Data.Entity;
using System.Linq;
using System.Threading.Tasks;
using Norrelix.Log.Producer;
using static Norrelix.Log.Producer.Logging;
using Norrelix.Mvvm.ViewModel;
using Database;
using Exchange.Helper;

namespace TALVEVO.TourManagerV3.ViewModel
{
    /// <summary>
    /// Carries the password out of the view: a handler fills Password, and getPassword reads it
    /// back after raising the event.
    /// </summary>
    public class HarvestPasswordEventArgs : EventArgs
    {
        public string Password;
    }

    public class VmAdvertisementLogin : VmTourManagerBase
    {
        TourManagerApplication _tma;
        /// <summary>
        /// Stays -1 until InitializeViewModel sets it. Save_Execute uses it both to exclude the
        /// edited master from the uniqueness check and to find the row to update.
        /// </summary>
        int projectMasterId = -1;

        /// <summary>
        /// Both fields are set in InitializeViewModel. oldPwHash holds the stored hash text, so a
        /// view that returns exactly that text is treated as leaving the password unchanged.
        /// </summary>
        public bool passwordHashLoaded = false;
        public string oldPwHash = "";

        public event EventHandler<HarvestPasswordEventArgs> HarvestPassword;
        public VmAdvertisementLogin(object args) : base(Properties.Resources.AdvertisementLogin, args)
        {
            _tma = Ioc.Instance.GetInstance<TourManagerApplication>();
        }

        public VmCommand SaveCommand { get; set; }

        public VmInput<bool> AdAvailable { get; set; }

        public VmInput AdUserName { get; set; }

        public string AdPasswordLabel { get; set; }

        private async Task Save_Execute()
        {
            IsBusy = true;

            // Excluding the edited master's own id lets it keep its current name. Any other master
            // with the same name blocks the save.
            TblProjectMaster p = await Db.TblProjectsMasters.Where(x => x.AdvertisementUserName == AdUserName.Val && x.Id != projectMasterId).FirstOrDefaultAsync();
            if (p != null)
            {
                await OnMessageBoxAsync(new MessageBoxEventArgs
                {
                    Message = Properties.Resources.ErrorUserNameMustBeUnique,
                    Title = Properties.Resources.Error,
                    MessageBoxIconType = MessageBoxIconTypes.Warning,
                    MessageBoxType = MessageBoxTypes.Ok
                });
                IsBusy = false;
                return;
            }

            string newPassword = getPassword();
            if (passwordHashLoaded)
            {
                // A password equal to the stored hash text skips the length rule. Any other entry
                // shorter than six characters is rejected, for example "abc" with 3 characters.
                if (!(oldPwHash == newPassword) && (newPassword.Length < 6))
                {
                    await OnMessageBoxAsync(new MessageBoxEventArgs
                    {
                        Message = Properties.Resources.ErrorUserPasswordNeedsToBe6CharsLong,
                        Title = Properties.Resources.Error,
                        MessageBoxIconType = MessageBoxIconTypes.Warning,
                        MessageBoxType = MessageBoxTypes.Ok
                    });
                    IsBusy = false;
                    return;
                }
            }
            else
            {
                // With no stored hash there is nothing to keep, so every save must supply a
                // password of at least six characters.
                if (newPassword.Length < 6)
                {
                    await OnMessageBoxAsync(new MessageBoxEventArgs
                    {
                        Message = Properties.Resources.ErrorUserPasswordNeedsToBe6CharsLong,
                        Title = Properties.Resources.Error,
                        MessageBoxIconType = MessageBoxIconTypes.Warning,
                        MessageBoxType = MessageBoxTypes.Ok
                    });
                    IsBusy = false;
                    return;
                }
            }

            try
            {
                TblProjectMaster projectMasterDb = Db.TblProjectsMasters.First(x => x.Id == projectMasterId);
                projectMasterDb.AdvertisementAvailable = AdAvailable.Val;
                projectMasterDb.AdvertisementUserName = AdUserName.Val;
                // Hashing only a new or different password stops an unchanged entry, which is the
                // hash text itself, from being hashed a second time and overwriting the stored
                // value.
                if (!passwordHashLoaded || !(oldPwHash == newPassword))
                {
                    projectMasterDb.AdvertisementPassword = Utilities.GetMD5Hash(newPassword);
                }
                await Db.SaveChangesAsync();
            }
            catch (Exception exception)
            {
                // Errors are logged with the full exception text and shown to the user. The view
                // stays open so the user can retry.
                Log.LogError("Save_Execute Fehler (VmAdvertisement Login): " + exception.ToStringRecursive());
                await ShowOkMessageBox(exception.Message, Properties.Resources.ErrorSavingChanges);
                IsBusy = false;
                return;
            }

            IsBusy = false;
            await OnNavigateBack();
        }

        private string getPassword()
        {
            // With no subscriber the password is empty, and the six-character check then rejects
            // the save.
            if (HarvestPassword != null)
            {
                HarvestPasswordEventArgs args = new HarvestPasswordEventArgs();
                HarvestPassword(this, args);
                return args.Password;
            }

            return string.Empty;
        }

        public override async Task InitializeViewModel()
        {
            // Takes the master of the first project whose id matches CurrentProjectId. Its id and
            // fields seed every input.
            TblProjectMaster master = Db.TblProjects.Where(x => x.Id == _tma.CurrentProjectId).Select(x => x.ProjectMaster).FirstOrDefault();
            projectMasterId = master.Id;
            AdAvailable = new VmInput<bool>(Properties.Resources.AdAvailable, b => { return true; }, string.Empty);
            AdAvailable.ToolTip = Properties.Resources.AdAvailableTooltip;
            AdAvailable.Val = master.AdvertisementAvailable;

            AdUserName = new VmInput(Properties.Resources.AdUserName, b => { return true; }, string.Empty);
            AdUserName.ToolTip = Properties.Resources.AdUserNameTooltip;
            AdUserName.Val = master.AdvertisementUserName;

            // A null or empty stored password leaves passwordHashLoaded false, so Save_Execute
            // later requires a new password.
            if (!string.IsNullOrEmpty(master.AdvertisementPassword))
            {
                passwordHashLoaded = true;
                oldPwHash = master.AdvertisementPassword;
            }
            else
            {
                passwordHashLoaded = false;
            }
        }

        public override async Task<bool> ShouldCloseAsync()
        {
            return await base.ShouldCloseAsync();
        }

        protected override void InitializeCommands()
        {
            SaveCommand = new VmCommand(Properties.Resources.Save, async () => await Save_Execute());
        }
    }
}
