/*
 * Presents the take-down-auxiliary table to the UI. The constructor wraps each data item in an
 * item view model, giving items without a sort index the next free one within their firmware
 * group. It then sets up the used and referenced flags and builds a shared validator that allows
 * indexes 1 to 50. Items report their changes through FireItemChangeEvent, which re-raises them on
 * ItemChanged together with the item that changed. SetBaseInformation supplies the display name,
 * colour and icons.
 */
namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.TakeDownAuxiliaryRef
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq;
    using Base;
    using Base.Table;
    using Base.Table.TableItem;
    using static Base.ValidationHelper;
    using Data;
    using Data.PatternData;
    using Data.PatternData.Tables;
    using Extensions;
    using static Factory;
    using Infrastructure;
    using PatternProject.PatternCollection.Order.SinglePattern;
    using UI.BasicControls.Validation;
    using UI.BasicControls.Validation.Rules;

    /// <summary>
    /// Implements the MVVM ViewModel for the <see cref="TableTakeDownAuxiliaryViewModel"/>
    /// </summary>
    public class TableTakeDownAuxiliaryViewModel :
        TableRefParameterBaseViewModel<
            ITableRefTakeDownAuxiliary, ITableItemRefTakeDownAuxiliary,
            ITableItemTakeDownAuxiliaryViewModel, ITableItemRefNodeTakeDownAuxiliary,
            ITableItemNodeTakeDownAuxiliaryViewModel>, ITableTakeDownAuxiliaryViewModel
    {
        /// <summary>
        /// The _item changed ui weak event
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        /// <summary>
        /// Initializes a new instance of the <see cref="TableTakeDownAuxiliaryViewModel" /> class.
        /// </summary>
        /// <param name="parentViewModel">The parent view model.</param>
        /// <param name="table">The table.</param>
        public TableTakeDownAuxiliaryViewModel(PatternProjectDataViewModel parentViewModel, ITableRefTakeDownAuxiliary table)
            : base(parentViewModel, table)
        {
            ParentViewModel = parentViewModel;
            // OnItemAdded is sealed, so calling it from the constructor cannot run an override in
            // a derived class before that class's constructor has run.
            foreach (ITableItemRefTakeDownAuxiliary dataItem in DataTable)
            {
                OnItemAdded(dataItem);
            }

            // Runs only after every item has been wrapped.
            InitUsedFlags();
            InitReferencedFlags();

            // Built once and reused, unlike the per-item IndexValidation, and it holds only the
            // range rule.
            IndexDirectValidation = new Validator();
            IndexDirectRule indexDirectRule = new IndexDirectRule()
            { Minimum = 1, Maximum = 50 };
            IndexDirectValidation.AddRule(indexDirectRule);
        }

        public Validator IndexDirectValidation { get; }

        /// <inheritdoc />
        public override void Cleanup()
        {
            // Base cleanup runs first, and the item-change subscribers are cleared afterwards.
            base.Cleanup();

            this.itemChangedUiWeakEvent.Clear();
        }

        public override ITableItemRefTakeDownAuxiliary CreateItem()
        {
            var newItem = base.CreateItem();

            return newItem;
        }

        /// <summary>
        /// Occurs when [item changed].
        /// </summary>
        public event EventHandler<EventArgs<ITableItemTakeDownAuxiliaryViewModel, TableItemRefTakeDownAuxiliaryProperties>> ItemChanged
        {
            add => this.itemChangedUiWeakEvent.Add(value);
            remove => this.itemChangedUiWeakEvent.Remove(value);
        }

        internal void FireItemChangeEvent(TableItemTakeDownAuxiliaryViewModel tableItemTakeDownAuxiliaryViewModel, EventArgs<TableItemRefTakeDownAuxiliaryProperties> e)
        {
            // The event argument carries the item as well as the property, so table listeners know
            // which item changed; the sender is the table.
            this.itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemTakeDownAuxiliaryViewModel, TableItemRefTakeDownAuxiliaryProperties>(tableItemTakeDownAuxiliaryViewModel, e.Argument));
        }

        /// <inheritdoc />
        protected sealed override ITableItemTakeDownAuxiliaryViewModel OnItemAdded(ITableItemRefTakeDownAuxiliary item)
        {
            // A data item that is already wrapped is skipped, and the method returns null for it.
            if (MyItems.All(itm => itm.DataItem != item))
            {
                if (item.SortIndex == 0)
                {
                    // A SortIndex of 0 counts as unset and is replaced with the count of existing
                    // items with the same IsFirmware value plus one. With three non-firmware items
                    // already present, a new non-firmware item gets 4. The value is written
                    // straight to the data item, outside any transaction.
                    item.SortIndex = (ushort)(InternalItems.Count(itm => itm.IsFirmware == item.IsFirmware) + 1);
                }

                TableItemTakeDownAuxiliaryViewModel viewModel = new TableItemTakeDownAuxiliaryViewModel(this, item);
                // Added through AddSyncToUiThread; items whose SortIndex was 0 have already been
                // given one before this point.
                InternalItems.AddSyncToUiThread(viewModel);

                return viewModel;
            }

            return null;
        }

        /// <inheritdoc />
        protected override void SetBaseInformation()
        {
            DisplayName = Translation["TakeDownAuxiliary_ControlDataFindReplaceDialog"].ToString();

            BackgroundColor = ApplicationSettings.DefaultColors.ColorGroupTakeDown;

            IconResource = "AuxTakeDown16";
            // The white icon name is the base name with "_White" appended, giving
            // "AuxTakeDown16_White".
            IconWhiteResource = IconResource + "_White";
        }
    }
}
