/*
 * Lists the nine kinds of content: video and audio variants, overlays, images and font packs.
 */
namespace TALVEVO.TourManagerV3.Enums
{
    public enum EnumContentTypes
    {
        Video360,

        Video,

        AudioBackground,

        AudioVideoMono,

        AudioVideoStereo,

        AudioPoiAzure,

        Overlay,

        Image,

        FontPack
    }
}
