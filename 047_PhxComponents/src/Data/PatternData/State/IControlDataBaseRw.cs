namespace Phx.Components.Data.PatternData.State;

using Data.PatternData;

/// <summary>
/// Base interface for column or row control data value - writable
/// </summary>
public interface IControlDataBaseRw : IDataContract, IPhxCloneable<IControlDataBaseRw>
{
  /// <summary>
  /// Gets the kind
  /// </summary>
  ControlDataKind Kind { get; }

  /// <summary>
  /// Gets or sets a value indicating whether row / column is "value is automatically determined by cellular"
  /// </summary>
  bool IsAuto { get; set; }

  /// <summary>
  /// Gets or sets a value indicating whether row / column is empty / transparent instruction
  /// </summary>
  bool IsTransparent { get; set; }

  /// <summary>
  /// Checks whether settings are identical to the <paramref name="other"/>
  /// </summary>
  /// <param name="other">Other base control data</param>
  /// /// <returns>True if kind and all other settings are identical to the <paramref name="other"/></returns>
  bool IsEqual(IControlDataBase other);

  /// <summary>
  /// Checks whether settings are identical to the <paramref name="other"/>
  /// </summary>
  /// <param name="other">Other base control data</param>
  /// /// <returns>True if kind and all other settings are identical to the <paramref name="other"/></returns>
  bool IsEqual(IControlDataBaseRw other);

  /// <summary>
  /// Parse a key
  /// </summary>
  /// <param name="text">Text to parse</param>
  /// <returns>Parsed key</returns>
  bool Parse(string text);

  /// <summary>
  /// Gets an object which can not be changed (read only)
  /// </summary>
  /// <returns>Read only copy of control data</returns>
  IControlDataBase AsControlDataBase();
}
