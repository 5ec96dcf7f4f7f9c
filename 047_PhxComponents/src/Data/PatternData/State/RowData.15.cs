namespace Phx.Components.Data.PatternData.State
{
    using System.Collections.Generic;

    /// <summary>
    /// The static tables of a row, declared in RowData.cs.
    /// </summary>
    internal partial class RowData
    {
        static RowData()
        {
            // The kinds that ResetNeedleDataAt/ResetNeedleData reset even while the row still uses
            // the default: the needle actions (their reset value is NeedleActionId.Not, not 0) and
            // the colour indices (adapted to the default colours in jcp projects), front and rear.
            ExplicitResetNeedleDataKinds = new[]
            {
                NeedleDataKind.NeedleActionFront,
                NeedleDataKind.NeedleActionRear,
                NeedleDataKind.ColorIndexFront,
                NeedleDataKind.ColorIndexRear
            };

            // Filled on first use by the tag lookup of the short-tag row format.
            controlDataTagNames = new Dictionary<ControlDataKind, string>();
            tagNamesOfControlData = new Dictionary<string, ControlDataKind>();

            // No file holds the symbol ids that schema 6.3 renumbered: ids keep their value.
            oldNewSymbolIdsFor6_3 = new Dictionary<ushort, ushort>();
        }
    }
}
