/*
 * Declares private nested types for the cache: a byte-sized enum of form module kinds and a struct
 * grouping foreground and background symbols, brushes and dot flags for a needle action.
 */
using System.Windows;
using System.Windows.Media;

namespace Phx.Components.Data.Vectors;

internal partial class KnitVectorCache2 : IKnitVectorCache2
{
    #region Enums

    private enum FormModuleKind : byte
    {
        /// <summary>
        /// Zero makes Undefined the value of any default-initialised field or array element of this
        /// enum.
        /// </summary>
        Undefined = 0,
        Narrowing,
        MultiNarrowing,
        Widening,
        MultiWidening,
        BindOff,
        Marking,
        TechnikFormModule
    }

    #endregion
    #region Structs

    /// <summary>
    /// Fields are public and mutable, so a copy made by assignment changes independently of the
    /// original.
    /// </summary>
    private struct NeedleActionSymbolAttributes
    {
        public string foregroundSymbolDesign;
        public string foregroundSymbolTechnic;
        public Brush foregroundBrush;
        public double foregroundAngle;
        public string backgroundSymbolDesign;
        public string backgroundSymbolTechnic;
        public Brush backgroundBrush;
        public bool isFrontDotDesign;
        public bool isFrontDotTechnic;
        public bool isRearDotDesign;
        public bool isRearDotTechnic;
        public bool isInvalidSymbol;
        public bool preventMoving;
    }

    #endregion
}
