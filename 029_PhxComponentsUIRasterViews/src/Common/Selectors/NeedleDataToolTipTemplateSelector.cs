#region Using

using System.Windows;
using System.Windows.Controls;

using Phx.Components.UI.RasterViews.ViewModels.ToolTips;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip;

#endregion

namespace Phx.Components.UI.RasterViews.Common.Selectors
{
    /// <summary>
    ///     Selector für die erforderlichen DataTemplates des Tooltips im DrawingView
    /// </summary>
    public class NeedleDataToolTipTemplateSelector : DataTemplateSelector
    {
        #region Overrides of DataTemplateSelector

        /// <inheritdoc />
        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // The Type value is cast to a different enum depending on Category, so Category
            // decides how the same number is read.
            if (item is NeedleDataToolTipItemViewModel needleDataToolTipItemViewModel)
            {
                var viewModel = needleDataToolTipItemViewModel;
                switch (viewModel.ToolTipConfigurationItemViewModel.Category)
                {
                case ToolTipConfigurationCategory.NeedleData:
                    // Stitch length for general and for jacquard share one template, and so do
                    // their second stitch lengths.
                    switch ((ToolTipConfigurationNeedleKind)viewModel.ToolTipConfigurationItemViewModel.Type)
                    {
                    case ToolTipConfigurationNeedleKind.Color:
                        return ColorDataTemplate;
                    case ToolTipConfigurationNeedleKind.NeedleAction:
                        return NeedleActionDataTemplate;
                    case ToolTipConfigurationNeedleKind.Symbol:
                        return SymbolDataTemplate;
                    case ToolTipConfigurationNeedleKind.NeedleRangeMark:
                        return NeedleRangeMarkDataTemplate;
                    case ToolTipConfigurationNeedleKind.StitchLengthFront:
                    case ToolTipConfigurationNeedleKind.StitchLengthRear:
                        return StitchLengthDataTemplate;
                    case ToolTipConfigurationNeedleKind.StitchLengthSecondFront:
                    case ToolTipConfigurationNeedleKind.StitchLengthSecondRear:
                        return StitchLengthSecondDataTemplate;
                    case ToolTipConfigurationNeedleKind.KnittingElementName:
                        return KnittingElementDataTemplate;
                    case ToolTipConfigurationNeedleKind.ShapeName:
                        return ShapeNameDataTemplate;
                    case ToolTipConfigurationNeedleKind.Jacquard:
                        return JacquardDataTemplate;
                    case ToolTipConfigurationNeedleKind.WarpYcColorKey:
                        return WarpYcColorKeyDataTemplate;
                    case ToolTipConfigurationNeedleKind.WarpRotation:
                        return WarpRotationDataTemplate;
                    }

                    // A needle kind not listed breaks out to the string template at the end.
                    break;
                case ToolTipConfigurationCategory.ControlData:
                    // Several numeric kinds share DefaultDataTemplate, and the counts of lowered
                    // and knitted reuse the stitch length templates.
                    switch ((ToolTipConfigurationControlKind)viewModel.ToolTipConfigurationItemViewModel.Type)
                    {
                    // case ToolTipConfigurationControlKind.RollNumber: (other version)
                    // case ToolTipConfigurationControlKind.Note: (other version)
                        // return StringDataTemplate;
                    // case ToolTipConfigurationControlKind.PartNumber: (other version)
                    // case ToolTipConfigurationControlKind.PartsRepeatNumber: (other version)
                    // case ToolTipConfigurationControlKind.StartFlankNumber: (other version)
                    // case ToolTipConfigurationControlKind.RepeatNumber: (other version)
                    // case ToolTipConfigurationControlKind.RapportNumber: (other version)
                    // case ToolTipConfigurationControlKind.StartRapportNumber: (other version)
                    // case ToolTipConfigurationControlKind.RapportLength: (other version)
                        // return DefaultDataTemplate;
                    // case ToolTipConfigurationControlKind.MainTakeDown: (other version)
                        // return TakeDownMainDataTemplate;
                    // case ToolTipConfigurationControlKind.FullDetailedMainTakeDown: (other version)
                        // return DefaultDataTemplate;
                    // case ToolTipConfigurationControlKind.AuxiliaryTakeDown: (other version)
                        // return TakeDownAuxiliaryDataTemplate;
                    // case ToolTipConfigurationControlKind.FullDetailedAuxiliaryTakeDown: (other version)
                        // return DefaultDataTemplate;
                    case ToolTipConfigurationControlKind.CarriageSpeed:
                        return CarriageSpeedDataTemplate;
                    // case ToolTipConfigurationControlKind.NumberOfLowered: (other version)
                    // case ToolTipConfigurationControlKind.NumberOfKnitted: (other version)
                        // return StitchLengthDataTemplate;
                    // case ToolTipConfigurationControlKind.SecondNumberOfLowered: (other version)
                    // case ToolTipConfigurationControlKind.SecondNumberOfKnitted: (other version)
                        // return StitchLengthSecondDataTemplate;
                    // case ToolTipConfigurationControlKind.NumberOfGripper: (other version)
                    // case ToolTipConfigurationControlKind.NumberOfReleasingWheels: (other version)
                        // return ReclaimingDataTemplate;
                    // case ToolTipConfigurationControlKind.CycleNumber: (other version)
                        // return CycleDataTemplate;
                    case ToolTipConfigurationControlKind.RackingCorrection:
                        return RackingCorrectionDataTemplate;
                    // Additional correction 2 maps to the front template and 1 to the rear, as
                    // written here.
                    // case ToolTipConfigurationControlKind.AdditionalRackingCorrection2: (other version)
                        // return RackingCorrectionAdditionalFrontDataTemplate;
                    // case ToolTipConfigurationControlKind.AdditionalRackingCorrection1: (other version)
                        // return RackingCorrectionAdditionalRearDataTemplate;
                    // case ToolTipConfigurationControlKind.RowNumber: (other version)
                    // case ToolTipConfigurationControlKind.StitchSize: (other version)
                        // return DefaultDataTemplate;
                    case ToolTipConfigurationControlKind.Yci:
                        return YciDataTemplate;
                    case ToolTipConfigurationControlKind.Ypi:
                        return YpiDataTemplate;
                    case ToolTipConfigurationControlKind.Ycs:
                        return YcsDataTemplate;
                    }

                    break;
                case ToolTipConfigurationCategory.Drawing:
                    switch ((ToolTipConfigurationDrawingType)viewModel.ToolTipConfigurationItemViewModel.Type)
                    {
                    // case ToolTipConfigurationDrawingType.CellSize: (other version)
                    // case ToolTipConfigurationDrawingType.RowHeight: (other version)
                        // return DrawingToolSizeTemplate;
                    // case ToolTipConfigurationDrawingType.KnittingElementCount: (other version)
                        // return DrawingToolSizeKnittingElementCountTemplate;
                    }

                    // Drawing types not listed here also fall through to the string template.
                    break;
                }
            }

