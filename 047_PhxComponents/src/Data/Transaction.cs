namespace Phx.Components.Data;

/// <summary>
/// Options of a <see cref="TransactionUnit"/> (written from its callers, the layer switcher's finishing
/// layer and pending form anchor changes).
/// </summary>
public static class Transaction
{
    /// <summary>
    /// The unit records its work as a transaction of its own, which undo and redo replay (the
    /// unit's withTransaction argument).
    /// </summary>
    public const bool RedoEnabled = true;
}
