using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.UI.BasicControls.Validation.Rules;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.Option;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthGroup;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef;

namespace Phx.Components.ViewModelFactory.Base
{
    /// <summary>
    /// Stellt Methoden für <see cref="ValidationTextBox"/> zur Verfügung, die die Validierung erzwingen.
    /// </summary>
    internal static class ValidationHelper
    {
        /// <summary>
        /// Gets the dimensioning correction in cm.
        /// </summary>
        public static Validator DimensioningCorrectionInCmValidation
        {
            get
            {
                // Correction in cm allows one decimal place in steps of 0.1 within this range.
                decimal min = ValueRanges.Table_ShapeMeasure_GroupValue_CorrectionInLinearUnit_MinValue_cm;
                decimal max = ValueRanges.Table_ShapeMeasure_GroupValue_CorrectionInLinearUnit_MaxValue_cm;

                return CreateNumberValidation(min, max, true);
            }
        }

        /// <summary>
        /// Gets the dimensioning correction in inch.
        /// </summary>
        public static Validator DimensioningCorrectionInInchValidation
        {
            get
            {
                // Correction in inch allows two decimal places in steps of 0.01 within this range.
                decimal min = ValueRanges.Table_ShapeMeasure_GroupValue_CorrectionInLinearUnit_MinValue_inch;
                decimal max = ValueRanges.Table_ShapeMeasure_GroupValue_CorrectionInLinearUnit_MaxValue_inch;

                return CreateNumberValidation(min, max, false);
            }
        }

        /// <summary>
        /// Gets the dimensioning correction in stitches.
        /// </summary>
        public static Validator DimensioningCorrectionInStitches
        {
            get
            {
                // Stitch corrections get only a range check, with no step size or decimal place
                // rule.
                decimal min = ValueRanges.Table_ShapeMeasure_GroupValue_CorrectionInStitchUnit_MinValue_cm;
                decimal max = ValueRanges.Table_ShapeMeasure_GroupValue_CorrectionInStitchUnit_MaxValue_cm;

                return CreateNumberValidation(min, max);
            }
        }

        /// <summary>
        /// Gets the measurement difference to next size in cm.
        /// </summary>
        public static Validator MeasurementDifferenceToNextSizeInCmValidation
        {
            get
            {
                decimal min = ValueRanges.Table_ShapeMeasure_Difference_MinValue_cm;
                decimal max = ValueRanges.Table_ShapeMeasure_Difference_MaxValue_cm;

                return CreateNumberValidation(min, max, true);
            }
        }

        /// <summary>
        /// Gets the measurement difference to next size in inch.
        /// </summary>
        public static Validator MeasurementDifferenceToNextSizeInInchValidation
        {
            get
            {
                decimal min = ValueRanges.Table_ShapeMeasure_Difference_MinValue_inch;
                decimal max = ValueRanges.Table_ShapeMeasure_Difference_MaxValue_inch;

                return CreateNumberValidation(min, max, false);
            }
        }

        /// <summary>
        /// Gets the measurement or dimensioning length in cm.
        /// </summary>
        public static Validator MeasurementOrDimensioningLengthInCmValidation
        {
            get
            {
                decimal min = ValueRanges.Table_ShapeMeasure_GroupValue_MinValue_cm;
                decimal max = ValueRanges.Table_ShapeMeasure_GroupValue_MaxValue_cm;

                return CreateNumberValidation(min, max, true);
            }
        }

        /// <summary>
        /// Gets the measurement or dimensioning length in inch.
        /// </summary>
        public static Validator MeasurementOrDimensioningLengthInInchValidation
        {
            get
            {
                decimal min = ValueRanges.Table_ShapeMeasure_GroupValue_MinValue_inch;
                decimal max = ValueRanges.Table_ShapeMeasure_GroupValue_MaxValue_inch;

                return CreateNumberValidation(min, max, false);
            }
        }

