/*
 * Carries the inputs and results of one jag calculation as public mutable fields, with no
 * behaviour of its own.
 */
using Phx.Components.Data.PatternData.Shape;

namespace Phx.Components.Business
{
    public class JagCalculationInfo
    {
        public ShapeMultiStepJagType JagType;
        public ushort CountOfDarts;
        public ushort JagNeedlesWithoutSlope;
        public bool HitTargetPointExactly;
        /// <summary>
        /// The explicit zero initialisers here and below match the default for ushort and bool, so
        /// removing them changes nothing.
        /// </summary>
        public ushort JagDistanceToCenter = 0;
        public bool IsJagNarrowingsAtTheOutside;
        public ushort PleatCount;
        public ushort CountPleatStepsFairIsle;
        public ushort PleatWidth;
        public ShapeNarrowingLook NarrowingLook;
        public ushort TotalNarrowingRowsOfMainShapeLine = 0;
        public ushort IndexOfNarrowingRowOfMainShapeLine = 0;
        public ushort BorderStepWidth = 0;
        public ushort BorderStepWidthLastStep = 0;
        /// <summary>
        /// Unlike the ushort counts, this is a signed int, so it can hold negative values.
        /// </summary>
        public int StartNeedleFirstStep;
        public bool IsJagCalculationSuccessfull = false;
    }

}
