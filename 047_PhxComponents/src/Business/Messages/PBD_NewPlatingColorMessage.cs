/*
 * Builds a plating-border evidence message announcing that a plating colour was created. It names
 * the colour, keeps a weak link to a context object and lists selection queries alongside pin
 * back-references. The three constructors differ in how pins and queries arrive: an optional
 * single position with one query, a required position with a query list, or a tuple sequence with
 * a query list.
 */
using System;
using System.Collections.Generic;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

using Dalranix.Cps.Presentation;

namespace Phx.Components.Business.Messages
{
    public sealed class PBD_NewPlatingColorMessage :
        EvidenceMessage
    {
        public PBD_NewPlatingColorMessage(string PlatingColor, object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.PBD, PlatingBorderDesignMessageKind.PBD_NewPlatingColor,false)
        {
           AddParameter( "PlatingColor", PlatingColor.ToString());
            this.PlatingColor = PlatingColor;
            // The position is optional here. With null no pin is added, so the message refers back
            // only through its selection query.
            if (pinPosition != null)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            DevelopmentMessage = "Plattierfarbe {0} angelegt";
            // WeakReference lets the context be garbage-collected while this message still exists,
            // so readers must check that the target is still alive.
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public PBD_NewPlatingColorMessage(string PlatingColor, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.PBD, PlatingBorderDesignMessageKind.PBD_NewPlatingColor,false)
        {
           AddParameter( "PlatingColor", PlatingColor.ToString());
            this.PlatingColor = PlatingColor;
            // Unlike in the first constructor, this position is not nullable, so a pin is always
            // added.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Plattierfarbe {0} angelegt";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public PBD_NewPlatingColorMessage(string PlatingColor, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint? x, uint y, ControlDataKind? controlKind)> pinPositions)
            : base(EvidenceMessageKind.PBD, PlatingBorderDesignMessageKind.PBD_NewPlatingColor,false)
        {
            AddParameter( "PlatingColor", PlatingColor.ToString());
            this.PlatingColor = PlatingColor;
            DevelopmentMessage = "Plattierfarbe {0} angelegt";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // Queries are added before pins here. A null pin sequence clears the pin list while
            // the queries stay.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }
    public string PlatingColor { get; private set; }
    }
}
