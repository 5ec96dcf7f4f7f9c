/*
 * Defines ten data-grid columns for the color parameter table: six intarsia binding columns, then
 * four border processing columns. Each column is a wrapper object whose binding paths are built
 * from lambdas over this.DummyItem, so every path names a property that each row object carries.
 * The wrappers are appended to the shared ColumnsSource collection, so grid column order follows
 * call order, first within each method and then between the two methods. Each column also reads a
 * group brush field (columnGroupBindingBrush or columnGroupBorderBrush) and links a Pick method of
 * this class as its pick handler.
 */
#region using directives

using System;
using System.Collections.Generic;
using System.Windows;
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.ProgramDefinition.ProjectExchange.ExchangeInstructions;
using Phx.Components.UI.BasicControls.Controls.ActionableDataTemplateSelector;
using Phx.Components.UI.BasicControls.Controls.AutoSuggestControl;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.AutoSuggestBox;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.FilterBehavior;
using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
using Phx.Components.UI.VmControls.Common.PickUp.PickUpHandler;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Common.Tables.ColorParameter.TableCommandExecution;
using Phx.Components.UI.VmControls.Common.Tables.ColorParameter.TableCommandExecution.Leafs;
using Phx.Components.UI.VmControls.Common.Tables.ColorParameter.TableFunctions;
using Phx.Components.UI.VmControls.Common.Tables.ColorParameter.TableSwatchCoordination;
using Phx.Components.UI.VmControls.Common.Tables.ColorParameter.TableToolTip;
using Phx.Components.UI.VmControls.KnittingActionHelper;
using Phx.Components.UI.VmControls.Resources;
using Phx.Components.UI.VmControls.User;
using Phx.Components.ViewModelFactory;
using Phx.Components.ViewModelFactory.Main;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.NeedleBed;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.ColorParameter.Helpers;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection.ColorParameter.ItemsViewModels;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef;
using Validation = Phx.Components.UI.BasicControls.Validation;
using BindingDirection = Phx.Components.Data.PatternData.Tables.BindingDirection;

#endregion

namespace Phx.Components.UI.VmControls.Common.Tables.ColorParameter;

