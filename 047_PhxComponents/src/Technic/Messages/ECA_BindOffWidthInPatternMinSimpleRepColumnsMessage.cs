/*
 * Builds the ECA evidence message reported when bind-off in a color arrangement cannot be applied
 * because the width in the pattern is too small. It carries the MinSimpleRepColumns kind. Each
 * constructor stores the arrangement name and the column inside it in two places: as string
 * parameters, added in the same order as the {0} and {1} placeholders, and as read-only
 * properties. It also attaches selection queries and pin positions that point back to where the
 * problem lies. Three overloads cover three input shapes: one query with a possibly missing pin, a
 * query list with one pin, or a query list with a possibly null pin list.
 */
namespace Phx.Components.Technic.Messages
{
    using System;
    using System.Collections.Generic;
    using Phx.Components.Infrastructure;
    using Phx.Extensions;

    public sealed class ECA_BindOffWidthInPatternMinSimpleRepColumnsMessage
        : EvidenceMessage
    {
        /// <summary>
        /// ToString is called on CaName, so a null name throws before anything is stored. When
        /// pinPosition has no value, no pin is recorded.
        /// </summary>
        public ECA_BindOffWidthInPatternMinSimpleRepColumnsMessage(
            string CaName,
            int CaColumn,
            object context,
            string selectionQuery,
            Data.Position<uint>? pinPosition)
            : base(
                EvidenceMessageKind.ECA,
                ProcessUnitExpandCaMessageKind.ECA_BindOffWidthInPatternMinSimpleRepColumns,
                true)
        {
            this.AddParameter("CaName", CaName.ToString());
            this.AddParameter("CaColumn", CaColumn.ToString());

            this.CaName = CaName;
            this.CaColumn = CaColumn;
            if (pinPosition.HasValue)
            {
                // The third tuple element, the control kind, stays null because a Position has
                // none.
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            this.DevelopmentMessage = "Abketteln in Color-Arrangement kann nicht angewendet werden! \n" +
                               "Breite im Muster ist zu gering! \nCa: {0}, Spalte im Ca: {1}";

            // Only a weak reference to the context is held, so the message does not extend its
            // lifetime and the target may be gone when read.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// This overload requires a position and always adds one pin, alongside all queries from
        /// the list.
        /// </summary>
        public ECA_BindOffWidthInPatternMinSimpleRepColumnsMessage(
            string CaName,
            int CaColumn,
            object context,
            IEnumerable<string> selectionQueryList,
            Data.Position<uint> pinPosition)
            : base(
                EvidenceMessageKind.ECA,
                ProcessUnitExpandCaMessageKind.ECA_BindOffWidthInPatternMinSimpleRepColumns,
                true)
        {
            this.AddParameter("CaName", CaName.ToString());
            this.AddParameter("CaColumn", CaColumn.ToString());

            this.CaName = CaName;
            this.CaColumn = CaColumn;
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Abketteln in Color-Arrangement kann nicht angewendet werden! \n" +
                               "Breite im Muster ist zu gering! \nCa: {0}, Spalte im Ca: {1}";

            this.Context = new WeakReference<object>(context);
            // The queries are appended one by one through the extension ForEach.
            selectionQueryList
                .ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// The pins arrive as complete tuples, including an X that may be null and an optional
        /// control kind, and are added as given.
        /// </summary>
        public ECA_BindOffWidthInPatternMinSimpleRepColumnsMessage(
            string CaName,
            int CaColumn,
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? ControlKind)>? pinPositions)
            : base(
                EvidenceMessageKind.ECA,
                ProcessUnitExpandCaMessageKind.ECA_BindOffWidthInPatternMinSimpleRepColumns,
                true)
        {
            this.AddParameter("CaName", CaName.ToString());
            this.AddParameter("CaColumn", CaColumn.ToString());

            this.CaName = CaName;
            this.CaColumn = CaColumn;
            this.DevelopmentMessage = "Abketteln in Color-Arrangement kann nicht angewendet werden! \n" +
                               "Breite im Muster ist zu gering! \nCa: {0}, Spalte im Ca: {1}";

            this.Context = new WeakReference<object>(context);
            selectionQueryList
                .ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
            if (pinPositions != null)
            {
                pinPositions
                    .ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // With no pin list, the existing pins are cleared, so no pin back-reference
                // remains.
                this.BackReferencePins.PinPositions.Clear();
            }
        }

        /// <summary>
        /// The properties have private setters, so they are fixed once a constructor has run.
        /// </summary>
        public string CaName { get; private set; }

        public int CaColumn { get; private set; }
    }
}
