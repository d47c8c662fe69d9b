/*
 * Runs the SimulationSetup window on the Windows Forms message loop.
 */
using System;
using System.Windows.Forms;

namespace SimulationSetup
{
    static class Program
    {
        [STAThread]
        static void Main()
        {
            Application.Run(new SimulationSetup());
        }
    }
}
