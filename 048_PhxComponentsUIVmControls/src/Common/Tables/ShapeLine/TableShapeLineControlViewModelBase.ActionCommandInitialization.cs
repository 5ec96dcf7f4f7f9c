/*
 * Builds and wires the context-menu and ribbon commands for a table of shape lines, and implements
 * the handlers for copy, colour change, factor fix/unfix, grouping, combining, decomposing and
 * hiding sub lines. InitCommands sets each command declared here with its label key, hotkey or
 * image key and its can-execute predicate, so these properties stay null until it has run. Most
 * predicates and handlers read the selection from the IsSelectedInternal flag of the wrappers in
 * ShapeLineItems, and some also read the IList passed as the command parameter. Structural changes
 * run inside a TransactionUnit, start a business calculation through the first table item, and
 * then call UpdateColumnsVisibility after the transaction closes.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Contracts.Syncfusion;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Utilities;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Shape;
using Phx.Components.UI.Dialogs.Common.ColorSelection;
using Phx.Components.UI.VmControls.Sizes;
using Phx.Components.Business;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;

namespace Phx.Components.UI.VmControls.Common.Tables.ShapeLine
{
    /// <summary>
    /// Base class of masteritemline, shapeline-, auxiliaryline control contexts
    /// </summary>
    public abstract partial class TableShapeLineControlViewModelBase
    {
        /// <summary>
        /// Gets the copy paste format string.
        /// </summary>
        /// <value>The copy paste format string.</value>
        public static string CopyPasteFormatString
        {
            // Copy stores its XML bytes under this format name, so code that reads this data from
            // the clipboard must ask for the same string.
            get
            {
                return "ActiproV2ListEditCopyPasteFormatString";
            }
        }

        /// <summary>
        /// Gets if is a Gks line shape view model
        /// </summary>
        public bool IsGks
        {
            get
            {
                // True when the concrete instance also implements ITableMasterItemLineViewModel;
                // this switches the Gks branches in the factor, group and combine checks.
                return this is ITableMasterItemLineViewModel;
            }
        }

        /// <summary>
        /// Gets a value indicating whether [only one line selected].
        /// </summary>
        /// <value><c>true</c> if [only one line selected]; otherwise, <c>false</c>.</value>
        private bool IsOnlyOneLineSelected
        {
            get
            {
                // Counts the selected wrappers over the whole collection on each call, so zero
                // selected lines or two or more selected lines both give false.
                return ShapeLineItems.Count(itm => itm.IsSelectedInternal) == 1;
            }
        }

        /// <summary>
        /// Gets the open shape line curve parameter popup command.
        /// </summary>
        /// <value>The open shape line curve parameter popup command.</value>
        public ActionRibbonCommand<ITableItemShapeLineViewModel> OpenShapeLineCurveParameterPopupCommand
        {
            // The command parameter is a single line view model, and
            // OnOpenShapeLineCurveParameterPopupCanExecuteHandler decides when the command is
            // enabled.
            get;
            private set;
        }

        #region Command Definitions
        /// <summary>
        /// Gets the PasteItemTableCommand property for command PasteItemTable.
        /// </summary>
        public ActionRibbonCommand PasteItemTableCommand { get; private set; }

        /// <summary>
        /// Gets the RemoveShapeLinesCommand property for command RemoveShapeLines.
        /// </summary>
        public ActionRibbonCommand<IList> RemoveShapeLinesCommand { get; private set; }

        /// <summary>
        /// Gets the ShowAllSubItemsCommand property for command ShowAllSubItems.
        /// </summary>
        public ActionRibbonCommand ShowAllSubItemsCommand { get; private set; }

        /// <summary>
        /// Gets the UnGroupLinesCommand property for command UnGroupLines.
        /// </summary>
        public ActionRibbonCommand<IList> UnGroupLinesCommand { get; private set; }

        /// <summary>
        /// Gets the OpenKnittingElementCommand property for command OpenKnittingElement.
        /// </summary>
        public ActionRibbonCommand OpenKnittingElementCommand { get; private set; }

        /// <summary>
        /// Gets the ShowLinePropertiesCommand property for command.
        /// </summary>
        public ActionRibbonCommand ShowLinePropertiesCommand { get; private set; }

        #endregion

        /// <summary>
        /// Initializes the commands.
        /// </summary>
        private void InitCommands()
        {
            // Copy and add-sub-line share IsOnlyOneLineSelectedCanExecute, so both are enabled
            // only while exactly one line is selected.
            CopyItemTableCommand = new ActionRibbonCommand(OnCopyItemTableExecute, IsOnlyOneLineSelectedCanExecute) { LabelTranslationKey = "CopyTableControlContextMenu" };
            PasteItemTableCommand = new ActionRibbonCommand(OnPasteItemTableExecuted, OnPasteItemTableCanExecute) { LabelTranslationKey = "PasteTableControlContextMenu" };
            // Each hotkey is looked up by its action id within a configuration type; the insert
            // and add commands use IHotkeyConfigurationTableShapeLine, while delete further down
            // uses IHotkeyConfigurationTableControlBase.
            InsertShapeLineBeforeCommand = new ActionRibbonCommand(OnInsertItemBeforeCommandExecute, OnInsertItemBeforeCommandCanExecute) { LabelTranslationKey = "ShapeLineTable_ContextMenu_AddLineBefore", HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.AutoSizeTableShapeLineAddShapeLineBefore, typeof(IHotkeyConfigurationTableShapeLine)) };
            InsertShapeLineAfterCommand = new ActionRibbonCommand(OnInsertItemAfterCommandExecute, OnInsertItemAfterCommandCanExecute) { LabelTranslationKey = "ShapeLineTable_ContextMenu_AddLineAfter", HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.AutoSizeTableShapeLineAddShapeLineAfter, typeof(IHotkeyConfigurationTableShapeLine)) };
            AddSubItemTableCommand = new ActionRibbonCommand(OnAddSubItemTableCommandExecute, IsOnlyOneLineSelectedCanExecute) { LabelTranslationKey = "AddSubRowToMainRowAfter_LineTableContextMenu", HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.AutoSizeTableShapeLineAddSubShapeLine, typeof(IHotkeyConfigurationTableShapeLine)) };
            // The LineLocation command parameter is forwarded to InsertMainShapeLine; no
            // can-execute predicate is passed here.
            AddMainItemTableCommand = new ActionRibbonCommand<LineLocation>(OnAddMainItemTableCommandExecute)
                {
                    LabelTranslationKey = "AddMainRowTableControlContextMenu", 
                    HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.AutoSizeTableShapeLineAddShapeLine, typeof(IHotkeyConfigurationTableShapeLine))
                };
            RemoveShapeLinesCommand = new ActionRibbonCommand<IList>(OnRemoveShapeLinesCommandExecute, OnRemoveShapeLinesCommandCanExecute)
                {
                    LabelTranslationKey = "RemoveTableControlContextMenu",
                    HotKey = HotkeyConfiguration.GetHotKeyForCommand(HotkeyActions.AutoSizeTableDelete, typeof(IHotkeyConfigurationTableControlBase))
                };
            GroupLinesCommand = new ActionRibbonCommand<IList>(OnGroupLinesCommandExecute, OnGroupLinesCommandCanExecute) { LabelTranslationKey = "GroupLines_LineTableContextMenu" };
            CombineLinesCommand = new ActionRibbonCommand<IList>(OnCombineLinesCommandExecute, OnCombineLinesCommandCanExecute) { LabelTranslationKey = "CombineLines_LineTableContextMenu" };
            UnGroupLinesCommand = new ActionRibbonCommand<IList>(OnUnGroupLinesCommandExecute, OnUnGroupLinesCommandCanExecute) { LabelTranslationKey = "UngroupLines_LineTableContextMenu" };
            FactorFixedCommand = new ActionRibbonCommand(OnFactorFixedCommandExecute, OnFactorFixedCommandCanExecute) { LabelTranslationKey = "ShapeLineTable_ContextMenuCell_FactorFix" };
            FactorUnfixedCommand = new ActionRibbonCommand(OnFactorUnfixedCommandExecute, OnFactorUnfixedCommandCanExecute) { LabelTranslationKey = "ShapeLineTable_ContextMenuCell_FactorUnfix" };
            // The show-all and hide-all commands get only image and screen-tip keys, with no label
            // key.
            ShowAllSubItemsCommand = new ActionRibbonCommand(OnShowAllSubItemsCommandExecute)
                                         {
                                             ImageSourceSmallKey = "TableAllFilter16",
                                             ScreenTipDescriptionTranslationKey = "Tables_RibbonButton_ShowSublinesToolTip"
                                         };
            HideAllSubItemsCommand = new ActionRibbonCommand(OnHideAllSubItemsCommandExecute)
                                         {
                                             ImageSourceSmallKey = "TableAllwithoutSubFilter16",
                                             ScreenTipDescriptionTranslationKey = "Tables_RibbonButton_HideSublinesToolTip"
                                         };

            OpenShapeLineCurveParameterPopupCommand = new ActionRibbonCommand<ITableItemShapeLineViewModel>(OnOpenShapeLineCurveParameterPopupCommandExecute, OnOpenShapeLineCurveParameterPopupCanExecuteHandler) { LabelTranslationKey = "OpenShapeLineCurveDialog" };
            // A plain ActionCommand rather than a ribbon command; its parameter is the object
            // whose Color is edited.
            ChangeColorCommand = new ActionCommand<IChangeableColor>(OnChangeColorCommandExecute);

            OpenKnittingElementCommand = new ActionRibbonCommand(OnOpenKnittingElementCommandExecute, OnOpenKnittingElementCommandCanExecute) { LabelTranslationKey = "ComponentControls_RibbonButton_KeNavigationBarContextMenuOpen" };

            ShowLinePropertiesCommand = new ActionRibbonCommand(OnShowShapeLinePropertiesCommandExecute)
            {
                LabelTranslationKey = "ShowShapeLineProperties",
                ScreenTipDescriptionTranslationKey = "ShowShapeLinePropertiesTooltip",
                ScreenTipHeaderTranslationKey = "ShowShapeLinePropertiesTooltipHeader",
                ImageSourceSmallKey = "ShapeLineProperties16",
                ImageSourceLargeKey = "ShapeLineProperties32",
            };
        }

        public ActionCommand<IChangeableColor> ChangeColorCommand { get; private set; }

        private static void OnChangeColorCommandExecute(IChangeableColor changeableColor)
        {
            // The dialog is resolved from the container, preset with the current colour and shown
            // modally over the application's main window.
            var dialog = DependencyInjectionFactory.GetInstance<IColorSelectionDialog>();
            dialog.SelectedColor = changeableColor.Color;
            dialog.DoModal(Application.Current.MainWindow);

            // The new colour is written back only on an Ok exit; any other exit state leaves the
            // object unchanged.
            if (dialog.ExitState != DialogExitState.Ok)
                return;

            changeableColor.Color = dialog.SelectedColor;
        }

        private bool IsOnlyOneLineSelectedCanExecute(object obj)
        {
            // The command parameter is ignored; the result depends only on the selection flags in
            // ShapeLineItems.
            return IsOnlyOneLineSelected;
        }

        private void OnAddMainItemTableCommandExecute(LineLocation value)
        {
            // No reference line is passed, so placement depends only on the chosen LineLocation as
            // InsertMainShapeLine handles it.
            InsertMainShapeLine(insertRelatedToSelectedLine: null, lineLocation: value);
        }

        private void OnAddSubItemTableCommandExecute()
        {
            InsertSubShapeLine(true);
        }

        private void OnCopyItemTableExecute()
        {
            // get selected items.
            var selectedLines = ShapeLineItems.Where(itm => itm.IsSelectedInternal).ToList();

            // no selected items, nothing to copy
            if (!selectedLines.Any())
                return;

            // serialize selected grouped lines
            using (var s = new System.IO.MemoryStream())
            {
                // The latest storage schema is loaded before any item is saved, so every line in
                // one copy is written with the same schema.
                var doc = new System.Xml.Linq.XDocument();
                var schema = DependencyInjectionFactory.GetInstance<IStorageSchema>();
                schema.LoadLatestSchema();

                // create main element
                var xMainElement = new System.Xml.Linq.XElement("TableItems");
                doc.Add(xMainElement);

                // Sorting with CompareItems makes the XML order follow that comparison rather than
                // the order in which lines were selected.
                selectedLines.Sort(CompareItems);
                foreach (var tableLine in selectedLines)
                {
                    // Each line's DataItem is saved into a new TableDataBaseItemVM element and
                    // appended under the TableItems root; for example, three selected lines give a
                    // root with three TableDataBaseItemVM children.
                    xMainElement.Add(tableLine.ItemViewModel.DataItem.Save(schema, new System.Xml.Linq.YElement("TableDataBaseItemVM")).ToXElement());
                }

                doc.Save(s);

                // ToArray copies only the bytes written to the stream.
                var xmlBytes = s.ToArray();

                // clear clipboard
                Clipboard.Clear();

                // try to set data to clipboard        
                try
                {
                    // The bytes are stored as a raw array under the custom format name; the Clear
                    // call above removes whatever the clipboard held before.
                    Clipboard.SetData(CopyPasteFormatString, xmlBytes);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Called when [decompose group command execute].
        /// </summary>
        /// <param name="list">The list.</param>
        private void OnDecomposeGroupCommandExecute(IList list)
        {
            // Only wrapper entries in the list are used, and any other objects are ignored; each
            // wrapper is unwrapped to its item view model for the business layer.
            var viewModels = list.OfType<TableItemShapeLineWrapperViewModel>().Select(itm => itm.ItemViewModel).ToList();
            var service = ApplicationService.ShapeService.ShapingBase;
            
            // When the business layer reports that decomposing is not possible, the method returns
            // before any transaction is opened.
            if (!service.ShapeLineBusiness.CheckIfDecomposingOfGroupsIsPossible(viewModels))
                return;

            // Decomposition and recalculation share one transaction unit, using the same
            // GroupShapeLines id as grouping and combining.
            using (new TransactionUnit(TransactionId.GroupShapeLines))
            {
                service.ShapeLineBusiness.DecomposeGroups(viewModels);
                // The recalculation is started through the first table item; First throws
                // InvalidOperationException if ShapeLineItems is empty.
                ShapeLineItems.First().StartBusinessCalculation(default(TableItemShapeLineViewModelProperties) /* other version: TableItemShapeLineViewModelProperties.None */);
            }

            // Column visibility is updated after the transaction unit has been disposed, not
            // inside it.
            UpdateColumnsVisibility();
        }

        private bool OnFactorFixedCommandCanExecute(object obj)
        {
            return CanExecuteFactorCommand(obj, true);
        }

        private bool CanExecuteFactorCommand(object obj, bool fix)
        {
            // The parameter must be an enumerable of grid cells; any other object, or null,
            // disables both factor commands.
            var list = obj as IEnumerable<DataGridCellInfo>;
            if (list == null)
                return false;
            // The cells are materialised once because they are enumerated several times below.
            var cells = list.ToList();

            // A single cell outside a factor column disables the command; an empty cell list
            // passes this check.
            if (cells.Any(cell => !IsFactorColumn(cell.Column)))
                return false;
            
            // Cells whose row item is not a line wrapper are dropped, so the checks below see only
            // table lines.
            var items = cells.Where(itm => itm.Item is TableItemShapeLineWrapperViewModel).Select(itm => (TableItemShapeLineWrapperViewModel)itm.Item).ToList();

            if (fix)
            {
                // Fixing applies only to sub lines, so any main line in the selection disables the
                // fix command.
                if (items.Any(itm => itm.IsMainItem))
                    return false;

                // Main lines were already rejected above, so this condition is true only when no
                // cell belongs to a wrapper (All on an empty list is true); a selection without
                // table lines is refused.
                if (items.All(itm => (itm.ItemViewModel.IsSteppingFactorFixedForSubLine || !itm.IsEnabled) && itm.IsMainItem))
                    return false;

                if (IsGks)
                {
                    // In Gks mode with curve bind-off allowed, the line directly after the main
                    // line cannot be fixed; for example, with a main SortIndex of 4, selecting a
                    // line whose SortIndex is 5 disables the command.
                    if (GksModeMainShapeLineDataSource.CurveParameterForMainLineViewModel.IsCurveBindOffAllowed && items.Any(itm => itm.ItemViewModel.SortIndex == GksModeMainShapeLineDataSource.SortIndex + 1))
                        return false;
                }
            }
            else
            {
                // Unfix is enabled when at least one selected sub line has its stepping factor
                // fixed; an empty item list gives false.
                return items.Any(itm => itm.ItemViewModel.IsSteppingFactorFixedForSubLine && !itm.IsMainItem);
            }

            return true;
        }

        private void OnFactorFixedCommandExecute()
        {
            // The command parameter is not used; SetFactorFixedInSelectedCells works from the
            // current cell selection.
            SetFactorFixedInSelectedCells(true);
        }

        private bool OnFactorUnfixedCommandCanExecute(object obj)
        {
            return CanExecuteFactorCommand(obj, false);
        }

        private void OnFactorUnfixedCommandExecute()
        {
            SetFactorFixedInSelectedCells(false);
        }

        private bool OnGroupLinesCommandCanExecute(IList list)
        {
            // The selection count comes from the ShapeLineItems flags, while the sub-line test
            // below inspects the command's list parameter.
            var selectedItems = ShapeLineItems.Where(itm => itm.IsSelectedInternal).ToList();

            if (IsGks)
            {
                if (true /* other version: GksModeMainShapeLineDataSource?.ShapeCurveTypeForMainLine != ShapeCurveType.GksCurve (no such curve type here) */)
                    return false;

                if (selectedItems.Count >= 2)
                    return !selectedItems.Any(item => item.ItemViewModel.IsMainLine);
                else
                    return false;
            }
            else
            {
                // Outside Gks mode, at least two lines must be selected and every wrapper in the
                // list must be a sub line of the same main index as the first selected line; sub
                // lines of main 2 and 2 pass, while 2 and 3 fail.
                return selectedItems.Count >= 2 && list.OfType<TableItemShapeLineWrapperViewModel>().All(itm => itm.ItemViewModel.IsSubLine && itm.ItemViewModel.MainIndex == selectedItems[0].ItemViewModel.MainIndex);
            }
        }

        private void OnGroupLinesCommandExecute(IList list)
        {
            // No possibility check runs here, so whether grouping is allowed depends on
            // OnGroupLinesCommandCanExecute.
            var viewModels = list.OfType<TableItemShapeLineWrapperViewModel>().Select(itm => itm.ItemViewModel).ToList();

            using (new TransactionUnit(TransactionId.GroupShapeLines))
            {
                // The grouping goes through the shaping service reached via ApplicationService,
                // inside the same transaction as the recalculation.
                ApplicationService.ShapeService.ShapingBase.ShapeLineBusiness.Group(viewModels);
                ShapeLineItems.First().StartBusinessCalculation(default(TableItemShapeLineViewModelProperties) /* other version: TableItemShapeLineViewModelProperties.None */);
            }

            UpdateColumnsVisibility();
        }

        private bool OnCombineLinesCommandCanExecute(IList list)
        {
            var selectedItems = ShapeLineItems.Where(itm => itm.IsSelectedInternal).ToList();

            if (false /* other version: SingleShapeDataViewModel.ShapeInputType == ShapeInputType.DrawingPatternMakingMethod (no such input type here) */)
                return false;
            // In Gks mode, at least two selected lines with at least one main line among them are
            // needed; otherwise the list must contain two or more main lines.
            if (IsGks)
            {
                if (selectedItems.Count >= 2)
                    return selectedItems.Any(item => item.ItemViewModel.IsMainLine);
                else
                    return false;
            }
            else
            {
                // The selection count comes from ShapeLineItems, while the main-line count comes
                // from the list parameter, so the two sources must agree for the result to match
                // what the user sees.
                if (selectedItems.Count >= 2)
                    return list.OfType<TableItemShapeLineWrapperViewModel>().Count(itm => itm.ItemViewModel.IsMainLine) >= 2;
                else
                    return false;
            }
        }

        private void OnCombineLinesCommandExecute(IList list)
        {
            var viewModels = list.OfType<TableItemShapeLineWrapperViewModel>().Select(itm => itm.ItemViewModel).ToList();

            using (new TransactionUnit(TransactionId.GroupShapeLines))
            {
                // Combining resolves IShapingLineShape from the container instead of using the
                // ApplicationService path that grouping uses.
                var service = DependencyInjectionFactory.GetInstance<IShapingLineShape>();
                service.SingleShapeBusiness.CombineShapeLines(viewModels);

                ShapeLineItems.First().StartBusinessCalculation(default(TableItemShapeLineViewModelProperties) /* other version: TableItemShapeLineViewModelProperties.None */);
            }

            UpdateColumnsVisibility();
        }

        private void OnHideAllSubItemsCommandExecute()
        {
            // Only main lines have their IsShownSubItems flag cleared; the sub-line wrappers
            // themselves are left unchanged.
            foreach (var item in ShapeLineItems.Where(itm => itm.IsMainItem))
            {
                item.IsShownSubItems = false;
            }
        }
    }
}
