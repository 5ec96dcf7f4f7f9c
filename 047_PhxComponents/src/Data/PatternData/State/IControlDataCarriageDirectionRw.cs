namespace Phx.Components.Data.PatternData.State;

using System.Runtime.InteropServices;
using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Carriage direction - read write
/// </summary>
[Guid("8B7CD972-A965-4238-911F-9D0E3A7FA2DA")]
// ReSharper disable once InconsistentNaming
public interface IControlDataCarriageDirectionRw : IControlDataBaseRw
{
  /// <summary>
  /// Gets the carriage direction instruction.
  /// </summary>
  [CanBeNull]
  CarriageDirection? CarriageDirectionInstruction { get; }

  /// <summary>
  /// Sets the carriage direction instruction
  /// </summary>
  /// <param name="value">Carriage direction</param>
  void SetCarriageDirectionInstruction(CarriageDirection value);
}
