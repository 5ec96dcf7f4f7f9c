/*
 * Generic base that joins a table item view model with a region key, leaving derived classes to
 * supply the main node and the region node. HasRegionNode and the change notifications of
 * RegionKey depend on those two abstract properties. A new key therefore tells bindings to read
 * the region node and HasRegionNode again.
 */
using System;
using System.ComponentModel;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Base;
using Phx.Components.UI.RasterViews.ViewModels.ControlData.TableViewResource.Helper2;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownMainRef;

// ReSharper disable once CheckNamespace
namespace Phx.Components.UI.RasterViews.ViewModels.ControlData.ContextMenu.Derived 
{
  internal abstract class TableItemViewModelEx<TTableItemVm, TRegionNodeVm> : 
    BindingBase, IParameterTableItemViewModelEx
    where TTableItemVm : ITableItemRefBaseViewModel
    where TRegionNodeVm : IRepositoryBindingBase
  {
    #region Fields

    private Key16 regionKey;

    #endregion // Fields

    #region Constructors

    public TableItemViewModelEx(TTableItemVm tableItemViewModel, Key16 regionKey)
    {
      this.RegionKey = regionKey;
      this.TableItemViewModel = tableItemViewModel;
    }

    #endregion // Constructors


    #region Properties

    /// <summary>
    /// True when the derived class returns a region node that is not equal to the main node; a
    /// lookup that falls back to the main node gives false.
    /// </summary>
    public bool HasRegionNode
    {
      get { return !this.RegionNodeViewModel.Equals(this.MainNodeViewModel); }
    }

    /// <summary>
    /// TableItemViewModel is already of type TTableItemVm, so this cast returns the same object.
    /// </summary>
    public TTableItemVm SpecificTableItemViewModel
    {
      get { return (TTableItemVm) this.TableItemViewModel; }
    }  
    public Key16 RegionKey
    {
      get
      {
        return this.regionKey;
      }
      set
      {
        // Only the Key members are compared, so a value with an equal Key changes nothing and
        // raises no notification.
        if (this.regionKey.Key != value.Key)
        {
          this.regionKey = value;
          this.OnAutoPropertyChanged("RegionKey");
          // RegionNodeViewModel and HasRegionNode are computed from the key, so they get their own
          // notifications.
          this.OnPropertyChanged(() => this.RegionNodeViewModel);
          this.OnPropertyChanged(() => this.HasRegionNode);
        }
      }
    }
    public TTableItemVm TableItemViewModel { get; } 

    /// <summary>
    /// Exposes the same object under the base interface type that IParameterTableItemViewModelEx
    /// requires.
    /// </summary>
    ITableItemRefBaseViewModel IParameterTableItemViewModelEx.TableItemViewModel => this.TableItemViewModel;
    #endregion // Properties

    #region ITableItemViewModelEx Memebers

    public abstract TRegionNodeVm MainNodeViewModel { get; }
    public abstract TRegionNodeVm RegionNodeViewModel { get; }

    #endregion // ITableItemViewModelEx Memebers

    #region ILanguageService Memebers
    
    [EditorBrowsable(EditorBrowsableState.Never)]
    [Obsolete("Don't use it.")]
    public void ChangeLanguage()
    {
    }

    #endregion // ILanguageService Memebers
  }
}
