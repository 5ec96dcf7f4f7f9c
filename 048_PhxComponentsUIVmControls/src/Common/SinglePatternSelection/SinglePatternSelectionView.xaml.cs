/*
 * A view and its view model let the user tick single patterns from a pattern collection. The view
 * model builds one SinglePatternItem per entry of the collection's AllSinglePatternCollection the
 * first time Items is read, then caches that array. Assigning a new collection drops the cache, so
 * the next read rebuilds the list against it. SelectedSinglePatternDataViewModels reports the
 * ticked entries, and Cleanup clears each item's selection callback.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Data;

using Phx.Components.UI.BasicControls.Converter;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.SinglePattern;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Controls.DataGrid;
using Phx.Components.UI.VmControls.Common.PatternCollectionNavigator;
using Phx.Components.Infrastructure;
using Phx.Extensions;
using BindingBase = Phx.Components.UI.BasicControls.BaseClasses.BindingBase;

namespace Phx.Components.UI.VmControls.Common.SinglePatternSelection
{
  /// <summary>
  /// Interaktionslogik für SinglePatternSelectionView.xaml
  /// </summary>
  public partial class SinglePatternSelectionView : UserControlBase
  {
    public SinglePatternSelectionView()
    {
      InitializeComponent();
    }
  }

  public class SinglePatternSelectionViewModel : BindingBase, ICleanup
  {
    public SinglePatternItem[] Items
    {
      get
      {
        // Lazy build: CreateItems needs PatternCollectionViewModel and its
        // CurrentSinglePatternDataViewModel to be set by the time Items is first read.
        if (singlePatternItems == null)
        {
          singlePatternItems = CreateItems();
        }
        return singlePatternItems;
      }
    }

    private SinglePatternItem[] singlePatternItems;

    private IPatternCollectionViewModel patternCollectionViewModel;
    public IPatternCollectionViewModel PatternCollectionViewModel
    {
      get => patternCollectionViewModel;
      set
      {
        patternCollectionViewModel = value;
        // Clearing the cache stops stale items from the old collection being returned.
        singlePatternItems = null;
      }
    }

    public ISinglePatternDataViewModel[] SelectedSinglePatternDataViewModels
    {
      get
      {
        // Reads through Items, so the list is built if Items has never been read since the collection
        // was set.
        return Items.Where(item => item.IsSelected).Select(item => item.SinglePatternDataViewModel).ToArray();
      }
    }

    private SinglePatternItem[] CreateItems()
    {
      List<SinglePatternItem> singlePatternItems = new List<SinglePatternItem>();

      foreach (var singlePatternDataViewModel in patternCollectionViewModel.AllSinglePatternCollection)
      {
        // Items are matched by Name, so every entry that shares the current pattern's name starts
        // out ticked.
        var item = new SinglePatternItem(singlePatternDataViewModel, OnItemSelectionChanged)
        {
          IsSelected = singlePatternDataViewModel.Name == patternCollectionViewModel.CurrentSinglePatternDataViewModel.Name
        };
        singlePatternItems.Add(item);
      }

      return singlePatternItems.ToArray();
    }

    /// <summary>
    /// The setter ignores the returned value, so ticking an item has no effect beyond its own
    /// property change.
    /// </summary>
    private bool OnItemSelectionChanged()
    {
      return true;
    }

    #region ICleanup Members

    public void Cleanup()
    {
      // Reading Items here builds the list if it was never read, which needs a collection to be
      // set.
      Items.ForEach(itm => itm.Cleanup());
    }

    #endregion


    public class SinglePatternItem : BindingBase, ICleanup
    {
      private Func<bool> selectionChange;

      private bool isSelected;
      public bool IsSelected
      {
        get => isSelected;
        set
        {
          // The callback only fires on a real change, so assigning the same value is silent.
          if (isSelected != value)
          {
            isSelected = value;
            OnAutoPropertyChanged();
            selectionChange();
          }
        }
      }

      #region Constructor

      public SinglePatternItem(ISinglePatternDataViewModel singlePatternDataViewModel, Func<bool> selectionChange)
      {
        this.SinglePatternDataViewModel = singlePatternDataViewModel;
        this.selectionChange = selectionChange;
      }

      #endregion

      #region Properties

      public ISinglePatternDataViewModel SinglePatternDataViewModel { get; }

      #endregion

      #region ICleanup Members

      public void Cleanup()
      {
        selectionChange = null;
      }

      #endregion
    }
  }
}
