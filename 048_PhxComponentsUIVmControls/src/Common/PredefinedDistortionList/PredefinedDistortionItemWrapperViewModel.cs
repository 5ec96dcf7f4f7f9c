/*
 * Wraps one predefined distortion region as a temporary single pattern that can be shown in views.
 * On construction it builds a new pattern collection and temporary project. It creates one order
 * whose single pattern is sized to the region's matrix, copies the region's front and rear needle
 * actions into the design state row by row, and then inserts the localized knitting element region
 * at the region's origin point. Two commands open floating views on the design state or the
 * expanded state. Cleanup closes those states' views and releases the project and collection, and
 * IsSelected and SetSelection keep the selection in step with the parent list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.KnittingElements.PredefinedDistortion;
using Phx.Components.Data.PatternData.Config;
using Phx.Components.Data.PatternData.Machine;
using Phx.Components.Data.PatternData.Pattern;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Business;
using Phx.Components.Business.Localizing;
using Phx.Components.Technic;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.ApplicationService.Services;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.VmControls.Documents.Fabric.WindowsFabricView2Expanded;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Option.OpenViewParameter;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.ViewModelFactory.PatternProject.PredefinedDistortion;
using Phx.Components.ViewModelFactory.StaticRepositories.KnittingElementRegionKind;
using static Phx.Components.ViewModelFactory.ViewModel;
using Position = Phx.Components.Data.Position<int>;

namespace Phx.Components.UI.VmControls.Common.PredefinedDistortionList
{
    /// <inheritdoc />
    public partial class PredefinedDistortionItemWrapperViewModel : BindingBase, ICleanup
    {
        /// <summary>
        /// Backing field for IsSelected; SetSelection writes it directly so the parent is not
        /// called back.
        /// </summary>
        private bool isSelected;

        /// <summary>
        /// Parent and region view model must be assigned before CreatePattern, because it reads
        /// ParentViewModel.ModuleLocalViewModel and DistortionRegionData.
        /// </summary>
        public PredefinedDistortionItemWrapperViewModel(PredefinedDistortionListViewModel parentViewModel, IPredefinedDistortionViewModel knittingElementDistortionRegionViewModel)
        {
            ParentViewModel = parentViewModel;
            KnittingElementDistortionRegionViewModel = knittingElementDistortionRegionViewModel;
            OpenViewCommand = new ActionCommand(OpenViewCommandExecute);
            OpenDesignViewCommand = new ActionCommand(OpenDesignViewCommandExecute);

            CreatePattern();
        }

        /// <summary>
        /// Built by CreatePattern from PatternCollection.PatternProject and removed from Factory
        /// both in Cleanup and before a rebuild.
        /// </summary>
        public IPatternProjectDataViewModel TemporaryPatternProjectViewModel { get; set; }

        public IPatternCollection PatternCollection { get; set; }

        public ActionCommand OpenDesignViewCommand { get; }

        public ISinglePatternData SinglePatternData { get; set; }

        public ActionCommand OpenViewCommand { get; }

        /// <summary>
        /// Set from the view manager's result in OpenViewCommandExecute; the as cast leaves it null
        /// if the opened view is not a fabric view.
        /// </summary>
        public IDocumentWindowFabricView2ExpandedViewModel FabricView { get; set; }

        /// <summary>
        /// Views are closed first, while the design and expanded states are still reachable through
        /// SinglePatternData, and only then are the references dropped.
        /// </summary>
        public void Cleanup()
        {
            var appService = DependencyInjectionFactory.GetInstance<IApplicationService>();

            if(SinglePatternData != null)
                appService.ViewManagerService.CloseAllActiveViews(SinglePatternData.DesignState);

            // Checked separately because a pattern can exist without an expanded state.
            if(SinglePatternData?.ExpandedState != null)
                appService.ViewManagerService.CloseAllActiveViews(SinglePatternData.ExpandedState);

            FabricView = null;

            // Removed from Factory before the reference is cleared; otherwise the factory keeps
            // holding it.
            Factory.RemoveViewModel(TemporaryPatternProjectViewModel);
            TemporaryPatternProjectViewModel = null;

            SinglePatternData = null;
            PatternCollection.Cleanup();
            PatternCollection = null;
        }

        /// <summary>
        /// Opens the expanded state of the temporary pattern in a floating fabric view (the view
        /// Cleanup closes with the expanded state's views and drops as FabricView). The expanded
        /// state is registered for updates first, as the pattern ribbon's fabric view command does.
        /// </summary>
        private void OpenViewCommandExecute()
        {
            var singlePatternDataViewModel = TemporaryPatternProjectViewModel.PatternCollectionViewModel.GetSinglePatternViewModel(SinglePatternData);

            // Wait blocks until the expanded state is registered, so the token taken from Result
            // is complete before the view is opened with it.
            var registerTask = DependencyInjectionFactory.GetInstance<IUpdateExpandedStateService>().RegisterExpandedState(SinglePatternData);
            registerTask.Wait();

            var viewManager = DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService;

            FabricView = viewManager.OpenView(new OpenFabricView2ExpandedStateParameter
            {
                StateData = SinglePatternData.ExpandedState,
                SinglePatternDataViewModel = singlePatternDataViewModel,
                UpdateExpandedStateRegisterToken = registerTask.Result,
                OpenFloating = true
            }) as IDocumentWindowFabricView2ExpandedViewModel;
        }

        /// <summary>
        /// Opens the design state in a floating raster view; the returned view is not kept, so
        /// Cleanup reaches it only through CloseAllActiveViews on DesignState.
        /// </summary>
        private void OpenDesignViewCommandExecute()
        {
            var singlePatternDataViewModel = TemporaryPatternProjectViewModel.PatternCollectionViewModel.GetSinglePatternViewModel(SinglePatternData);

            var viewManager = DependencyInjectionFactory.GetInstance<IApplicationService>().ViewManagerService;

            var args = new OpenRasterViewSinglePatternDesignViewParameter
            {
                StateData = SinglePatternData.DesignState,
                SinglePatternDataViewModel = singlePatternDataViewModel,
                OpenFloating = true
            };

            viewManager.OpenView(args);
        }

        /// <summary>
        /// Source of everything CreatePattern uses: matrix size, needle actions, origin point and
        /// region kind.
        /// </summary>
        public IPredefinedDistortionData DistortionRegionData
        {
            get { return KnittingElementDistortionRegionViewModel.PredefinedDistortionData; }
        }

        /// <summary>
        /// Disposes any earlier collection and temporary project first so the build can run again;
        /// on the first call PatternCollection is null, and the null-conditional call skips it.
        /// </summary>
        private void CreatePattern()
        {
            PatternCollection?.Cleanup();
            Factory.RemoveViewModel(TemporaryPatternProjectViewModel);

            PatternCollection = DependencyInjectionFactory.GetInstance<IPatternCollection>();

            // The machine is initialized before the templates load and before the project view
            // model is created from the collection's project.
            PatternCollection.MachineData.Init(
                354,
                8,
                8,
                SetupType.Setup2 /* other version: SetupType.SingleBed */,
                false, 0, true);

            var templateManager = DependencyInjectionFactory.GetInstance<ITemplateManager>();
            templateManager.LoadTemplates(PatternCollection);

            TemporaryPatternProjectViewModel = Factory.GetTemporaryPatternProjectViewModel(PatternCollection.PatternProject);

            var moduleViewModel = ParentViewModel.ModuleLocalViewModel;

            var localizer = DependencyInjectionFactory.GetInstance<ILocalizer>();
            // Localizes the module's data into this collection's module collection; the returned
            // host gives the region matching the distortion's kind.
            localizer.LocalizeKnittingElement(moduleViewModel.ModuleData, PatternCollection.PatternProject.ModuleCollection, out var moduleRegionHost);

            // Its StateData is the source that the insert at the end copies from.
            var knRegionData = moduleRegionHost.GetRegionizedModule(DistortionRegionData.RegionKind);

            var orderManagement = DependencyInjectionFactory.GetInstance<IOrderManagement>();

            var patternDataInitInfo = new PatternDataInitInfo();
            patternDataInitInfo.SelectedFabricType = default(FabricType) /* other version: FabricType.Knit */;
            patternDataInitInfo.IncreasedNextPatternNumber = InterProcessData.GetIncreasedNextPatternNumber();

            // Must run before CreateFirstOrderWithNewSinglePattern, which creates the order inside
            // the prepared collection.
            orderManagement.InitNewPatternData(PatternCollection, ref patternDataInitInfo);

            var singlePatternInfo = new SinglePatternCreatingInfo();
            // Matrix width becomes the needle count and matrix height the row count; for example,
            // a 12 by 6 matrix gives 12 needles and 6 rows, the same bounds as the copy loops
            // below.
            singlePatternInfo.NrOfNeedles = DistortionRegionData.MatrixSize.Width;
            singlePatternInfo.NrOfRows = DistortionRegionData.MatrixSize.Height;
            singlePatternInfo.CombUsage = CombUsage.None;
            singlePatternInfo.IsClampingAtCastOff = false;
            singlePatternInfo.IsCombThreadModule = false;
            singlePatternInfo.SelectedFabricType = default(FabricType) /* other version: FabricType.Knit */;
            singlePatternInfo.UnevenNeedleCount = false;
            singlePatternInfo.UseStart = false;
            singlePatternInfo.UsePickupAfterPressOff = false;
            singlePatternInfo.UseClamp = false;

            singlePatternInfo.SinglePatternFilling.DefaultColorIndex = new Key16(4);
            singlePatternInfo.SinglePatternFilling.IsPatternElement = false;
            singlePatternInfo.SinglePatternFilling.DefaultNeedleData = 
                new UnionKeKeyOrId(new Guid("A1159EBA-629B-4CC7-93E3-203586FD1BF1")); 
            orderManagement.CreateFirstOrderWithNewSinglePattern(
                PatternCollection,
                ref singlePatternInfo,
                out var singlePatternData);

            SinglePatternData = singlePatternData;

            // First throws InvalidOperationException if no region kind item has the distortion's
            // kind; the match's display text names the pattern.
            var regionKindVM =
                Factory.GetKnittingElementRegionKindViewModel().
                    Items.First(itm => itm.Value == DistortionRegionData.RegionKind);
            SinglePatternData.Name = regionKindVM.DisplayText;

            // Indexes Rows up to the matrix height, so the design state must have at least that
            // many rows.
            for(var row = 0; row < DistortionRegionData.MatrixSize.Height; row++)
            {
                var rowData = SinglePatternData.DesignState.Rows[row];

                // Front and rear data are read as writeable objects, filled one needle at a time,
                // and then stored back.
                var needleDataFront = rowData.GetOrDefault<INeedleDataNeedleActionFront>(Phx.Components.Data.PatternData.State.NeedleDataKind.NeedleActionFront).GetWriteable();
                var needleDataRear = rowData.GetOrDefault<INeedleDataNeedleActionRear>(Phx.Components.Data.PatternData.State.NeedleDataKind.NeedleActionRear).GetWriteable();

                for(var needle = 0; needle < DistortionRegionData.MatrixSize.Width; needle++)
                {
                    needleDataFront[needle] = DistortionRegionData.NeedleActions[row][needle].Front;
                    needleDataRear[needle] = DistortionRegionData.NeedleActions[row][needle].Rear;
                }

                // Writes the filled data back under the same kinds it was read from.
                rowData.Set(NeedleDataKind.NeedleActionFront, needleDataFront);
                rowData.Set(NeedleDataKind.NeedleActionRear, needleDataRear);
            }

            // Called once, after all rows are written, rather than once per row.
            SinglePatternData.DesignState.UpdateTransactionClient();

            var insertTech = DependencyInjectionFactory.GetInstance<IKEInsert>();
            var keIStruct = DependencyInjectionFactory.GetInstance<IKEIStruct>();
            keIStruct.DestStateData = SinglePatternData.DesignState;
            // The insert copies from the region's state data into the pattern's design state.
            keIStruct.KEStateData = knRegionData.StateData;

            var keIPosition = DependencyInjectionFactory.GetInstance<IKEIPositions>();
            // The insert starts at the region's origin and spans as many needles as the region
            // state has.
            keIPosition.XYFrom = new Position(DistortionRegionData.OriginalPoint.X, DistortionRegionData.OriginalPoint.Y);
            keIPosition.XYTo = new Position(-1, -1);
            keIPosition.SpanLength = knRegionData.StateData.NrOfNeedles;
            keIStruct.KEIPosInsert = new List<IKEIPositions> { keIPosition };
            keIStruct.XYTo = new Position(DistortionRegionData.OriginalPoint.X, DistortionRegionData.OriginalPoint.Y);

            // Only when no row is a design row are all rows marked as design rows and numbered
            // from 1; for example, three rows get visual numbers 1, 2 and 3.
            if(!keIStruct.DestStateData.Rows.Any(i => i.IsDesignRow))
            {
                var rn = 1;

                foreach(var designRow in keIStruct.DestStateData.Rows)
                {
                    designRow.IsDesignRow = true;
                    designRow.VisualRowNumber = rn++;
                }
            }

            // Runs last, after the matrix copy and the design row marking, so the region is
            // inserted into the filled design state.
            insertTech.InsertTo(
                keIStruct,
                1,
                (NeedleDataKind)0x200FFF /* NeedleDataKind.KnittingElementInsertKinds (other version): the kinds McJacImportExport's knitting element inserts take */,
                false /*, EdgingType.Standard - other version: no such edging here */);
        }

        /// <summary>
        /// Its UpdateSelected is called by the IsSelected setter on every real change.
        /// </summary>
        public PredefinedDistortionListViewModel ParentViewModel { get; }

        public IPredefinedDistortionViewModel KnittingElementDistortionRegionViewModel { get; }

        public bool IsSelected
        {
            get { return isSelected; }
            set
            {
                // Only a real change updates the field, tells the parent and raises the change
                // notification; the parent is told before the notification.
                if(isSelected != value)
                {
                    isSelected = value;
                    ParentViewModel.UpdateSelected();
                    OnAutoPropertyChanged(nameof(IsSelected));
                }
            }
        }

        /// <summary>
        /// For callers such as the parent that must change the flag without the setter's
        /// UpdateSelected callback.
        /// </summary>
        public void SetSelection(bool value)
        {
            if(IsSelected != value)
            {
                isSelected = value;
                OnPropertyChanged(() => IsSelected); // avoid UpdateSelected call.
            }
        }
    }
}
