/*
 * Pairs a Mask string with Start and End values, both held as short.
 */
namespace MaskedEntry.Library
{
    public class MaskRules
    {
        public short Start { get; set; }

        public short End { get; set; }

        public string Mask { get; set; }

    }
}
