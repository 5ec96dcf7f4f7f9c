namespace Phx.Components.Data.PatternData.State;

using System.Runtime.InteropServices;
using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Check area offset setting - read write
/// </summary>
[Guid("D0911735-FFD8-492F-ADCD-0A3DB397CAE6")]
public interface IControlDataCheckAreaYcOffsetRw : IControlDataBaseRw
{
  /// <summary>
  /// Gets the list of given check area Yc offsets
  /// </summary>
  [CanBeNull]
  IReadOnlyCollection<CheckAreaYcOffsetData>? Values { get; }

  /// <summary>
  /// Adds a new <paramref name="checkAreaYcOffsetData"/>
  /// </summary>
  /// <param name="checkAreaYcOffsetData">Check area offset data to add</param>
  void Add(CheckAreaYcOffsetData checkAreaYcOffsetData);

  /// <summary>
  /// Removes a <paramref name="checkAreaYcOffsetData"/>
  /// </summary>
  /// <param name="checkAreaYcOffsetData">Check area offset data to remove</param>
  /// <returns>True if the Yc-Offset was removed, otherwise it has no entry for the given check area.</returns>
  bool Remove(CheckAreaYcOffsetData checkAreaYcOffsetData);
}
