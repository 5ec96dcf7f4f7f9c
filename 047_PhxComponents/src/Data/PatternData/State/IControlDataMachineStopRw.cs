namespace Phx.Components.Data.PatternData.State;

using System.Runtime.InteropServices;
using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// Stop the knitting machine - read write
/// </summary>
[Guid("730CE99A-D668-439E-BE1B-B6EF47DD7987")]
public interface IControlDataMachineStopRw : IControlDataBaseRw
{
  /// <summary>
  /// Gets the machine knitting stop time
  /// </summary>
  [CanBeNull]
  byte? McStopDeziSec { get; }

  /// <summary>
  /// Sets the machine stop time
  /// </summary>
  /// <param name="value">Machine stop time in deziseconds</param>
  void SetMcStopDeziSec(byte value);
}
