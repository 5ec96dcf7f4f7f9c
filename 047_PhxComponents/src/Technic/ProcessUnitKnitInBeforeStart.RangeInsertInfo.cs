using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.Technic.Messages;
using static Phx.Components.Technic.Settings;

namespace Phx.Components.Technic;

public partial class ProcessUnitKnitInBeforeStart : ProcessUnitTechnicBase, IProcessUnitKnitInBeforeStart
{
  /// <summary>Falls es sich um einen Lochmusterbereich handelt, wird hier ein Countereinsatz berücksichtigt.</summary>
  /// <param name="rangeSpan">Das ist der Bereich innerhalb des DA-Bereiches.</param>
  /// <param name="shapeSpan">Das ist der DA-Bereich.</param>
  /// <param name="multiPieceNumber">Das ist die Stückzahl des DA-Bereiches.</param>
  /// <param name="insertKind">Das ist die Art der Einfügemarkierung.</param>
  private void ComputeInsertInfoForRange(
    SearchAndRepeatRowInfo srInfo,
    PhxSpan<int> rangeSpan,
    PhxSpan<int> shapeSpan,
    byte multiPieceNumber,
    bool toLeft,
    InsertKind insertKind,
    bool shiftReducedCombHook = false)
  {
    // A range with no width yields no inserts; this also keeps the modulo and division below away
    // from an empty range.
    if (rangeSpan.Count <= 0)
    {
      return;
    }
    // Clamp the range into the shape span so inserts never land outside the DA area; Start must be
    // fixed before Count, because the end check uses the new Start.
    if (rangeSpan.Start < shapeSpan.Start)
    {
      rangeSpan.Count -= shapeSpan.Start - rangeSpan.Start;
      rangeSpan.Start = shapeSpan.Start;
    }
    if (rangeSpan.Start + rangeSpan.Count > shapeSpan.Start + shapeSpan.Count)
    {
      rangeSpan.Count = shapeSpan.Start + shapeSpan.Count - rangeSpan.Start;
    }
    // An insert cannot be longer than the shape itself, e.g. length 16 in a shape of 10 becomes
    // 10.
    if (srInfo.length > shapeSpan.Count)
    {
      srInfo.length = shapeSpan.Count;
    }
    // An end marker places exactly one full-length insert, flush left or flush right in the range,
    // with no repetition.
    if (srInfo.symbol == CombSymbol.End)
    {
      // Bei einem Ende werden die Passeinsätze an die gemeldete Stelle eingesetzt.
      if (toLeft)
      {
        var endInsert = new InsertInfo
        {
          fromPosKe = srInfo.fromPosKe,
          length = srInfo.length,
          countInsert = 1,
          insertKind = insertKind,
          toPosState = rangeSpan.Start,
          shiftReducedCombHook = shiftReducedCombHook,
          insertReducedCombHook = false,
          multiPieceNumber = multiPieceNumber
        };
        insertRangeList.Add(endInsert);
      }
      else
      {
        // Right-aligned, so the insert ends at the range end: start 10, count 40, length 16 gives
        // position 34.
        var endInsert = new InsertInfo
        {
          fromPosKe = srInfo.fromPosKe,
          length = srInfo.length,
          countInsert = 1,
          insertKind = insertKind,
          toPosState = rangeSpan.Start + rangeSpan.Count - srInfo.length,
          shiftReducedCombHook = shiftReducedCombHook,
          insertReducedCombHook = false,
          multiPieceNumber = multiPieceNumber
        };
        insertRangeList.Add(endInsert);
      }
    }
    else
    {
      int remainder;
      int nextPosState;
      // Pattern start: full repeats are laid from the range start, and any remainder goes as a
      // shorter piece at the right end.
      if (srInfo.symbol == CombSymbol.RepeatOnPatternStart || srInfo.symbol == CombSymbol.RepeatSpecialTrapezoid)
      {
        // Bei einem Musteranfang werden die Passeinsätze mit dem Countereinsatz
        // von der gemeldeten Stelle ausgehend an den DA-Anfang gesetzt.
        var fullInserts = new InsertInfo
        {
          fromPosKe = srInfo.fromPosKe,
          length = srInfo.length,
          insertKind = insertKind,
          countInsert = rangeSpan.Count / srInfo.length,
          shiftReducedCombHook = shiftReducedCombHook,
          insertReducedCombHook = false,
          multiPieceNumber = multiPieceNumber
        };
        // Example: count 40, length 16 gives 2 full inserts at Start and a remainder of 8 placed
        // at Start + 32.
        remainder = rangeSpan.Count % srInfo.length;
        fullInserts.toPosState = rangeSpan.Start;
        insertRangeList.Add(fullInserts);
        nextPosState = rangeSpan.Start + fullInserts.countInsert * fullInserts.length;
        // The remainder piece reuses the same source position and copies only its first remainder rows.
        if (remainder > 0)
        {
          // Am Ende wird zusätzlich ein kürzerer Einsatz platziert.
          var remainderInsert = new InsertInfo
          {
            fromPosKe = srInfo.fromPosKe,
            length = remainder,
            countInsert = 1,
            insertKind = insertKind,
            toPosState = nextPosState,
            shiftReducedCombHook = shiftReducedCombHook,
            insertReducedCombHook = false,
            multiPieceNumber = multiPieceNumber
          };
          insertRangeList.Add(remainderInsert);
        }
      }
      else if (srInfo.symbol == CombSymbol.RepeatSpecialTrapezoidEnd || srInfo.symbol == CombSymbol.RepeatOnPatternEnd)
      {
        // Bei einem Musterende (auch Special Trapezoid) werden die Passeinsätze
        // mit dem Countereinsatz von der gemeldeten Stelle ausgehend nach links gesetzt.
        // An den DA-Anfang wird ein Betrag gesetzt, wenn die Anzahl nicht genau reicht.
        remainder = rangeSpan.Count % srInfo.length;
        nextPosState = rangeSpan.Start;
        if (remainder > 0)
        {
          // Source offset length - remainder takes the last remainder rows; with length 16 and remainder 8
          // it starts 8 rows into the source.
          var remainderInsert = new InsertInfo
          {
            fromPosKe = srInfo.fromPosKe + srInfo.length - remainder,
            length = remainder,
            countInsert = 1,
            insertKind = insertKind,
            toPosState = rangeSpan.Start,
            shiftReducedCombHook = shiftReducedCombHook,
            insertReducedCombHook = false,
            multiPieceNumber = multiPieceNumber
          };
          insertRangeList.Add(remainderInsert);
          nextPosState = rangeSpan.Start + remainder;
        }
        // Full repeats follow the partial piece; (40 - 8) / 16 gives 2 inserts starting at Start +
        // 8.
        var fullInserts = new InsertInfo
        {
          fromPosKe = srInfo.fromPosKe,
          length = srInfo.length,
          insertKind = insertKind,
          countInsert = (rangeSpan.Count - remainder) / srInfo.length,
          toPosState = nextPosState,
          shiftReducedCombHook = shiftReducedCombHook,
          insertReducedCombHook = false,
          multiPieceNumber = multiPieceNumber
        };
        insertRangeList.Add(fullInserts);
      }
    }
  }