        /// <summary>
        /// Gets the measurement/formula description validation.
        /// </summary>
        /// <param name="shapeCollectionViewModel">The <see cref="IShapeCollectionViewModel"/>.</param>
        /// <param name="tableItemRefMeasurementOrFormulaBaseViewModel">The <see cref="ITableItemRefMeasurementOrFormulaBaseViewModel"/>.</param>
        /// <returns>The <see cref="Validator"/> for the Description.</returns>
        public static Validator GetMeasurementOrFormulaDescriptionValidation(IShapeCollectionViewModel shapeCollectionViewModel, ITableItemRefMeasurementOrFormulaBaseViewModel tableItemRefMeasurementOrFormulaBaseViewModel)
        {
            // Starts from the rules for a new description, which deny every description already in
            // use, including this item's own.
            Validator validator = GetNewMeasurementOrFormulaDescriptionValidation(shapeCollectionViewModel);

            DenyValuesRule denyValuesRule = validator.GetRule<DenyValuesRule>();
            List<string> deniedValues = denyValuesRule.DeniedValues.ToList();
            // Removes the item's own description so that keeping the current name is accepted;
            // List.Remove drops only the first match, so a name held twice stays denied.
            deniedValues.Remove(tableItemRefMeasurementOrFormulaBaseViewModel.Description);
            denyValuesRule.DeniedValues = deniedValues;
            // The rule returned by GetRule is the one already in the validator and is added a
            // second time here.
            validator.AddRule(denyValuesRule);

            return validator;
        }

        /// <summary>
        /// Gets the StitchLengthGroup Index validation.
        /// </summary>
        /// <param name="tableItemRefMeasurementOrFormulaBaseViewModel">The <see cref="ITableItemStitchLengthGroupViewModel"/>.</param>
        /// <returns>The <see cref="Validator"/> for Index field.</returns>
        public static Validator GetStitchLengthGroupIndexValidation(ITableItemStitchLengthGroupViewModel tableItemRefMeasurementOrFormulaBaseViewModel)
        {
            Validator validator = new Validator();

            // The index must not be empty and must lie between 1 and 25.
            validator.AddRule(new DenyEmptyValueRule());

            RangeRule rangeRule = new RangeRule
            {
                Minimum = 1,
                Maximum = 25
            };
            validator.AddRule(rangeRule);

            DenyValuesRule denyValuesRule = new DenyValuesRule();

            // Every index already used in the stitch length group table is denied, compared as
            // text.
            List<string> deniedValues = tableItemRefMeasurementOrFormulaBaseViewModel.TableStitchLengthGroupViewModel.Items.Select(itm => itm.NpgkIndex.ToString()).ToList();
            // The item's own index is removed from the list so that leaving it unchanged stays
            // valid.
            deniedValues.Remove(tableItemRefMeasurementOrFormulaBaseViewModel.NpgkIndex.ToString());

            denyValuesRule.DeniedValues = deniedValues;
            validator.AddRule(denyValuesRule);
            return validator;
        }

        /// <summary>
        /// Gets the new measurement/formula description validation.
        /// </summary>
        /// <param name="shapeCollectionViewModel">The <see cref="IShapeCollectionViewModel"/>.</param>
        /// <returns>The <see cref="Validator"/> for a new Description.</returns>
        public static Validator GetNewMeasurementOrFormulaDescriptionValidation(IShapeCollectionViewModel shapeCollectionViewModel)
        {
            Validator validator = new Validator();

            validator.AddRule(new DenyEmptyValueRule());

            // Brackets are banned in descriptions because descriptions are also offered as names
            // where formulas are entered.
            BannedStringRule bannedStringRule = new BannedStringRule
            {
                BannedChars = "()[]{}"
            };
            validator.AddRule(bannedStringRule);

            DenyValuesRule denyValuesRule = new DenyValuesRule();

            // Measurement and formula descriptions share one name space, so a name used in either
            // table is denied for both.
            List<string> deniedValues = shapeCollectionViewModel.GradingDataViewModel.TableMeasurementViewModel.Items.Select(itm => itm.Description).ToList();
            deniedValues.AddRange(shapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel.Items.Select(itm => itm.Description));

            denyValuesRule.DeniedValues = deniedValues;
            validator.AddRule(denyValuesRule);
            return validator;
        }

