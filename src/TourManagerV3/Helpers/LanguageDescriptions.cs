/*
 * Fixed keys for text entries: category, level and tour headers and details, a logo link and
 * welcome content. Callers use the constant names, and the key text differs from the name for
 * LogoLinkUrl and WelcomeTitle.
 */
namespace TALVEVO.TourManagerV3.Helpers
{
    public static class LanguageDescriptions
    {
        public const string CategoryHeader = "CATEGORY_HEADER";
        public const string CategoryDetail = "CATEGORY_DETAIL";
        public const string LevelHeader = "LEVEL_HEADER";
        public const string TourHeader = "TOUR_HEADER";
        public const string TourDetail = "TOUR_DETAIL";
        public const string LogoLinkUrl = "LOGO_IMAGE_URL";
        public const string WelcomeContent = "WELCOME_CONTENT";
        public const string WelcomeTitle = "WELCOME_HEADER";
        public const string WelcomeDetail = "WELCOME_DETAIL";
    }
}
