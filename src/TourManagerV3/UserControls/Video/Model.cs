/*
 * Defines two enums for the video control: the commands a player can receive, and the states a
 * player can be in, from normal playback to missing video or failed downloads and loads.
 */
using System.Linq;

namespace TALVEVO.TourManagerV3.UserControls.Video
{
    /// <summary>
    /// Commands from process video toolbar
    /// </summary>
    public enum EnumPlayerCommands
    {
        Play = 0,
        Stop = 1,
        Pause = 2,
        ForwardSmall = 3,
        ForwardLarge = 4,
        BackSmall = 5,
        BackLarge = 6,
    }

    /// <summary>
    /// PlayerMode is zero, so an unassigned field of this type starts as PlayerMode.
    /// </summary>
    public enum EnumVideoPlayerStatus
    {
        PlayerMode = 0,
        TourHasNoVideo360Container = 1,  // no video to load
        TourHasNoVideoLow = 2,
        VideoPreparingInMediaManager = 3,
        ReadyForDownload = 4,
        NoTourSelected = 5,
        DownloadFail = 6,
        LoadVideoFail = 7
    }
}
