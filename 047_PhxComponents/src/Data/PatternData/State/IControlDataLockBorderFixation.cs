namespace Phx.Components.Data.PatternData.State;

using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Lock selvedge setting and restart yarn
/// </summary>
public interface IControlDataLockBorderFixation : IControlDataBase
{
  /// <summary>
  /// Gets the lock state
  /// </summary>
  [CanBeNull]
  [Obsolete("Use lock")]
  bool? IsLocked { get; }

  /// <summary>
  /// Gets the lock border fixation instruction.
  /// </summary>
  LockBorderFixationKind? Lock { get; }

  /// <summary>
  /// Gets an object which can be changed (writable)
  /// </summary>
  /// <returns>Read/write copy of control data</returns>
  IControlDataLockBorderFixationRw GetWriteable();
}
