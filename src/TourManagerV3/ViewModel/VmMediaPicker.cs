namespace TALVEVO.TourManagerV3.ViewModel
{
    /// <summary>
    /// Registered page whose content comes with the issue for the category and level editors (the media picker).
    /// </summary>
    public class VmMediaPicker : VmTourManagerBase
    {
        public VmMediaPicker(object args)
            : base(Properties.Resources.Pick, args)
        {
        }
    }
}
