/*
 * Three alignments, horizontal, vertical and diagonal, numbered zero to two.
 */
namespace SimulationSetup
{
    public enum Alignment
    {
        Horizontal = 0,
        Vertical = 1,
        Diagonal = 2
    }
}
