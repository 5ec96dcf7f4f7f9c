/*
 * Builds the context-menu items for the control-data area of a design view: racking rear values,
 * check-area Yc offsets, the color-offset button and color arrangements. Each public method stores
 * the design view model and pattern project data on the manager, creates or receives item view
 * models, and wires their Invoke actions to SetGlobalStatusAndStartDrawing, SetDefaultControlData
 * or application dialog services. Each method then hands its item list to
 * GlobalStatusAndVisionInterface, and most first register every item for cleanup. When a view
 * model exists for the menu's control-data kind, the method also begins setting the global status
 * and drawing for it. ConfigureCheckAreaYcOffsetMarkerLine and SetColorOffsetButtonOption reuse
 * the GlobalStatusAndVisionInterface already on the manager, so one of the methods that creates it
 * must run first.
 */
using Phx.Components.Data.PatternData.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject;
namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu;

using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using ApplicationService;
using Base;
using Business;
using Business.IDrawingAttribute;
using Components.Data.PatternData.KnittingElements;
using Components.Data.PatternData.State;
using Components.Infrastructure;
using Components.ViewModelFactory.Base;
using Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CheckAreaYcOffset;
using Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingAdditionalFrontValue;
using Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingAdditionalRearValue;
using Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.RackingRearValue;
using Data;
using Data.PatternProject;
using Extensions;
using UI.Dialogs.Common.AssignColorArrangements;

public partial class CdAreaContextMenuManager : ICleanup {
    /// <summary>
    /// Generic racking helper that returns four items: left selection, right selection, shift left
    /// and shift right. The left list holds repository items whose getValue is &lt;= 0 and the
    /// right list those &gt;= 0, so an item with value 0 appears on both sides. Both lists are
    /// factories, so each call enumerates repositoryItems again and creates fresh view models. T
    /// must be the runtime type of the repository items, because the Invoke and default actions
    /// cast to it.
    /// </summary>
    private List<ContextMenuItemBaseViewModel> ConfigureAsRacking<T>(
        IEnumerable<IControlDataRepositoryItem<IControlDataBaseRw>> repositoryItems,
        Func<IRepositoryBindingBase, int> getValue,
        ControlDataKind kind,
        ContextMenuRackingItemSelectionViewModel rackingL0Item, ContextMenuRackingItemSelectionViewModel rackingR0Item,
        DrawingAttributeCdOptionsViewModel closerRackingItemShiftLeft,
        DrawingAttributeCdOptionsViewModel closerRackingItemShiftRight)
        where T : IControlDataRepositoryItem<IControlDataBaseRw> {
        // Left items
        Func<IEnumerable<ContextMenuRackingItemViewModel>> leftRackingItems
            = () => repositoryItems.Where(d => getValue((IRepositoryBindingBase) d) <= 0).Select(d => new ContextMenuRackingItemViewModel(kind, d, null));

        // Right items
        Func<IEnumerable<ContextMenuRackingItemViewModel>> rightRackingItems
            = () => repositoryItems.Where(d => getValue((IRepositoryBindingBase) d) >= 0).Select(d => new ContextMenuRackingItemViewModel(kind, d, null));

        // Preselects the left item whose value is 0. FirstOrDefault leaves the selection null when
        // no such item exists.
        rackingL0Item.SelectedRackingItem = leftRackingItems().FirstOrDefault(d => getValue(d.Repository) == 0);

        // The actions read rackingL0Item.SelectedRackingItem when they run, not when they are
        // built, so a selection made later in the menu is the one drawn or reset.
        var leftItem =
            ContextMenuRackingItemSelectionViewModel.Create(
                "Left", "Only OPut values <= 0",
                leftRackingItems,
                () => SetGlobalStatusAndStartDrawing(kind, ((T) rackingL0Item.SelectedRackingItem.Repository).ControlData),
                () => SetDefaultControlData(((T) rackingL0Item.SelectedRackingItem.Repository).ControlData));

        // Among right-side items with values from -6 to 6, picks the one whose value is 0, or null
        // when none exists.
        rackingR0Item.SelectedRackingItem = rightRackingItems()
            .Where(x => getValue(x.Repository) <= 6 && getValue(x.Repository) >= -6)
            .FirstOrDefault(d => getValue(d.Repository) == 0);

        var rightItem =
            ContextMenuRackingItemSelectionViewModel.Create(
                "Right", "Only OPut values >= 0",
                rightRackingItems,
                () => SetGlobalStatusAndStartDrawing(kind, ((T) rackingR0Item.SelectedRackingItem.Repository).ControlData),
                () => SetDefaultControlData(((T) rackingR0Item.SelectedRackingItem.Repository).ControlData));

        // Shift options draw with their own DrawingAttribute rather than with a selected
        // repository item.
        closerRackingItemShiftRight.Invoke = () => SetGlobalStatusAndStartDrawing(kind, closerRackingItemShiftRight.DrawingAttribute);

        closerRackingItemShiftLeft.Invoke = () => SetGlobalStatusAndStartDrawing(kind, closerRackingItemShiftLeft.DrawingAttribute);

        return new List<ContextMenuItemBaseViewModel>(4) {
            leftItem,
            rightItem,
            closerRackingItemShiftLeft,
            closerRackingItemShiftRight,
        };
    }

