/*
 * Lets the user resize a single shape either in stitches (needles for width, rows for height) or
 * in physical units, which are centimetres or inches depending on the grading properties. Each
 * setter updates the matching pair through the stitch density. With the aspect ratio locked, it
 * also derives the other dimension. Derived values are written to the backing fields and announced
 * by hand, so one setter never triggers another. OK scales the shape to the target stitch counts
 * inside a transaction.
 */
using System;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.Business;
using Phx.Components.Infrastructure;

namespace Phx.Components.UI.Dialogs.Shape.ResizeShape
{
    [HelpTopic(HelpTopicId.DialogResizeShape)]
    public class ResizeShapeDialogViewModel : DialogViewModelBase
    {
        /// <summary>
        /// The four target fields form two views of one size: stitch counts and unit lengths, kept
        /// in step by the setters.
        /// </summary>
        private bool isKeepAspectRatio;
        private int targetShapeHeightInRows;
        private double targetShapeHeightInUnits;
        private int targetShapeWidthInNeedles;
        private double targetShapeWidthInUnits;

        public ResizeShapeDialogViewModel(ISingleShapeDataViewModel singleShapeViewModel)
        {
            this.SingleShapeViewModel = singleShapeViewModel;
            // The unit mode and StitchDensityTo both come from these grading properties, reached
            // through the shape's fabric piece and its shape collection.
            GradingPropertiesDataViewModel = this.SingleShapeViewModel.FabricPieceViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel;
            if (false /* SingleShapeViewModel.ShapeInputType == ShapeInputType.Manual: other version */)
            {
                this.OriginalShapeWidthInNeedles = this.SingleShapeViewModel.Width;
                this.OriginalShapeHeightInRows = this.SingleShapeViewModel.Height;
                if (IsUserInputUnitCm)
                {
                    OriginalShapeHeightInUnits = StitchDensityTo * (OriginalShapeHeightInRows / StitchDensityHeight);
                    OriginalShapeWidthInUnits = StitchDensityTo * (OriginalShapeWidthInNeedles / StitchDensityWidth);
                }
                else
                {
                    double convert = Math.Round((StitchDensityTo / 2.54), 2);

                    OriginalShapeHeightInUnits = convert * (OriginalShapeHeightInRows / StitchDensityHeight);
                    OriginalShapeWidthInUnits = convert * (OriginalShapeWidthInNeedles / StitchDensityWidth);
                }

                this.targetShapeWidthInNeedles = this.OriginalShapeWidthInNeedles;
                this.targetShapeHeightInRows = this.OriginalShapeHeightInRows;
                CaclulateAndSetTargetShapeSizeInUserInputUnits();
            }
        }

        public bool IsKeepAspectRatio
        {
            get
            {
                return this.isKeepAspectRatio;
            }

            set
            {
                if (this.isKeepAspectRatio != value)
                {
                    this.isKeepAspectRatio = value;
                    // Only switching the lock on changes values: the unit height is snapped to the
                    // current unit width times the original ratio, and the stitch counts are then
                    // rebuilt. Switching it off keeps all values.
                    if (this.isKeepAspectRatio)
                    {
                        double aspectRatio = OriginalShapeHeightInUnits / OriginalShapeWidthInUnits;
                        this.targetShapeHeightInUnits = aspectRatio * this.targetShapeWidthInUnits;
                        this.OnPropertyChanged(() => this.TargetShapeHeightInUnits);
                        CaclulateAndSetTargetShapeSizeInStitches();
                    }

                    this.OnAutoPropertyChanged();
                }
            }
        }

        public bool IsUserInputUnitCm => GradingPropertiesDataViewModel.IsInputInCm;

        public IGradingPropertiesDataViewModel GradingPropertiesDataViewModel { get; }

        public int OriginalShapeHeightInRows { get; }

        public double OriginalShapeHeightInUnits { get; }

        public string OriginalShapeHeightInUnitsText
        {
            get
            {
                // Culture formatting may use a comma as decimal separator, so "12,5" is shown as
                // "12.5"; cm gets one decimal and inch two, matching
                // ShapeSizeInUnitsDecimalPlaces.
                return ReplaceCommaToDot(IsUserInputUnitCm ? $"{OriginalShapeHeightInUnits:0.0}" : $"{OriginalShapeHeightInUnits:0.00}");
            }
        }
        
        public int OriginalShapeWidthInNeedles { get; }

        public double OriginalShapeWidthInUnits { get; }

        public string OriginalShapeWidthInUnitsText
        {
            get
            {
                return ReplaceCommaToDot(IsUserInputUnitCm ? $"{OriginalShapeWidthInUnits:0.0}" : $"{OriginalShapeWidthInUnits:0.00}");
            }
        }

