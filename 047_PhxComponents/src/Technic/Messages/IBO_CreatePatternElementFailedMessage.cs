/*
 * Builds an evidence message of kind IBO_CreatePatternElementFailed that carries two string
 * parameters, a weakly held context object, back-reference selection queries and pin positions.
 * The three constructors run the same steps and differ only in how queries and pins arrive. The
 * first takes one query and an optional pin, the second a query list and one required pin, and the
 * third a query list and a pin list. Each constructor registers its parameters with AddParameter,
 * mirrors them in read-only properties, then fills the inherited back-reference collections.
 */
using System;
using System.Collections.Generic;
using Phx.Extensions;
using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data;

namespace Phx.Components.Technic.Messages {

    public sealed class IBO_CreatePatternElementFailedMessage : EvidenceMessage {

        public string keName { get; private set; }
        public string Suchattribute { get; private set; }

        public IBO_CreatePatternElementFailedMessage(
            string keName,	
            string Suchattribute,	
            object context,
            string selectionQuery,
            Position<uint>? pinPosition)
            : base(EvidenceMessageKind.IBO, ProcessUnitIntarsiaBorderMessageKind.IBO_CreatePatternElementFailed, true) {
            // Calling ToString on a null string throws, so keName and Suchattribute must be
            // non-null before any state is set. The message text has two placeholders, and the
            // parameters are added in that same order.
            AddParameter("keName", keName.ToString());
            AddParameter("Suchattribute", Suchattribute.ToString());

            this.keName = keName;
            this.Suchattribute = Suchattribute;

            // A null pinPosition adds no pin. Otherwise the X/Y pair is added with a null third
            // element, because a single Position carries no ControlDataKind.
            if (pinPosition != null) BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));

            this.DevelopmentMessage = "Musterteil konnte nicht erzeugt werden. Modul {0}. Suchattribute der verwendeten Kachel: {1}";
            // A WeakReference lets the message point back at the context without keeping that
            // object alive.
            this.Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public IBO_CreatePatternElementFailedMessage(
            string keName,	
            string Suchattribute,	
            object context,
            IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition)
            : base(EvidenceMessageKind.IBO, ProcessUnitIntarsiaBorderMessageKind.IBO_CreatePatternElementFailed, true) {
            AddParameter("keName", keName.ToString());
            AddParameter("Suchattribute", Suchattribute.ToString());

            this.keName = keName;
            this.Suchattribute = Suchattribute;

            // Position is a non-nullable struct here, so this overload always records exactly one
            // pin.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            this.DevelopmentMessage = "Musterteil konnte nicht erzeugt werden. Modul {0}. Suchattribute der verwendeten Kachel: {1}";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public IBO_CreatePatternElementFailedMessage(
            string keName,	
            string Suchattribute,	
            object context,
            IEnumerable<string> selectionQueryList,
            IEnumerable<(uint?, uint, ControlDataKind?)>? pinPositions)
            : base(EvidenceMessageKind.IBO, ProcessUnitIntarsiaBorderMessageKind.IBO_CreatePatternElementFailed, true) {
            AddParameter("keName", keName.ToString());
            AddParameter("Suchattribute", Suchattribute.ToString());

            this.keName = keName;
            this.Suchattribute = Suchattribute;

            this.DevelopmentMessage = "Musterteil konnte nicht erzeugt werden. Modul {0}. Suchattribute der verwendeten Kachel: {1}";
            this.Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);

            // A null list does not just skip pins: it empties PinPositions and drops any entries
            // already there.
            if (pinPositions != null) pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else BackReferencePins.PinPositions.Clear();
        }
    }
}
