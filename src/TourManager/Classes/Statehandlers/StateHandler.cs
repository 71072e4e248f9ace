using System.Windows.Input;
using TALVEVO.TourManager.Controls.MapEditor;

namespace TALVEVO.TourManager.Classes.Statehandlers
{
    /// <summary>
    /// Base of the map editor's modes: takes the mouse input on the shared editor state and draws
    /// the state's route with the mode's markers.
    /// </summary>
    public abstract class StateHandler
    {
        protected EditorState State;

        public EditorState EditorState => State;

        public virtual void AttachState(EditorState state)
        {
            State = state;
        }

        public virtual void MouseDown(ViewPortLocation vpl)
        {
            State.IsDown = true;
            State.LastDownPositionVPL = vpl;
        }

        public virtual void MouseMove(ViewPortLocation vpl, MouseEventArgs e)
        {
            State.LastMovePositionVPL = vpl;
        }

        public virtual void MouseUp(ViewPortLocation vpl)
        {
            State.IsDown = false;
        }

        public void Redraw()
        {
            var display = new DisplayState();
            foreach (var segment in State.Segments)
            {
                display.Segments.Add(new SegLine { Segment = segment, Mode = DisplayModes.Normal });
            }
            AddCorners(display);
            State.DispState = display;
        }

        /// <summary>
        /// The route's corners: its start and the end of every segment.
        /// </summary>
        protected virtual void AddCorners(DisplayState state)
        {
            if (State.IsStarted)
            {
                state.Corners.Add(new Marker { Mode = DisplayModes.Normal, Style = MarkerStyles.Square, Position = State.CurrentStartPoint });
            }
            foreach (var segment in State.Segments)
            {
                state.Corners.Add(new Marker { Mode = DisplayModes.Normal, Style = MarkerStyles.Square, Position = segment.EndPoint });
            }
        }
    }
}
