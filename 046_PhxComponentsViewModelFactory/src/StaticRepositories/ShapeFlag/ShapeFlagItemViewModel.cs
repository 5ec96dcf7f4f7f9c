/*
 * Wraps one form flag value as a list item with a translated caption, a normal and a white
 * indicator icon name, and a white indicator colour. The constructor stores the flag, fills the
 * caption and the icons from it, and sets the colour last. Both fill methods switch on the stored
 * flag and handle the same twelve flags. Each flag gets its own icon pair, while the two
 * knit-through-neck flags share one caption and differ only by icon.
 */
using System.Windows.Media;

using Phx.Components.Data.PatternData;

using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.ShapeFlag
{
    /// <summary>
    /// Defines the <see cref="ShapeFlagItemViewModel" />
    /// </summary>
    public class ShapeFlagItemViewModel : StaticRepositoryItem<Data.PatternData.FormFlags>, IShapeFlagItemViewModel
    {
        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="ShapeFlagItemViewModel"/> class.
        /// </summary>
        public ShapeFlagItemViewModel(Data.PatternData.FormFlags formFlags)
        {
            // The flag must be stored before the two fill methods, which both read Value.
            Value = formFlags;
            SetLanguageDependentProperties();
            SetFixedProperties();
            // IndicatorColor is set here rather than in SetFixedProperties, so it is White for
            // every flag, including one with no case in the switch.
            IndicatorColor = Colors.White;
        }

        #endregion

        #region Protected Functions

        /// <summary>
        /// The SetFixedProperties
        /// </summary>
        protected sealed override void SetFixedProperties()
        {
            // There is no default branch, so a flag without a case leaves both icon properties
            // untouched by this method. The element type items differ here, because they set a
            // fallback icon first.
            switch (Value)
            {
                case Data.PatternData.FormFlags.None:
                    // Every case forms the white icon name by appending "_White" to the normal
                    // icon name, so the two always belong to the same icon.
                    IndicatorIconResource = Icons.DeleteShapeSymbol16;
                    this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case Data.PatternData.FormFlags.BasicSeparation:
                    IndicatorIconResource = Icons.SeparateToolwinIcon16;
                    this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case Data.PatternData.FormFlags.BasicDockingLeft:
                    IndicatorIconResource = Icons.AllignLeftToolwin16;
                    this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case Data.PatternData.FormFlags.BasicDockingRight:
                    IndicatorIconResource = Icons.AllignRightToolwin16;
                    this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case Data.PatternData.FormFlags.BasicSuspendUp:
                    IndicatorIconResource = Icons.SuspendBottomToolwin16;
                    this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case Data.PatternData.FormFlags.BasicSuspendDown:
                    IndicatorIconResource = Icons.SuspendTopToolwin16;
                    this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case Data.PatternData.FormFlags.BasicGore:
                    IndicatorIconResource = Icons.GoreToolwinIcon16;
                    this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case Data.PatternData.FormFlags.BasicKnitThroughNeckLeft:
                    IndicatorIconResource = Icons.KnitThroughNeckLeft16;
                    this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case Data.PatternData.FormFlags.BasicKnitThroughNeckRight:
                    IndicatorIconResource = Icons.KnitThroughNeckRight16;
                    this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                // The last three flags name their icon resources with literal strings ending in 21
                // rather than Icons members ending in 16. The white name is still built by suffix,
                // so Fadeout gives "FadeoutToolwinIcon21_White".
                case Data.PatternData.FormFlags.Fadeout:
                    IndicatorIconResource = "FadeoutToolwinIcon21";
                    this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case Data.PatternData.FormFlags.BorderStitchLengthFront:
                    IndicatorIconResource = "BorderStitchLengthFrontToolwinIcon21";
                    this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case Data.PatternData.FormFlags.BorderStitchLengthRear:
                    IndicatorIconResource = "BorderStitchLengthRearToolwinIcon21";
                    this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
            }
        }

        /// <summary>
        /// Gets the LanguageDependetProperties
        /// </summary>
        protected sealed override void SetLanguageDependentProperties()
        {
            // Most keys are named after the matching tool window icons. The last five flags use
            // tooltip keys of the shape attribute symbols control instead.
            string resourceKey = string.Empty;
            switch (Value)
            {
                case Data.PatternData.FormFlags.None:
                    resourceKey = "DeleteShapeSymbolToolwinIcon";
                    break;
                case Data.PatternData.FormFlags.BasicSeparation:
                    resourceKey = "SeparateToolwinIcon";
                    break;
                case Data.PatternData.FormFlags.BasicDockingLeft:
                    resourceKey = "AlignLeftToolwinIcon";
                    break;
                case Data.PatternData.FormFlags.BasicDockingRight:
                    resourceKey = "AlignRightToolwinIcon";
                    break;
                case Data.PatternData.FormFlags.BasicSuspendUp:
                    resourceKey = "SuspendTopToolwinIcon";
                    break;
                case Data.PatternData.FormFlags.BasicSuspendDown:
                    resourceKey = "SuspendBottomToolwinIcon";
                    break;
                case Data.PatternData.FormFlags.BasicGore:
                    resourceKey = "GoreToolwinIcon";
                    break;
                // Left and right knit-through-neck use the same tooltip key, so their DisplayText
                // is identical and only the icon tells them apart in a list.
                case Data.PatternData.FormFlags.BasicKnitThroughNeckLeft:
                    resourceKey = "ShapeAttributeSymbolsControl_KnitThroughNeckTooltip";
                    break;
                case Data.PatternData.FormFlags.BasicKnitThroughNeckRight:
                    resourceKey = "ShapeAttributeSymbolsControl_KnitThroughNeckTooltip";
                    break;
                case Data.PatternData.FormFlags.Fadeout:
                    resourceKey = "ShapeAttributeSymbolsControl_FadeoutTooltip";
                    break;
                case Data.PatternData.FormFlags.BorderStitchLengthFront:
                    resourceKey = "ShapeAttributeSymbolsControl_BorderStitchLengthFrontTooltip";
                    break;
                case Data.PatternData.FormFlags.BorderStitchLengthRear:
                    resourceKey = "ShapeAttributeSymbolsControl_BorderStitchLengthRearTooltip";
                    break;
                // case Data.PatternData.FormFlags.Supported_Shape_Types: (other version)
                //     break;
                // case Data.PatternData.FormFlags.Supported_Ai_Actions: (other version)
                //     break;
                // case Data.PatternData.FormFlags.All: (other version)
                //     break;
            }
            // The caption is looked up in Translation when this runs and is stored as a string, so
            // it reflects the language active at that moment.
            DisplayText = Translation[resourceKey].ToString();
        }

        #endregion
    }
}