    /// <summary>
    /// Builds the rear racking menu from CdRackingRearValueRw. It adds an IsRelativ toggle and max
    /// options, registers the items, starts drawing for CdRackingRearValue, and highlights matching
    /// rear, additional front and additional rear values.
    /// </summary>
    public void ConfigureAsRackingRear(
        DesignViewViewModel designViewViewModel,
        VisionInterfaceData visionInterfaceData,
        ContextMenuRackingItemSelectionViewModel rackingL0Item, ContextMenuRackingItemSelectionViewModel rackingR0Item,
        DrawingAttributeCdOptionsViewModel closerRackingItemShiftLeft,
        DrawingAttributeCdOptionsViewModel closerRackingItemShiftRight,
        DrawingAttributeCdOptionsViewModel closerRackingItemLeftMax,
        DrawingAttributeCdOptionsViewModel closerRackingItemRightMax) {
        // Store viewmodel for later usage.
        PatternProjectDataViewModel = designViewViewModel.PatternProjectDataViewModel;
        DesignViewViewModel = designViewViewModel;

        var kind = ControlDataKind.CdRackingRearValue;

        // Save corresponding Drawing- and VisionInterface-Data for later usage.
        PatternProjectData             = visionInterfaceData.PatternProjectData;
        // Creates a new GlobalStatusAndVisionInterface here, so later calls on this manager use
        // this instance.
        GlobalStatusAndVisionInterface = new GlobalStatusAndVisionInterface(visionInterfaceData);

        // One view model per rear racking value, materialised once with ToList. The left and right
        // factories filter these same instances, and the same instances are appended to menuItems
        // further down.
        var fromL36ToR36_contextMenuRackingItemViewModels
            = (from d in PatternProjectDataViewModel.PatternCollectionViewModel.CdRackingRearValueRw
               select new ContextMenuRackingItemViewModel(ControlDataKind.CdRackingRearValue, d, null)).ToList();

        // Left items
        var leftItem =
            ContextMenuRackingItemSelectionViewModel.Create(
                "Left", "Only OPut values <= 0",
                () => fromL36ToR36_contextMenuRackingItemViewModels.Where(d => ((IControlDataItemRackingRearValueViewModel) d.Repository).Value <= 0),
                () => SetGlobalStatusAndStartDrawing(kind, ((IControlDataRepositoryItem<IControlDataRackingRearValueRw>) rackingL0Item.SelectedRackingItem.Repository).ControlData),
                () => SetDefaultControlData(((IControlDataRepositoryItem<IControlDataRackingRearValueRw>) rackingL0Item.SelectedRackingItem.Repository).ControlData));

        // Right items
        var rightItem =
            ContextMenuRackingItemSelectionViewModel.Create(
                "Right", "Only OPut values >= 0",
                () => fromL36ToR36_contextMenuRackingItemViewModels.Where(d => ((IControlDataItemRackingRearValueViewModel) d.Repository).Value >= 0),
                () => SetGlobalStatusAndStartDrawing(kind, ((IControlDataRepositoryItem<IControlDataRackingRearValueRw>) rackingR0Item.SelectedRackingItem.Repository).ControlData),
                () => SetDefaultControlData(((IControlDataRepositoryItem<IControlDataRackingRearValueRw>) rackingR0Item.SelectedRackingItem.Repository).ControlData));

        var optionShiftRight = closerRackingItemShiftRight;

        var optionShiftLeft = closerRackingItemShiftLeft;

        closerRackingItemShiftLeft.Invoke = () => SetGlobalStatusAndStartDrawing(kind, closerRackingItemShiftLeft.DrawingAttribute);

        closerRackingItemShiftRight.Invoke = () => SetGlobalStatusAndStartDrawing(kind, closerRackingItemShiftRight.DrawingAttribute);

        var optionVmIsRelativ = ContextMenuSimpleOptionViewModel.Create("IsRelativ");

        // The capacity of 7 is only an initial size. The list grows as the max options and every
        // racking value item are added.
        var menuItems = new List<ContextMenuItemBaseViewModel>(7) {
            leftItem,
            rightItem,
            optionShiftLeft,
            optionShiftRight,
            optionVmIsRelativ,
        };

        // The toggle runs later, so menuItems by then also holds the max options and racking
        // values added below. Every selection item gets DoWorkRelative equal to the toggle state.
        optionVmIsRelativ.Invoke = () => {
            menuItems.OfType<ContextMenuRackingItemSelectionViewModel>().ForEach(d => d.DoWorkRelative = optionVmIsRelativ.IsSelected);

            menuItems.OfType<DrawingAttributeCdOptionsViewModel>().ForEach(d => {
                // Only options with an incrementing change and rear racking control data are
                // touched. Each gets RackingRelation.Is when the toggle is selected and Is3A when
                // it is not.
                if (d.DrawingAttribute is IDrawingAttributeCdOptions option) {
                    if (option.ChangeValueByIncrementing.HasValue) {
                        if (option.ControlData is IControlDataRackingRearValueRw value) {
                            value.SetRackingRelationInstruction(optionVmIsRelativ.IsSelected ? RackingRelation.Is : RackingRelation.Is3A);
                        }
                    }
                }
            });
        };

        closerRackingItemLeftMax.Invoke = () => SetGlobalStatusAndStartDrawing(kind, closerRackingItemLeftMax.DrawingAttribute);

        closerRackingItemRightMax.Invoke = () => SetGlobalStatusAndStartDrawing(kind, closerRackingItemRightMax.DrawingAttribute);

        menuItems.Add(closerRackingItemLeftMax);
        menuItems.Add(closerRackingItemRightMax);

        // Appends the per-value racking view models after the fixed options, so the list order is
        // left, right, shift left, shift right, IsRelativ, left max, right max, then each value.
        fromL36ToR36_contextMenuRackingItemViewModels.ForEach(d => menuItems.Add(d));

        foreach (var item in menuItems) {
            RegisterCleanup(item);
        }

        // Registers the items, then starts drawing only if a view model exists for
        // CdRackingRearValue. Otherwise the menu is registered but no global status is set.
        GlobalStatusAndVisionInterface.RegisterAllCdContextMenuItem(menuItems);
        {
            if (GlobalStatusAndVisionInterface.TryGetVmForIcdKind(kind, out var icdViewModelBase)) {
                GlobalStatusAndVisionInterface.BeginSetGlobalStatusForCd((IControlDataRepositoryItem<IControlDataBaseRw>) icdViewModelBase);
                GlobalStatusAndVisionInterface.BeginStartDrawingForCd();
            }
        }

        {
            // Takes the control data of the global status, or of the current row when there is
            // none, and highlights the rear racking values equal to its Value with HighlightAn2A.
            // When that data is null, the filter matches nothing and Highlight receives an empty
            // sequence.
            var controlDataBaseOfGlobalStatusOrCurrentRowData = GlobalStatusAndVisionInterface.ControlDataBaseOfGlobalStatusOrCurrentRowData<IControlDataBaseRw>();
            var cms                                           = new HighlightSetterForDrawingShape(DrawingAttribute.HighlightAn2A);
            var buc = PatternProjectDataViewModel.PatternCollectionViewModel.CdRackingRearValueRw.Where(x => (controlDataBaseOfGlobalStatusOrCurrentRowData is { }) && (((IControlDataRackingRearValue) controlDataBaseOfGlobalStatusOrCurrentRowData).Value == x.Value));
            cms.Highlight(buc);
        }

        {
            // Same match as above against additional front values, using HighlightNt2. Here the
            // control data is read through IControlDataRackingAdditionalFrontValue.
            var controlDataBaseOfGlobalStatusOrCurrentRowData = GlobalStatusAndVisionInterface.ControlDataBaseOfGlobalStatusOrCurrentRowData<IControlDataBaseRw>();
            var cms                                           = new HighlightSetterForDrawingShape(DrawingAttribute.HighlightNt2);
            var buc                                           = PatternProjectDataViewModel.PatternCollectionViewModel.CdRackingAdditionalFrontValueRw.Where(x => (controlDataBaseOfGlobalStatusOrCurrentRowData is { }) && (((IControlDataRackingAdditionalFrontValue) controlDataBaseOfGlobalStatusOrCurrentRowData).Value == x.Value));
            cms.Highlight(buc);
        }

        {
            // Same match against additional rear values, using HighlightNt1 and
            // IControlDataRackingAdditionalRearValue.
            var controlDataBaseOfGlobalStatusOrCurrentRowData = GlobalStatusAndVisionInterface.ControlDataBaseOfGlobalStatusOrCurrentRowData<IControlDataBaseRw>();
            var cms                                           = new HighlightSetterForDrawingShape(DrawingAttribute.HighlightNt1);
            var buc                                           = PatternProjectDataViewModel.PatternCollectionViewModel.CdRackingAdditionalRearValueRw.Where(x => (controlDataBaseOfGlobalStatusOrCurrentRowData is { }) && (((IControlDataRackingAdditionalRearValue) controlDataBaseOfGlobalStatusOrCurrentRowData).Value == x.Value));
            cms.Highlight(buc);
        }
    }