public partial class TableColorParameterControlViewModel : TableBaseControlViewModel<
    ITableRefColorParameter,
    ITableItemRefColorParameter,
    ITableItemColorParameterViewModel,
    TableItemColorParameterWrapperViewModel>
{
    /// <summary>
    /// Appends the six binding columns in a fixed order: left type, right type, left direction,
    /// right direction, left knitting element, right knitting element. Each path runs through
    /// ItemViewModel.IntarsiaBindingViewModel, so every row has to expose that sub view model. All
    /// six columns share columnGroupBindingBrush, and that field is read when this method runs, so
    /// it must hold its value beforehand. All six set CanDefineByDefaultRow and
    /// IgnoreThemeForHeaderIcons to true, and each derives its tooltip key from a type with
    /// GetColumnNameTranslationKey.
    /// </summary>
    private void CreateBindingColumns()
    {
        // The method never assigns this local, so it stays null. It exists only so the
        // SelectedValuePath lambdas below can name the EnumValue member of
        // ComboBoxHelperItemViewModel. The null-forgiving operator only silences the nullable
        // warning. The expression is used to form a member path, and reading
        // defaultComboBoxItem.EnumValue at run time would throw.
        ComboBoxHelperItemViewModel? defaultComboBoxItem = null;

        // ********** START Binding **********
        this.ColumnsSource
            .Add(
                new ComboBoxColumnPropertyWrapper(ColorParameterColumns.IntarsiaBindingLeftBindingType)
                {
                    Binding = Property.NameOf<BindingType?>(() =>
                        this.DummyItem.ItemViewModel.IntarsiaBindingViewModel.LeftBindingType),

                    ComboBoxItemTemplateSelector = DataGridColorParameterResource.ColorParameterDummyDataTemplateSelector,
                    ItemsSourceBindingPath = Property.NameOf<IEnumerable<ComboBoxHelperItemViewModel>>(() =>
                        this.DummyItem.ItemsLeftBindingType),

                    SelectedValuePath = Property.NameOf<Enum>(() => defaultComboBoxItem!.EnumValue),

                    CellProperties =
                    {
                        ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorLeftBindingTypeToolTipDataTemplate,
                        HandlePickAction = this.PickLeftBindingType
                    },

                    ColumnProperties =
                    {
                        CanDefineByDefaultRow = true,
                        Background = this.columnGroupBindingBrush,
                        HeaderIconResource = "IntarsiaBindingLeftSide16",
                        IgnoreThemeForHeaderIcons = true,
                        TranslationToolTipKey = GetColumnNameTranslationKey(typeof(LeftBindingType))
                    }
                });

        // This column mirrors the left binding-type column. It binds to RightBindingType and takes
        // its choices from ItemsRightBindingType on each row. SelectedValuePath is "EnumValue", so
        // the combo box selects the list entry whose EnumValue equals the row's nullable
        // BindingType. When the property is null, no entry matches.
        this.ColumnsSource.Add(
            new ComboBoxColumnPropertyWrapper(ColorParameterColumns.IntarsiaBindingRightBindingType)
            {
                Binding = Property.NameOf<BindingType?>(() =>
                    this.DummyItem.ItemViewModel.IntarsiaBindingViewModel.RightBindingType),

                ComboBoxItemTemplateSelector = DataGridColorParameterResource.ColorParameterDummyDataTemplateSelector,
                ItemsSourceBindingPath = Property.NameOf<IEnumerable<ComboBoxHelperItemViewModel>>(() =>
                    this.DummyItem.ItemsRightBindingType),

                SelectedValuePath = Property.NameOf<Enum>(() => defaultComboBoxItem!.EnumValue),

                CellProperties = {
                    ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorRightBindingTypeToolTipDataTemplate,
                    HandlePickAction = this.PickRightBindingType
                },

                ColumnProperties =
                {
                    CanDefineByDefaultRow = true,
                    Background = this.columnGroupBindingBrush,
                    HeaderIconResource = "IntarsiaBindingRightSide16",
                    IgnoreThemeForHeaderIcons = true,
                    TranslationToolTipKey = GetColumnNameTranslationKey(typeof(RightBindingType))
                }
            });

        // This direction column uses the BindingDirection alias declared in the using block, so
        // the bound type is the Tables enum and not any same-named type in the other imported
        // namespaces. Its item list comes from ItemsLeftBindingDirection on each row. Like the
        // type columns, it matches entries by EnumValue and uses the dummy data template selector
        // for the drop-down items.
        this.ColumnsSource.Add(
            new ComboBoxColumnPropertyWrapper(ColorParameterColumns.IntarsiaBindingLeftBindingDirection)
            {
                Binding = Property.NameOf<BindingDirection?>(() =>
                    this.DummyItem.ItemViewModel.IntarsiaBindingViewModel.LeftBindingDirection),

                ComboBoxItemTemplateSelector = DataGridColorParameterResource.ColorParameterDummyDataTemplateSelector,
                ItemsSourceBindingPath = Property.NameOf<IEnumerable<ComboBoxHelperItemViewModel>>(() =>
                    this.DummyItem.ItemsLeftBindingDirection),

                SelectedValuePath = Property.NameOf<Enum>(() => defaultComboBoxItem!.EnumValue),

                CellProperties =
                {
                    ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorLeftBindingDirectionToolTipDataTemplate,
                    HandlePickAction = this.PickLeftBindingDirection
                },

                ColumnProperties =
                {
                    CanDefineByDefaultRow = true,
                    Background = this.columnGroupBindingBrush,
                    HeaderIconResource = "IntarsiaBindingLeftSideDirection16",
                    IgnoreThemeForHeaderIcons = true,
                    TranslationToolTipKey = GetColumnNameTranslationKey(typeof(LeftBindingDirection))
                }
            });

        // This column is the right-hand counterpart of the left direction column. It binds
        // RightBindingDirection, lists ItemsRightBindingDirection, and routes picks to
        // PickRightBindingDirection. Only the header icon, tooltip template and translation type
        // differ from the left column.
        this.ColumnsSource.Add(
            new ComboBoxColumnPropertyWrapper(ColorParameterColumns.IntarsiaBindingRightBindingDirection)
            {
                Binding = Property.NameOf<BindingDirection?>(() =>
                    this.DummyItem.ItemViewModel.IntarsiaBindingViewModel.RightBindingDirection),

                ComboBoxItemTemplateSelector = DataGridColorParameterResource.ColorParameterDummyDataTemplateSelector,
                ItemsSourceBindingPath = Property.NameOf<IEnumerable<ComboBoxHelperItemViewModel>>(() =>
                    this.DummyItem.ItemsRightBindingDirection),

                SelectedValuePath = Property.NameOf<Enum>(() => defaultComboBoxItem!.EnumValue),

                CellProperties =
                {
                    ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorRightBindingDirectionToolTipDataTemplate,
                    HandlePickAction = this.PickRightBindingDirection
                },

                ColumnProperties =
                {
                    CanDefineByDefaultRow = true,
                    Background = this.columnGroupBindingBrush,
                    HeaderIconResource = "IntarsiaBindingRightSideDirection16",
                    IgnoreThemeForHeaderIcons = true,
                    TranslationToolTipKey = GetColumnNameTranslationKey(typeof(RightBindingDirection))
                }
            });

        // A knitting element cell binds to two properties. The displayed value comes from
        // LeftBindingKnittingActionIdentifierWithInheritanceViewModel, drawn by the inheritance
        // data template. The delete command and copy/paste act on the raw
        // LeftBindingKnittingElement key-or-id, so both write the stored value and not the display
        // wrapper. The drop-down content comes from the row's BindingLeftKnittingActionSelector,
        // and its open state binds two-way-capable to IsBindingLeftKnittingElementSelectorOpen, so
        // each row keeps its own popup state.
        this.ColumnsSource.Add(
            new KnittingElementColumnPropertyWrapper(ColorParameterColumns.IntarsiaBindingLeftBindingKnittingElement)
            {
                Binding =
                    Property.NameOf<IKnittingActionIdentifierWithInheritanceViewModel>(
                        () => this.DummyItem.ItemViewModel.IntarsiaBindingViewModel
                            .LeftBindingKnittingActionIdentifierWithInheritanceViewModel),

                PopupContentBindingPath =
                    Property.NameOf<KnittingActionSelectorHelper>(() =>
                        this.DummyItem.BindingLeftKnittingActionSelector),

                DataTemplate =
                    DataGridColorParameterResource.KnittingElementWithInheritanceDataGridDataTemplate,

                PopupTemplate = DataGridKnittingElementResource.KnittingElementListBoxPopupDataTemplate,

                IsDropDownOpenBindingPath =
                    Property.NameOf<bool>(() => this.DummyItem.IsBindingLeftKnittingElementSelectorOpen),

                DeleteCommandPropertyBinding =
                    Property.NameOf<UnionKeKeyOrId?>(() =>
                        this.DummyItem.ItemViewModel.IntarsiaBindingViewModel.LeftBindingKnittingElement),

                CellProperties =
                {
                    ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorBindingLeftKnittingElementToolTipDataTemplate,
                    HandlePickAction = this.PickIntarsiaLeft
                },

                ColumnProperties =
                {
                    CanDefineByDefaultRow = true,
                    Background = this.columnGroupBindingBrush,
                    HeaderIconResource = "IntarsiaBindingLeftSideTechnicElement16",
                    IgnoreThemeForHeaderIcons = true,
                    TranslationToolTipKey = GetColumnNameTranslationKey(typeof(LeftBindingKe)),
                    CopyPasteBindingPath =
                        Property.NameOf<UnionKeKeyOrId?>(() =>
                            this.DummyItem.ItemViewModel.IntarsiaBindingViewModel.LeftBindingKnittingElement),
                }
            });

        // This column mirrors the left knitting element column for the right side of the intarsia
        // binding. Display, delete and copy/paste paths all point into IntarsiaBindingViewModel's
        // Right members. The popup uses BindingRightKnittingActionSelector and
        // IsBindingRightKnittingElementSelectorOpen. If a path here is renamed on the row type,
        // the lambda stops compiling rather than failing quietly at binding time.
        this.ColumnsSource.Add(
            new KnittingElementColumnPropertyWrapper(ColorParameterColumns.IntarsiaBindingRightBindingKnittingElement)
            {
                Binding =
                    Property.NameOf<IKnittingActionIdentifierWithInheritanceViewModel>(
                        () => this.DummyItem.ItemViewModel.IntarsiaBindingViewModel
                            .RightBindingKnittingActionIdentifierWithInheritanceViewModel),

                PopupContentBindingPath =
                    Property.NameOf<KnittingActionSelectorHelper>(() =>
                        this.DummyItem.BindingRightKnittingActionSelector),

                DataTemplate =
                    DataGridColorParameterResource.KnittingElementWithInheritanceDataGridDataTemplate,

                PopupTemplate = DataGridKnittingElementResource.KnittingElementListBoxPopupDataTemplate,

                IsDropDownOpenBindingPath =
                    Property.NameOf<bool>(() => this.DummyItem.IsBindingRightKnittingElementSelectorOpen),

                DeleteCommandPropertyBinding =
                    Property.NameOf<UnionKeKeyOrId?>(() =>
                        this.DummyItem.ItemViewModel.IntarsiaBindingViewModel.RightBindingKnittingElement),

                CellProperties =
                {
                    ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorBindingRightKnittingElementToolTipDataTemplate,
                    HandlePickAction = this.PickIntarsiaRight
                },

                ColumnProperties =
                {
                    CanDefineByDefaultRow = true,
                    Background = this.columnGroupBindingBrush,
                    HeaderIconResource = "IntarsiaBindingRightSideTechnicElement16",
                    IgnoreThemeForHeaderIcons = true,
                    TranslationToolTipKey = GetColumnNameTranslationKey(typeof(RightBindingKe)),
                    CopyPasteBindingPath =
                        Property.NameOf<UnionKeKeyOrId?>(() =>
                            this.DummyItem.ItemViewModel.IntarsiaBindingViewModel.RightBindingKnittingElement),
                }
            });
        // ********** ENDE Binding ***********
    }

    /// <summary>
    /// Appends four border processing columns: the left step, the right step, then the left and
    /// right correcting knitting elements. Every path runs through
    /// ItemViewModel.BorderProcessingViewModel, and all four columns use columnGroupBorderBrush.
    /// Like the binding columns, all four can be defined by the default row, ignore the theme for
    /// header icons, and take their tooltip key from a type.
    /// </summary>
    private void CreateBorderColumns()
    {
        // The numeric step column binds a nullable byte, so a cell can be empty and its values
        // fall in the range 0 to 255. DefaultValueBindingPath points at the same StepLeft property
        // on the row's DefaultItemViewModel, so a row can show the default row's value.
        // OnlyUseDefaultValueInEditMode limits that default to edit mode. Input is checked by the
        // row's StepBorderLeftValidation validator, and the cell content is centered.
        this.ColumnsSource
            .Add(
                new NumberColumnPropertyWrapper(ColorParameterColumns.BorderProcessingStepLeft)
                {
                    Binding = Property.NameOf<byte?>(() => this.DummyItem.ItemViewModel.BorderProcessingViewModel.StepLeft),

                    DefaultValueBindingPath = Property.NameOf<byte?>(() =>
                        this.DummyItem.DefaultItemViewModel.ItemViewModel.BorderProcessingViewModel.StepLeft),

                    OnlyUseDefaultValueInEditMode = true,
                    ValidationBindingPath = Property.NameOf<Validation.Validator>(() => this.DummyItem.StepBorderLeftValidation),

                    CellProperties =
                    {
                        ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorStepBorderLeftToolTipDataTemplate,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        HandlePickAction = this.PickStepLeft
                    },

                    ColumnProperties =
                    {
                        CanDefineByDefaultRow = true,
                        Background = this.columnGroupBorderBrush,
                        HeaderIconResource = "BorderCorrectionLeft16",
                        IgnoreThemeForHeaderIcons = true,
                        TranslationToolTipKey = GetColumnNameTranslationKey(typeof(LeftBorderStep))
                    }
                });

        // This column mirrors the left step column. It binds StepRight, takes its default from the
        // default row's StepRight, validates with StepBorderRightValidation, and routes picks to
        // PickStepRight. The default value is again applied only in edit mode.
        this.ColumnsSource
            .Add(
                new NumberColumnPropertyWrapper(ColorParameterColumns.BorderProcessingStepRight)
                {
                    Binding = Property.NameOf<byte?>(() => this.DummyItem.ItemViewModel.BorderProcessingViewModel.StepRight),

                    DefaultValueBindingPath = Property.NameOf<byte?>(() =>
                        this.DummyItem.DefaultItemViewModel.ItemViewModel.BorderProcessingViewModel.StepRight),

                    OnlyUseDefaultValueInEditMode = true,
                    ValidationBindingPath = Property.NameOf<Validation.Validator>(() => this.DummyItem.StepBorderRightValidation),

                    CellProperties =
                    {
                        ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorStepBorderRightToolTipDataTemplate,
                        HorizontalAlignment = HorizontalAlignment.Center,
                        HandlePickAction = this.PickStepRight
                    },

                    ColumnProperties =
                    {
                        CanDefineByDefaultRow = true,
                        Background = this.columnGroupBorderBrush,
                        HeaderIconResource = "BorderCorrectionRight16",
                        IgnoreThemeForHeaderIcons = true,
                        TranslationToolTipKey = GetColumnNameTranslationKey(typeof(RightBorderStep))
                    }
                });

        // The cell displays LeftCorrectingKnittingActionIdentifierWithInheritanceViewModel. Delete
        // and copy/paste both target the raw LeftCorrectingKnittingElement key-or-id. The popup
        // content comes from BorderProcessingLeftKnittingActionSelector, with its open state in
        // IsBorderProcessingLeftKnittingElementSelectorOpen. This is the same structure as the
        // binding knitting element columns, differing only in its paths, brush, icon and tooltip.
        this.ColumnsSource.Add(
            new KnittingElementColumnPropertyWrapper(
                ColorParameterColumns.BorderProcessingLeftCorrectionKnittingElement)
            {
                Binding =
                    Property.NameOf<IKnittingActionIdentifierWithInheritanceViewModel>(() => this.DummyItem
                        .ItemViewModel.BorderProcessingViewModel
                        .LeftCorrectingKnittingActionIdentifierWithInheritanceViewModel),

                PopupContentBindingPath =
                    Property.NameOf<KnittingActionSelectorHelper>(() =>
                        this.DummyItem.BorderProcessingLeftKnittingActionSelector),

                DataTemplate =
                    DataGridColorParameterResource.KnittingElementWithInheritanceDataGridDataTemplate,

                PopupTemplate = DataGridKnittingElementResource.KnittingElementListBoxPopupDataTemplate,

                IsDropDownOpenBindingPath =
                    Property.NameOf<bool>(() => this.DummyItem.IsBorderProcessingLeftKnittingElementSelectorOpen),

                DeleteCommandPropertyBinding =
                    Property.NameOf<UnionKeKeyOrId?>(() =>
                        this.DummyItem.ItemViewModel.BorderProcessingViewModel.LeftCorrectingKnittingElement),

                CellProperties =
                {
                    ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorBorderCorrectingLeftKnittingElementToolTipDataTemplate,
                    HandlePickAction = this.PickBorderProcessingLeft
                },

                ColumnProperties =
                {
                    CanDefineByDefaultRow = true,
                    Background = this.columnGroupBorderBrush,
                    HeaderIconResource = "BorderCorrectionLeftKnittingElement16",
                    IgnoreThemeForHeaderIcons = true,
                    TranslationToolTipKey =
                        GetColumnNameTranslationKey(typeof(LeftBorderCorrectingKe)),

                    CopyPasteBindingPath =
                        Property.NameOf<UnionKeKeyOrId?>(() => this.DummyItem.ItemViewModel
                            .BorderProcessingViewModel
                            .LeftCorrectingKnittingElement),
                }
            });

        // This is the last column added here and mirrors the left correcting column for the right
        // side. Display, delete and copy/paste use BorderProcessingViewModel's RightCorrecting
        // members. Picks go to PickBorderProcessingRight. Because it is appended last, it follows
        // the left correcting column in ColumnsSource.
        this.ColumnsSource.Add(
            new KnittingElementColumnPropertyWrapper(
                ColorParameterColumns.BorderProcessingRightCorrectionKnittingElement)
            {
                Binding =
                    Property.NameOf<IKnittingActionIdentifierWithInheritanceViewModel>(
                        () => this.DummyItem.ItemViewModel.BorderProcessingViewModel
                            .RightCorrectingKnittingActionIdentifierWithInheritanceViewModel),

                PopupContentBindingPath =
                    Property.NameOf<KnittingActionSelectorHelper>(() =>
                        this.DummyItem.BorderProcessingRightKnittingActionSelector),

                DataTemplate =
                    DataGridColorParameterResource.KnittingElementWithInheritanceDataGridDataTemplate,

                PopupTemplate = DataGridKnittingElementResource.KnittingElementListBoxPopupDataTemplate,

                IsDropDownOpenBindingPath =
                    Property.NameOf<bool>(() => this.DummyItem.IsBorderProcessingRightKnittingElementSelectorOpen),

                DeleteCommandPropertyBinding =
                    Property.NameOf<UnionKeKeyOrId?>(() =>
                        this.DummyItem.ItemViewModel.BorderProcessingViewModel.RightCorrectingKnittingElement),

                CellProperties =
                {
                    ToolTipDataTemplate = DataGridColorParameterResource.ColorParameterColorBorderCorrectingRightKnittingElementToolTipDataTemplate,
                    HandlePickAction = this.PickBorderProcessingRight
                },

                ColumnProperties =
                {
                    CanDefineByDefaultRow = true,
                    Background = this.columnGroupBorderBrush,
                    HeaderIconResource = "BorderCorrectionRightKnittingElement16",
                    IgnoreThemeForHeaderIcons = true,
                    TranslationToolTipKey =
                        GetColumnNameTranslationKey(typeof(RightBorderCorrectingKe)),
                    CopyPasteBindingPath =
                        Property.NameOf<UnionKeKeyOrId?>(() =>
                            this.DummyItem.ItemViewModel.BorderProcessingViewModel
                                .RightCorrectingKnittingElement),
                }
            });
    }
}
