/*
 * Holds symbol view tooltip settings: four on/off switches and three tooltip configurations named
 * after the three ToolTipConfigurationType values, plus a settable current type and a read-only
 * current configuration. Changes surface through INotifyPropertyChanged and through
 * PropertyChangedEvent. Settings move through inter-process data, and defaults can be loaded per
 * configuration type.
 */
using System;
using Phx.Components.ViewModelFactory.Base;
using System.ComponentModel;

namespace Phx.Components.ViewModelFactory.Option.SymbolViewToolTip
{
   public interface ISymbolViewToolTipOptionViewModel : INotifyPropertyChanged
   {
      /// <summary>
      /// Carries a SymbolViewToolTipOptionProperties value, whose five members match the four
      /// switches and the current configuration.
      /// </summary>
      event EventHandler<SymbolViewToolTipOptionProperties> PropertyChangedEvent;

      IToolTipConfigurationViewModel DotConfigurationViewModel { get; }
      IToolTipConfigurationViewModel CommaConfigurationViewModel { get; }
      IToolTipConfigurationViewModel MinusConfigurationViewModel { get; }

      bool IsSymbolViewToolTipActive { get; set; }
      bool IsKnittingElementPreviewActive { get; set; }
      bool IsSymbolViewControlDataToolTipActive { get; set; }
      bool IsControlDataKnittingElementPreviewActive { get; set; }
      ToolTipConfigurationType CurrentConfigurationType { get; set; }

      IToolTipConfigurationViewModel CurrentConfiguration { get; }

      void SaveToInterProcessData();
      void LoadDefaultConfiguration(ToolTipConfigurationType toolTipConfigurationType);
      void LoadFromInterProcessData();
   }
   
}
