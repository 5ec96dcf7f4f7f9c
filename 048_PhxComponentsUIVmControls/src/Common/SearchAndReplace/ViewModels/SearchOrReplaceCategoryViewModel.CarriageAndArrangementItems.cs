/*
 * Fills a caller-supplied list with the search-and-replace entries of one category (carriage
 * speed, carriage direction or colour arrangement) taken from the pattern project data, and stores
 * that category's source as Repository. The carriage speed and colour arrangement sources also get
 * OnRepositoryChanged hooked to their item collections.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;
using Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Components.ViewModelFactory.PatternProject.ColorArrangeElementCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.ControlDataRepositories.CarriageDirection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.CarriageSpeedRef;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels;

public partial class SearchOrReplaceCategoryViewModel : BindingBase, ICleanup
{
    #region Search&Replace
    private void InitCarriageSpeed(ICollection<IRepositoryBindingBase> list)
    {
        var repository = PatternProjectDataViewModel.TableCarriageSpeedViewModel;

        // Items are appended and the list is not cleared here, so the caller decides whether it
        // starts empty.
        foreach (var item in repository.Items)
        {
            list.Add(item);
        }

        // Removing the handler before adding it keeps it attached only once, even if this runs
        // again for the same repository.
        repository.Items.RemoveCollectionChanged(OnRepositoryChanged);
        repository.Items.AddCollectionChanged(OnRepositoryChanged);

        Repository = repository;
    }

    private void InitCarriageDirection(ICollection<IRepositoryBindingBase> list)
    {
        var repository = PatternProjectDataViewModel.ControlDataCarriageDirectionViewModel;

        // The explicit loop type casts each editable item, so an item of any other type throws
        // InvalidCastException; no change handler is hooked for this category.
        foreach (IControlDataItemCarriageDirectionViewModel item in repository.CreateNewEditableItems())
        {
            list.Add(item);
        }

        Repository = repository;
    }
    #endregion

    private void InitColorArrangement(ICollection<IRepositoryBindingBase> list)
    {
        foreach (var item in PatternProjectDataViewModel.ColorArrangementCollectionViewModel.Collection)
        {
            // Each element is wrapped, so the list holds wrappers rather than the collection's own
            // items.
            list.Add(new SearchAndReplaceColorArrangeElementItemViewModel(item));
        }

        PatternProjectDataViewModel.ColorArrangementCollectionViewModel.Collection.AddCollectionChanged(OnRepositoryChanged);

        Repository = PatternProjectDataViewModel.ColorArrangementCollectionViewModel;
        IsColorArrangeElement = true;
    }
}
