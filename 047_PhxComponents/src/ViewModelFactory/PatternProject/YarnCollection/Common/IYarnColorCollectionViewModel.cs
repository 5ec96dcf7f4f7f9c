/*
 * Declares the view model for a yarn element's set of color combinations, exposing the underlying
 * data, the owning yarn element and a bindable read-only list of combinations. Combinations can be
 * found by yarn key or by color variant number. The selected variant drives a preview bitmap, and
 * PreviewColorVariantChanged signals when that preview changes.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using Phx.Components.Data.PatternData.Yarn.Common;
using Phx.Components.Data.PatternData.Yarn.Elements;
using Phx.Components.ViewModelFactory.Base;
using System;
using System.Windows.Media.Imaging;
using Phx.Components.Data.PatternData.Yarn;

namespace Phx.Components.ViewModelFactory.PatternProject.YarnCollection.Common;

public interface IYarnColorCollectionViewModel
    : IRepositoryBindingBase, INotifyPropertyChanged
{
    IYarnColorCollectionData YarnColorCollectionData { get; }
    IYarnElementViewModel YarnElementViewModel { get; }
    ReadOnlyObservableCollection<IYarnColorCombinationViewModel> YarnColorCombinationCollection { get; }
    IYarnColorCombinationViewModel GetCombinationByYarnKey(YarnKey yarnKey);
    IYarnColorCombinationViewModel GetCombinationByColorVariant(int colorVariant);

    int SelectedColorVariant { get; set; }
    bool IsColorsFromPatternActive { get; set; }
    bool IsColorsFromTextureActive { get; set; }

    /// <summary>
    /// Validity can be checked by yarn key or by variant number, the same two ways a combination
    /// can be looked up.
    /// </summary>
    bool GetIsColorCombinationValidByYarnKey(YarnKey yarnKey);
    bool GetIsColorCombinationValid(int colorVariant);

    void SetTransparentActive();

    event EventHandler PreviewColorVariantChanged;
    BitmapSource GetSelectedColorVariantPreview();
}
