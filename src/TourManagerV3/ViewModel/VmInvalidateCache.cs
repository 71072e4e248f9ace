namespace TALVEVO.TourManagerV3.ViewModel
{
    /// <summary>
    /// Registered page whose content comes with the issue for the cache invalidation page.
    /// </summary>
    public class VmInvalidateCache : VmTourManagerBase
    {
        public VmInvalidateCache(object args)
            : base(Properties.Resources.InvalidateCachesTitle, args)
        {
        }
    }
}
