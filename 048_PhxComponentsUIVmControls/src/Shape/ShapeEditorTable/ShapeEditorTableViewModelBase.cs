/*
 * Presents the shape elements of one single shape as a table of wrapper view models and keeps the
 * table's selected element in step with the application-wide selection service. Init attaches to
 * the shape's ShapeElementCollection and replays its current items through
 * OnShapeElementCollectionChanged to build the wrappers. It then picks the Base element and
 * creates or retargets the shape-line table view model. Selection flows both ways: the
 * SelectedShapeElementDataViewModel setter writes the global element selection, while handlers for
 * global element and shape-line selection changes call SetShapeElementSelection back into this
 * class. Ribbon commands create, delete, rename and open the properties of elements, and the
 * create and delete commands run inside a TransactionUnit through the current IShapingLineShape.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;

using Phx.Components.Business;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.ApplicationService;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.Dialogs.Common;
using Phx.Components.UI.VmControls.Common.Tables.ShapeLine;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.StaticRepositories.ShapeElementType;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.UI.VmControls.Shape.ShapeEditorTable
{
    [HelpTopic(HelpTopicId.ShapeEdit)]
    public class ShapeEditorTableViewModelBase : ToolWindowContentViewModelBase
    {
        #region Fields

        /// <summary>
        /// Used internally for the event subscriptions and for reading and writing the selection.
        /// The constructor resolves a separate reference for the public GlobalStatus property.
        /// </summary>
        readonly IGlobalStatus globalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();

        /// <summary>
        /// Backing field that Init and the null-reset path write directly, bypassing the setter so
        /// that neither the global selection nor the line table is touched.
        /// </summary>
        IShapeElementDataViewModel selectedShapeElementDataViewModel;

        ISingleShapeDataViewModel singleShapeDataViewModel;

        TableShapeLineControlViewModelLineShape tableShapeLineControlViewModelLineShape;

        #endregion

        #region Ctors

        public ShapeEditorTableViewModelBase()
        {
            GlobalStatus = DependencyInjectionFactory.GetInstance<IGlobalStatus>();
            ShapeElementTypeViewModel = ViewModel.Factory.GetShapeElementTypeViewModel();

            CreateSymmetricalShapeElementCommand = new ActionRibbonCommand<ShapeElementType>(CreateSymmetricalActionRibbonCommand_Executed, null, true)
                                                   {
                                                       LabelTranslationKey = "SingleShapeBox_NewSingleShapeElement_Symmetrical"
                                                   };

            CreateA_SymmetricalShapeElementCommand = new ActionRibbonCommand<ShapeElementType>(CreateA_SymmetricalActionRibbonCommand_Executed, null, true)
                                                     {
                                                         LabelTranslationKey = "SingleShapeBox_NewSingleShapeElement_Asymmetrical"
                                                     };

            DeleteShapeElementCommand = new ActionRibbonCommand<ShapeElementWrapperViewModel>(OnDeleteShapeElementCommandExecute, OnDeleteShapeElementCommand_CanExecute, true)
                                        {
                                            LabelTranslationKey = "ShapeEditorControl_DeleteShapeElement"
                                        };

            RenameShapeElementCommand = new ActionRibbonCommand<ShapeElementWrapperViewModel>(OnRenameShapeElementCommandExecute, OnRenameShapeElementCommandCanExecute, true)
                                        {
                                            LabelTranslationKey = "ShapeEditorControl_RenameShapeElement"
                                        };

            OpenShapeElementPropertiesCommand = new ActionRibbonCommand<ShapeElementWrapperViewModel>(OnOpenShapeElementPropertiesCommandExecute, OnOpenShapeElementPropertiesCommandCanExecute, true)
                                                {
                                                    LabelTranslationKey = "ShapeEditorControl_OpenShapeElementProperties"
                                                };

            // These subscriptions last for the lifetime of the instance. Cleanup does not undo
            // them.
            globalStatus.SelectionService.SelectedShapeElementViewModels.SelectedItemsChanged += SelectedShapeElementViewModelsOnSelectedItemsChanged;
            globalStatus.SelectionService.SelectedShapeLineViewModels.SelectedItemsChanged += SelectedShapeLineViewModelsOnSelectedItemsChanged;
        }

        #endregion

        #region Properties

        public ActionRibbonCommand<ShapeElementType> CreateA_SymmetricalShapeElementCommand { get; }

        public ActionRibbonCommand<ShapeElementType> CreateSymmetricalShapeElementCommand { get; }

        public ActionRibbonCommand<ShapeElementWrapperViewModel> DeleteShapeElementCommand { get; }

        /// <summary>
        /// Mirrors the current shape's ShapeElementCollection one wrapper per element. Only
        /// OnShapeElementCollectionChanged adds or removes entries, and CleanupEmbeddedViewModels
        /// empties the list.
        /// </summary>
        public ObservableCollection<ShapeElementWrapperViewModel> ShapeElementWrapperViewModels { get; } = new();

        public ActionRibbonCommand<ShapeElementWrapperViewModel> RenameShapeElementCommand { get; }

        public ActionRibbonCommand<ShapeElementWrapperViewModel> OpenShapeElementPropertiesCommand { get; }

        public IGlobalStatus GlobalStatus { get; }

        public IShapeElementDataViewModel SelectedShapeElementDataViewModel
        {
            get => selectedShapeElementDataViewModel;
            set
            {
                // If writing the global selection below raises SelectedItemsChanged, the handler
                // comes back into this setter with the same value, and this inequality check stops
                // the loop.
                if (selectedShapeElementDataViewModel != value)
                {
                    selectedShapeElementDataViewModel = value;
                    // Replaces the whole global element selection with this single element, so any
                    // multi-selection there collapses to one item.
                    globalStatus.SelectionService.SelectedShapeElementViewModels.SelectedItems = new List<IShapeElementDataViewModel> { value };

                    // The line table follows the selected element. Before the first Init with a
                    // shape, there is no line table yet, so nothing is retargeted.
                    TableShapeLineControlViewModelLineShape?.SetParentShapeElement(value);

                    OnAutoPropertyChanged();
                }
            }
        }

        public IShapeElementTypeViewModel ShapeElementTypeViewModel { get; set; }

        public ISingleShapeDataViewModel SingleShapeDataViewModel
        {
            get => singleShapeDataViewModel;
            private set
            {
                if (singleShapeDataViewModel == value)
                {
                    return;
                }

                singleShapeDataViewModel = value;
                OnAutoPropertyChanged();
            }
        }

        public TableShapeLineControlViewModelLineShape TableShapeLineControlViewModelLineShape
        {
            get => tableShapeLineControlViewModelLineShape;
            set
            {
                // No equality check is made here, so every assignment raises the change
                // notification.
                tableShapeLineControlViewModelLineShape = value;
                OnAutoPropertyChanged();
            }
        }

        #endregion

        #region Methods

        public override void Cleanup()
        {
            // Detaches the collection handler and clears the wrappers before the line table is
            // cleaned up.
            CleanupEmbeddedViewModels();

            TableShapeLineControlViewModelLineShape?.Cleanup();

            base.Cleanup();
        }

        /// <summary>
        /// Switches the table to another shape. Passing the shape that is already shown does
        /// nothing. Passing null detaches the old shape and clears the selected element. Any other
        /// shape rebuilds the wrappers, selects that shape's Base element and then lets the global
        /// selection override that choice.
        /// </summary>
        public void Init(ISingleShapeDataViewModel initSingleShapeDataViewModel)
        {
            // Do nothin if the same object is reinitialized
            if (SingleShapeDataViewModel == initSingleShapeDataViewModel)
            {
                return;
            }

            // Must run while SingleShapeDataViewModel still refers to the old shape, because the
            // handler is removed from that shape's collection.
            CleanupEmbeddedViewModels();

            SingleShapeDataViewModel = initSingleShapeDataViewModel;
            // The reinitialization has a null value. We do nothing in this
            // case
            if (initSingleShapeDataViewModel == null)
            {
                selectedShapeElementDataViewModel = null;
                return;
            }

            // This runs before the collection is replayed, so the Add handler below reads the
            // global selection as it stands after this call.
            globalStatus.SelectionService.RemoveUnpassableShapeElements(SingleShapeDataViewModel);

            // Add event handler and fill collection with initial entries
            SingleShapeDataViewModel.ShapeElementCollection.AddCollectionChanged(OnShapeElementCollectionChanged);
            // Replays the existing elements as one Add event, so the same code builds the initial
            // wrappers and later additions.
            OnShapeElementCollectionChanged(null, new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Add, SingleShapeDataViewModel.ShapeElementCollection));

            // First throws InvalidOperationException when the collection has no Base element, so
            // every shape passed to Init is expected to contain one.
            selectedShapeElementDataViewModel = SingleShapeDataViewModel.ShapeElementCollection.First(itm => itm.ShapeElementType == ShapeElementType.Base);

            // build viewmodel for shapeline columns
            if (TableShapeLineControlViewModelLineShape == null)
            {
                // Created once and reused for later shapes. The getter here reads the field that
                // was set just above.
                TableShapeLineControlViewModelLineShape = new TableShapeLineControlViewModelLineShape(SingleShapeDataViewModel.ShapeCollectionViewModel, SingleShapeDataViewModel, SelectedShapeElementDataViewModel);
            }
            else
            {
                TableShapeLineControlViewModelLineShape?.SetParentShapeElement(selectedShapeElementDataViewModel);
            }

            // make sure if we are switching between ShapeEditor and ShapeSpecificShape that the currently selected Shape Element is the same
            SynchronizeSelectedShapeElementWithGlobalStatus();
        }

        public void SaveLayout()
        {
            TableShapeLineControlViewModelLineShape?.SaveLayout();
        }

        /// <summary>
        /// Marks only the wrapper whose element equals the argument as selected. If no wrapper
        /// matches, all wrappers end up unselected. The property is then set, which also updates
        /// the global selection and the line table.
        /// </summary>
        protected virtual void SetShapeElementSelection(IShapeElementDataViewModel shapeElementDataViewModel)
        {
            foreach (var itm in ShapeElementWrapperViewModels)
            {
                itm.SetIsSelected(itm.ShapeElementDataViewModel == shapeElementDataViewModel);
            }

            SelectedShapeElementDataViewModel = shapeElementDataViewModel;
        }

        private void CleanupEmbeddedViewModels()
        {
            if (SingleShapeDataViewModel != null)
            {
                // Removes the handler added in Init so that changes to the old shape's collection
                // no longer reach this table.
                SingleShapeDataViewModel.ShapeElementCollection.RemoveCollectionChanged(OnShapeElementCollectionChanged);
            }

            ShapeElementWrapperViewModels.Clear();
        }

        private void CreateA_SymmetricalActionRibbonCommand_Executed(ShapeElementType shapeElementType)
        {
            // The using declaration disposes the transaction at the end of the method, including
            // after the early return below.
            using var t = new TransactionUnit(TransactionId.ShapingExecute, true);

            // Elements can be created only while the current shaping object is an
            // IShapingLineShape. Otherwise the command does nothing.
            if (DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase is not IShapingLineShape shapingLineShape)
            {
                return;
            }

            // The new element arrives through the collection's Add notification.
            // OnShapeElementCollectionChanged then builds its wrapper.
            shapingLineShape.FabricPieceBusiness.CreateAsymmetricalShapeElement(SingleShapeDataViewModel.FabricPieceViewModel, new Position<Int32>(0, 30), shapeElementType);
        }

        private void CreateSymmetricalActionRibbonCommand_Executed(ShapeElementType shapeElementType)
        {
            using var t = new TransactionUnit(TransactionId.ShapingExecute, true);

            if (DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase is not IShapingLineShape shapingLineShape)
            {
                return;
            }

            shapingLineShape.FabricPieceBusiness.CreateSymmetricalShapeElement(SingleShapeDataViewModel.FabricPieceViewModel, new Position<Int32>(0, 30), shapeElementType);
        }

        private Boolean OnDeleteShapeElementCommand_CanExecute(ShapeElementWrapperViewModel parameter)
        {
            // Disables delete for the Base element. The execute method below checks the same
            // condition again.
            return !parameter.ShapeElementDataViewModel.ShapeElementType.Equals(ShapeElementType.Base);
        }

        private void OnDeleteShapeElementCommandExecute(ShapeElementWrapperViewModel shapeElementItem)
        {
            // Covers the case where the command runs without a prior CanExecute check. The user
            // then gets a message instead of a removal.
            if (shapeElementItem.ShapeElementDataViewModel.ShapeElementType == ShapeElementType.Base)
            {
                PhxMessageBox.Show(Translation["ShapeEditorControlViewModel_Message_ItIsNotAllowedToDeleteTheBaseShapeElement"].ToString());
            }
            else
            {
                using var t = new TransactionUnit(TransactionId.ShapingRemoveShapeElement, true);

                if (DependencyInjectionFactory.GetInstance<IApplicationService>().ShapeService.ShapingBase is not IShapingLineShape shapingLineShape)
                {
                    return;
                }

                // The removal reaches the table through the collection's Remove notification,
                // which also moves the selection off the deleted element.
                shapingLineShape.FabricPieceBusiness.RemoveShapeElement(shapeElementItem.ShapeElementDataViewModel);
            }
        }

        private Boolean OnOpenShapeElementPropertiesCommandCanExecute(ShapeElementWrapperViewModel shapeElementWrapperViewModel)
        {
            // Returns false for a null wrapper, for a wrapper without an element, and for the Base
            // element.
            return (shapeElementWrapperViewModel?.ShapeElementDataViewModel != null) && (shapeElementWrapperViewModel.ShapeElementDataViewModel.ShapeElementType != ShapeElementType.Base);
        }

        private void OnOpenShapeElementPropertiesCommandExecute(ShapeElementWrapperViewModel shapeElementWrapperViewModel)
        {
            // The global selection is replaced before the property window is shown.
            globalStatus.SelectionService.SelectedShapeElementViewModels.SelectedItems = new List<IShapeElementDataViewModel> { shapeElementWrapperViewModel.ShapeElementDataViewModel };
            DependencyInjectionFactory.GetInstance<IApplicationService>().ToolWindowManagerService.ToolWindowShapeElementPropertyViewModel.Show();
        }

        private Boolean OnRenameShapeElementCommandCanExecute(ShapeElementWrapperViewModel shapeElementWrapperViewModel)
        {
            return (shapeElementWrapperViewModel?.ShapeElementDataViewModel != null) && (shapeElementWrapperViewModel.ShapeElementDataViewModel.ShapeElementType != ShapeElementType.Base);
        }

        private void OnRenameShapeElementCommandExecute(ShapeElementWrapperViewModel shapeElementWrapperViewModel)
        {
            // Only switches the wrapper into renaming mode. The wrapper carries out the rename
            // itself.
            shapeElementWrapperViewModel.IsInRenamingMode = true;
        }

        private void OnShapeElementCollectionChanged(Object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove are handled. Other actions leave the wrapper list unchanged.
            switch (e.Action)
            {
                case NotifyCollectionChangedAction.Add:
                {
                    // Evaluated once before the loop. Example: three elements are replayed while
                    // the global selection is empty, so only the Base wrapper starts selected. If
                    // element E is globally selected, only E's wrapper starts selected.
                    var viewModelIsSelected = globalStatus.SelectionService.SelectedShapeElementViewModels.SelectedItems.Any();
                    if (e.NewItems != null)
                    {
                        foreach (var itm in e.NewItems.OfType<IShapeElementDataViewModel>())
                        {
                            Boolean isSelected;
                            if (viewModelIsSelected)
                            {
                                isSelected = globalStatus.SelectionService.SelectedShapeElementViewModels.SelectedItems.Contains(itm);
                            }
                            else
                            {
                                isSelected = itm.ShapeElementType == ShapeElementType.Base;
                            }

                            var wrapperViewModel = new ShapeElementWrapperViewModel(this, itm) { IsSelected = isSelected };
                            ShapeElementWrapperViewModels.Add(wrapperViewModel);
                        }
                    }
                }
                break;
                case NotifyCollectionChangedAction.Remove:
                {
                    if (e.OldItems != null)
                    {
                        foreach (var oldItem in e.OldItems.OfType<IShapeElementDataViewModel>())
                        {
                            // Wrappers are matched by reference to their element, and an element
                            // without a wrapper is skipped.
                            var itemToRemove = ShapeElementWrapperViewModels.FirstOrDefault(itm => itm.ShapeElementDataViewModel == oldItem);
                            if (itemToRemove != null)
                            {
                                ShapeElementWrapperViewModels.Remove(itemToRemove);

                                // restore selection by setting SelectedShapeElementDataViewModel, it's easier than handling mulitple selections
                                if (itemToRemove.ShapeElementDataViewModel.Equals(SelectedShapeElementDataViewModel))
                                {
                                    var viewModel = ShapeElementWrapperViewModels.FirstOrDefault();
                                    if (viewModel != null)
                                    {
                                        SelectedShapeElementDataViewModel = viewModel.ShapeElementDataViewModel;
                                    }
                                }
                            }
                        }
                    }
                }

                break;
            }
        }

        private void SelectedShapeElementViewModelsOnSelectedItemsChanged(Object sender, EventArgs<IEnumerable<IShapeElementDataViewModel>> eventArgs)
        {
            // Only the first globally selected element is used. An empty selection leaves the
            // table's selection unchanged.
            var selectedShapeElementViewModel = globalStatus.SelectionService.SelectedShapeElementViewModels.SelectedItems.FirstOrDefault();
            if (selectedShapeElementViewModel != null)
            {
                SetShapeElementSelection(selectedShapeElementViewModel);
            }
        }

        private void SelectedShapeLineViewModelsOnSelectedItemsChanged(Object sender, EventArgs<IEnumerable<ITableItemShapeLineViewModel>> eventArgs)
        {
            var selectedShapeLines = globalStatus.SelectionService.SelectedShapeLineViewModels.SelectedItems.ToList();
            // The element of the first selected shape line drives the table. The selection is set
            // only when that element differs from the current one, which avoids redundant updates.
            var shapeElement = selectedShapeLines.FirstOrDefault()?.ShapeElementDataViewModel;
            if ((shapeElement != null) && (shapeElement != SelectedShapeElementDataViewModel))
            {
                SetShapeElementSelection(selectedShapeLines.First().ShapeElementDataViewModel);
            }
        }

        private void SynchronizeSelectedShapeElementWithGlobalStatus()
        {
            // A single selected shape line takes precedence over the element selection. Example:
            // with two lines selected and element E selected, E is chosen. With nothing selected,
            // the Base element set by Init remains.
            var selectedShapeLines = globalStatus.SelectionService.SelectedShapeLineViewModels.SelectedItems.ToList();
            var selectedShapeElement = globalStatus.SelectionService.SelectedShapeElementViewModels.SelectedItems.FirstOrDefault();
            if (selectedShapeLines.Count == 1)
            {
                SetShapeElementSelection(selectedShapeLines.First().ShapeElementDataViewModel);
            }
            else if (selectedShapeElement != null)
            {
                SetShapeElementSelection(selectedShapeElement);
            }
        }

        #endregion
    }
}