  /// <summary>Falls es ein reduzierter Smart Kamm ist, wird ein Passhaken hinzugefügt,</summary>
  /// <param name="actWidthReducedCombHook">actWidthReducedCombHook.</param>
  private void SetRangeForReducedCombHook(int actWidthReducedCombHook)
  {
    // Needs at least one earlier entry in insertRangeList; Last() throws on an empty list.
    if (actWidthReducedCombHook > 0)
    {
      int hookEndPosState = insertRangeList.Last().toPosState;
      // Falls der letzte Eintrag nicht ein Haken 0/8 ist, die Station eins nach oben verschieben
      if (insertRangeList.Last().length != 8 || insertRangeList.Last().countInsert != 1)
      {
        // Example: toPosState 10, length 16, count 2 gives 10 + 32 - 8 = 34.
        hookEndPosState = insertRangeList.Last().toPosState + insertRangeList.Last().length * insertRangeList.Last().countInsert - Math.Min(8, insertRangeList.Last().length);
      }
      var item = new InsertInfo()
      {
        countInsert = 1,
        insertKind = insertRangeList.Last().insertKind,
        toPosState = hookEndPosState - actWidthReducedCombHook,
        length = actWidthReducedCombHook,
        multiPieceNumber = insertRangeList.Last().multiPieceNumber
      };
      // The hook copies the last actWidthReducedCombHook rows of the source of the last insert.
      item.fromPosKe = insertRangeList.Last().fromPosKe + insertRangeList.Last().length - item.length;
      item.insertReducedCombHook = true;
      insertRangeList.Add(item);
    }
  }

  /// <param name="item">item.</param>
  private static bool IsYcLeft(ITableItemRefYc item) => item.BasePosition == BasePosition.L || item.BasePosition == BasePosition.Left || 
      item.BasePosition == BasePosition.LL || item.BasePosition == BasePosition.LLL || item.BasePosition == BasePosition.LLLL;

