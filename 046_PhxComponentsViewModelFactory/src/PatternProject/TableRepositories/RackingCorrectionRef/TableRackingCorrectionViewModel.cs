/*
 * Holds the racking-correction table for a pattern project and keeps one view model per data item.
 * The constructor wraps every existing data item through OnItemAdded, then initialises the used
 * and referenced flags and builds IndexDirectValidation with bounds 1 to 50. Item view models
 * report their changes through FireItemChangeEvent, which re-raises them on this table's
 * ItemChanged event with the item attached. SetBaseInformation supplies the display name, color
 * and icon names.
 */
#region Usings

using System;
using System.Linq;
using Phx.Components.Data;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.UI.BasicControls.Validation;
using Phx.Components.ViewModelFactory.Base;
using Phx.Components.ViewModelFactory.Base.Table;
using static Phx.Components.ViewModelFactory.Base.ValidationHelper;
using Phx.Components.ViewModelFactory.PatternProject;
using Phx.Extensions;

#endregion


namespace Phx.Components.ViewModelFactory.PatternProject.TableRepositories.RackingCorrectionRef
{
    public class TableRackingCorrectionViewModel : TableRefParameterBaseViewModel<ITableRefRackingCorrection,
        ITableItemRefRackingCorrection, ITableItemRackingCorrectionViewModel, ITableItemRefNodeRackingCorrection,
        ITableItemNodeRackingCorrectionViewModel>, ITableRackingCorrectionViewModel
    {
        #region Members

        /// <summary>
        /// Backs the ItemChanged event and is cleared in Cleanup after the base cleanup.
        /// </summary>
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();

        #endregion

        #region Constructors

        public TableRackingCorrectionViewModel(PatternProjectDataViewModel parentViewModel, ITableRefRackingCorrection table) : base(parentViewModel, table)
        {
            ParentViewModel = parentViewModel;

            // Items must be wrapped before InitUsedFlags and InitReferencedFlags run.
            foreach (ITableItemRefRackingCorrection tableItem in DataTable)
            {
                OnItemAdded(tableItem);
            }

            InitUsedFlags();
            InitReferencedFlags();

            this.IndexDirectValidation = new Validator();
            IndexDirectRule r = new IndexDirectRule { Minimum = 1, Maximum = 50 };

            this.IndexDirectValidation.AddRule(r);
        }

        #endregion

        #region Properties



        #endregion

        #region Interface ITableRackingCorrectionViewModel

        public Validator IndexDirectValidation { get; }

        public override ITableItemRefRackingCorrection CreateItem() => base.CreateItem();

        public event EventHandler<EventArgs<ITableItemRackingCorrectionViewModel, TableItemRefRackingCorrectionProperties>> ItemChanged
        {
            add => this.itemChangedUiWeakEvent.Add(value);
            remove => this.itemChangedUiWeakEvent.Remove(value);
        }

        #endregion

        #region Public Methods

        public override void Cleanup()
        {
            base.Cleanup();
            this.itemChangedUiWeakEvent.Clear();
        }
#region Internal Methods
        /// <summary>
        /// Wraps the item and the changed property into one argument and fires it with the table as
        /// sender.
        /// </summary>
        internal void FireItemChangeEvent(TableItemRackingCorrectionViewModel tableItemRackingCorrectionViewModel, EventArgs<TableItemRefRackingCorrectionProperties> e)
        {
            this.itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemRackingCorrectionViewModel, TableItemRefRackingCorrectionProperties>(
                                                           tableItemRackingCorrectionViewModel, e.Argument));
        }
#endregion

        #endregion

        #region Public Methods

        #endregion

        #region Protected Methods

        /// <summary>
        /// Sealed, so the call made from the constructor always runs this body, even in a derived
        /// class.
        /// </summary>
        protected sealed override ITableItemRackingCorrectionViewModel OnItemAdded(ITableItemRefRackingCorrection item)
        {
            // A data item that already has a view model is skipped and null is returned.
            if (this.MyItems.All(itm => itm.DataItem != item))
            {
                if (item.SortIndex == 0)
                {
                    // An unset SortIndex is written back to the data item as the count of items
                    // with the same firmware flag plus one; with two firmware items present, a new
                    // firmware item gets 3.
                    item.SortIndex = (ushort)(InternalItems.Count(itm => itm.IsFirmware == item.IsFirmware) + 1);
                }

                TableItemRackingCorrectionViewModel viewModel = new TableItemRackingCorrectionViewModel(this, item);

                InternalItems.AddSyncToUiThread(viewModel);
                return viewModel;
            }

            return null;
        }


        protected override void SetBaseInformation()
        {
            DisplayName = Translation["RackingCorrection_ControlDataFindReplaceDialog"]
                .ToString();
            BackgroundColor = ApplicationSettings.DefaultColors.ColorGroupRacking;
            IconResource = "RackingCorrection16";
            // Derives the white icon name from the normal one, giving "RackingCorrection16_White".
            IconWhiteResource = IconResource + "_White";
        }

        #endregion

    }
}
