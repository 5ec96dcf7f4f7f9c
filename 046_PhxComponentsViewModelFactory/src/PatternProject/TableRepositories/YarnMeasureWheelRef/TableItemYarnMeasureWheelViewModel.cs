/*
 * Represents one row of the yarn-measure wheel table. It exposes the wheel number, a translated
 * description, a left/right side flag derived from the key, and the correction range limits. Edits
 * go through transactions, and data-item change events are turned into property notifications.
 * Those events are re-fired locally and then reported to the parent table via FireItemChangeEvent.
 * Rows compare by key, so sorted collections list wheels in ascending key order.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.Node;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Translation;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnMeasureWheelRef
{
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class TableItemYarnMeasureWheelViewModel : TableItemRefParameterBaseViewModel<TableYarnMeasureWheelViewModel, ITableItemRefYarnMeasureWheel, ITableItemNodeYarnMeasureWheelViewModel, ITableItemRefNodeYarnMeasureWheel>, ITableItemYarnMeasureWheelViewModel, IIndicatorViewModel
    {
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        public TableItemYarnMeasureWheelViewModel(TableYarnMeasureWheelViewModel parentViewModel, ITableItemRefYarnMeasureWheel tableDataItem)
            : base(parentViewModel, tableDataItem)
        {
            DataItem.TableItemChanged += OnTableItemChanged;
        }

        #region ITableItemYarnMeasureWheelViewModel Members

        public event EventHandler<EventArgs<TableItemRefYarnMeasureWheelProperties>> ItemChanged
        {
            add => itemChangedUiWeakEvent.Add(value);
            remove => itemChangedUiWeakEvent.Remove(value);
        }

        /// <summary>
        /// Keys above 8 count as left and the rest as right; for example, key 9 is left and key 8
        /// is right.
        /// </summary>
        public bool IsLeft => Key.Key > 8;

        public bool IsRight => !IsLeft;

        public string Description
        {
            // The stored description is treated as a text id and resolved through
            // TranslationManager, so the getter returns translated text.
            get => TranslationManager.GetTextByGID(DataItem.MainNode.Description);
            set
            {
                // Compares the translated current text with the new value; the value itself is
                // then stored unchanged in the main node.
                if (Description != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableDecorationSetDescriptionEntry, () => DataItem.MainNode.Description = value);
                }
            }
        }

        public string DebuggerDisplay => $"{nameof(TableItemYarnMeasureWheelViewModel)} {nameof(Key)} : {Key.Key}";

        public override string IndicatorText { get { return string.Empty; } }

        /// <summary>
        /// Two wheel rows are ordered by subtracting their keys; for example, key 3 against key 10
        /// gives -7, so key 3 sorts first. Any other object falls back to the base comparison.
        /// </summary>
        public override int CompareTo(object obj)
        {
            if((obj is TableItemYarnMeasureWheelViewModel otherItem))
            {
                return Key.Key - otherItem.Key.Key;
            }
            return base.CompareTo(obj);
        }
        #endregion

        public byte YarnMeasureWheelNumber
        {
            get => DataItem.YarnMeasureWheelNumber;
            set
            {
                if (YarnMeasureWheelNumber != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.TableYarnMeasureWheelSetYarnMeasureWheelNumber, () => DataItem.YarnMeasureWheelNumber = value);
                }
            }
        }

        /// <summary>
        /// Exposes the shared ValueRanges limits for the correction value so bindings can bound
        /// their input.
        /// </summary>
        public double ValueRangeMaximumCorrection => ValueRanges.Table_YarnMeasureWheel_Correction_MaxValue;
        public double ValueRangeMinimumCorrection => ValueRanges.Table_YarnMeasureWheel_Correction_MinValue;

        public override void Cleanup()
        {
            DataItem.TableItemChanged -= OnTableItemChanged;
            itemChangedUiWeakEvent.Clear();
        }

        /// <summary>
        /// Skips nodes that already have a view model for the same instance and returns null for
        /// them. Initial nodes go directly into NodeViewModels, while later ones use
        /// Factory.AddSyncToUiThread.
        /// </summary>
        protected override ITableItemNodeYarnMeasureWheelViewModel OnNodeAdded(ITableItemRefNodeYarnMeasureWheel newItem, bool initial)
        {
            if(NodeViewModels.All(itm => itm.NodeItem != newItem))
            {
                var item = new TableItemNodeYarnMeasureWheelViewModel(this, newItem);

                if(initial)
                {
                    NodeViewModels.Add(item);
                } else
                {
                    Factory.AddSyncToUiThread(NodeViewModels, item);
                }
                return item;
            }
            return null;
        }

        public override string ToString()
        {
            return DebuggerDisplay;
        }

        private void OnTableItemChanged(object sender, EventArgs<TableItemRefYarnMeasureWheelProperties> eventArgs)
        {
            // Only the key and wheel number raise property notifications; other arguments are
            // still forwarded below.
            switch (eventArgs.Argument)
            {
                case TableItemRefYarnMeasureWheelProperties.Key:
                    OnPropertyChanged(() => Key);
                    break;

                case TableItemRefYarnMeasureWheelProperties.YarnMeasureWheelNumber:
                    OnPropertyChanged(() => YarnMeasureWheelNumber);
                    break;
            }

            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefYarnMeasureWheelProperties>(eventArgs.Argument));
            ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefYarnMeasureWheelProperties>(eventArgs.Argument));
        }
    }
}
