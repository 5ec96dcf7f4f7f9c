/*
 * A view-model for one toggle button that filters by a module region kind. The constructor picks,
 * per region kind, the command's icon key, its label translation key and the button's pixel size,
 * then renders that icon once into a bitmap of that size. Running the command flips IsActive,
 * whose setter raises both the property notification and ActiveChanged. SetActiveWithoutFireEvent
 * updates the same state and the binding but skips ActiveChanged, so outside code can sync the
 * button without triggering its own handlers.
 */
using System;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Phx.Components.Data.PatternData.KnittingElements;
using Phx.Components.UI.BasicControls.ActionCommands;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.UI.BasicControls.Extensions;

namespace Phx.Components.UI.RasterViews.ViewModels.Options.FilterOptionsForKnittingElement
{
	public class RegionFilterItem : BindingBase
	{
		private bool isActive;

		private bool isEnabled;

		public BitmapSource ButtonBitmapSource { get; }

		public Size ButtonSize { get; set; }

		public ActionRibbonCommand ActivateFilterCommand { get; }

		public ImageSource Image { get; set; }

		public bool IsActive
		{
			get
			{
				return isActive;
			}
			set
			{
				// The field is written before both notifications, so bindings and ActiveChanged
				// handlers already read the new value.
				isActive = value;
				OnAutoPropertyChanged();
				this.ActiveChanged?.Invoke();
			}
		}

		public bool IsEnabled
		{
			get
			{
				return isEnabled;
			}
			set
			{
				isEnabled = value;
				OnAutoPropertyChanged();
			}
		}

		public ModuleRegionKind RegionKind { get; }

		public event Action ActiveChanged;

		public RegionFilterItem(ModuleRegionKind sourceRegion)
		{
			RegionKind = sourceRegion;
			// Each execution goes through the IsActive setter rather than the field, so a click
			// always raises ActiveChanged.
			ActivateFilterCommand = new ActionRibbonCommand(delegate
			{
				IsActive = !IsActive;
			});
			// Mirrored right-hand kinds get wider buttons than their left-hand counterparts, for
			// example 38x16 instead of 24x16, or 30x16 instead of 16x16. A kind not listed here
			// leaves the command's keys unchanged and ButtonSize at its default of 0x0.
			switch (sourceRegion)
			{
			case ModuleRegionKind.RegionStandardLeft:
				ActivateFilterCommand.ImageSourceSmallKey = "AllNeedleKe24x16";
				ActivateFilterCommand.ImageSourceLargeKey = "AllNeedleKe24x16";
				ActivateFilterCommand.LabelTranslationKey = "AllNeedle_ToolwinKe";
				ButtonSize = new Size(24.0, 16.0);
				break;
			case ModuleRegionKind.RegionStandardRight:
				ActivateFilterCommand.ImageSourceSmallKey = "AllNeedleKeMirror38x16";
				ActivateFilterCommand.ImageSourceLargeKey = "AllNeedleKeMirror38x16";
				ActivateFilterCommand.LabelTranslationKey = "AllNeedleKeMirror_ToolwinKe";
				ButtonSize = new Size(38.0, 16.0);
				break;
			case ModuleRegionKind.Region1x1L1Left:
				ActivateFilterCommand.ImageSourceSmallKey = "OneByOneLeftKe24x16";
				ActivateFilterCommand.ImageSourceLargeKey = "OneByOneLeftKe24x16";
				ActivateFilterCommand.LabelTranslationKey = "OneByOneLeftKeMirror_ToolwinKe";
				ButtonSize = new Size(24.0, 16.0);
				break;
			case ModuleRegionKind.Region1x1L1Right:
				ActivateFilterCommand.ImageSourceSmallKey = "OneByOneRightKeMirror38x16";
				ActivateFilterCommand.ImageSourceLargeKey = "OneByOneRightKeMirror38x16";
				ActivateFilterCommand.LabelTranslationKey = "OneByOneRightKeMirror_ToolwinKe";
				ButtonSize = new Size(38.0, 16.0);
				break;
			case ModuleRegionKind.RegionKwL0Left:
				ActivateFilterCommand.ImageSourceSmallKey = "L0_16";
				ActivateFilterCommand.ImageSourceLargeKey = "L0_16";
				ActivateFilterCommand.LabelTranslationKey = "RegionKwL0Left_ToolwinKe";
				ButtonSize = new Size(16.0, 16.0);
				break;
			case ModuleRegionKind.RegionKwL0Right:
				ActivateFilterCommand.ImageSourceSmallKey = "L0_Mirrored_30";
				ActivateFilterCommand.ImageSourceLargeKey = "L0_Mirrored_30";
				ActivateFilterCommand.LabelTranslationKey = "RegionKwL0Right_ToolwinKe";
				ButtonSize = new Size(30.0, 16.0);
				break;
			case ModuleRegionKind.RegionKwL1Left:
				ActivateFilterCommand.ImageSourceSmallKey = "L1_16";
				ActivateFilterCommand.ImageSourceLargeKey = "L1_16";
				ActivateFilterCommand.LabelTranslationKey = "RegionKwL1Left_ToolwinKe";
				ButtonSize = new Size(16.0, 16.0);
				break;
			case ModuleRegionKind.RegionKwL1Right:
				ActivateFilterCommand.ImageSourceSmallKey = "L1_Mirrored_30";
				ActivateFilterCommand.ImageSourceLargeKey = "L1_Mirrored_30";
				ActivateFilterCommand.LabelTranslationKey = "RegionKwL1Right_ToolwinKe";
				ButtonSize = new Size(30.0, 16.0);
				break;
			}
			// The drawing is loaded by the small key and rendered at the integer size, for example
			// 38 by 16 pixels for RegionStandardRight. It is built only once, so a later
			// assignment to the public ButtonSize setter does not re-render it.
			ButtonBitmapSource = ImageLibrary.LoadDrawingBrush(ActivateFilterCommand.ImageSourceSmallKey, true).CreateBitmap((int)ButtonSize.Width, (int)ButtonSize.Height, true);
		}

		/// <summary>
		/// Only the property notification is raised, so the binding updates but ActiveChanged
		/// listeners are not called back.
		/// </summary>
		public void SetActiveWithoutFireEvent(bool _isActive)
		{
			isActive = _isActive;
			OnPropertyChanged(() => IsActive);
		}
	}
}
