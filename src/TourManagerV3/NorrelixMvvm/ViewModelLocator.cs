/*
 * Static registry of view models for binding. VmSplash is created on first read with a null
 * argument and then reused. Every other entry is a plain settable property that stays null until
 * some code assigns it, so a binding that reads it before then gets null.
 */
using TALVEVO.TourManagerV3.ViewModel;


namespace TALVEVO.TourManagerV3.NorrelixMvvm
{
    public class ViewModelLocator
    {
        private static VmSplash _vmSplash;
        public static VmSplash VmSplash => _vmSplash ?? (_vmSplash = new VmSplash(null));

        public static VmMain VmMain { get; set; }

        public static VmCopyProject VmCopyProject { get; set; }

        public static VmNewProjectMaster VmNewProjectMaster { get; set; }

        public static VmEditTourData VmEditTourData { get; set; }

        public static VmEditCategoryData VmEditCategoryData { get; set; }

        public static VmEditLevelData VmEditLevelData { get; set; }

        public static VmEditPoiData VmEditPoiData { get; set; }

        public static VmMediaPicker VmMediaPicker { get; set; }

        public static VmTranslate VmTranslate { get; set; }

        public static VmSystemSettings VmSystemSettings { get; set; }

        public static VmProjectSettings VmProjectSettings { get; set; }

        public static VmInvalidateCache VmInvalidateCache { get; set; }

        public static VmEditLink VmEditLink { get; set; }

        public static VmProjectGroups VmProjectGroups { get; set; }

        public static VmAdvertisementLogin VmAdvertisementLogin { get; set; }
    }
}
