#nullable disable
using System.Collections.Generic;
using Phx.Components.Data;
using Phx.Components.Infrastructure;
using Phx.Extensions;

namespace Phx.Components.Technic.Messages
{
    ///<summary>
    /// For check preconditions in case of PRE_NeedleBedWidthWithSEN.
    ///</summary>
    public sealed class PRE_NeedleBedWidthWithSENMessage : EvidenceMessage
    {
        ///<summary>
        ///Constructing the message for check preconditions in case of PRE_NeedleBedWidthWithSEN.
        ///</summary>
        ///<param name="NumberOfSEN">Die Anzahl von SEN Bereichen im Muster</param>
        ///<param name="PatternWidth">Die gesamte Musterbreite der SEN Bereiche</param>
        ///<param name="NeedleBedWidth">Nadelbettbreite der Wirkbrett</param>
        ///<param name="pinPosition">positionX, positionY</param>
        public PRE_NeedleBedWidthWithSENMessage(int NumberOfSEN, int PatternWidth, int NeedleBedWidth, Position<uint> pinPosition) : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NeedleBedWidthWithSEN, true)
        {
            // Parameters are added as NumberOfSEN, PatternWidth, NeedleBedWidth, matching
            // placeholders {0}, {1} and {2} in the development message. Keep the two in step when
            // adding or reordering values.
            AddParameter("NumberOfSEN", NumberOfSEN.ToString() );
            AddParameter("PatternWidth", PatternWidth.ToString() );
            AddParameter("NeedleBedWidth", NeedleBedWidth.ToString() );
            this.NumberOfSEN = NumberOfSEN;
            this.PatternWidth = PatternWidth;
            this.NeedleBedWidth = NeedleBedWidth;
            // A single position becomes exactly one back-reference pin. It carries no control
            // kind, because the third tuple element defaults to null.
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, default));
            // With 3 SEN areas, width 1200 and bed 1000, the text would name 3 SEN-Bereiche, 1200
            // Nadeln and 1000 Nadeln in that order.
            this.DevelopmentMessage = "Muster hat {0} SEN-Bereiche. Die Gesamtbreite ({1} Nadeln) ist größer als die Nadelbettbreite ({2} Nadeln).";
        }

        ///<summary>
        ///Constructing the message for check preconditions in case of PRE_NeedleBedWidthWithSEN.
        ///</summary>
        ///<param name="NumberOfSEN">Die Anzahl von SEN Bereichen im Muster</param>
        ///<param name="PatternWidth">Die gesamte Musterbreite der SEN Bereiche</param>
        ///<param name="NeedleBedWidth">Nadelbettbreite der Wirkbrett</param>
        ///<param name="pinPositions">list of (positionX, positionY)</param>
        public PRE_NeedleBedWidthWithSENMessage(int NumberOfSEN, int PatternWidth, int NeedleBedWidth, IEnumerable<(uint? posx, uint posy, Data.PatternData.State.ControlDataKind? controlKind)> pinPositions) : base(EvidenceMessageKind.PRE, CheckPreConditionsMessageKind.PRE_NeedleBedWidthWithSEN, true)
        {
            AddParameter("NumberOfSEN", NumberOfSEN.ToString() );
            AddParameter("PatternWidth", PatternWidth.ToString() );
            AddParameter("NeedleBedWidth", NeedleBedWidth.ToString() );
            this.NumberOfSEN = NumberOfSEN;
            this.PatternWidth = PatternWidth;
            this.NeedleBedWidth = NeedleBedWidth;
            // A null list is accepted and leaves the message without back-reference pins instead
            // of throwing. Otherwise positions are appended in the order the sequence yields them.
            if ( pinPositions != null )
            {
                pinPositions.ForEach( a => this.BackReferencePins.PinPositions.Add( a ) );
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }
            this.DevelopmentMessage = "Muster hat {0} SEN-Bereiche. Die Gesamtbreite ({1} Nadeln) ist größer als die Nadelbettbreite ({2} Nadeln).";
        }

        ///<summary>
        ///Die Anzahl von SEN Bereichen im Muster
        ///</summary>
        public int NumberOfSEN { get; private set; }
        ///<summary>
        ///Die gesamte Musterbreite der SEN Bereiche
        ///</summary>
        public int PatternWidth { get; private set; }
        ///<summary>
        ///Nadelbettbreite der Wirkbrett
        ///</summary>
        public int NeedleBedWidth { get; private set; }
    }
}
