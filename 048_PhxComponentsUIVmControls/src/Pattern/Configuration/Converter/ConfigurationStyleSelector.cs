/*
 * Chooses one of four XAML-assigned styles for a configuration entry by its item type, so one
 * items control can show global, order, single-pattern and single-pattern-group rows differently.
 */
using Phx.Components.UI.VmControls.Pattern.Configuration.Helper;
using Phx.Components.UI.VmControls.Pattern.Configuration.RegionizedConfiguration;
using System;
using System.Windows;
using System.Windows.Controls;

namespace Phx.Components.UI.VmControls.Pattern.Configuration.Converter
{
	public class ConfigurationStyleSelector : StyleSelector
	{
		public Style GlobalStyle { get; set; }
		public Style OrderStyle { get; set; }
		public Style SinglePatternStyle { get; set; }
		public Style SinglePatternGroupStyle { get; set; }

		public override Style SelectStyle(object item, DependencyObject container)
		{
			if (item is ConfigurationRegionInfoViewModel cfg)
			{
				switch (cfg.ItemType)
				{
					case ConfigurationItemType.Global:
						return GlobalStyle;
					case ConfigurationItemType.Order:
						return OrderStyle;
					case ConfigurationItemType.SinglePattern:
						return SinglePatternStyle;
					case ConfigurationItemType.SinglePatternGroup:
						return SinglePatternGroupStyle;
				}
			}

			// Reached for items that are not ConfigurationRegionInfoViewModel and for any other
			// ItemType value; the base selector then decides, and by default it gives no style.
			return base.SelectStyle(item, container);
		}
	}
}
