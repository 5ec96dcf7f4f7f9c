/*
 * Keeps the "used" flags of project view models in step with the data layer's usage tracking, and
 * answers "where is this used" queries. Once the constructor has subscribed to each source in the
 * array, each change event is turned into a lookup of the matching module, arrangement, pattern
 * element, yarn, shape or table-row view model, whose flag is then set. For queries, the project's
 * UsedInformation returns the referencing data objects, and each one is mapped back to the view
 * model that shows it. The shared state is the source array: Cleanup unsubscribes from it, and
 * UpdateUsedInformationSource swaps it with matching unsubscribe and subscribe calls. When no
 * explicit value is given, an item counts as used as soon as any source reports it.
 */
using Phx.Components.Data.PatternData.Tables;
using System;

using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.UsedFlags;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PatternElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.ControlDimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Dimensioning;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Formula;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.GradingPoint;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.Measurement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CycleRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColumnCycleRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FabricPiece;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormMarksRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.GlobalSintralFunctionCallRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.JacquardRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.MultiSystemColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PlatingColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ReclaimingRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RowSintralFunctionCallRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SfoInitRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SfoRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SintralPrintRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthGroup;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthSecondRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchLengthRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnMeasureWheelRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnToColorAssignmentRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.NeedleBedDistanceRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YdiRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YpiRef;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection.Common;
using Trace = System.Diagnostics.Trace;

namespace Phx.Components.ViewModelFactory.PatternProject.Status
{
	/// <summary>
	/// Links the data-layer usage sources to the view models reached through ParentViewModel, with
	/// no collections of its own. Every lookup walks the parent's child view models at call time,
	/// so results follow whatever those collections hold at that moment.
	/// </summary>
	public class UsedInformationViewModel : RepositoryBindingBase, IUsedInformationViewModel
	{
		/// <summary>
		/// Constant false. Reading it involves no instance state.
		/// </summary>
		public static bool DebugSettings => false;

		/// <summary>
		/// Root for every lookup in this class: tables, collections, grading data, pattern
		/// collection and project kind are all read through it on each call. It is never replaced
		/// after construction.
		/// </summary>
		public PatternProjectDataViewModel ParentViewModel { get; }
		/// <summary>
		/// The sources whose events this object handles. It is swapped only inside
		/// UpdateUsedInformationSource, so the handlers stay attached to exactly the array held
		/// here. It must not be null, because StartObserve, StopObserve and every status method
		/// read its Length or enumerate it.
		/// </summary>
		public IUsedInformation[] UsedInformationCollection { get; private set; }

		/// <summary>
		/// Subscribes at once, so events are handled from construction until Cleanup or StopObserve
		/// runs. An empty array is allowed: nothing is subscribed, and every computed status
		/// becomes false.
		/// </summary>
		public UsedInformationViewModel(PatternProjectDataViewModel parentViewModel, IUsedInformation[] usedInformationCollection) 
        {
            ParentViewModel = parentViewModel;
            UsedInformationCollection = usedInformationCollection;
            StartObserve();
        }

        /// <summary>
        /// Each GetUsedReferences overload asks the project's single UsedInformation object (not
        /// the subscribed array) for the data objects that reference the given key. It then
        /// converts them to view models through GetViewModelsToUsedReferences. For example, a color
        /// arrangement referenced by two patterns yields the two pattern view models.
        /// </summary>
        public IEnumerable<IRepositoryBindingBase> GetUsedReferences(IColorArrangementLocalViewModel colorArrangementLocalViewModel)
        {
            var usedReferences = ParentViewModel.PatternProjectData.UsedInformation.ColorArrangementUsedReferences(colorArrangementLocalViewModel.Key);
            return GetViewModelsToUsedReferences(usedReferences);
        }

        public IEnumerable<IRepositoryBindingBase> GetUsedReferences(IModuleArrangementLocalViewModel moduleArrangementLocalViewModel)
        {
            var usedReferences = ParentViewModel.PatternProjectData.UsedInformation.ModuleArrangementUsedReferences(moduleArrangementLocalViewModel.Key);
            return GetViewModelsToUsedReferences(usedReferences);
        }

        public IEnumerable<IRepositoryBindingBase> GetUsedReferences(IModuleLocalViewModel moduleLocalViewModel)
        {
            var usedReferences = ParentViewModel.PatternProjectData.UsedInformation.ModuleUsedReferences(moduleLocalViewModel.Key);
            return GetViewModelsToUsedReferences(usedReferences);
        }

        /// <summary>
        /// Collects the references of the yarn element's own key. For texture and type view models,
        /// it also collects the references of every color combination, using a key built from the
        /// element's Key and Kind plus the combination's Index. With three combinations that makes
        /// four queries, and their results are concatenated before mapping.
        /// </summary>
        public IEnumerable<IRepositoryBindingBase> GetUsedReferences(IYarnElementViewModel yarnElementViewModel)
        {
            // ToList materializes the first result so the combination loops can append to it with
            // AddRange.
            var usedReferences = ParentViewModel.PatternProjectData.UsedInformation.YarnElementUsedReferences(yarnElementViewModel.YarnKey).ToList();

            switch (yarnElementViewModel)
            {
                // The texture and type branches run the same loop. They differ only in the view
                // model type that exposes YarnColorCollectionViewModelInternal, so a change to the
                // key construction must be made in both.
                case YarnTextureViewModel yarnTextureViewModel:
                    foreach (var yarnColorCombinationViewModel in yarnTextureViewModel.YarnColorCollectionViewModelInternal.YarnColorCombinationCollection)
                    {
                        var yarnColorCombinationReferences = ParentViewModel.PatternProjectData.UsedInformation.YarnElementUsedReferences(new YarnKey(yarnElementViewModel.YarnKey.Key, yarnElementViewModel.YarnKey.Kind, yarnColorCombinationViewModel.Index));
                        usedReferences.AddRange(yarnColorCombinationReferences);
                    }
                    break;
                case YarnTypeViewModel yarnTypeViewModel:
                    foreach (var yarnColorCombinationViewModel in yarnTypeViewModel.YarnColorCollectionViewModelInternal.YarnColorCombinationCollection)
                    {
                        var yarnColorCombinationReferences = ParentViewModel.PatternProjectData.UsedInformation.YarnElementUsedReferences(new YarnKey(yarnElementViewModel.YarnKey.Key, yarnElementViewModel.YarnKey.Kind, yarnColorCombinationViewModel.Index));
                        usedReferences.AddRange(yarnColorCombinationReferences);
                    }
                    break;
                // Other yarn element kinds contribute only the references of their own key.
                default:
                    break;
            }

            return GetViewModelsToUsedReferences(usedReferences);
        }

