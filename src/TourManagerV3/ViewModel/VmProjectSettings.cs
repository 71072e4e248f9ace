namespace TALVEVO.TourManagerV3.ViewModel
{
    /// <summary>
    /// Registered page whose content comes with the issue for the project pages (project settings).
    /// </summary>
    public class VmProjectSettings : VmTourManagerBase
    {
        public VmProjectSettings(object args)
            : base(Properties.Resources.ProjectSettingsTitle, args)
        {
        }
    }
}
