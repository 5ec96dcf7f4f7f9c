namespace Phx.Components.Data.PatternData.State;

using System.Collections.Generic;
using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Collection clamp
/// </summary>
public interface IControlDataCollectionClamp : IControlDataBase
{
  /// <summary>
  /// Gets an object which can be changed (writable)
  /// </summary>
  /// <returns>Read/write copy of control data</returns>
  IControlDataCollectionClampRw GetWriteable();

  /// <summary>
  /// Gets instruction list
  /// </summary>
  [NotNull]
  IReadOnlyList<CollectionClampItem> Items { get; }

  /// <summary>
  /// Checks if the given <paramref name="instruction"/> is set.
  /// </summary>
  /// <param name="instruction">Instruction to check</param>
  /// <returns>True if set</returns>
  bool IsInstruction(CollectionClampInstruction instruction);
}