        public IEnumerable<IRepositoryBindingBase> GetUsedReferences(IPatternElementLocalViewModel patternElementLocalViewModel)
        {
            var usedReferences = ParentViewModel.PatternProjectData.UsedInformation.PatternElementUsedReferences(patternElementLocalViewModel.Key);
            return GetViewModelsToUsedReferences(usedReferences);
        }

        public IEnumerable<IRepositoryBindingBase> GetUsedReferences(ISingleShapeDataViewModel singleShapeDataViewModel)
        {
            var usedReferences = ParentViewModel.PatternProjectData.UsedInformation.SingleShapeUsedReferences(singleShapeDataViewModel.Key);
            return GetViewModelsToUsedReferences(usedReferences);
        }

        public IEnumerable<IRepositoryBindingBase> GetUsedReferences(ITableItemRefBaseViewModel tableItemRefBaseViewModel)
        {
            var usedReferences = ParentViewModel.PatternProjectData.UsedInformation.TableKeyUsedReferences(tableItemRefBaseViewModel.Kind, tableItemRefBaseViewModel.Key);
            return GetViewModelsToUsedReferences(usedReferences);
        }

        /// <summary>
        /// Turns data contracts into view models. State objects are handled first by independent
        /// type tests; every other object goes through a switch where the first matching case wins.
        /// If one data object implements several listed interfaces, case order decides which view
        /// model it maps to. The same view model reached through several references is returned
        /// once, because of Distinct.
        /// </summary>
        private IEnumerable<IRepositoryBindingBase> GetViewModelsToUsedReferences(IEnumerable<IDataContract> usedReferences)
        {
            var usedReferenceViewModels = new List<IRepositoryBindingBase>();

            // Abgleich aller Datenobjekte, die Referenzen enthalten, mit den ViewModels
            foreach (var reference in usedReferences)
            {
                // A null reference fails this test and reaches the switch, which matches no type
                // pattern on null. It therefore ends in the default branch and only writes a debug
                // line.
                if (null != reference as IStateDataBase)
                {
                    // Referenz auf einen Status
                    if (reference is ISinglePatternStateDataBase singlePatternStateDataBase)
                    {
                        // einzelner Status eines Patterns
                        var singlePatternDataViewModel = ParentViewModel.PatternCollectionViewModel.GetSinglePatternViewModel(singlePatternStateDataBase.SinglePattern);
                        usedReferenceViewModels.Add(singlePatternDataViewModel);
                    }
                    if (reference is IPatternElementStateData patternElementStateData)
                    {
                        // einzelner Status eines Patternelements
                        var patternElementLocalViewModel = ParentViewModel.PatternElementCollectionViewModel.GetPatternElementLocalViewModel(patternElementStateData.PatternElement);
                        usedReferenceViewModels.Add(patternElementLocalViewModel);
                    }
                    if (reference is IModuleStateData moduleStateData)
                    {
                        // einzelner Status eines Strickmoduls
                        var moduleLocalViewModel = ParentViewModel.ModuleCollectionViewModel.GetModuleLocalViewModel(moduleStateData.Module);
                        usedReferenceViewModels.Add(moduleLocalViewModel);
                    }
                    if (reference is IColorArrangementStateData colorArrangementStateData)
                    {
                        // einzelner Status einer Farbanordnung
                        var colorArrangementLocalViewModel = ParentViewModel.ColorArrangementCollectionViewModel.GetColorArrangementLocalViewModel(colorArrangementStateData.ColorArrangement);
                        usedReferenceViewModels.Add(colorArrangementLocalViewModel);
                    }
                    if (reference is IModuleArrangementStateData moduleArrangementStateData)
                    {
                        // einzelner Status einer Strickmodulanordnung
                        var moduleArrangementLocalViewModel = ParentViewModel.ModuleArrangementCollectionViewModel.GetModuleArrangementLocalViewModel(moduleArrangementStateData.ModuleArrangement);
                        usedReferenceViewModels.Add(moduleArrangementLocalViewModel);
                    }
                }
                else
                {
                    // The cases are tested top to bottom. Moving a broader interface above a
                    // narrower one changes which view model an object that implements both is
                    // mapped to.
                    switch (reference)
                    {
                        case ITableItemRefBase tableItemRefBase:
                            // Tabellenelement
                            // Kind und Item
                            var tableItemViewModel = GetTableItemViewModel(tableItemRefBase);
                            // GetTableItemViewModel returns null for unknown kinds or rows that
                            // are not found, so only a found row (or owning shape) is added. The
                            // other cases add whatever their getter returns, without a check.
                            if (null != tableItemViewModel)
                            {
                                usedReferenceViewModels.Add(tableItemViewModel);
                            }
                            break;
                        case ISinglePatternData singlePatternData:
                            // einzelnes Pattern 
                            var singlePatternDataViewModel = ParentViewModel.PatternCollectionViewModel.GetSinglePatternViewModel(singlePatternData);
                            usedReferenceViewModels.Add(singlePatternDataViewModel);
                            break;
                        case IPatternElementData patternElementData:
                            // einzelnes Patternelement
                            var patternElementLocalViewModel = ParentViewModel.PatternElementCollectionViewModel.GetPatternElementLocalViewModel(patternElementData);
                            usedReferenceViewModels.Add(patternElementLocalViewModel);
                            break;
                        case IModuleData moduleData:
                            // einzelnes Strickmodul
                            var moduleLocalViewModel = ParentViewModel.ModuleCollectionViewModel.GetModuleLocalViewModel(moduleData);
                            usedReferenceViewModels.Add(moduleLocalViewModel);
                            break;
                        case IColorArrangementData colorArrangementData:
                            // einzelne Farbanordnung
                            var colorArrangementLocalViewModel = ParentViewModel.ColorArrangementCollectionViewModel.GetColorArrangementLocalViewModel(colorArrangementData);
                            usedReferenceViewModels.Add(colorArrangementLocalViewModel);
                            break;
                        case IModuleArrangementData moduleArrangementData:
                            // einzelne Strickmodulanordnung
                            var moduleArrangementLocalViewModel = ParentViewModel.ModuleArrangementCollectionViewModel.GetModuleArrangementLocalViewModel(moduleArrangementData);
                            usedReferenceViewModels.Add(moduleArrangementLocalViewModel);
                            break;
                        case ISingleShapeData singleShapeData:
                            // einzelne Form
                            var singleShapeViewModel = ParentViewModel.ShapeCollectionViewModel.GetSingleShapeViewModel(singleShapeData);
                            usedReferenceViewModels.Add(singleShapeViewModel);
                            break;
						// Default shape line values and configuration data both map to the pattern
						// collection's configuration view model. If both occur, Distinct keeps one
						// copy. When no pattern collection view model exists, the reference adds
						// nothing.
						case IDefaultShapeLineValueData _:
							if (null != ParentViewModel.PatternCollectionViewModel)
							{
								usedReferenceViewModels.Add(ParentViewModel.PatternCollectionViewModel.ConfigurationDataViewModel);
							}
							break;
                        case IConfigurationData _:
                            if (null != ParentViewModel.PatternCollectionViewModel)
                            {
                                usedReferenceViewModels.Add(ParentViewModel.PatternCollectionViewModel.ConfigurationDataViewModel);
                            }
                            break;
                        // The yarn view model is looked up from the data element itself, not from
                        // its key.
                        case IYarnBaseElementData yarnBaseElementData:
                            var yarnElementViewModel = ParentViewModel.YarnElementCollectionViewModel.GetYarnElementViewModel(yarnBaseElementData);
                            usedReferenceViewModels.Add(yarnElementViewModel);
                            break;
                        // Unhandled kinds are skipped with debug output only; the rest of the
                        // references are still processed.
                        default:
                            Debug.WriteLine("NotImplementedException: GetsViewModelFromUsedReference");
                            break;
                    }
                }
            }

            // Distinct uses the view models' default equality. The returned sequence is deferred,
            // so it is evaluated over the finished list each time the caller enumerates it.
            return usedReferenceViewModels.Distinct();
        }

