/*
 * Builds the EJA evidence message raised when at least one colour could not be summarised into one
 * technical row, tagged with a row number. Each constructor stores RowNumber both as a string
 * parameter and as a property. Each passes false as the third base argument, where the ECA
 * messages pass true, keeps the context only weakly, and fills in the selection queries and pin
 * back-references. The development text has no placeholder, so the row number reaches readers only
 * through the parameter or the property.
 */
using Phx.Components;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
  public sealed class EJA_ColorOfJacquardCouldNotBeSummarizedInOneRowMessage : EvidenceMessage
  {
    /// <summary>
    /// Optional-pin form. X and Y fill the first two tuple slots when a position is present, and
    /// the single query is added either way.
    /// </summary>
    public EJA_ColorOfJacquardCouldNotBeSummarizedInOneRowMessage(int RowNumber, object context, string selectionQuery, Position<UInt32>? pinPosition)
      : base(EvidenceMessageKind.EJA, (Enum)ProcessUnitExpandJacquardMessageKind.EJA_ColorOfJacquardCouldNotBeSummarizedInOneRow, false)
    {
      this.AddParameter("RowNumber", RowNumber.ToString());
      this.RowNumber = RowNumber;
      if (pinPosition != null)
      {
        this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
      }
      this.DevelopmentMessage = "At least one color could not be summarized to one technical row.";
      this.Context = new WeakReference<object>(context);
      BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public EJA_ColorOfJacquardCouldNotBeSummarizedInOneRowMessage(int RowNumber, object context, IEnumerable<string> selectionQueryList, Position<UInt32> pinPosition)
      : base(EvidenceMessageKind.EJA, (Enum)ProcessUnitExpandJacquardMessageKind.EJA_ColorOfJacquardCouldNotBeSummarizedInOneRow, false)
    {
      this.AddParameter("RowNumber", RowNumber.ToString());
      this.RowNumber = RowNumber;
      this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
      this.DevelopmentMessage = "At least one color could not be summarized to one technical row.";
      this.Context = new WeakReference<object>(context);

      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
    }

    /// <summary>
    /// Pin-sequence form. Queries are added first, then pins, and a null sequence ends with an
    /// empty pin list.
    /// </summary>
    public EJA_ColorOfJacquardCouldNotBeSummarizedInOneRowMessage(int RowNumber, object context, IEnumerable<string> selectionQueryList, IEnumerable<(UInt32?, UInt32, ControlDataKind?)>? pinPositions)
      : base(EvidenceMessageKind.EJA, (Enum)ProcessUnitExpandJacquardMessageKind.EJA_ColorOfJacquardCouldNotBeSummarizedInOneRow, false)
    {
      this.AddParameter("RowNumber", RowNumber.ToString());
      this.RowNumber = RowNumber;
      this.DevelopmentMessage = "At least one color could not be summarized to one technical row.";
      this.Context = new WeakReference<object>(context);
      selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

      pinPositions?.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
      if (pinPositions == null) this.BackReferencePins.PinPositions.Clear();
    }

    /// <summary>
    /// This is the row number exactly as the caller passed it; no range check is made here.
    /// </summary>
    public int RowNumber { get; private set; }
  }
}
