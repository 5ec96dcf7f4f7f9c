/*
 * Builds the list of candidate values that a search-or-replace category offers for its drawing
 * attribute. GenerateItems switches on DrawingAttribute and passes a new collection to one Init
 * method, which copies entries from a pattern-project view model into it and stores that view
 * model in the shared Repository property. Table-backed sources also get OnRepositoryChanged
 * attached to their Items, while control-data sources contribute newly created editable items and
 * get no such handler. After the switch, a subset of attribute kinds receives trailing null,
 * default and remove entries.
 */
using Phx.Components.Business;
using Phx.Components.Business.BlockJCops;
using Phx.Components.Business.BlockJCops.XSupports;
using Phx.Components.Business.BlockJCops.YSupports;
using Phx.Components.Business.CarriageSpeed;
using Phx.Components.Business.CollectionChamberMonitoring;
using Phx.Components.Business.ColorPosition;
using Phx.Components.Business.Comb;
using Phx.Components.Business.CommonCops;
using Phx.Components.Business.CommonCops.XSupport;
using Phx.Components.Business.Cycle;
using Phx.Components.Business.FabricPath;
using Phx.Components.Business.FormBorderColor;
using Phx.Components.Business.FormMarks;
using Phx.Components.Business.HoldDownFront;
using Phx.Components.Business.HoldDownRear;
using Phx.Components.Business.IntarsiaBinding;
using Phx.Components.Business.KnittingElementCollection.Shapes;
using Phx.Components.Business.KnittingInRacking;
using Phx.Components.Business.KnittingInRacking.RackingAdditionalValue;
using Phx.Components.Business.KnittingOut;
using Phx.Components.Business.KnittingSystemArrangement;
using Phx.Components.Business.ModuleArrangement;
using Phx.Components.Business.MultiPartModel;
using Phx.Components.Business.NeedleActions;
using Phx.Components.Business.PresserFootW;
using Phx.Components.Business.RackingCorrection;
using Phx.Components.Business.RackingRearType;
using Phx.Components.Business.Reclaiming;
using Phx.Components.Business.SeparateKnitAndTransfer;
using Phx.Components.Business.SintralPrint;
using Phx.Components.Business.SintralPrint.Sections;
using Phx.Components.Business.StitchLength;
using Phx.Components.Business.TakeDown.Auxiliary;
using Phx.Components.Business.TakeDown.FabricSensor;
using Phx.Components.Business.TakeDown.Main;
using Phx.Components.Business.TakeDown.MainOpenings;
using Phx.Components.Business.TransferEquipment.Multisystem;
using Phx.Components.Business.TransferEquipment.Surrounding;
using Phx.Components.ControlServers;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.COps;
using Phx.Components.Data.PatternData.Justex;
using Phx.Components.Data.PatternData.KnittingElementCollection;
using Phx.Components.Data.PatternData.Modules;
using Phx.Components.Data.PatternData.KnittingElementCollection.Shapes;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.State.Comments;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.VmControls.ColorPosition;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.ColorPosition;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.COps;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.COps.YSupports;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.FabricPath;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.HoldDown;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.KnittingInRacking;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.KnittingSystemArrangement;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.MultiPartModel;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.NeedleActions;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.NeedleRangeMark;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.Reclaiming;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.SintralPrint;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.StitchLength;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.TransferEquipment.Surrounding;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.TransferEquipment.Systems;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.Ycs;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.ColumnCycleRef;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.KnittingSystemArrangementRef;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.KwLayerRef;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.MultiPartModelRef;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.RowRangeMarkRef;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.Shapes;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.SingleModel;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CheckAreaYcOffset;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CollectionClamp;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.FournisseurAdditional;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.ModifySystem;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.PresserFoot;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.SystemFunction;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.Ylc;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormBorderColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FormMarksRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.FournisseurIndexRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.InsideOutsideFormRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.LockBorderFixatioRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.LockRearrangeRow;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.NeedleBedDistanceRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RowSintralFunctionCallRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.SystemModificationRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TransferCastingOffCombineRef;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels;

