/*
 * Byte-backed kinds of template; unspecific is zero, so it is the default value.
 */
namespace Phx.Components.Data
{
    internal enum McTemplateType : byte
    {
        unspecific,

        type_a,

        type_r,

        type_s,

        type_t,

        type_b
    }
}
