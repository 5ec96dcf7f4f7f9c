/*
 * Presents one table row (a measurement, formula or dimensioning) for one shape size as bindable
 * length and correction values in centimetres, inches and stitches. The constructor finds the
 * size-specific item for this size in the parent row's collection and subscribes to its
 * ItemChanged, so changes made elsewhere raise PropertyChanged here. Writes go through the
 * MeasurementBusiness of the current IShapingGrading inside a TransactionUnit. Inch values are
 * only converted to and from centimetres. A dimensioning's length is its base length plus its
 * correction, so editing that length changes only the correction.
 */
using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize;
using System;
using System.Linq;

namespace Phx.Components.UI.VmControls.Common.Tables.Measurement
{
  public class SizeSpecificValuesViewModel: BindingBase {
    /// <summary>
    /// Only one of these two is set, depending on the parent's MeasurementBaseType, and every
    /// member checks that type before reading either.
    /// </summary>
    private readonly ISizeSpecificDimensioningViewModel sizeSpecificDimensioningViewModel;
    private readonly ISizeSpecificMeasurementOrFormulaViewModel sizeSpecificMeasurementOrFormulaViewModel;
    /// <summary>
    /// Centimetres per inch: inch getters divide by it and round to two places, and inch setters
    /// multiply by it.
    /// </summary>
    private const double InchToCmFactor = 2.54;
    private const int DecimalPlacesForInch = 2;

    public SizeSpecificValuesViewModel(MeasurementBaseWrapperViewModel parentViewModel, IShapeSizeDataViewModel shapeSizeDataViewModel) {
      ParentViewModel = parentViewModel;
      ShapeSizeDataViewModel = shapeSizeDataViewModel;
      // The size-specific item is matched by reference to this size view model. First throws
      // InvalidOperationException when no item matches, and a type outside the three cases leaves
      // both fields null.
      switch (ParentViewModel.MeasurementBaseType) {
        case MeasurementBaseType.Measurement:
          sizeSpecificMeasurementOrFormulaViewModel = ((ITableItemRefMeasurementOrFormulaBaseViewModel)ParentViewModel.TableItemMeasurementViewModel).SizeSpecificMeasurementOrFormulaCollection.First(itm => itm.ShapeSizeDataViewModel == ShapeSizeDataViewModel);
          break;
        case MeasurementBaseType.Formula:
          sizeSpecificMeasurementOrFormulaViewModel = ((ITableItemRefMeasurementOrFormulaBaseViewModel)ParentViewModel.TableItemFormulaViewModel).SizeSpecificMeasurementOrFormulaCollection.First(itm => itm.ShapeSizeDataViewModel == ShapeSizeDataViewModel);
          break;
        case MeasurementBaseType.Dimensioning:
          sizeSpecificDimensioningViewModel = ParentViewModel.TableItemDimensioningViewModel.SizeSpecificDimensioningCollection.First(itm => itm.ShapeSizeDataViewModel == ShapeSizeDataViewModel);
          break;
      }
      // The handler overload that gets attached is chosen by the argument type of each item's
      // ItemChanged event.
      switch (ParentViewModel.MeasurementBaseType) {
        case MeasurementBaseType.Measurement:
        case MeasurementBaseType.Formula:
          sizeSpecificMeasurementOrFormulaViewModel.ItemChanged += OnSizeSpecificViewModelChanged;
          break;
        case MeasurementBaseType.Dimensioning:
          sizeSpecificDimensioningViewModel.ItemChanged += OnSizeSpecificViewModelChanged;
          break;
      }
    }

    public double CorrectionInCm {
      get {
        if(ParentViewModel.MeasurementBaseType == MeasurementBaseType.Dimensioning) {
          return sizeSpecificDimensioningViewModel.CorrectionInCm;
        }
        // Measurement and Formula rows have no correction here and read -1.
        return -1;
      }
      set {
        // Writing the current value does nothing. Otherwise only Dimensioning rows are written,
        // inside a TransactionUnit, and a shaping that is not IShapingGrading throws
        // ArgumentException there.
        if(!CorrectionInCm.Equals(value)) {
          IShapingGrading shapingGrading = DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase as IShapingGrading;
          if(ParentViewModel.MeasurementBaseType == MeasurementBaseType.Dimensioning) {
            using(new TransactionUnit(TransactionId.SetMeasurementLength, true)) {
              if(shapingGrading == null) {
                throw new ArgumentException("ShapingBase is not ShapingGrading");
              }
              shapingGrading.MeasurementBusiness.SetCorrectionInCm(ParentViewModel.TableItemDimensioningViewModel, ShapeSizeDataViewModel, value);
            }
          }
        }
      }
    }

    public double CorrectionInInch { 
      // Example: a correction of 1.0 cm gives 0.3937, which rounds to 0.39 in. The -1 read by
      // other row types shows as -0.39.
      get { return Math.Round(CorrectionInCm / InchToCmFactor, DecimalPlacesForInch, MidpointRounding.AwayFromZero); }
      set {
        // The comparison uses the rounded value, so entering 0.39 over a 1.0 cm correction is
        // ignored, while 0.4 writes 1.016 cm.
        if(!CorrectionInInch.Equals(value)) {
          CorrectionInCm = value * InchToCmFactor;
        }
      }
    }