public partial class SearchOrReplaceCategoryViewModel : BindingBase, ICleanup
{
   /// <summary>
   /// Returns a new collection on every call, so callers get a snapshot rather than a live view of
   /// any repository. Repository is overwritten as a side effect by whichever Init method runs. A
   /// kind with no matching case gets no repository entries, and Repository keeps its earlier
   /// value, but the trailing entries below are still appended unless the kind is excluded there.
   /// </summary>
   private ObservableCollection<IRepositoryBindingBase> GenerateItems()
   {
      // Created here and filled in place by the Init methods, which add to it and never replace
      // it.
      var list = new ObservableCollection<IRepositoryBindingBase>();

      // Each case hands the same list to its Init method and then breaks, so every path except
      // KnittingElement reaches the trailing-entry block after the switch.
      switch (DrawingAttribute)
      {
         case DrawingAttributeKind.CA:
            InitColorArrangement(list);
            break;

         case DrawingAttributeKind.CarriageDirection:
            InitCarriageDirection(list);
            break;

         case DrawingAttributeKind.CarriageSpeed:
            InitCarriageSpeed(list);
            break;

         case DrawingAttributeKind.CollectionChamberMonitoring:
            InitCollectionChamberMonitoring(list);
            break;

         case DrawingAttributeKind.Comb:
            InitComb(list);
            break;

         case DrawingAttributeKind.Cycle:
            InitCycle(list);
            break;

         case DrawingAttributeKind.ColumnCycle:
            InitColumnCycle(list);
            break;

         case DrawingAttributeKind.HoldDownFront:
            InitHoldDownFront(list);
            break;

         case DrawingAttributeKind.HoldDownRear:
            InitHoldDownRear(list);
            break;

         case DrawingAttributeKind.LockBorderFixation:
            InitLockBorderFixation(list);
            break;

         case DrawingAttributeKind.SystemFunction:
            InitSystemFunction(list);
            break;

         case DrawingAttributeKind.IntarsiaBinding:
            InitIntarsiaBinding(list);
            break;

         case DrawingAttributeKind.KnittingInRacking:
            InitKnittingInRacking(list);
            break;


         case DrawingAttributeKind.KnittingOut:
            InitKnittingOut(list);
            break;

         case DrawingAttributeKind.KnittingSystem:
            InitKnittingSystem(list);
            break;

         case DrawingAttributeKind.KwLayer:
            InitKwLayers(list);
            break;

         // other version: case DrawingAttributeKind.LockRowRearrangement:
         //    InitLockRearrangeRow(list);
         //    break;

         // other version: case DrawingAttributeKind.KnittingSystemArrangement:
         //    InitModuleArrangement(list);
         //    break;

         case DrawingAttributeKind.MachineSlow:
            InitMachineSlow(list);
            break;

         case DrawingAttributeKind.MachineStop:
            InitMachineStop(list);
            break;

         case DrawingAttributeKind.PresserFootW:
            InitPresserFootW(list);
            break;

         case DrawingAttributeKind.RackingRearValue:
            InitRackingRearValue(list);
            break;

         case DrawingAttributeKind.RackingAdditionalFrontValue:
            InitRackingAdditionalFrontValue(list);
            break;

         case DrawingAttributeKind.RackingAdditionalRearValue:
            InitRackingAdditionalRearValue(list);
            break;

         case DrawingAttributeKind.RackingCorrection:
            InitRackingCorrection(list);
            break;

         case DrawingAttributeKind.RackingRearType:
            InitRackingRearType(list);
            break;

         case DrawingAttributeKind.ReclaimingFront:
            InitReclaimingFront(list);
            break;

         case DrawingAttributeKind.ReclaimingRear:
            InitReclaimingRear(list);
            break;

         case DrawingAttributeKind.SeparateKnitAndTransfer:
            InitSeparateKnitAndTransfer(list);
            break;

         case DrawingAttributeKind.SintralPrint:
            InitSintralPrint(list);
            break;

         case DrawingAttributeKind.StitchLengthFront:
            InitStitchLengthFront(list);
            break;

         case DrawingAttributeKind.StitchLengthRear:
            InitStitchLengthRear(list);
            break;

         case DrawingAttributeKind.StitchLengthSecondFront:
            InitStitchLengthSecondFront(list);
            break;

         case DrawingAttributeKind.FormBorderColor:
            InitFormBorderColor(list);
            break;

         case DrawingAttributeKind.FormMark:
            InitFormMarks(list);
            break;

         case DrawingAttributeKind.StitchLengthSecondRear:
            InitStitchLengthSecondRear(list);
            break;

         case DrawingAttributeKind.Stroke:
            InitStroke(list);
            break;

         case DrawingAttributeKind.TakeDownAuxiliary:
            InitTakeDownAuxiliary(list);
            break;

         case DrawingAttributeKind.TakeDownFabricSensor:
            InitTakeDownFabricSensor(list);
            break;

         case DrawingAttributeKind.TakeDownMain:
            InitTakeDownMain(list);
            break;

         case DrawingAttributeKind.TakeDownMainOpen:
            InitTakeDownMainOpen(list);
            break;

         case DrawingAttributeKind.TransferCastingOffCombine:
            InitTransferCastingOffCombine(list);
            break;

         case DrawingAttributeKind.TransferMultiSystem:
            InitTransferMultiSystem(list);
            break;

         case DrawingAttributeKind.TransferSurrounding:
            InitTransferSurrounding(list);
            break;

         case DrawingAttributeKind.Yci:
            InitYci(list);
            break;

         case DrawingAttributeKind.Ycs:
            InitYcs(list);
            break;

         case DrawingAttributeKind.Ydi:
            InitYdi(list);
            break;

         case DrawingAttributeKind.Ypi:
            InitYpi(list);
            break;

         case DrawingAttributeKind.Color:
            InitColor(list);
            break;

         case DrawingAttributeKind.NeedleActions:
            InitNeedleActions(list);
            break;

         case DrawingAttributeKind.SymbolId:
            InitSymbolId(list);
            break;

         case DrawingAttributeKind.NeedleRangeMarks:
            InitNeedleRangeMarks(list);
            break;

         case DrawingAttributeKind.KnittingElement:
            // KnittingElement is the only case that gets no list and returns at once. The caller
            // therefore receives an empty collection with no null, default or remove entries, and
            // whatever InitKnittingElement sets up happens outside this list.
            InitKnittingElement();
            return list;

         case DrawingAttributeKind.ShapeAttribute:
            InitShapeAttribute(list);
            break;

         case DrawingAttributeKind.SystemModification:
            InitSystemModification(list);
            break;

         case DrawingAttributeKind.InsideOutsideForm:
            InitInsideOutsideForm(list);
            break;

         case DrawingAttributeKind.YcPreset:
            InitYcPreset(list);
            break;

         case DrawingAttributeKind.RowRangeMark:
            InitRowRangeMark(list);
            break;

         case DrawingAttributeKind.SintralFunction:
            InitSintralFunction(list);
            break;

         case DrawingAttributeKind.Fournisseur:
            InitFournisseur(list);
            break;

         case DrawingAttributeKind.CheckAreaYcOffset:
            InitCheckAreaYcOffset(list);
            break;

         case DrawingAttributeKind.PresserFootE:
            InitPresserFootE(list);
            break;

         case DrawingAttributeKind.PresserFootS:
            InitPresserFootS(list);
            break;

         case DrawingAttributeKind.PresserFootCorrection:
            InitPresserFootCorrection(list);
            break;

         case DrawingAttributeKind.CollectionClamp:
            InitCollectionClamp(list);
            break;

         case DrawingAttributeKind.Ylc:
            InitYlc(list);
            break;

         case DrawingAttributeKind.NeedleBedDistance:
            InitNeedleBedDistance(list);
            break;
      }

      // These five kinds get no trailing entries, so their list holds only what their Init method
      // added. For Ycs with four used items, the result has exactly four entries.
      if (DrawingAttribute is not DrawingAttributeKind.NeedleActions
                              and not DrawingAttributeKind.SymbolId
                              and not DrawingAttributeKind.NeedleRangeMarks
                              and not DrawingAttributeKind.Color
                              and not DrawingAttributeKind.Ycs)
      {
         // The null is placed after all repository entries and before the default and remove
         // entries, so any consumer of this list has to tolerate a null element.
         list.Add(null);

         // ColumnCycle is the only kind that skips the default entry. With three cycle items it
         // yields five entries: three items, the null, and a remove item.
         if (DrawingAttribute is not DrawingAttributeKind.ColumnCycle)
         {
            list.Add(new DefaultSearchAndReplaceItemViewModel());
         }

         // The leading operand is the constant true, so only RackingRearValue decides this branch.
         // For CarriageSpeed with three repository items the list ends as items, null, default,
         // remove, which makes six entries, while RackingRearValue with three items ends at five
         // because it has no remove entry.
         if (true /* other version: ParentViewModel.SearchTargetStateData.StateKind is not StateKind.Unit9AdditionalFields */
             && DrawingAttribute is not DrawingAttributeKind.RackingRearValue)
         {
            list.Add(new RemoveSearchAndReplaceItemViewModel());
         }
      }

      return list;
   }

