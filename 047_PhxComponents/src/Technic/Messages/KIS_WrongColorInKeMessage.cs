/*
 * Creates the KIS evidence message for a knitting element that contains colors of an invalid color
 * type. Both constructors add two parameters, keName then colorIndices, and keep them in matching
 * properties. They then attach pin positions and set a development text whose {0} and {1} slots
 * follow that parameter order.
 */
#region Usings

using System.Collections.Generic;

using EvidenceMessage = Phx.Components.Infrastructure.EvidenceMessage;
using EvidenceMessageKind = Phx.Components.Infrastructure.EvidenceMessageKind;
using State = Phx.Components.Data.PatternData.State;
using Phx.Extensions;
using Phx.Components.Data;

#endregion

namespace Phx.Components.Technic.Messages
{
    public sealed class KIS_WrongColorInKeMessage : EvidenceMessage
    {
        #region Constructors

        public KIS_WrongColorInKeMessage(
            string keName,
            string colorIndices,
            Position<uint> pinPosition)
            : base(EvidenceMessageKind.KIS, ProcessUnitKnitInBeforeStartMessageKind.KIS_WrongColorInKe, true)
        {
            AddParameter(nameof(keName), keName.ToString());
            // colorIndices is a single string and goes through ToString too, so it must not be
            // null either.
            AddParameter(nameof(colorIndices), colorIndices.ToString());
            this.keName = keName;
            this.colorIndices = colorIndices;
            // The position tuple gets a null third element, since a single pin has no control-data
            // kind.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));

            DevelopmentMessage = "Das Strickelement {0} enthält Farben mit ungültigem Farb-Typ: {1}";
        }
        public KIS_WrongColorInKeMessage(
            string keName,
            string colorIndices,
            IEnumerable<(uint?, uint, State.ControlDataKind?)> pinPositions)
            : base(EvidenceMessageKind.KIS, ProcessUnitKnitInBeforeStartMessageKind.KIS_WrongColorInKe, true)
        {
            AddParameter(nameof(keName), keName.ToString());
            AddParameter(nameof(colorIndices), colorIndices.ToString());
            this.keName = keName;
            this.colorIndices = colorIndices;
            // Null input clears the pin list; otherwise the supplied tuples are added.
            if(pinPositions != null)
            {
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                BackReferencePins.PinPositions.Clear();
            }
            DevelopmentMessage = "Das Strickelement {0} enthält Farben mit ungültigem Farb-Typ: {1}";
        }

        #endregion

        #region Parameters

        
        public string keName
        {
            get;
            private set;
        }

        
        /// <summary>
        /// Holds the index text exactly as received; no parsing happens here.
        /// </summary>
        public string colorIndices
        {
            get;
            private set;
        }

        #endregion
    }
}