    public short CorrectionInStitches { 
      // Follows the same -1 rule and write path as CorrectionInCm, but holds a whole stitch count.
      get { if(ParentViewModel.MeasurementBaseType == MeasurementBaseType.Dimensioning) { return sizeSpecificDimensioningViewModel.CorrectionInStitches; } return -1; }
      set {
        if(CorrectionInStitches != value) {
          IShapingGrading shapingGrading = DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase as IShapingGrading;
          if(ParentViewModel.MeasurementBaseType == MeasurementBaseType.Dimensioning) {
            using(new TransactionUnit(TransactionId.SetMeasurementLength, true)) {
              if(shapingGrading == null) {
                throw new ArgumentException("ShapingBase is not ShapingGrading");
              }
              shapingGrading.MeasurementBusiness.SetCorrectionInStitches(ParentViewModel.TableItemDimensioningViewModel, ShapeSizeDataViewModel, value);
            }
          }        
        }
      }
    }

    public double LengthInCm {
      get
      {
        // A dimensioning shows its base length plus its correction, for example 40 cm plus 1.5 cm
        // gives 41.5 cm.
        switch (ParentViewModel.MeasurementBaseType) {
          case MeasurementBaseType.Measurement:
          case MeasurementBaseType.Formula:
            return sizeSpecificMeasurementOrFormulaViewModel.LengthInCm;
          case MeasurementBaseType.Dimensioning:
            return sizeSpecificDimensioningViewModel.LengthInCm + sizeSpecificDimensioningViewModel.CorrectionInCm;
          default:
            return -1;
        }
      }
      set {
        // Measurement rows set the length through MeasurementBusiness. Dimensioning rows keep the
        // base length and store the difference as a correction, so entering 42 over a 40 cm base
        // writes a 2 cm correction. Formula rows are left unchanged.
        if(!LengthInCm.Equals(value)) {
          IShapingGrading shapingGrading = DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase as IShapingGrading;
          switch(ParentViewModel.MeasurementBaseType) {
            case MeasurementBaseType.Measurement:
              using(new TransactionUnit(TransactionId.SetMeasurementLength, true)) {
                if(shapingGrading == null) {
                  throw new ArgumentException("ShapingBase is not ShapingGrading");
                }
                shapingGrading.MeasurementBusiness.SetLengthInCm(ParentViewModel.TableItemMeasurementViewModel, ShapeSizeDataViewModel, value);
              }
              break;
            case MeasurementBaseType.Dimensioning:
              CorrectionInCm = value - sizeSpecificDimensioningViewModel.LengthInCm;
              break;

            case MeasurementBaseType.Formula:
              break;

          }

        }

      }
    }

    public double LengthInInch {
      get {
        // Inch view of LengthInCm: 41.5 cm reads as 16.34 in, and setting 10 in writes 25.4 cm
        // through LengthInCm.
        return Math.Round(LengthInCm / InchToCmFactor, DecimalPlacesForInch, MidpointRounding.AwayFromZero);
      }
      set {
        if(!LengthInInch.Equals(value)) {
          LengthInCm = value * InchToCmFactor;
        }
      }
    }

    public MeasurementBaseWrapperViewModel ParentViewModel { get; }
    public IShapeSizeDataViewModel ShapeSizeDataViewModel { get; }

    /// <summary>
    /// Measurement and formula items raise notifications only for a length change. Both unit views
    /// are raised because the inch value is derived from centimetres.
    /// </summary>
    private void OnSizeSpecificViewModelChanged(object sender, EventArgs<SizeSpecificMeasurementOrFormulaDataProperties> e) {
      if(e.Argument == SizeSpecificMeasurementOrFormulaDataProperties.LengthInCm) {
        OnPropertyChanged(() => LengthInCm);
        OnPropertyChanged(() => LengthInInch);
      }
    }

    private void OnSizeSpecificViewModelChanged(object sender, EventArgs<SizeSpecificDimensioningViewModelProperties> e) {
      switch(e.Argument) {
        // A change to either correction unit also changes the summed length, so the lengths and
        // all three correction views are raised.
        case SizeSpecificDimensioningViewModelProperties.CorrectionInCm:
          OnPropertyChanged(() => LengthInCm);
          OnPropertyChanged(() => LengthInInch);
          OnPropertyChanged(() => CorrectionInCm);
          OnPropertyChanged(() => CorrectionInInch);
          OnPropertyChanged(() => CorrectionInStitches);
          break;
        case SizeSpecificDimensioningViewModelProperties.CorrectionInStitches:
          OnPropertyChanged(() => LengthInCm);
          OnPropertyChanged(() => LengthInInch);
          OnPropertyChanged(() => CorrectionInStitches);
          OnPropertyChanged(() => CorrectionInCm);
          OnPropertyChanged(() => CorrectionInInch);
          break;
        // A change of the length only affects the displayed lengths.
        case SizeSpecificDimensioningViewModelProperties.LengthInCm:
          OnPropertyChanged(() => LengthInCm);
          OnPropertyChanged(() => LengthInInch);
          break;
        default:
          break;
      }
    }
   }
}
