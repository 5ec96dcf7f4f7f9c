/*
 * Defines three property-key enums, one each for base, comb and clamp, and start settings. Each
 * enum opens with Version at value 0, so a default-initialized key of any of them reads as
 * Version.
 */
using System;
using System.Security.Cryptography;
using System.Windows;

namespace Phx.Components.UI.Dialogs.Pattern.NewPattern
{
    public enum BaseProperties 
    { 
        Version, 
        PatternHeight, 
        PatternWidth, 
        KnittingTechnology,
        FabricType,
        YarnColor,
        FillKnittingAction,
        /// <summary>
        /// UnevenNeedleCount is the last member, value 7; the trailing comma adds no member.
        /// </summary>
        UnevenNeedleCount,
    }

    public enum CombClampProperties
    {
        Version,
        CombUsage,
        IsCombthreadModule,
        IsClampingAtCastOff,
        UseClamp,
        UsePickupAfterPressOff,
        PickupAfterPressOffKnittingElement
    }

    public enum StartProperties
    {

        Version,
        StartKnittingElement,
        StartRowRangeMarks,
        DoublingKnittingElement,
        DoublingExceedsLeft,
        DoublingExceedsRight,
        IsDoublingExceedsSameValueBothSides,
        InverseDoublingKnittingElement,
        InverseDoublingWidthLeft,
        InverseDoublingWidthRight,
        /// <summary>
        /// UseDoubling is value 10; members use implicit numbering, so inserting one earlier
        /// changes the value of every later member.
        /// </summary>
        UseDoubling,
        UseInverseDoubling,
        DoublingStepAutoMoveMode,
        DoublingShapeOverlapWidthNarrowing,
        DoublingShapeNarrowingLook,
        DoublingDistanceToEachOtherFixedValue,
        DoublingDistanceToEachOtherMode,
        DoublingDistanceToMiddleFixedValue,
        DoublingDistanceToMiddleMode
    }
}