    /// <summary>
    /// Builds the check-area Yc offset menu: the level option followed by one item per
    /// CheckAreaYcOffset entry, after copying offsets from the global control data into those
    /// entries.
    /// </summary>
    public void ConfigureCheckAreaYcOffsetMarkerLine(DesignViewViewModel designViewViewModel, DrawingAttributeCdOptionsViewModel level) {
        // Store viewmodel for later usage.
        PatternProjectDataViewModel = designViewViewModel.PatternProjectDataViewModel;
        DesignViewViewModel = designViewViewModel;

        // Save corresponding Drawing- and VisionInterface-Data for later usage.
        var visionInterfaceData = LifetimeToken.VisionInterfaceData;
        PatternProjectData = visionInterfaceData.PatternProjectData;

        var kind = ControlDataKind.CdCheckAreaYcOffsetFrame;

        // Uses the global control data for this kind, or a newly created playable one when none
        // exists.
        var controlDataCheckAreaYcOffset = (IControlDataCheckAreaYcOffset) GlobalStatusAndVisionInterface.GlobalControlDataBaseForKindOrCreatePlayable(kind);

        // For each entry, copies OffsetNeedles from the first global value with the same
        // CheckAreaYcOffsetKind, or 0 when no value has that kind. For example, if the values hold
        // only kind A with 3, entry A gets 3 and every other entry gets 0.
        PatternProjectDataViewModel.PatternCollectionViewModel.CheckAreaYcOffset.ForEach(_ => _.OffsetNeedles = controlDataCheckAreaYcOffset.Values.Any(_2 => _2.CheckAreaYcOffsetKind == _.CheckAreaYcOffsetKind)
            ? controlDataCheckAreaYcOffset.Values.First(_3 => _3.CheckAreaYcOffsetKind == _.CheckAreaYcOffsetKind).OffsetNeedles
            : (byte) 0);

        // The query is lazy, so the ContextMenuCheckAreaYcOffsetViewModel instances are created
        // when the loop below enumerates it, after the offsets above are set.
        var candidates
            = from d in PatternProjectDataViewModel.PatternCollectionViewModel.CheckAreaYcOffset
              select new ContextMenuCheckAreaYcOffsetViewModel(kind, d);

        var items = new List<ContextMenuItemBaseViewModel>(7) {
            level
        };

        foreach (var item in candidates) {
            items.Add(item);
        }

        foreach (var item in items) {
            RegisterCleanup(item);
        }

        GlobalStatusAndVisionInterface.RegisterAllCdContextMenuItem(items);
        {
            if (GlobalStatusAndVisionInterface.TryGetVmForIcdKind(kind, out var icdViewModelBase)) {
                GlobalStatusAndVisionInterface.BeginSetGlobalStatusForCd((IControlDataRepositoryItem<IControlDataBaseRw>) icdViewModelBase);
                GlobalStatusAndVisionInterface.BeginStartDrawingForCd();
            }
        }
    }

