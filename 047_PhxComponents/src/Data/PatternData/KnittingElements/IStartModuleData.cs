using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Data.PatternData.KnittingElements;

/// <summary>
/// Start module with extra data for minimized starts.
/// </summary>
public interface IStartModuleData : IModuleData
{
    /// <summary>
    /// Returns ture if start module is created as minimized start based on minimized sequence
    /// If true the following Members are set: MinimizedStartOriginalId , MinimizedStartOriginalRowRangeMarkKeys
    /// </summary>
    bool IsMinimizedStart { get; }

    /// <summary>
    /// If isMinimizedStart = true -> the id of the original start module
    /// If isMinimizedStart = false -> Empty value
    /// </summary>
    Guid MinimizedStartOriginalId { get; }
    
    /// <summary>
    /// If isMinimizedStart = true -> the variant of the original start module
    /// If isMinimizedStart = false -> 0 
    /// </summary>
    long MinimizedStartOriginalVariant { get; }

    /// <summary>
    /// If isMinimizedStart = true -> the keys of the rowRangeMarks of the orignal module that are used 
    /// If isMinimizedStart = false -> Empty list 
    /// </summary>
    [NotNull]
    Key16[] MinimizedStartOriginalRowRangeMarkKeys { get; }

    /// <summary>
    /// Sets the id, variant and row range mark keys of the original module; the keys must not be
    /// null.
    /// </summary>
    void SetMinimizedStartOriginalInformation(Guid msId , long msVariant, [NotNull] Key16[] msRowRangeMarkKeys);
}
