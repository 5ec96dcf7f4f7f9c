namespace Phx.Components.Business
{
    /// <summary>
    /// What dropping a yarn carrier on another slot does: move it there, or swap the two.
    /// </summary>
    public enum SlotEditType
    {
        Move,

        Swap,
    }
}
