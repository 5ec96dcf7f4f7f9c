/*
 * View model for the presser foot correction table of a pattern project. It wraps each data item
 * in a TableItemPresserFootCorrectionViewModel and gives unsorted items a sort position. Item
 * views report their changes through FireItemChangeEvent, which this table re-raises as its own
 * ItemChanged event naming the item. The constructor first wraps the existing items and then
 * initialises the used and referenced flags, so those flags are built over the full item list.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using static Phx.Components.ViewModelFactory.Base.ValidationHelper;
using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrection;

namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.PresserFootCorrectionRef
{
    public class TablePresserFootCorrectionViewModel :
        TableRefParameterBaseViewModel<ITableRefPresserFootCorrection, ITableItemRefPresserFootCorrection,
            ITableItemPresserFootCorrectionViewModel, ITableItemRefNodePresserFootCorrection,
            ITableItemNodePresserFootCorrectionViewModel>,
        ITablePresserFootCorrectionViewModel
    {
        #region Events

        private readonly UiWeakEvent itemChangedUiWeakEvent = new();

        #endregion

        #region Ctor

        public TablePresserFootCorrectionViewModel(PatternProjectDataViewModel parentViewModel,
            ITableRefPresserFootCorrection table) : base(parentViewModel, table)
        {
            // Assigned before the items are wrapped.
            ParentViewModel = parentViewModel;
            foreach (var itm in DataTable)
                OnItemAdded(itm);

            // Runs only after every existing data item has been wrapped.
            InitUsedFlags();
            InitReferencedFlags();

            // One shared validator configured with the bounds 1 to 50, built once and exposed
            // through IndexDirectValidation.
            var indexDirectRule = new IndexDirectRule { Minimum = 1, Maximum = 50 };
            IndexDirectValidation = new Validator();
            IndexDirectValidation.AddRule(indexDirectRule);
        }

        #endregion

        #region public properties

        public Validator IndexDirectValidation { get; }

        #endregion

        public override ITableItemRefPresserFootCorrection CreateItem() => base.CreateItem();

        #region Events

        public event EventHandler<EventArgs<ITableItemPresserFootCorrectionViewModel, TableItemRefPresserFootCorrectionProperties>>
            ItemChanged
        {
            add => itemChangedUiWeakEvent.Add(value);
            // ReSharper disable once DelegateSubtraction
            remove => itemChangedUiWeakEvent.Remove(value);
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The base cleanup runs first, then the table's subscriber list is cleared.
        /// </summary>
        public override void Cleanup()
        {
            base.Cleanup();
            itemChangedUiWeakEvent.Clear();
        }

        #endregion

        #region non public methods

        /// <summary>
        /// Sealed, so the call from the constructor always runs this body. A data item that is
        /// already wrapped is skipped and null is returned.
        /// </summary>
        protected sealed override ITableItemPresserFootCorrectionViewModel OnItemAdded(ITableItemRefPresserFootCorrection item)
        {
            if (MyItems.All(itm => itm.DataItem != item))
            {
                // A SortIndex of 0 counts as unassigned. The item is placed after the items with
                // the same firmware flag: with 3 non-firmware items present, a new non-firmware
                // item gets 4.
                if (item.SortIndex == 0)
                    item.SortIndex = (ushort)(InternalItems.Count(itm => itm.IsFirmware == item.IsFirmware) + 1);
                var viewModel = new TableItemPresserFootCorrectionViewModel(this, item);
                InternalItems.AddSyncToUiThread(viewModel);
                return viewModel;
            }
            return null;
        }

        protected override void SetBaseInformation()
        {
            DisplayName = Translation["ShowPresserFootCorrectionSubContextRowBar"].ToString();
            BackgroundColor = ApplicationSettings.DefaultColors.ColorGroupHoldDown;
            IconResource = "PresserFootCorrection16";
            // The white icon name is the normal icon name plus "_White".
            IconWhiteResource = IconResource + "_White";
        }

        #endregion

        /// <summary>
        /// Called by each item after its own listeners have run. It pairs the item with the changed
        /// property so table listeners learn which item changed.
        /// </summary>
        internal void FireItemChangeEvent(TableItemPresserFootCorrectionViewModel tableItemPresserFootCorrectionViewModel,
            EventArgs<TableItemRefPresserFootCorrectionProperties> e)
        {
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemPresserFootCorrectionViewModel, TableItemRefPresserFootCorrectionProperties>(tableItemPresserFootCorrectionViewModel, e.Argument));
        }
    }
}
