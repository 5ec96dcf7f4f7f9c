/*
 * Builds the ECA evidence message for a color arrangement where bind-off cannot be applied because
 * the width in the pattern is smaller than the width of the start repeat range. It carries the
 * MinStartRepeatRange kind. Every constructor passes the same kind and flag to the base class. It
 * records CaName and CaColumn as text parameters, in the order used by the {0} and {1}
 * placeholders, and also as properties. It keeps only a weak link to the context. The overloads
 * differ in how selection queries and pin positions are supplied as back-references: singly, with
 * one fixed pin, or as lists.
 */
namespace Phx.Components.Technic.Messages
{
    using System;
    using System.Collections.Generic;
    using Phx.Components.Infrastructure;
    using Phx.Extensions;

    public sealed class ECA_BindOffWidthInPatternMinStartRepeatRangeMessage
        : EvidenceMessage
    {
        /// <summary>
        /// CaName is dereferenced by ToString, so it must be non-null. The optional pin is added
        /// only if it has a value.
        /// </summary>
        public ECA_BindOffWidthInPatternMinStartRepeatRangeMessage(
            string CaName,
            int CaColumn,
            object context,
            string selectionQuery,
            Data.Position<uint>? pinPosition)
            : base(
                EvidenceMessageKind.ECA,
                ProcessUnitExpandCaMessageKind.ECA_BindOffWidthInPatternMinStartRepeatRange,
                true)
        {
            this.AddParameter("CaName", CaName.ToString());
            this.AddParameter("CaColumn", CaColumn.ToString());

            this.CaName = CaName;
            this.CaColumn = CaColumn;
            if (pinPosition.HasValue)
            {
                // The pin tuple uses X and Y from the position and leaves the control kind null.
                this.BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            this.DevelopmentMessage = "Abketteln in Color-Arrangement kann nicht angewendet werden! \n" +
                               "Breite im Muster muss mindestens die Breite des Start-Wiederholbereichs haben! \n" +
                               "Ca:{0}, Spalte im Ca: {1}";

            // Wrapping the context in a WeakReference lets it be collected while the message still
            // exists. Readers must check that the target is still alive.
            this.Context = new WeakReference<object>(context);
            this.BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Because the position is a non-nullable value, this overload adds exactly one pin, then
        /// every query from the list.
        /// </summary>
        public ECA_BindOffWidthInPatternMinStartRepeatRangeMessage(
            string CaName,
            int CaColumn,
            object context,
            IEnumerable<string> selectionQueryList,
            Data.Position<uint> pinPosition)
            : base(
                EvidenceMessageKind.ECA,
                ProcessUnitExpandCaMessageKind.ECA_BindOffWidthInPatternMinStartRepeatRange,
                true)
        {
            this.AddParameter("CaName", CaName.ToString());
            this.AddParameter("CaColumn", CaColumn.ToString());

            this.CaName = CaName;
            this.CaColumn = CaColumn;
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            this.DevelopmentMessage = "Abketteln in Color-Arrangement kann nicht angewendet werden! \n" +
                               "Breite im Muster muss mindestens die Breite des Start-Wiederholbereichs haben! \n" +
                               "Ca:{0}, Spalte im Ca: {1}";

            this.Context = new WeakReference<object>(context);
            // Each selection query is appended in turn, so an empty list adds none.
            selectionQueryList
                .ForEach(this.BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Pins are supplied as ready tuples with a nullable X and an optional control kind, and
        /// are copied in unchanged.
        /// </summary>
        public ECA_BindOffWidthInPatternMinStartRepeatRangeMessage(
            string CaName,
            int CaColumn,
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? X, uint Y, Data.PatternData.State.ControlDataKind? ControlKind)>? pinPositions)
            : base(
                EvidenceMessageKind.ECA,
                ProcessUnitExpandCaMessageKind.ECA_BindOffWidthInPatternMinStartRepeatRange,
                true)
        {
            this.AddParameter("CaName", CaName.ToString());
            this.AddParameter("CaColumn", CaColumn.ToString());

            this.CaName = CaName;
            this.CaColumn = CaColumn;
            this.DevelopmentMessage = "Abketteln in Color-Arrangement kann nicht angewendet werden! \n" +
                               "Breite im Muster muss mindestens die Breite des Start-Wiederholbereichs haben! \n" +
                               "Ca:{0}, Spalte im Ca: {1}";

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
                // When pinPositions is null, the pin list is cleared, leaving the message with no
                // pin back-references.
                this.BackReferencePins.PinPositions.Clear();
            }
        }

        /// <summary>
        /// The private setters mean only the constructors give CaName and CaColumn their values.
        /// </summary>
        public string CaName { get; private set; }

        public int CaColumn { get; private set; }
    }
}