    /// <summary>
    /// Sets up the single color-offset button. When pressed, it refreshes the sub colors of the
    /// arrangement found under CaKeyNoData and then opens that arrangement's view.
    /// </summary>
    public void SetColorOffsetButtonOption(DesignViewViewModel designViewViewModel, DrawingAttributeCdOptionsViewModel colorOffsetButton) {
        // Store viewmodel for later usage.
        PatternProjectDataViewModel = designViewViewModel.PatternProjectDataViewModel;
        DesignViewViewModel = designViewViewModel;

        // Save corresponding Drawing- and VisionInterface-Data for later usage.
        var visionInterfaceData = LifetimeToken.VisionInterfaceData;
        PatternProjectData = visionInterfaceData.PatternProjectData;
        var caKey = ColorArrangementKnittingElementData.CaKeyNoData;

        var patternProjectData = visionInterfaceData.PatternProjectData;
        // Looks up the knitting element container for the key and takes its first
        // IColorArrangementData. The result is null when the container is missing or holds no such
        // data.
        var colorArrangementKnittingElementData = caKey.FindContainer(patternProjectData)?.KnittingElementData.OfType<IColorArrangementData>().FirstOrDefault();
        var kind = ControlDataKind.CdOffsetYc;

        var items = new List<ContextMenuItemBaseViewModel>() {
            colorOffsetButton
        };

        foreach (var item in items) {
            RegisterCleanup(item);
        }

        // Registration and the drawing start happen before Invoke is assigned. The button
        // therefore only gets its action at the end of this method.
        GlobalStatusAndVisionInterface.RegisterAllCdContextMenuItem(items);
        {
            if (GlobalStatusAndVisionInterface.TryGetVmForIcdKind(kind, out var icdViewModelBase)) {
                GlobalStatusAndVisionInterface.BeginSetGlobalStatusForCd((IControlDataRepositoryItem<IControlDataBaseRw>) icdViewModelBase);
                GlobalStatusAndVisionInterface.BeginStartDrawingForCd();
            }
        }
        // The refresh runs inside a ResetColorAssignments transaction. The using block disposes
        // the transaction before the color arrangement view is opened.
        colorOffsetButton.Invoke = () => {
            using (var act = new TransactionUnit(TransactionId.ResetColorAssignments, true)) {
                var instance = DependencyInjectionFactory.GetInstance<IUpdateColorArrangements>();

                instance.RefreshCaSubColors(designViewViewModel.DesignStateData, colorArrangementKnittingElementData);
            }

            DependencyInjectionFactory.GetInstance<IApplicationService>().ColorArrangementService.OpenViewForColorArrangementElement(patternProjectData, caKey, null, null, -1);
        };
    }

