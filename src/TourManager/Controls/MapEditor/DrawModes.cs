/*
 * Serializable enum of twelve editor modes, covering selection, moving, deletion, several line and
 * curve drawing tools, and video sync.
 */
using System;

namespace TALVEVO.TourManager.Controls.MapEditor
{
    [Serializable]
    public enum DrawModes
    {
        Select,
        Move,
        SmartSelect,
        DrawFreehandSpline,
        DrawFreehandPolyline,
        DrawLine,
        DrawQBezier,
        DrawArc,
        Delete,
        SmartDelete,
        DrawCBezier,
        VideoSync
    }
}
