namespace TALVEVO.TourManagerV3.ViewModel
{
    /// <summary>
    /// Registered page whose content comes with the issue for the project pages (copying a project).
    /// </summary>
    public class VmCopyProject : VmTourManagerBase
    {
        public VmCopyProject(object args)
            : base(Properties.Resources.CopyProjectTitle, args)
        {
        }
    }
}