   /// <summary>
   /// Follows the control-data pattern: the entries come from CreateNewEditableItems rather than
   /// from the repository's stored items. No collection-changed handler is attached, so later
   /// repository edits reach this list only through another call to GenerateItems.
   /// </summary>
   private void InitCollectionClamp(ObservableCollection<IRepositoryBindingBase> list)
   {
      var controlDataCollectionClampViewModel = PatternProjectDataViewModel.ControlDataCollectionClampViewModel;

      foreach (var item in controlDataCollectionClampViewModel.CreateNewEditableItems())
      {
         list.Add(item);
      }

      // The view model that produced the editable items becomes the Repository.
      Repository = controlDataCollectionClampViewModel;
   }

   /// <summary>
   /// Unlike the other Init methods, this one builds its own repository view model on each call
   /// instead of reading a shared one from PatternProjectDataViewModel, and it attaches no change
   /// handler.
   /// </summary>
   private void InitYcs(ICollection<IRepositoryBindingBase> list)
   {
      var repositoryViewModel = new YcsRepositoryViewModel(PatternProjectDataViewModel.TableColorViewModel);


      // This has to run before Items is read, because it uses the current search target state to
      // decide which items the repository exposes. Reading Items first would copy a list that was
      // never updated for that state.
      repositoryViewModel.UpdateUsedItems(ParentViewModel.SearchTargetStateData);

      foreach (var item in repositoryViewModel.Items)
      {
         list.Add(item);
      }


      // The locally created view model is kept as Repository. Any earlier instance from a previous
      // call is simply replaced.
      Repository = repositoryViewModel;
   }

