/*
 * Yarn ylc kinds per side, with None as zero and default.
 */
namespace Sns
{
    public enum YlcType
    {
        None = 0,
        Stixx = 1,
        Ascon = 2
    }
}
