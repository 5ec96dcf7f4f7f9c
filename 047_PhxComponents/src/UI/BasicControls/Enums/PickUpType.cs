namespace Phx.Components.UI.BasicControls.Enums
{
    /// <summary>
    /// Names what a pick-up action takes over from the design, one category per member.
    /// </summary>
    public enum PickUpType
    {
        KnittingElement,
        Color,
        Shape,
        Visible,
        Jacquard,
    }
}
