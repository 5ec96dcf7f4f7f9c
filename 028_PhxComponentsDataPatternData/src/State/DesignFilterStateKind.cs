namespace Phx.Components.Data.PatternData.State;

/// <summary>
/// The low three bits hold a value from 0 to 4, not flags, so test them by comparison rather than
/// HasFlag.
/// </summary>
[Flags]
[EnumNativeExport]
public enum DesignFilterStateKind : ushort
{
    // einfache Filter.
    All = 0x0000,
    RowL0 = 0x0001,
    RowL1 = 0x0002,
    ColumnL0 = 0x0003,
    ColumnL1 = 0x0004,

    // zusätzlicher Filter für Falten und zuammengeklappt.
    // Der gibt Aufschluß darüber, ob eine Auswahl nur Falten bzw. zusammengeklapte Teile enthält.
    // Er ist ungleich 0, wenn die Auswahl nur Falten (IsFolded) bzw. zusammengeklappte Teile (IsCollapsed) enthält.
    IsFolded = 0x0008,
    IsCollapsed = 0x0010,
    /// <summary>
    /// Masking with this gives non-zero when either flag is set.
    /// </summary>
    IsFoldedAndCollapsedFlag = IsFolded | IsCollapsed,
}
