/*
 * Keeps undo/redo history for the map editor by saving each editor state's path markup as a string
 * in a list, with a cursor on the current entry. Storing a state discards anything after the
 * cursor and appends the new entry. Undo and redo move the cursor and reload that entry. Each of
 * these raises PossiblitiesChanged.
 */
using System;
using System.Collections.Generic;

namespace TALVEVO.TourManager.Controls.MapEditor
{
    // Simple undo/redo state manager
    public class HistoryHandler
    {
        public event EventHandler PossiblitiesChanged;

        protected virtual void OnPossibilitiesChanged()
        {
            if (PossiblitiesChanged != null)
                PossiblitiesChanged(this, new EventArgs());
        }

        public bool UndoPossible
        {
            // Index 0 is the oldest snapshot, so undo needs at least one entry before the cursor.
            get { return CurrentPosition > 0; }
        }

        public bool RedoPossible
        {
            get { return CurrentPosition < SaveStates.Count - 1; }
        }

        public void StoreState(EditorState State)
        {
            const double scale = 1;

            string save = State.SavePathMarkupData(scale, false);

            if (CurrentPosition >= 0)
            {
                // Markup equal to the current snapshot adds no entry.
                if (SaveStates[CurrentPosition] == save)
                    return;
            }

            // After undoing, storing drops the redo branch: with 5 entries at position 2, indices
            // 3 and 4 are removed before appending.
            if (CurrentPosition < SaveStates.Count - 1)
                SaveStates.RemoveRange(CurrentPosition + 1, (SaveStates.Count - (CurrentPosition + 1)));

            SaveStates.Add(save);

            CurrentPosition = SaveStates.Count - 1;
            OnPossibilitiesChanged();
        }

        public void UndoState(EditorState State)
        {
            CurrentPosition--;
            string save = SaveStates[CurrentPosition];
            // The editor's current color and stroke width are kept.
            State.LoadPathMarkupData(save, State.CustomColor, State.StrokeWidth, 1, false);
            OnPossibilitiesChanged();
        }

        public void RedoState(EditorState State)
        {
            CurrentPosition++;
            string save = SaveStates[CurrentPosition];
            State.LoadPathMarkupData(save, State.CustomColor, State.StrokeWidth, 1, false);

            OnPossibilitiesChanged();
        }

        private readonly List<string> SaveStates = new List<string>();
        /// <summary>
        /// -1 means nothing has been stored yet.
        /// </summary>
        private int CurrentPosition = -1;
    }
}
