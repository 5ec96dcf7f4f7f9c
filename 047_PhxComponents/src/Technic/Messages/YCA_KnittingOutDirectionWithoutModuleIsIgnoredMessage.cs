/*
 * Creates a YCA evidence message noting that the color parameter table gives a color a
 * knitting-out direction without a module, which the text says is then ignored. Unlike most
 * messages in this group, it passes false as the third base argument. The color is stored as the
 * Color parameter and property, and pins come from one position or a sequence.
 */
namespace Phx.Components.Technic.Messages
{
    using Phx.Components.Infrastructure;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.State;
    using System.Collections;
    using System.Collections.Generic;
    using Phx.Extensions;
    using System.Runtime.CompilerServices;

    /// <summary>
    /// Sealed; Color is assigned only in the constructors.
    /// </summary>
    public sealed class YCA_KnittingOutDirectionWithoutModuleIsIgnoredMessage : EvidenceMessage
    {
        /// <summary>
        /// Messagetext: In der Farbparameter-Tabelle ist für Farbe {0} eine Ausstrickrichtung ohne Modul vorgegeben. In diesen Fällen wird die Ausstrickrichtung ignoriert.
        /// Parameter:
        /// Color: Color
        /// BackReferences:
        /// YCA_KnittingOutDirectionWithoutModuleIsIgnoredMessage: Knitting Out Directions without defined Module are ignored
        /// User infos: Please contact support, mentioning this message
        /// </summary>
        public YCA_KnittingOutDirectionWithoutModuleIsIgnoredMessage(string Color, Phx.Components.Data.Position<uint> pinPosition)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_KnittingOutDirectionWithoutModuleIsIgnored, false)
        {
            // Color is a string, so ToString returns it unchanged; a null Color throws here.
            this.AddParameter("Color", Color.ToString());
            this.Color = Color;
            this.BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // The development text is German and carries one {0} placeholder matching the Color
            // parameter.
            this.DevelopmentMessage = "In der Farbparameter-Tabelle ist für Farbe {0} eine Ausstrickrichtung ohne Modul vorgegeben. In diesen Fällen wird die Ausstrickrichtung ignoriert.";
        }

        public YCA_KnittingOutDirectionWithoutModuleIsIgnoredMessage(string Color, IEnumerable<(uint? X, uint Y, ControlDataKind? ControlDataKind)> pinPositions)
            : base(EvidenceMessageKind.YCA, RecolorCommonFunctionsMessageKind.YCA_KnittingOutDirectionWithoutModuleIsIgnored, false)
        {
            this.AddParameter("Color", Color.ToString());
            this.Color = Color;
            // A non-null sequence is copied tuple by tuple; a null one clears the pin list,
            // leaving no back-references.
            if (pinPositions != null)
            {
                pinPositions.ForEach(a => this.BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                this.BackReferencePins.PinPositions.Clear();
            }

            this.DevelopmentMessage = "In der Farbparameter-Tabelle ist für Farbe {0} eine Ausstrickrichtung ohne Modul vorgegeben. In diesen Fällen wird die Ausstrickrichtung ignoriert.";
        }

        /// <summary>
        /// Color
        /// </summary>
		public string Color { get; private set; }

    }
}
