namespace Phx.Components.Data.PatternData.State;

using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Carriage direction
/// </summary>
// ReSharper disable once InconsistentNaming
public interface IControlDataCarriageDirection : IControlDataBase
{
  /// <summary>
  /// Gets the carriage direction instruction.
  /// </summary>
  [CanBeNull]
  CarriageDirection? CarriageDirectionInstruction { get; }

  /// <summary>
  /// Gets an object which can be changed (writable)
  /// </summary>
  /// <returns>Read/write copy of control data</returns>
  IControlDataCarriageDirectionRw GetWriteable();
}
