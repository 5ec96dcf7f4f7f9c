using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base;

namespace Phx.Components.ViewModelFactory.StaticRepositories.RasterImageBackgroundMode;

/// <summary>
/// Repository of every background mode, one item per enum member in declaration order.
/// </summary>
public class RasterImageBackgroundModeViewModel : StaticRepository<IRasterImageBackgroundModeItemViewModel, Native.RasterImageBackgroundMode>,
    IRasterImageBackgroundModeViewModel
{
    #region Constructors and Destructor

    public RasterImageBackgroundModeViewModel()
    {
        InternalItems = new AsyncObservableCollection<IRasterImageBackgroundModeItemViewModel>();

        // New enum members appear automatically, but get no icon until SetFixedProperties handles
        // them.
        foreach (Native.RasterImageBackgroundMode item in Enum.GetValues(typeof(Native.RasterImageBackgroundMode)))
        {
            InternalItems.Add(CreateNewItem(item));
        }

    }

    #endregion

    #region Public Methods

    /// <summary>
    /// Returns a new list each call: every allowed mode in repository order (another version put its
    /// TransparentKnittingElement first). Callers may change the returned list without touching the repository.
    /// </summary>
    public IList<IRasterImageBackgroundModeItemViewModel> GetItemsForDesignViewConfiguration()
    {
        List<IRasterImageBackgroundModeItemViewModel> modesForDesignConfiguration = new List<IRasterImageBackgroundModeItemViewModel>()
        {
            // InternalItems.FirstOrDefault(itm=>itm.Value == Native.RasterImageBackgroundMode.TransparentKnittingElement) (other version: RasterImageBackgroundMode holds no TransparentKnittingElement)

        };


        // OfType keeps only the concrete item class, since IsAllowedForViewConfiguration is read
        // from it.
        modesForDesignConfiguration.AddRange(InternalItems.OfType<RasterImageBackgroundModeItemViewModel>()
            .Where(ct => ct.IsAllowedForViewConfiguration).ToList());

        return modesForDesignConfiguration;
    }

    /// <summary>
    /// The design list (another version appended its YarnCarrierColorBase last, offered only in the
    /// technic configuration).
    /// </summary>
    public IList<IRasterImageBackgroundModeItemViewModel> GetItemsForTechnicViewConfiguration()
    {
        var items = GetItemsForDesignViewConfiguration();
        // items.Add(InternalItems.FirstOrDefault(itm => itm.Value == Native.RasterImageBackgroundMode.YarnCarrierColorBase)); (other version: RasterImageBackgroundMode holds no YarnCarrierColorBase)
        return items;
    }

    #endregion

    #region Methods

    internal sealed override IRasterImageBackgroundModeItemViewModel CreateNewItem(Native.RasterImageBackgroundMode value)
    {
        return new RasterImageBackgroundModeItemViewModel(value);
    }

    protected override void SetBaseInformation()
    {
    }

    #endregion
}
