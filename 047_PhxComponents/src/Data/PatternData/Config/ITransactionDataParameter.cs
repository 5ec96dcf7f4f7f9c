namespace Phx.Components.Data.PatternData.Config
{
    /// <summary>
    /// Positions of the values that <see cref="ConfigurationData"/> records in the parameters of an
    /// undo step, in the order it adds them: the property, the value it held before the change
    /// (null when it was added), the value it holds after the change (null when it was removed) and
    /// the kind of change.
    /// </summary>
    internal enum ITransactionDataParameter
    {
        Key,
        CurrentValue,
        UndoValue,
        ChangeKind,
    }
}
