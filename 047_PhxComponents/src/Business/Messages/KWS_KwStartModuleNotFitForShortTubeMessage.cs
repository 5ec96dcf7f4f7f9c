/*
 * Builds an evidence message saying that a named k&w start module cannot be used for a named
 * tubular because the start is too high. Both names are kept as properties and as message
 * parameters, alongside a context, selection queries and pins. The three constructors share kind,
 * parameters and text. They differ in input: one query with an optional pin, a query list with one
 * pin, or a query list with a pin tuple sequence.
 */
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Business.Messages;

  public sealed class KWS_KwStartModuleNotFitForShortTubeMessage : EvidenceMessage
    {
        public KWS_KwStartModuleNotFitForShortTubeMessage(string ModuleName, string TubularName, object context, string selectionQuery, Position<uint>? pinPosition)
            : base(EvidenceMessageKind.KWS, KwStartMessageKind.KWS_KwStartModuleNotFitForShortTube)
        {
            // Parameters are added module first and tubular second, the same order as the {0} and
            // {1} placeholders in the text. A null name throws at ToString.
            AddParameter(nameof(ModuleName), ModuleName.ToString());
            AddParameter(nameof(TubularName), TubularName.ToString());
            this.ModuleName = ModuleName;
            this.TubularName = TubularName;
            // A missing position adds no pin, but the single selection query is still recorded.
            if (pinPosition.HasValue)
            {
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            }
            DevelopmentMessage = "k&w start '{0}' cannot be used for tubular '{1}'. The start is too high.";
            Context = new(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        public KWS_KwStartModuleNotFitForShortTubeMessage(string ModuleName, string TubularName, object context, IEnumerable<string> selectionQueryList, Position<uint> pinPosition)
            : base(EvidenceMessageKind.KWS, KwStartMessageKind.KWS_KwStartModuleNotFitForShortTube)
        {
            AddParameter(nameof(ModuleName), ModuleName.ToString());
            AddParameter(nameof(TubularName), TubularName.ToString());
            this.ModuleName = ModuleName;
            this.TubularName = TubularName;
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "k&w start '{0}' cannot be used for tubular '{1}'. The start is too high.";
            Context = new(context);
            // Each query from the list is added, in order, to the back-reference selections.
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
        }

        public KWS_KwStartModuleNotFitForShortTubeMessage(string ModuleName, string TubularName, object context, IEnumerable<string> selectionQueryList, IEnumerable<(uint?, uint, ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.KWS, KwStartMessageKind.KWS_KwStartModuleNotFitForShortTube)
        {
            AddParameter(nameof(ModuleName), ModuleName.ToString());
            AddParameter(nameof(TubularName), TubularName.ToString());
            this.ModuleName = ModuleName;
            this.TubularName = TubularName;
            DevelopmentMessage = "k&w start '{0}' cannot be used for tubular '{1}'. The start is too high.";
            Context = new(context);
            selectionQueryList.ForEach(BackReferenceStateSelections.SelectionQueries.Add);
            // A null pin sequence clears the pin list instead of being enumerated; the queries
            // were already added above.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
        }

        /// <summary>
        /// Holds the module name given to the constructor, and can be set only inside this class.
        /// </summary>
        public string ModuleName { get; private set; }

        public string TubularName { get; private set; }
    }