        /// <summary>
        /// These unit-dependent values are one decimal with step 0.1 for cm and two decimals with
        /// step 0.01 for inch.
        /// </summary>
        public int ShapeSizeInUnitsDecimalPlaces
        {
            get
            {
                if (IsUserInputUnitCm)
                {
                    return 1;
                }
                else
                {
                    return 2;
                }
            }
        }

        public double ShapeSizeInUnitsMaxValue
        {
            get
            {
                if (IsUserInputUnitCm)
                {
                    return ValueRanges.DesignPattern_MaxSizeInCm;
                }
                else
                {
                    return ValueRanges.DesignPattern_MaxSizeInInch;
                }
            }
        }

        public double ShapeSizeInUnitsMinValue
        {
            get
            {
                if (IsUserInputUnitCm)
                {
                    return ValueRanges.DesignPattern_MinSizeInCm;
                }
                else
                {
                    return ValueRanges.DesignPattern_MinSizeInInch;
                }
            }
        }

        public ISingleShapeDataViewModel SingleShapeViewModel { get; }

        public double StepSizeInUnits
        {
            get
            {
                if (IsUserInputUnitCm)
                {
                    return 0.1;
                }
                else
                {
                    return 0.01;
                }
            }
        }

        public double StitchDensityHeight
        {
            get { return this.SingleShapeViewModel.FabricPieceViewModel.StitchDensityPatternViewModel.Rows; }
        }

        public double StitchDensityWidth
        {
            get { return this.SingleShapeViewModel.FabricPieceViewModel.StitchDensityPatternViewModel.Needles; }
        }

        public int TargetShapeHeightInRows
        {
            get { return this.targetShapeHeightInRows; }

            set
            {
                if (this.targetShapeHeightInRows != value)
                {
                    this.targetShapeHeightInRows = value;
                    this.OnAutoPropertyChanged();

                    if (this.IsKeepAspectRatio)
                    {
                        // The cast forces floating division: 300 rows over 200 needles gives 1.5,
                        // not 1. With ratio 1.5, a new height of 150 rows gives a width of 100
                        // needles.
                        double originalAspectRatio = (double)OriginalShapeHeightInRows / OriginalShapeWidthInNeedles;
                        // Convert.ToInt32 rounds half to even, so 20.5 becomes 20 and 21.5 becomes
                        // 22.
                        this.targetShapeWidthInNeedles = Convert.ToInt32(this.targetShapeHeightInRows / originalAspectRatio);
                        this.OnPropertyChanged(() => TargetShapeWidthInNeedles);
                    }

                    // The unit lengths are rebuilt from both stitch counts, so they follow even
                    // when only one count changed.
                    CaclulateAndSetTargetShapeSizeInUserInputUnits();
                }
            }
        }

        public double TargetShapeHeightInUnits
        {
            get { return this.targetShapeHeightInUnits; }

            set
            {
                // Changes smaller than 1e-9 are ignored, so tiny floating differences coming back
                // from the bound control do not trigger a recalculation.
                if (Math.Abs(targetShapeHeightInUnits - value) > 0.000000001)
                {
                    this.targetShapeHeightInUnits = value;
                    this.OnAutoPropertyChanged();
                    
                    if (this.IsKeepAspectRatio)
                    {
                        var originalAspectRatio = OriginalShapeHeightInUnits / OriginalShapeWidthInUnits;
                        this.targetShapeWidthInUnits = this.targetShapeHeightInUnits / originalAspectRatio;
                        this.OnPropertyChanged(() => TargetShapeWidthInUnits);
                    }

                    CaclulateAndSetTargetShapeSizeInStitches();
                }
            }
        }

        public int TargetShapeWidthInNeedles
        {
            get { return this.targetShapeWidthInNeedles; }

            set
            {
                if (this.targetShapeWidthInNeedles != value)
                {
                    this.targetShapeWidthInNeedles = value;
                    this.OnAutoPropertyChanged();
                    
                    if (this.IsKeepAspectRatio)
                    {
                        var originalAspectRatio = (double)OriginalShapeHeightInRows / OriginalShapeWidthInNeedles;
                        // This is the inverse of the height setter: width 100 needles with ratio
                        // 1.5 gives 150 rows.
                        this.targetShapeHeightInRows = Convert.ToInt32(originalAspectRatio * this.targetShapeWidthInNeedles);
                        this.OnPropertyChanged(() => TargetShapeHeightInRows);
                    }

                    CaclulateAndSetTargetShapeSizeInUserInputUnits();
                }
            }
        }

        public double TargetShapeWidthInUnits
        {
            get { return this.targetShapeWidthInUnits; }

            set
            {
                // The same tolerance check as the height setter.
                if (Math.Abs(targetShapeWidthInUnits - value) > 0.000000001)
                {
                    this.targetShapeWidthInUnits = value;
                    this.OnAutoPropertyChanged();
                    
                    if (this.IsKeepAspectRatio)
                    {
                        var originalAspectRatio = OriginalShapeHeightInUnits / OriginalShapeWidthInUnits;
                        this.targetShapeHeightInUnits = originalAspectRatio * this.targetShapeWidthInUnits;
                        this.OnPropertyChanged(() => TargetShapeHeightInUnits);
                    }

                    CaclulateAndSetTargetShapeSizeInStitches();
                }
            }
        }

