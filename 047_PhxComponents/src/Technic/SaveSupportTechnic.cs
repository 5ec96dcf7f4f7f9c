namespace Phx.Components.Technic
{
    /// <summary>
    /// Written here (declared nowhere): the span type codes of the technic save support that
    /// <see cref="SpanType"/> names. Only the reserved codes it uses; each number is the one its
    /// name gives.
    /// </summary>
    internal static class SaveSupportTechnic
    {
        internal enum SpanType
        {
            reserved_0_for_nothing = 0,
            reserved_1_for_set_new_colors = 1,
            reserved_2_for_color_escape = 2,
            reserved_4_for_technic_describe = 4,
            reserved_newKnotKnittingInSameRow_32 = 32,
        }
    }
}
