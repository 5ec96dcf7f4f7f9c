/*
 * Base for the view models of one table row's parameter groups. It holds the owning
 * TableItemColorParameterViewModel and shares two knitting-element helpers with derived classes.
 * GetDefaultKnittingElement resolves a value through a fallback chain: the row itself, then its
 * main item, then the table's DefaultItem. OnKnittingElementChanged pushes a change from a default
 * or main row down to the rows that inherit from it.
 */
using System;
using System.Linq;
using Phx.Components.Data.PatternData;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef;
using Phx.Components.ViewModelFactory.PatternProject.RepositoryCollection;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.Parameter
{
  public abstract class BaseParameterViewModel : Phx.Components.ViewModelFactory.Base.RepositoryBindingBase
  {
    #region Fields

    #endregion

    #region Create and Destroy

    protected BaseParameterViewModel(Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.TableItemColorParameterViewModel internParentViewModel)
    {
        InternParentViewModel = internParentViewModel;
    }

    #endregion

    #region Properties
    /// <summary>
    /// Exposes the same object as InternParentViewModel, but only through its interface type.
    /// </summary>
    public Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.ITableItemColorParameterViewModel ParentViewModel => InternParentViewModel;
    public Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.TableItemColorParameterViewModel InternParentViewModel
    {
        get;
    }
    #endregion

    #region protected methods
    /// <summary>
    /// Returns the default for a KE-Parameter.
    /// If function returns null then the main item and after that the default item is taken.
    /// If this don`t exist then an empty KE-Parameter is taken. 
    /// </summary>
    /// <param name="func">The method which returns the KE-Parameter of an item.</param>
    /// <returns>The default KE-Parameter.</returns>
    protected Phx.Components.Data.PatternData.UnionKeKeyOrId GetDefaultKnittingElement(Func<Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.TableItemColorParameterViewModel, Phx.Components.Data.PatternData.UnionKeKeyOrId?> func)
    {
        // The chain starts with the row this view model belongs to, so a row's own non-null value
        // wins. For example, if this row yields null, its main item yields null, and DefaultItem
        // yields K, the result is K.
        var result = func(InternParentViewModel);
        if (result != null)
        {
          return result.Value;
        }
        // The main item is consulted only for sub items. If GetMainItem returns null, or the main
        // item also yields null, the lookup falls through to DefaultItem.
        if (InternParentViewModel.IsSubItem)
        {
          var main = InternParentViewModel.ParentViewModel.GetMainItem(InternParentViewModel);

          if (main != null)
          {
            result = func(main);
            if (result != null)
            {
              return result.Value;
            }
          }
        }

        // A direct cast, so a DefaultItem of another type throws rather than being skipped. A null
        // DefaultItem passes the cast and is skipped by the check below.
        var def = (Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.TableItemColorParameterViewModel)(InternParentViewModel.ParentViewModel.DefaultItem);
        if (def != null)
        {
          result = func(def);
          if (result != null)
          {
              return result.Value;
          }
        }
        // This is reached when every level yields null or is missing. The caller always gets a
        // value built from Guid.Empty, never null.
        return new Phx.Components.Data.PatternData.UnionKeKeyOrId(System.Guid.Empty);
    }
    /// <summary>
    /// On the value of a ke-id has changed. 
    /// </summary>
    /// <param name="getDefault">The method for the get default.</param>
    /// <param name="setTarget">The methode for the set default.</param>
    protected void OnKnittingElementChanged(Func<Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.TableItemColorParameterViewModel, Phx.Components.Data.PatternData.UnionKeKeyOrId> getDefault, Action<Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorParameterRef.TableItemColorParameterViewModel,Phx.Components.Data.PatternData.UnionKeKeyOrId> setTarget)
    {
        // A change on the default row reaches every non-default row in MyItems, main and sub items
        // alike. It then returns, so the main-item branch below never runs for the default row.
        if (InternParentViewModel.IsDefault)
        {
            foreach (var parameterViewModel in InternParentViewModel.ParentViewModel.MyItems.Where(itm => !itm.IsDefault))
            {
              parameterViewModel.UpdateParentKnittingElement(getDefault,setTarget);
            }
            return;
        }
        // A main row passes the change only to its own sub items. A row that is neither default
        // nor main propagates nothing.
        if (InternParentViewModel.IsMainItem)
        {
            var collection = InternParentViewModel.ParentViewModel.GetSubItems(InternParentViewModel);

            foreach (var parameterViewModel in collection)
            {
              parameterViewModel.UpdateParentKnittingElement(getDefault, setTarget);
            }
        }
    }

    #endregion

    #region RepositoryBindingBase
    public override void ChangeLanguage()
    {
        // Raising a notification for Translation lets bindings re-read their text after a language
        // switch.
        OnPropertyChanged(() => this.Translation);
    }

    #endregion
  }


}
