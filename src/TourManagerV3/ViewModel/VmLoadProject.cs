namespace TALVEVO.TourManagerV3.ViewModel
{
    /// <summary>
    /// Registered page whose content comes with the issue for the project pages (opening a project).
    /// </summary>
    public class VmLoadProject : VmTourManagerBase
    {
        public VmLoadProject(object args)
            : base(Properties.Resources.LoadProjectTitle, args)
        {
        }
    }
}
