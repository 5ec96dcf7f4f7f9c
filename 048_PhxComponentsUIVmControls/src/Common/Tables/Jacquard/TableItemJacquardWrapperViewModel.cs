/*
 * Exposes one jacquard item view model as bindable row properties: most setters write straight
 * through to ItemViewModel, and the change notifications come back by another path, through the
 * item's ItemChanged event into OnItemChanged. That handler raises the matching wrapper properties
 * and then asks the owning table to invalidate its groups. Knitting element cells read a helper
 * owned by the table. Each read points that helper at this row's value and subscribes a handler
 * that writes the pick back and closes the drop-down. ParentViewModel must be set, by constructor
 * or SetParent, before the helper, colour or sibling members are used, and InitItemViewModel must
 * run before item changes are relayed.
 */
namespace Phx.Components.UI.VmControls.Common.Tables.Jacquard
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData;
    using Phx.Components.Data.PatternData.Tables;
    using Phx.Components.UI.VmControls.Common.KnittingActionSelector.Helper;
    using Phx.Components.UI.VmControls.Common.NewColorSelection;
    using Phx.Components.UI.VmControls.Common.Tables.Base;
    using Phx.Components.ViewModelFactory;
    using Phx.Components.ViewModelFactory.PatternProject.TableRepositories.JacquardRef;
    using Phx.Components.ViewModelFactory.StaticRepositories.JacquardPictureSide;
    using Phx.Components.ViewModelFactory.StaticRepositories.JacquardUseOfStitchLength;
    using static Phx.Components.UI.VmControls.Pattern.Configuration.Sections.SectionViewModelBase;

    /// <summary>
    /// Wraps one jacquard row (written from the jacquard table's columns and commands): colour,
    /// sort index, the jacquard, block and intarsia knitting element selectors, the two block
    /// colours, stitch length usage, offsets, picture side and the system workflow of the row's
    /// item view model.
    /// </summary>
    public class TableItemJacquardWrapperViewModel : TableItemBaseWrapperViewModel<ITableItemRefJacquard, ITableItemJacquardViewModel>
    {
        /// <summary>
        /// Open state of each drop-down cell; every selection handler below sets its flag false, so
        /// the drop-down closes once a value is picked.
        /// </summary>
        private bool isJacquardKeDropDownOpen;
        private bool isNetPickupBlockJacquardDropDownOpen;
        private bool isNetEndBlockJacquardDropDownOpen;
        private bool isNetPickupIntarsiaJacquardDropDownOpen;
        private bool isNetPickupBlockColorKeyDropDownOpen;
        private bool isNetEndBlockColorKeyDropDownOpen;

        /// <summary>
        /// Keeps the owning table so the members below can reach its helpers, its colour selectors,
        /// its rows and its group invalidation.
        /// </summary>
        public TableItemJacquardWrapperViewModel(TableJacquardControlViewModel parentViewModel, ITableItemJacquardViewModel itemViewModel) : base(itemViewModel, true)
        {
            this.ParentViewModel = parentViewModel;
        }

        /// <summary>
        /// Leaves ParentViewModel null; SetParent must follow before any member that dereferences
        /// the parent without a null check, such as the helper getters or the IsInGlobalStatus
        /// setter.
        /// </summary>
        public TableItemJacquardWrapperViewModel()
        {
        }

        public TableJacquardControlViewModel ParentViewModel { get; private set; }

        /// <summary>
        /// Sets the owner for wrappers built with the parameterless constructor.
        /// </summary>
        public void SetParent(TableJacquardControlViewModel tableJacquardControlViewModel)
        {
            this.ParentViewModel = tableJacquardControlViewModel;
        }

        public override bool IsInGlobalStatus
        {
            get => base.IsInGlobalStatus;
            set
            {
                // Only a real change reaches the table, so setting the same value twice calls
                // SetItemToGlobalStatus once; the base value is stored first, so the table sees
                // the new state.
                if (this.IsInGlobalStatus != value)
                {
                    base.IsInGlobalStatus = value;
                    this.ParentViewModel.SetItemToGlobalStatus(this);
                }
            }
        }

        public override DataColor ItemColor
        {
            get => this.ItemViewModel.ColorTableDataColor;
            set
            {
                // Equal values are skipped; the wrapper's notifications for ItemColor, Color and
                // ColorInHex come from OnItemChanged, not from this setter.
                if (this.ItemColor != value)
                {
                    this.ItemViewModel.ColorTableDataColor = value;
                }
            }
        }

        public override ushort SortIndex
        {
            get => this.ItemViewModel.SortIndex;
            set => this.ItemViewModel.SortIndex = value;
        }

        /// <summary>
        /// The second colour sequence cell shows only for rows that use it.
        /// </summary>
        public bool IsVisibleSecondColorSequence => this.ItemViewModel.UseSecondColorSequence;

        /// <summary>
        /// Fetched from the factory on every read; its Items back both the combo box and the lookup
        /// in StitchLengthUsage.
        /// </summary>
        public IJacquardUseOfStitchLengthViewModel JacquardUseOfStitchLengthViewModel => ViewModel.Factory.GetJacquardUseOfStitchLengthViewModel();

        /// <summary>
        /// The combo box column binds the selected entry (it has no value path).
        /// </summary>
        public IJacquardUseOfStitchLengthItemViewModel StitchLengthUsage
        {
            // Maps the stored value back to its list entry; if no entry holds that value, the
            // getter returns null.
            get => this.JacquardUseOfStitchLengthViewModel.Items.FirstOrDefault(itm => itm.Value == this.ItemViewModel.StitchLengthUsage);
            set
            {
                // A null selection is ignored, so the stored usage is never cleared through this
                // setter.
                if (value != null)
                {
                    this.ItemViewModel.StitchLengthUsage = value.Value;
                }
            }
        }

        /// <summary>
        /// Both offsets are refreshed together when the item reports an Offset change, since that
        /// single case covers X and Y.
        /// </summary>
        public int OffsetX
        {
            get => this.ItemViewModel.OffsetX;
            set => this.ItemViewModel.OffsetX = value;
        }

        public int OffsetY
        {
            get => this.ItemViewModel.OffsetY;
            set => this.ItemViewModel.OffsetY = value;
        }

        public int NetBackNarrowerWidth
        {
            get => this.ItemViewModel.NetBackNarrowerWidth;
            set => this.ItemViewModel.NetBackNarrowerWidth = value;
        }

        public JacquardPictureSide PictureSide
        {
            get => this.ItemViewModel.PictureSide;
            set => this.ItemViewModel.PictureSide = value;
        }

        /// <summary>
        /// Read from the factory each time; the column binds these entries against PictureSide.
        /// </summary>
        public IEnumerable<IJacquardPictureSideItemViewModel> PictureSideItems => ViewModel.Factory.GetJacquardPictureSideViewModel().Items;

        /// <summary>
        /// Zero matches the empty first entry of JacquardWorkflows, so a row with no workflow shows
        /// a blank cell.
        /// </summary>
        public ushort JacquardSystemWorkflow
        {
            get => this.ItemViewModel.JacquardSystemWorkflow;
            set => this.ItemViewModel.JacquardSystemWorkflow = value;
        }

        /// <summary>
        /// The known system workflows by their id, after an empty entry for 0 (no workflow, what
        /// the machine data resets the rows to when the system count changes).
        /// </summary>
        public IEnumerable<ComboItem<ushort>> JacquardWorkflows =>
            new[] { new ComboItem<ushort> { Value = 0, Resource = string.Empty, UseTranslation = false } }
                .Concat(DependencyInjectionFactory.GetInstance<IJacquardSystemWorkflows>().AllWorkflows
                    .OrderBy(workflow => workflow.Id)
                    .Select(workflow => new ComboItem<ushort> { Value = workflow.Id, Resource = workflow.Name, UseTranslation = false }));

        /// <summary>
        /// Each read asks the table for its helper, sets it to this row's current element and
        /// subscribes OnJacquardKeChanged, so a later pick on that helper is written to this row.
        /// </summary>
        public KnittingActionSelectorHelper JacquardKeHelper
        {
            get
            {
                KnittingActionSelectorHelper helper = this.ParentViewModel.GetJacquardKeHelper();
                helper.SetKeyOrId(this.ItemViewModel.JacquardKnittingElement);
                helper.SelectedKnittingElementChanged += this.OnJacquardKeChanged;
                return helper;
            }
        }

        /// <summary>
        /// Same pattern for the block start element; the value may hold no key, since the handler
        /// stores the helper's nullable KeyOrId as it is.
        /// </summary>
        public KnittingActionSelectorHelper BlockJacquardStartKeHelper
        {
            get
            {
                KnittingActionSelectorHelper helper = this.ParentViewModel.GetBlockJacquardStartKeHelper();
                helper.SetKeyOrId(this.ItemViewModel.NetPickupBlockKnittingElement);
                helper.SelectedKnittingElementChanged += this.OnBlockJacquardStartKeChanged;
                return helper;
            }
        }

        /// <summary>
        /// Block end counterpart, reading and writing NetEndBlockKnittingElement.
        /// </summary>
        public KnittingActionSelectorHelper BlockJacquardEndKeHelper
        {
            get
            {
                KnittingActionSelectorHelper helper = this.ParentViewModel.GetBlockJacquardEndKeHelper();
                helper.SetKeyOrId(this.ItemViewModel.NetEndBlockKnittingElement);
                helper.SelectedKnittingElementChanged += this.OnBlockJacquardEndKeChanged;
                return helper;
            }
        }

        /// <summary>
        /// Intarsia counterpart, reading and writing NetPickupIntarsiaKnittingElement.
        /// </summary>
        public KnittingActionSelectorHelper IntarsiaJacquardStartKeHelper
        {
            get
            {
                KnittingActionSelectorHelper helper = this.ParentViewModel.GetIntarsiaJacquardStartKeHelper();
                helper.SetKeyOrId(this.ItemViewModel.NetPickupIntarsiaKnittingElement);
                helper.SelectedKnittingElementChanged += this.OnIntarsiaJacquardStartKeChanged;
                return helper;
            }
        }

        /// <summary>
        /// The JacquardColors value tells the table which of the row's two block colours the
        /// returned selector edits, here the pickup colour and below the end colour.
        /// </summary>
        public ColorSelectionViewModel NetPickupBlockColorSelectionViewModel => this.ParentViewModel.GetColorSelectionViewModel(this, TableJacquardControlViewModel.JacquardColors.NetPickupColor);

        public ColorSelectionViewModel NetEndBlockColorSelectionViewModel => this.ParentViewModel.GetColorSelectionViewModel(this, TableJacquardControlViewModel.JacquardColors.NetEndColor);

        /// <summary>
        /// Each drop-down flag notifies only on a real change, so closing an already closed
        /// drop-down raises nothing.
        /// </summary>
        public bool IsJacquardKeDropDownOpen
        {
            get => this.isJacquardKeDropDownOpen;
            set
            {
                if (this.isJacquardKeDropDownOpen != value)
                {
                    this.isJacquardKeDropDownOpen = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public bool IsNetPickupBlockJacquardDropDownOpen
        {
            get => this.isNetPickupBlockJacquardDropDownOpen;
            set
            {
                if (this.isNetPickupBlockJacquardDropDownOpen != value)
                {
                    this.isNetPickupBlockJacquardDropDownOpen = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public bool IsNetEndBlockJacquardDropDownOpen
        {
            get => this.isNetEndBlockJacquardDropDownOpen;
            set
            {
                if (this.isNetEndBlockJacquardDropDownOpen != value)
                {
                    this.isNetEndBlockJacquardDropDownOpen = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public bool IsNetPickupIntarsiaJacquardDropDownOpen
        {
            get => this.isNetPickupIntarsiaJacquardDropDownOpen;
            set
            {
                if (this.isNetPickupIntarsiaJacquardDropDownOpen != value)
                {
                    this.isNetPickupIntarsiaJacquardDropDownOpen = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public bool IsNetPickupBlockColorKeyDropDownOpen
        {
            get => this.isNetPickupBlockColorKeyDropDownOpen;
            set
            {
                if (this.isNetPickupBlockColorKeyDropDownOpen != value)
                {
                    this.isNetPickupBlockColorKeyDropDownOpen = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        public bool IsNetEndBlockColorKeyDropDownOpen
        {
            get => this.isNetEndBlockColorKeyDropDownOpen;
            set
            {
                if (this.isNetEndBlockColorKeyDropDownOpen != value)
                {
                    this.isNetEndBlockColorKeyDropDownOpen = value;
                    this.OnAutoPropertyChanged();
                }
            }
        }

        /// <summary>
        /// The subscription made here is removed in Cleanup.
        /// </summary>
        internal override void InitItemViewModel()
        {
            // The base initialisation runs first, then the handler is added, so item changes reach
            // this wrapper from here on.
            base.InitItemViewModel();
            this.ItemViewModel.ItemChanged += this.OnItemChanged;
        }

        public override void Cleanup()
        {
            // Without this removal the item would keep calling OnItemChanged on a discarded
            // wrapper and keep invalidating its table's groups.
            base.Cleanup();
            this.ItemViewModel.ItemChanged -= this.OnItemChanged;
        }

        protected override IEnumerable<TableItemBaseWrapperViewModel<ITableItemRefJacquard, ITableItemJacquardViewModel>> GetInternalItems()
        {
            // Supplies the table's InternalItems as this row's siblings; this throws if
            // ParentViewModel is still null.
            return this.ParentViewModel.InternalItems;
        }

        protected override int GetMaxSortIndex()
        {
            // Delegates to the table, so the maximum is taken over all its rows, not this row
            // alone.
            return this.ParentViewModel.GetMaxSortIndex();
        }

        /// <summary>
        /// Relays the item's changes to the wrapper's own columns; a change of the attributes that
        /// make two jacquards the same marks the table's groups stale.
        /// </summary>
        private void OnItemChanged(object sender, EventArgs<TableItemRefJacquardProperties> e)
        {
            // Maps each item property to the wrapper properties bound to it. A colour change
            // raises three because ItemColor, Color and ColorInHex all show the same colour; a
            // property with no case raises nothing here.
            switch (e.Argument)
            {
                case TableItemRefJacquardProperties.ColorTableDataColor:
                    this.OnPropertyChanged(() => this.ItemColor);
                    this.OnPropertyChanged(() => this.Color);
                    this.OnPropertyChanged(() => this.ColorInHex);
                    break;
                case TableItemRefJacquardProperties.SortIndex:
                    this.OnPropertyChanged(() => this.SortIndex);
                    break;
                case TableItemRefJacquardProperties.UseSecondColorSequence:
                    this.OnPropertyChanged(() => this.IsVisibleSecondColorSequence);
                    break;
                case TableItemRefJacquardProperties.StitchLengthUsage:
                    this.OnPropertyChanged(() => this.StitchLengthUsage);
                    break;
                case TableItemRefJacquardProperties.Offset:
                    this.OnPropertyChanged(() => this.OffsetX);
                    this.OnPropertyChanged(() => this.OffsetY);
                    break;
                case TableItemRefJacquardProperties.NetBackNarrowerWidth:
                    this.OnPropertyChanged(() => this.NetBackNarrowerWidth);
                    break;
                case TableItemRefJacquardProperties.PictureSide:
                    this.OnPropertyChanged(() => this.PictureSide);
                    break;
                case TableItemRefJacquardProperties.JacquardSystemWorkflow:
                    this.OnPropertyChanged(() => this.JacquardSystemWorkflow);
                    break;
            }

            // Runs after every change, including properties with no case above; the null check
            // lets changes that arrive before SetParent pass without a table.
            this.ParentViewModel?.InvalidateGroupsOfItems();
        }

        private void OnJacquardKeChanged(object sender, EventArgs e)
        {
            // Unlike the other handlers, a null key leaves the jacquard element unchanged, so
            // picking an entry with no key keeps the old element. The drop-down closes either way.
            UnionKeKeyOrId? keyOrId = ((KnittingActionSelectorHelper)sender).KeyOrId;
            if (keyOrId != null)
            {
                this.ItemViewModel.JacquardKnittingElement = keyOrId.Value;
            }

            this.IsJacquardKeDropDownOpen = false;
        }

        /// <summary>
        /// The default entry gives no key: the row then takes the configuration's element.
        /// </summary>
        private void OnBlockJacquardStartKeChanged(object sender, EventArgs e)
        {
            this.ItemViewModel.NetPickupBlockKnittingElement = ((KnittingActionSelectorHelper)sender).KeyOrId;
            this.IsNetPickupBlockJacquardDropDownOpen = false;
        }

        private void OnBlockJacquardEndKeChanged(object sender, EventArgs e)
        {
            // As with the block start element, a null key is stored and clears the row's own end
            // element.
            this.ItemViewModel.NetEndBlockKnittingElement = ((KnittingActionSelectorHelper)sender).KeyOrId;
            this.IsNetEndBlockJacquardDropDownOpen = false;
        }

        private void OnIntarsiaJacquardStartKeChanged(object sender, EventArgs e)
        {
            // A null key is stored here as well, clearing the row's own intarsia start element
            // before its drop-down closes.
            this.ItemViewModel.NetPickupIntarsiaKnittingElement = ((KnittingActionSelectorHelper)sender).KeyOrId;
            this.IsNetPickupIntarsiaJacquardDropDownOpen = false;
        }
    }
}
