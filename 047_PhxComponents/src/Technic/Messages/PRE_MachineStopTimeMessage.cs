/*
 * Builds a precondition evidence message reporting that a time value given to an MS command is
 * invalid because it exceeds an allowed maximum in seconds. The three constructors differ only in
 * how they take selection queries and pin positions. Each one records both times as named
 * parameters and as properties, sets a German template whose {0} and {1} placeholders match the
 * actual and maximum time, and holds the context only weakly.
 */
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
  public sealed class PRE_MachineStopTimeMessage : EvidenceMessage
  {
    public PRE_MachineStopTimeMessage(string ActTime, string MaxTime, Object context, string selectionQuery, Position<uint>? pinPosition)
    : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MachineStopTime, true)
    {
      // ToString on a string returns the same text, so a null ActTime throws here before any state
      // is set.
      this.AddParameter("ActTime", ActTime.ToString());
      this.AddParameter("MaxTime", MaxTime.ToString());
      this.ActTime = ActTime;
      this.MaxTime = MaxTime;

      // Without a pin position no pin is added, and the pin's kind is always left null.
      if (pinPosition.HasValue)
      {
        this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
      }

      this.DevelopmentMessage =
        "Ungültige Zeitangabe ({0} Sekunden) beim MS-Befehl, erlaubt sind maximal {1} Sekunden.";
      // A weak reference lets the context be collected while this message still exists.
      this.Context = new WeakReference<object>(context);
      this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
    }

    public PRE_MachineStopTimeMessage(string ActTime, string MaxTime, Object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
    : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MachineStopTime, true)
    {
      this.AddParameter("ActTime", ActTime.ToString());
      this.AddParameter("MaxTime", MaxTime.ToString());
      this.ActTime = ActTime;
      this.MaxTime = MaxTime;

      // The position is not nullable here, so this overload always adds exactly one pin.
      this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

      this.DevelopmentMessage =
        "Ungültige Zeitangabe ({0} Sekunden) beim MS-Befehl, erlaubt sind maximal {1} Sekunden.";
      this.Context = new WeakReference<object>(context);
      selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
    }

    public PRE_MachineStopTimeMessage(string ActTime, string MaxTime, Object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)>? pinPositions)
    : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_MachineStopTime, true)
    {
      this.AddParameter("ActTime", ActTime.ToString());
      this.AddParameter("MaxTime", MaxTime.ToString());
      this.ActTime = ActTime;
      this.MaxTime = MaxTime;

      this.DevelopmentMessage =
        "Ungültige Zeitangabe ({0} Sekunden) beim MS-Befehl, erlaubt sind maximal {1} Sekunden.";
      this.Context = new WeakReference<object>(context);
      selectionQueryList.ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);

      // A null sequence clears the pin list rather than leaving it as it was, so any pins already
      // present are removed.
      if (pinPositions != null)
      {
        pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
      }
      else
      {
        this.BackReferencePins.PinPositions.Clear();
      }
    }

    /// <summary>
    /// Kept as raw text, matching the parameter values added in the constructors.
    /// </summary>
    public string ActTime { get; private set; }

    public string MaxTime { get; private set; }
  }
}
