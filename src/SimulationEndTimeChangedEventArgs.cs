/*
 * Carries the new simulation end time, as the string given to the constructor, to handlers of an
 * end-time change; it stays read-only afterwards.
 */
using System;

namespace SimulationSetup
{
    public class SimulationEndTimeChangedEventArgs : EventArgs
    {
        private string _simulationTimeEnd;

        public SimulationEndTimeChangedEventArgs(string _simulationTimeEnd)
        {
            this._simulationTimeEnd = _simulationTimeEnd;
        }

        public string SimulationTimeEnd
        {
            get { return _simulationTimeEnd; }
        }
    }
}
