/*
 * Knit system configuration per slot, with None as zero.
 */
namespace Sns
{
    public enum KnitSystemConfig
    {
        None = 0,
        Normal = 1,
        Plush = 2,
        Split = 3,
        Devore = 4
    }
}
