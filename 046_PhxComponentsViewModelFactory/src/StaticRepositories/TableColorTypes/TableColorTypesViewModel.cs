/*
 * Lists every defined TableColorTypes value as an item view model whose label is translated from
 * that value's name. The constructor fills InternalItems directly, with one CreateNewItem call per
 * enum value, and SetBaseInformation supplies the translated repository name.
 */
using System;

using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.TableColorTypes;

/// <summary>
/// <see cref="IStaticRepository{TItem}"/> for using e.g. in DataGrids for enumerating TableColorTypes
/// </summary>
public class TableColorTypesViewModel : StaticRepository<ITableColorTypesItemViewModel, Phx.Components.Data.PatternData.Tables.TableColorTypes>, ITableColorTypesViewModel
{
    /// <summary>
    /// Creates a new instance of <see cref="TableColorTypesViewModel"/>.
    /// </summary>
    public TableColorTypesViewModel()
    {
        // fill list with all TableColorTypes
        InternalItems = new Phx.Components.UI.BasicControls.BaseClasses.AsyncObservableCollection<ITableColorTypesItemViewModel>();
        // Enum.GetValues returns the values sorted by their underlying numbers, so the list
        // follows that numeric order rather than declaration order.
        foreach (Phx.Components.Data.PatternData.Tables.TableColorTypes item in Enum.GetValues(typeof(Phx.Components.Data.PatternData.Tables.TableColorTypes)))
        {
            InternalItems.Add(CreateNewItem(item));
        }
    }

    internal sealed override ITableColorTypesItemViewModel CreateNewItem(Phx.Components.Data.PatternData.Tables.TableColorTypes value)
    {
        // Each item builds its translated label in its own constructor.
        return new TableColorTypesItemViewModel(value);
    }

    /// <inheritdoc/>
    protected override void SetBaseInformation()
    {
        DisplayName = this.Translation["TableColorTypes"].ToString();
    }
}
