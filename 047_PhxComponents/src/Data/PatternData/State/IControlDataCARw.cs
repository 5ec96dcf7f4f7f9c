namespace Phx.Components.Data.PatternData.State;

using System.Runtime.InteropServices;
using Data;
using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Set "Center 32" pattern data for row "CA" - read write
/// </summary>
[Guid("4B335CA0-F14E-4621-84F1-292945746823")]
public interface IControlDataCARw : IControlDataBaseRw
{
  /// <summary>
  /// Gets the key
  /// </summary>
  [CanBeNull]
  Key16? Key { get; }

  /// <summary>
  /// Sets the key
  /// </summary>
  /// <param name="newKey">Key</param>
  void SetKey(Key16 newKey);

  /// <summary>
  /// Gets or sets a value indicating whether this row is the start of a CA block, i.e. the pattern shall only be switched on the first run through a CA block.
  /// </summary>
  bool IsStart { get; set; }
}
