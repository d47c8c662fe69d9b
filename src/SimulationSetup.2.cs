using System.Drawing.Design;
using System.Windows.Forms;
using System.Resources;

namespace SimulationSetup
{
    /// <summary>
    /// Raised when the set of selected items on the canvas changes.
    /// </summary>
    public delegate void SelectionSetChangedEventHandler(object sender, SelectionSetChangedEventArgs e);

    public delegate void SimulationEndTimeChangedEventHandler(object sender, SimulationEndTimeChangedEventArgs e);

    /// <summary>
    /// Direction values, numbered explicitly so stored numbers keep their meaning.
    /// </summary>
    public enum Alignment
    {
        Horizontal = 0,
        Vertical = 1,
        Diagonal = 2
    }
}
