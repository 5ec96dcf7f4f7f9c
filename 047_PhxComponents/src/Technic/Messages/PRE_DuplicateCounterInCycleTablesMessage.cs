/*
 * Reports the PRE_DuplicateCounterInCycleTables finding for a counter name used more than once
 * across the row-cycle and column-cycle tables, with true as the third base argument. The name is
 * stored twice: as the "Counter" message parameter and in the Counter property. The development
 * text holds a {0} placeholder for that name. Pins are recorded from either one position or a
 * sequence.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;
using System.Collections.Generic;

namespace Phx.Components.Technic.Messages
{
    public sealed class PRE_DuplicateCounterInCycleTablesMessage : EvidenceMessage
    {
        public PRE_DuplicateCounterInCycleTablesMessage(string Counter, Data.Position<uint> pinPosition) : base(Infrastructure.EvidenceMessageKind.PRE, (Enum)CheckPreConditionsMessageKind.PRE_DuplicateCounterInCycleTables, true)
        {
            // Calling ToString on the string argument yields the same text, but a null Counter
            // throws NullReferenceException here, before any pin is recorded.
            this.AddParameter("Counter", Counter.ToString());
            this.Counter = Counter;
            // Added after the counter is stored; the control-data kind is left null for a single
            // position.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "In den Tabellen Reihenrapport und Spaltenrapport wird der Zähler {0} mehrfach verwendet.";
        }
        public PRE_DuplicateCounterInCycleTablesMessage(string Counter, IEnumerable<(uint? X, uint Y, ControlDataKind? controlData)>? pinPositions) : base(Infrastructure.EvidenceMessageKind.PRE, (Enum)CheckPreConditionsMessageKind.PRE_DuplicateCounterInCycleTables, true)
        {
            this.AddParameter("Counter", Counter.ToString());
            this.Counter = Counter;
            // With a non-null sequence, each tuple is copied into the pin list as given. With
            // null, the list is cleared, so only the counter identifies the finding.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "In den Tabellen Reihenrapport und Spaltenrapport wird der Zähler {0} mehrfach verwendet.";
        }
        #region Properties
        /// <summary>
        /// Holds the same string that was registered as the "Counter" parameter. It can be set only
        /// inside this class.
        /// </summary>
        public string Counter { get; private set; }
        #endregion Properties
    }
}
