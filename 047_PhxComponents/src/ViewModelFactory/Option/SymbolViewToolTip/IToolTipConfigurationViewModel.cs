/*
 * Describes one tooltip configuration: name, threshold as a number or a stitch count against a
 * reference type, title style, unit, and a read-only item collection changed through AddItem and
 * RemoveItem.
 */
using System;
using Phx.Components.ViewModelFactory.Base;
using System.ComponentModel;
using System.Collections.ObjectModel;

namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip
{
  public interface IToolTipConfigurationViewModel :
    INotifyPropertyChanged
  {
    string Name { get; set; }
    double ThresholdNumeric { get; set; }
    ToolTipConfigurationThresholdType ThresholdReferenceType { get; set; }
    ushort ThresholdStitch { get; set; }
    ToolTipConfigurationTitleType TitleType { get; set; }
    ReadOnlyObservableCollection<IToolTipConfigurationItemViewModel> ToolTipConfigurationCollection { get; }
    ToolTipConfigurationType Type { get; }
    ToolTipConfigurationUnit Unit { get; set; }

    void AddItem(IToolTipConfigurationItemViewModel newItem);
    IToolTipConfigurationItemViewModel CreateItem();
    void RemoveItem(IToolTipConfigurationItemViewModel itemToRemove);

    /// <summary>
    /// Carries a ToolTipConfigurationViewModelProperties value; its six members match the six
    /// settable properties, while read-only Type and the collection have none.
    /// </summary>
    event EventHandler<ToolTipConfigurationViewModelProperties> PropertyChangedEvent;
  }
}
