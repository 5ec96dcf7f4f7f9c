namespace Phx.Components.Business
{
    using System.Diagnostics;
    using Phx.Components.Data.PatternData.Shape;
    using Phx.Components.Data.PatternData.Tables;

    /// <summary>
    /// The debugger shows the item as row index, step index and distance, for example "5.2 = -3".
    /// </summary>
    [DebuggerDisplay("MultiStepNarrowingItemRef: {SteppingRowIndex}.{Index} = {Distance}")]
    internal class CalculatedMultiStepItem : ICalculatedMultiStepItem
    {
        #region Properties
        /// <summary>
        /// Gets or sets the Distance.
        /// </summary>
        public short Distance { get; set; }

        /// <summary>
        /// Gets or sets the ShapeNarrowingLook.
        /// </summary>
        public ShapeNarrowingLook ShapeNarrowingLook { get; set; }

        /// <summary>
        /// Gets or sets the ShapeOverlapWidthNarrowing.
        /// </summary>
        public ShapeOverlapWidthNarrowing ShapeOverlapWidthNarrowing { get; set; }

        /// <summary>
        /// Gets or sets the ShapeOverlapWidthWidening.
        /// </summary>
        public ShapeOverlapWidthWidening ShapeOverlapWidthWidening { get; set; }

        /// <summary>
        /// Gets or sets the Side.
        /// </summary>
        public MultiStepSide Side { get; set; }

        /// <summary>
        /// Gets or sets the Index.
        /// </summary>
        public ushort Index { get; set; }

        /// <summary>
        /// Gets or sets the SteppingRowIndex.
        /// </summary>
        public ushort SteppingRowIndex { get; set; }
        #endregion

        #region Methods          
        /// <summary>
        /// Kopiere den Eintrag in <code>target</code>.
        /// </summary>
        /// <param name="target">Ziel-Multi-Step-Eintrag.</param>
        public void CopyTo(IMultiStepNarrowingItemRef target)
        {
            target.Distance = this.Distance;
            target.ShapeOverlapWidthNarrowing = this.ShapeOverlapWidthNarrowing;
            target.Side = this.Side;
            target.Index = this.Index;
            target.SteppingRowIndex = this.SteppingRowIndex;
            target.ShapeNarrowingLook = this.ShapeNarrowingLook;
        }

        /// <summary>
        /// Kopiere den Eintrag in <code>target</code>.
        /// </summary>
        /// <param name="target">Ziel-Multi-Step-Eintrag.</param>
        public void CopyTo(IMultiStepWideningItemRef target)
        {
            // Distance is signed, so a negative value is copied unchanged.
            target.Distance = this.Distance;
            target.ShapeOverlapWidthWidening = this.ShapeOverlapWidthWidening;
            target.Side = this.Side;
            target.Index = this.Index;
            target.SteppingRowIndex = this.SteppingRowIndex;
        }
        #endregion
    }
}
