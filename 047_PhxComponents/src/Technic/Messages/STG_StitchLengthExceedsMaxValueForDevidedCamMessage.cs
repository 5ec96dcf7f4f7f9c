/*
 * Builds an evidence message saying that at least one stitch length in a technique row exceeds the
 * permitted NP value on a needle bed. It stores the bed and the limit both as message parameters
 * and as properties. Both values arrive as strings, so any number formatting is done by the
 * caller. The three constructors pass the same kind pair and a true flag to the base. They differ
 * only in how selection queries and pins are supplied.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System;

namespace Phx.Components.Technic.Messages
{
    public sealed class STG_StitchLengthExceedsMaxValueForDevidedCamMessage : EvidenceMessage
    {
        public STG_StitchLengthExceedsMaxValueForDevidedCamMessage(
            string Needlebed,
            string MaxNpValue,
            object context,
            string selectionQuery,
            Position<uint>? pinPosition)
            : base(EvidenceMessageKind.STG,
                 ProcessUnitStrokeGenerationMessageKind.STG_StitchLengthExceedsMaxValueForDevidedCam,
                 true)
        {
            // The parameter order matters for reading the text: "Needlebed" is added first and
            // appears as {0}, and "MaxNpValue" second as {1}. For example, a bed "front" and a
            // limit "12" would pair with {0} and {1} respectively. A null for either argument
            // throws a NullReferenceException at ToString.
            AddParameter("Needlebed", Needlebed.ToString());
            AddParameter("MaxNpValue", MaxNpValue.ToString());
            this.Needlebed = Needlebed;
            this.MaxNpValue = MaxNpValue;
            // A pin is added only for a present position, with a null ControlDataKind.
            if (pinPosition != null)
                BackReferencePins.PinPositions.Add((pinPosition.Value.X, pinPosition.Value.Y, null));
            // The placeholders appear in the text in the reverse order, {1} before {0}, so they
            // are matched by index rather than by position in the sentence.
            DevelopmentMessage = "Mindestens eine der Maschenlängen in der Technikreihe übersteigt den zulässigen NP-Wert von {1}  auf dem Nadelbett {0}.";
            Context = new WeakReference<object>(context);
            BackReferenceStateSelections.SelectionQueries.Add(selectionQuery);
        }

        /// <summary>
        /// Required position, so exactly one pin is always recorded.
        /// </summary>
        public STG_StitchLengthExceedsMaxValueForDevidedCamMessage(
             string Needlebed,
            string MaxNpValue,
            object context,
            System.Collections.Generic.IEnumerable<string> selectionQueryList,
            Position<uint> pinPosition)
            : base(EvidenceMessageKind.STG,
                 ProcessUnitStrokeGenerationMessageKind.STG_StitchLengthExceedsMaxValueForDevidedCam,
                 true)
        {
            AddParameter("Needlebed", Needlebed.ToString());
            AddParameter("MaxNpValue", MaxNpValue.ToString());
            this.Needlebed = Needlebed;
            this.MaxNpValue = MaxNpValue;
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            DevelopmentMessage = "Mindestens eine der Maschenlängen in der Technikreihe übersteigt den zulässigen NP-Wert von {1}  auf dem Nadelbett {0}.";            
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(a => BackReferenceStateSelections.SelectionQueries.Add(a));
        }

        /// <summary>
        /// Tuple form, where each pin may carry its own ControlDataKind.
        /// </summary>
        public STG_StitchLengthExceedsMaxValueForDevidedCamMessage(
             string Needlebed,
            string MaxNpValue,
            object context,
            System.Collections.Generic.IEnumerable<string> selectionQueryList,
            System.Collections.Generic.IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)>? pinPositions)
            : base(EvidenceMessageKind.STG,
                 ProcessUnitStrokeGenerationMessageKind.STG_StitchLengthExceedsMaxValueForDevidedCam,
                 true)
        {
            AddParameter("Needlebed", Needlebed.ToString());
            AddParameter("MaxNpValue", MaxNpValue.ToString());
            this.Needlebed = Needlebed;
            this.MaxNpValue = MaxNpValue;
            DevelopmentMessage = "Mindestens eine der Maschenlängen in der Technikreihe übersteigt den zulässigen NP-Wert von {1}  auf dem Nadelbett {0}.";
            Context = new WeakReference<object>(context);
            selectionQueryList.ForEach(a => BackReferenceStateSelections.SelectionQueries.Add(a));
            // Null clears any existing pins, and an empty sequence leaves the list as it was.
            if (pinPositions != null)
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            else
                BackReferencePins.PinPositions.Clear();
        }

        /// <summary>
        /// Same string as the "Needlebed" parameter, written only by the constructors.
        /// </summary>
        public string Needlebed { get; private set; }
        /// <summary>
        /// Holds the limit exactly as passed, as a string. Nothing here parses or checks it as a
        /// number.
        /// </summary>
        public string MaxNpValue { get; private set; }
    }
}
