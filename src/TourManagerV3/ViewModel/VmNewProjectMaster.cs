namespace TALVEVO.TourManagerV3.ViewModel
{
    /// <summary>
    /// Registered page whose content comes with the issue for the project pages (a new project master).
    /// </summary>
    public class VmNewProjectMaster : VmTourManagerBase
    {
        public VmNewProjectMaster(object args)
            : base(Properties.Resources.NewProjectMasterTitle, args)
        {
        }
    }
}
