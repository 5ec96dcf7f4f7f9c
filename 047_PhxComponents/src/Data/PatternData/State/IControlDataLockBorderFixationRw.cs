namespace Phx.Components.Data.PatternData.State;

using System.Runtime.InteropServices;
using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Lock selvedge setting and restart yarn - read write
/// </summary>
[Guid("6A0CE4B2-6F00-4B77-9214-48302148CF05")]
public interface IControlDataLockBorderFixationRw : IControlDataBaseRw
{
  /// <summary>
  /// Gets the lock state
  /// </summary>
  [CanBeNull]
  [Obsolete("Use lock")]
  bool? IsLocked { get; }

  /// <summary>
  /// Sets the lock state
  /// </summary>
  /// <param name="isLocked">New lock state</param>
  [Obsolete("Use lock")]
  void SetLocked(bool isLocked);

  /// <summary>
  /// Gets the lock border fixation instruction.
  /// </summary>
  LockBorderFixationKind? Lock { get; }

  /// <summary>
  /// Sets the lock border fixation instruction
  /// </summary>
  /// <param name="kind">Lock border fixation kind</param>
  void SetLock(LockBorderFixationKind kind);
}