        /// <summary>
        /// Picks the table view model for the row's Kind and returns the row view model that wraps
        /// this exact data object. Most cases compare DataItem with == rather than by key. It
        /// returns null when the kind has no case, the row is absent, or a form table has no
        /// current pattern and no RasterForms fallback applies.
        /// </summary>
        private IRepositoryBindingBase GetTableItemViewModel(ITableItemRefBase tableItemRefBase)
        {
            var tableKind = tableItemRefBase.Kind;

            switch (tableKind)
            {
                // Carriage Speed
                case TableKind.CarriageSpeed:
                    return ParentViewModel.TableCarriageSpeedViewModel.Items
                        .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                // Presser Foot Correction
                case TableKind.PresserFootCorrection:
                    return ParentViewModel.TablePresserFootCorrectionViewModel.Items
                        .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                // Color
                case TableKind.Color:
                    return ParentViewModel.TableColorViewModel.Items
                        .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                // ColorParameter
                case TableKind.ColorParameter:
                    return ParentViewModel.TableColorParameterViewModel.Items
                        .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                // Cycle
                case TableKind.Cycle:
                    return ParentViewModel.TableCycleViewModel.Items
                        .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                // Column Cycle
                case TableKind.ColumnCycle:
                    return ParentViewModel.TableColumnCycleViewModel.Items
                        .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                // Platingcolor
                case TableKind.PlatingColor:
                    return ParentViewModel.TablePlatingColorViewModel.Items
                        .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                // RackingCorrection
                case TableKind.RackingCorrection:
                    return ParentViewModel.TableRackingCorrectionViewModel.Items
                        .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                // Reclaiming
                case TableKind.Reclaiming:
                    return ParentViewModel.TableReclaimingViewModel.Items
                        .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                // StitchLength
                case TableKind.StitchLength:
                    return ParentViewModel.TableStitchLengthViewModel.Items
                        .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                // StitchLengthSecond
                case TableKind.StitchLengthSecond:
                    return ParentViewModel.TableStitchLengthSecondViewModel.Items
                        .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                // TakeDownAuxiliary
                case TableKind.TakeDownAuxiliary:
                    return ParentViewModel.TableTakeDownAuxiliaryViewModel.Items
                        .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                // TakeDownMain
                case TableKind.TakeDownMain:
                    return ParentViewModel.TableTakeDownMainViewModel.Items
                        .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                // Yci
                case TableKind.Yci:
                    return ParentViewModel.TableYciViewModel.Items
                        .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                // StitchLengthGroup
                case TableKind.StitchLengthGroup:
                    return ParentViewModel.TableStitchLengthGroupViewModel.Items
                        .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                // Ydi
                case TableKind.Ydi:
                    return ParentViewModel.TableYdiViewModel.Items
                        .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                // Ypi
                case TableKind.Ypi:
                    return ParentViewModel.TableYpiViewModel.Items
                        .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                // SintralPrint
                case TableKind.SintralPrint:
                    return ParentViewModel.TableSintralPrintViewModel.Items
                        .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                // MultiSystemColor
                case TableKind.MultiSystemColor:
                    return ParentViewModel.TableMultiSystemColorViewModel.Items
                        .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                // RowSintralFunctionCall
                case TableKind.RowSintralFunctionCall:
                    return ParentViewModel.TableRowSintralFunctionCallViewModel.Items
                        .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                // GlobalSintralFunctionCall
                case TableKind.GlobalSintralFunctionCall:
                    return ParentViewModel.TableGlobalSintralFunctionCallViewModel.Items
                        .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                // StitchDensity
                case TableKind.StitchDensity:
                    // Stitch density, knitting range, measurement, formula, dimensioning, fabric
                    // piece, grading point and control dimensioning rows live in the grading data
                    // reached through the shape collection, not on ParentViewModel directly.
                    return ParentViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel.Items
                        .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                // KnittingRange
                case TableKind.KnittingRangeType:
                    return ParentViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel.Items
                        .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                // Jacquard
                case TableKind.Jacquard:
                    return ParentViewModel.TableJacquardViewModel.Items
                        .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                // YarnMeasureWheel
                case TableKind.YarnMeasureWheel:
                    return ParentViewModel.TableYarnMeasureWheelViewModel.Items
                        .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                // ShapeMarkPosition 
                case TableKind.ShapeMark:
                    // For shape marks, the result is the single shape view model whose mark table
                    // contains the row, not the row view model. The shapes are scanned in the
                    // order GetAllSingleShapeViewModels returns them, and the first one that
                    // contains the row wins.
                    return ParentViewModel.ShapeCollectionViewModel.GetAllSingleShapeViewModels()
                        .FirstOrDefault(itm => itm.TableShapeMarkViewModel.Items.FirstOrDefault(itm => itm.DataItem == tableItemRefBase) != null);
                // ShapeLinePosition 
                case TableKind.ShapeLine:
                    // Shape lines are matched on Key.Key instead of object identity. The first
                    // shape that has a line with the same inner key is returned, even if another
                    // shape holds the actual data object.
                    return ParentViewModel.ShapeCollectionViewModel.GetAllSingleShapeViewModels()                          
                        .FirstOrDefault(itm => itm.TableShapeLineViewModel.Items.FirstOrDefault(itm => itm.DataItem.Key.Key == tableItemRefBase.Key.Key) != null);
                // Measurement
                case TableKind.Measurement2:
                    return ParentViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableMeasurementViewModel.Items
                        .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                // Formula
                case TableKind.Formula:
                    return ParentViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel.Items
                        .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                // Dimensioning
                case TableKind.Dimensioning:
                    return ParentViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableDimensioningViewModel.Items
                        .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                // FabricPiece
                case TableKind.FabricPiece:
                    // Finds the fabric piece row first, then returns the first single shape view
                    // model belonging to that piece. The ?. yields null when the row is absent,
                    // and FirstOrDefault yields null when the piece has no shapes.
                    var fabricPieceViewModel = ParentViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableFabricPieceViewModel.Items
                        .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                    return fabricPieceViewModel?.GetSingleShapeViewModels()
                        .FirstOrDefault();
                // GradingPoint
                case TableKind.GradingPoint:
                    return ParentViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableGradingPointViewModel.Items
                        .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                // ControlDimensioning
                case TableKind.ControlDimensioning:
                    return ParentViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableControlDimensioningViewModel.Items
                        .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                // TableFormBorderColor
                case TableKind.FormBorderColor:
                    // The table of the currently selected single pattern is preferred. The
                    // RasterForms fallback uses the first pattern element, so that collection must
                    // not be empty there, because First throws on an empty sequence.
                    if (null != ParentViewModel.PatternCollectionViewModel && null != ParentViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel)
                    {
                        return ParentViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel.TableFormBorderColorViewModel.Items
                            .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                    }
                    else if (ParentViewModel.ProjectKind == Phx.Components.Data.PatternData.PatternProject.PatternProjectKind.RasterForms)
                    {
                        // Fix for FormEditor. There we have only one view model
                        return ParentViewModel.PatternElementCollectionViewModel.Collection.First().TableFormBorderColorViewModel.Items
                            .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                    }
                    // When neither branch applies, control leaves the switch and the method
                    // returns null.
                    break;
                // TableFormMarks
                case TableKind.FormMarks:
                    if (null != ParentViewModel.PatternCollectionViewModel && null != ParentViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel)
                    {
                        return ParentViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel.TableFormMarksViewModel.Items
                            .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                    }
                    else if (ParentViewModel.ProjectKind == Phx.Components.Data.PatternData.PatternProject.PatternProjectKind.RasterForms)
                    {
                        // Fix for FormEditor. There we have only one view model
                        return ParentViewModel.PatternElementCollectionViewModel.Collection.First().TableFormMarksViewModel.Items
                            .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                    }
                    break;
                // FormPiece
                case TableKind.FormPiece:
                    // Form pieces are looked up only in the current single pattern. There is no
                    // RasterForms fallback, so without a current pattern the result is null.
                    if (null != ParentViewModel.PatternCollectionViewModel && null != ParentViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel)
                    {
                        return ParentViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel.TableFormPieceViewModel.Items
                            .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                    }
                    break;
                // TableSfo
                case TableKind.Sfo:
                    return ParentViewModel.TableSfoViewModel.Items
                        .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                // TableSfoInit
                case TableKind.SfoInit:
                    return ParentViewModel.TableSfoInitViewModel.Items
                        .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                // YarnToColorAssignment
                case TableKind.YarnToColorAssignment:
                    return ParentViewModel.TableYarnToColorAssignmentViewModel.Items
                        .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                // TableNeedleBedDistance
                case TableKind.NeedleBedDistance:
                    return ParentViewModel.TableNeedleBedDistanceViewModel.Items
                        .FirstOrDefault(itm => itm.DataItem == tableItemRefBase);
                // Kinds without a case here, for example those not shown as table view models on
                // the parent, yield null and are dropped by the caller.
                default:
                    break;
            }

            return null;
        }