        /// <summary>
        /// The formulas treat this as a length in centimetres over which the density's rows and
        /// needles are counted.
        /// </summary>
        private double StitchDensityTo => GradingPropertiesDataViewModel.StitchDensityTo;

        protected override bool OnOk()
        {
            Process();
            return true;
        }

        protected override bool OnOkCommandCanExecute(object obj)
        {
            // OK is enabled only while both stitch counts lie inside the pattern needle and row
            // limits and both unit lengths lie inside the cm or inch limits for the current unit
            // mode.
            return this.TargetShapeWidthInNeedles <= ValueRanges.Pattern_MaxNeedles
                && this.TargetShapeWidthInNeedles >= ValueRanges.Pattern_MinNeedles
                && this.TargetShapeHeightInRows <= ValueRanges.Pattern_MaxRows
                && this.TargetShapeHeightInRows >= ValueRanges.Pattern_MinRows
                && (this.TargetShapeWidthInUnits <= ShapeSizeInUnitsMaxValue
                && this.TargetShapeWidthInUnits >= ShapeSizeInUnitsMinValue
                && this.TargetShapeHeightInUnits <= ShapeSizeInUnitsMaxValue
                && this.TargetShapeHeightInUnits >= ShapeSizeInUnitsMinValue);
        }

        /// <summary>
        /// Derives the stitch counts from the unit lengths. In cm, with StitchDensityTo 10, 40 rows
        /// and 30 needles, a 5 cm height gives 20 rows and a 5 cm width gives 15 needles. In inch
        /// mode the factor is 10 / 2.54 rounded to 3.94, so a 2 inch height gives 40 × 2 / 3.94 ≈
        /// 20.3, which becomes 20 rows.
        /// </summary>
        private void CaclulateAndSetTargetShapeSizeInStitches()
        {
            if (IsUserInputUnitCm)
            {
                this.targetShapeHeightInRows = Convert.ToInt32(StitchDensityHeight * (TargetShapeHeightInUnits / StitchDensityTo));
                this.targetShapeWidthInNeedles = Convert.ToInt32(StitchDensityWidth * (TargetShapeWidthInUnits / StitchDensityTo));
            }
            else
            {
                double convert = Math.Round((StitchDensityTo / 2.54), 2);

                this.targetShapeHeightInRows = Convert.ToInt32(StitchDensityHeight * (TargetShapeHeightInUnits / convert));
                this.targetShapeWidthInNeedles = Convert.ToInt32(StitchDensityWidth * (TargetShapeWidthInUnits / convert));
            }

            this.OnPropertyChanged(() => TargetShapeWidthInNeedles);
            this.OnPropertyChanged(() => this.TargetShapeHeightInRows);
        }

        /// <summary>
        /// The reverse of the previous method, from stitch counts to units. In inch mode the factor
        /// is not rounded, so with the same density 20 rows give 3.937 × 20 / 40 ≈ 1.97 inches.
        /// </summary>
        private void CaclulateAndSetTargetShapeSizeInUserInputUnits()
        {
            if (IsUserInputUnitCm)
            {
                this.targetShapeHeightInUnits = StitchDensityTo * (TargetShapeHeightInRows / StitchDensityHeight);
                this.targetShapeWidthInUnits = StitchDensityTo * (TargetShapeWidthInNeedles / StitchDensityWidth);
            }
            else
            {
                double convert = StitchDensityTo / 2.54;

                this.targetShapeHeightInUnits = convert * (TargetShapeHeightInRows / StitchDensityHeight);
                this.targetShapeWidthInUnits = convert * (TargetShapeWidthInNeedles / StitchDensityWidth);
            }

            this.OnPropertyChanged(() => TargetShapeHeightInUnits);
            this.OnPropertyChanged(() => TargetShapeWidthInUnits);
        }

        private void Process()
        {
            using (new TransactionUnit(TransactionId.ShapeBasicsDialogScalingShape))
            {
                IShapingLineShape shapingBase = DependencyInjectionFactory.GetInstance<IShapingLineShape>();
                // Without a shaping service nothing is scaled; leaving the using block still
                // disposes the transaction.
                if (shapingBase == null)
                {
                    return;
                }

                // Only the stitch counts are passed on, so the unit values affect the result only
                // through the counts derived from them.
                shapingBase.SingleShapeBusiness.ScaleSingleShape(this.SingleShapeViewModel, TargetShapeWidthInNeedles, TargetShapeHeightInRows);
            }
        }

        private static string ReplaceCommaToDot(string stringToReplace)
        {
            return stringToReplace.Replace(',', '.');
        }
    }
}