   /// <summary>
   /// Follows the table pattern: the current Items are copied in, and OnRepositoryChanged is
   /// attached so that later changes to the table can be reacted to.
   /// </summary>
   private void InitPresserFootCorrection(ICollection<IRepositoryBindingBase> list)
   {
      var tablePresserFootCorrectionViewModel = PatternProjectDataViewModel.TablePresserFootCorrectionViewModel;
      foreach (var item in tablePresserFootCorrectionViewModel.Items)
      {
         list.Add(item);
      }

      // The handler is detached before it is attached again. Because the same shared table can be
      // initialised on every GenerateItems call, this order keeps the handler from being
      // registered twice.
      tablePresserFootCorrectionViewModel.Items.RemoveCollectionChanged(OnRepositoryChanged);
      tablePresserFootCorrectionViewModel.Items.AddCollectionChanged(OnRepositoryChanged);
      Repository = tablePresserFootCorrectionViewModel;
   }

   /// <summary>
   /// Uses the same control-data pattern as InitCollectionClamp, with new editable items and no
   /// change handler.
   /// </summary>
   private void InitPresserFootS(ICollection<IRepositoryBindingBase> list)
   {
      var controlDataPresserFootSViewModel = PatternProjectDataViewModel.ControlDataPresserFootSViewModel;

      foreach (var item in controlDataPresserFootSViewModel.CreateNewEditableItems())
      {
         list.Add(item);
      }

      Repository = controlDataPresserFootSViewModel;
   }