            // Unlike the other selectors, this one never returns the base result: unknown items
            // and unmatched kinds always get the string template.
            return StringDataTemplate;
        }
        #endregion

        #region Public Properties

        /// <summary>
        ///     DataTemplate für Tooltips Carriagespeed
        /// </summary>
        public DataTemplate CarriageSpeedDataTemplate { get; set; }

        /// <summary>
        ///     DataTemplate für Tooltips "Color"
        /// </summary>
        public DataTemplate ColorDataTemplate { get; set; }

        /// <summary>
        ///     DataTemplate für NeedleActions
        /// </summary>
        public DataTemplate NeedleActionDataTemplate { get; set; }

        /// <summary>
        ///     DataTemplate für Tooltips Symbol
        /// </summary>
        public DataTemplate SymbolDataTemplate { get; set; }

        /// <summary>
        ///     DataTemplate für Tooltips NeedleRangemark
        /// </summary>
        public DataTemplate NeedleRangeMarkDataTemplate { get; set; }

        /// <summary>
        ///     DataTemplate für Tooltips Cycle
        /// </summary>
        public DataTemplate CycleDataTemplate { get; set; }

        /// <summary>
        ///     DataTemplate für Tooltips Default
        /// </summary>
        public DataTemplate DefaultDataTemplate { get; set; }

