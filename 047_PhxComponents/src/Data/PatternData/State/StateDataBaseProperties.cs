/*
 * Names the base state data properties, numbered from zero in declaration order.
 */
namespace Phx.Components.Data.PatternData.State;

public enum StateDataBaseProperties
{
    Watermark = 0,
    StitchDensityNeedles,
    StitchDensityRows,
    IsStitchDensityInInch,
    Id,
    EvidenceMessages,
    MultiFabricPieceCount,
    IsCommentsVisible
}
