using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Linq.Expressions;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.UsedFlags;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Measurement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.StitchDensity;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColumnCycleRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CycleRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.GlobalSintralFunctionCallRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.JacquardRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.MultiSystemColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.NeedleBedDistanceRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PlatingColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ReclaimingRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RowSintralFunctionCallRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SfoInitRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SfoRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SintralPrintRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthGroup;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthSecondRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnMeasureWheelRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;

namespace Phx.Components.ViewModelFactory.PatternProject.Status
{
    /// <summary>
    ///     Repository binding view model for the <see cref="ReferencedInformationViewModel"/> component.
    /// </summary>
    public class ReferencedInformationViewModel
       : RepositoryBindingBase
    {
        /// <summary>
        /// Gets the flag whether is in debug mode.
        /// </summary>
        public static bool DebugSettings => false;

        /// <summary>
        /// Initializes a new instance of the <see cref="ReferencedInformationViewModel"/> class.
        /// </summary>
        /// <param name="parentViewModel">The parent view model.</param>
        /// <param name="usedInformation">The used information.</param>
        public ReferencedInformationViewModel(PatternProjectDataViewModel parentViewModel, IUsedInformation usedInformation)
        {
            ParentViewModel = parentViewModel;
            UsedInformation = usedInformation;
            StartObserve();
            ReferencedObjects = new ObservableCollection<IRepositoryBindingBase>();
            // The read-only wrapper shares the same list, so changes to ReferencedObjects show
            // through it and raise change notifications for bindings.
            ReferencedObjectsCollection = new ReadOnlyObservableCollection<IRepositoryBindingBase>(ReferencedObjects);
        }

        /// <summary>
        /// Gets the parent view model.
        /// </summary>
        public PatternProjectDataViewModel ParentViewModel { get; }

        /// <summary>
        /// Gets the used information layer.
        /// </summary>
        public IUsedInformation UsedInformation { get; }

        /// <summary>
        /// Gets a collection of referenced objects.
        /// </summary>
        public ObservableCollection<IRepositoryBindingBase> ReferencedObjects { get; }

        /// <summary>
        /// Gets the collection of <see cref="ReferencedObjects"/> as <see cref="ReadOnlyObservableCollection{T}"/>.
        /// </summary>
        public ReadOnlyObservableCollection<IRepositoryBindingBase> ReferencedObjectsCollection { get; }

        /// <summary>
        /// Starts observing the change events of the used information.
        /// </summary>
        internal void StartObserve()
        {
            // UsedInformation holds a reference to this instance through these handlers until
            // StopObserve or Cleanup runs.
            UsedInformation.TableChanged += OnTableChanged;
            UsedInformation.ModuleChanged += OnModuleChanged;
            UsedInformation.ColorArrangementChanged += OnColorArrangementChanged;
            UsedInformation.ModuleArrangementChanged += OnModuleArrangementChanged;
            UsedInformation.PatternElementChanged += OnPatternElementChanged;
            UsedInformation.YarnElementChanged += OnYarnElementChanged;
            UsedInformation.SingleShapeChanged += OnSingleShapeChanged;
        }

        /// <summary>
        /// Stops the observing.
        /// </summary>
        internal void StopObserve()
        {
            // Every handler attached in StartObserve is removed here. The two lists must stay in
            // step, or UsedInformation keeps a reference to this instance and keeps calling it.
            UsedInformation.TableChanged -= OnTableChanged;
            UsedInformation.ModuleChanged -= OnModuleChanged;
            UsedInformation.ColorArrangementChanged -= OnColorArrangementChanged;
            UsedInformation.ModuleArrangementChanged -= OnModuleArrangementChanged;
            UsedInformation.PatternElementChanged -= OnPatternElementChanged;
            UsedInformation.YarnElementChanged -= OnYarnElementChanged;
            UsedInformation.SingleShapeChanged -= OnSingleShapeChanged;
        }

        /// <summary>
        /// Cleanups this instance.
        /// </summary>
        public override void Cleanup()
        {
            // Handlers are detached before the list is cleared, so no event can put entries back
            // into ReferencedObjects after Cleanup has emptied it.
            StopObserve();
            ReferencedObjects.Clear();
        }

        /// <summary>
        /// Changes the language.
        /// </summary>
        public override void ChangeLanguage()
        {
            // After a language change, only the Translation property is raised again, so bindings
            // that read through Translation refresh their text.
            OnPropertyChanged(() => Translation);
        }

        /// <summary>
        /// Updates the knitting element status for module <see cref="ModuleLocalViewModel"/>.
        /// </summary>
        /// <param name="moduleLocalViewModel">The module local view model.</param>
        /// <param name="isReferencedValue">if set to <c>true</c> the module is referenced.
        /// If not, the info will be retrieved from the UsedInformation property. </param>
        internal void UpdateKnittingElementStatus(ModuleLocalViewModel moduleLocalViewModel, bool? isReferencedValue = default)
        {
            // When the caller passes an explicit value, that value wins even if UsedInformation
            // would report otherwise. IsModuleUsed is queried only when isReferencedValue is null.
            // The event handlers always pass the value carried by the event.
            var isReferenced = isReferencedValue ?? UsedInformation.IsModuleUsed(moduleLocalViewModel.Key);
            if (isReferenced)
            {
                ReferencedObjects.Add(moduleLocalViewModel);
            }
            else
            {
                // Remove on ObservableCollection removes only the first matching entry. It returns
                // false without throwing when the entry is absent, so marking an item that is not
                // listed as unused is harmless.
                ReferencedObjects.Remove(moduleLocalViewModel);
            }
            // The item's own flag is updated after the list change, so the flag and membership in
            // ReferencedObjects end up with the same state for this item.
            moduleLocalViewModel.UpdateReferencedFlag(isReferenced);
        }

        /// <summary>
        /// Updates the color arrange element status for color arrangement <see cref="ColorArrangementLocalViewModel"/>.
        /// </summary>
        /// <param name="colorArrangementLocalViewModel">The local color arrangement view model.</param>
        /// <param name="isReferencedValue">if set to <c>true</c> the color arrangement is referenced.
        /// If not, the info will be retrieved from the UsedInformation property. </param>
        internal void UpdateColorArrangeElementStatus(ColorArrangementLocalViewModel colorArrangementLocalViewModel, bool? isReferencedValue = default)
        {
            // The explicit value takes precedence; IsColorArrangementUsed is asked only when
            // isReferencedValue is null.
            var isReferenced = isReferencedValue ?? UsedInformation.IsColorArrangementUsed(colorArrangementLocalViewModel.Key);
            if (isReferenced)
            {
                ReferencedObjects.Add(colorArrangementLocalViewModel);
            }
            else
            {
                ReferencedObjects.Remove(colorArrangementLocalViewModel);
            }
            colorArrangementLocalViewModel.UpdateReferencedFlag(isReferenced);
        }

        /// <summary>
        /// Updates the module arrangement status for module arrangement <see cref="ModuleArrangementLocalViewModel"/>.
        /// </summary>
        /// <param name="moduleArrangementLocalViewModel">The local module arrangement view model.</param>
        /// <param name="isReferencedValue">if set to <c>true</c> the module arrangement is referenced.
        /// If not, the info will be retrieved from the UsedInformation property. </param>
        internal void UpdateModuleArrangementStatus(ModuleArrangementLocalViewModel moduleArrangementLocalViewModel, bool? isReferencedValue = default)
        {
            // The explicit value takes precedence; IsModuleArrangementUsed is asked only when
            // isReferencedValue is null.
            var isReferenced = isReferencedValue ?? UsedInformation.IsModuleArrangementUsed(moduleArrangementLocalViewModel.Key);
            if (isReferenced)
            {
                ReferencedObjects.Add(moduleArrangementLocalViewModel);
            }
            else
            {
                ReferencedObjects.Remove(moduleArrangementLocalViewModel);
            }
            moduleArrangementLocalViewModel.UpdateReferencedFlag(isReferenced);
        }

        /// <summary>
        /// Updates the yarn element status for yarn element <see cref="YarnElementViewModel"/>.
        /// </summary>
        /// <param name="yarnElementViewModel">The local yarn element view model.</param>
        /// <param name="yarnKey">The yarn element key (<see cref="YarnKey"/>).</param>
        /// <param name="isReferenced">if set to <c>true</c> the yarn element is referenced.</param>
        internal void UpdateYarnElementStatus(YarnElementViewModel yarnElementViewModel, YarnKey yarnKey, bool isReferenced)
        {
            // This check covers direct calls from outside the event path. A null yarn view model
            // is written to the trace and skipped, so the collection and the flags are left as
            // they were.
            if (yarnElementViewModel is null)
            {
                Trace.WriteLine("Using YarnElement is missing");
                return;
            }
            if (isReferenced)
            {
                ReferencedObjects.Add(yarnElementViewModel);
            }
            else
            {
                ReferencedObjects.Remove(yarnElementViewModel);
            }
            // The yarn flag takes the key as well as the state, unlike the other
            // UpdateReferencedFlag calls here, because one yarn view model is told which key
            // changed.
            yarnElementViewModel.UpdateReferencedFlag(isReferenced, yarnKey);
        }

        /// <summary>
        /// Updates the pattern element status for pattern element <see cref="PatternElementLocalViewModel"/>.
        /// </summary>
        /// <param name="patternElementLocalViewModel">The local pattern element view model.</param>
        /// <param name="isReferencedValue">if set to <c>true</c> the pattern element is referenced.
        /// If not, the info will be retrieved from the UsedInformation property. </param>
        internal void UpdatePatternElementStatus(PatternElementLocalViewModel patternElementLocalViewModel, bool? isReferencedValue = default)
        {
            // The explicit value takes precedence; IsPatternElementUsed is asked only when
            // isReferencedValue is null.
            var isReferenced = isReferencedValue ?? UsedInformation.IsPatternElementUsed(patternElementLocalViewModel.Key);
            if (isReferenced)
            {
                ReferencedObjects.Add(patternElementLocalViewModel);
            }
            else
            {
                ReferencedObjects.Remove(patternElementLocalViewModel);
            }
            patternElementLocalViewModel.UpdateReferencedFlag(isReferenced);
        }

        /// <summary>
        /// Updates the single shape status for single shape <see cref="SingleShapeDataViewModel"/>.
        /// </summary>
        /// <param name="singleShapeDataViewModel">The single shape view model.</param>
        /// <param name="isReferencedValue">if set to <c>true</c> the single shape is referenced.
        /// If not, the info will be retrieved from the UsedInformation property. </param>
        internal void UpdateSingleShapeStatus(SingleShapeDataViewModel singleShapeDataViewModel, bool? isReferencedValue = default)
        {
            // The explicit value takes precedence; IsSingleShapeUsed is asked only when
            // isReferencedValue is null.
            var isReferenced = isReferencedValue ?? UsedInformation.IsSingleShapeUsed(singleShapeDataViewModel.Key);
            if (isReferenced)
            {
                ReferencedObjects.Add(singleShapeDataViewModel);
            }
            else
            {
                ReferencedObjects.Remove(singleShapeDataViewModel);
            }
            singleShapeDataViewModel.UpdateReferencedFlag(isReferenced);
        }

        /// <summary>
        /// Updates the referenced table item.
        /// </summary>
        /// <param name="tableItem">The referenced table item on which's item status on will change.</param>
        /// <param name="isReferencedValue">if set to <c>true</c> the table item is referenced.
        /// If not, the info will be retrieved from the UsedInformation property. </param>
        internal void UpdateTableItemStatus(TableItemRefBaseViewModel tableItem, bool? isReferencedValue = default)
        {
            // Table keys are only unique within one table, so the kind of the item is passed
            // together with its key when the used state is queried.
            var isReferenced = isReferencedValue ?? UsedInformation.IsTableKeyUsed(tableItem.Kind, tableItem.Key);
            if (isReferenced)
            {
                ReferencedObjects.Add(tableItem);
            }
            else
            {
                ReferencedObjects.Remove(tableItem);
            }
            tableItem.UpdateReferencedFlag(isReferenced);
        }

        /// <summary>
        /// Handles the Changed event of the UsedInformation.Module.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnModuleChanged(object sender, EventArgs<Key16, bool> e)
        {
            // FirstArgument is the module key and SecondArgument is the new used state.
            UpdateKnittingElement(e.FirstArgument, e.SecondArgument);
        }

        /// <summary>
        /// Handles the Changed event of the UsedInformation.ModuleArrangement.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void OnModuleArrangementChanged(object sender, EventArgs<Key16, bool> e)
        {
            UpdateModuleArrangeElement(e.FirstArgument, e.SecondArgument);
        }

        /// <summary>
        /// Handles the Changed event of the UsedInformation.ColorArrangement.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs{TEventArgs1, TEventArgs2}"/> instance containing the event data.</param>
        private void OnColorArrangementChanged(object sender, EventArgs<Key16, bool> e)
        {
            UpdateColorArrangeElement(e.FirstArgument, e.SecondArgument);
        }

        /// <summary>
        /// Handles the Changed event of the UsedInformation.PatternElement.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs{TEventArgs1, TEventArgs2}"/> instance containing the event data.</param>
        private void OnPatternElementChanged(object sender, EventArgs<Key16, bool> e)
        {
            UpdatePatternElement(e.FirstArgument, e.SecondArgument);
        }

        /// <summary>
        /// Handles the Changed event of the UsedInformation.YarnElement.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs{TEventArgs1, TEventArgs2}"/> instance containing the event data.</param>
        private void OnYarnElementChanged(object sender, EventArgs<YarnKey, bool> e)
        {
            UpdateYarnElement(e.FirstArgument, e.SecondArgument);
        }

        /// <summary>
        /// Handles the SingleShapeChanged event of the UsedInformation.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs{TEventArgs1, TEventArgs2}"/> instance containing the event data.</param>
        private void OnSingleShapeChanged(object sender, EventArgs<Key16, bool> e)
        {
            // This calls the Key16 overload, which looks up the shape view model, and not the
            // overload that takes a view model.
            UpdateSingleShapeStatus(e.FirstArgument, e.SecondArgument);
        }

        /// <summary>
        /// Handles the Changed event of the UsedInformation.Table.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="Phx.EventArgs{TEventArgs1, TEventArgs2, TEventArgs3}"/> instance containing the event data.</param>
        private void OnTableChanged(object sender, EventArgs<TableKind, Key16, bool> e)
        {
            // Each table kind is sent to the table view model that shows it. StitchDensity,
            // KnittingRange, Measurement and Formula live under the grading data of the shape
            // collection, not on the parent view model. A new referable table kind needs its own
            // case here, or its events are dropped.
            switch (e.FirstArgument)
            {
                case TableKind.CarriageSpeed:
                    UpdateReferencedTable(ParentViewModel.TableCarriageSpeedViewModel, e.SecondArgument, e.ThirdArgument);
                    break;

                case TableKind.PresserFootCorrection:
                    UpdateReferencedTable(ParentViewModel.TablePresserFootCorrectionViewModel, e.SecondArgument, e.ThirdArgument);
                    break;

                case TableKind.Color:
                    UpdateReferencedTable(ParentViewModel.TableColorViewModel, e.SecondArgument, e.ThirdArgument);
                    break;

                case TableKind.ColorParameter:
                    UpdateReferencedTable(ParentViewModel.TableColorParameterViewModel, e.SecondArgument, e.ThirdArgument);
                    break;

                case TableKind.Cycle:
                    UpdateReferencedTable(ParentViewModel.TableCycleViewModel, e.SecondArgument, e.ThirdArgument);
                    break;

                case TableKind.ColumnCycle:
                    UpdateReferencedTable(ParentViewModel.TableColumnCycleViewModel, e.SecondArgument, e.ThirdArgument);
                    break;

                case TableKind.PlatingColor:
                    UpdateReferencedTable(ParentViewModel.TablePlatingColorViewModel, e.SecondArgument, e.ThirdArgument);
                    break;

                case TableKind.RackingCorrection:
                    UpdateReferencedTable(ParentViewModel.TableRackingCorrectionViewModel, e.SecondArgument, e.ThirdArgument);
                    break;

                case TableKind.Reclaiming:
                    UpdateReferencedTable(ParentViewModel.TableReclaimingViewModel, e.SecondArgument, e.ThirdArgument);
                    break;

                case TableKind.StitchLength:
                    UpdateReferencedTable(ParentViewModel.TableStitchLengthViewModel, e.SecondArgument, e.ThirdArgument);
                    break;

                case TableKind.StitchLengthSecond:
                    UpdateReferencedTable(ParentViewModel.TableStitchLengthSecondViewModel, e.SecondArgument, e.ThirdArgument);
                    break;

                case TableKind.TakeDownAuxiliary:
                    UpdateReferencedTable(ParentViewModel.TableTakeDownAuxiliaryViewModel, e.SecondArgument, e.ThirdArgument);
                    break;

                case TableKind.TakeDownMain:
                    UpdateReferencedTable(ParentViewModel.TableTakeDownMainViewModel, e.SecondArgument, e.ThirdArgument);
                    break;

                case TableKind.Yci:
                    UpdateReferencedTable(ParentViewModel.TableYciViewModel, e.SecondArgument, e.ThirdArgument);
                    break;

                case TableKind.StitchLengthGroup:
                    UpdateReferencedTable(ParentViewModel.TableStitchLengthGroupViewModel, e.SecondArgument, e.ThirdArgument);
                    break;

                case TableKind.Ydi:
                    UpdateReferencedTable(ParentViewModel.TableYdiViewModel, e.SecondArgument, e.ThirdArgument);
                    break;

                case TableKind.Ypi:
                    UpdateReferencedTable(ParentViewModel.TableYpiViewModel, e.SecondArgument, e.ThirdArgument);
                    break;

                case TableKind.SintralPrint:
                    UpdateReferencedTable(ParentViewModel.TableSintralPrintViewModel, e.SecondArgument, e.ThirdArgument);
                    break;

                case TableKind.MultiSystemColor:
                    UpdateReferencedTable(ParentViewModel.TableMultiSystemColorViewModel, e.SecondArgument, e.ThirdArgument);
                    break;

                case TableKind.RowSintralFunctionCall:
                    UpdateReferencedTable(ParentViewModel.TableRowSintralFunctionCallViewModel, e.SecondArgument, e.ThirdArgument);
                    break;

                case TableKind.GlobalSintralFunctionCall:
                    UpdateReferencedTable(ParentViewModel.TableGlobalSintralFunctionCallViewModel, e.SecondArgument, e.ThirdArgument);
                    break;

                case TableKind.StitchDensity:
                    UpdateReferencedTable(ParentViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel, e.SecondArgument, e.ThirdArgument);
                    break;

                case TableKind.KnittingRangeType:
                    UpdateReferencedTable(ParentViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel, e.SecondArgument, e.ThirdArgument);
                    break;

                case TableKind.Jacquard:
                    UpdateReferencedTable(ParentViewModel.TableJacquardViewModel, e.SecondArgument, e.ThirdArgument);
                    break;

                case TableKind.YarnMeasureWheel:
                    UpdateReferencedTable(ParentViewModel.TableYarnMeasureWheelViewModel, e.SecondArgument, e.ThirdArgument);
                    break;

                case TableKind.Measurement2:
                    UpdateReferencedTable(ParentViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableMeasurementViewModel, e.SecondArgument, e.ThirdArgument);
                    break;

                case TableKind.Formula:
                    UpdateReferencedTable(ParentViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel, e.SecondArgument, e.ThirdArgument);
                    break;

                case TableKind.Sfo:
                    UpdateReferencedTable(ParentViewModel.TableSfoViewModel, e.SecondArgument, e.ThirdArgument);
                    break;

                case TableKind.SfoInit:
                    UpdateReferencedTable(ParentViewModel.TableSfoInitViewModel, e.SecondArgument, e.ThirdArgument);
                    break;

                case TableKind.NeedleBedDistance:
                    UpdateReferencedTable(ParentViewModel.TableNeedleBedDistanceViewModel, e.SecondArgument, e.ThirdArgument);
                    break;

                // These kinds, and any value not named above, have no table view model handled
                // here. Change events for them leave ReferencedObjects and all flags unchanged.
                // other version: case TableKind.Ast: (no such kind here)
                // other version: case TableKind.CarrierDefinition: (no such kind here)
                // other version: case TableKind.CarriagePathDefinition: (no such kind here)
                // other version: case TableKind.ClearAstLoop: (no such kind here)
                // other version: case TableKind.ClearTable: (no such kind here)
                // other version: case TableKind.CorrectionTable: (no such kind here)
                // other version: case TableKind.Definition: (no such kind here)
                // other version: case TableKind.DsrCalibration: (no such kind here)
                // other version: case TableKind.FeederPathDefinition: (no such kind here)
                // other version: case TableKind.FeederProperties: (no such kind here)
                // other version: case TableKind.GaugeSampling: (no such kind here)
                // other version: case TableKind.HomepositionTable: (no such kind here)
                // other version: case TableKind.LaserSensorCorrection: (no such kind here)
                // other version: case TableKind.LaserSensorSetting: (no such kind here)
                // other version: case TableKind.MainTakedown: (no such kind here)
                // other version: case TableKind.NeedleIndividualSetting: (no such kind here)
                // other version: case TableKind.NeedleMarkOffsetSetting: (no such kind here)
                // other version: case TableKind.Num: (no such kind here)
                // other version: case TableKind.OldMachineSintralPrint: (no such kind here)
                // other version: case TableKind.OldMachineSintralPrintData: (no such kind here)
                // other version: case TableKind.PatternRegister: (no such kind here)
                // other version: case TableKind.PreStitchMovementSetting: (no such kind here)
                // other version: case TableKind.PreStitchSensorSucking: (no such kind here)
                // other version: case TableKind.QuantityCorrection: (no such kind here)
                // other version: case TableKind.RackingCorrectionSetting: (no such kind here)
                // other version: case TableKind.SfoOverwrite: (no such kind here)
                // other version: case TableKind.ShaftingTableHandle: (no such kind here)
                // other version: case TableKind.ShaftingTableHold: (no such kind here)
                // other version: case TableKind.ShoulderWidthSetup: (no such kind here)
                // other version: case TableKind.Sint: (no such kind here)
                // other version: case TableKind.SintralPrintNr: (no such kind here)
                // other version: case TableKind.SintralPrintP: (no such kind here)
                // other version: case TableKind.SintralPrintPositionSetting: (no such kind here)
                // other version: case TableKind.SintralPrintProperty: (no such kind here)
                // other version: case TableKind.SintralPrintV2: (no such kind here)
                // other version: case TableKind.SlopeSetting: (no such kind here)
                // other version: case TableKind.SpeedEnvelope: (no such kind here)
                // other version: case TableKind.StitchPatternMovementSetting: (no such kind here)
                // other version: case TableKind.Undefined: (no such kind here)
                default:
                    break;
            }
        }

        /// <summary>
        /// Updates the module arrange element.
        /// </summary>
        /// <param name="key">The key (<see cref="Key16"/>) of the module arrange element.</param>
        /// <param name="isReferenced">if set to <c>true</c> the module arrange element is referenced.</param>
        private void UpdateModuleArrangeElement(Key16 key, bool isReferenced)
        {
            // Only the first arrangement with an equal key is updated. If the key is not present,
            // nothing happens.
            var itemViewModel = ParentViewModel.ModuleArrangementCollectionViewModel.Collection.FirstOrDefault(itm => itm.Key.Equals(key));
            if (itemViewModel is ModuleArrangementLocalViewModel moduleArrangeViewModel)
            {
                UpdateModuleArrangementStatus(moduleArrangeViewModel, isReferenced);
            }
        }

        /// <summary>
        /// Updates the color arrange element.
        /// </summary>
        /// <param name="key">The key (<see cref="Key16"/>) of the color arrange element.</param>
        /// <param name="isReferenced">if set to <c>true</c> the color arrange element is referenced.</param>
        private void UpdateColorArrangeElement(Key16 key, bool isReferenced)
        {
            var itemViewModel = ParentViewModel.ColorArrangementCollectionViewModel.Collection.FirstOrDefault(itm => itm.Key.Equals(key));
            if (itemViewModel is ColorArrangementLocalViewModel colorArrangeViewModel)
            {
                UpdateColorArrangeElementStatus(colorArrangeViewModel, isReferenced);
            }
        }

        /// <summary>
        /// Updates the knitting element.
        /// </summary>
        /// <param name="key">The key (<see cref="Key16"/>) of the knitting element.</param>
        /// <param name="isReferenced">if set to <c>true</c> the knitting element is referenced.</param>
        private void UpdateKnittingElement(Key16 key, bool isReferenced)
        {
            // Modules are matched on Key.UnFlaggedKey, not on Key as the other collections are.
            // The key in the event is compared with the module key stripped of its flag part, so a
            // module whose stored key carries flag bits is still found. Changing this to
            // Key.Equals would miss such modules.
            var itemViewModel = ParentViewModel.ModuleCollectionViewModel.Collection.FirstOrDefault(itm => itm.Key.UnFlaggedKey.Equals(key));
            // This type pattern also fails on null, so an event for a module that is not in the
            // collection changes nothing.
            if (itemViewModel is ModuleLocalViewModel moduleViewModel)
            {
                UpdateKnittingElementStatus(moduleViewModel, isReferenced);
            }
        }

        /// <summary>
        /// Updates the yarn element.
        /// </summary>
        /// <param name="key">The key (<see cref="YarnKey"/>) of the yarn element.</param>
        /// <param name="isReferenced">if set to <c>true</c> the yarn element is referenced.</param>
        private void UpdateYarnElement(YarnKey key, bool isReferenced)
        {
            // The yarn is looked up through GetYarnElementViewModel and not by scanning a
            // collection. The same YarnKey is passed on so the yarn view model can update the flag
            // for that key.
            if (ParentViewModel.YarnElementCollectionViewModel.GetYarnElementViewModel(key) is YarnElementViewModel yarnElementViewModel)
            {
                UpdateYarnElementStatus(yarnElementViewModel, key, isReferenced);
            }
        }

        /// <summary>
        /// Updates the pattern element.
        /// </summary>
        /// <param name="key">The key (<see cref="Key16"/>) of the pattern element.</param>
        /// <param name="isReferenced">if set to <c>true</c> the pattern element is referenced.</param>
        private void UpdatePatternElement(Key16 key, bool isReferenced)
        {
            var itemViewModel = ParentViewModel.PatternElementCollectionViewModel.Collection.FirstOrDefault(itm => itm.Key.Equals(key));
            if (itemViewModel is PatternElementLocalViewModel patternElementViewModel)
            {
                UpdatePatternElementStatus(patternElementViewModel, isReferenced);
            }
        }

        /// <summary>
        /// Updates the single shape status.
        /// </summary>
        /// <param name="key">The key (<see cref="Key16"/>) of the single shape.</param>
        /// <param name="isReferenced">if set to <c>true</c> the single shape is referenced.</param>
        private void UpdateSingleShapeStatus(Key16 key, bool isReferenced)
        {
            // Shapes are searched across everything GetAllSingleShapeViewModels returns, not in a
            // single collection. The first shape with an equal key is the one updated.
            var itemViewModel = ParentViewModel.ShapeCollectionViewModel.GetAllSingleShapeViewModels().FirstOrDefault(itm => itm.Key.Equals(key));
            if (itemViewModel is SingleShapeDataViewModel singleShapeDataViewModel)
            {
                UpdateSingleShapeStatus(singleShapeDataViewModel, isReferenced);
            }
        }

        /// <summary>
        /// Updates the referenced table items.
        /// </summary>
        /// <param name="tableViewModel">The table view model.</param>
        /// <param name="key">The key (<see cref="Key16"/>) of the referenced table item.</param>
        /// <param name="isReferenced">if set to <c>true</c> the table items is referenced.</param>
        private void UpdateReferencedTable<TDataTable, TDataTableItem, TItemViewModel>(ITableRefBaseViewModel<TDataTable, TDataTableItem, TItemViewModel> tableViewModel, Key16 key, bool isReferenced)
            where TDataTable : ITableRefBase<TDataTableItem>
            where TDataTableItem : ITableItemRefBase
            where TItemViewModel : ITableItemRefBaseViewModel<TDataTableItem>
        {
            // The item is boxed to object before the cast because a generic TItemViewModel cannot
            // be cast straight to a class type. If any item in Items is not a
            // TableItemRefBaseViewModel, this cast throws InvalidCastException and ends the
            // search, so every item type used with this method has to derive from
            // TableItemRefBaseViewModel.
            var itemViewModel = tableViewModel.Items.FirstOrDefault(itm => ((TableItemRefBaseViewModel)((object)itm)).Key.Equals(key));
            // FirstOrDefault returns null when no item has the key, and the type pattern fails on
            // null. An event for a key the table does not show is therefore ignored, and neither
            // ReferencedObjects nor any flag changes.
            if (itemViewModel is TableItemRefBaseViewModel referencedTable)
            {
                UpdateTableItemStatus(referencedTable, isReferenced);
            }
        }

        /// <summary>
        /// Gets all referenced yarn keys.
        /// </summary>
        /// <returns><see cref="IReadOnlyList{T}"/> of <see cref="YarnKey"/>.</returns>
        internal IReadOnlyList<YarnKey> GetAllReferencedYarnKeys()
        {
            // The yarn keys come straight from UsedInformation, not from ReferencedObjects, so a
            // yarn that is used but has no view model is still included.
            return UsedInformation.GetAllUsedYarnKeys();
        }
    }
}