        #region Observe

        /// <summary>
        /// Attaches the same seven handlers to each source. It must be paired with StopObserve: a
        /// second call without one adds every handler again, and each event would then be handled
        /// twice.
        /// </summary>
        internal void StartObserve()
        {
            for (var i = 0; i < UsedInformationCollection.Length; i++)
            {
                UsedInformationCollection[i].TableChanged += OnTableChanged;
                UsedInformationCollection[i].ModuleChanged += OnModuleChanged;
                UsedInformationCollection[i].ColorArrangementChanged += OnColorArrangementChanged;
                UsedInformationCollection[i].ModuleArrangementChanged += OnModuleArrangementChanged;
                UsedInformationCollection[i].PatternElementChanged += OnPatternElementChanged;
                UsedInformationCollection[i].YarnElementChanged += OnYarnElementChanged;
                UsedInformationCollection[i].SingleShapeChanged += OnSingleShapeChanged;
            }

        }

        /// <summary>
        /// Detaches the handlers from the array currently held. It must run before that array is
        /// replaced, or the old sources keep invoking this object.
        /// </summary>
        internal void StopObserve()
        {
            for (var i = 0; i < UsedInformationCollection.Length; i++)
            {
                UsedInformationCollection[i].TableChanged -= OnTableChanged;
                UsedInformationCollection[i].ModuleChanged -= OnModuleChanged;
                UsedInformationCollection[i].ColorArrangementChanged -= OnColorArrangementChanged;
                UsedInformationCollection[i].ModuleArrangementChanged -= OnModuleArrangementChanged;
                UsedInformationCollection[i].PatternElementChanged -= OnPatternElementChanged;
                UsedInformationCollection[i].YarnElementChanged -= OnYarnElementChanged;
                UsedInformationCollection[i].SingleShapeChanged -= OnSingleShapeChanged;
            }
        }

