using System;

namespace SimulationSetup
{
    /// <summary>
    /// Carries the number of selected devices after the selection changed.
    /// </summary>
    public class SelectionSetChangedEventArgs : EventArgs
    {
        private int _selectionSetCount;

        public SelectionSetChangedEventArgs(int _selectionSetCount)
        {
            this._selectionSetCount = _selectionSetCount;
        }

        public int SelectionSetCount
        {
            get { return _selectionSetCount; }
        }
    }
}
