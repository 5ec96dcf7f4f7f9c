/*
 * Builds the column definitions for the shape-line table and declares the ribbon commands its
 * toolbar binds to. Each static factory returns a fresh wrapper whose bindings are property paths
 * taken from the static DefaultTableItemShapeLineWrapperViewModel, so the strings follow renames
 * in the row view model. Each factory touches no instance state, which keeps them safe to call
 * again when the table's column set is rebuilt. Many columns come in pairs: front and rear stitch
 * length, and stepping factor in input and display form. The members of each pair differ only in
 * column id, bound property, icon, tooltip key or enabled path.
 */
namespace Phx.Components.UI.VmControls.Common.Tables.ShapeLine
{
  using Phx.Components.Data.PatternData.Shape;
  using Phx.Components.Infrastructure;
  using Phx.Components.UI.BasicControls.ActionCommands;
  using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
  using Phx.Components.UI.BasicControls.Converter;
  using Phx.Components.UI.BasicControls.Enums;
  using Phx.Components.UI.BasicControls.Helpers;
  using Phx.Components.UI.VmControls.Common.Tables.Base;
  using Phx.Components.UI.VmControls.Common.Tables.Strategy.Contracts.SelectionCheckBox;
  using Phx.Components.UI.VmControls.Resources;
  using Phx.Components.UI.VmControls.Shape.ShapeLineAttribute;
  using Phx.Components.UI.VmControls.VisionFragmentSystem.Dialog.Attributes;
  using Phx.Components.ViewModelFactory.Base;
  using Phx.Components.ViewModelFactory.DefaultItems;
  using Phx.Components.ViewModelFactory.TableViewModel.TableItemShapeLine;
  using System;
  using System.Collections;
  using System.Linq.Expressions;
  using System.Windows;
  using System.Windows.Controls;
  using System.Windows.Data;

  public abstract partial class TableShapeLineControlViewModelBase : TableBaseControlViewModel,IHotkeyConfigurationTableShapeLine
  {
    /// <summary>
    /// Adds a top-level line at a position given by the LineLocation argument. Only code inside
    /// this class can assign the property; bindings read it but cannot replace it.
    /// </summary>
    public ActionRibbonCommand<LineLocation> AddMainItemTableCommand
    {
      get; private set;
    }

    /// <summary>
    /// Parameterless command for adding a line below the current item. Its private setter, like
    /// those of the commands below, limits assignment to this class.
    /// </summary>
    public ActionRibbonCommand AddSubItemTableCommand
    {
      get; private set;
    }

    /// <summary>
    /// Parameterless command that copies the current table item. It needs no argument, so the
    /// selection it acts on comes from the view model's own state.
    /// </summary>
    public ActionRibbonCommand CopyItemTableCommand
    {
      get; private set;
    }

    /// <summary>
    /// Takes a non-generic IList, the type a WPF DataGrid's SelectedItems has. A whole
    /// multi-selection can therefore be passed straight from XAML.
    /// </summary>
    public ActionRibbonCommand<IList> DecomposeGroupCommand
    {
      get; private set;
    }

    /// <summary>
    /// Factor fixing is split into two parameterless commands, this one and FactorUnfixedCommand
    /// below, not one toggle taking a flag.
    /// </summary>
    public ActionRibbonCommand FactorFixedCommand
    {
      get; private set;
    }

    public ActionRibbonCommand FactorUnfixedCommand
    {
      get; private set;
    }

    /// <summary>
    /// Grouping and combining both take an IList of selected rows, matching DecomposeGroupCommand,
    /// so the same selection binding can feed all three.
    /// </summary>
    public ActionRibbonCommand<IList> GroupLinesCommand
    {
      get; private set;
    }

    public ActionRibbonCommand<IList> CombineLinesCommand
    {
      get; private set;
    }

    /// <summary>
    /// Parameterless command acting on every row's sub-items at once, not on the selection.
    /// </summary>
    public ActionRibbonCommand HideAllSubItemsCommand
    {
      get; private set;
    }

    /// <summary>
    /// Before and after insertion are separate parameterless commands, so the insert position is
    /// fixed by which command runs, not by an argument.
    /// </summary>
    public ActionRibbonCommand InsertShapeLineAfterCommand
    {
      get; private set;
    }

    public ActionRibbonCommand InsertShapeLineBeforeCommand
    {
      get; private set;
    }

