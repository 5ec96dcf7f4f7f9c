/*
 * Holds the code-behind of the feed wheel configuration control, which only loads its XAML. It
 * also declares two bindable item classes, each pairing a feed wheel enum value (side or type)
 * with a display text.
 */
using System.Windows;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.MessageBox;
using Phx.Components.Data.Global.SystemSettings;
using Phx.Components.Data.PatternData.Machine;

namespace Phx.Components.UI.VmControls.Pattern.MachineConfiguration.FeedWheelControl
{
	/// <summary>
	/// Control for the Feed Wheel configuration
	/// </summary>
	public partial class MachineFeedWheelControl : UserControlBase
	{
		public MachineFeedWheelControl()
		{
			InitializeComponent();
		}
	}

	public class FeedWheelSideInfo : BindingBase
	{
		public FeedWheelSide FeedWheelSide { get; set; }

		private string text;

		public string Text
		{
			get => text;
			set
			{
				// Compares with the current text so that assigning an equal string raises no
				// property change notification.
				if(Text != value)
				{
					text = value;
					OnAutoPropertyChanged();
				}
			}
		}
	}

	public class FeedWheelTypeInfo : BindingBase
	{
		public FeedWheelType FeedWheelType { get; set; }

		private string text;

		public string Text
		{
			get => text;
			set
			{
				if(Text != value)
				{
					text = value;
					OnAutoPropertyChanged();
				}
			}
		}
	}
}
