namespace TALVEVO.TourManagerV3.ViewModel
{
    /// <summary>
    /// Registered page whose content comes with the issue for the POI editor.
    /// </summary>
    public class VmEditPoiData : VmTourManagerBase
    {
        public VmEditPoiData(object args)
            : base(Properties.Resources.EditPoiDataTitle, args)
        {
        }
    }
}
