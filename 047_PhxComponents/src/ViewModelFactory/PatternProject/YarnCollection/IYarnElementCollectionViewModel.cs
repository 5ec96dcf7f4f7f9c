/*
 * Declares the view model that gathers all yarn elements of a pattern project into four bindable
 * read-only lists: types, textures, carriers and platings. Elements can be fetched per kind by
 * Key16, or across kinds by YarnKey or by their data object, and GetAllYarnElements enumerates
 * them together. Cleanup comes from ICleanup. Bitmap and stitch geometry model changes are raised
 * on the collection with the affected element as argument.
 */
using Phx.Components.Data;
using Phx.Components.Data.PatternData;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.Infrastructure;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.PatternProject.YarnCollection;

public interface IYarnElementCollectionViewModel
    : INotifyPropertyChanged
    , ICleanup
{
    event EventHandler<EventArgs<IYarnElementViewModel>> YarnElementBitmapChanged;
    event EventHandler<EventArgs<IYarnElementViewModel>> StitchGeometryModelChanged;

    /// <summary>
    /// Refreshes the texts of the collection and its elements after the language changed.
    /// </summary>
    void ChangeLanguage();

    ReadOnlyObservableCollection<IYarnTypeViewModel> YarnTypeCollection { get; }
    ReadOnlyObservableCollection<IYarnTextureViewModel> YarnTextureCollection { get; }
    ReadOnlyObservableCollection<IYarnCarrierViewModel> YarnCarrierCollection { get; }
    ReadOnlyObservableCollection<IYarnPlatingViewModel> YarnPlatingCollection { get; }

    IEnumerable<IYarnElementViewModel> GetAllYarnElements();
    IYarnTypeViewModel GetYarnTypeViewModel(Key16 key);
    IYarnTextureViewModel GetYarnTextureViewModel(Key16 key);
    IYarnPlatingViewModel GetYarnPlatingViewModel(Key16 key);
    IYarnCarrierViewModel GetYarnCarrierViewModel(Key16 key);
    IYarnElementViewModel GetYarnElementViewModel(YarnKey yarnKey);
    IYarnElementViewModel GetYarnElementViewModel(IYarnBaseElementData yarnBaseElementData);
    IYarnElementCollection YarnElementCollection { get; }

    IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

    /// <summary>
    /// Takes a read-only list of keys naming the yarns whose bitmaps are to be refreshed.
    /// </summary>
    void UpdateYarnBitmaps(IReadOnlyList<YarnKey> changedYarns);
}