        /// <summary>
        ///     DataTemplate für Tooltips Jacquard
        /// </summary>
        public DataTemplate JacquardDataTemplate { get; set; }

        /// <summary>
        ///     DataTemplate für Tooltips WarpRotation
        /// </summary>
        public DataTemplate WarpRotationDataTemplate { get; set; }

        /// <summary>
        ///     DataTemplate für Tooltips WarpYcColorKey
        /// </summary>
        public DataTemplate WarpYcColorKeyDataTemplate { get; set; }

        /// <summary>
        ///     DataTemplate für Tooltips KnittingElement
        /// </summary>
        public DataTemplate KnittingElementDataTemplate { get; set; }

        /// <summary>
        ///     DataTemplate für Tooltips RackingCorrection2
        /// </summary>
        public DataTemplate RackingCorrectionAdditionalFrontDataTemplate { get; set; }

        /// <summary>
        ///     DataTemplate für Tooltips RackingCorrection1
        /// </summary>
        public DataTemplate RackingCorrectionAdditionalRearDataTemplate { get; set; }

        /// <summary>
        ///     DataTemplate für Tooltips RackingCorrection
        /// </summary>
        public DataTemplate RackingCorrectionDataTemplate { get; set; }

        /// <summary>
        ///     DataTemplate für Tooltips Reclaiming
        /// </summary>
        public DataTemplate ReclaimingDataTemplate { get; set; }

        /// <summary>
        ///     DataTemplate für Tooltips Strickelementbezeichnung
        /// </summary>
        public DataTemplate ShapeNameDataTemplate { get; set; }

        /// <summary>
        ///     DataTemplate für Tooltips StitchLength
        /// </summary>
        public DataTemplate StitchLengthDataTemplate { get; set; }

        /// <summary>
        ///     DataTemplate für Tooltips zweite StitchLength
        /// </summary>
        public DataTemplate StitchLengthSecondDataTemplate { get; set; }

        /// <summary>
        ///     DataTemplate für Stringbasierende Tooltips
        /// </summary>
        public DataTemplate StringDataTemplate { get; set; }

        /// <summary>
        ///     DataTemplate für Tooltips TakeDown_Auxiliary
        /// </summary>
        public DataTemplate TakeDownAuxiliaryDataTemplate { get; set; }

        /// <summary>
        ///     DataTemplate für Tooltips TakeDown_Main
        /// </summary>
        public DataTemplate TakeDownMainDataTemplate { get; set; }

        /// <summary>
        ///     DataTemplate für Tooltips YCI
        /// </summary>
        public DataTemplate YciDataTemplate { get; set; }

        /// <summary>
        ///     DataTemplate für Tooltips YPI
        /// </summary>
        public DataTemplate YpiDataTemplate { get; set; }

        /// <summary>
        ///     DataTemplate für Tooltips YCS
        /// </summary>
        public DataTemplate YcsDataTemplate { get; set; }

        /// <summary>
        ///     DataTemplate für Tooltips der Zeichenfeldgroesse
        /// </summary>
        public DataTemplate DrawingToolSizeTemplate { get; set; }

        /// <summary>
        ///     DataTemplate für Tooltips der Strickelementbreite- oder anzahl
        /// </summary>
        public DataTemplate DrawingToolSizeKnittingElementCountTemplate { get; set; }
        #endregion
    }
}
