using JetBrains.Annotations;
using Phx.Components.Data.PatternData.State;

namespace Phx.Components.Data;

/// <summary>
///     Provides information about the sequence of movements for one knitting cycle done by the Jacquard go work on a
///     tandem machine
/// </summary>
public interface IJacquardSystemWorkflow
{
    /// <summary>
    ///     Gets the Identifier
    /// </summary>
    ushort Id
    {
        // Has the same ushort type as the id that IJacquardSystemWorkflows.GetWorkflow takes.
        get;
    }

    /// <summary>
    ///     Gets the Name
    /// </summary>
    [NotNull]
    string Name
    {
        get;
    }

    /// <summary>
    ///     Gets the count of carriers present on a tandem machine
    /// </summary>
    ushort YarnCarriersByColor
    {
        get;
    }

    /// <summary>
    ///     Gets the count of systems used on the machine
    /// </summary>
    ushort SystemCount
    {
        get;
    }

    /// <summary>
    ///     Gets the count of different jacquard colors supported
    /// </summary>
    ushort JacquardColors
    {
        get;
    }

    /// <summary>
    ///     Gets a value indicating whether all colored carriers should be placed on the same side of the jacquard device
    /// </summary>
    bool IsAllYcAtOneSide
    {
        get;
    }

    /// <summary>
    ///     Gets the vertical height of one full cycle in rows
    /// </summary>
    ushort CycleHeightInKnitRows
    {
        // Counted in knitting rows, not pattern rows.
        get;
    }

    /// <summary>
    ///     Gets the base positions for all other colors to be placed for the left hand side of the jacquard
    /// </summary>
    [NotNull]
    (ushort BrCarriageIndex, ushort BasePosition)[] BasePositionsLeft
    {
        // Each tuple holds Right first and Left second. Keep that order when filling or reading
        // the array, or the two positions swap.
        get;
    }

    /// <summary>
    ///     Gets the base positions for all other colors to be placed for the right hand side of the jacquard
    /// </summary>
    [NotNull]
    (ushort BrCarriageIndex, ushort BasePosition)[] BasePositionsRight
    {
        // Uses the same (Right, Left) order as BasePositionsLeft.
        get;
    }

    /// <summary>
    ///     Gets the positions of syringes in correspondence with the pattern & knitting row, it uses 1 based count for both due
    ///     to special hardware operation needed : the initial start to move each pair to the position (0/x) or (x;0) so each
    ///     carrier is existing & the first actual knit row count is (1), that means array based you have to use (AccRow-1)
    /// </summary>
    [NotNull]
    public (CarriageDirectionForJacquardRow carriageDirection, ushort ingSystemIndex, ushort basePosition)[] Workflow
    {
        // Rows are 1-based because of the initial hardware positioning pass, so knitting row n is
        // at index n - 1. Row 1 reads Workflow[0], and row 0 has no entry. The tuple fields here
        // are cased differently from the GetInfoForPatternAndKnittingRow result, so match them by
        // position.
        get;
    }

    /// <summary>
    ///     Gets the necessary Carriage, Left & Right Syringe positions for a given pattern - and knitting row
    /// </summary>
    /// <returns> A value tuple containing information </returns>
    [NotNull]
    public (CarriageDirectionForJacquardRow carriageDirection, ushort ingSystemIndex, ushort basePosition)
        GetInfoForPatternAndKnittingRow(int patternRow, int KnittingRow);
}
