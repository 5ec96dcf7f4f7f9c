using System;
using System.Linq;

namespace Phx.Components.Data.PatternData.State
{
  /// <summary>
  /// Implements converters for the <see cref="NeedleActionId"/>s and <see cref="SymbolId"/>s
  /// </summary>
  public static partial class NeedleDataConverter
  {
    static readonly SymbolDefinition[] symbolIdConverterArray = new SymbolDefinition[65536];
    static readonly SymbolId defaultId;

    static NeedleDataConverter()
    {
      Init();

      // Must run after Init so that entry 0 (both actions 0) is already filled. This is the symbol
      // for that pair.
      defaultId = symbolIdConverterArray[(int)0].AuxiliaryId;
    }

    /// <summary>
    /// Fills the table for every pair of needle actions. The symbol and the description carry the
    /// names of the two actions: one action alone is "StitchFront" / "StitchRear", the same action
    /// on both beds "StitchFrontAndRear", two actions "StitchFrontTuckRear" or
    /// "StitchRearTuckFront"; the description is "StitchTuck". "Not" is no action on that bed. A
    /// pair without such a symbol (or with an undefined action) gets Undefined, without such a
    /// description Invalid.
    /// </summary>
    static void Init()
    {
      var actions = (NeedleActionId[])Enum.GetValues(typeof(NeedleActionId));
      foreach (NeedleActionId front in actions)
      {
        foreach (NeedleActionId rear in actions)
        {
          string f = front.ToString();
          string r = rear.ToString();
          bool frontEmpty = front == NeedleActionId.Not;
          bool rearEmpty = rear == NeedleActionId.Not;
          string[] names = (frontEmpty && rearEmpty) || front == NeedleActionId.Undefined || rear == NeedleActionId.Undefined ? new string[0]
            : rearEmpty ? new[] { f + "Front" }
            : frontEmpty ? new[] { r + "Rear" }
            : front == rear ? new[] { f + "FrontAndRear", f }
            : new[] { f + "Front" + r + "Rear", r + "Rear" + f + "Front" };

          SymbolId symbolId = SymbolId.Undefined;
          foreach (string name in names)
          {
            if (Enum.TryParse(name, out symbolId) && Enum.IsDefined(typeof(SymbolId), symbolId))
            {
              break;
            }
            symbolId = SymbolId.Undefined;
          }

          if (!Enum.TryParse(f + r, out AlternateNeedleActionDescriptionId descriptionId)
              || !Enum.IsDefined(typeof(AlternateNeedleActionDescriptionId), descriptionId))
          {
            descriptionId = AlternateNeedleActionDescriptionId.Invalid;
          }

          ushort index = (ushort)(((byte)front << 8) | (byte)rear);
          symbolIdConverterArray[index] = new SymbolDefinition { AuxiliaryId = symbolId, DescriptionId = descriptionId };
        }
      }
    }

    /// <summary>
    /// Creates a <see cref="AlternateNeedleActionDescriptionId"/> from the given values.
    /// </summary>
    /// <param name="front">Front Needle Bar Action</param>
    /// <param name="back">Back Needle Bar Action</param>
    /// <returns></returns>
    public static AlternateNeedleActionDescriptionId CreateAlternateNeedleActionDescriptionId(NeedleActionId front, NeedleActionId back)
    {
      return CreateAlternateNeedleActionId(front, back).DescriptionId;
    }

    /// <summary>
    /// Creates a <see cref="SymbolDefinition"/> from the given values.
    /// </summary>
    /// <param name="front">Front needle bar action</param>
    /// <param name="rear">Back needle bar action</param>
    /// <returns>Symbol definition</returns>
    public static SymbolDefinition CreateAlternateNeedleActionId(NeedleActionId front, NeedleActionId rear)
    {
      // Packs front into the high byte and rear into the low byte; each byte cast keeps only the
      // low 8 bits. Example: front 3, rear 5 gives 0x0305 = 773.
      ushort needleActionIds = (ushort)(((byte)(front) << 8) | (byte)rear);
      return symbolIdConverterArray[needleActionIds];
    }

    /// <summary>
    /// Creates a <see cref="SymbolId"/> from the given values.
    /// </summary>
    /// <param name="front">Front needle bar action</param>
    /// <param name="back">Back needle bar action</param>
    /// <returns>Symbol id</returns>
    public static SymbolId CreateSymbolId(NeedleActionId front, NeedleActionId back)
    {
      return CreateAlternateNeedleActionId(front, back).AuxiliaryId;
    }

    /// <summary>
    /// Double definition struct
    /// </summary>
    public struct SymbolDefinition
    {
      /// <summary>
      /// Centered sequence Id
      /// </summary>
      public SymbolId AuxiliaryId;

      /// <summary>
      /// Description Id
      /// </summary>
      public AlternateNeedleActionDescriptionId DescriptionId;
    }

    /// <summary>
    /// Cache
    /// </summary>
    public static SymbolDefinition[] Cache
    {
      get
      {
        // Hands out the live table, so writes by callers change every later conversion.
        return symbolIdConverterArray;
      }
    }

    /// <summary>
    /// Returns the NeedleActionIds for the corresponding symbol Id.
    /// </summary>
    /// <param name="symbolId">Symbol Id</param>
    /// <param name="front">Front needle bar action</param>
    /// <param name="back">Back needle bar action</param>
    public static void GetNeedleActionIds(SymbolId symbolId, out NeedleActionId front, out NeedleActionId back)
    {
      int index = -1;
      int frontId;
      int backId;

      // Linear scan over the whole table. If several entries share this symbol, the lowest index,
      // and so the lowest front/rear pair, wins.
      for (int i = 0; i < symbolIdConverterArray.Length; i++)
      {
        if (symbolIdConverterArray[i].AuxiliaryId == symbolId)
        {
          index = i;
          break;
        }
      }
      // An unknown symbol yields 0 for both actions rather than throwing.
      if (index == -1)
      {
        front = 0;
        back = 0;
        return;
      }

      // Reverses the packing in CreateAlternateNeedleActionId. Example: index 773 gives front 3,
      // back 5.
      frontId = (index >> 8) & 0x00FF;
      backId = index & 0x00FF;

      front = (NeedleActionId)(byte)frontId;
      back = (NeedleActionId)(byte)backId;
    }
  }
}
