namespace TALVEVO.TourManagerV3.ViewModel
{
    /// <summary>
    /// Registered page whose content comes with the issue for the tour editor.
    /// </summary>
    public class VmEditTourData : VmTourManagerBase
    {
        public VmEditTourData(object args)
            : base(Properties.Resources.EditTourDataTitle, args)
        {
        }
    }
}
