/*
 * Serializable enum of five display states: Normal, Hover, Selected, Changing and Current.
 */
using System;

namespace TALVEVO.TourManager.Controls.MapEditor
{
    [Serializable]
    public enum DisplayModes
    {
        Normal,
        Hover,
        Selected,
        Changing,
        Current
    }
}