   /// <summary>
   /// Uses the control-data pattern: new editable items are copied in, and no change handler is
   /// attached.
   /// </summary>
   private void InitYlc(ICollection<IRepositoryBindingBase> list)
   {
      var controlDataYlcViewModel = PatternProjectDataViewModel.ControlDataYlcViewModel;

      foreach (var item in controlDataYlcViewModel.CreateNewEditableItems())
      {
         list.Add(item);
      }

      Repository = controlDataYlcViewModel;
   }

   /// <summary>
   /// Uses the table pattern: the current Items are copied, and OnRepositoryChanged is
   /// re-subscribed through a detach-then-attach pair.
   /// </summary>
   private void InitNeedleBedDistance(ICollection<IRepositoryBindingBase> list)
   {
      var tableNeedleBedDistanceViewModel = PatternProjectDataViewModel.TableNeedleBedDistanceViewModel;
      foreach (var item in tableNeedleBedDistanceViewModel.Items)
      {
         list.Add(item);
      }

      // The detach comes first so that repeated generation leaves a single subscription on this
      // table's Items.
      tableNeedleBedDistanceViewModel.Items.RemoveCollectionChanged(OnRepositoryChanged);
      tableNeedleBedDistanceViewModel.Items.AddCollectionChanged(OnRepositoryChanged);
      Repository = tableNeedleBedDistanceViewModel;
   }

   /// <summary>
   /// The editable items are added unchanged, exactly as CreateNewEditableItems returns them.
   /// </summary>
   private void InitPresserFootE(ICollection<IRepositoryBindingBase> list)
   {
      var controlDataPresserFootEViewModel = PatternProjectDataViewModel.ControlDataPresserFootEViewModel;

      foreach (var item in controlDataPresserFootEViewModel.CreateNewEditableItems())
      {
         // other version: item.PresserFootTypeKind = PresserFootTypeKind.P;
         // other version: item.PresserFootSystemSide = PresserFootSystemSide.Undefined;
         list.Add(item);
      }

      Repository = controlDataPresserFootEViewModel;
   }

   /// <summary>
   /// Uses the control-data pattern with new editable items and no change handler.
   /// </summary>
   private void InitCheckAreaYcOffset(ICollection<IRepositoryBindingBase> list)
   {
      var controlDataCheckAreaYcOffsetViewModel = PatternProjectDataViewModel.ControlDataCheckAreaYcOffsetViewModel;

      foreach (var item in controlDataCheckAreaYcOffsetViewModel.CreateNewEditableItems())
      {
         list.Add(item);
      }

      Repository = controlDataCheckAreaYcOffsetViewModel;
   }

