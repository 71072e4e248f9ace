using System;
using Database;
using TALVEVO.TourManagerV3.Enums;

namespace TALVEVO.TourManagerV3.ViewModel
{
    /// <summary>
    /// Navigation argument for the media picker.
    /// </summary>
    public class VmMediaPickerArgs
    {
        /// <summary>
        /// The kind of media offered: Image lists TblImage, Overlay lists TblOverlay.
        /// </summary>
        public EnumContentTypes LimitToContentType { get; set; }

        /// <summary>
        /// Receives the picked entity, or null when the picker was cancelled.
        /// </summary>
        public Action<object> FinishedPickingAction { get; set; }

        /// <summary>
        /// The caller's context: the picked entity is read through it, so it belongs to the caller.
        /// </summary>
        public TalvevoDb Db { get; set; }
    }
}
