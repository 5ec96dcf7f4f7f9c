/*
 * Fournisseur kinds per side, with None as zero and default.
 */
namespace Sns
{
    public enum FournisseurType
    {
        None = 0,
        Friction = 1,
        Storage = 2
    }
}
