/*
 * Builds the color table screen, which is a WPF control with a view model over a color table
 * repository. TableColorController creates the control and the view model in Init, links them
 * through DataContext, and drops both in Cleanup, so View is null before Init and after Cleanup.
 * The view model wraps each repository item in a row wrapper and declares the seven grid columns.
 * It also exposes the rows through a ListCollectionView that sorts by MainIndex, then SubIndex,
 * and hides rows whose IsVisible is false. InitialDataContext passes the control's data grid to
 * the view model.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.Controls.DataGrid.ColumnDefinition;
using Phx.Components.UI.BasicControls.Enums;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.UI.VmControls.Resources;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;

namespace Phx.Components.UI.VmControls.Common.Tables
{
  public partial class TableColorControl : TableControlBase
  {
    public TableColorControl() { InitializeComponent(); }

    /// <summary>
    /// Acts only when the DataContext is already a TableBaseControlViewModel; with any other
    /// DataContext, or none, the grid is not handed over.
    /// </summary>
    protected override void InitialDataContext()
    {
      if (this.DataContext is TableBaseControlViewModel viewModel)
      {
        viewModel.SetInitialDataGrid(this.DataGridControl);
      }
    }
  }

  public class TableColorController
  {
    private TableColorControl view;
    private TableColorControlViewModel viewModel;

    public FrameworkElement View
    {
      get { return this.view; }
    }

    /// <summary>
    /// Needs a prior Init: viewModel is null before Init and after an earlier Cleanup, so calling
    /// it then throws a NullReferenceException.
    /// </summary>
    public void Cleanup()
    {
      this.viewModel.Cleanup();
      this.viewModel = null;
      this.view = null;
    }

    /// <summary>
    /// Each call builds a new control and view model and binds them; the view model is assigned as
    /// DataContext only after the control exists.
    /// </summary>
    public void Init(ITableColorViewModel tableColorViewModel)
    {
      //Create View
      this.view = new TableColorControl();

      //Create ViewModel
      this.viewModel = new TableColorControlViewModel(tableColorViewModel);

      //Connect View with ViewModel
      this.view.DataContext = this.viewModel;
    }
  }

  /// <summary>
  /// This class contains the logic for a color table.
  /// </summary>
  [HelpTopicAttribute(HelpTopicId.TableColor)]
  public class TableColorControlViewModel : TableBaseControlViewModel<ITableRefColor, ITableItemRefColor, ITableItemColorViewModel, TableItemColorWrapperViewModel>
  {
    /// <summary>
    /// Identifiers given to the column wrappers in CreateColumns, listed in the order the columns
    /// are added there.
    /// </summary>
    private enum ColorColumns
    {
      IsShownSubItems,
      IsInGlobalStatus,
      Key,
      MainIndex,
      SubIndex,
      ColorPicker,
      Description
    }

    private TableDataGridBase dataGridControl;

    /// <summary>
    /// Expects a non-null grid: a value that differs from the current one is stored and then
    /// dereferenced to wire its PreviewDeleteItems to this view model's handler. Assigning the same
    /// grid again skips the rewiring.
    /// </summary>
    public TableDataGridBase DataGridControl
    {
      get { return this.dataGridControl; }
      set
      {
        if (!object.Equals(this.DataGridControl, value))
        {
          this.dataGridControl = value;
          this.dataGridControl.PreviewDeleteItems = this.PreviewDeleteItemsProperty;
        }
      }
    }

    [SuppressMessage("Style", "IDE0032:Use automatic property", Justification = "<Pending>")]
    public ListCollectionView ListCollectionView { get; }

    /// <summary>
    /// Initializes a new instance of the <see cref="TableColorControlViewModel"/> class.
    /// </summary>
    /// <param name="tableBaseViewModel"><see cref="ITableColorViewModel"/>Reference to the table repository.</param>
    public TableColorControlViewModel(ITableColorViewModel tableBaseViewModel)
      : base(tableBaseViewModel)
    {
      // Sorting by MainIndex and then SubIndex keeps sub-rows under their main row: rows (2,1),
      // (1,0) and (2,0) show as (1,0), (2,0), (2,1). The property names come from DummyItem
      // expressions.
      this.ListCollectionView = new ListCollectionView(this.InternalItems);
      this.ListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => this.DummyItem.ItemViewModel.MainIndex), ListSortDirection.Ascending));
      this.ListCollectionView.SortDescriptions.Add(new SortDescription(Property.NameOf(() => this.DummyItem.ItemViewModel.SubIndex), ListSortDirection.Ascending));

      // Live sorting moves a row when its MainIndex or SubIndex changes after it was added; it is
      // only switched on where the view supports it.
      if (this.ListCollectionView.CanChangeLiveSorting)
      {
        this.ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => this.DummyItem.ItemViewModel.MainIndex));
        this.ListCollectionView.LiveSortingProperties.Add(Property.NameOf(() => this.DummyItem.ItemViewModel.SubIndex));
        this.ListCollectionView.IsLiveSorting = true;
      }

      // Rows with IsVisible false, for example sub-rows of a collapsed main row, are left out, as
      // is any item that is not a color wrapper.
      this.ListCollectionView.Filter = item => item is TableItemColorWrapperViewModel wrapper && wrapper.IsVisible;
      // Live filtering on IsVisible lets collapsing or expanding a main row hide or show its
      // sub-rows without an explicit refresh.
      if (this.ListCollectionView.CanChangeLiveFiltering)
      {
        this.ListCollectionView.LiveFilteringProperties.Add(Property.NameOf(() => this.DummyItem.IsVisible));
        this.ListCollectionView.IsLiveFiltering = true;
      }

      // Replays the repository's current Items as one Add notification through the
      // collection-change handler, so the table starts with the items that already exist. The cast
      // throws if Items is not an IList.
      this.OnTableBaseItemsChanged(this, new System.Collections.Specialized.NotifyCollectionChangedEventArgs
        (System.Collections.Specialized.NotifyCollectionChangedAction.Add, (System.Collections.IList)this.TableBaseViewModel.Items));
      this.CreateColumns();
    }

    /// <inheritdoc/>
    public override void OnLanguageChanged()
    {
      base.OnLanguageChanged();
      // DataGridControl stays null until a grid is assigned, hence the null-conditional call.
      this.DataGridControl?.TranslationChanged();
    }

    /// <summary>
    /// Sealed because the constructor calls it, so no further subclass can replace it. Columns
    /// appear in the order they are added.
    /// </summary>
    internal override sealed void CreateColumns()
    {
      // Expander column bound to IsShownSubItems; it also receives the IsMainItem path so the cell
      // can tell main rows from sub-rows.
      this.ColumnsSource.Add(new ShowSubItemsColumnPropertyWrapper(ColorColumns.IsShownSubItems)
      {
        Binding = Property.NameOf(() => this.DummyItem.IsShownSubItems),
        IsMainItemBindingPath = Property.NameOf(() => this.DummyItem.IsMainItem),
        ColumnProperties =
        {
          CanUserResize = false,
          CanUserSort = false,
          CanCopyContent = false,
          TranslationToolTipKey = "TableBaseControlViewModel_ShowHideRegionColumn_ToolTip",
          IsAvailableInHeaderContextMenu = false,
        }
      });

      this.ColumnsSource.Add(new CheckBoxColumnPropertyWrapper(ColorColumns.IsInGlobalStatus)
      {
        Binding = Property.NameOf(() => this.DummyItem.IsInGlobalStatus),
        IconResource = "GsAttributeBoth16",
        ColumnProperties =
        {
          CanUserResize = false,
          CanUserSort = false,
          CanCopyContent = false,
          HeaderIconResource = "GsAttributeBoth16",
          TranslationToolTipKey = "GlobalStateFrontRearTooltipTables",
          IsAvailableInHeaderContextMenu = false
        }
      });

      // IsKeyColumnShown is read once here, when the column is built.
      this.ColumnsSource.Add(new TextColumnPropertyWrapper(ColorColumns.Key)
      {
        Binding = Property.NameOf(() => this.DummyItem.ItemViewModel.Key),
        CellProperties = { CanUserEdit = false },
        ColumnProperties =
        {
          LocalizedName = "KEY",
          TranslationToolTipKey = "Key",
          IsAvailableInHeaderContextMenu = false,
          IsVisible = IsKeyColumnShown,
        }
      });

      // Read-only index columns; MainIndex and SubIndex are also the view's sort keys.
      this.ColumnsSource.Add(new TextColumnPropertyWrapper(ColorColumns.MainIndex)
      {
        Binding = Property.NameOf(() => this.DummyItem.ItemViewModel.MainIndex),
        CellProperties = { CanUserEdit = false },
        ColumnProperties =
        {
          LocalizedName = "MainIndex",
          TranslationToolTipKey = "MainIndexTooltip"
        }
      });

      this.ColumnsSource.Add(new TextColumnPropertyWrapper(ColorColumns.SubIndex)
      {
        Binding = Property.NameOf(() => this.DummyItem.ItemViewModel.SubIndex),
        CellProperties = { CanUserEdit = false },
        ColumnProperties =
        {
          LocalizedName = "SubIndex",
          TranslationToolTipKey = "SubIndexTooltipTables",
        }
      });

      // The button runs the row's ChangeColorCommand with empty binding and parameter paths.
      // Sorting this column orders rows by IsUsed, not by color, and its width is fixed at 34.
      this.ColumnsSource.Add(new ButtonColumnPropertyWrapper(ColorColumns.ColorPicker)
      {
        Binding = string.Empty,
        CommandParameterPath = string.Empty,
        CommandPath = Property.NameOf(() => this.DummyItem.ChangeColorCommand),
        ButtonTemplate = DataGridCellDataTemplateResource.ColorPickerButtonDataTemplate,
        ColumnProperties =
        {
          IsAvailableInHeaderContextMenu = false,
          CanUserResize = false,
          TranslationToolTipKey = "ColorTooltipTables",
          Width = new DataGridLength(34),
          SortMemberPath = Property.NameOf(() => this.DummyItem.ItemViewModel.IsUsed),
        }
      });

      // Unlike Key and the two index columns, Description sets no CanUserEdit = false.
      this.ColumnsSource.Add(new TextColumnPropertyWrapper(ColorColumns.Description)
      {
        Binding = Property.NameOf(() => this.DummyItem.ItemViewModel.Description),
        ColumnProperties =
        {
          TranslationKey = "DescriptionHeaderTables",
          TranslationToolTipKey = "DescriptionTooltipTables"
        }
      });
    }

    /// <inheritdoc />
    protected override void CopyDataItemToItem(ITableItemRefColor clipboardItem, TableItemColorWrapperViewModel wrapperItem)
    {
      // Pasting copies only Description and ItemColor; the target row keeps its Key, MainIndex and
      // SubIndex.
      wrapperItem.ItemViewModel.Description = clipboardItem.Description;
      wrapperItem.ItemViewModel.ItemColor = clipboardItem.ItemColor;
    }

    /// <inheritdoc/>
    protected override string GetCopyPasteFormat()
    {
      // Format name under which this table's rows are copied and pasted.
      return "TableColorIndex";
    }

    protected override System.Collections.Generic.IList<TableItemColorWrapperViewModel> GetItemsForSorting()
    {
      // Returns a new list, so callers can reorder it without changing InternalItems.
      return this.InternalItems.ToList();
    }

    /// <inheritdoc />
    protected override TableItemColorWrapperViewModel OnItemAdded(ITableItemColorViewModel newItem)
    {
      // Each new repository item gets a wrapper whose parent is this view model.
      return new TableItemColorWrapperViewModel(this, newItem);
    }

    /// <inheritdoc />
    protected override void SetParentToItem(TableItemColorWrapperViewModel newWrapper)
    {
      newWrapper.SetParent(this);
    }
  }
}
