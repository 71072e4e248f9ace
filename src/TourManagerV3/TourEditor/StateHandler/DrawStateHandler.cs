/*
 * Draws the route one segment at a time with press, drag and release. A press shows a straight
 * preview that starts at the route's current end, or at the press point when there is no end yet.
 * Dragging replaces the preview with a cubic Bézier built from that start, the press point and the
 * pointer. Release adds the curve to the route and completes the operation. The preview lives only
 * in _previewSegment and is drawn on top of the base handler's segments and corners.
 */
using System.Windows;
using System.Windows.Input;
using TALVEVO.TourManagerV3.TourEditor.Enums;
using static TALVEVO.TourManager.Classes.ViewPortLocationExt;
using TALVEVO.TourManagerV3.TourEditor.Helper;
using TALVEVO.TourManagerV3.TourEditor.Segments;

namespace TALVEVO.TourManagerV3.TourEditor.StateHandler
{
    public class DrawStateHandler : StateHandler
    {
        /// <summary>
        /// Null whenever nothing is being drawn; CleanUp resets it, so a cancel or a completion
        /// removes the preview from the next redraw.
        /// </summary>
        private Segment _previewSegment;

        public override void CleanUp()
        {
            base.CleanUp();
            _previewSegment = null;
        }

        protected override void AddSegments(DisplayState state)
        {
            base.AddSegments(state);

            if (_previewSegment != null)
            {
                state.Segments.Add(new SegLine()
                {
                    Segment = this._previewSegment,
                    Mode = DisplayModes.Changing
                });
            }
        }

        protected override void AddCorners(DisplayState state)
        {
            base.AddCorners(state);

            if (_previewSegment != null)
            {
                // Added after the base corners, so the indices of the route's own corner markers
                // stay unchanged.
                state.Corners.Add(new Marker()
                {
                    Position = _previewSegment.EndPoint,
                    Style = MarkerStyles.Square,
                    Mode = DisplayModes.Changing
                });
            }
        }

        public override void MouseDown(ViewPortLocation vpl, MouseEventArgs e)
        {
            base.MouseDown(vpl, e);

            // base.MouseDown runs first because it sets IsDown and LastDownPositionVpl, which
            // MouseMove and MouseUp read, and it clears IsCanceled.
            _previewSegment = new LineSegment(
                vpl.Location.ConvertToPoint()
           )
           {
               StartPoint = (State.CurrentEndPointVpl == null ? vpl.Location.ConvertToPoint() : State.CurrentEndPointVpl.Location.ConvertToPoint())
           };
            Redraw();
        }

        public override void MouseMove(ViewPortLocation vpl, MouseEventArgs e)
        {
            base.MouseMove(vpl, e);

            // After Escape no preview is built again until the next press, since only MouseDown
            // clears IsCanceled.
            if (!IsCanceled && State.IsDown)
            {

                _previewSegment = new CubicBezierSegment(
                    (State.CurrentEndPointVpl == null ? State.LastDownPositionVpl.Location.ConvertToPoint() : State.CurrentEndPointVpl.Location.ConvertToPoint()),
                    State.LastDownPositionVpl.Location.ConvertToPoint(),
                    vpl.Location.ConvertToPoint(),
                    Keyboard.Modifiers
               );
                Redraw();
            }

            if (e != null) e.Handled = true;
        }

        public override void MouseUp(ViewPortLocation vpl, MouseEventArgs e)
        {
            base.MouseUp(vpl, e);

            if (!IsCanceled)
            {
                // Uses the same three points as the preview, taken at the release position.
                AddNewSegment(new CubicBezierSegment(
                    (State.CurrentEndPointVpl == null ? State.LastDownPositionVpl.Location.ConvertToPoint() : State.CurrentEndPointVpl.Location.ConvertToPoint()),
                    State.LastDownPositionVpl.Location.ConvertToPoint(),
                    vpl.Location.ConvertToPoint(),
                    Keyboard.Modifiers
               ));

            }
            // Also runs after a cancel, so ChangesCompleted and OperationCompleted are raised
            // whether or not a segment was added.
            Complete();
        }
    }
}
