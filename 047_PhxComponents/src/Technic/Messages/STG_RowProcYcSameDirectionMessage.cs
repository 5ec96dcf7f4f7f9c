/*
 * Builds the evidence message STG_RowProcYcSameDirection, raised for a yarn carrier whose German
 * development text says it knits the same carriage direction twice. Each constructor registers the
 * carrier name as the parameter YarnCarrier, also stores it in the YarnCarrier property, and then
 * sets the text, a weakly held context, selection queries and pin back-references. Pins come
 * either from one Position, which may be optional or required depending on the overload, or from a
 * list of tuples.
 */
using Phx.Components.Infrastructure;
using System;
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Extensions;

#pragma warning disable CA1001 // Typen, die Einmalfelder besitzen, sind einmalig
namespace Phx.Components.Technic.Messages
{
    /// <summary>
    /// EvidenceMessage: STG_RowProcYcSameDirection
    /// </summary>
    public sealed class STG_RowProcYcSameDirectionMessage : Infrastructure.EvidenceMessage
    {
        /// <summary>
        /// Constructor for evidence message: STG_RowProcYcSameDirection
        /// </summary>
        public STG_RowProcYcSameDirectionMessage
        (
            string YarnCarrier,
            object context,
            string selectionQuery,
            Position<uint>? pinPosition
        )
            : base
            (
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_RowProcYcSameDirection,
                true
            )
        {
            // Calling ToString on the string name returns the same value, but a null name throws
            // NullReferenceException before anything else is stored.
            AddParameter("YarnCarrier", YarnCarrier.ToString());
            // The name is also stored in the property, so it can be read without looking it up
            // among the parameters.
            this.YarnCarrier = YarnCarrier;
            // A null pinPosition only leaves out the pin; the remaining state is still filled.
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            // The text's {0} placeholder matches the single registered parameter, YarnCarrier.
            DevelopmentMessage = "Der Fadenführer {0} strickt zweimal dieselbe Schlittenrichtung.";
            // Context is stored as a WeakReference, so once the caller's object is collected it
            // cannot be retrieved from the message.
            Context = new WeakReference<object>(context);
            // Exactly one query is added in this overload, as given.
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Constructor for evidence message: STG_RowProcYcSameDirection
        /// </summary>
        public STG_RowProcYcSameDirectionMessage
        (
            string YarnCarrier,
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition
        )
            : base
            (
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_RowProcYcSameDirection,
                true
            )
        {
            // The name is registered first here as well, so a null name fails before any pin or
            // query is recorded.
            AddParameter("YarnCarrier", YarnCarrier.ToString());
            this.YarnCarrier = YarnCarrier;
            // Because Position is not nullable here, exactly one pin with a null data kind is
            // always added.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Der Fadenführer {0} strickt zweimal dieselbe Schlittenrichtung.";
            Context = new WeakReference<object>(context);
            // The collection's Add method is handed to the ForEach extension, which copies the
            // caller's queries into the message.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        /// <summary>
        /// Constructor for evidence message: STG_RowProcYcSameDirection
        /// </summary>
        public STG_RowProcYcSameDirectionMessage
        (
            string YarnCarrier,
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint? X, uint Y, ControlDataKind? dataKind)>? pinPositions
        )
            : base
            (
                EvidenceMessageKind.STG,
                ProcessUnitStrokeGenerationMessageKind.STG_RowProcYcSameDirection,
                true
            )
        {
            AddParameter("YarnCarrier", YarnCarrier.ToString());
            this.YarnCarrier = YarnCarrier;
            DevelopmentMessage = "Der Fadenführer {0} strickt zweimal dieselbe Schlittenrichtung.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Tuples from the caller may carry a null X or a specific data kind.
            if (pinPositions != null)
            {
                // Each tuple is stored unchanged, so a data kind set by the caller is kept.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // A null list clears the pin back-references, leaving the message without any pin
                // location.
                BackReferencePins.PinPositions.Clear();
            }
        }

        /// <summary>
        /// YarnCarrier: the yarn carrier knitting the same carriage direction twice
        /// </summary>
        public string YarnCarrier { get; private set; }
    }
}
#pragma warning restore CA1001 // Typen, die Einmalfelder besitzen, sind einmalig