        /// <summary>
        /// Only the event subscriptions are released; the parent and the source array stay
        /// referenced.
        /// </summary>
        public override void Cleanup()
        {
            StopObserve();
        }

        /// <summary>
        /// Raises a change notification for Translation so bound texts are read again in the new
        /// language.
        /// </summary>
        public override void ChangeLanguage()
        {
            OnPropertyChanged(() => Translation);
        }

        #endregion

        /// <summary>
        /// An explicit value, as passed by the event path, is applied directly. Otherwise the
        /// sources are asked in order, and the first one reporting the module as used stops the
        /// loop. Example: with three sources where the second says true, the third is not asked and
        /// the flag becomes true. With an empty array, the flag becomes false.
        /// </summary>
        internal void UpdateKnittingElementStatus(ModuleLocalViewModel moduleLocalViewModel, bool? isUsedValue = null)
        {
            var isUsed = false;

            if (isUsedValue != null)
            {
                // Hinweis: das Flag wurde explizit gesetzt
                isUsed = isUsedValue.Value;
            }
            else
            {
                for (var i = 0; i < UsedInformationCollection.Length; i++)
                {
                    isUsed = UsedInformationCollection[i].IsModuleUsed(moduleLocalViewModel.Key);
                    if (isUsed)
                    {
                        break;
                    }
                }
            }

            moduleLocalViewModel.UpdateUsedFlag(isUsed);
        }

        /// <summary>
        /// Same rule as for modules: the explicit value wins, otherwise any source reporting the
        /// color arrangement key as used sets the flag.
        /// </summary>
        internal void UpdateColorArrangeElementStatus(ColorArrangementLocalViewModel colorArrangementLocalViewModel, bool? isUsedValue = null)
        {
            var isUsed = false;

            if (isUsedValue != null)
            {
                // Hinweis: das Flag wurde explizit gesetzt
                isUsed = isUsedValue.Value;
            }
            else
            {
                for (var i = 0; i < UsedInformationCollection.Length; i++)
                {
                    isUsed = UsedInformationCollection[i].IsColorArrangementUsed(colorArrangementLocalViewModel.Key);
                    if (isUsed)
                    {
                        break;
                    }
                }
            }

            colorArrangementLocalViewModel.UpdateUsedFlag(isUsed);
        }

        /// <summary>
        /// Same rule, applied to module arrangements by their Key.
        /// </summary>
        internal void UpdateModuleArrangementStatus(ModuleArrangementLocalViewModel moduleArrangementLocalViewModel, bool? isUsedValue = null)
        {
            var isUsed = false;

            if (isUsedValue != null)
            {
                // Hinweis: das Flag wurde explizit gesetzt
                isUsed = isUsedValue.Value;
            }
            else
            {
                for (var i = 0; i < UsedInformationCollection.Length; i++)
                {
                    isUsed = UsedInformationCollection[i].IsModuleArrangementUsed(moduleArrangementLocalViewModel.Key);
                    if (isUsed)
                    {
                        break;
                    }
                }
            }

            moduleArrangementLocalViewModel.UpdateUsedFlag(isUsed);
        }

        /// <summary>
        /// Concatenates the keys of each source in array order without removing duplicates. A key
        /// used in two sources appears twice, and an empty array gives an empty list.
        /// </summary>
        internal IReadOnlyList<YarnKey> GetAllUsedYarnKeys()
        {
            var allUsedYarnKeys = new List<YarnKey>();

            foreach (var usedInformation in UsedInformationCollection)
            {
                var usedYarnKeys = usedInformation.GetAllUsedYarnKeys();
                allUsedYarnKeys.AddRange(usedYarnKeys);
            }

            return allUsedYarnKeys;
        }


        /// <summary>
        /// A missing view model is only traced. The explicit path is taken only when both the key
        /// and the flag are given; if only one is given, the used state is computed from the
        /// sources instead.
        /// </summary>
        internal void UpdateYarnElementStatus(YarnElementViewModel yarnElementViewModel, YarnKey? yarnKeyValue = null, bool? isUsedValue = null)
        {
            if (yarnElementViewModel == null)
            {
                Trace.WriteLine("Using YarnElement is missing");
                return;
            }

            var isUsed = false;
            // This default-constructed key is what UpdateUsedFlag receives whenever the explicit
            // path is not taken.
            var yarnKey = new YarnKey();

            if (isUsedValue != null && yarnKeyValue != null)
            {
                // Hinweis: das Flag wurde explizit gesetzt
                isUsed = isUsedValue.Value;
                yarnKey = yarnKeyValue.Value;
            }
            else
            {
                for (var i = 0; i < UsedInformationCollection.Length; i++)
                {
                    // The computed path asks about the view model's own YarnKey only, not about
                    // its color combination keys.
                    isUsed = UsedInformationCollection[i].IsYarnElementUsed(yarnElementViewModel.YarnKey);
                    if (isUsed)
                    {
                        break;
                    }
                }
            }

            yarnElementViewModel.UpdateUsedFlag(isUsed, yarnKey);
        }

        /// <summary>
        /// The explicit value wins; otherwise any source reporting the pattern element key as used
        /// sets the flag.
        /// </summary>
        internal void UpdatePatternElementStatus(PatternElementLocalViewModel patternElementLocalViewModel, bool? isUsedValue = null)
        {
            var isUsed = false;

            if (isUsedValue != null)
            {
                // Hinweis: das Flag wurde explizit gesetzt
                isUsed = isUsedValue.Value;
            }
            else
            {
                for (var i = 0; i < UsedInformationCollection.Length; i++)
                {
                    isUsed = UsedInformationCollection[i].IsPatternElementUsed(patternElementLocalViewModel.Key);
                    if (isUsed)
                    {
                        break;
                    }
                }
            }

            patternElementLocalViewModel.UpdateUsedFlag(isUsed);
        }

