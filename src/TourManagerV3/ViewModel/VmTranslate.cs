namespace TALVEVO.TourManagerV3.ViewModel
{
    /// <summary>
    /// Registered page whose content comes with the issue for the translate page.
    /// </summary>
    public class VmTranslate : VmTourManagerBase
    {
        public VmTranslate(object args)
            : base(Properties.Resources.TranslateTitle, args)
        {
        }
    }
}
