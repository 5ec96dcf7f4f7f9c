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
            Value = formFlags;
            SetLanguageDependentProperties();
            SetFixedProperties();
            // The indicator color is set after the icons, and is white for every symbol.
            IndicatorColor = Colors.White;
        }

        #endregion

        #region Protected Functions

        /// <summary>
        /// The SetFixedProperties
        /// </summary>
        protected sealed override void SetFixedProperties()
        {
            // Each symbol sets its icon and a white variant formed by adding "_White" to the icon
            // name; for example "FadeoutToolwinIcon21" becomes "FadeoutToolwinIcon21_White". A
            // resource with that exact name has to exist.
            switch (Value)
            {
                case Data.PatternData.FormFlags.None:
                    IndicatorIconResource = Icons.DeleteShapeSymbol16;
                    this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case Data.PatternData.FormFlags.Broken:
                    IndicatorIconResource = Icons.SeparateToolwinIcon16;
                    this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case Data.PatternData.FormFlags.Left_Narrow:
                    IndicatorIconResource = Icons.AllignLeftToolwin16;
                    this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case Data.PatternData.FormFlags.Right_Narrow:
                    IndicatorIconResource = Icons.AllignRightToolwin16;
                    this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case Data.PatternData.FormFlags.Left_Bound:
                    IndicatorIconResource = Icons.SuspendBottomToolwin16;
                    this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case Data.PatternData.FormFlags.Right_Bound:
                    IndicatorIconResource = Icons.SuspendTopToolwin16;
                    this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case Data.PatternData.FormFlags.Left_Through:
                    IndicatorIconResource = Icons.GoreToolwinIcon16;
                    this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case Data.PatternData.FormFlags.Nick_Left_Start:
                    IndicatorIconResource = Icons.KnitThroughNeckLeft16;
                    this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case Data.PatternData.FormFlags.Nick_Right_Start:
                    IndicatorIconResource = Icons.KnitThroughNeckRight16;
                    this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                // These last three cases use literal resource names instead of Icons members, so
                // renaming the resources has to be done here by hand.
                case Data.PatternData.FormFlags.FadeToCC:
                    IndicatorIconResource = "FadeoutToolwinIcon21";
                    this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case Data.PatternData.FormFlags.RipsStitchFront:
                    IndicatorIconResource = "BorderStitchLengthFrontToolwinIcon21";
                    this.IndicatorWhiteIconResource = IndicatorIconResource + "_White";
                    break;
                case Data.PatternData.FormFlags.RipsStitchBack:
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
            string resourceKey = string.Empty;
            // The three group values have no key of their own, so their label comes from the
            // lookup of an empty key; they are never placed in the shown list.
            switch (Value)
            {
                case Data.PatternData.FormFlags.None:
                    resourceKey = "DeleteShapeSymbolToolwinIcon";
                    break;
                case Data.PatternData.FormFlags.Broken:
                    resourceKey = "SeparateToolwinIcon";
                    break;
                case Data.PatternData.FormFlags.Left_Narrow:
                    resourceKey = "AlignLeftToolwinIcon";
                    break;
                case Data.PatternData.FormFlags.Right_Narrow:
                    resourceKey = "AlignRightToolwinIcon";
                    break;
                // Left_Bound uses the SuspendTop label with the SuspendBottom icon, and
                // Right_Bound the reverse; the label and icon switches have to be edited together
                // to keep each pairing as it is.
                case Data.PatternData.FormFlags.Left_Bound:
                    resourceKey = "SuspendTopToolwinIcon";
                    break;
                case Data.PatternData.FormFlags.Right_Bound:
                    resourceKey = "SuspendBottomToolwinIcon";
                    break;
                case Data.PatternData.FormFlags.Left_Through:
                    resourceKey = "GoreToolwinIcon";
                    break;
                // Both neck start sides share one tooltip key, so only their icons tell them
                // apart.
                case Data.PatternData.FormFlags.Nick_Left_Start:
                    resourceKey = "ShapeAttributeSymbolsControl_KnitThroughNeckTooltip";
                    break;
                case Data.PatternData.FormFlags.Nick_Right_Start:
                    resourceKey = "ShapeAttributeSymbolsControl_KnitThroughNeckTooltip";
                    break;
                case Data.PatternData.FormFlags.FadeToCC:
                    resourceKey = "ShapeAttributeSymbolsControl_FadeoutTooltip";
                    break;
                case Data.PatternData.FormFlags.RipsStitchFront:
                    resourceKey = "ShapeAttributeSymbolsControl_BorderStitchLengthFrontTooltip";
                    break;
                case Data.PatternData.FormFlags.RipsStitchBack:
                    resourceKey = "ShapeAttributeSymbolsControl_BorderStitchLengthRearTooltip";
                    break;
                case Data.PatternData.FormFlags.Supported_Shape_Types:
                    break;
                case Data.PatternData.FormFlags.Supported_Ai_Actions:
                    break;
                case Data.PatternData.FormFlags.All:
                    break;
            }
            // The label is read once at construction and changes only when this method runs again.
            DisplayText = Translation[resourceKey].ToString();
        }

        #endregion
    }
}
