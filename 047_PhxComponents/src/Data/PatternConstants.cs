/*
 * Upper limits for pattern data; the element and arrangement caps of 65535 equal the largest
 * unsigned 16-bit value.
 */
namespace Phx.Components.Data
{
    public static class PatternConstants
    {
        public const int MAX_RACKING = 40;
        public const int BYTES_PER_PIXEL = 4;
        public const int MAX_MODULES = 8192;
        public const int MAX_PATTERNELEMENTS = 65535;
        public const int MAX_COLORARRANGEMENTS = 65535;
        public const int MAX_MODULEARRANGEMENTS = 65535;
    }
}
