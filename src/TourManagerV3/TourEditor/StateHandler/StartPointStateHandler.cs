/*
 * Lets the user place the path's start point with the mouse. Pressing or moving sets a preview
 * position, which AddCorners adds as a square marker while active; CleanUp hides it. Releasing
 * makes the release location both the start and the end point, marks the state started, and
 * completes the handler.
 */
#region Using Directives

using System.Windows.Input;
using TALVEVO.TourManagerV3.TourEditor.Helper;
using TALVEVO.TourManagerV3.TourEditor.Enums;
using static TALVEVO.TourManager.Classes.ViewPortLocationExt;
#endregion

namespace TALVEVO.TourManagerV3.TourEditor.StateHandler
{
    public class StartPointStateHandler : StateHandler
    {
        private bool _previewActive;
        private System.Windows.Point _previewPoint;

        public override void CleanUp()
        {
            base.CleanUp();
            _previewActive = false;
        }

        /// <summary>
        /// The preview marker is added after the base corners, only while a press or move is
        /// active.
        /// </summary>
        protected override void AddCorners(DisplayState state)
        {
            base.AddCorners(state);
            if (_previewActive)
            {
                state.Corners.Add(new Marker { Mode=DisplayModes.Changing, Position= _previewPoint , Style=MarkerStyles.Square});
            }
        }

        public override void MouseDown(ViewPortLocation vpl, MouseEventArgs e)
        {
            base.MouseDown(vpl, e);
            _previewActive = true;
            _previewPoint = vpl.Location.ConvertToPoint();
            Redraw();
        }

        public override void MouseMove(ViewPortLocation vpl, MouseEventArgs e)
        {
            base.MouseMove(vpl, e);
            _previewActive = true;
            _previewPoint = vpl.Location.ConvertToPoint();
            Redraw();
            // The snap keys replay the last move without event arguments.
            if (e != null) e.Handled = true;
        }

        public override void MouseUp(ViewPortLocation vpl, MouseEventArgs e)
        {
            base.MouseUp(vpl, e);
            State.CurrentStartPoint = vpl.Location.ConvertToPoint();
            State.CurrentEndPoint = vpl.Location.ConvertToPoint();
            // Both location properties get the same vpl instance; AddSegment later gives the end
            // its own.
            State.CurrentStartPointVpl = vpl;
            State.CurrentEndPointVpl = vpl;
            State.IsStarted = true;
            Complete();
        }
    }
}
