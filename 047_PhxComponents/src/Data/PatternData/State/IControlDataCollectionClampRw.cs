namespace Phx.Components.Data.PatternData.State;

using System.Collections.Generic;
using System.Runtime.InteropServices;
using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Collection clamp - read write
/// </summary>
[Guid("E98E6A57-1467-4778-8037-D07A5AF5779A")]
public interface IControlDataCollectionClampRw : IControlDataBaseRw
{
  /// <summary>
  /// Gets instruction list
  /// </summary>
  [NotNull]
  public IReadOnlyList<CollectionClampItem> Items { get; }

  /// <summary>
  /// Sets instructions
  /// </summary>
  void SetItems([NotNull] IReadOnlyList<CollectionClampItem> value);

  /// <summary>
  /// Sets instructions
  /// </summary>
  void SetItems([NotNull] CollectionClampItem[] value);

  /// <summary>
  /// Adds an instruction
  /// </summary>
  void Add(CollectionClampItem value);

  /// <summary>
  /// Checks if the given <paramref name="instruction"/> is set.
  /// </summary>
  /// <param name="instruction">Instruction to check</param>
  /// <returns>True if set</returns>
  public bool IsInstruction(CollectionClampInstruction instruction);

  /// <summary>
  /// Removes the given <paramref name="instruction"/>
  /// </summary>
  /// <param name="instruction">Instruction to remove</param>
  /// <returns>True if the instruction was in the list</returns>
  bool Remove(CollectionClampInstruction instruction);
}
