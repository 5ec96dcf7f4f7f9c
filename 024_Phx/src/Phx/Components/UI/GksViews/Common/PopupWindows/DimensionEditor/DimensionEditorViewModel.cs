/*
 * Backs the dimension editor popup for one grading dimension in one shape size. It reads the base
 * length and the corrections from the size-specific dimensioning view model. It also reads a
 * measurement length from the size-specific measurement-or-formula entry whose shape size id
 * matches. Writes go through the shaping business's measurement business inside transaction units.
 * The setters raise no notifications themselves. The ItemChanged handlers subscribed in the
 * constructor raise them instead. Cleanup detaches those handlers and must run before the view
 * model is dropped.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Grading;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.GksViews.Common.ViewModels.SingleShapeParts;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning; 
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Measurement;

using System;
using System.Linq;
using System.Windows.Input;

namespace Phx.Components.UI.GksViews.Common.PopupWindows.DimensionEditor
{
    public class DimensionEditorViewModel : PopupViewModelBase
    {
        private ICommand closeCommand;

        public DimensionEditorViewModel(GradingDimensionViewModel gradingDimensionViewModel)
        {
            GradingDimensionViewModel = gradingDimensionViewModel;

            GradingDimensionViewModel.SizeSpecificDimensioningViewModel.ItemChanged += SizeSpecificDimensioningViewModelOnItemChanged;

            GradingDimensionViewModel.GksSingleShapeViewModel.GksViewViewModelBase.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel
                .ItemChanged += GradingPropertiesDataViewModelOnItemChanged;

            // The `as` cast yields null when the measurement does not implement the
            // measurement-or-formula interface. In that case no measurement entry is set.
            var sizeSpecificMeasurementOrFormulaCollection =
                (GradingDimensionViewModel.ConcreteDimensioningViewModel.TableItemDimensioningViewModel.MeasurementViewModel as
                    ITableItemRefMeasurementOrFormulaBaseViewModel)?.SizeSpecificMeasurementOrFormulaCollection;


            if (sizeSpecificMeasurementOrFormulaCollection != null)
            {
                // Takes the first entry with the same ShapeSizeId as the dimensioning being
                // edited, so the measurement shown belongs to that size. If none matches, the
                // property stays null and no handler is attached.
                SizeSpecificMeasurementOrFormulaViewModel = sizeSpecificMeasurementOrFormulaCollection.FirstOrDefault(d =>
                    d.ShapeSizeId.Equals(GradingDimensionViewModel.SizeSpecificDimensioningViewModel.ShapeSizeId));

                if (SizeSpecificMeasurementOrFormulaViewModel != null)
                {
                    SizeSpecificMeasurementOrFormulaViewModel.ItemChanged += SizeSpecificMeasurementOrFormulaViewModelOnItemChanged;
                }
            }
        }

        public double SizeSpecificMeasurementLengthInCm
        {
            get
            {
                // Assumes the constructor found a matching measurement entry.
                return SizeSpecificMeasurementOrFormulaViewModel.LengthInCm;
            }

            set
            {
                // Compares exactly, with no tolerance, so any tiny difference counts as a change.
                if (SizeSpecificMeasurementOrFormulaViewModel.LengthInCm.Equals(value))
                {
                    return;
                }

                // When ShapingBusiness is not an IShapingGrading, the null-conditional call below
                // skips the business update.
                var palgtBusiness = GradingDimensionViewModel.GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness as IShapingGrading;

                using (new TransactionUnit(TransactionId.SetMeasurementLength))
                {
                    palgtBusiness?.MeasurementBusiness.SetLengthInCm(
                        SizeSpecificMeasurementOrFormulaViewModel.TableItemRefMeasurementOrFormulaBaseViewModel as ITableItemMeasurementViewModel,
                        SizeSpecificMeasurementOrFormulaViewModel.ShapeSizeDataViewModel, value);
                }

                // The view model's LengthInCm is written directly after the transaction. This
                // happens even when the business call was skipped.
                SizeSpecificMeasurementOrFormulaViewModel.LengthInCm = value;
            }
        }

        public double SizeSpecificDimensioningLengthInCm
        {
            get
            {
                // The shown length is the base length plus the correction: a base of 40 and a
                // correction of 1.5 give 41.5.
                return GradingDimensionViewModel.SizeSpecificDimensioningViewModel.LengthInCm +
                       GradingDimensionViewModel.SizeSpecificDimensioningViewModel.CorrectionInCm;
            }

            set
            {
                if (SizeSpecificDimensioningLengthInCm.Equals(value))
                {
                    return;
                }

                // A total is turned into a correction by subtracting the base length. Entering 43
                // with a base of 40 sets CorrectionInCm to 3, and that setter stores it.
                CorrectionInCm = value - GradingDimensionViewModel.SizeSpecificDimensioningViewModel.LengthInCm;
            }
        }

        public double CorrectionInCm
        {
            get
            {
                return GradingDimensionViewModel.SizeSpecificDimensioningViewModel.CorrectionInCm;
            }

            set
            {
                if (CorrectionInCm.Equals(value))
                {
                    return;
                }

                var shapingBusiness = GradingDimensionViewModel.GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness as IShapingGrading;

                using (new TransactionUnit(TransactionId.SetMeasurementCorrection))
                {
                    // Returning inside the using block still disposes the transaction unit. The
                    // value is dropped and no notification is raised.
                    if (shapingBusiness == null)
                    {
                        return;
                    }

                    // Stores the correction for the dimensioning table item in this dimensioning's
                    // shape size. Bound fields refresh only when the dimensioning view model
                    // reports the change through ItemChanged.
                    shapingBusiness.MeasurementBusiness.SetCorrectionInCm(GradingDimensionViewModel.ConcreteDimensioningViewModel.TableItemDimensioningViewModel,
                        GradingDimensionViewModel.SizeSpecificDimensioningViewModel.ShapeSizeDataViewModel, value);
                }
            }
        }

        public short CorrectionInStitches
        {
            get
            {
                return GradingDimensionViewModel.SizeSpecificDimensioningViewModel.CorrectionInStitches;
            }

            set
            {
                if (CorrectionInStitches.Equals(value))
                {
                    return;
                }

                var shapingBusiness = GradingDimensionViewModel.GksSingleShapeViewModel.GksViewViewModelBase.ShapingBusiness as IShapingGrading;

                // Shares the transaction id with the centimetre correction, and follows the same
                // path: no grading business means nothing is stored.
                using (new TransactionUnit(TransactionId.SetMeasurementCorrection))
                {
                    if (shapingBusiness == null)
                    {
                        return;
                    }

                    shapingBusiness.MeasurementBusiness.SetCorrectionInStitches(GradingDimensionViewModel.ConcreteDimensioningViewModel.TableItemDimensioningViewModel,
                        GradingDimensionViewModel.SizeSpecificDimensioningViewModel.ShapeSizeDataViewModel, value);
                }
            }
        }

        /// <summary> get/set </summary>
        public ISizeSpecificMeasurementOrFormulaViewModel SizeSpecificMeasurementOrFormulaViewModel { get; set; }


        /// <summary> get/set </summary>
        public GradingDimensionViewModel GradingDimensionViewModel { get; set; }

        /// <summary>
        ///     close command
        /// </summary>
        public ICommand CloseCommand => closeCommand ?? (closeCommand = new ActionCommand(CloseCommand_Executed, _ => true));

        private void GradingPropertiesDataViewModelOnItemChanged(object sender, EventArgs<GradingPropertiesDataProperties> eventArgs)
        {
            if (false /* other version: eventArgs.Argument == GradingPropertiesDataProperties.ShowStitchValuesInInputAndDisplayedValues (GradingPropertiesDataProperties holds no ShowStitchValuesInInputAndDisplayedValues) */)
            {
                OnPropertyChanged(() => CorrectionInCm);
                OnPropertyChanged(() => CorrectionInStitches);
                OnPropertyChanged(() => SizeSpecificDimensioningLengthInCm);
                OnPropertyChanged(() => SizeSpecificMeasurementLengthInCm);
            }
        }

        private void SizeSpecificDimensioningViewModelOnItemChanged(object sender, EventArgs<SizeSpecificDimensioningViewModelProperties> eventArgs)
        {
            // A correction in either unit affects both correction fields and the summed length, so
            // all three are raised. Other properties are ignored.
            switch (eventArgs.Argument)
            {
                case SizeSpecificDimensioningViewModelProperties.CorrectionInCm:
                case SizeSpecificDimensioningViewModelProperties.CorrectionInStitches:
                    OnPropertyChanged(() => CorrectionInCm);
                    OnPropertyChanged(() => CorrectionInStitches);
                    OnPropertyChanged(() => SizeSpecificDimensioningLengthInCm);
                    break;
                default:
                    break;
            }
        }

        private void SizeSpecificMeasurementOrFormulaViewModelOnItemChanged(object sender,
            EventArgs<SizeSpecificMeasurementOrFormulaDataProperties> eventArgs)
        {
            switch (eventArgs.Argument)
            {
                // A new measurement length raises the measurement field together with the summed
                // dimensioning length.
                case SizeSpecificMeasurementOrFormulaDataProperties.LengthInCm:
                    OnPropertyChanged(() => SizeSpecificMeasurementLengthInCm);
                    OnPropertyChanged(() => SizeSpecificDimensioningLengthInCm);
                    break;
                default:
                    break;
            }
        }

        public override void Cleanup()
        {
            // Each event source is null-checked before unsubscribing, so Cleanup still works when
            // part of the view model chain has already been cleared.
            if (GradingDimensionViewModel.SizeSpecificDimensioningViewModel != null)
            {
                GradingDimensionViewModel.SizeSpecificDimensioningViewModel.ItemChanged -= SizeSpecificDimensioningViewModelOnItemChanged;
            }

            if (GradingDimensionViewModel.GksSingleShapeViewModel?.GksViewViewModelBase?.ShapeCollectionViewModel?.GradingDataViewModel?.GradingPropertiesDataViewModel !=
                null)
            {
                GradingDimensionViewModel.GksSingleShapeViewModel.GksViewViewModelBase.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel
                    .ItemChanged -= GradingPropertiesDataViewModelOnItemChanged;
            }

            // This handler was attached only when a matching entry was found, so it is detached
            // under the same condition.
            if (SizeSpecificMeasurementOrFormulaViewModel != null)
            {
                SizeSpecificMeasurementOrFormulaViewModel.ItemChanged -= SizeSpecificMeasurementOrFormulaViewModelOnItemChanged;
            }
        }

        private void CloseCommand_Executed()
        {
            DimensionEditorController.Close();
        } //eof#method
    }
}
