namespace Phx.Components.Data.PatternData.State;

using Data.PatternData;

/// <summary>
/// Base interface for column or row control data value
/// </summary>
public interface IControlDataBase : IDataContract, IPhxCloneable<IControlDataBase>
{
  /// <summary>
  /// Gets the kind
  /// </summary>
  ControlDataKind Kind { get; }

  /// <summary>
  /// Gets a value indicating whether row / column is "value is automatically determined by cellular"
  /// </summary>
  bool IsAuto { get; }

  /// <summary>
  /// Gets a value indicating whether row / column is empty / transparent instruction
  /// </summary>
  bool IsTransparent { get; }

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
  /// Gets an object which can be changed (writable)
  /// </summary>
  /// <returns>Read/write copy of control data</returns>
  IControlDataBaseRw GetWriteable();
}
