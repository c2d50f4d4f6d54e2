/*
 * Pairs an integer id with a double offset in a mutable class.
 */
namespace ValroRia
{
    public partial class Command_Editace
    {
    }

    public class DuctWithOffset
    {
        public double offset { get; set; }
        public int id { get; set; }
    }
}