    /// <summary>
    /// Combo-box column for the narrowing look. It edits NarrowingLook and offers the row's own
    /// NarrowingLookItems list, so each row can show different choices.
    /// </summary>
    protected static ShapeLineComboBoxColumnPropertyWrapper CreateColumnNarrowingShapeNarrowingLook()
    {
      // Typed null local that exists only so the SelectedValuePath lambda can name the Value
      // member of the item wrapper type. The lambda must only be inspected, never run: running it
      // would dereference null.
      ShapeNarrowingLookItemWrapperViewModel? shapeNarrowingLookItemWrapperViewModelDefault = null;

      // Both enabled state and visibility are bound to IsShapeLineTypeNarrowing, so the cell only
      // matters for narrowing lines, with false set as the fallback for the enabled binding.
      // IsDefaultBinding feeds NarrowingLook through IsPropertyNotSetConverter, so the default
      // marker follows the edited value itself. CanDefineByDefaultRow and the cell-selection
      // context menu are shared with the stitch-length columns.
      return new ShapeLineComboBoxColumnPropertyWrapper(ShapeLineColumns.NarrowingShapeNarrowingLook)
      {
        IsAttribute           = true,
        Binding               = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.NarrowingLook),
        ItemsSourceBindingPath = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.NarrowingLookItems),
        SelectedValuePath     = Property.NameOf(() => shapeNarrowingLookItemWrapperViewModelDefault!.Value),
        ComboBoxItemTemplateSelector = ComboBoxSelectorResource.DataGridShapeNarrowingLookWrapperTemplateSelector,
        CellProperties =
        {
          IsEnabledBindingPath = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.IsShapeLineTypeNarrowing),
          IsDefaultBinding                 = new Binding { Path = new PropertyPath(Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.NarrowingLook)), Converter = new IsPropertyNotSetConverter() },
          IsEnabledBindingPathFallBackValue = false,
          IsVisibleBindingPath = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.IsShapeLineTypeNarrowing)
        },
        ColumnProperties =
        {
          TranslationKey           = "NarrowLookWidthLineEditLabel",
          TranslationToolTipKey    = "NarrowLookWidthLineEditTooltip",
          TranslationHeaderNameKey = "NarrowLineTableHeader",
          IsVisible                = true,
          CanUserSort              = false,
          CanDefineByDefaultRow    = true,
          ContextMenu              = DataGridContextMenuResource.ShapeLineContextMenuCellSelection,
          Width                    = new DataGridLength(120)
        }
      };
    }

    /// <summary>
    /// Read-only preview column for the curve type. It is not an attribute column and its content
    /// cannot be copied.
    /// </summary>
    protected static ShapeCurveTypeColumnPropertyWrapper CreateColumnShapeCurveType()
    {
      // The binding names the whole row wrapper, not one of its properties, so
      // CurveParameterPopupDataTemplate receives the complete row as its data context. The
      // template resource is null-forgiven, so a missing resource is not caught here.
      return new ShapeCurveTypeColumnPropertyWrapper(ShapeLineColumns.ShapeCurvePreview)
      {
        IsAttribute        = false,
        Binding            = Property.NameOf<TableItemShapeLineWrapperViewModel>(() => DefaultTableItemShapeLineWrapperViewModel),
        CustomDataTemplate = DataGridCellDataTemplateResource.CurveParameterPopupDataTemplate!,
        CellProperties =
        {
          CanUserEdit = false
        },
        ColumnProperties =
        {
          CanCopyContent     = false,
          HeaderIconResource = "CurveTypeShapeLine16",
          TranslationKey     = "CurveTypeHeaderTables",
          TranslationToolTipKey = "CurveTypeSublineTooltipTables",
          Width                 = new DataGridLength(80)
        }
      };
    }

    /// <summary>
    /// Combo-box column for the line function. CanBeNull false means the cell never accepts an
    /// empty choice.
    /// </summary>
    protected static ShapeLineComboBoxColumnPropertyWrapper CreateColumnShapeLineFunctionType()
    {
      // Copy and paste go through ShapeLineFunctionTypeCopyPaste, not the bound item view model,
      // so pasted values travel in a separate form from the selected item. MinWidth 88 lets the
      // user shrink the column from its 118 default but not below that. Editing is gated by
      // IsEnabledFunction, with false as the fallback.
      return new ShapeLineComboBoxColumnPropertyWrapper(ShapeLineColumns.ShapeLineType)
      {
        IsAttribute = true,
        Binding     = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.AutoShapeLineFunctionTypeItemViewModel),
        ComboBoxItemTemplateSelector = ComboBoxSelectorResource.ShapeLineFunctionTemplateSelector,
        ItemsSourceBindingPath       = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.AutoShapeLineFunctionTypeItemViewModels),
        CanBeNull = false,
        CellProperties =
        {
          IsEnabledBindingPath = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.IsEnabledFunction),
          IsEnabledBindingPathFallBackValue = false
        },
        ColumnProperties =
        {
          CanUserSort           = false,
          TranslationKey        = "FunctionLineTableHeader",
          TranslationToolTipKey = "FunctionLineTableTooltip",
          Width                 = new DataGridLength(118),
          CopyPasteBindingPath  = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.ShapeLineFunctionTypeCopyPaste),
          MinWidth = 88d
        }
      };
    }

    /// <summary>
    ///   Returns the ColumnDefinition with expected default field values.
    /// </summary>
    protected static ShowSubItemsColumnPropertyWrapper CreateColumnShowSubItems()
    {
      // Narrow 20-unit toggle column bound to IsShownSubItems. It cannot be resized, sorted or
      // copied, and it is kept out of the header context menu, so users cannot hide it.
      return new ShowSubItemsColumnPropertyWrapper(ShapeLineColumns.IsShownSubItems)
      {
        Binding = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.IsShownSubItems),
        ColumnProperties =
        {
          CanUserResize                   = false,
          CanCopyContent                  = false,
          CanUserSort                     = false,
          TranslationToolTipKey           = "Tables_ColumnHeaderProperties_ExpandLineTooltip",
          IsAvailableInHeaderContextMenu = false,
          Width                          = new DataGridLength(20)
        }
      };
    }

    /// <summary>
    ///   Returns the ColumnDefinition with expected default field values.
    /// </summary>
    protected static TextColumnPropertyWrapper CreateColumnSortIndex()
    {
      // Running-number column. It reads SortIndex through ItemViewModel, is read-only and
      // right-aligned, and uses the literal "#" as LocalizedName, not a translation key. Like the
      // expand column, it cannot be hidden from the header context menu.
      return new TextColumnPropertyWrapper(ShapeLineColumns.SortIndex)
      {
        Binding = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.ItemViewModel.SortIndex),
        CellProperties =
        {
          CanUserEdit = false,
          HorizontalAlignment = HorizontalAlignment.Right
        },
        ColumnProperties =
        {
          LocalizedName                  = "#",
          TranslationToolTipKey          = "Tables_ColumnHeaderProperties_RunningNumberTooltip",
          IsAvailableInHeaderContextMenu = false
        }
      };
    }

    /// <summary>
    /// Editable stepping-factor column for lines whose input type is steps. It is gated by
    /// IsEnabledSteppingFactorForInputTypeSteps.
    /// </summary>
    protected static FactorColumnColumnPropertyWrapper CreateColumnSteppingFactor()
    {
      // DecimalPlaces 0 and StepSize 1 restrict input to whole numbers between the shared
      // ValueRanges stepping-factor bounds. CanBeNull false forbids clearing the cell. The column
      // id is SteppingFactorForInputTypeSteps, which keeps it distinct from the display variant
      // below even though both edit SteppingFactor.
      return new FactorColumnColumnPropertyWrapper(ShapeLineColumns.SteppingFactorForInputTypeSteps)
      {
        Binding       = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.SteppingFactor),
        MinValue      = ValueRanges.Table_ShapeLine_Coordinate_SteppingFactor_MinValue,
        MaxValue      = ValueRanges.Table_ShapeLine_Coordinate_SteppingFactor_MaxValue,
        DecimalPlaces = 0,
        StepSize      = 1,
        CanBeNull = false,
        CellProperties =
        {
          IsEnabledBindingPath = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.IsEnabledSteppingFactorForInputTypeSteps),
          HorizontalAlignment  = HorizontalAlignment.Right
        },
        ColumnProperties =
        {
          TranslationKey        = "FactorStepHeaderTables",
          TranslationToolTipKey = "FactorStepTooltipTables",
          HeaderIconResource    = "RegularFactorRow16",
          IsVisible             = true,
          CanUserSort           = false,
          Width                 = new DataGridLength(55)
        }
      };
    }

    /// <summary>
    /// Display variant of the stepping-factor column. It has the same binding, range, header keys,
    /// icon and 55 width as CreateColumnSteppingFactor.
    /// </summary>
    protected static FactorColumnColumnPropertyWrapper CreateColumnSteppingFactorForDisplay()
    {
      // Differs from the input-type column only in its column id, its IsEnabledSteppingFactor gate
      // and the explicit false enabled fallback. A change to the range or header keys must be made
      // in both methods to keep the two columns alike.
      return new FactorColumnColumnPropertyWrapper(ShapeLineColumns.SteppingFactor)
      {
        Binding       = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.SteppingFactor),
        MinValue      = ValueRanges.Table_ShapeLine_Coordinate_SteppingFactor_MinValue,
        MaxValue      = ValueRanges.Table_ShapeLine_Coordinate_SteppingFactor_MaxValue,
        DecimalPlaces = 0,
        StepSize      = 1,
        CanBeNull = false,
        CellProperties =
        {
          IsEnabledBindingPath = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.IsEnabledSteppingFactor),
          IsEnabledBindingPathFallBackValue = false,
          HorizontalAlignment  = HorizontalAlignment.Right
        },
        ColumnProperties =
        {
          TranslationKey        = "FactorStepHeaderTables",
          TranslationToolTipKey = "FactorStepTooltipTables",
          HeaderIconResource = "RegularFactorRow16",
          IsVisible          = true,
          CanUserSort        = false,
          Width              = new DataGridLength(55)
        }
      };
    }

    /// <summary>
    /// Stepping-factor column for hand knitting. It binds SteppingFactorHandKnitting and is flagged
    /// with IsHandKnittingFactor.
    /// </summary>
    protected static FactorColumnColumnPropertyWrapper CreateColumnSteppingFactorHandKnitting()
    {
      // Unlike the other factor columns, the lower bound is the literal 1 and the upper bound
      // borrows the Y-coordinate maximum from ValueRanges. A factor of 0 is therefore rejected
      // while any whole number up to that coordinate limit is allowed. The 28 width is the
      // narrowest of the factor columns.
      return new FactorColumnColumnPropertyWrapper(ShapeLineColumns.SteppingFactorHandKnitting)
      {
        IsHandKnittingFactor = true,
        Binding         = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.SteppingFactorHandKnitting),
        MaxValue        = ValueRanges.Table_ShapeLine_CoordinateY_MaxValue,
        MinValue        = 1,
        DecimalPlaces   = 0,
        StepSize        = 1,
        CanBeNull = false,
        CellProperties =
        {
          IsEnabledBindingPath = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.IsEnabledHandKnittingFactor),
          HorizontalAlignment = HorizontalAlignment.Right
        },
        ColumnProperties =
        {
          TranslationKey        = "FactorStepHeaderTables",
          TranslationToolTipKey = "FactorStepHandKnittingHeaderTables",
          HeaderIconResource    = "HandKnittingFactorTour16",
          IsVisible             = true,
          CanUserSort           = false,
          Width                 = new DataGridLength(28)
        }
      };
    }

    /// <summary>
    /// Popup column for the front stitch-length key. The cell shows
    /// StitchLengthUsageFrontViewModel, reached through ItemViewModel.StitchLengthBorderViewModel,
    /// while the popup lists StitchLengthSelectorFront.
    /// </summary>
    protected static ShapeLinePopupButtonColumnPropertyWrapper CreateColumnStitchLengthBorderKeyFront()
    {
      // Display and editing use different paths. Deleting and the IsDefaultBinding converter both
      // target StitchLengthBorderKeyFront on the wrapper, so clearing the key flips the cell to
      // its default look. The open state binds IsStitchLengthSelectorFrontOpen. Cells are enabled
      // by IsNotGks with a false fallback. PickStitchLengthFront is assigned as a method group and
      // must be reachable from this static context.
      return new ShapeLinePopupButtonColumnPropertyWrapper(ShapeLineColumns.StitchLengthBorderKeyFront)
      {
        IsAttribute                    = true,
        Binding                          = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.ItemViewModel.StitchLengthBorderViewModel.StitchLengthUsageFrontViewModel),
        PopupContentBindingPath         = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.StitchLengthSelectorFront),
        DataTemplate                   = ComboBoxSelectorResource.StitchLengthWithInheritanceDataGridDataTemplate!,
        PopupTemplate                  = ComboBoxSelectorResource.StitchLengthListBoxPopupDataTemplate!,
        IsDropDownOpenBindingPath      = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.IsStitchLengthSelectorFrontOpen),
        DeleteCommandPropertyBinding   = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.StitchLengthBorderKeyFront),
        CellProperties =
        {
          IsEnabledBindingPath               = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.IsNotGks),
          IsDefaultBinding                   = new Binding { Path = new PropertyPath(Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.StitchLengthBorderKeyFront)), Converter = new IsPropertyNotSetConverter() },
          IsEnabledBindingPathFallBackValue  = false,
          HandlePickAction                   = PickStitchLengthFront
        },
        ColumnProperties =
        {
          TranslationToolTipKey = "TableShapeLine_StitchLengthFront_Tooltip",
          IsVisible                      = true,
          CanUserSort                    = false,
          CanDefineByDefaultRow          = true,
          ContextMenu         = DataGridContextMenuResource.ShapeLineContextMenuCellSelection,
          HeaderIconResource  = "StitchLengthFront16",
          Width               = new DataGridLength(48),
          CopyPasteBindingPath = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.StitchLengthBorderFrontCopyPaste)
        }
      };
    }

    /// <summary>
    /// Rear counterpart of the front stitch-length key column. It uses the same templates, width
    /// and context menu.
    /// </summary>
    protected static ShapeLinePopupButtonColumnPropertyWrapper CreateColumnStitchLengthBorderKeyRear()
    {
      // Mirrors CreateColumnStitchLengthBorderKeyFront with Rear paths, icon, tooltip and
      // PickStitchLengthRear. An edit to one of the pair's shared settings needs the same edit in
      // the other, or the columns diverge.
      return new ShapeLinePopupButtonColumnPropertyWrapper(ShapeLineColumns.StitchLengthBorderKeyRear)
      {
        IsAttribute                    = true,
        Binding                          = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.ItemViewModel.StitchLengthBorderViewModel.StitchLengthUsageRearViewModel),
        PopupContentBindingPath         = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.StitchLengthSelectorRear),
        DataTemplate                   = ComboBoxSelectorResource.StitchLengthWithInheritanceDataGridDataTemplate!,
        PopupTemplate                  = ComboBoxSelectorResource.StitchLengthListBoxPopupDataTemplate!,
        IsDropDownOpenBindingPath      = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.IsStitchLengthSelectorRearOpen),
        DeleteCommandPropertyBinding   = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.StitchLengthBorderKeyRear),
        CellProperties =
        {
          IsEnabledBindingPath               = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.IsNotGks),
          IsDefaultBinding                   = new Binding { Path = new PropertyPath(Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.StitchLengthBorderKeyRear)), Converter = new IsPropertyNotSetConverter() },
          IsEnabledBindingPathFallBackValue  = false,
          HandlePickAction                   = PickStitchLengthRear
        },
        ColumnProperties =
        {
          TranslationToolTipKey = "TableShapeLine_StitchLengthRear_Tooltip",
          IsVisible                      = true,
          CanUserSort                    = false,
          CanDefineByDefaultRow          = true,
          ContextMenu                    = DataGridContextMenuResource.ShapeLineContextMenuCellSelection,
          HeaderIconResource             = "StitchLengthRear16",
          Width                          = new DataGridLength(48),
          CopyPasteBindingPath = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.StitchLengthBorderRearCopyPaste)
        }
      };
    }

    /// <summary>
    /// Numeric front border-width column. CanBeNull true allows the cell to be cleared, and
    /// DefaultValueBindingPath points at DefaultWidthFront on the border view model, giving an
    /// empty cell a value to show.
    /// </summary>
    protected static ShapeLineNumberColumnPropertyWrapper CreateColumnStitchLengthBorderWidthFront()
    {
      // Whole numbers between the shared border-width bounds are accepted. IsDefaultBinding
      // watches StitchLengthBorderWidthFront itself, so a cleared value marks the cell as default.
      // Header and tooltip keys match the rear column; only the StitchLengthFront16 icon tells the
      // two apart in the header.
      return new ShapeLineNumberColumnPropertyWrapper(ShapeLineColumns.StitchLengthBorderWidthFront)
      {
        IsAttribute        = true,
        Binding            = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.StitchLengthBorderWidthFront),
        DefaultValueBindingPath = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.ItemViewModel.StitchLengthBorderViewModel.DefaultWidthFront),
        MaxValue      = ValueRanges.Table_ShapeLine_StitchLengthBorderWidth_MaxValue,
        MinValue      = ValueRanges.Table_ShapeLine_StitchLengthBorderWidth_MinValue,
        DecimalPlaces = 0,
        StepSize      = 1,
        CanBeNull = true,
        CellProperties =
        {
          IsEnabledBindingPath              = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.IsNotGks),
          HorizontalAlignment               = HorizontalAlignment.Right,
          IsDefaultBinding                  = new Binding
          {
            Path      = new PropertyPath(Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.StitchLengthBorderWidthFront)),
            Converter = new IsPropertyNotSetConverter()
          },
          IsEnabledBindingPathFallBackValue = false,
        },
        ColumnProperties =
        {
          TranslationKey              = "StitchLengthWidthLineTableHeader",
          TranslationToolTipKey       = "StitchLengthWidthLineTableTooltip",
          IsVisible                   = true,
          CanUserSort                 = false,
          CanDefineByDefaultRow       = true,
          HeaderIconResource          = "StitchLengthFront16",
          ContextMenu                 = DataGridContextMenuResource.ShapeLineContextMenuCellSelection,
          CopyPasteBindingPath        = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.StitchLengthBorderWidthFrontCopyPaste),
          Width                       = new DataGridLength(52)
        }
      };
    }

    /// <summary>
    /// Rear border-width column. It is identical to the front one apart from the Rear property,
    /// default path, copy-paste path, column id and icon.
    /// </summary>
    protected static ShapeLineNumberColumnPropertyWrapper CreateColumnStitchLengthBorderWidthRear()
    {
      // Keep the bounds, step and converter setup aligned with
      // CreateColumnStitchLengthBorderWidthFront. Both columns share translation keys, so a
      // divergence would show two headers with the same label but different behaviour.
      return new ShapeLineNumberColumnPropertyWrapper(ShapeLineColumns.StitchLengthBorderWidthRear)
      {
        IsAttribute        = true,
        Binding            = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.StitchLengthBorderWidthRear),
        DefaultValueBindingPath = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.ItemViewModel.StitchLengthBorderViewModel.DefaultWidthRear),
        MaxValue      = ValueRanges.Table_ShapeLine_StitchLengthBorderWidth_MaxValue,
        MinValue      = ValueRanges.Table_ShapeLine_StitchLengthBorderWidth_MinValue,
        DecimalPlaces = 0,
        StepSize      = 1,
        CanBeNull = true,
        CellProperties =
        {
          IsEnabledBindingPath              = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.IsNotGks),
          HorizontalAlignment               = HorizontalAlignment.Right,
          IsDefaultBinding                  = new Binding
          {
            Path      = new PropertyPath(Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.StitchLengthBorderWidthRear)),
            Converter = new IsPropertyNotSetConverter()
          },
          IsEnabledBindingPathFallBackValue = false
        },
        ColumnProperties =
        {
          TranslationKey = "StitchLengthWidthLineTableHeader",
          TranslationToolTipKey = "StitchLengthWidthLineTableTooltip",
          IsVisible               = true,
          CanUserSort             = false,
          CanDefineByDefaultRow   = true,
          HeaderIconResource      = "StitchLengthRear16",
          ContextMenu             = DataGridContextMenuResource.ShapeLineContextMenuCellSelection,
          CopyPasteBindingPath    = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.StitchLengthBorderWidthRearCopyPaste),
          Width                        = new DataGridLength(52)
        }
      };
    }

    /// <summary>
    /// Free-text description column bound through ItemViewModel.Description. It sets only its
    /// header keys and width; every other cell and column setting is left at the
    /// TextColumnPropertyWrapper defaults.
    /// </summary>
    protected static TextColumnPropertyWrapper CreateColumnDescription()
    {
      // With no CellProperties block, editability, alignment and copy behaviour come from the
      // wrapper type, unlike the read-only SortIndex text column, which sets them explicitly.
      return new TextColumnPropertyWrapper(ShapeLineColumns.Description)
      {
        Binding = Property.NameOf(() => DefaultTableItemShapeLineWrapperViewModel.ItemViewModel.Description),
        ColumnProperties =
        {
          TranslationKey        = "DescriptionHeaderTables",
          TranslationToolTipKey = "DescriptionTooltipTables",
          Width                 = new DataGridLength(52)
        }
      };
    }
  }
}