  /// <summary>Find the insert points for row in the color repetition area.</summary>
  /// <param name="rowIndexKe">rowIndexKe.</param>
  /// <param name="rowIndexState">rowIndexState.</param>
  private void GetInsertPointsForColorRows(int rowIndexKe, int rowIndexState)
  {
    // A row can fall into several marked ranges; each key takes only the first row met, so call
    // order decides the insert point.
    foreach (ControlDataRange range in markRowRanges.Where(entry => rowIndexKe >= entry.FromRow && rowIndexKe <= entry.ToRow))
    {
      uint rowId = State.GetRowByIndex(rowIndexState)
              .RowId;
      if (hasLeftYc)
      {

        // Left carrier keys are only recorded when a left yarn carrier exists, and right keys only
        // for a right one; one range sets at most one key.
        if (range.Key.Key == 30111 && !rowInsertPoints.ContainsKey(30111))
        {
          rowInsertPoints.Add(30111, rowId);
        }
        else if (range.Key.Key == 30112 && !rowInsertPoints.ContainsKey(30112))
        {
          rowInsertPoints.Add(30112, rowId);
        }
        else if (range.Key.Key == 30113 && !rowInsertPoints.ContainsKey(30113))
        {
          rowInsertPoints.Add(30113, rowId);
        }
        else if (range.Key.Key == 30114 && !rowInsertPoints.ContainsKey(30114))
        {
          rowInsertPoints.Add(30114, rowId);
        }
      }
      if (hasRightYc)
      {
        if (range.Key.Key == 30101 && !rowInsertPoints.ContainsKey(30101))
        {
          rowInsertPoints.Add(30101, rowId);
        }
        else if (range.Key.Key == 30102 && !rowInsertPoints.ContainsKey(30102))
        {
          rowInsertPoints.Add(30102, rowId);
        }
        else if (range.Key.Key == 30103 && !rowInsertPoints.ContainsKey(30103))
        {
          rowInsertPoints.Add(30103, rowId);
        }
        else if (range.Key.Key == 30104 && !rowInsertPoints.ContainsKey(30104))
        {
          rowInsertPoints.Add(30104, rowId);
        }
      }
    }
  }

  /// <summary>Darf der Einsatz platziert werden. Zur Übersichtlichkeit die Abfrage separiert.</summary>
  /// <param name="info">info.</param>
  private bool InsertAllowed(RowRangeInfo info)
  {
    // Key 0 means the insert is not tied to a carrier colour range and is always allowed.
    if (info.markRowRangeKey.Key == 0)
    {
      return true;
    }
    if (hasLeftYc)
    {
      if (info.markRowRangeKey.Key == 30111 || info.markRowRangeKey.Key == 30112 || info.markRowRangeKey.Key == 30113 || info.markRowRangeKey.Key == 30114)
      {
        return true;
      }
    }
    if (hasRightYc)
    {
      if (info.markRowRangeKey.Key == 30101 || info.markRowRangeKey.Key == 30102 || info.markRowRangeKey.Key == 30103 || info.markRowRangeKey.Key == 30104)
      {
        return true;
      }
    }
    return false;
  }

  // other version: NeedleDataKind.K0 | K1 | K2 | K3 | K4 | K5. Read as the mask of the start element
  // insertion (ReplaceStart): needle actions, symbols, element keys, stitch lengths, element offsets, colours.
  private static NeedleDataKind GetMaskForNeedleData() => NeedleDataKind.NeedleActionFront | NeedleDataKind.NeedleActionRear
      | NeedleDataKind.SymbolId | NeedleDataKind.KeKey | (NeedleDataKind)0xFC0 | NeedleDataKind.ColorIndexFront | NeedleDataKind.ColorIndexRear;

  private void GetMaskForControlData()
  {
    ControlDataKind[] all = (ControlDataKind[])Enum.GetValues(typeof(ControlDataKind));
    // Every control data kind is used (other version: except SpecialFunction4).
    dataKinds = all.ToList().FindAll(entry => true /* other version: entry != ControlDataKind.SpecialFunction4 */).ToArray();
  }

