/*
 * Holds a plating color item with eight numbered slots, each with a color key, weft yarn flags and
 * a Ypi key. Slots can be read through the numbered properties, through index-based getters, or as
 * sequences of keys or tuples. Changes are announced by TableItemChanged, which carries a
 * TableItemRefPlatingColorProperties value.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.State;
using System;
using System.Collections.Generic;

namespace Phx.Components.Data.PatternData.Tables;

public interface ITableItemRefPlatingColor : ITableItemRefBase {
  public event EventHandler<EventArgs<TableItemRefPlatingColorProperties>>? TableItemChanged;

  ITableItemRefPlatingColor PhxClone();

  bool IsAutomaticPlatingColor { get; set; }

  string Description { get; set; }

  int NumberOfColors { get; }

  Key16 Color1Key { get; set; }
  Key16 Color2Key { get; set; }
  Key16 Color3Key { get; set; }
  Key16 Color4Key { get; set; }
  Key16 Color5Key { get; set; }
  Key16 Color6Key { get; set; }
  Key16 Color7Key { get; set; }
  Key16 Color8Key { get; set; }

  bool IsIkatPlating { get; set; }

  PresserFootTypeKind? PresserFootType { get; set; }


  IEnumerable<Key16> ColorKeys { get; }

  /// <summary>
  /// Index-based counterpart to the numbered ColorNKey properties. Unlike the Ypi keys and weft
  /// yarn flags, color keys also have an index setter.
  /// </summary>
  Key16 GetColorKey(int index);

  void SetColorKey(int index, Key16 colorKey);

  /// <summary>
  /// Weft yarn flags can be set through the numbered properties but only read by index, since no
  /// index setter is declared for them.
  /// </summary>
  WeftYarnFlags WeftYarnFlags1 { get; set; }

  WeftYarnFlags WeftYarnFlags2 { get; set; }

  WeftYarnFlags WeftYarnFlags3 { get; set; }

  WeftYarnFlags WeftYarnFlags4 { get; set; }

  WeftYarnFlags WeftYarnFlags5 { get; set; }

  WeftYarnFlags WeftYarnFlags6 { get; set; }

  WeftYarnFlags WeftYarnFlags7 { get; set; }

  WeftYarnFlags WeftYarnFlags8 { get; set; }

  WeftYarnFlags GetWeftYarnFlags(int index);

  (Key16 colorKey, WeftYarnFlags plattingDepth) GetColorAndWeftYarnFlags(int index);

  IEnumerable<(Key16 colorKey, WeftYarnFlags plattingDepth)> GetColorAndWeftYarnFlags();

  /////////////////////////////////////////////////YPI///////////////////////////////
  Key16 Ypi1Key { get; set; }
  Key16 Ypi2Key { get; set; }
  Key16 Ypi3Key { get; set; }
  Key16 Ypi4Key { get; set; }
  Key16 Ypi5Key { get; set; }
  Key16 Ypi6Key { get; set; }
  Key16 Ypi7Key { get; set; }
  Key16 Ypi8Key { get; set; }

  IEnumerable<Key16> YpiKeys { get; }

  Key16 GetYpiKey(int index);

  (Key16 colorKey, Key16 Key16) GetColorAndYpiKey(int index);

  IEnumerable<(Key16 colorKey, Key16 Key16)> GetColorAndYpiKeys();

  /// <summary>
  /// Reset works on a single slot chosen by index.
  /// </summary>
  void Reset(int index);
}
