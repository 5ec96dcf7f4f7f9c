/*
 * Models a yarn carrier entry tied to a plating color through PlatingColorKey, with eight settable
 * Yc color key slots. Each slot is also exposed as a read-only color and Ypi key pair. Weft yarn
 * flags and the presser foot type can only be read here.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using System;
using System.Collections.Generic;

namespace Phx.Components.Data.PatternData.Tables;

public interface ITableItemRefPlatingYarnCarrier : ITableItemRefBase {
  public event EventHandler<EventArgs<TableItemRefPlatingYarnCarrierProperties>>? TableItemChanged;

  ITableItemRefPlatingYarnCarrier PhxClone();

  int NumberOfColors { get; }

  Key16 PlatingColorKey { get; set; }

  DataColor ItemColor { get; set; }

  string Description { get; set; }

  Key16 YcColor1Key { get; set; }
  (Key16, Key16) ColorAndYpi1Key { get; }
  Key16 YcColor2Key { get; set; }
  (Key16, Key16) ColorAndYpi2Key { get; }
  Key16 YcColor3Key { get; set; }
  (Key16, Key16) ColorAndYpi3Key { get; }
  Key16 YcColor4Key { get; set; }
  (Key16, Key16) ColorAndYpi4Key { get; }
  Key16 YcColor5Key { get; set; }
  (Key16, Key16) ColorAndYpi5Key { get; }
  Key16 YcColor6Key { get; set; }
  (Key16, Key16) ColorAndYpi6Key { get; }
  Key16 YcColor7Key { get; set; }
  (Key16, Key16) ColorAndYpi7Key { get; }
  Key16 YcColor8Key { get; set; }
  (Key16, Key16) ColorAndYpi8Key { get; }

  /// <summary>
  /// A List of all Colors, that are not zero
  /// </summary>
  IEnumerable<Key16> NonZeroYcColorKeys { get; }

  IEnumerable<Key16> YcColorKeys { get; }

  IEnumerable<(Key16, Key16)> ColorAndYpiKeys { get; }

  /// <summary>
  /// Index getter and setter for the Yc color slots, alongside the numbered YcColorNKey properties.
  /// </summary>
  Key16 GetYcColorKey(int index);

  void SetYcColorKey(int index, Key16 value);

  /// <summary>
  /// Nullable and read-only here, while ITableItemRefPlatingColor declares the same property with a
  /// setter.
  /// </summary>
  PresserFootTypeKind? PresserFootType { get; }

  /// <summary>
  /// A separate per-index design color with its own getter and setter, whose name limits it to the
  /// Yc calculation.
  /// </summary>
  Key16 GetDesignColorForYcCalculationOnly(int index);

  void SetDesignColorForYcCalculationOnly(int index, Key16 reAssignKey);

  (Key16 color, Key16 ypi) GetColorAndYpiKey(int index);
  /// <summary>
  /// Weft yarn flags have getters only in this contract, whereas ITableItemRefPlatingColor declares
  /// them settable.
  /// </summary>
  WeftYarnFlags WeftYarnFlags1 { get; }

  WeftYarnFlags WeftYarnFlags2 { get; }

  WeftYarnFlags WeftYarnFlags3 { get; }

  WeftYarnFlags WeftYarnFlags4 { get; }

  WeftYarnFlags WeftYarnFlags5 { get; }

  WeftYarnFlags WeftYarnFlags6 { get; }

  WeftYarnFlags WeftYarnFlags7 { get; }

  WeftYarnFlags WeftYarnFlags8 { get; }

  WeftYarnFlags GetWeftYarnFlags(int index);

  (Key16, WeftYarnFlags) GetColorAndWeftYarnFlags(int index);

  IEnumerable<(Key16, WeftYarnFlags)> GetColorAndWeftYarnFlags();
}
