/*
 * Wraps one yarn-to-color assignment row of a pattern table for the UI. Reads pass straight to the
 * wrapped data item, and each setter writes back only inside a transaction. Change notices from
 * the data item are turned into property notifications, then forwarded first to this item's own
 * subscribers and then to the parent table. The color and yarn rows that match this row are looked
 * up lazily in sibling tables of the pattern project, cached, and dropped again when the key they
 * depend on changes or Cleanup runs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Data.PatternData.Yarn;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.ColorRef;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnRef;
using Phx.Components.ViewModelFactory.PatternProject.YarnCollection;
using Phx.Translation;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.YarnToColorAssignmentRef
{
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class TableItemYarnToColorAssignmentViewModel :
        TableItemRefBaseViewModel<TableYarnToColorAssignmentViewModel, ITableItemRefYarnToColorAssignment>,
        ITableItemYarnToColorAssignmentViewModel
    {
        /// <summary>
        /// Cached result of the color-table lookup by Key; cleared when the Key changes and in
        /// Cleanup.
        /// </summary>
        private ITableItemColorViewModel colorItemViewModel;
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        /// <summary>
        /// Cached result of the yarn-table lookup by YarnKey; cleared when the YarnKey changes and
        /// in Cleanup.
        /// </summary>
        private ITableItemYarnViewModel yarnViewModel;

        public TableItemYarnToColorAssignmentViewModel(TableYarnToColorAssignmentViewModel parentViewModel,
            ITableItemRefYarnToColorAssignment tableDataItem)
            : base(parentViewModel, tableDataItem)
        {
            this.DataItem.TableItemChanged += this.OnTableItemChanged;
        }

        #region Properties

        /// <summary>
        /// The matching color row has the same key as this row. A failed lookup leaves the field
        /// null, so ??= tries the search again on the next read instead of caching the miss.
        /// </summary>
        public ITableItemColorViewModel ColorItemViewModel =>
            this.colorItemViewModel ??= this.ParentViewModel.ParentViewModel.TableColorViewModel.Items
                .FirstOrDefault(itm => itm.Key.Equals(this.Key));

        public string DebuggerDisplay =>
            $"{nameof(TableItemYarnToColorAssignmentViewModel)} {nameof(this.Key)} : {this.Key.Key} {nameof(this.MainIndex)} : {this.MainIndex} {nameof(this.SubIndex)} : {this.SubIndex}";

        public string IndicatorText
        {
            get { return string.Empty; }
        }

        public bool IsSubItem
        {
            get => this.DataItem.IsSubItem;
        }

        public ushort MainIndex => this.DataItem.MainIndex;

        public ushort SubIndex => this.DataItem.SubIndex;

        /// <summary>
        /// True only for a main row that shares its MainIndex with at least one other row. For
        /// example, main row 2 plus one sub row with MainIndex 2 gives a count of 2, which is more
        /// than 1, so the result is true.
        /// </summary>
        public bool HasSubItems => !this.IsSubItem &&
                                   this.ParentViewModel.Items.Count(itm => itm.MainIndex == this.MainIndex) > 1;

        /// <summary>
        /// This is a deferred query, so each enumeration reflects the parent's current items.
        /// </summary>
        public IEnumerable<ITableItemYarnToColorAssignmentViewModel> SubItems => this.ParentViewModel.InternalItems
            .Where(itm => itm.IsSubItem && itm.MainIndex == this.MainIndex);

        public ushort ThreadCount
        {
            get => this.DataItem.ThreadCount;
            set
            {
                // Equal values are skipped, so an unchanged value opens no transaction. None of
                // these setters raises PropertyChanged itself; the UI is updated through
                // OnTableItemChanged.
                if (!this.ThreadCount.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SetThreadNumberOnYarnCarrier,
                        () => this.DataItem.ThreadCount = value);
                }
            }
        }

        public YarnKey YarnReferenceKey
        {
            get => this.DataItem.YarnReferenceKey;
            set
            {
                if (this.YarnReferenceKey != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SetYarnReferenceKeyAtYarnToColorAssignment,
                        () => this.DataItem.YarnReferenceKey = value);
                }
            }
        }

        public IYarnElementViewModel YarnElementViewModel
        {
            get
            {
                // The null-conditional operator gives null while the yarn element collection is
                // not available.
                return this.ParentViewModel.PatternProjectDataViewModel.YarnElementCollectionViewModel
                    ?.GetYarnElementViewModel(this.YarnReferenceKey);
            }
        }

        public Key16 YarnKey
        {
            get => this.DataItem.YarnKey;
            set
            {
                if (!this.YarnKey.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SetYarnKeyAtYarnToColorAssignment,
                        () => this.DataItem.YarnKey = value);
                }
            }
        }

        public ITableItemYarnViewModel YarnViewModel =>
            this.yarnViewModel ??= this.ParentViewModel.ParentViewModel.TableYarnViewModel.Items
                .FirstOrDefault(itm => itm.Key.Equals(this.YarnKey));

        public string Description
        {
            // The stored value is passed through the translation lookup, so the comparison in the
            // setter checks translated text against the new raw value.
            get =>  TranslationManager.GetTextByGID(this.DataItem.Description);
            set
            {
                if (this.Description != value)
                {
                    TransactionManagerHelper.UseTransaction(TransactionId.SetTableItemRefYarnToColorAssignmentDescription,
                        () => this.DataItem.Description = value);
                }
            }
        }

        #endregion

        public override int CompareTo(object obj)
        {
            if (obj is TableItemYarnToColorAssignmentViewModel other)
            {
                // Orders rows by key difference. Keys 3 and 5 give -2, so key 3 sorts first. Other
                // kinds of object fall back to the base comparison.
                return this.Key.Key - other.Key.Key;
            }

            return base.CompareTo(obj);
        }

        public event EventHandler<EventArgs<TableItemRefYarnToColorAssignmentProperties>> ItemChanged
        {
            add => this.itemChangedUiWeakEvent.Add(value);
            remove => this.itemChangedUiWeakEvent.Remove(value);
        }

        public override void Cleanup()
        {
            // Detaching the handler stops the data item from holding this view model alive through
            // its event.
            this.DataItem.TableItemChanged -= this.OnTableItemChanged;
            this.itemChangedUiWeakEvent.Clear();

            this.colorItemViewModel = null;
            this.yarnViewModel = null;
        }

        public override string ToString()
        {
            return this.DebuggerDisplay;
        }

        /// <summary>
        /// Runs for every change the data item reports. The switch raises the property
        /// notifications that fit the changed field, and the two forwards at the end run for every
        /// argument, including ones the switch does not handle.
        /// </summary>
        private void OnTableItemChanged(object sender, EventArgs<TableItemRefYarnToColorAssignmentProperties> eventArgs)
        {
            switch (eventArgs.Argument)
            {
                case TableItemRefYarnToColorAssignmentProperties.Key:
                    this.OnPropertyChanged(nameof(this.Key));

                    // The cache is reset before the notification so that bound readers run a fresh
                    // lookup under the new key.
                    this.colorItemViewModel = null;
                    this.OnPropertyChanged(nameof(this.ColorItemViewModel));

                    break;

                case TableItemRefYarnToColorAssignmentProperties.YarnKey:
                    this.OnPropertyChanged(nameof(this.YarnKey));

                    this.yarnViewModel = null;
                    this.OnPropertyChanged(nameof(this.YarnViewModel));

                    break;

                case TableItemRefYarnToColorAssignmentProperties.ThreadCount:
                    this.OnPropertyChanged(nameof(this.ThreadCount));
                    break;

                case TableItemRefYarnToColorAssignmentProperties.YarnReferenceKey:
                    this.OnPropertyChanged(nameof(this.YarnReferenceKey));
                    // YarnElementViewModel is derived from YarnReferenceKey, so it is refreshed
                    // together with it.
                    this.OnPropertyChanged(nameof(this.YarnElementViewModel));
                    break;
                case TableItemRefYarnToColorAssignmentProperties.Description:
                    this.OnPropertyChanged(nameof(this.Description));
                    break;
            }

            this.itemChangedUiWeakEvent.FireEvent(this, new EventArgs<TableItemRefYarnToColorAssignmentProperties>(eventArgs.Argument));
            this.ParentViewModel.FireItemChangeEvent(this, new EventArgs<TableItemRefYarnToColorAssignmentProperties>(eventArgs.Argument));
        }
    }
}
