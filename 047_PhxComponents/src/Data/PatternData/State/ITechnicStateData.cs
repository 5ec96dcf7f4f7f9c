/*
 * Declares the technic state of a single pattern. It holds status flags, the used start key and
 * yarn carriers, the initial width limits, row exchange, temporary and compact copies, and loading
 * and unloading of content on demand. It also takes on the data-contract, used-information and
 * row-filter roles.
 */
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.Data.PatternData.State;

public interface ITechnicStateData :
    ISinglePatternStateDataBase,
    IDataContract,
    IUsedInformationPresenter,
    IFilter<IRowData>
{
    bool IsCompleteAndValid { get; set; }
    bool IsError { get; set; }
    KeKey16 UsedStartKey { get; set; }
    bool IsModifiedByUser { get; set; }
    bool IsOutOfDate { get; set; }
    ushort InitialPatternMinWidth { get; set; }
    ushort InitialPatternMaxWidth { get; set; }

    [NotNull]
    Key16[] UsedYarnCarriers { get; set; }

    void ExchangeRows(int firstRowIndex, int secondRowIndex);

    int WidthReducedCombHook { get; set; }

    int FirstNeedle { get; set; }

    long StrokeGenKnittingTime { get; set; }

    ITechnicStateData CreateTemporaryCopy();

    IEvidenceMessageData[] EvidenceMessagesOfExpandedState { get; set; }

    bool IsContentLoaded { get; set; }
    void LoadContent();
    void UnloadContent();

    /// <summary>
    /// The compact copy is declared non-null, and UnloadCompactCopyOfPatternRows is its declared
    /// counterpart.
    /// </summary>
    [NotNull]
    ITechnicStateData CreateCompactCopyOfPatternRows();
    void UnloadCompactCopyOfPatternRows();
}
