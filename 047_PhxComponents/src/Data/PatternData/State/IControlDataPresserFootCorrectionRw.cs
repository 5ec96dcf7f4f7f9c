namespace Phx.Components.Data.PatternData.State;

using System.Runtime.InteropServices;
using Data;
using Data.PatternData;
using JetBrains.Annotations;

/// <summary>
/// "Presserfuß-Nachholsetzung" pattern data for row "FN" - read write
/// </summary>
[Guid("1EB4CC1E-ACAD-4FDC-B9BB-665973C93377")]
public interface IControlDataPresserFootCorrectionRw : IControlDataBaseRw
{
  /// <summary>
  /// Gets the key
  /// </summary>
  [CanBeNull]
  Key16? Key { get; }

  /// <summary>
  /// Sets the key
  /// </summary>
  /// <param name="newKey">Key</param>
  public void SetKey(Key16 newKey);
}
