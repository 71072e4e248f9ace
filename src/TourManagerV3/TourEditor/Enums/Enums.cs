using System.Collections.Generic;
using System.Linq;

namespace TALVEVO.TourManagerV3.TourEditor.Enums
{
    /// <summary>
    /// Editing mode of the map; only one applies at a time, and VideoSync ties map editing to the
    /// video player position.
    /// </summary>
    public enum DrawModes
    {
        Select,
        Draw, 
        Delete,
        VideoSync 
    }

    /// <summary>
    /// How a map element is highlighted; Normal is the default with no highlight.
    /// </summary>
    public enum DisplayModes
    {
        Normal,
        /// <summary>
        /// Find element from CloseToMouse events
        /// </summary>
        Hover,
        /// <summary>
        /// Make element as Selected one by click from List
        /// </summary>
        Selected,
        /// <summary>
        /// When drawing a new polyline or when making corrections
        /// </summary>
        Changing,
        /// <summary>
        /// Highlights the path the video player is on.
        /// </summary>
        Current
    }

    /// <summary>
    /// Shape drawn for map markers; SmallCircle and BigCircle are size variants of Circle.
    /// </summary>
    public enum MarkerStyles
    {
        Square,
        Circle,
        SmallCircle, 
        BigCircle
    }
}
