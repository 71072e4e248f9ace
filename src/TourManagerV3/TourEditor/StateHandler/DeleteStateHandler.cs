/*
 * Implements the delete tool of the tour editor. As the mouse moves, it highlights the element a
 * click would delete. A press locks that element in as the selection, and the release removes it
 * from the shared State and completes the action. Both highlighting overrides and MouseDown call
 * ClosestDeletable to find what may be deleted. The two selection fields carry the choice from
 * MouseDown to MouseUp, and BeginCancel and CleanUp reset them.
 */
using System.Windows;
using System.Windows.Input;
using TALVEVO.TourManagerV3.TourEditor.Enums;
using TALVEVO.TourManagerV3.TourEditor.Helper;
using TALVEVO.TourManagerV3.TourEditor.Segments;

namespace TALVEVO.TourManagerV3.TourEditor.StateHandler
{
    public class DeleteStateHandler : StateHandler
    {
        /// <summary>
        /// Index of the corner picked on mouse down; -1 means no corner is selected.
        /// </summary>
        private int _selectedPoint = -1;
        /// <summary>
        /// Segment picked on mouse down, or null when no segment is selected.
        /// </summary>
        private Segment _selectedSegment;
        protected override void AddSegments(DisplayState state)
        {
            base.AddSegments(state);

            Segment closestSegment;
            int closestPoint;
            ClosestDeletable(State.LastMovePosition, out closestSegment, out closestPoint);
            foreach (var seg in state.Segments)
            {
                // Before a press, the deletable segment under the cursor is shown as hover. After
                // a press, only the locked-in segment is marked as changing, wherever the cursor
                // is now.
                if (_selectedSegment == null)
                {
                    if (seg.Segment == closestSegment)
                    {
                        seg.Mode = DisplayModes.Hover;
                    }
                }
                else if (seg.Segment == _selectedSegment)
                {
                    seg.Mode = DisplayModes.Changing;
                }
            }
        }

        protected override void AddCorners(DisplayState state)
        {
            base.AddCorners(state);
            
            if (_selectedPoint != -1)
            {
                // The point index is used directly as an index into Corners.
                state.Corners[_selectedPoint].Mode = DisplayModes.Changing;
            }
            else
            {
                Segment closestSegment;
                int closestPoint;
                ClosestDeletable(State.LastMovePosition, out closestSegment, out closestPoint);
                if (closestPoint != -1)
                {
                    state.Corners[closestPoint].Mode = DisplayModes.Hover;
                }
            }
        }

        /// <summary>
        /// Narrows State's closest element to one that may be deleted. A point always wins. A
        /// segment counts only if the route is closed, or if it is the first or last segment of an
        /// open route, so interior segments of an open route are never offered. Anything else
        /// yields null and -1.
        /// </summary>
        private void ClosestDeletable(Point position, out Segment segment, out int point)
        {

            Segment closestSegment;
            int closestPoint;
            State.GetClosestElement(position, out closestSegment, out closestPoint);

            //Check if point is allowed to be deleted
            if (closestPoint != -1)
            {
                point = closestPoint;
                segment = closestSegment;
                return;
            }

            if (closestSegment != null)
            {
                if (State.IsClosed)
                {
                    segment = closestSegment;
                    point = -1;
                    return;
                }

                // Guards the first and last index lookups against an empty segment list.
                if (State.Segments.Count > 0)
                {
                    if (closestSegment == State.Segments[0])
                    {
                        segment = closestSegment;
                        point = -1;
                        return;
                    }

                    if (closestSegment == State.Segments[State.Segments.Count - 1])
                    {
                        segment = closestSegment;
                        point = -1;
                        return;
                    }
                }
            }

            segment = null;
            point = -1;
        }

        public override void BeginCancel()
        {
            // Clearing the selection sends the highlighting back to hover mode before the redraw.
            _selectedSegment = null;
            _selectedPoint = -1;
            Redraw();
        }

        public override void CleanUp()
        {
            base.CleanUp();

            _selectedSegment = null;
            _selectedPoint = -1;
        }

        public override void MouseUp(ViewPortLocation vpl, MouseEventArgs e)
        {
            base.MouseUp(vpl, e);

            // The segment is removed before the point, and each removal calls Complete on its own.
            if (_selectedSegment != null)
            {
                State.RemoveSegment(_selectedSegment);
                Complete();
            }

            if (_selectedPoint != -1)
            {
                State.RemovePoint(_selectedPoint);
                Complete();
            }
        }

        public override void MouseMove(ViewPortLocation vpl, MouseEventArgs e)
        {
            base.MouseMove(vpl, e);
            // Redrawing on every move lets the hover highlight follow the cursor.
            Redraw();
        }

        public override void MouseDown(ViewPortLocation vpl, MouseEventArgs e)
        {
            base.MouseDown(vpl, e);

            // Only a press with nothing selected picks a target. Later presses keep the existing
            // choice until cancel or cleanup clears it.
            if (_selectedSegment== null && _selectedPoint == -1)
            {
                Segment closestSegment;
                int closestPoint;
                // The press uses the viewport location, with longitude as X and latitude as Y,
                // while the hover highlighting uses State.LastMovePosition.
                ClosestDeletable(new Point(State.LastMovePositionVpl.Location.Longitude, State.LastMovePositionVpl.Location.Latitude), out closestSegment, out closestPoint);

                _selectedPoint = closestPoint;
                _selectedSegment = closestSegment;
            }

            Redraw();
        }
    }
}
