/*
 * Builds the yarn carrier correction sub-tab of the statistics tool. Each correction entry becomes
 * a row pairing its statistic item with the matching Yci table item and that item's value for the
 * current single pattern. The rows are then sorted with firmware rows first, then by sort index.
 * Cleanup releases those per-pattern values. A separate row helper renders a carrier's colors,
 * type icon and technique color into small bitmaps, taking its colors from the order's
 * multi-system and plating tables.
 */
namespace Phx.Components.UI.VmControls.Common.StatisticsTool.SubContainer
{
	using System;
	using System.Collections.Generic;
	using System.Linq;
	using System.Windows;
	using System.Windows.Controls;
	using System.Windows.Media;
	using System.Windows.Shapes;
	using Phx.Components.Business;
	using Phx.Components.Data;
	using Phx.Components.Data.PatternData.Tables;
	using Phx.Components.Infrastructure;
	using Phx.Components.UI.BasicControls.BaseClasses;
	using Phx.Components.UI.BasicControls.Extensions;
	using Phx.Components.UI.Dialogs.Common.StatisticsTool;
	using Phx.Components.UI.VmControls.Common.StatisticsTool.Helper;
	using Phx.Components.UI.VmControls.Common.StatisticsTool.MainContainer;
	using Phx.Components.ViewModelFactory.Base;
	using Phx.Components.ViewModelFactory.Base.Table;
	using Phx.Components.ViewModelFactory.Base.Table.TableItem;
	using Phx.Components.ViewModelFactory.PatternProject;
	using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
	using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.MultiSystemYarnCarrierRef;
	using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.PlatingYarnCarrierRef;
	using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
	using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
	using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YciRef;
	using Phx.Extensions.UI;
	using GongSolutions.Wpf.DragDrop.Utilities;

	public class HelperClassYcs : StatisticHelperClassRowBase
	{
		public ITableItemYcViewModel? TableItemYcViewModel { get; set; }

		public IOrderDataViewModel? OrderDataViewModel { get; set; }

		/// <summary>
		/// Renders the assigned yarn color brush to a 16x16 bitmap; TableItemYcViewModel must be
		/// set, or dereferencing it throws.
		/// </summary>
		public byte[] AssignedYarnColorByteArray
			=> TableItemYcViewModel!.AssignedYarnColorViewModel.Brush.CreateBitmap(16, 16, true).ToByteArray();

		public byte[]? AssignedSpecialYarnColorByteArray
		{
			get
			{
				byte[]? byteArray = null;
				// byteArray is only assigned inside the delegate handed to the UI-thread helper,
				// so the getter returns null unless that delegate has run by then.
				ThreadingHelper.SyncToUiThreadAndWait(() =>
				{
					var visualBrush = new VisualBrush();
					var stackPanel = new StackPanel();
					foreach (var color in ContainerColors)
					{
						// Each 16-pixel square with its two 2-pixel side margins takes 20 pixels
						// of width.
						var rectangle = new Rectangle
						{
							Width = 16,
							Height = 16,
							Fill = color.Brush,
							Margin = new Thickness(2, 0, 2, 0)
						};
						stackPanel.Children.Add(rectangle);
					}

					stackPanel.Orientation = Orientation.Horizontal; // Ensure horizontal orientation

					visualBrush.Visual = stackPanel;
					visualBrush.Refresh();

					// Width is 20 pixels per color; for example, three colors give a 60x16 bitmap.
					// With no colors one slot is kept, so the width is 20 rather than zero.
					var colorCount = ContainerColors.Any() ? ContainerColors.Count() : 1;
					byteArray = visualBrush.CreateBitmap(colorCount * 20, 16, true)
						.ToByteArray();
				});

				return byteArray;
			}
		}

		public byte[] AssignedYarnCarrierByteArray
			=> TableItemYcViewModel!.YarnCarrierColorViewModel.Brush.CreateBitmap(16, 16, true).ToByteArray();

		public byte[] AssignedYarnTypeByteArray
		{
			get
			{
				// The cast needs the carrier type view model to implement
				// IIndicatorWithIconResourceViewModel, or it throws InvalidCastException.
				var ycBrush = ImageLibrary.LoadDrawingBrush(
					((IIndicatorWithIconResourceViewModel)TableItemYcViewModel!.YarnCarrierTypeViewModel)
					.IndicatorIconResource, false);
				var iconByteArray = ycBrush!.CreateBitmap(16, 16, true).ToByteArray();
				return iconByteArray;
			}
		}

		public byte[]? AssignedYarnTechniqueColorByteArray
		{
			get
			{
				// Only the first assigned technique color is shown; with none assigned the
				// property yields null.
				var firstAssignedColor = TableItemYcViewModel!.TechnicYarnDataViewModel.AssignedTechnicColorsViewModels
					.FirstOrDefault();
				if (firstAssignedColor == null)
					return null;

				return firstAssignedColor.Brush.CreateBitmap(16, 16, true).ToByteArray();
			}
		}

