namespace Phx.Components.Business
{
    /// <summary>
    /// The turning direction of the lines of a form shape element.
    /// </summary>
    public enum RotationType
    {
        Clockwise,

        CounterClockwise
    }
}
