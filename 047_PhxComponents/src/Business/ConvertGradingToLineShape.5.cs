/*
 * Decides whether a left and a right shape line carry the same attributes by comparing their
 * function type, flags, fade-out, narrowing, widening, bind-off, gore and stitch-length border
 * settings one property at a time. The static helper reads only its two arguments and keeps no
 * state. The comparison is symmetric, since swapping the arguments gives the same result.
 */
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.Tables;

namespace Phx.Components.Business
{
    internal partial class ConvertGradingToLineShape : IConvertGradingToLineShape
    {
        /// <summary>
        /// Check if the attributes of two lines are the same
        /// </summary>
        private static bool SameAttributesLeftAndRight(ITableItemRefShapeLine leftLine,
            ITableItemRefShapeLine rightLine)
        {
            // Each check returns false at the first difference, so properties after a mismatch are
            // never read.
            if (leftLine.ShapeLineFunctionType != rightLine.ShapeLineFunctionType)
                return false;

            if (leftLine.IsDynamicLineFunction != rightLine.IsDynamicLineFunction)
                return false;

            if (leftLine.IsMultiStep != rightLine.IsMultiStep)
                return false;

            // Fade-out identity is compared through both the knitting-element and pattern-element
            // filling keys. Both must match, along with the width and flag settings that follow.
            if (leftLine.FadeOut.FillingKnittingElementKeyOrId !=
                rightLine.FadeOut.FillingKnittingElementKeyOrId)
                return false;
            if (leftLine.FadeOut.FillingPatternElementKeyOrId != rightLine.FadeOut.FillingPatternElementKeyOrId)
                return false;
            // Values cast to int? are compared as nullable ints. Two nulls count as equal, while a
            // null against any number counts as different. For example, widths 3 and 3 pass, but
            // null and 0 do not.
            if ((int?) leftLine.FadeOut.Width != (int?) rightLine.FadeOut.Width)
                return false;
            if (leftLine.FadeOut.IsNoFadeOutInJacquards != rightLine.FadeOut.IsNoFadeOutInJacquards)
                return false;
            if (leftLine.FadeOut.IsNoOverwriteOfCaColor != rightLine.FadeOut.IsNoOverwriteOfCaColor)
                return false;
            if (leftLine.FadeOut.JacquardFillingKnittingElementKeyOrId !=
                rightLine.FadeOut.JacquardFillingKnittingElementKeyOrId)
                return false;
            if ((int?) leftLine.FadeOut.JacquardWidth != (int?) rightLine.FadeOut.JacquardWidth)
                return false;
            if (leftLine.FadeOut.KnittingElementOffsetX != rightLine.FadeOut.KnittingElementOffsetX)
                return false;
            if (leftLine.Narrowing.FillingUnionKeyOrId != rightLine.Narrowing.FillingUnionKeyOrId)
                return false;
            if ((int?) leftLine.Narrowing.Width != (int?) rightLine.Narrowing.Width)
                return false;
            // The look settings are compared as nullable enums, with the same null rules as the
            // nullable widths.
            if ((ShapeNarrowingLook?) leftLine.Narrowing.ShapeNarrowingLook !=
                (ShapeNarrowingLook?) rightLine.Narrowing.ShapeNarrowingLook)
                return false;

            // For multi-step narrowing, the filling key, look and overlap width take part. Width
            // is not checked here, unlike for single-step narrowing.
            if (leftLine.MultiStepNarrowing.FillingUnionKeyOrId !=
                rightLine.MultiStepNarrowing.FillingUnionKeyOrId)
                return false;
            if ((ShapeNarrowingLook?) leftLine.MultiStepNarrowing.ShapeNarrowingLook !=
                (ShapeNarrowingLook?) rightLine.MultiStepNarrowing.ShapeNarrowingLook)
                return false;
            if ((ShapeOverlapWidthNarrowing?) leftLine.MultiStepNarrowing.ShapeOverlapWidthNarrowing !=
                (ShapeOverlapWidthNarrowing?) rightLine.MultiStepNarrowing.ShapeOverlapWidthNarrowing)
                return false;
            if (leftLine.Widening.FillingUnionKeyOrId != rightLine.Widening.FillingUnionKeyOrId)
                return false;
            if ((int?) leftLine.Widening.Width != (int?) rightLine.Widening.Width)
                return false;
            if ((ShapeOverlapWidthWidening?) leftLine.Widening.ShapeOverlapWidthWidening !=
                (ShapeOverlapWidthWidening?) rightLine.Widening.ShapeOverlapWidthWidening)
                return false;

            // Of the multi-step widening settings, only the filling union key takes part in the
            // comparison.
            if (leftLine.MultiStepWidening.FillingUnionKeyOrId !=
                rightLine.MultiStepWidening.FillingUnionKeyOrId)
                return false;
            if (leftLine.BindOffKnittingElement != rightLine.BindOffKnittingElement)
                return false;
            if (leftLine.IsGoreKnitting != rightLine.IsGoreKnitting)
                return false;
            // The gore settings for the main line are compared even when IsGoreKnitting is false
            // on both lines. Two non-gore lines with different gore data therefore still count as
            // different.
            if (leftLine.GoreDataForMainLine.IsAlignNumberOfRows != rightLine.GoreDataForMainLine.IsAlignNumberOfRows)
                return false;
            if (leftLine.GoreDataForMainLine.IsBindOff != rightLine.GoreDataForMainLine.IsBindOff)
                return false;
            if (leftLine.GoreDataForMainLine.NumberOfRowsAdditional !=
                rightLine.GoreDataForMainLine.NumberOfRowsAdditional)
                return false;
            if (leftLine.GoreDataForMainLine.NumberOfRowsInGore !=
                rightLine.GoreDataForMainLine.NumberOfRowsInGore)
                return false;
            // The border keys use their type's Equals method rather than the == operator. Their
            // equality is whatever that Equals defines.
            if (!leftLine.StitchLengthBorderKeyFront.Equals(rightLine.StitchLengthBorderKeyFront))
                return false;
            if (!leftLine.StitchLengthBorderKeyRear.Equals(rightLine.StitchLengthBorderKeyRear))
                return false;
            if ((int?) leftLine.StitchLengthBorderWidthFront != (int?) rightLine.StitchLengthBorderWidthFront)
                return false;
            if ((int?) leftLine.StitchLengthBorderWidthRear != (int?) rightLine.StitchLengthBorderWidthRear)
                return false;

            // This is reached only when every compared property matched.
            return true;
        }
    }
}
