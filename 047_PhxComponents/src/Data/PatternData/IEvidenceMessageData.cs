using System.Collections.Generic;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;

namespace Phx.Components.Data.PatternData;

/// <summary>
/// Describes a message
/// </summary>
public interface IEvidenceMessageData
{
    /// <summary>
    /// The members below are read-only, so a message is filled through IEvidenceMessageDataCreator.
    /// </summary>
    EvidenceMessageKind ShortSign { get; }
    int MessageCode { get; }
    bool IsError { get; }

    IStateDataBase StateData { get; }

    /// <summary>
    /// Marked Pure, so callers may discard or repeat the call without side effects, and it never
    /// returns null.
    /// </summary>
    [Pure]
    [NotNull]
    string GetParametersForUri();

    /// <summary>
    /// Never null, so callers need no null check before displaying it.
    /// </summary>
    [NotNull]
    string TranslatedMessage { get; }

    /// <summary>
    /// Each back-reference container below is declared NotNull, so an empty container stands for no
    /// references of that kind.
    /// </summary>
    [NotNull]
    IEvidenceMessageDataBackReferenceStateSelections BackReferenceStateSelections { get; }

    [NotNull]
    IEvidenceMessageDataBackReferenceTable BackReferenceTable { get; }

    [NotNull]
    IEvidenceMessageDataBackReferenceRectangles BackReferenceRectangles { get; }

    [NotNull]
    IEvidenceMessageDataBackReferencePins BackReferencePins { get; }

    /// <summary>
    /// clones <see langword="this"/> but removes all not yet used backreferences. 
    /// </summary>
    IEvidenceMessageData CloneAndClearBackReferences();

}

/// <summary>
/// the type of references to pin positions / offsets
/// </summary>
public interface IEvidenceMessageDataBackReferencePins
{
    /// <summary>
    /// references to pin positions
    /// <para>
    /// ValueTuple:
    /// <para>
    /// uint : x-value or pin-no
    /// </para>
    /// <para>
    /// uint : y-value or NaN
    /// </para>
    /// <para>
    /// optional <see cref="ControlDataKind"/>: contextInformation - e.g., backrow
    /// </para>
    /// </para>
    /// </summary>
    [NotNull]
    IList<(uint? x, uint y, ControlDataKind? Kind)> PinPositions { get; }

    /// <summary>
    /// references to pin offsets
    /// <para>
    /// ValueTuple:
    /// <para>
    /// uint : x-value or pin-no
    /// </para>
    /// <para>
    /// uint : y-value or NaN
    /// </para>
    /// <para>
    /// optional <see cref="ControlDataKind"/>: contextInformation - e.g., backrow
    /// </para>
    /// </para>
    /// </summary>
    [NotNull]
    IList<(int? x, int y, ControlDataKind? Kind)> PinOffsets { get; }
}

/// <summary>
/// the type of references to rectangles
/// </summary>
public interface IEvidenceMessageDataBackReferenceRectangles
{
    /// <summary>
    /// references to rectangles
    /// </summary>
    [NotNull]
    IList<BackReferenceRectangle> Rectangles { get; }
}

/// <summary>
/// the type of backreferences to any state
/// </summary>
public interface IEvidenceMessageDataBackReferenceStateSelections
{
    /// <summary>
    /// references to states
    /// <para>
    /// - <see cref="BackReferenceTable"/> for tables
    /// </para>
    /// </summary>
    /// <remarks>
    /// {Root Xpath}/{Xpath}/{?:[@Property='{GetPropertyString}']}{['Keys'=2D_1..n1]|['Pins'=2D_1..n2]|['Needles'=2D_1..n3]}{['Characters'=return Tuple123_1..n4]|['WideArea'=return Tuple123_1..n5]}
    /// </remarks>
    [NotNull]
    IList<string> SelectionQueries { get; }
}

/// <summary>
/// the type of backreference to a local table
/// </summary>
public interface IEvidenceMessageDataBackReferenceTable
{
    /// <summary>
    /// Keys are only meaningful together with TableKind; the pair identifies entries in one local
    /// table.
    /// </summary>
    TableKind TableKind { get; set; }

    /// <summary>
    /// Declared NotNull, so an empty array is used when no keys are referenced.
    /// </summary>
    [NotNull]
    Key16[] Keys { get; set; }
}
