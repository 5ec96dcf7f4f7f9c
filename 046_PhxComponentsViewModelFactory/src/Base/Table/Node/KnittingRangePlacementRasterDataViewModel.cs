/*
 * Exposes a knitting range placement's raster data for binding: Y steppings in stitches and cm,
 * table item keys and Y positions. Each setter compares with the current value and writes into the
 * data object inside a transaction with its own id only when the value differs. Changes reported
 * by the data object's Changed event become property notifications and are forwarded to
 * ItemChanged subscribers. Cleanup must run when the view model is dropped, to unhook that event
 * and clear the subscribers.
 */
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Extensions;
using System;
using JetBrains.Annotations;
using Phx.Components.Data;

namespace Phx.Components.ViewModelFactory.Base.Table.Node;

public class KnittingRangePlacementRasterDataViewModel : BindingBase, IKnittingRangePlacementRasterDataViewModel
{
	/// <summary>
	/// Backs ItemChanged; add and remove go through it, and Cleanup clears it.
	/// </summary>
	private readonly UiWeakEvent itemChangedUiWeakEvent = new();
	private bool isInitializing;

	public KnittingRangePlacementRasterDataViewModel(KnittingRangePlacementDataViewModel parentViewModel, IKnittingRangePlacementRasterData knittingRangePlacementRasterData)
	{
		ParentViewModel = parentViewModel;
		KnittingRangePlacementRasterData = knittingRangePlacementRasterData;
		KnittingRangePlacementRasterData.Changed += OnRasterizeInformationChanged;
	}

	public event EventHandler<EventArgs<RasterizeInformationProperties>> ItemChanged
	{
		add => itemChangedUiWeakEvent.Add(value);
		remove => itemChangedUiWeakEvent.Remove(value);
	}

	public KnittingRangePlacementDataViewModel ParentViewModel { get; }
	public IKnittingRangePlacementRasterData KnittingRangePlacementRasterData { get; }

	[NotNull]
	public int[] YSteppingsInStitches
	{
		// A null array in the data is returned as an empty array, so bindings never get null. The
		// setter compares array references, so a new array with equal contents is still written.
		// The key and cm arrays below work the same way.
		get => KnittingRangePlacementRasterData.YSteppingsInStitches ?? [];
		set
		{
			if (YSteppingsInStitches != value)
			{
				TransactionManagerHelper.UseTransaction(TransactionId.KNITTING_RANGE_TABLE_ITEM_CHANGE_Y_STEPPINGS_IN_STITCHES, () => KnittingRangePlacementRasterData.YSteppingsInStitches = value);
			}
		}
	}

	public void Cleanup()
	{
		KnittingRangePlacementRasterData.Changed -= OnRasterizeInformationChanged;
		itemChangedUiWeakEvent.Clear();
	}

	[NotNull]
	public Key16[] KnittingRangeTableItemKeys
	{
		get => KnittingRangePlacementRasterData.KnittingRangeTableItemKeys ?? [];
		set
		{
			if (KnittingRangeTableItemKeys != value)
			{
				TransactionManagerHelper.UseTransaction(TransactionId.KNITTING_RANGE_TABLE_ITEM_CHANGE_KEYS, () => KnittingRangePlacementRasterData.KnittingRangeTableItemKeys = value);
			}
		}
	}

	[NotNull]
	public double[] YSteppingsInCm
	{
		get => KnittingRangePlacementRasterData.YSteppingsInCm ?? [];
		set
		{
			if (YSteppingsInCm != value)
			{
				TransactionManagerHelper.UseTransaction(TransactionId.KNITTING_RANGE_TABLE_ITEM_CHANGE_Y_STEPPINGS_IN_CM, () => KnittingRangePlacementRasterData.YSteppingsInCm = value);
			}
		}
	}

	public double YPositionInCm
	{
		get => KnittingRangePlacementRasterData.YPositionInCm;
		set
		{
			// Differences up to 0.001 are ignored: with 10.0 stored, 10.0005 is dropped and 10.002
			// is written.
			if (Math.Abs(YPositionInCm - value) > 0.001)
			{
				TransactionManagerHelper.UseTransaction(TransactionId.KNITTING_RANGE_TABLE_ITEM_CHANGE_Y_POSITION_IN_CM, () => KnittingRangePlacementRasterData.YPositionInCm = value);
			}
		}
	}

	public int YPositionInStitches
	{
		get => KnittingRangePlacementRasterData.YPositionInStitches;
		set
		{
			if (YPositionInStitches != value)
			{
				TransactionManagerHelper.UseTransaction(TransactionId.KNITTING_RANGE_TABLE_ITEM_CHANGE_Y_POSITION_IN_STITCH, () => KnittingRangePlacementRasterData.YPositionInStitches = value);
			}
		}
	}

	/// <summary>
	/// Held only in this view model, not in the data object, and changed without a transaction.
	/// </summary>
	public bool IsInitializing
	{
		get => isInitializing;
		set
		{
			if (isInitializing != value)
			{
				isInitializing = value;
				OnAutoPropertyChanged();
			}
		}
	}

	/// <summary>
	/// Raises a notification for the inherited Translation so bound text refreshes after a language
	/// switch.
	/// </summary>
	public void ChangeLanguage()
	{
		OnPropertyChanged(() => Translation);
	}

	private void OnRasterizeInformationChanged(object sender, EventArgs<KnittingRangePlacementRasterDataProperties> e)
	{
		// Arguments not listed raise no property notification, but every change is still forwarded
		// to ItemChanged after the switch.
		switch (e.Argument)
		{
			// case KnittingRangePlacementRasterDataProperties.KnittingRangePlacementRasterData: (other version)
			// 	OnPropertyChanged(() => KnittingRangePlacementRasterData);
			// 	break;
			case KnittingRangePlacementRasterDataProperties.SteppingsInCm:
				OnPropertyChanged(() => YSteppingsInCm);
				break;
			case KnittingRangePlacementRasterDataProperties.SteppingsInStitches:
				OnPropertyChanged(() => YSteppingsInStitches);
				break;
			case KnittingRangePlacementRasterDataProperties.YPositionInCm:
				OnPropertyChanged(() => YPositionInCm);
				break;
			case KnittingRangePlacementRasterDataProperties.YPositionInStitches:
				OnPropertyChanged(() => YPositionInStitches);
				break;
		}
		itemChangedUiWeakEvent.FireEvent(this, e);
	}
}
