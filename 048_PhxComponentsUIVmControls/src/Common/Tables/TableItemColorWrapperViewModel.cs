/*
 * Wraps one color table item as a grid row and adds row state the item lacks: whether a main row's
 * sub-rows are shown and whether the row itself is visible. Most members need the parent
 * TableColorControlViewModel. Expanding or collapsing a main row walks the parent's InternalItems
 * and sets IsVisible on its sub-rows, which the parent's filtered view then shows or hides. Color
 * changes raised by the item become change notifications for TwistedThreadBrush, which is rebuilt
 * from the item color on every read.
 */
using System;
using System.Linq;
using Phx.Components.Base;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Helpers;
using Phx.Components.UI.VmControls.Common.Tables.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using System.Windows.Media;

namespace Phx.Components.UI.VmControls.Common.Tables
{
  /// <summary>
  /// Wrapper class for color tables.
  /// </summary>
  public class TableItemColorWrapperViewModel : TableItemBaseWrapperViewModel<ITableItemRefColor, ITableItemColorViewModel>
  {
    /// <summary>
    /// Subscribes after base initialization; Cleanup removes the same handler.
    /// </summary>
    internal override void InitItemViewModel()
    {
      base.InitItemViewModel();
      this.ItemViewModel.ItemChanged += this.OnItemChanged;
    }

    public override void Cleanup()
    {
      base.Cleanup();
      this.ItemViewModel.ItemChanged -= this.OnItemChanged;
    }

    /// <summary>
    /// Only ItemColor changes are forwarded; all other item properties are ignored here.
    /// </summary>
    private void OnItemChanged(object sender, EventArgs<TableItemRefColorProperties> e)
    {
      if (e.Argument == TableItemRefColorProperties.ItemColor)
      {
        this.OnPropertyChanged(() => this.TwistedThreadBrush);
      }
    }

    /// <summary>
    /// Both start as true, so rows begin expanded and visible.
    /// </summary>
    private bool isShownSubItems = true;
    private bool isVisible = true;

    /// <summary>
    /// Initializes a new instance of the <see cref="TableItemColorWrapperViewModel"/> class.
    /// </summary>
    /// <param name="parentViewModel">Parent ViewModel.</param>
    /// <param name="itemViewModel">New View Model.</param>
    public TableItemColorWrapperViewModel(TableColorControlViewModel parentViewModel, ITableItemColorViewModel itemViewModel)
      : base(itemViewModel, true)
    {
      this.ParentViewModel = parentViewModel;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="TableItemColorWrapperViewModel"/> class.
    /// </summary>
    /// <remarks>Constructor only for design data.</remarks>
    public TableItemColorWrapperViewModel()
    {
    }

    public bool HasShowAbleSubItems
    {
      get { return this.ItemViewModel.HasSubItems; }
    }

    /// <inheritdoc/>
    public override bool IsInGlobalStatus
    {
      get
      {
        return base.IsInGlobalStatus;
      }

      set
      {
        // Does nothing when the value is unchanged; otherwise it stores it and then notifies the
        // parent through SetItemToGlobalStatus.
        if (this.IsInGlobalStatus != value)
        {
          base.IsInGlobalStatus = value;
          this.ParentViewModel.SetItemToGlobalStatus(this);
        }
      }
    }

    public bool IsMainItem
    {
      get { return !this.ItemViewModel.IsSubItem; }
    }

    public bool IsShownSubItems
    {
      get
      {
        return this.isShownSubItems;
      }
      set
      {
        if (this.isShownSubItems != value)
        {
          this.isShownSubItems = value;

          // Every sub-row that shares this row's MainIndex copies the new state into IsVisible.
          // Collapsing main row 3 hides (3,1) and (3,2) but not (4,1); the main row itself stays
          // visible.
          foreach (var itm in this.ParentViewModel.InternalItems.Where(itm => itm.ItemViewModel.MainIndex == this.ItemViewModel.MainIndex && itm.ItemViewModel.IsSubItem))
          {
            itm.IsVisible = this.IsShownSubItems;
          }

          this.OnAutoPropertyChanged();
        }
      }
    }

    public bool IsVisible
    {
      get { return this.isVisible; }
      set
      {
        if (this.IsVisible != value)
        {
          this.isVisible = value;
          this.OnAutoPropertyChanged();
        }
      }
    }

    public override DataColor ItemColor
    {
      get { return this.ItemViewModel.ItemColor; }

      set
      {
        // Writes through to the item and raises no property change here; the item's ItemColor
        // event then refreshes TwistedThreadBrush.
        if (this.ItemColor != value)
        {
          this.ItemViewModel.ItemColor = value;
        }
      }
    }

    public TableColorControlViewModel ParentViewModel { get; private set; }

    /// <summary>
    /// Plain auto-property kept on the wrapper and not passed to the item.
    /// </summary>
    public override ushort SortIndex { get; set; }

    public DrawingBrush TwistedThreadBrush
    {
      get
      {
        // Creates the brush anew from the current item color on every read.
        return TableColorBrushCreator.GetTwistedThreadBrush(this.ItemViewModel.ItemColor);
      }
    }

    public void SetParent(TableColorControlViewModel tableColorControlViewModel)
    {
      this.ParentViewModel = tableColorControlViewModel;
    }

    /// <inheritdoc/>
    protected override System.Collections.Generic.IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefColor, ITableItemColorViewModel>> GetInternalItems()
    {
      // Sibling rows and the maximum sort index both come from the parent, so both methods need a
      // non-null ParentViewModel.
      return this.ParentViewModel.InternalItems;
    }

    /// <inheritdoc/>
    protected override int GetMaxSortIndex()
    {
      return this.ParentViewModel.GetMaxSortIndex();
    }
  }
}
