/*
 * Presents an ITableItemRefRowRangeMark table item for UI binding on top of
 * TableItemRefBaseViewModel. Setters write to DataItem inside DefaultChangeValue transactions. The
 * constructor subscribes to DataItem.TableItemChanged, and OnTableItemChanged maps each change to
 * PropertyChanged notifications, re-raises it on ItemChanged and passes it to the parent table
 * view model. Cleanup removes the subscription and clears the ItemChanged handlers.
 */
using System;
using System.Windows.Media;

using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Translation;

namespace Phx.Components.ViewModelFactory.PatternProject.KnittingElementCollection.RowRangeMarkRef
{
    [System.Diagnostics.DebuggerDisplay("{DebuggerDisplay}")]
    public class TableItemRowRangeMarkViewModel : TableItemRefBaseViewModel<TableRowRangeMarkViewModel, ITableItemRefRowRangeMark>, ITableItemRowRangeMarkViewModel
    {
        /// <summary>
        /// Backing store for ItemChanged, fired from OnTableItemChanged and cleared in Cleanup.
        /// </summary>
        readonly UiWeakEvent itemChangedUiWeakEvent = new();

        public TableItemRowRangeMarkViewModel(TableRowRangeMarkViewModel parentViewModel, ITableItemRefRowRangeMark tableDataItem) :
            base(parentViewModel, tableDataItem)
        {
            DataItem.TableItemChanged += OnTableItemChanged;
        }

        /// <summary>
        /// A Color view of ItemColor. The setter wraps the value in a new DataColor and goes
        /// through the ItemColor setter, which opens the transaction. Its notification is raised
        /// together with ItemColor's.
        /// </summary>
        public Color IndicatorColor
        {
            get => ItemColor.Color;
            set
            {
                if (ItemColor.Color != value)
                {
                    ItemColor = new DataColor(value);
                }
            }
        }

        public string DebuggerDisplay => $"{nameof( TableItemRowRangeMarkViewModel )} {nameof( Key )} : {Key.Key} \t {nameof( Description )} : {Description} {nameof( ItemType )} : {ItemType}";

        public string Description
        {
            // The stored description is resolved through TranslationManager.GetTextByGID, so the
            // setter's equality check compares the new value against translated text.
            get => TranslationManager.GetTextByGID(DataItem.Description);
            set
            {
                if (Description != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue,
                        () => DataItem.Description = value
                    );
                }
            }
        }

        public bool IsEmptyItemPossible
        {
            get => DataItem.IsEmptyItemPossible;
            set
            {
                if (IsEmptyItemPossible != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue,
                        () => DataItem.IsEmptyItemPossible = value
                    );
                }
            }
        }

        /// <summary>
        /// Always empty for row range marks.
        /// </summary>
        public string IndicatorText => string.Empty;

        public bool IsGroupHeadValue => DataItem.IsGroupHeadValue;

        public bool IsGroupItemValue => DataItem.IsGroupItemValue;

        public bool IsStartElementValue => DataItem.IsStartElementValue;

        public DataColor ItemColor
        {
            get => DataItem.ItemColor;
            set
            {
                if (ItemColor != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.DefaultChangeValue,
                        () => DataItem.ItemColor = value
                    );
                }
            }
        }

        public TableItemRowRangeMarkType ItemType => DataItem.ItemType;

        public ushort MainIndex => DataItem.MainIndex;

        public ushort SubIndex => DataItem.SubIndex;

        public override int CompareTo(object? obj)
        {
            if (obj is TableItemRowRangeMarkViewModel other)
            {
                // Orders by the difference of key values. For example, keys 3 and 7 give -4, so
                // the item with key 3 sorts first. Objects of other types fall back to the base
                // comparison.
                return Key.Key - other.Key.Key;
            }

            return base.CompareTo(obj);
        }

        public event EventHandler<EventArgs<TableItemRefRowRangeMarkProperties>> ItemChanged
        {
            add => itemChangedUiWeakEvent.Add(value);
            remove => itemChangedUiWeakEvent.Remove(value);
        }

        public override void ChangeLanguage()
        {
            // The translated Description is refreshed before the base class handles its own
            // language-dependent members.
            OnPropertyChanged(() => Description);

            base.ChangeLanguage();
        }

        public override void Cleanup()
        {
            // Unsubscribing first stops further data changes from reaching OnTableItemChanged
            // after the handlers are cleared.
            DataItem.TableItemChanged -= OnTableItemChanged;

            itemChangedUiWeakEvent.Clear();
        }

        public override string? ToString() => DebuggerDisplay;

        void OnTableItemChanged(object? sender, EventArgs<TableItemRefRowRangeMarkProperties> eventArgs)
        {
            switch (eventArgs.Argument)
            {
                case TableItemRefRowRangeMarkProperties.Key:
                    OnPropertyChanged(() => Key);
                    break;

                case TableItemRefRowRangeMarkProperties.ItemColor:
                    OnPropertyChanged(() => ItemColor);
                    // IndicatorColor is derived from ItemColor, so both are notified.
                    OnPropertyChanged(() => IndicatorColor);
                    break;

                case TableItemRefRowRangeMarkProperties.Description:
                    OnPropertyChanged(() => Description);
                    break;

                case TableItemRefRowRangeMarkProperties.IsEmptyItemPossible:
                    OnPropertyChanged(() => IsEmptyItemPossible);
                    break;
            }

            // Every change kind is re-raised and passed to the parent, including kinds without a
            // case above.
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefRowRangeMarkProperties>(eventArgs.Argument));

            ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefRowRangeMarkProperties>(eventArgs.Argument));
        }
    }
}