		public IEnumerable<ITableItemColorViewModel> ContainerColors
		{
			get
			{
				// Collects the colors of every multi-system and plating entry whose carrier keys
				// include this carrier's key; empty when either view model is unset.
				var colors = new List<ITableItemColorViewModel>();

				if (TableItemYcViewModel != null && OrderDataViewModel != null)
				{
					foreach (var item in OrderDataViewModel.TableMultiSystemYarnCarrierViewModel.Items)
					{
						if (item.YarnCarrierColors.Any(a => a.Equals(TableItemYcViewModel.Key)))
							colors.Add(item.MultiSystemColorViewModel.TableItemColorViewModel);
					}

					foreach (var item in OrderDataViewModel.TablePlatingYarnCarrierViewModel.Items)
					{
						if (item.YarnCarrierColorKeys.Any(a => a.Equals(TableItemYcViewModel.Key)))
							colors.Add(item.PlatingColorViewModel.TableItemColorViewModel);
					}
				}

				// Sorting needs the color items to be comparable; Distinct then drops duplicates,
				// such as a color found in both tables, and keeps the sorted order.
				colors.Sort();
				return colors.Distinct();
			}
		}
	}

	/// <summary>
	/// Interaction logic for <see cref="YarnCarrierYcSubContainerControl.xaml"/>
	/// </summary>
	public partial class YarnCarrierYcSubContainerControl : UserControlBase
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="YarnCarrierYcSubContainerControl"/> class.
		/// </summary>
		public YarnCarrierYcSubContainerControl()
		{
			this.InitializeComponent();
		}
	}

	public class YarnCarrierYcSubContainerViewModel : BaseContainerViewModel<StatisticsToolTab>
	{
		/// <summary>
		/// Initializes a new instance of the <see cref="YarnCarrierYcSubContainerViewModel"/> class.
		/// </summary>
		public YarnCarrierYcSubContainerViewModel(YarnCarrierContainerViewModel yarnCarrierContainerViewModel)
			: base(StatisticsToolTab.YarnCarrier)
		{
			this.YarnCarrierContainerViewModel = yarnCarrierContainerViewModel;
			this.Ycs = this.YarnCarrierContainerViewModel.StatisticsToolViewModel.StatisticsToolDataStorage
				.YarnCarrierCorrection;

			foreach (var statisticTableBaseItem in this.Ycs)
			{
				// First throws InvalidOperationException when no Yci table item shares the inner
				// key, so every correction key must exist there.
				var tableItemYciViewModel = this.YarnCarrierContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel
					.TableYciViewModel.Items.First(a => a.Key.Key == statisticTableBaseItem.Key.Key);
				var tableItemSinglePatternValueYci =
					tableItemYciViewModel.GetSinglePatternValueYci(this.YarnCarrierContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.PatternCollectionViewModel
						.CurrentSinglePatternDataViewModel);
				var helperClassYc = new HelperClassYc
				{
					StatisticBaseItem = statisticTableBaseItem.Value,
					TableItemYciViewModel = tableItemYciViewModel,
					TableItemSinglePatternValueYci = tableItemSinglePatternValueYci,
				};

				this.FormattedYcs.Add(helperClassYc);
			}

			// Firmware rows come first; within a group, rows rise by SortIndex. For example, a
			// firmware row against a non-firmware row yields -1, and two non-firmware rows with 4
			// and 2 yield 2, so the second comes first.
			this.FormattedYcs.Sort((itemLeft, itemRight)
				=> itemLeft.TableItemYciViewModel.IsFirmware
					? itemRight.TableItemYciViewModel.IsFirmware ? itemLeft.TableItemYciViewModel.SortIndex - itemRight.TableItemYciViewModel.SortIndex : -LeftItemToUpper
					: itemRight.TableItemYciViewModel.IsFirmware ? LeftItemToUpper : itemLeft.TableItemYciViewModel.SortIndex - itemRight.TableItemYciViewModel.SortIndex);

			this.Name = this.YarnCarrierContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.TableYciViewModel.DisplayName;
			this.IconResource = this.YarnCarrierContainerViewModel.StatisticsToolViewModel.PatternProjectDataViewModel.TableYciViewModel.IconResource;
		}

		/// <inheritdoc />
		public override void Cleanup()
		{
			// Releases each row's single-pattern value, obtained in the constructor, before the
			// base cleanup runs.
			this.FormattedYcs.ForEach(itm => itm.TableItemSinglePatternValueYci.Cleanup());

			base.Cleanup();
		}

		public Dictionary<Key16, IStatisticTableBaseItem> Ycs { get; set; }

		public List<HelperClassYc> FormattedYcs { get; set; } = new();

		public YarnCarrierContainerViewModel YarnCarrierContainerViewModel { get; }

		/// <inheritdoc />
		public override int ActiveSubTab => this.YarnCarrierContainerViewModel.ActiveSubTab;
	}

	/// <summary>
	/// One correction row: the base statistic item, its Yci table item and its value for the
	/// pattern current at construction.
	/// </summary>
	public class HelperClassYc : StatisticHelperClassRowBase
	{
		public ITableItemYciViewModel? TableItemYciViewModel { get; set; }

		public ITableItemSinglePatternValueYciViewModel? TableItemSinglePatternValueYci { get; set; }
	}
}