    /// <summary>
    /// Sets only DesignViewViewModel and adds a single Assign ColorArrangements item. No drawing is
    /// started for any control-data kind.
    /// </summary>
    public void ConfigureAsColorArrangement(DesignViewViewModel designViewViewModel) {
        DesignViewViewModel = designViewViewModel;

        var assignColorArrangementsItem = ContextMenuSimpleOptionViewModel.Create("Assign ColorArrangements");
        assignColorArrangementsItem.Invoke = () => {
            var dialog = DependencyInjectionFactory.GetInstance<IAssignColorArrangementsDialog>();
            // The dialog is initialised from DrawingViewViewModelBase.PatternProjectDataViewModel,
            // not from the manager's own PatternProjectDataViewModel.
            dialog.Init(DrawingViewViewModelBase.PatternProjectDataViewModel);
            // DoModal blocks until the dialog closes, so Cleanup runs only after the user has
            // finished with it.
            dialog.DoModal(Application.Current.MainWindow, true);
            dialog.Cleanup();
        };

        var items = new List<ContextMenuItemBaseViewModel>(7) {
            assignColorArrangementsItem
        };

        foreach (var item in items) {
            RegisterCleanup(item);
        }

        // The null-conditional call skips registration when no GlobalStatusAndVisionInterface has
        // been created on this manager yet.
        GlobalStatusAndVisionInterface?.RegisterAllCdContextMenuItem(items);
    }

