/*
 * Builds the multi-system color list by combining color-table items with the separate multi-system
 * color table. Init attaches to the multi-system table, and its Add and Remove changes are mapped
 * to the color item with the same key and passed to OnItemAdded or OnItemRemoved. Main colors
 * become ColorElementItem entries, while sub colors are attached to the entry sharing their
 * MainIndex. Cleanup detaches from the multi-system table before the base cleanup runs.
 */
using System.Collections.Specialized;
using System.Linq;
using Phx.Components.Business;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.MultiSystemColorRef;

namespace Phx.Components.UI.VmControls.Common.ColorSelection.MultiSystem
{
  public class MultiSystemColorControlViewModel : ColorBaseViewModel<ColorElementItem>
  {
    #region Constructors

    public MultiSystemColorControlViewModel(IPatternProjectDataViewModel patternProjectDataViewModel,
      bool isWithGlobalStatusSynchronized, DrawingAttributeKind drawingAttributeKindInGlobalStatus)
      : base(patternProjectDataViewModel, isWithGlobalStatusSynchronized, drawingAttributeKindInGlobalStatus)
    {
    }

    #endregion

    #region Public Properties

    public ITableMultiSystemColorViewModel MultiSystemColorViewModel { get; private set; }

    #endregion

    #region Public Methods and Operators

    public override void Cleanup()
    {
      // Requires Init to have set MultiSystemColorViewModel; the handler is removed before the
      // base class releases its elements.
      MultiSystemColorViewModel.Items.RemoveCollectionChanged(OnMultiSystemColorCollectionChanged);
      base.Cleanup();
    }

    #endregion

    #region Methods

    protected override void Init()
    {
      // Detach from the previous table first, so repeated Init calls never leave a handler on an
      // old table or add a second one to the same table.
      MultiSystemColorViewModel?.Items.RemoveCollectionChanged(OnMultiSystemColorCollectionChanged);
      MultiSystemColorViewModel = PatternProjectDataViewModel.TableMultiSystemColorViewModel;
      MultiSystemColorViewModel.Items.AddCollectionChanged(OnMultiSystemColorCollectionChanged);
    }

    protected override void OnItemAdded(ITableItemColorViewModel newItem)
    {
      // Only multi-system colors are handled; other color types are ignored here.
      if (newItem.Key.GetTableColorType() == TableColorTypes.MultiSystemColor)
      {
        if (newItem.IsSubItem)
        {
          //  search up
          var parentItem = Items.FirstOrDefault(itm => itm.MainItem.MainIndex == newItem.MainIndex);
          // A sub item whose parent element does not exist yet is dropped.
          parentItem?.AddSubItem(newItem);
        }
        else
        {
          var multiSystemColorViewModel =
            MultiSystemColorViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(newItem.Key));
          // A main item appears only once the multi-system table holds the same key.
          if (multiSystemColorViewModel != null)
          {
            var colorElement = new ColorElementItem(this, newItem);
            Items.Add(colorElement);
          }
        } 
      }
    }

    private void OnMultiSystemColorCollectionChanged(object sender, NotifyCollectionChangedEventArgs eventArgs)
    {
      switch (eventArgs.Action)
      {
        case NotifyCollectionChangedAction.Add:
          if (eventArgs.NewItems != null)
          {
            foreach (var newItem in eventArgs.NewItems.OfType<ITableItemMultiSystemColorViewModel>())
            {
              // Each changed multi-system entry is translated into the color-table item of the
              // same key, so the shared add and remove logic works on color items.
              var colorItem = GetColorItemViewModelByKey(newItem.Key);
              OnItemAdded(colorItem);
            }
          }
          break;
        case NotifyCollectionChangedAction.Remove:
          if (eventArgs.OldItems != null)
          {
            foreach (var itemToRemove in eventArgs.OldItems.OfType<ITableItemMultiSystemColorViewModel>())
            {
              var colorItem = GetColorItemViewModelByKey(itemToRemove.Key);
              OnItemRemoved(colorItem);
            }
          }
          break;
      }
    }

    #endregion
  }
}