        /// <summary>
        /// The explicit value wins; otherwise any source reporting the shape key as used sets the
        /// flag. This overload takes the view model; the Key16 overload below finds it first.
        /// </summary>
        internal void UpdateSingleShapeStatus(SingleShapeDataViewModel singleShapeDataViewModel, bool? isUsedValue = null)
        {
            var isUsed = false;

            if (isUsedValue != null)
            {
                // Hinweis: das Flag wurde explizit gesetzt
                isUsed = isUsedValue.Value;
            }
            else
            {
                for (var i = 0; i < UsedInformationCollection.Length; i++)
                {
                    isUsed = UsedInformationCollection[i].IsSingleShapeUsed(singleShapeDataViewModel.Key);
                    if (isUsed)
                    {
                        break;
                    }
                }
            }

            singleShapeDataViewModel.UpdateUsedFlag(isUsed);
        }

        /// <summary>
        /// Static so that callers holding any array of sources can set a row's flag without an
        /// instance. Rows are checked by the pair of table kind and key, and the first source
        /// reporting the pair as used ends the loop.
        /// </summary>
        internal static void UpdateTableItemStatus(TableItemRefBaseViewModel tableItem, IUsedInformation[] usedInformations, bool? isUsedValue = null)
        {
            var isUsed = false;

            if (isUsedValue != null)
            {
                // Hinweis: das Flag wurde explizit gesetzt
                isUsed = isUsedValue.Value;
            }
            else
            {
                foreach (var t in usedInformations)
                {
                    isUsed = t.IsTableKeyUsed(tableItem.Kind, tableItem.Key);
                    if (isUsed)
                    {
                        break;
                    }
                }
            }

            tableItem.UpdateUsedFlag(isUsed);
        }

        /// <summary>
        /// Uses the currently subscribed array as the set of sources.
        /// </summary>
        internal void UpdateTableItemStatus(TableItemRefBaseViewModel tableItem, bool? isUsedValue = null)
        {
            UpdateTableItemStatus(tableItem, UsedInformationCollection, isUsedValue);
        }

        /// <summary>
        /// The event carries the key and the new state. That state is forwarded as the explicit
        /// value, so unlike table events, no other source is consulted before the flag changes.
        /// </summary>
        private void OnModuleChanged(object sender, EventArgs<Key16, bool> e)
        {
            UpdateKnittingElement(e.FirstArgument, e.SecondArgument);
        }

        /// <summary>
        /// Forwards the color arrangement key and state as an explicit value.
        /// </summary>
        private void OnColorArrangementChanged(object sender, EventArgs<Key16, bool> e)
        {
            UpdateColorArrangement(e.FirstArgument, e.SecondArgument);
        }

        /// <summary>
        /// Forwards the module arrangement key and state as an explicit value.
        /// </summary>
        private void OnModuleArrangementChanged(object sender, EventArgs<Key16, bool> e)
        {
            UpdateModuleArrangement(e.FirstArgument, e.SecondArgument);
        }

        /// <summary>
        /// Forwards the pattern element key and state as an explicit value.
        /// </summary>
        private void OnPatternElementChanged(object sender, EventArgs<Key16, bool> e)
        {
            UpdatePatternElement(e.FirstArgument, e.SecondArgument);

        }

        /// <summary>
        /// Forwards the full yarn key, which may include a color combination index, together with
        /// the state.
        /// </summary>
        private void OnYarnElementChanged(object sender, EventArgs<YarnKey, bool> e)
        {
            UpdateYarnElement(e.FirstArgument, e.SecondArgument);
        }

        /// <summary>
        /// Calls the Key16 overload of UpdateSingleShapeStatus, which finds the shape view model
        /// first.
        /// </summary>
        private void OnSingleShapeChanged(object sender, EventArgs<Key16, bool> e)
        {
            UpdateSingleShapeStatus(e.FirstArgument, e.SecondArgument);
        }

