/*
 * Wraps one knitting range placement data item so a view can bind to it. Each getter reads from
 * the wrapped data. Each setter ignores a value equal to the current one and otherwise writes the
 * data inside a transaction tagged with its own id. Property notifications do not come from the
 * setters: the data's Changed event reaches OnKnittingRangePlacementDataChanged, which raises the
 * matching notification and then passes the same event args to ItemChanged subscribers. The
 * instance enters itself in the knitting range table's lookup under its key when it is built and
 * again when the key changes. Cleanup takes it out and detaches it from the data.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.BaseClasses;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.KnittingRange;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading;

namespace Phx.Components.ViewModelFactory.Base.Table.TableItem;

public class KnittingRangePlacementDataViewModel
  : BindingBase, IKnittingRangePlacementDataViewModel
{
  /// <summary>
  /// Created on the first read of KnittingRangePlacementRasterDataViewModel and then reused;
  /// Cleanup cleans it up only if it was ever created.
  /// </summary>
  private KnittingRangePlacementRasterDataViewModel knittingRangePlacementRasterDataViewModel;
  /// <summary>
  /// Cached result of the key search in KnittingRangeViewModel. It stays null while no table item
  /// matches, so the search runs again on every read until one does.
  /// </summary>
  private ITableItemKnittingRangeViewModel knittingRangeViewModel;
  /// <summary>
  /// Holds the ItemChanged handlers; Cleanup clears them all.
  /// </summary>
  private readonly UiWeakEvent itemChangedUiWeakEvent = new();

  /// <summary>
  /// The parent chain down to GradingDataViewModel must already be set when this runs, because
  /// UpdateKnittingRangeLookupDictionary dereferences it; only the final table cast is
  /// null-guarded. Subscribing before registering means a data change from here on is already seen.
  /// </summary>
  public KnittingRangePlacementDataViewModel(ITableItemRefPositionInfoBaseViewModel parentViewModel, IKnittingRangePlacementData knittingRangePlacementData)
  {
    ParentViewModel = parentViewModel;
    KnittingRangePlacementData = knittingRangePlacementData;
    KnittingRangePlacementData.Changed += OnKnittingRangePlacementDataChanged;
    UpdateKnittingRangeLookupDictionary();
  }

  public ITableItemRefPositionInfoBaseViewModel ParentViewModel { get; }

  public void Cleanup()
  {
    // Runs while KnittingRangeTableItemKey still reads the current data, so the lookup entry is
    // removed under the same key it was last registered with.
    RemoveKnittingRangeLookupDictionary();
    KnittingRangePlacementData.Changed -= OnKnittingRangePlacementDataChanged;
    knittingRangePlacementRasterDataViewModel?.Cleanup();
    knittingRangeViewModel = null;
    itemChangedUiWeakEvent.Clear();
  }

  public double CalculatedOffsetInCm
  {
    get => KnittingRangePlacementData.CalculatedOffsetInCm;
    set
    {
      // double.Equals treats NaN as equal to NaN, so assigning NaN over NaN also does nothing.
      if (CalculatedOffsetInCm.Equals(value))
      {
        return;
      }

      TransactionManagerHelper.UseTransaction(TransactionId.EditKnittingRangePlacementDataCalculatedOffsetInCm,
        () => KnittingRangePlacementData.CalculatedOffsetInCm = value);
    }
  }

  public KnittingHeight KnittingHeight
  {
    get => KnittingRangePlacementData.Height;
    set
    {
      var knittingHeight = KnittingHeight;
      // Two heights count as equal only when both Height and HeightInStitches match; a change in
      // either one alone still goes through the transaction.
      if (knittingHeight.Height.Equals(value.Height) && KnittingHeight.HeightInStitches == value.HeightInStitches)
      {
        return;
      }

      TransactionManagerHelper.UseTransaction(TransactionId.EditKnittingRangePlacementDataHeight,
        () => KnittingRangePlacementData.Height = value);
    }
  }

  public Guid Id
  {
    get => KnittingRangePlacementData.Id;
    set
    {
      if (Id != value)
      {
        TransactionManagerHelper.UseTransaction(TransactionId.EditKnittingRangePlacementDataId,
          () => KnittingRangePlacementData.Id = value);
      }
    }
  }

  public bool IsInside
  {
    get => KnittingRangePlacementData.IsInside;
    set
    {
      if (IsInside != value)
      {
        TransactionManagerHelper.UseTransaction(TransactionId.EditKnittingRangePlacementDataIsInside,
          () => KnittingRangePlacementData.IsInside = value);
      }
    }
  }

  public bool IsRoundedOnTours
  {
    get => KnittingRangePlacementData.IsRoundedOnTours;
    set
    {
      if (IsRoundedOnTours != value)
      {
        TransactionManagerHelper.UseTransaction(TransactionId.EditKnittingRangePlacementDataIsRoundedOnTours,
          () => KnittingRangePlacementData.IsRoundedOnTours = value);
      }
    }
  }

  public IKnittingRangePlacementData KnittingRangePlacementData { get; }

  public Key16 KnittingRangeTableItemKey
  {
    get => KnittingRangePlacementData.KnittingRangeTableItemKey;
    set
    {
      // Equality is decided by the numeric Key member alone.
      if (KnittingRangeTableItemKey.Key == value.Key)
      {
        return;
      }

      TransactionManagerHelper.UseTransaction(TransactionId.EditKnittingRangePlacementDataKnittingRangeTableItemKey,
        () => KnittingRangePlacementData.KnittingRangeTableItemKey = value);
    }
  }

  public ITableItemKnittingRangeViewModel KnittingRangeViewModel
  {
    get
    {
      // The search compares each table item's Key with the current KnittingRangeTableItemKey. The
      // changed handler resets the cache to null when that key changes, so the next read searches
      // again.
      knittingRangeViewModel ??= ParentViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel.Items
        .FirstOrDefault(itm => itm.Key.Equals(KnittingRangeTableItemKey));

      return knittingRangeViewModel;
    }
  }

  public int OffsetStitchesToReferencePoint
  {
    get => KnittingRangePlacementData.OffsetStitchesToReferencePoint;
    set
    {
      if (OffsetStitchesToReferencePoint != value)
      {
        TransactionManagerHelper.UseTransaction(
          TransactionId.EditKnittingRangePlacementDataOffsetStitchesToReferencePoint,
          () => KnittingRangePlacementData.OffsetStitchesToReferencePoint = value);
      }
    }
  }

  public double OffsetToReferencePoint
  {
    get => KnittingRangePlacementData.OffsetToReferencePoint;
    set
    {
      if (OffsetToReferencePoint.Equals(value))
      {
        return;
      }

      TransactionManagerHelper.UseTransaction(TransactionId.EditKnittingRangePlacementDataOffsetToReferencePoint,
        () => KnittingRangePlacementData.OffsetToReferencePoint = value);
    }
  }

  public Key16 ShapeMarkKey
  {
    get => KnittingRangePlacementData.ShapeMarkKey;
    set
    {
      if (ShapeMarkKey.Key == value.Key)
      {
        return;
      }

      TransactionManagerHelper.UseTransaction(TransactionId.EditKnittingRangePlacementDataShapeMarkKey,
        () => KnittingRangePlacementData.ShapeMarkKey = value);
    }
  }

  public Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.SingleShape.ShapeMark.ITableItemShapeMarkViewModel ShapeMarkViewModel
  {
    get
    {
      // Not cached: the shape mark table is searched on every read.
      return
        ParentViewModel.SingleShapeDataViewModel.TableShapeMarkViewModel.Items
          .FirstOrDefault(itm => itm.Key.Equals(ShapeMarkKey));
    }
  }

  public IEnumerable<KnittingHeight> SubKnittingRangeTypeHeightsNew => KnittingRangePlacementData.SubKnittingRangeTypeHeightsNew;

  public ITableItemRefPositionInfoBaseViewModel TableItemPositionInfoBaseViewModel
  {
    get { return ParentViewModel; }
  }

  public IKnittingRangePlacementRasterDataViewModel KnittingRangePlacementRasterDataViewModel
  {
    get
    {
      // Returns the existing instance, so every caller shares one raster view model.
      if (knittingRangePlacementRasterDataViewModel != null)
      {
        return knittingRangePlacementRasterDataViewModel;
      }

      knittingRangePlacementRasterDataViewModel =
        new KnittingRangePlacementRasterDataViewModel(this, KnittingRangePlacementData.KnittingRangePlacementRasterData);

      // Goes back through the property, which now finds the field set and returns it.
      return KnittingRangePlacementRasterDataViewModel;
    }
  }

  public bool IsHeightNegativeError
  {
    get => KnittingRangePlacementData.IsHeightNegativeError;
    set
    {
      if (KnittingRangePlacementData.IsHeightNegativeError == value)
      {
        return;
      }

      TransactionManagerHelper.UseTransaction(TransactionId.EditKnittingRangePlacementIsHeightNegativeError,
        () => KnittingRangePlacementData.IsHeightNegativeError = value);
    }
  }

  public int ZIndex
  {
    get => KnittingRangePlacementData.ZIndex;
    set
    {
      if (ZIndex != value)
      {
        TransactionManagerHelper.UseTransaction(TransactionId.EditKnittingRangePlacementDataZIndex,
          () => KnittingRangePlacementData.ZIndex = value);
      }
    }
  }

  /// <summary>
  /// Passes straight to the data and returns its result. Any notification arrives later through
  /// Changed as SubKnittingRangeTypeHeightsNew.
  /// </summary>
  public bool RemoveSubKnittingRangeTypeHeight(KnittingHeight knittingHeight) => KnittingRangePlacementData.RemoveSubKnittingRangeTypeHeight(knittingHeight);

  public event EventHandler<EventArgs<KnittingRangePlacementDataProperties>> ItemChanged
  {
    add => itemChangedUiWeakEvent.Add(value);
    remove => itemChangedUiWeakEvent.Remove(value);
  }

  /// <summary>
  /// Same as the remove method: passes straight to the data, and notification comes back through
  /// the Changed event.
  /// </summary>
  public bool AddSubKnittingRangeTypeHeight(KnittingHeight knittingHeight) => KnittingRangePlacementData.AddSubKnittingRangeTypeHeight(knittingHeight);

  public void ChangeLanguage()
  {
    // Lets bindings on Translation read their text again after a language switch.
    OnPropertyChanged(() => Translation);
  }

  private void OnKnittingRangePlacementDataChanged(object sender, EventArgs<KnittingRangePlacementDataProperties> e)
  {
    switch (e.Argument)
    {
      case KnittingRangePlacementDataProperties.Id:
        OnPropertyChanged(() => Id);
        break;

      case KnittingRangePlacementDataProperties.ShapeMarkKey:
        OnPropertyChanged(() => ShapeMarkKey);
        break;

      // The order matters: the cache is cleared before KnittingRangeViewModel is announced, so
      // bindings that read it get the item for the new key. The lookup entry is then added or
      // updated under the new key.
      case KnittingRangePlacementDataProperties.KnittingRangeTableItemKey:
        OnPropertyChanged(() => KnittingRangeTableItemKey);
        knittingRangeViewModel = null;
        OnPropertyChanged(() => KnittingRangeViewModel);
        UpdateKnittingRangeLookupDictionary();
        break;

      case KnittingRangePlacementDataProperties.IsInside:
        OnPropertyChanged(() => IsInside);
        break;

      case KnittingRangePlacementDataProperties.IsRoundedOnTours:
        OnPropertyChanged(() => IsRoundedOnTours);
        break;

      case KnittingRangePlacementDataProperties.OffsetToReferencePoint:
        OnPropertyChanged(() => OffsetToReferencePoint);
        break;

      case KnittingRangePlacementDataProperties.OffsetStitchesToReferencePoint:
        OnPropertyChanged(() => OffsetStitchesToReferencePoint);
        break;

      case KnittingRangePlacementDataProperties.CalculatedOffsetInCm:
        OnPropertyChanged(() => CalculatedOffsetInCm);
        break;

      case KnittingRangePlacementDataProperties.ZIndex:
        OnPropertyChanged(() => ZIndex);
        break;

      case KnittingRangePlacementDataProperties.Height:
        OnPropertyChanged(() => KnittingHeight);
        break;

      case KnittingRangePlacementDataProperties.SubKnittingRangeTypeHeightsNew:
        OnPropertyChanged(() => SubKnittingRangeTypeHeightsNew);
        break;

      case KnittingRangePlacementDataProperties.IsHeightNegativeError:
        OnPropertyChanged(() => IsHeightNegativeError);
        break;
    }

    // Runs for every argument, including values that have no case above, and forwards the data's
    // own event args unchanged.
    itemChangedUiWeakEvent.FireEvent(this, e);
  }

  /// <summary>
  /// The as-cast makes this a no-op when the table is not a TableKnittingRangeViewModel; the same
  /// holds for the update below.
  /// </summary>
  private void RemoveKnittingRangeLookupDictionary() =>
    (ParentViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel as TableKnittingRangeViewModel)?
      .RemoveLookupEntry(KnittingRangeTableItemKey, this);

  private void UpdateKnittingRangeLookupDictionary() =>
    (ParentViewModel.SingleShapeDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableKnittingRangeViewModel as TableKnittingRangeViewModel)?
      .AddOrUpdateLookupEntry(KnittingRangeTableItemKey, this);
}
