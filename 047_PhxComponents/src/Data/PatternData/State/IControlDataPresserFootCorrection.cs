namespace Phx.Components.Data.PatternData.State;

using Data;
using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// "Presserfuß-Nachholsetzung" pattern data for row "FN"
/// </summary>
public interface IControlDataPresserFootCorrection : IControlDataBase
{
  /// <summary>
  /// Gets the key
  /// </summary>
  [CanBeNull]
  Key16? Key { get; }

  /// <summary>
  /// Gets an object which can be changed (writable)
  /// </summary>
  /// <returns>Read/write copy of control data</returns>
  IControlDataPresserFootCorrectionRw GetWriteable();
}