        /// <summary>
        /// Gets the ydi position value validation.
        /// </summary>
        /// <param name="tableItemYdiViewModel">The <see cref="TableItemYdiViewModel"/>.</param>
        /// <param name="tableItemNodeYdiTrackValueViewModel">The <see cref="TableItemNodeYdiTrackValueViewModel"/>.</param>
        /// <returns>The <see cref="Validator"/>.</returns>
        public static Validator GetYdiPositionValueValidation(TableItemYdiViewModel tableItemYdiViewModel, TableItemNodeYdiTrackValueViewModel tableItemNodeYdiTrackValueViewModel)
        {
            // The position range is taken from the ushort limits for PositionLeft and widened to
            // decimal for the range rule.
            ushort min = ValueRanges.Table_Ydi_PositionLeft_MinValue;
            ushort max = ValueRanges.Table_Ydi_PositionLeft_MaxValue;

            Validator validator = CreateNumberValidation(min, max);

            // Only dynamic ydi items require a value; for other item types an empty field passes.
            if (false /* tableItemNodeYdiTrackValueViewModel.ParentViewModel.ParentViewModel.ItemType == TableItemYdiType.Dynamic: other version */)
            {
                validator.AddRule(new DenyEmptyValueRule());
            }

            return validator;
        }

        /// <summary>
        /// Creates a number validation.
        /// </summary>
        /// <param name="min">The minimum value.</param>
        /// <param name="max">The maximum value.</param>
        /// <returns>The number validation.</returns>
        public static Validator CreateNumberValidation(decimal min, decimal max)
        {
            // Base validator holding only a range rule; callers add further rules to it.
            Validator validator = new Validator();

            RangeRule ruleRange = new RangeRule { Minimum = min, Maximum = max };

            validator.AddRule(ruleRange);

            return validator;
        }

        /// <summary>
        /// Creates number validation in cm or inch.
        /// </summary>
        /// <param name="min">The minimum value.</param>
        /// <param name="max">The maximum value.</param>
        /// <param name="inCm">Cm if value is true and inch if value is false.</param>
        /// <returns>The number validation.</returns>
        private static Validator CreateNumberValidation(decimal min, decimal max, bool inCm)
        {
            // Cm values use a step of 0.1 and one decimal place, inch values a step of 0.01 and
            // two; for example 12.35 is accepted in inch but rejected in cm.
            decimal stepSize = inCm ? 0.1m : 0.01m;
            int decimalPlaces = inCm ? 1 : 2;

            Validator validator = CreateNumberValidation(min, max);

            StepSizeRule ruleStepSize = new StepSizeRule { StepSize = stepSize };
            validator.AddRule(ruleStepSize);

            DecimalPlacesRule ruleDecimalPlaces = new DecimalPlacesRule { DecimalPlaces = decimalPlaces };
            validator.AddRule(ruleDecimalPlaces);

            return validator;
        }

        /// <summary>
        /// Range rule that also accepts StaticTableItem.DirectValueString in place of a number.
        /// </summary>
        internal class IndexDirectRule : RangeRule
        {
            public override ErrorState Validate(string text)
            {
                ErrorState state = base.Validate(text);

                // The direct value marker is not a number, so the base rule reports it as invalid;
                // only that result is turned into valid.
                if (state == ErrorState.InvalidValue &&
                    text == StaticTableItem.DirectValueString)
                {
                    //Überschreibe State für DirectValue explizit auf Valide
                    state = ErrorState.Valid;
                }

                return state;
            }

            public override bool ValidateInput(string text)
            {
                // Also lets the direct value marker through while it is being typed.
                return base.ValidateInput(text) || text == StaticTableItem.DirectValueString;
            }
        }
    }
}
