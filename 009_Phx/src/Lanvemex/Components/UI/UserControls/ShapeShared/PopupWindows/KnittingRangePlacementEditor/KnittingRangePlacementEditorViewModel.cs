/*
 * Backs the knitting range placement popup by exposing one placement's inside flag, its offset to
 * the reference point in two units, and its selected knitting range for binding. Each setter
 * writes the change to the placement data view model inside a TransactionUnit. It then asks the
 * current shaping, if it is a line shape or a grading, to update the placement for that property.
 * The constructor subscribes to the knitting range table's collection changes and to the
 * placement's ItemChanged event, and Close removes both before the controller closes the window.
 * Changes made elsewhere reach the view through the ItemChanged handler.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using Phx.Components.Business;
using Phx.Components.Business.Base;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;
using Phx.Translation;
using KnittingRangePlacementDataProperties = Phx.Components.Data.PatternData.Tables.KnittingRangePlacementDataProperties;

namespace Phx.Components.UI.UserControls.ShapeShared.PopupWindows.KnittingRangePlacementEditor
{
    public class KnittingRangePlacementEditorViewModel : PopupViewModelBase
    {
        public KnittingRangePlacementEditorViewModel(IKnittingRangePlacementDataViewModel knittingRangePlacementDataViewModel)
        {
            KnittingRangePlacementDataViewModel = knittingRangePlacementDataViewModel;

            // add event about knitting range type change
            KnittingRangePlacementDataViewModel.KnittingRangeViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel.Items.AddCollectionChanged(OnKnittingRangeTypeChanged);

            // The initial selection is the table item whose Key equals the placement's
            // KnittingRangeTableItemKey, searched among all table items rather than only the main
            // ones; it stays null when no item matches.
            Key16 itemKeyToSelect = knittingRangePlacementDataViewModel.KnittingRangeTableItemKey;
            _selectedTableItemKnittingRangeViewModel =
                KnittingRangePlacementDataViewModel.KnittingRangeViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel.Items.FirstOrDefault(item => item.Key.Equals(itemKeyToSelect));

            // Both handlers attached in this constructor stay attached until Close removes them.
            KnittingRangePlacementDataViewModel.ItemChanged += KnittingRangePlacementDataViewModelOnItemChanged;
        }

        /// <summary>
        /// The command can always execute; running it detaches this view model's handlers and then
        /// closes the editor through the controller.
        /// </summary>
        public ICommand CloseCommand =>
            _closeCommand ??= new ActionCommand(() => Close(),
                _ => Close_CanExecute());

        /// <summary>
        /// Resolved from the dependency injection factory on every read rather than held in a
        /// field.
        /// </summary>
        public IApplicationService ApplicationService => DependencyInjectionFactory.GetInstance<IApplicationService>();

        public bool IsKnittingAreaInsideOffset
        {
            get => KnittingRangePlacementDataViewModel.IsInside;

            set
            {
                // An equal value returns before any transaction opens, so rebinding the same value
                // causes no shaping update or notification.
                if (KnittingRangePlacementDataViewModel.IsInside == value)
                    return;

                using (new TransactionUnit(TransactionId.MultiBase, true))
                {
                    KnittingRangePlacementDataViewModel.IsInside = value;
                    OnAutoPropertyChanged(nameof(IsKnittingAreaInsideOffset));

                    // ShapingBase is tested against both interfaces, and whichever one it
                    // implements receives the update; if it implements neither, only the data view
                    // model changes.
                    IShapingLineShape shapingLineShape = this.ApplicationService.ShapeService.ShapingBase as IShapingLineShape;
                    IShapingGrading shapingGrading = this.ApplicationService.ShapeService.ShapingBase as IShapingGrading;

                    shapingLineShape?.KnittingRangePlacementBusiness.UpdateKnittingRangePlacement(KnittingRangePlacementDataViewModel, KnittingRangePlacementDataProperties.IsInside);
                    shapingGrading?.KnittingRangePlacementBusiness.UpdateKnittingRangePlacement(KnittingRangePlacementDataViewModel, KnittingRangePlacementDataProperties.IsInside);

                }
            }
        }

        /// <summary>
        /// Fixed to true, so any binding that depends on it always sees stitch units.
        /// </summary>
        public bool IsViewInStitchUnit => true;


        public IKnittingRangePlacementDataViewModel KnittingRangePlacementDataViewModel { get; }

        /// <summary>
        /// Lists only main table items; OnKnittingRangeTypeChanged announces this list again
        /// whenever the table collection changes.
        /// </summary>
        public IEnumerable<object> MainKnittingRangeViewModels =>
            KnittingRangePlacementDataViewModel.TableItemPositionInfoBaseViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel.Items.Where(m => m.IsMainItem);

        /// <summary>
        /// The label comes from the translation table: the centimetre label when input is in
        /// centimetres, the inch label otherwise.
        /// </summary>
        public string MeasuringUnit
        {
            get
            {
                return KnittingRangePlacementDataViewModel.TableItemPositionInfoBaseViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.IsInputInCm
                    ? TranslationManager.Translation["NewMeasurementPopup_LabelCm"].ToString()
                    : TranslationManager.Translation["NewMeasurementPopup_LabelInch"].ToString();
            }
        }

        public double OffsetMax => 0;

        public double OffsetMin => 0;

        /// <summary>
        /// Reads and writes the placement's OffsetToReferencePoint directly; the stitch property
        /// below is derived from this value.
        /// </summary>
        public double OffsetToReferencePointInCm
        {
            get => KnittingRangePlacementDataViewModel.OffsetToReferencePoint;

            set
            {
                if (KnittingRangePlacementDataViewModel.OffsetToReferencePoint.Equals(value))
                    return;

                using (new TransactionUnit(TransactionId.MultiBase, true))
                {
                    KnittingRangePlacementDataViewModel.OffsetToReferencePoint = value;

                    IShapingLineShape shapingLineShape = this.ApplicationService.ShapeService.ShapingBase as IShapingLineShape;
                    IShapingGrading shapingGrading = this.ApplicationService.ShapeService.ShapingBase as IShapingGrading;

                    shapingLineShape?.KnittingRangePlacementBusiness.UpdateKnittingRangePlacement(KnittingRangePlacementDataViewModel, KnittingRangePlacementDataProperties.OffsetToReferencePoint);
                    shapingGrading?.KnittingRangePlacementBusiness.UpdateKnittingRangePlacement(KnittingRangePlacementDataViewModel, KnittingRangePlacementDataProperties.OffsetToReferencePoint);
                }

                // Notifications are raised after the transaction block ends, and the stitch value
                // is announced too because it is derived from this one.
                OnAutoPropertyChanged();
                OnPropertyChanged(() => OffsetToReferencePointInStitches);
            }
        }

        public double OffsetToReferencePointInStitches
        {
            get
            {
                // The conversion ratio is pattern rows divided by StitchDensityTo: with 20 rows
                // and a density of 10 the ratio is 2, so an offset of 3 becomes 6 stitches.
                double stitchDensity = KnittingRangePlacementDataViewModel.TableItemPositionInfoBaseViewModel.SingleShapeDataViewModel.StitchDensityTo;

                return OffsetToReferencePointInCm * (StitchDensityPatternHeight / stitchDensity);
            }
            set
            {
                if (OffsetToReferencePointInStitches.Equals(value))
                    return;

                double stitchDensity = KnittingRangePlacementDataViewModel.TableItemPositionInfoBaseViewModel.SingleShapeDataViewModel.StitchDensityTo;

                // This is the inverse of the getter: with the same ratio of 2, entering 6 stitches
                // gives 3. The result is stored through the other setter, so the transaction, the
                // shaping update and both notifications happen there.
                double offsetInCm = value / (StitchDensityPatternHeight / stitchDensity);

                OffsetToReferencePointInCm = offsetInCm;
            }
        }

        /// <summary>
        /// OK only closes the editor, because each setter has already written its change.
        /// </summary>
        public ICommand OkCommand =>
            _saveCommand ??= new ActionCommand(Ok,
                _ => true);

        public Key16 SelectedKnittingRangeKey
        {
            get => SelectedTableItemKnittingRangeViewModel.Key;
            set => SelectedTableItemKnittingRangeViewModel.Key.Equals(value.Key);
        }

        public ITableItemKnittingRangeViewModel SelectedTableItemKnittingRangeViewModel
        {
            get => _selectedTableItemKnittingRangeViewModel;

            set
            {
                // The check compares references, so selecting the current item again does nothing.
                if (_selectedTableItemKnittingRangeViewModel == value)
                    return;

                // A null selection closes the editor through the controller instead of being
                // stored, so the field keeps its last item.
                if (value == null)
                {
                    KnittingRangePlacementEditorController.Close();
                    return;
                }

                IShapingLineShape shapingLineShape = this.ApplicationService.ShapeService.ShapingBase as IShapingLineShape;
                IShapingGrading shapingGrading = this.ApplicationService.ShapeService.ShapingBase as IShapingGrading;

                // The field is updated before the transaction, so the key written below and the
                // later notification both use the new item.
                _selectedTableItemKnittingRangeViewModel = value;

                using (new TransactionUnit(TransactionId.MultiBase, true))
                {
                    // The key is written to the underlying KnittingRangePlacementData, and the
                    // shaping business is then told that KnittingRangeTableItemKey changed.
                    KnittingRangePlacementDataViewModel.KnittingRangePlacementData.KnittingRangeTableItemKey = _selectedTableItemKnittingRangeViewModel.Key;

                    shapingLineShape?.KnittingRangePlacementBusiness.UpdateKnittingRangePlacement(KnittingRangePlacementDataViewModel, KnittingRangePlacementDataProperties.KnittingRangeTableItemKey);
                    shapingGrading?.KnittingRangePlacementBusiness.UpdateKnittingRangePlacement(KnittingRangePlacementDataViewModel, KnittingRangePlacementDataProperties.KnittingRangeTableItemKey);
                }

                OnAutoPropertyChanged();
            }
        }

        /// <summary>
        /// Centimetre input uses one decimal place and a step of 0.1; other input uses two places
        /// and a step of 0.01.
        /// </summary>
        public double UnitDecimalPlaces => KnittingRangePlacementDataViewModel.TableItemPositionInfoBaseViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.IsInputInCm
            ? 1
            : 2;

        public double UnitStepSize => KnittingRangePlacementDataViewModel.TableItemPositionInfoBaseViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.GradingPropertiesDataViewModel.IsInputInCm ? 0.1 : 0.01;

        /// <summary>
        /// This is the row count of the fabric piece's stitch density pattern, the numerator of the
        /// stitch conversion ratio.
        /// </summary>
        private double StitchDensityPatternHeight => KnittingRangePlacementDataViewModel.TableItemPositionInfoBaseViewModel.SingleShapeDataViewModel.FabricPieceViewModel.StitchDensityPatternViewModel.Rows;

        private ICommand _closeCommand;
        private ICommand _saveCommand;
        private ITableItemKnittingRangeViewModel _selectedTableItemKnittingRangeViewModel;

        /// <summary>
        /// Both handlers are removed before the controller closes the window, so later data or
        /// table changes no longer reach this instance through them.
        /// </summary>
        private void Close()
        {
            KnittingRangePlacementDataViewModel.KnittingRangeViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel.Items.RemoveCollectionChanged(OnKnittingRangeTypeChanged);
            KnittingRangePlacementDataViewModel.ItemChanged -= KnittingRangePlacementDataViewModelOnItemChanged;

            KnittingRangePlacementEditorController.Close();
        }

        private bool Close_CanExecute()
        {
            return true;
        }

        /// <summary>
        /// Turns placement property changes into view notifications. Properties with no bound view
        /// property are ignored. Any value not listed throws ArgumentOutOfRangeException, so a new
        /// property needs a case here.
        /// </summary>
        private void KnittingRangePlacementDataViewModelOnItemChanged(object sender, EventArgs<KnittingRangePlacementDataProperties> eventArgs)
        {
            switch (eventArgs.Argument)
            {
                case KnittingRangePlacementDataProperties.Id:
                // other version: case KnittingRangePlacementDataProperties.KnittingRangeId:
                case KnittingRangePlacementDataProperties.KnittingRangeTableItemKey:
                // The properties of this version the editor does not show.
                case KnittingRangePlacementDataProperties.ShapeMarkKey:
                case KnittingRangePlacementDataProperties.IsRoundedOnTours:
                case KnittingRangePlacementDataProperties.CalculatedOffsetInCm:
                case KnittingRangePlacementDataProperties.ZIndex:
                case KnittingRangePlacementDataProperties.Height:
                case KnittingRangePlacementDataProperties.SubKnittingRangeTypeHeightsNew:
                case KnittingRangePlacementDataProperties.IsHeightNegativeError:
                    break;
                case KnittingRangePlacementDataProperties.IsInside:
                    OnPropertyChanged(() => IsKnittingAreaInsideOffset);
                    break;
                // Both offset forms are announced for either offset property because the stitch
                // value is derived from the stored offset.
                case KnittingRangePlacementDataProperties.OffsetToReferencePoint:
                    OnPropertyChanged(() => OffsetToReferencePointInCm);
                    OnPropertyChanged(() => OffsetToReferencePointInStitches);
                    break;
                case KnittingRangePlacementDataProperties.OffsetStitchesToReferencePoint:
                    OnPropertyChanged(() => OffsetToReferencePointInCm);
                    OnPropertyChanged(() => OffsetToReferencePointInStitches);
                    break;
                // other version: case KnittingRangePlacementDataProperties.ControlPointMode:
                    // break;
                // other version: case KnittingRangePlacementDataProperties.ProfileReferenceOffset:
                    // break;
                // other version: case KnittingRangePlacementDataProperties.ProfileReferenceOffsetInStitches:
                    // break;
                // other version: case KnittingRangePlacementDataProperties.ProfileReferenceType:
                    // break;
                // other version: case KnittingRangePlacementDataProperties.ProfileSegmentMode:
                    // break;
                // other version: case KnittingRangePlacementDataProperties.UnitMode:
                    // break;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        /// <summary>
        /// Keeps the selection across list changes: the selected item is captured, the filtered
        /// list is announced again, and the captured item is assigned back. If the refresh left a
        /// different item selected, this restores the captured one through the setter; if nothing
        /// changed, the setter returns at its equality check.
        /// </summary>
        private void OnKnittingRangeTypeChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            ITableItemKnittingRangeViewModel selectedTableItemKnittingRangeViewModel = SelectedTableItemKnittingRangeViewModel;
            OnPropertyChanged(nameof(MainKnittingRangeViewModels));
            SelectedTableItemKnittingRangeViewModel = selectedTableItemKnittingRangeViewModel;
        }

        private void Ok()
        {
            Close();
        }
    }
}
