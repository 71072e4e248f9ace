/*
 * Serializable enum of four marker shapes: one square and three circle variants.
 */
using System;

namespace TALVEVO.TourManager.Controls.MapEditor
{
    [Serializable]
    public enum MarkerStyles
    {
        Square,
        Circle,
        SmallCircle,
        BigCircle
    }
}
