/*
 * Builds the column descriptors for a shape-line data grid, one descriptor per ShapeLineColumns
 * value, in an abstract partial view model that derives from TableBaseControlViewModel and takes
 * part in the shape-line hotkey configuration. Each factory sets binding paths, value ranges,
 * templates, translation keys and widths on a column wrapper. The binding paths come from
 * Property.NameOf lambdas against a static wrapper instance, so a member rename updates the paths
 * as well. The factories keep no state and touch no instance data, so their results can be added
 * to the grid's column list in any order. Derived tables supply whether a new item is being added
 * and how column visibility is updated.
 */
namespace Phx.Components.UI.VmControls.Common.Tables.ShapeLine;

using System;
using System.Collections.ObjectModel;
using System.Linq.Expressions;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;

using Phx.Components.Accessibility.Attributes;
using Phx.Components.Accessibility.Interfaces;
using Phx.Components.Accessibility.Objects.TranslatableTexts;
using Phx.Components.ActionResults;
using Phx.Components.Database.WritterObjects.KnittingSequence.KnittingElements;
using Phx.Components.Database.WritterObjects.KnittingSequence.KnittingElements.FadeOuts;
using Phx.Components.Database.WritterObjects.KnittingSequence.KnittingElements.LengthOptimisations.LengthOptimisationForTableShapeLine;
using Phx.Components.Database.WritterObjects.KnittingSequence.KnittingElements.LengthOptimisations.StitchLength;
using Phx.Components.Database.WritterObjects.KnittingSequence.KnittingElements.ObjectContracts.GraphicWritters.TableWritter;
using Phx.Components.Database.WritterObjects.PatternProject.ShapeCollection.ShapeElements.Darning;
using Phx.Components.Database.WritterObjects.Storage.AvailableDataProvider;
using Phx.Components.Database.WritterObjects.Storage.Bases;
using Phx.Components.Database.WritterObjects.SystemParameters.GeneralParameters;
using Phx.Components.Infrastructure;
using Phx.Components.Infrastructure.Extensions;
using Phx.Components.Infrastructure.Logic.Controllers.BaseHandling.StateManager.GlobalStatusManager;
using Phx.Components.Infrastructure.Logic.Controllers.DarningManager;
using Phx.Components.Infrastructure.Logic.QuilityCheckServices;
using Phx.Components.Infrastructure.Logic.QuilityCheckServices.ResultSets;
using Phx.Components.Infrastructure.Logic.Helpers;
using Phx.Components.Infrastructure.Logic.Messaging.EventMessages;
using Phx.Components.Infrastructure.Validation;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Contracts;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Controls.DataGrid.Table;
using Phx.Components.UI.BasicControls.Converter;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.BasicControls.Resources;
using Phx.Components.UI.VmControls.Common.StitchLengthSelector;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Common.MirrorMethod;
using Phx.Components.UI.VmControls.CoreApp.Position;
using Phx.Components.UI.VmControls.CoreApp.Shape;
using Phx.Components.UI.VmControls.KnittingElementManager.OverlayEditor.FadeOut;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
using Phx.Components.UI.VmControls.Resources;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.Elements.WhatIfModules.WhatIfModuleOverlay;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeLine;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeElement;

using KeyOrId = Phx.Components.Data.PatternData.UnionKeKeyOrId;

