/*
 * Exposes one row of a stitch density table for binding. It wraps an ITableItemRefStitchDensity
 * held in DataItem by the base class. Getters read from DataItem, and setters compare first and
 * then write inside a transaction: Description uses its own transaction id, and the other values
 * use Modify. The constructor subscribes to the row's TableItemChanged event. The handler raises
 * binding notifications, then fires this row's ItemChanged and passes the change to the parent
 * table through FireItemChangeEvent, so listeners on the table also see changes from every row.
 * Rows sort by their numeric key.
 */
using System;
using System.Diagnostics;
using System.Windows.Media;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table.TableItem;
using Phx.Components.ViewModelFactory.PatternProject.ShapeCollection;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.StitchDensity;
using Phx.Translation;

namespace Phx.Components.ViewModelFactory.PatternProject.ShapeCollection.Grading.StitchDensity
{
    [DebuggerDisplay("{DebuggerDisplay}")]
    public class TableItemStitchDensityViewModel
        : TableItemRefBaseViewModel<TableStitchDensityViewModel, ITableItemRefStitchDensity>, ITableItemStitchDensityViewModel
    {
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        #region constructor

        public TableItemStitchDensityViewModel(
            TableStitchDensityViewModel parentViewModel,
            ITableItemRefStitchDensity tableDataItem
        )
            : base(parentViewModel, tableDataItem)
        {
            // Matched by the unsubscribe in Cleanup. Without that call the data item keeps this
            // view model reachable through the handler.
            DataItem.TableItemChanged += OnTableItemChanged;
        }

        #endregion

        #region properties

        /// <summary>
        /// Color of the stitch density (used for input shapes)
        /// </summary>
        public Color Color
        {
            get => ItemColor.Color;
            set
            {
                // Wraps the new color in a DataColor and assigns it through ItemColor, so the
                // transaction and the second change check happen in that setter.
                if (ItemColor.Color != value)
                {
                    ItemColor = new DataColor(value);
                }
            }
        }

        /// <summary>
        /// For key 3 this renders as the class name followed by "Key : 3" and the tab-separated
        /// description, needles and rows. ToString returns the same text.
        /// </summary>
        public string DebuggerDisplay =>
            $"{nameof(TableItemStitchDensityViewModel)} {nameof(Key)} : {Key.Key} \t {nameof(Description)} : {Description} \t {nameof(Needles)} : {Needles} \t {nameof(Rows)} : {Rows}";

        /// <summary>
        /// Description of the stitch density
        /// </summary>
        public string Description
        {
            // The stored description is passed through TranslationManager.GetTextByGID on every
            // read. The setter compares the incoming text with that translated text and, when they
            // differ, stores the incoming value as given.
            get => TranslationManager.GetTextByGID(DataItem.Description);
            set
            {
                if (Description != value)
                {
                    TransactionManagerHelper.UseTransaction(
                        TransactionId.StitchDensityDescriptionChange,
                        () => DataItem.Description = value
                    );
                }
            }
        }

        /// <summary>
        /// Mirrors Color, and is re-announced together with it in the ItemColor case of
        /// OnTableItemChanged.
        /// </summary>
        public Color IndicatorColor => Color;

        /// <summary>
        /// Shows the row's key as text, for example key 3 gives "3".
        /// </summary>
        public string IndicatorText => MainIndex.ToString();

        /// <summary>
        /// Color of the stitch density (used for input shapes)
        /// </summary>
        public DataColor ItemColor
        {
            get => DataItem.ItemColor;
            set
            {
                if (ItemColor != value)
                {
                    TransactionManagerHelper.UseTransaction(
                        TransactionId.Modify,
                        () => DataItem.ItemColor = value
                    );
                }
            }
        }

        /// <summary>
        /// The table key used for ordering in CompareTo and for the indicator text.
        /// </summary>
        public int MainIndex => Key.Key;

        /// <summary>
        /// The amount of needles in 10 cm
        /// </summary>
        public double Needles
        {
            get => DataItem.Needles;
            set
            {
                if (!Needles.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(
                        TransactionId.Modify,
                        () => DataItem.Needles = value
                    );
                }
            }
        }

        /// <summary>
        /// Similarly to Needles, but this value is calculated after hand knit
        /// </summary>
        public double? NeedlesAfterKnitForChecking
        {
            get => DataItem.NeedlesAfterKnitForChecking;
            set
            {
                // Nullable Equals treats two nulls as equal, so setting null over null opens no
                // transaction. A null versus a number, or two different numbers, does open one.
                if (!NeedlesAfterKnitForChecking.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(
                        TransactionId.Modify,
                        () => DataItem.NeedlesAfterKnitForChecking = value
                    );
                }
            }
        }

        /// <summary>
        /// The amount of rows in 10 cm
        /// </summary>
        public double Rows
        {
            get => DataItem.Rows;
            set
            {
                if (!Rows.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(
                        TransactionId.Modify,
                        () => DataItem.Rows = value
                    );
                }
            }
        }

        /// <summary>
        /// Similarly to Rows, but this value is calculated after hand knit
        /// </summary>
        public double? RowsAfterKnitForChecking
        {
            get => DataItem.RowsAfterKnitForChecking;
            set
            {
                if (!RowsAfterKnitForChecking.Equals(value))
                {
                    TransactionManagerHelper.UseTransaction(
                        TransactionId.Modify,
                        () => DataItem.RowsAfterKnitForChecking = value
                    );
                }
            }
        }

        /// <summary>
        /// Reached through three parent links: the table, the grading data view model that owns it,
        /// and that view model's parent.
        /// </summary>
        public IShapeCollectionViewModel ShapeCollectionViewModel =>
            ParentViewModel.ParentViewModel.ParentViewModel;

        public ITableStitchDensityViewModel TableStitchDensityViewModel => ParentViewModel;

        #endregion

        #region events

        public event EventHandler<EventArgs<TableItemRefStitchDensityProperties>> ItemChanged
        {
            add => itemChangedUiWeakEvent.Add(value);
            remove => itemChangedUiWeakEvent.Remove(value);
        }

        #endregion
        
        #region methods + overrides

        public override int CompareTo(object obj)
        {
            var item = obj as TableItemStitchDensityViewModel;
            // Orders rows by key difference, for example keys 2 and 5 give -3, so key 2 sorts
            // first. Objects that are not stitch density rows fall back to the base comparison.
            return item != null ? Key.Key - item.Key.Key : base.CompareTo(obj);
        }
        
        /// <summary>
        /// Description is re-announced because its text comes from the translation manager, and
        /// then the base class handles its own members.
        /// </summary>
        public override void ChangeLanguage()
        {
            OnPropertyChanged(() => Description);
            base.ChangeLanguage();
        }

        public override void Cleanup()
        {
            // Detaches from the data item and drops ItemChanged subscribers. After this, changes
            // to the data item no longer reach this row or its table through this path.
            DataItem.TableItemChanged -= OnTableItemChanged;
            itemChangedUiWeakEvent.Clear();
        }

        public override string ToString()
        {
            return DebuggerDisplay;
        }

        private void OnTableItemChanged(
            object sender,
            EventArgs<TableItemRefStitchDensityProperties> eventArgs)
        {
            // Argument values not listed below raise no binding notification but are still
            // forwarded to both events below.
            switch (eventArgs.Argument)
            {
                case TableItemRefStitchDensityProperties.Key:
                    OnPropertyChanged(() => Key);
                    break;
                case TableItemRefStitchDensityProperties.Rows:
                    OnPropertyChanged(() => Rows);
                    break;
                case TableItemRefStitchDensityProperties.Needles:
                    OnPropertyChanged(() => Needles);
                    break;
                case TableItemRefStitchDensityProperties.RowsAfterKnitForChecking:
                    OnPropertyChanged(() => RowsAfterKnitForChecking);
                    break;
                case TableItemRefStitchDensityProperties.NeedlesAfterKnitForChecking:
                    OnPropertyChanged(() => NeedlesAfterKnitForChecking);
                    break;
                // A color change touches three bindings, because Color and IndicatorColor are both
                // derived from ItemColor.
                case TableItemRefStitchDensityProperties.ItemColor:
                    OnPropertyChanged(() => ItemColor);
                    OnPropertyChanged(() => Color);
                    OnPropertyChanged(() => IndicatorColor);
                    break;
                case TableItemRefStitchDensityProperties.Description:
                    OnPropertyChanged(() => Description);
                    break;
            }

            // Each event gets its own new args object carrying the same property argument. This
            // row's subscribers are notified first, then the parent table.
            itemChangedUiWeakEvent.FireEvent(
                this,
                new EventArgs<TableItemRefStitchDensityProperties>(
                    eventArgs.Argument));
            ParentViewModel.FireItemChangeEvent(this,
                new EventArgs<TableItemRefStitchDensityProperties>(
                    eventArgs.Argument));
        }

        #endregion
    }
}
