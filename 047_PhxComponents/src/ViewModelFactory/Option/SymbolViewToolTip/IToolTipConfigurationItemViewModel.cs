/*
 * Describes one tooltip line: category, ushort sort position, shown value kind and preview text,
 * with repository views of category and kind.
 */
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.Category;
using Phx.Components.ViewModelFactory.Option.SymbolViewToolTip.DrawingType;
using System;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip
{
  public interface IToolTipConfigurationItemViewModel :
    INotifyPropertyChanged
  {
    ToolTipConfigurationCategory Category { get; set; }
    ushort SortIndex { get; set; }
    /// <summary>
    /// Typed as System.Enum, so it accepts a value of any enum, such as the needle, control or
    /// drawing kinds.
    /// </summary>
    Enum Type { get; set; }
    string Preview { get; }

    IToolTipConfigurationCategoryItemViewModel CategoryViewModel { get; }
    IToolTipRepositoryItem TypeViewModel { get; }

    
  }
}