    /// <summary>
    /// Builds the sub-color menu with one item that opens the properties view of the given color
    /// arrangement element. It then starts drawing for CdOffsetYc when a view model exists for that
    /// kind.
    /// </summary>
    public void ConfigureAsSubColor(DesignViewViewModel designViewViewModel, IColorArrangementData colorArrangementKnittingElementData, VisionInterfaceData visionInterfaceData) {
        // Store viewmodel for later usage.
        PatternProjectDataViewModel = designViewViewModel.PatternProjectDataViewModel;
        DesignViewViewModel = designViewViewModel;

        // Save corresponding Drawing- and VisionInterface-Data for later usage.
        if (visionInterfaceData != null) {
            PatternProjectData = visionInterfaceData.PatternProjectData;
        }

        // Captures the project data and key in locals when the menu is built. The item's action
        // therefore opens the view for these values even if the manager's fields change later.
        var patternProjectData = PatternProjectData;
        var caKey              = colorArrangementKnittingElementData.Key;


        var kind = ControlDataKind.CdOffsetYc;
        // Replaces the manager's GlobalStatusAndVisionInterface with one built from the argument,
        // so later calls use this instance.
        GlobalStatusAndVisionInterface = new GlobalStatusAndVisionInterface(visionInterfaceData);

        var item1 = ContextMenuSimpleOptionViewModel.Create("Open ColorArrangeElement Properties");
        item1.Invoke = () => {
            // Closes the element's properties dialog before opening its color arrangement view.
            DependencyInjectionFactory.GetInstance<IApplicationService>().DialogContainerService.ColorArrangementPropertiesDialogService.CloseDialog(colorArrangementKnittingElementData);
            DependencyInjectionFactory.GetInstance<IApplicationService>().ColorArrangementService.OpenViewForColorArrangementElement(patternProjectData, caKey, null, null, -1);
        };

        var items = new List<ContextMenuItemBaseViewModel>(7) {
            item1
        };
        GlobalStatusAndVisionInterface.RegisterAllCdContextMenuItem(items);
        {
            if (GlobalStatusAndVisionInterface.TryGetVmForIcdKind(kind, out var icdViewModelBase)) {
                GlobalStatusAndVisionInterface.BeginSetGlobalStatusForCd((IControlDataRepositoryItem<IControlDataBaseRw>) icdViewModelBase);
                GlobalStatusAndVisionInterface.BeginStartDrawingForCd();
            }
        }
    }
}
