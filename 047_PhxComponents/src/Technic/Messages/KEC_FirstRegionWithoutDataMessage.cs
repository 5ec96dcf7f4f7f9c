#nullable enable
#nullable disable warnings
using System.Collections.Generic;
using static System.Math;
using Phx.Components.Data;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
  /// <summary>
  /// KEC Evidenz-Meldung, wenn die erste "alle Nadeln"-Region keine gültigen Daten enthält.
  /// </summary>
  public sealed class KEC_FirstRegionWithoutDataMessage : Infrastructure.EvidenceMessage
  {
    /// <summary>
    /// Konstruktor von <see cref="KEC_FirstRegionWithoutDataMessage"/>
    /// </summary>
    /// <param name="context"><see cref="StateSelectionItem"/></param>
    /// <param name="selectionQuery"> StateSelectionItem.SelectionQueryBuilder</param>
    /// <param name="pinPosition"><see cref="Position{uint}"/> Nadelversatz im Objektdorf</param>
    public KEC_FirstRegionWithoutDataMessage(object context, string selectionQuery, Position<uint>? pinPosition)
    : base(Infrastructure.EvidenceMessageKind.KEC, KECheckMessageKind.KEC_FirstRegionWithoutData, true)
    {
      // A null position records no pin back-reference; the selection query is still added below.
      if (pinPosition != null)
      {
        // The third tuple element stays null because a single position carries no control data
        // kind.
        BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
      }
      DevelopmentMessage = "Erste 'alle Nadeln'-Region enthält keine gültigen Daten";
      Context = new(context);
      // The query is added even when it is null or empty, so every instance holds exactly one
      // selection entry.
      BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }
    
    /// <summary>
    /// Konstruktor von <see cref="KEC_FirstRegionWithoutDataMessage"/>
    /// </summary>
    /// <param name="context"><see cref="StateSelectionItem"/></param>
    /// <param name="selectionQueryList">Liste der gültigen Auswahl-Ids der betroffenen Regionen</param>
    /// <param name="pinPosition"><see cref="Position{uint}"/> Nadelversatz im Objektdorf</param>
    public KEC_FirstRegionWithoutDataMessage(object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
    : base(Infrastructure.EvidenceMessageKind.KEC, KECheckMessageKind.KEC_FirstRegionWithoutData, true)
    {
      // Position is a non-nullable value here, so exactly one pin entry is always added.
      BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
      DevelopmentMessage = "Erste 'alle Nadeln'-Region enthält keine gültigen Daten";
      Context = new(context);
      // Queries are appended in enumeration order; an empty list leaves the selection
      // back-references without entries.
      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Konstruktor von <see cref="KEC_FirstRegionWithoutDataMessage"/>
    /// </summary>
    /// <param name="context"><see cref="StateSelectionItem"/></param>
    /// <param name="selectionQueryList">Liste der gültigen Auswahl-Ids der betroffenen Regionen</param>
    /// <param name="pinPositions"><see cref="Position{uint}"/> Nadelversatz im Patterndorf</param>
    public KEC_FirstRegionWithoutDataMessage(
      object context,
    IEnumerable<string> selectionQueryList,
    IEnumerable<(uint? pX, uint pY, Data.PatternData.State.ControlDataKind?)>? pinPositions
    )
    : base(Infrastructure.EvidenceMessageKind.KEC, KECheckMessageKind.KEC_FirstRegionWithoutData, true)
    {
      // The message text is identical across all three constructors, so the kind, not the text,
      // distinguishes the cases.
      DevelopmentMessage = "Erste 'alle Nadeln'-Region enthält keine gültigen Daten";
      Context = new(context);
      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
      if (pinPositions != null)
      {
        // Entries are copied as given, including a null X value and any control data kind;
        // duplicates are kept.
        pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
      }
      else
      {
        // A null sequence empties the pin list rather than leaving any entries the base
        // constructor may have set.
        BackReferencePins.PinPositions.Clear();
      }
    }
  }
}
