/*
 * Sets up the dimension editor's number controls for the input unit chosen in the grading
 * properties, and places the window beside the start point. The constructor runs
 * InitializeComponent before Init because Init sets properties on the named controls that the XAML
 * creates. With centimetres, the main, group and linear-correction values use one decimal and step
 * by 0.1. With inches, they use two decimals and step by 0.01, with inch ranges. The window's top
 * sits at the point's Y, and its left edge sits 10 units to the right.
 */
using System.Windows;
using System.Windows.Controls;

using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;

namespace Phx.Components.UI.GksViews.Common.PopupWindows.DimensionEditor
{
    /// <summary>
    ///     Interaktionslogik für DimensionEditorWindow.xaml
    /// </summary>
    public partial class DimensionEditorWindow : PopupBase
    {
        public DimensionEditorWindow(Point startupPosition, IShapeCollectionViewModel shapeCollectionViewModel)
        {
            InitializeComponent();

            Init(shapeCollectionViewModel);

            Top = startupPosition.Y;
            Left = startupPosition.X + 10;
        } //eof#ctor

        /// <summary>
        ///     Prepares the window.
        /// </summary>
        /// <param name="shapeCollectionViewModel">The shape collection view model.</param>
        public void Init(IShapeCollectionViewModel shapeCollectionViewModel)
        {
            // The stitch correction control gets its limits before the unit branch, so they do not
            // change with IsInputInCm. Its decimal places and step size are not set here.
            CorrectionInStitchUnitNumberControl.Minimum = ValueRanges.Table_ShapeMeasure_GroupValue_CorrectionInLinearUnit_MinValue_cm;
            CorrectionInStitchUnitNumberControl.Maximum = ValueRanges.Table_ShapeMeasure_GroupValue_CorrectionInLinearUnit_MaxValue_cm;

            // The unit flag is read once, when the window is built. Switching units later does not
            // re-run Init unless it is called again.
            if (shapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.IsInputInCm)
            {
                // One spin step in centimetres moves 40.0 to 40.1, and the display shows one
                // decimal to match.
                MainValueNumberControl.DecimalPlaces = 1;
                MainValueNumberControl.StepSize = 0.1;
                MainValueNumberControl.Minimum = ValueRanges.Table_ShapeMeasure_GroupValue_MinValue_cm;
                MainValueNumberControl.Maximum = ValueRanges.Table_ShapeMeasure_GroupValue_MaxValue_cm;

                // The main and group values share the same group value range in each unit.
                GroupValueNumberControl.DecimalPlaces = 1;
                GroupValueNumberControl.StepSize = 0.1;
                GroupValueNumberControl.Minimum = ValueRanges.Table_ShapeMeasure_GroupValue_MinValue_cm;
                GroupValueNumberControl.Maximum = ValueRanges.Table_ShapeMeasure_GroupValue_MaxValue_cm;

                CorrectionInLinearUnitNumberControl.DecimalPlaces = 1;
                CorrectionInLinearUnitNumberControl.StepSize = 0.1;
                CorrectionInLinearUnitNumberControl.Minimum = ValueRanges.Table_ShapeMeasure_GroupValue_CorrectionInLinearUnit_MinValue_cm;
                CorrectionInLinearUnitNumberControl.Maximum = ValueRanges.Table_ShapeMeasure_GroupValue_CorrectionInLinearUnit_MaxValue_cm;
            }
            else
            {
                // In inches the finer step moves 15.75 to 15.76, and two decimals keep that step
                // visible.
                MainValueNumberControl.DecimalPlaces = 2;
                MainValueNumberControl.StepSize = 0.01;
                MainValueNumberControl.Minimum = ValueRanges.Table_ShapeMeasure_GroupValue_MinValue_inch;
                MainValueNumberControl.Maximum = ValueRanges.Table_ShapeMeasure_GroupValue_MaxValue_inch;

                GroupValueNumberControl.DecimalPlaces = 2;
                GroupValueNumberControl.StepSize = 0.01;
                GroupValueNumberControl.Minimum = ValueRanges.Table_ShapeMeasure_GroupValue_MinValue_inch;
                GroupValueNumberControl.Maximum = ValueRanges.Table_ShapeMeasure_GroupValue_MaxValue_inch;

                CorrectionInLinearUnitNumberControl.DecimalPlaces = 2;
                CorrectionInLinearUnitNumberControl.StepSize = 0.01;
                CorrectionInLinearUnitNumberControl.Minimum = ValueRanges.Table_ShapeMeasure_GroupValue_CorrectionInLinearUnit_MinValue_inch;
                CorrectionInLinearUnitNumberControl.Maximum = ValueRanges.Table_ShapeMeasure_GroupValue_CorrectionInLinearUnit_MaxValue_inch;
            }
        }
    }
}
