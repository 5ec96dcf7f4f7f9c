/*
 * Exposes one background-image reference entry of a table for UI binding. Each editable property
 * reads from the data item and writes inside a default change-value transaction, and a write that
 * changes nothing is skipped. The data item's TableItemChanged event is turned into
 * PropertyChanged for the matching property and is then passed on twice: first to this item's
 * ItemChanged listeners, then to the parent table through FireItemChangeEvent. The matching stitch
 * density item is found lazily in the grading data's stitch density table and cached; only a
 * change of StitchDensityKey clears that cache. Cleanup unsubscribes from the data item and clears
 * the listeners.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.ShapeSize.BackgroundImageRef
{
    /// <summary>
    /// View model for a BackgroundImage table entry.
    /// </summary>
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class TableItemBackgroundImageViewModel : TableItemRefBaseViewModel<TableBackgroundImageViewModel, ITableItemRefBackgroundImage>,
                                                     ITableItemBackgroundImageViewModel
    {
        /// <summary>
        /// Holds the ItemChanged subscribers; Cleanup clears them.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();
        /// <summary>
        /// Caches the stitch density row whose key matches StitchDensityKey; the StitchDensityKey
        /// case in OnTableItemChanged sets it back to null.
        /// </summary>
        private ITableItemStitchDensityViewModel stitchDensityItemViewModel;

        public TableItemBackgroundImageViewModel(TableBackgroundImageViewModel parentViewModel, ITableItemRefBackgroundImage tableDataItem)
            : base(parentViewModel, tableDataItem)
        {
            // DataItem comes from the base class; Cleanup removes this handler.
            DataItem.TableItemChanged += OnTableItemChanged;
        }

        /// <summary>
        /// Used both by the DebuggerDisplay attribute and by ToString, and shows only the numeric
        /// part of Key.
        /// </summary>
        public string DebuggerDisplay => $"{nameof(TableItemBackgroundImageViewModel)} {nameof(Key)} : {Key.Key}";

        public Key16 ImageKey
        {
            get { return DataItem.ImageKey; }
            set
            {
                // The Key16 keys are compared with Equals before a transaction is opened.
                if (ImageKey.Equals(value))
                {
                    return;
                }

                // Like every setter here, this raises no notification itself; OnTableItemChanged
                // does that when the data item reports the change.
                TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () =>
                                                                                                     DataItem.ImageKey = value);
            }
        }

        /// <summary>
        /// Always empty for this item type.
        /// </summary>
        public string IndicatorText => string.Empty;

        public int RotationAngle
        {
            get { return DataItem.RotationAngle; }
            set
            {
                if (RotationAngle.Equals(value))
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () =>
                                                                                                     DataItem.RotationAngle = value);
            }
        }

        public double Opacity
        {
            get { return DataItem.Opacity; }
            set
            {
                // double.Equals treats NaN as equal to NaN, unlike ==, so writing NaN over a
                // stored NaN is also skipped.
                if (Opacity.Equals(value))
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () =>
                                                                                                     DataItem.Opacity = value);
            }
        }

        public Position<double> Position
        {
            get { return DataItem.Position; }
            set
            {
                if (Position == value)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () =>
                                                                                                     DataItem.Position = value);
            }
        }

        public double ScaleX
        {
            get { return DataItem.ScaleX; }
            set
            {
                // Like Opacity, the scale setters compare with double.Equals before opening a
                // transaction.
                if (ScaleX.Equals(value))
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () =>
                                                                                                     DataItem.ScaleX = value);
            }
        }

        public double ScaleY
        {
            get { return DataItem.ScaleY; }
            set
            {
                if (ScaleY.Equals(value))
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () =>
                                                                                                     DataItem.ScaleY = value);
            }
        }

        public Key16 SingleShapeKey
        {
            get { return DataItem.SingleShapeKey; }
            set
            {
                if (SingleShapeKey.Equals(value))
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () =>
                                                                                                     DataItem.SingleShapeKey = value);
            }
        }

        public Key16 StitchDensityKey
        {
            get { return DataItem.StitchDensityKey; }
            set
            {
                if (StitchDensityKey.Equals(value))
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () =>
                                                                                                     DataItem.StitchDensityKey = value);
            }
        }

        public ITableItemStitchDensityViewModel StitchDensityItemViewModel
        {
            get
            {
                // The search runs only when nothing is cached. A null result leaves the field
                // null, so the table is searched again on every read until a row with the key
                // exists.
                if (stitchDensityItemViewModel == null)
                {
                    // The path climbs from the parent table to the project and then down to the
                    // grading data's stitch density table; every object on the way has to exist
                    // when this runs.
                    var tableViewModel = ParentViewModel.PatternProjectDataViewModel.ShapeCollectionViewModel.GradingDataViewModel.TableStitchDensityViewModel;

                    // FirstOrDefault gives null when no row's key equals StitchDensityKey.
                    stitchDensityItemViewModel = tableViewModel.Items.FirstOrDefault(itm => itm.Key.Equals(StitchDensityKey));
                }

                return stitchDensityItemViewModel;
            }
        }

        public Position<double> MidBottomOffsetToSingleShapeOriginPoint
        {
            get { return DataItem.MidBottomOffsetToSingleShapeOriginPoint; }
            set
            {
                if (MidBottomOffsetToSingleShapeOriginPoint == value)
                {
                    return;
                }

                TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue, () =>
                                                                                                     DataItem.
                                                                                                         MidBottomOffsetToSingleShapeOriginPoint =
                                                                                                              value);
            }
        }


        /// <summary>
        /// Two background-image items are ordered by subtracting their numeric keys: keys 3 and 7
        /// give -4, so the item with key 3 sorts first. Any other object is handed to the base
        /// comparison.
        /// </summary>
        public override int CompareTo(object obj)
        {
            if (obj is TableItemBackgroundImageViewModel tableItemViewModel)
            {
                return Key.Key - tableItemViewModel.Key.Key;
            }

            return base.CompareTo(obj);
        }

        public event EventHandler<EventArgs<TableItemRefBackgroundImageProperties>> ItemChanged
        {
            add
            {
                itemChangedUiWeakEvent.Add(value);
            }
            remove
            {
                itemChangedUiWeakEvent.Remove(value);
            }
        }

        /// <summary>
        /// The cached stitch density row is left as it is; only the event links are removed.
        /// </summary>
        public override void Cleanup()
        {
            DataItem.TableItemChanged -= OnTableItemChanged;

            itemChangedUiWeakEvent.Clear();
        }

        /// <summary>
        /// Returns the same text the debugger shows.
        /// </summary>
        public override string ToString()
        {
            return DebuggerDisplay;
        }

        private void OnTableItemChanged(object sender, EventArgs<TableItemRefBackgroundImageProperties> eventArgs)
        {
            // Each argument notifies only its own property. An argument with no case still goes on
            // to both notifications below.
            switch (eventArgs.Argument)
            {
                case TableItemRefBackgroundImageProperties.Key:
                    OnPropertyChanged(() => Key);
                    break;
                case TableItemRefBackgroundImageProperties.ImageKey:
                    OnPropertyChanged(() => ImageKey);
                    break;
                case TableItemRefBackgroundImageProperties.Position:
                    OnPropertyChanged(() => Position);
                    break;
                case TableItemRefBackgroundImageProperties.ScaleX:
                    OnPropertyChanged(() => ScaleX);
                    break;
                case TableItemRefBackgroundImageProperties.ScaleY:
                    OnPropertyChanged(() => ScaleY);
                    break;
                case TableItemRefBackgroundImageProperties.Opacity:
                    OnPropertyChanged(() => Opacity);
                    break;
                case TableItemRefBackgroundImageProperties.RotationAngle:
                    OnPropertyChanged(() => RotationAngle);
                    break;
                case TableItemRefBackgroundImageProperties.SingleShapeKey:
                    OnPropertyChanged(() => SingleShapeKey);
                    break;
                case TableItemRefBackgroundImageProperties.StitchDensityKey:
                    // The cache is cleared before the two notifications, so a binding that
                    // re-reads StitchDensityItemViewModel finds the row for the new key.
                    stitchDensityItemViewModel = null;
                    OnPropertyChanged(() => StitchDensityKey);
                    OnPropertyChanged(() => StitchDensityItemViewModel);
                    break;
                case TableItemRefBackgroundImageProperties.MidBottomOffsetToSingleShapeOriginPoint:
                    OnPropertyChanged(() => MidBottomOffsetToSingleShapeOriginPoint);
                    break;
            }

            // The item's own listeners are notified first, and the parent table after them, each
            // with a new args object that carries the same argument.
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefBackgroundImageProperties>(eventArgs.Argument));

            ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefBackgroundImageProperties>(eventArgs.Argument));
        }
    }
}