  private KeMarkKind GetKeMarkKind()
  {
    List<int> keys = [];
    foreach (ControlDataRange r in markRowRanges)
    {
      keys.Add((int)r.Key.Key);
    }
    // Both sides with all four keys per side form the 16/16 marking; keForTwoPieces must already
    // be set, as CheckKe does before calling this.
    if (keys.Contains(30111) && keys.Contains(30112) && 
      keys.Contains(30113) && keys.Contains(30114) && 
      keys.Contains(30101) && keys.Contains(30102) && 
      keys.Contains(30103) && keys.Contains(30104))
    {
      return keForTwoPieces ? KeMarkKind.Mark2Pieces1616 : KeMarkKind.Mark1Piece1616;
    }
    // Keys 1 and 3 on each side only form the 8/8 marking.
    if (keys.Contains(30111) && !keys.Contains(30112) &&
      keys.Contains(30113) && !keys.Contains(30114) &&
      keys.Contains(30101) && !keys.Contains(30102) && 
      keys.Contains(30103) && !keys.Contains(30104))
    {
      return keForTwoPieces ? KeMarkKind.Mark2Pieces88 : KeMarkKind.Mark1Piece88;
    }
    // Right side only; these one-sided markings have no two-piece variant, so two pieces are
    // invalid.
    if (!keys.Contains(30111) && !keys.Contains(30112) &&
      !keys.Contains(30113) && !keys.Contains(30114) &&
      keys.Contains(30101) && keys.Contains(30102) && 
      keys.Contains(30103) && keys.Contains(30104))
    {
      return keForTwoPieces ? KeMarkKind.MarkInvalid : KeMarkKind.Mark1Piece016;
    }
    if (!keys.Contains(30111) && !keys.Contains(30112) &&
      !keys.Contains(30113) && !keys.Contains(30114) &&
      keys.Contains(30101) && !keys.Contains(30102) && 
      keys.Contains(30103) && !keys.Contains(30104))
    {
          return keForTwoPieces ? KeMarkKind.MarkInvalid : KeMarkKind.Mark1Piece08;
    }
    // Any other key combination counts as invalid.
    return KeMarkKind.MarkInvalid;
  }

  /// <param name="srList">srList.</param>
  private bool CheckKe(List<SearchAndRepeatRowInfo> srList)
  {
    // Prüfen, ob die KE für zwei Teile vorgsehen ist
    List<SearchAndRepeatRowInfo> insideRows = srList.FindAll(entry => !entry.outside);
    IEnumerable<IGrouping<int, SearchAndRepeatRowInfo>> shapeRangeGroups = insideRows.GroupBy(a => a.shapeRangeIndex);
    keForTwoPieces = shapeRangeGroups.Count() > 1;
    KeMarkKind markKind = GetKeMarkKind();
    // The 0/8 and 0/16 markings have no left keys, so a machine with a left carrier cannot use
    // them.
    if (hasLeftYc && (markKind == KeMarkKind.Mark1Piece08 || markKind == KeMarkKind.Mark1Piece016))
    {
      AddMessage(new KIS_KeNoLeftYcMessage(ke.MetaData.Name, null));
      return false;
    }
    // Prüfen, ob die richtige Anzahl YC in 1616 KE vorhanden sind.
    if (machineData.Attrib.SupportedYc.IsYcTypeAutarc)
    {
      // With autarkic carriers, more than 8 on one side only fits a 16/16 marking.
      if (
        ycList.FindAll(entry => entry.left).Count > 8 ||
        ycList.FindAll(entry => !entry.left).Count > 8)
      {
        switch (markKind)
        {
          case KeMarkKind.Mark1Piece1616:
          case KeMarkKind.Mark2Pieces1616:
            break;
          default:
            AddMessage(new KIS_KeCountYcAutarcMessage(ke.MetaData.Name, null));
            return false;
        }
      }
    }
    // Prüfen, ob ein Yc im Negativbereich in einer 8-Hook Marker positioniert ist.
    if (ycList.Any(entry => entry.secondYcOnTrack.Key != 0))
    {
      switch (markKind)
      {
        case KeMarkKind.Mark1Piece08:
        case KeMarkKind.Mark1Piece88:
        case KeMarkKind.Mark2Pieces88:
          AddMessage(new KIS_KeCountMarksMessage(ke.MetaData.Name, null));
          return false;
      }
    }
    // The piece count of the marking must match the pattern's fabric piece count in both
    // directions.
    if (State.MultiFabricPieceCount > 1 && !keForTwoPieces)
    {
      AddMessage(new KIS_Ke1PiecePattern2PiecesMessage(ke.MetaData.Name, null));
      return false;
    }
    if (State.MultiFabricPieceCount <= 1 && keForTwoPieces)
    {
      AddMessage(new KIS_Ke2PiecesPattern1PieceMessage(ke.MetaData.Name, null));
      return false;
    }
    return true;
  }
}
