namespace Phx.Components.Data.PatternData.State;

using Data.PatternData;
using JetBrains.Annotations;


/// <summary>
/// Knitting out
/// </summary>
public interface IControlDataKnittingOut : IControlDataBase
{
  /// <summary>
  /// Gets a value indicating whether v-bed knitting out starts with triple step and needle out
  /// </summary>
  [CanBeNull]
  bool? IsKnittingOut { get; }

  /// <summary>
  /// Gets an object which can be changed (writable)
  /// </summary>
  /// <returns>Read/write copy of control data</returns>
  IControlDataKnittingOutRw GetWriteable();
}
