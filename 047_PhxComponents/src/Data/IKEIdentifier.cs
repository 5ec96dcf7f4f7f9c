using System.Collections;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.State;
using System.Runtime.InteropServices;

namespace Phx.Components.Data
{
    /// <summary>
    /// Dieses Interface vereinfacht es, nach einzelnen KE zu suchen.
    /// </summary>
    [Guid("27CA80F3-2BFF-4A7F-A2EB-8E63C5426B0D")]
    public interface IKEIdentifier
    {
        /// <summary>
        /// Diese Methode analysiert den gewählten KE-Punkt.
        /// </summary>
        /// <returns>Liste aller KE-Punkte welche im Rechteck liegen.</returns>
        BitArray[] Identify(IStateDataBase state, IRegionizedModuleData module, int rowNo, int needleNo, bool extendToRectangle);

        /// <summary>
        /// These four bounds take no arguments, so they are state held by the identifier, not
        /// answers to one query. They describe the rectangle that Identify works with.
        /// </summary>
        int EncirclingRectangleFirstRow { get; }

        int EncirclingRectangleLastRow { get; }

        int EncirclingRectangleFirstNeedle { get; }

        int EncirclingRectangleLastNeedle { get; }
    }
}