        /// <summary>
        /// A "now unused" event is applied only if every source agrees. Example: a row is unused in
        /// source A but still used in B, and A raises false; B's check returns true, which differs,
        /// so the method returns and the flag stays set. A "now used" event is applied without
        /// checking.
        /// </summary>
        private void OnTableChanged(object sender, EventArgs<TableKind, Key16, bool> e)
        {
            if (false == e.ThirdArgument)
            {
                // Es wird nicht mehr benutzt => prüfen, dass wirklich frei ist
                foreach (var usedInformation in UsedInformationCollection)
                {
                    if (usedInformation.IsTableKeyUsed(e.FirstArgument, e.SecondArgument) != e.ThirdArgument)
                    {
                        // Wird x-mal benutzt => nichts machen
                        return;
                    }
                }
            }

            // Dispatches to the table view model that owns the kind. Kinds without a case here,
            // such as ShapeMark, ShapeLine, Dimensioning, FabricPiece, GradingPoint,
            // ControlDimensioning and YarnToColorAssignment, change no flag in this handler.
            switch (e.FirstArgument)
            {
                case TableKind.CarriageSpeed:
                    UpdateUsedTable(ParentViewModel.TableCarriageSpeedViewModel, e.SecondArgument, e.ThirdArgument);
                    break;
                case TableKind.PresserFootCorrection:
                    UpdateUsedTable(ParentViewModel.TablePresserFootCorrectionViewModel, e.SecondArgument, e.ThirdArgument);
                    break;
                case TableKind.Color:
                    UpdateUsedTable(ParentViewModel.TableColorViewModel, e.SecondArgument, e.ThirdArgument);
                    break;
                case TableKind.ColorParameter:
                    UpdateUsedTable(ParentViewModel.TableColorParameterViewModel, e.SecondArgument, e.ThirdArgument);
                    break;
                case TableKind.Cycle:
                    UpdateUsedTable(ParentViewModel.TableCycleViewModel, e.SecondArgument, e.ThirdArgument);
                    break;
                case TableKind.ColumnCycle:
                    UpdateUsedTable(ParentViewModel.TableColumnCycleViewModel, e.SecondArgument, e.ThirdArgument);
                    break;
                case TableKind.PlatingColor:
                    UpdateUsedTable(ParentViewModel.TablePlatingColorViewModel, e.SecondArgument, e.ThirdArgument);
                    break;
                case TableKind.RackingCorrection:
                    UpdateUsedTable(ParentViewModel.TableRackingCorrectionViewModel, e.SecondArgument, e.ThirdArgument);
                    break;
                case TableKind.Reclaiming:
                    UpdateUsedTable(ParentViewModel.TableReclaimingViewModel, e.SecondArgument, e.ThirdArgument);
                    break;
                case TableKind.StitchLength:
                    UpdateUsedTable(ParentViewModel.TableStitchLengthViewModel, e.SecondArgument, e.ThirdArgument);
                    break;
                case TableKind.StitchLengthSecond:
                    UpdateUsedTable(ParentViewModel.TableStitchLengthSecondViewModel, e.SecondArgument, e.ThirdArgument);
                    break;
                case TableKind.TakeDownAuxiliary:
                    UpdateUsedTable(ParentViewModel.TableTakeDownAuxiliaryViewModel, e.SecondArgument, e.ThirdArgument);
                    break;
                case TableKind.TakeDownMain:
                    UpdateUsedTable(ParentViewModel.TableTakeDownMainViewModel, e.SecondArgument, e.ThirdArgument);
                    break;
                case TableKind.Yci:
                    UpdateUsedTable(ParentViewModel.TableYciViewModel, e.SecondArgument, e.ThirdArgument);
                    break;
                case TableKind.StitchLengthGroup:
                    UpdateUsedTable(ParentViewModel.TableStitchLengthGroupViewModel, e.SecondArgument, e.ThirdArgument);
                    break;
                case TableKind.Ydi:
                    UpdateUsedTable(ParentViewModel.TableYdiViewModel, e.SecondArgument, e.ThirdArgument);
                    break;
                case TableKind.Ypi:
                    UpdateUsedTable(ParentViewModel.TableYpiViewModel, e.SecondArgument, e.ThirdArgument);
                    break;
                case TableKind.SintralPrint:
                    UpdateUsedTable(ParentViewModel.TableSintralPrintViewModel, e.SecondArgument, e.ThirdArgument);
                    break;
                case TableKind.MultiSystemColor:
                    UpdateUsedTable(ParentViewModel.TableMultiSystemColorViewModel, e.SecondArgument, e.ThirdArgument);
                    break;
                case TableKind.RowSintralFunctionCall:
                    UpdateUsedTable(ParentViewModel.TableRowSintralFunctionCallViewModel, e.SecondArgument, e.ThirdArgument);
                    break;
                case TableKind.GlobalSintralFunctionCall:
                    UpdateUsedTable(ParentViewModel.TableGlobalSintralFunctionCallViewModel, e.SecondArgument, e.ThirdArgument);
                    break;
                case TableKind.StitchDensity:
                    UpdateUsedTable(ParentViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel, e.SecondArgument, e.ThirdArgument);
                    break;
                case TableKind.KnittingRangeType:
                    UpdateUsedTable(ParentViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel, e.SecondArgument, e.ThirdArgument);
                    break;
                case TableKind.Jacquard:
                    UpdateUsedTable(ParentViewModel.TableJacquardViewModel, e.SecondArgument, e.ThirdArgument);
                    break;
                case TableKind.YarnMeasureWheel:
                    UpdateUsedTable(ParentViewModel.TableYarnMeasureWheelViewModel, e.SecondArgument, e.ThirdArgument);
                    break;
                case TableKind.Measurement2:
                    UpdateUsedTable(ParentViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableMeasurementViewModel, e.SecondArgument, e.ThirdArgument);
                    break;
                case TableKind.Formula:
                    UpdateUsedTable(ParentViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableFormulaViewModel, e.SecondArgument, e.ThirdArgument);
                    break;
                // Chooses in order: the current pattern's table when the sender's Presenter is not
                // a pattern element; otherwise the first pattern element for RasterForms projects;
                // otherwise the pattern element the sender presents, if it is open for editing.
                // The casts of sender work because handlers are attached only to IUsedInformation
                // sources.
                case TableKind.FormBorderColor:
                    // Vorsicht   wenn Konturfarbe benutzt wird, noch prüfen, ob das within FormEditor (wird an die PatternElements gebunden, also auch ein TableFormBorderColorViewModel bei PatternElements vorhanden ist!!!!)
                    if (!(((IUsedInformation) sender).Presenter is IPatternElementData) && null != ParentViewModel.PatternCollectionViewModel && null != ParentViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel)
                    {
                        UpdateUsedTable(ParentViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel.TableFormBorderColorViewModel, e.SecondArgument, e.ThirdArgument);
                    }
                    else if (ParentViewModel.ProjectKind == Phx.Components.Data.PatternData.PatternProject.PatternProjectKind.RasterForms)
                    {
                        // Fix for FormEditor. There we have only one view model
                        UpdateUsedTable(ParentViewModel.PatternElementCollectionViewModel.Collection.First().TableFormBorderColorViewModel, e.SecondArgument, e.ThirdArgument);
                    }
                    else if (((IUsedInformation)sender).Presenter is IPatternElementData patternElementData)
                    {
                        // Returns null when that pattern element has no view model in edit mode,
                        // and then no flag is updated.
                        var plvm = ParentViewModel.PatternElementCollectionViewModel.GetPatternElementInEditModeViewModel(patternElementData);
                        if (null != plvm)
                        {
                            UpdateUsedTable(plvm.TableFormBorderColorViewModel, e.SecondArgument, e.ThirdArgument);
                        }
                    }
                    break;
                case TableKind.FormMarks:
                    // Form marks follow the same three-way choice as form border colors.
                    if (!(((IUsedInformation) sender).Presenter is IPatternElementData) && null != ParentViewModel.PatternCollectionViewModel && null != ParentViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel)
                    {
                        UpdateUsedTable(ParentViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel.TableFormMarksViewModel, e.SecondArgument, e.ThirdArgument);
                    }
                    else if (ParentViewModel.ProjectKind == Phx.Components.Data.PatternData.PatternProject.PatternProjectKind.RasterForms)
                    {
                        // Fix for FormEditor. There we have only one view model
                        UpdateUsedTable(ParentViewModel.PatternElementCollectionViewModel.Collection.First().TableFormMarksViewModel, e.SecondArgument, e.ThirdArgument);
                    }
                    else if (((IUsedInformation) sender).Presenter is IPatternElementData patternElementData)
                    {
                        var plvm = ParentViewModel.PatternElementCollectionViewModel.GetPatternElementInEditModeViewModel(patternElementData);
                        if (null != plvm)
                        {
                            UpdateUsedTable(plvm.TableFormMarksViewModel, e.SecondArgument, e.ThirdArgument);
                        }
                    }

                    break;
                // Form pieces are updated only while a current single pattern exists; otherwise
                // the event is ignored.
                case TableKind.FormPiece:
                    if (null != ParentViewModel.PatternCollectionViewModel && null != ParentViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel)
                    {
                        UpdateUsedTable(ParentViewModel.PatternCollectionViewModel.CurrentSinglePatternDataViewModel.TableFormPieceViewModel, e.SecondArgument, e.ThirdArgument);
                    }

                    break;
                case TableKind.Sfo:
                    UpdateUsedTable(ParentViewModel.TableSfoViewModel, e.SecondArgument, e.ThirdArgument);
                    break;
                case TableKind.SfoInit:
                    UpdateUsedTable(ParentViewModel.TableSfoInitViewModel, e.SecondArgument, e.ThirdArgument);
                    break;
                case TableKind.NeedleBedDistance:
                    UpdateUsedTable(ParentViewModel.TableNeedleBedDistanceViewModel, e.SecondArgument, e.ThirdArgument);
                    break;
            }
        }

