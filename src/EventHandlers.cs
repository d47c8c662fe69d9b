/*
 * Defines two event-handler delegate signatures, each taking a sender and its matching
 * event-argument type.
 */
namespace SimulationSetup
{
    public delegate void SelectionSetChangedEventHandler(object sender, SelectionSetChangedEventArgs e);

    public delegate void SimulationEndTimeChangedEventHandler(object sender, SimulationEndTimeChangedEventArgs e);
}
