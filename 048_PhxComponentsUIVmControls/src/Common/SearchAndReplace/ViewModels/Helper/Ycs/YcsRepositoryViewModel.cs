using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Media;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.State;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Native;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.StaticRepositories.RasterImageControlDataKind;
using static Phx.Components.ViewModelFactory.ViewModel;

namespace Phx.Components.UI.VmControls.Common.SearchAndReplace.ViewModels.Helper.Ycs;

/// <summary>
/// Class to handle a YCS repository.
/// </summary>
/// <seealso cref="BindingBase" />
/// <seealso cref="IRepository{TItem}" />
public class YcsRepositoryViewModel : BindingBase, IRepository<YcsItemViewModel>
{
    /// <summary>
    /// Initializes a new instance of the <see cref="YcsRepositoryViewModel"/> class.
    /// </summary>
    /// <param name="tableColorViewModel">The <see cref="ITableColorViewModel"/>.</param>
    public YcsRepositoryViewModel(ITableColorViewModel tableColorViewModel)
    {
        // Name, icons and colour of the group come from the shared YCs control-data kind, so they
        // match how yarn carriers are shown elsewhere.
        IRasterImageControlDataKindItemViewModel rasterImageControlDataKindItemViewModel = Factory.GetRasterImageControlDataKindViewModel()
            .GetItem(RasterImageControlDataKind.Ycs);

        this.DisplayName = rasterImageControlDataKindItemViewModel.DisplayText;
        this.IconResource = rasterImageControlDataKindItemViewModel.IndicatorIconResource;
        this.IconWhiteResource = rasterImageControlDataKindItemViewModel.IndicatorWhiteIconResource;
        this.BackgroundColor = rasterImageControlDataKindItemViewModel.IndicatorColor;

        this.InternalItems = [];
        foreach (ITableItemColorViewModel item in tableColorViewModel.Items)
        {
            // Only top-level yarn carrier colours are listed; sub-items and other colour types are
            // skipped.
            if (item.ColorType == TableColorTypes.YarnCarrierColor && !item.IsSubItem)
            {
                this.InternalItems.Add(new YcsItemViewModel(item));
            }
        }

        // The read-only view wraps InternalItems, so later changes to InternalItems show up in
        // Items.
        this.Items = new ReadOnlyObservableCollection<YcsItemViewModel>(this.InternalItems);
    }

    /// <summary>
    /// Gets the background color.
    /// </summary>
    public Color BackgroundColor { get; set; }

    /// <summary>
    /// Gets the display name.
    /// </summary>
    public string DisplayName { get; set; }

    /// <summary>
    /// Gets the icon resource.
    /// </summary>
    public string IconResource { get; set; }

    /// <summary>
    /// Gets the icon resource white.
    /// </summary>
    public string IconWhiteResource { get; set; }

    /// <summary>
    /// Gets the internal items collection.
    /// </summary>
    public ObservableCollection<YcsItemViewModel> InternalItems { get; }

    /// <summary>
    /// Gets the items.
    /// </summary>
    public ReadOnlyObservableCollection<YcsItemViewModel> Items { get; }

    /// <summary>
    /// Updates the used items.
    /// </summary>
    /// <param name="stateData">The <see cref="IStateDataBase"/>.</param>
    public void UpdateUsedItems(IStateDataBase stateData)
    {
        // Rows are copied into a list first, so later changes to the state's rows do not affect
        // this loop.
        List<IRowData> rows = [.. stateData.Rows];
        List<Key16> usedItems = [];
        foreach (IRowData row in rows)
        {
            // Rows without YCs control data are expected to give an empty set from GetOrDefault,
            // adding nothing.
            foreach (IControlDataYc controlDataYc in row.GetOrDefault<IControlDataYcs>(ControlDataKind.Ycs))
            {
                usedItems.Add(controlDataYc.YcColorKey);
            }
        }

        // Duplicates are removed, since the same carrier is often used in many rows; the flags
        // below are the same either way.
        usedItems = [.. usedItems.Distinct()];

        foreach (YcsItemViewModel itemViewModel in this.InternalItems)
        {
            // Every item is set, true or false, so items no longer used are cleared as well as
            // used ones marked.
            itemViewModel.IsUsedInPattern = usedItems.Any(itm => itm.Equals(itemViewModel.InnerTableItemColorViewModel.Key));
        }
    }
}
