/*
 * Exposes five boolean search flags for a drawing option, bindable through the repository base and
 * reporting changes through INotifyPropertyChanged.
 */
using Phx.Components.ViewModelFactory.Base;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.Drawing.DrawingOptionItem;

public interface IDrawingOptionCommonSearchViewModel : IRepositoryBindingBase, INotifyPropertyChanged
{
    bool IsRegardRegionBorder { get; set; }
    bool IsSearchBackgroundColor { get; set; }
    bool IsSearchInOutShape { get; set; }
    bool IsSearchNeedleactionKe { get; set; }
    bool IsSearchSelection { get; set; }
}
