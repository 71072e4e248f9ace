/*
 * Holds one settable integer, PoiId, as a plain data carrier.
 */
namespace TALVEVO.TourManagerV3.ViewModel
{
    public class VmEditPoiDataArgs
    {
        /// <summary>
        /// Starts at zero until a caller assigns it.
        /// </summary>
        public int PoiId { get; set; }
    }
}
