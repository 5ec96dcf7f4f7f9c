using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using System.Collections.Generic;

namespace Phx.Components.Business.Messages
{
    /// <summary>
    ///     Class <see cref="KWB_LayerDefinitionForShapeWrongMessage" />.
    /// </summary>
    public sealed class KWB_LayerDefinitionForShapeWrongMessage : EvidenceMessage
    {
        #region Constructors

        /// <summary>
        ///     Initializes a new instance of the <see cref="KWB_LayerDefinitionForShapeWrongMessage" /> class.
        /// </summary>
        /// <param name="RowNumber">The row number.</param>
        /// <param name="ColumnNumber">The column number.</param>
        /// <param name="pinPosition">The position of the pin.</param>
        public KWB_LayerDefinitionForShapeWrongMessage(int RowNumber, int ColumnNumber, Position<uint> pinPosition)
            : base(EvidenceMessageKind.KWB, KwShapeToRasterformMessageKind.KWB_LayerDefinitionForShapeWrong, false)
        {
            // Row and column are stored as text in the order {0} and then {1}, so the two
            // AddParameter calls must stay in this order to match the placeholders.
            AddParameter("RowNumber", RowNumber.ToString());
            AddParameter("ColumnNumber", ColumnNumber.ToString());
            // The numbers are also kept as ints, and negative values are not rejected.
            this.RowNumber = RowNumber;
            this.ColumnNumber = ColumnNumber;

            // Exactly one pin with no kind is recorded.
            BackReferencePins.PinPositions.Add((pinPosition.X, pinPosition.Y, null));
            // "Reihe {0} Spalte {1}" expects the row first and the column second.
            DevelopmentMessage = @"Die Lageninformation des Schnitts in Reihe {0} Spalte {1} ist nicht konsistent.";
        }

        /// <summary>
        ///     Initializes a new instance of the <see cref="KWB_LayerDefinitionForShapeWrongMessage" /> class.
        /// </summary>
        /// <param name="RowNumber">The row number.</param>
        /// <param name="ColumnNumber">The column number.</param>
        /// <param name="pinPositions">The positions of the pins.</param>
        public KWB_LayerDefinitionForShapeWrongMessage(int RowNumber, int ColumnNumber, IEnumerable<(uint? X, uint Y, ControlDataKind? Kind)> pinPositions)
            : base(EvidenceMessageKind.KWB, KwShapeToRasterformMessageKind.KWB_LayerDefinitionForShapeWrong, false)
        {
            // The parameter order must match the {0}/{1} placeholders in the development text.
            AddParameter("RowNumber", RowNumber.ToString());
            AddParameter("ColumnNumber", ColumnNumber.ToString());
            this.RowNumber = RowNumber;
            this.ColumnNumber = ColumnNumber;

            // An empty sequence passes this check and adds no pins. Only null reaches the else
            // branch.
            if (pinPositions is not null is true)
            {
                // Tuples are added in order with their kinds, and duplicates are kept.
                pinPositions.ForEach(a => BackReferencePins.PinPositions.Add(a));
            }
            else
            {
                // Null input produces an empty pin list instead of an exception.
                BackReferencePins.PinPositions.Clear();
            }

            DevelopmentMessage = @"Die Lageninformation des Schnitts in Reihe {0} Spalte {1} ist nicht konsistent.";
        }

        #endregion Constructors

        #region Properties

        /// <summary>
        /// Get the <see cref="RowNumber"/> property.
        /// </summary>
        public int RowNumber { get; private set; }

        /// <summary>
        /// Get the <see cref="ColumnNumber"/> property.
        /// </summary>
        public int ColumnNumber { get; private set; }
        #endregion Properties
    }
}
