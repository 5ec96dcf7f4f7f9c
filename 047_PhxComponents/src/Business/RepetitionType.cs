namespace Phx.Components.Business
{
    /// <summary>
    /// How a pattern element repeats: not at all (Invalid), simply, simply as an Aran, or as a
    /// complex Aran.
    /// </summary>
    public enum RepetitionType
    {
        Invalid,

        Simply,

        SimplyAran,

        ComplexAran,
    }
}
