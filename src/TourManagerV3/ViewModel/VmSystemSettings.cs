namespace TALVEVO.TourManagerV3.ViewModel
{
    /// <summary>
    /// Registered page whose content comes with the issue for the system settings page.
    /// </summary>
    public class VmSystemSettings : VmTourManagerBase
    {
        public VmSystemSettings(object args)
            : base(Properties.Resources.SystemSettingsTitle, args)
        {
        }
    }
}
