/*
 * Result of a module comparison: state differences plus metadata and overall change flags.
 */
namespace Phx.Components.Data.PatternData;

public interface IModuleCompareResult
{
    IStateCompareResult StateCompareResult { get; }

    bool IsMetaDataChanged { get; }
    bool IsChanged { get; }
}