/// <summary>
/// Implements the logic for table shape lines.
/// </summary>
[HelpTopic(HelpTopicId.TableControl_ShapeLine)]
public abstract partial class TableShapeLineControlViewModelBase : TableBaseControlViewModel,
    IHotkeyConfigurationTableShapeLine
{
    #region Fields

    private StitchLengthSelectorViewModel stitchLengthSelectorViewModel;
    /// <summary>
    /// Never shown as a row; exists only so Property.NameOf lambdas can name wrapper and item
    /// members in a refactor-safe way. It is made by the parameterless constructor, because the
    /// lambdas are only read for their member path, never evaluated against this instance.
    /// </summary>
    private static readonly TableItemShapeLineWrapperViewModel DefaultTableItemShapeLineWrapperViewModel =
        new();
    /// <summary>
    /// Nullable, so code that reads it must allow for no cached row item.
    /// </summary>
    private ITableItemShapeLineViewModel? cachedItemForAutoAddRow;
    /// <summary>
    /// Protected, unlike the to-direction flag below, so derived tables can read or set it
    /// directly. The to-direction flag can only be reached from this partial class.
    /// </summary>
    protected bool fromGlobalStatusTransactionActive;
    private bool isAutoAddMode;
    /// <summary>
    /// The explicit null is the same as the field's default value and adds no extra behaviour.
    /// </summary>
    private IShapeElementDataViewModel? shapeElementDataViewModel = null;
    private bool toGlobalStatusTransactionActive;

    /// <summary>
    /// These seven caches are readonly, so they can only be assigned at their declaration or in a
    /// constructor. Each instance holds its own set, unlike the static column factories below.
    /// </summary>
    private readonly KnittingActionSelectorCache fadeOutKeSelectorHelper;
    private readonly KnittingActionSelectorCache fadeOutJacquardKeSelectorHelper;
    private readonly KnittingActionSelectorCache narrowingKnittingElementSelectorHelper;
    private readonly KnittingActionSelectorCache wideningKnittingElementSelectorHelper;
    private readonly KnittingActionSelectorCache multiStepNarrowingKnittingElementSelectorHelper;
    private readonly KnittingActionSelectorCache multiStepWideningKnittingElementSelectorHelper;
    private readonly KnittingActionSelectorCache bindOffKnittingElementSelectorHelper;

    /// <summary>
    /// Not readonly, so the whole collection instance can be replaced as well as edited in place.
    /// </summary>
    private ObservableCollection<ColumnPropertyWrapper> columnsSource;

    #endregion Fields

    #region Methods

    /// <summary>
    /// Each concrete table supplies this answer. The base class keeps no flag of its own for it.
    /// </summary>
    protected abstract bool IsAddingNewItem();

    /// <summary>
    /// Each concrete table decides here which columns it shows. The factories below only set each
    /// column's starting IsVisible value.
    /// </summary>
    protected abstract void UpdateColumnsVisibility();

    /// <summary>
    /// Static and keeps no state, so each call returns a new, independent descriptor.
    /// </summary>
    protected static ShapeLineButtonColumnPropertyWrapper CreateColumnColorPicker()
    {
        // Binding and CommandParameterPath are empty because the cell shows a button rather than a
        // value. CommandPath goes through ParentViewModel, so a click runs the parent view model's
        // ChangeColorCommand and not a command on the row. Sorting this column orders rows by the
        // item's IsUsed value. Copy and paste use ColorInHex, so the clipboard carries the colour
        // as text. The width is fixed at 34 and users cannot resize the column.
        var columnColorPicker = new ShapeLineButtonColumnPropertyWrapper(ShapeLineColumns.ColorPicker)
        {
            IsAttribute = true,
            Binding = String.Empty,
            CommandParameterPath = String.Empty,
            CommandPath = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.ParentViewModel.ChangeColorCommand),
            ButtonTemplate = DataGridCellDataTemplateResource.ColorPickerButtonDataTemplate,
            CanBeNull = false,
            ColumnProperties =
            {
                CanUserResize = false,
                CanCopyContent = false,
                CanUserSort = true,
                IsAvailableInHeaderContextMenu = false,
                TranslationToolTipKey = "ColorTooltipTables",
                Width = new(34),
                SortMemberPath = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.ItemViewModel.IsUsed),
                CopyPasteBindingPath = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.ColorInHex)
            }
        };

        // The caller owns the returned descriptor and may still change it before adding it to the
        // grid.
        return columnColorPicker;
    }

    /// <summary>
    /// Builds a whole-number editor for the fade-out width: DecimalPlaces 0 and StepSize 1, limited
    /// by the shared fade-out width range constants.
    /// </summary>
    protected static ShapeLineNumberColumnPropertyWrapper CreateColumnFadeOutWidth()
    {
        // The value binds to the wrapper's FadeOutWidth, while the default comes from the item's
        // FadeOutViewModel.DefaultWidth. Cell enabling and visibility both follow
        // FadeOutViewModel.CanEdit, and the enabled fallback is false, so a row where that path
        // does not resolve shows a disabled cell. IsDefaultBinding points at the same FadeOutWidth
        // through IsPropertyNotSetConverter, so the cell's default-state flag follows whether a
        // width has been set. CanDefineByDefaultRow lets the default row set this column.
        var columnFadeOutWidth =
            new ShapeLineNumberColumnPropertyWrapper(ShapeLineColumns.FadeOutWidth)
            {
                IsAttribute = true,
                Binding = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.FadeOutWidth),
                DefaultValueBindingPath = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.ItemViewModel.FadeOutViewModel.DefaultWidth),
                MaxValue = ValueRanges.Table_ShapeLine_FadeOutWidth_MaxValue,
                MinValue = ValueRanges.Table_ShapeLine_FadeOutWidth_MinValue,
                DecimalPlaces = 0,
                StepSize = 1,
                CellProperties =
                {
                    IsEnabledBindingPath = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.ItemViewModel.FadeOutViewModel.CanEdit),
                    HorizontalAlignment = HorizontalAlignment.Right,
                    IsDefaultBinding = new Binding { Path = new(Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.FadeOutWidth)), Converter = new IsPropertyNotSetConverter() },
                    IsVisibleBindingPath = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.ItemViewModel.FadeOutViewModel.CanEdit),
                    IsEnabledBindingPathFallBackValue = false
                },
                ColumnProperties =
                {
                    TranslationKey = "FadeOutWidthLineTableHeader",
                    TranslationToolTipKey = "FadeOutWidthLineTableTooltip",
                    TranslationHeaderNameKey = "FadeOutLineTableHeader",
                    IsVisible = true,
                    CanUserSort = false,
                    CanDefineByDefaultRow = true,
                    ContextMenu = DataGridContextMenuResource.ShapeLineContextMenuCellSelection,
                    Width = new(68)
                }
            };

        // Each call creates new Binding and converter objects, so no two grids share them.
        return columnFadeOutWidth;
    }

    /// <summary>
    /// Mirrors the fade-out width column but reads FadeOutJacquardWidth and DefaultJacquardWidth.
    /// It uses the same min and max constants, so a change to those constants changes both columns.
    /// Unlike its twin above, it is an instance method, so it can only be called on a constructed
    /// view model.
    /// </summary>
    protected ShapeLineNumberColumnPropertyWrapper CreateColumnFadeOutJacquardWidth()
    {
        // IsDefaultBinding here uses the Binding(string) constructor, which sets the same Path as
        // the object-initializer form in the non-Jacquard column. The two forms give identical
        // bindings. Enabling, visibility and the false fallback again follow
        // FadeOutViewModel.CanEdit.
        var columnFadeOutWidth =
            new ShapeLineNumberColumnPropertyWrapper(ShapeLineColumns.FadeOutJacquardWidth)
            {
                IsAttribute = true,
                Binding = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.FadeOutJacquardWidth),
                DefaultValueBindingPath = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.ItemViewModel.FadeOutViewModel.DefaultJacquardWidth),
                MaxValue = ValueRanges.Table_ShapeLine_FadeOutWidth_MaxValue,
                MinValue = ValueRanges.Table_ShapeLine_FadeOutWidth_MinValue,
                DecimalPlaces = 0,
                StepSize = 1,
                CellProperties =
                {
                    IsEnabledBindingPath = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.ItemViewModel.FadeOutViewModel.CanEdit),
                    HorizontalAlignment = HorizontalAlignment.Right,
                    IsDefaultBinding = new Binding(Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.FadeOutJacquardWidth)) { Converter = new IsPropertyNotSetConverter() },
                    IsVisibleBindingPath = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.ItemViewModel.FadeOutViewModel.CanEdit),
                    IsEnabledBindingPathFallBackValue = false
                },
                ColumnProperties =
                {
                    TranslationKey = "FadeOutJacquardWidthLineTableHeader",
                    TranslationToolTipKey = "FadeOutJacquardWidthLineTableTooltip",
                    TranslationHeaderNameKey = "FadeOutJacquardLineTableHeader",
                    IsVisible = true,
                    CanUserSort = false,
                    CanDefineByDefaultRow = true,
                    ContextMenu = DataGridContextMenuResource.ShapeLineContextMenuCellSelection,
                    Width = new(68)
                }
            };

        // The local variable keeps the non-Jacquard name, but the returned descriptor is the
        // Jacquard width column.
        return columnFadeOutWidth;
    }

    /// <summary>
    /// Builds a knitting-element picker cell for the fade-out filling element. It has a display
    /// template, a list-box popup and a tooltip template that share one resource set with the other
    /// element columns.
    /// </summary>
    protected static ShapeLineKnittingElementColumnPropertyWrapper CreateColumnFadeOutKnittingElementAssignment()
    {
        // Display and tooltip bind to
        // FadeOutViewModel.FillingKnittingActionIdentifierWithInheritanceViewModel on the item,
        // and the popup list comes from the wrapper's FadeOutKeSelectorHelper. Delete clears the
        // wrapper's FadeOutKeAssignment, and copy and paste use FadeOutKeAssignmentCopyPaste.
        // Showing, clearing and clipboard transfer therefore run through three different members,
        // and a rename must keep all three in step. The default-state flag checks whether
        // KnittingActionViewModel beneath the identifier is set. The column starts at width 128
        // and cannot shrink below 68.
        var columnKeAssignment
            = new ShapeLineKnittingElementColumnPropertyWrapper(ShapeLineColumns.FadeOutKeAssignment)
            {
                IsAttribute = true,
                Binding = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.ItemViewModel.FadeOutViewModel.FillingKnittingActionIdentifierWithInheritanceViewModel),
                PopupContentBindingPath = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.FadeOutKeSelectorHelper),
                DataTemplate = DataGridKnittingElementResource.DisplayKnittingElementInDataGridDataTemplate,
                PopupTemplate = DataGridKnittingElementResource.KnittingElementListBoxPopupDataTemplate,
                IsDropDownOpenBindingPath = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.IsFadeOutKittingElementSelectorOpen),
                DeleteCommandPropertyBinding = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.FadeOutKeAssignment),
                CellProperties =
                {
                    IsDefaultBinding = new Binding(Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.ItemViewModel.FadeOutViewModel.FillingKnittingActionIdentifierWithInheritanceViewModel.KnittingActionViewModel)) { Converter = new IsPropertyNotSetConverter() },
                    IsEnabledBindingPath = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.ItemViewModel.FadeOutViewModel.CanEdit),
                    IsEnabledBindingPathFallBackValue = false,
                    IsVisibleBindingPath = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.ItemViewModel.FadeOutViewModel.CanEdit),
                    ToolTipBindingPath = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.ItemViewModel.FadeOutViewModel.FillingKnittingActionIdentifierWithInheritanceViewModel),
                    ToolTipDataTemplate = DataGridKnittingElementResource.KnittingElementToolTipDataTemplate
                },
                ColumnProperties =
                {
                    CanUserSort = false,
                    TranslationKey = "ShapeLineTable_ColumnName_FadeOutElement",
                    TranslationToolTipKey = "FadeOutKeLineTableTooltip",
                    TranslationHeaderNameKey = "FadeOutLineTableHeader",
                    CopyPasteBindingPath = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.FadeOutKeAssignmentCopyPaste),
                    ContextMenu = DataGridContextMenuResource.ShapeLineContextMenuCellSelection,
                    Width = new(128),
                    MinWidth = 68
                }
            };

        // The descriptor carries only paths and templates, so nothing is resolved until the grid
        // binds it to a row.
        return columnKeAssignment;
    }

    /// <summary>
    /// Jacquard twin of the fade-out element column. It uses
    /// JacquardFillingKnittingActionIdentifierWithInheritanceViewModel for display, tooltip and the
    /// default-state flag, and the wrapper's FadeOutJacquardKeSelectorHelper for the popup.
    /// </summary>
    protected static ShapeLineKnittingElementColumnPropertyWrapper CreateColumnFadeOutJacquardKeAssignment()
    {
        // Delete and clipboard go through FadeOutJacquardKeAssignment and
        // FadeOutJacquardKeAssignmentCopyPaste. Enabling and visibility follow
        // FadeOutViewModel.CanEdit with a false fallback, as in the non-Jacquard column. The width
        // is DataGridLength.Auto with no MinWidth, so this column sizes to its content instead of
        // starting at 128.
        var columnKeAssignment
            = new ShapeLineKnittingElementColumnPropertyWrapper(ShapeLineColumns.FadeOutJacquardKeAssignement)
            {
                IsAttribute = true,
                Binding = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.ItemViewModel.FadeOutViewModel.JacquardFillingKnittingActionIdentifierWithInheritanceViewModel),
                PopupContentBindingPath = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.FadeOutJacquardKeSelectorHelper),
                DataTemplate = DataGridKnittingElementResource.DisplayKnittingElementInDataGridDataTemplate,
                PopupTemplate = DataGridKnittingElementResource.KnittingElementListBoxPopupDataTemplate,
                IsDropDownOpenBindingPath = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.IsFadeOutJacquardKittingElementSelectorOpen),
                DeleteCommandPropertyBinding = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.FadeOutJacquardKeAssignment),
                CellProperties =
                {
                    IsDefaultBinding = new Binding(Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.ItemViewModel.FadeOutViewModel.JacquardFillingKnittingActionIdentifierWithInheritanceViewModel.KnittingActionViewModel)) { Converter = new IsPropertyNotSetConverter() },
                    IsEnabledBindingPath = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.ItemViewModel.FadeOutViewModel.CanEdit),
                    IsEnabledBindingPathFallBackValue = false,
                    IsVisibleBindingPath = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.ItemViewModel.FadeOutViewModel.CanEdit),
                    ToolTipBindingPath = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.ItemViewModel.FadeOutViewModel.JacquardFillingKnittingActionIdentifierWithInheritanceViewModel),
                    ToolTipDataTemplate = DataGridKnittingElementResource.KnittingElementToolTipDataTemplate
                },
                ColumnProperties =
                {
                    CanUserSort = false,
                    TranslationKey = "ShapeLineTable_ColumnName_FadeOutJacquardElement",
                    TranslationToolTipKey = "FadeOutJacquardKeLineTableTooltip",
                    TranslationHeaderNameKey = "FadeOutJacquardLineTableHeader",
                    CopyPasteBindingPath = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.FadeOutJacquardKeAssignmentCopyPaste),
                    ContextMenu = DataGridContextMenuResource.ShapeLineContextMenuCellSelection,
                    Width = DataGridLength.Auto
                }
            };

        // Returned unattached; the caller decides where it sits among the other columns.
        return columnKeAssignment;
    }

    /// <summary>
    /// Builds the function-module element picker. Unlike the fade-out pickers, it binds straight to
    /// members of the row wrapper, not to the item's FadeOutViewModel.
    /// </summary>
    protected static ShapeLineKnittingElementColumnPropertyWrapper CreateColumnFunctionKnittingElementAssignment()
    {
        // Enabling follows IsEnableFunctionModule with a false fallback. No IsVisibleBindingPath
        // is set, so a row that cannot use a function module still shows the cell, only disabled.
        // Delete, the default-state flag and copy and paste all use FunctionKeAssignment, so
        // clipboard transfer and clearing act on the same member. Display, tooltip and popup use
        // FunctionKnittingActionIdentifierWithInheritanceViewModel and FunctionKeSelectorHelper.
        // The width starts at 118 with a minimum of 78.
        var columnFunctionKeAssignment =
            new ShapeLineKnittingElementColumnPropertyWrapper(ShapeLineColumns.FunctionKeAssignment)
            {
                IsAttribute = true,
                Binding = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.FunctionKnittingActionIdentifierWithInheritanceViewModel),
                PopupContentBindingPath = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.FunctionKeSelectorHelper),
                DataTemplate = DataGridKnittingElementResource.DisplayKnittingElementInDataGridDataTemplate,
                PopupTemplate = DataGridKnittingElementResource.KnittingElementListBoxPopupDataTemplate,
                IsDropDownOpenBindingPath = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.IsFunctionKnittingElementSelectorOpen),
                DeleteCommandPropertyBinding = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.FunctionKeAssignment),
                CellProperties =
                {
                    IsEnabledBindingPath = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.IsEnableFunctionModule),
                    IsDefaultBinding = new Binding(Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.FunctionKeAssignment)) { Converter = new IsPropertyNotSetConverter() },
                    IsEnabledBindingPathFallBackValue = false,
                    ToolTipBindingPath = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.FunctionKnittingActionIdentifierWithInheritanceViewModel),
                    ToolTipDataTemplate = DataGridKnittingElementResource.KnittingElementToolTipDataTemplate
                },
                ColumnProperties =
                {
                    CanUserSort = false,
                    TranslationKey = "ShapeLineTable_ColumnName_FunctionModule",
                    TranslationToolTipKey = "ShapeLineTable_ColumnToolTip_FunctionModule",
                    CopyPasteBindingPath = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.FunctionKeAssignment),
                    TranslationHeaderNameKey = "FunctionLineTableHeader",
                    ContextMenu = DataGridContextMenuResource.ShapeLineContextMenuCellSelection,
                    Width = new(118),
                    MinWidth = 78
                }
            };

        // The new descriptor is handed to the caller; this class keeps no reference to it.
        return columnFunctionKeAssignment;
    }

    /// <summary>
    /// Builds a whole-number width column for the function module, stepping by 1.
    /// </summary>
    protected static ShapeLineNumberColumnPropertyWrapper CreateColumnFunctionWidth()
    {
        // CanBeNull is true, so users may clear the cell, and the default then comes from the
        // wrapper's DefaultFunctionWidth. The limits are the NarrowingWidth range constants, so
        // changing those constants also moves this column's bounds. Enabling follows
        // IsEnabledFunctionWidth with a false fallback. The default-state flag tracks
        // FunctionWidth through IsPropertyNotSetConverter. The column starts at width 58 and
        // cannot shrink below 48.
        var columnFunctionWidth =
            new ShapeLineNumberColumnPropertyWrapper(ShapeLineColumns.FunctionWidth)
            {
                IsAttribute = true,
                Binding = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.FunctionWidth),
                DecimalPlaces = 0,
                DefaultValueBindingPath = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.DefaultFunctionWidth),
                CanBeNull = true,
                MaxValue = ValueRanges.Table_ShapeLine_NarrowingWidth_MaxValue,
                MinValue = ValueRanges.Table_ShapeLine_NarrowingWidth_MinValue,
                StepSize = 1,
                CellProperties =
                {
                    HorizontalAlignment = HorizontalAlignment.Right,
                    IsEnabledBindingPath = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.IsEnabledFunctionWidth),
                    IsDefaultBinding = new Binding(Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.FunctionWidth)) { Converter = new IsPropertyNotSetConverter() },
                    IsEnabledBindingPathFallBackValue = false
                },
                ColumnProperties =
                {
                    CanUserSort = false,
                    TranslationKey = "ShapeLineTable_ColumnName_FunctionWidth",
                    TranslationToolTipKey = "ShapeLineTable_ColumnToolTip_FunctionWidth",
                    TranslationHeaderNameKey = "FunctionLineTableHeader",
                    ContextMenu = DataGridContextMenuResource.ShapeLineContextMenuCellSelection,
                    Width = new(58),
                    MinWidth = 48
                }
            };

        // Like the other factories, this returns a fresh descriptor on every call.
        return columnFunctionWidth;
    }

    /// <summary>
    /// Builds the group-factor column from custom templates instead of a typed number or picker
    /// wrapper, so display and editing use separate data templates.
    /// </summary>
    protected static CustomTemplateColumnPropertyWrapper CreateColumnGroupFactor()
    {
        // IsAttribute is not set here, so the wrapper's own default applies, unlike the attribute
        // columns above. CanBeNull is false, so the cell cannot be cleared. The header shows an
        // icon resource instead of a translated header text, and only the tooltip is translated.
        // Editing follows IsEnabledFactorRepeat with a false fallback. The column width is fixed
        // at 44 and sorting is off.
        var columnGroupFactor =
            new CustomTemplateColumnPropertyWrapper(ShapeLineColumns.GroupFactor)
            {
                Binding = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.GroupFactor),
                CustomDataTemplate = DataGridCellDataTemplateResource.ShapeLineCellGroupingDataTemplate,
                CustomEditDataTemplate = DataGridCellDataTemplateResource.EditableShapeLineCellGroupingDataTemplate,
                CanBeNull = false,
                CellProperties =
                {
                    IsEnabledBindingPath = Property.NameOf(() => TableShapeLineControlViewModelBase.DefaultTableItemShapeLineWrapperViewModel.IsEnabledFactorRepeat),
                    IsEnabledBindingPathFallBackValue = false
                },
                ColumnProperties =
                {
                    TranslationToolTipKey = "FactorGroupTooltipTables",
                    HeaderIconResource = "GroupFactorLineAttrib16",
                    IsVisible = true,
                    CanUserSort = false,
                    Width = new(44)
                }
            };

        // The caller adds the column; the group-factor value is only bound to rows once the grid
        // uses the descriptor.
        return columnGroupFactor;
    }
    #endregion Methods
}