        /// <summary>
        /// Compares the event key with each module's Key.UnFlaggedKey, whereas the other lookups
        /// compare Key directly. The as cast gives null for collection entries of another type, and
        /// such entries are skipped.
        /// </summary>
        private void UpdateKnittingElement(Key16 key, bool isUsed)
        {
            var moduleLocalViewModel = ParentViewModel.ModuleCollectionViewModel.Collection.FirstOrDefault(itm => itm.Key.UnFlaggedKey.Equals(key)) as ModuleLocalViewModel;

            if (null != moduleLocalViewModel)
            {
                UpdateKnittingElementStatus(moduleLocalViewModel, isUsed);
            }
        }

        private void UpdateColorArrangement(Key16 key, bool isUsed)
        {
            var colorArrangementLocalViewModel = ParentViewModel.ColorArrangementCollectionViewModel.Collection.FirstOrDefault(itm => itm.Key.Equals(key)) as ColorArrangementLocalViewModel;

            if (null != colorArrangementLocalViewModel)
            {
                UpdateColorArrangeElementStatus(colorArrangementLocalViewModel, isUsed);
            }
        }

        private void UpdateModuleArrangement(Key16 key, bool isUsed)
        {
            var moduleArrangementLocalViewModel = ParentViewModel.ModuleArrangementCollectionViewModel.Collection.FirstOrDefault(itm => itm.Key.Equals(key)) as ModuleArrangementLocalViewModel;

            if (null != moduleArrangementLocalViewModel)
            {
                UpdateModuleArrangementStatus(moduleArrangementLocalViewModel, isUsed);
            }
        }

        /// <summary>
        /// Looks up by the full YarnKey and passes that key on, so UpdateUsedFlag receives the key
        /// whose state changed, for example a single color combination.
        /// </summary>
        private void UpdateYarnElement(YarnKey key, bool isUsed)
        {
            // Farbe kann an mehreren yarnelementen sein
            var yarnElementViewModel = ParentViewModel.YarnElementCollectionViewModel.GetYarnElementViewModel(key) as YarnElementViewModel;
            if (null != yarnElementViewModel)
            {
                UpdateYarnElementStatus(yarnElementViewModel, key, isUsed);
            }
        }

        /// <summary>
        /// The first pattern element with an equal key is updated; with no match, nothing happens.
        /// </summary>
        private void UpdatePatternElement(Key16 key, bool isUsed)
        {
            var patternElementLocalViewModel = ParentViewModel.PatternElementCollectionViewModel.Collection.FirstOrDefault(itm => itm.Key.Equals(key)) as PatternElementLocalViewModel;

            if (null != patternElementLocalViewModel)
            {
                UpdatePatternElementStatus(patternElementLocalViewModel, isUsed);
            }
        }

        /// <summary>
        /// Searches every single shape reachable through the shape collection. The call inside
        /// resolves to the view model overload because of its first argument's type.
        /// </summary>
        private void UpdateSingleShapeStatus(Key16 key, bool isUsed)
        {
            var shapeDataViewModel = ParentViewModel.ShapeCollectionViewModel.GetAllSingleShapeViewModels().FirstOrDefault(itm => itm.Key.Equals(key)) as SingleShapeDataViewModel;

            if (null != shapeDataViewModel)
            {
                UpdateSingleShapeStatus(shapeDataViewModel, isUsed);
            }
        }

        /// <summary>
        /// Finds the row by Key equality. Rows that are not TableItemRefBaseViewModel instances, or
        /// that have no matching key, are skipped. The found row receives the value as an explicit
        /// flag.
        /// </summary>
        private void UpdateUsedTable<TDataTable, TDataTableItem, TItemViewModel>(ITableRefBaseViewModel<TDataTable, TDataTableItem, TItemViewModel> tableViewModel, Key16 key, bool isUsed)
            where TDataTable : ITableRefBase<TDataTableItem>
            where TDataTableItem : ITableItemRefBase
            where TItemViewModel : ITableItemRefBaseViewModel<TDataTableItem>
        {
            var itemViewModel = tableViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(key)) as TableItemRefBaseViewModel;

            if (null != itemViewModel)
            {
                UpdateTableItemStatus(itemViewModel, isUsed);
            }
        }

        /// <summary>
        /// Compares the arrays by reference: passing the same array returns false and changes
        /// nothing. Any other array, even one holding the same sources, is swapped. The order must
        /// be unsubscribe, store, then subscribe, so StopObserve still sees the old array. The
        /// return value reports whether a swap took place.
        /// </summary>
        internal bool UpdateUsedInformationSource(IUsedInformation[] currentUsedInformationCollection)
        {
            if (UsedInformationCollection != currentUsedInformationCollection)
            {
                StopObserve();
                UsedInformationCollection = currentUsedInformationCollection;
                StartObserve();

                return true;
            }

            return false;
        }
    }
}