   /// <summary>
   /// Uses the table pattern: it copies the current Items and subscribes OnRepositoryChanged.
   /// </summary>
   private void InitSintralFunction(ICollection<IRepositoryBindingBase> list)
   {
      var tableRowSintralFunctionCallViewModel = PatternProjectDataViewModel.TableRowSintralFunctionCallViewModel;
      foreach (var item in tableRowSintralFunctionCallViewModel.Items)
      {
         list.Add(item);
      }

      // Detach before attach, for the same reason as the other tables: repeated calls must not
      // stack the handler.
      tableRowSintralFunctionCallViewModel.Items.RemoveCollectionChanged(OnRepositoryChanged);
      tableRowSintralFunctionCallViewModel.Items.AddCollectionChanged(OnRepositoryChanged);
      Repository = tableRowSintralFunctionCallViewModel;
   }

   /// <summary>
   /// Combines both patterns. Control-data editable items come first, then table items. For two
   /// editable items and five table entries, seven entries precede the trailing null, default and
   /// remove entries.
   /// </summary>
   private void InitFournisseur(ICollection<IRepositoryBindingBase> list)
   {
      var controlDataFournisseurAdditionalViewModel =
         PatternProjectDataViewModel.ControlDataFournisseurAdditionalViewModel;
      foreach (var item in controlDataFournisseurAdditionalViewModel.CreateNewEditableItems())
      {
         // The null check reads PatternCollectionViewModel through ParentViewModel. When it is
         // null, the items are still added, but without the Init call that supplies the active
         // feed wheel type.
         if (ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel != null)
         {
            // Each editable item is initialised with the feed wheel type that is currently active
            // in the machine data, so the values it offers match that type.
            item.Init(ParentViewModel.PatternProjectDataViewModel.PatternCollectionViewModel
                                     .MachineDataViewModel.MachineData.Attrib.FeedWheel.GetCurrentActiveFeedWheelType()
                     );
         }

         list.Add(item);
      }

      // The table entries are appended after every editable item, so their order in the list is
      // fixed: editable items first, table items second.
      var tableFournisseurIndexViewModel = PatternProjectDataViewModel.TableFournisseurIndexViewModel;
      foreach (var item in tableFournisseurIndexViewModel.Items)
      {
         list.Add(item);
      }

      // Only the table's Items receive the handler. The editable items come from the control-data
      // view model, which gets no subscription.
      tableFournisseurIndexViewModel.Items.RemoveCollectionChanged(OnRepositoryChanged);
      tableFournisseurIndexViewModel.Items.AddCollectionChanged(OnRepositoryChanged);
      // Repository is set to the table view model, not to the control-data view model that
      // produced the editable items.
      Repository = tableFournisseurIndexViewModel;
   }

   #region knitting element

   /// <summary>
   /// The range marks are read from a table that belongs to a module, not from
   /// PatternProjectDataViewModel directly.
   /// </summary>
   private void InitRowRangeMark(ICollection<IRepositoryBindingBase> list)
   {
      // Only the first module in the collection is consulted. Marks held by any later module never
      // appear in this list.
      var moduleLocalViewModel = PatternProjectDataViewModel.ModuleCollectionViewModel.Collection.FirstOrDefault();
      // When there are no modules, nothing is added and Repository is left as it was.
      // GenerateItems still appends a null, a default and a remove entry, so the result has
      // exactly three entries.
      if (moduleLocalViewModel != null)
      {
         var tableRowRangeMarkViewModel = moduleLocalViewModel.TableRowRangeMarkViewModel;
         foreach (var item in tableRowRangeMarkViewModel.Items)
         {
            list.Add(item);
         }


         // The handler is detached and then re-attached on the first module's table, which keeps a
         // single subscription across repeated generation.
         tableRowRangeMarkViewModel.Items.RemoveCollectionChanged(OnRepositoryChanged);
         tableRowRangeMarkViewModel.Items.AddCollectionChanged(OnRepositoryChanged);
         // Repository is assigned only inside this branch. An empty module collection therefore
         // leaves whatever repository an earlier Init call stored.
         Repository = tableRowRangeMarkViewModel;
      }
   }

   #endregion
}
