/*
 * Wraps a table of yarn-carrier references in row view models and tracks which carrier types the
 * current machine supports, along with each type's width limits. Both constructors wrap every
 * existing row through OnItemAdded. Only the constructor taking an OrderDataViewModel subscribes
 * to machine exchange and fills the type list and the per-type attribute dictionary, which the
 * width getters read by key. Row and sub-node view models report changes through the internal
 * FireItemChangeEvent overloads, which re-raise them as the three public events. Cleanup empties
 * those events' subscriber lists before the base cleanup runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;
using Phx.Components.Data.PatternData.Tables;
using Phx.Components.Infrastructure;
using Phx.Components.ViewModelFactory.Base.Table;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order;
using Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef;
using Phx.Components.Data.PatternData.Machine;
using Phx.Framework;
using Phx.Components.ViewModelFactory.PatternProject;

namespace Phx.Components.ViewModelFactory.PatternProject.PatternCollection.Order.YcRef
{
    public class TableYcViewModel : TableRefBaseViewModel<ITableRefYc, ITableItemRefYc, ITableItemYcViewModel>, ITableYcViewModel
    {
        private readonly UiWeakEvent itemChangedUiWeakEvent = new UiWeakEvent();
        private readonly UiWeakEvent itemNodeTechnicYarnChangedUiWeakEvent = new UiWeakEvent();
        private readonly UiWeakEvent itemNodeYarnCarrierChangedUiWeakEvent = new UiWeakEvent();
        /// <summary>
        /// Keyed by carrier type and rebuilt from scratch on each machine update. Every width
        /// getter below indexes it directly, so asking for a type absent here throws
        /// KeyNotFoundException.
        /// </summary>
        internal readonly Dictionary<YcType, YcTypeMachineAttributes> machineAttributesOfYcTypes = new Dictionary<YcType, YcTypeMachineAttributes>();

        /// <summary>
        /// Stays null until UpdatePossibleYcTypeAttributesOfMachine runs, and the temporary-table
        /// constructor never calls it.
        /// </summary>
        private List<IMcAttribSupportedYcItem> possibleYcTypes;

        public TableYcViewModel([NotNull] OrderDataViewModel parentViewModel, ITableRefYc table) : base(table)
        {
            ParentViewModel = parentViewModel;
            PatternProjectDataViewModel = ParentViewModel.ParentViewModel.PatternProjectDataViewModel;

            foreach (var item in DataTable)
            {
                OnItemAdded(item);
            }

            // Later machine exchanges rebuild the carrier-type data. The call on the next line
            // covers the machine already loaded, since the event only reports later changes.
            ParentViewModel.ParentViewModel.MachineDataViewModel.MachineExchanged += MachineDataViewModelOnMachineChanged;
            UpdatePossibleYcTypeAttributesOfMachine(ParentViewModel.ParentViewModel.MachineDataViewModel.MachineData);
        }

        private void MachineDataViewModelOnMachineChanged(object sender, EventArgs e)
        {
            UpdatePossibleYcTypeAttributesOfMachine(ParentViewModel.ParentViewModel.MachineDataViewModel.MachineData);
        }

        /// <summary>
        /// Builds a table without an order parent, so ParentViewModel and OrderDataViewModel stay
        /// null and no machine subscription is made. The attribute dictionary stays empty unless
        /// UpdatePossibleYcTypeAttributesOfMachine is called from outside.
        /// </summary>
        public TableYcViewModel(PatternProjectDataViewModel patternProjectDataViewModel, ITableRefYc table, ITableRefTechnicColor tableTechnicColor, bool isTemporary) : base(table)
        {
            IsTemporaryTable = isTemporary;
            // Only this constructor sets it; the order-based constructor leaves it null.
            TableRefTechnicColorForPropertiesDialog = tableTechnicColor;
            PatternProjectDataViewModel = patternProjectDataViewModel;

            foreach (var item in DataTable)
            {
                OnItemAdded(item);
            }
        }

        [CanBeNull]
        public OrderDataViewModel ParentViewModel { get; }

        [CanBeNull]
        public ITableRefTechnicColor TableRefTechnicColorForPropertiesDialog { get; }

        public bool IsTemporaryTable { get; }


        public event EventHandler<EventArgs<IYcDataViewModel, YcProperties>> ItemSubNodeYarnCarrierChanged
        {
            add
            {
                itemNodeYarnCarrierChangedUiWeakEvent.Add(value);
            }
            remove
            {
                itemNodeYarnCarrierChangedUiWeakEvent.Remove(value);
            }
        }

        public IOrderDataViewModel OrderDataViewModel => ParentViewModel;

        public override IPatternProjectDataViewModel PatternProjectDataViewModel { get; }

        public List<IMcAttribSupportedYcItem> PossibleYcTypes
        {
            get
            {
                return possibleYcTypes;
            }
        }

        public event EventHandler<EventArgs<ITableItemYcViewModel, TableItemRefYcProperties>> ItemChanged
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

        public event EventHandler<EventArgs<ITechnicYarnDataViewModel, TableItemRefTechnicColorProperties>> ItemSubNodeTechnicYarnChanged
        {
            add
            {
                itemNodeTechnicYarnChangedUiWeakEvent.Add(value);
            }
            remove
            {
                itemNodeTechnicYarnChangedUiWeakEvent.Remove(value);
            }
        }

        

        /// <summary>
        /// Empties the three subscriber lists held by this class, then lets the base class release
        /// its own state.
        /// </summary>
        public override void Cleanup()
        {
            itemChangedUiWeakEvent.Clear();
            itemNodeTechnicYarnChangedUiWeakEvent.Clear();
            itemNodeYarnCarrierChangedUiWeakEvent.Clear();
            base.Cleanup();
        }

        /// <summary>
        /// Row view models report their property changes here. The row and the changed property are
        /// repackaged into one two-argument EventArgs, with this table as sender.
        /// </summary>
        internal void FireItemChangeEvent(ITableItemYcViewModel tableItemYcViewModel, EventArgs<TableItemRefYcProperties> e)
        {
            itemChangedUiWeakEvent.FireEvent(this, new EventArgs<ITableItemYcViewModel, TableItemRefYcProperties>(tableItemYcViewModel, e.Argument));
        }

        /// <summary>
        /// Same pattern for a yarn-carrier sub-node, raised as ItemSubNodeYarnCarrierChanged.
        /// </summary>
        internal void FireItemChangeEvent(YcDataViewModel ycDataViewModel, EventArgs<YcProperties> e)
        {
            itemNodeYarnCarrierChangedUiWeakEvent.FireEvent(this, new EventArgs<IYcDataViewModel, YcProperties>(ycDataViewModel, e.Argument));
        }

        /// <summary>
        /// Same pattern for a technic-yarn sub-node, raised as ItemSubNodeTechnicYarnChanged.
        /// </summary>
        internal void FireItemChangeEvent(TechnicYarnDataViewModel technicYarnDataViewModel, EventArgs<TableItemRefTechnicColorProperties> e)
        {
            itemNodeTechnicYarnChangedUiWeakEvent.FireEvent(this, new EventArgs<ITechnicYarnDataViewModel, TableItemRefTechnicColorProperties>(technicYarnDataViewModel, e.Argument));
        }
        
        /// <summary>
        /// Wraps a data row only if no existing view model already holds that same row, compared
        /// with !=. A second call for the same row returns null and adds nothing, so callers must
        /// allow a null result.
        /// </summary>
        protected sealed override ITableItemYcViewModel OnItemAdded(ITableItemRefYc item)
        {
            if (MyItems.All(itm => itm.DataItem != item))
            {
                var workOrderItem = new TableItemYcViewModel(this, item);

                // The new view model goes into InternalItems through the factory's UI-thread
                // helper, not a direct Add.
                Factory.AddSyncToUiThread<ITableItemYcViewModel>(InternalItems, workOrderItem);

                return workOrderItem;
            }
            return null;
        }

        /// <summary>
        /// This table has no base information to set, so the override is left empty.
        /// </summary>
        protected override void SetBaseInformation()
        {
        }

        /// <summary>
        /// Replaces the type list with a new list copied from the machine's supported types and
        /// rebuilds the dictionary with one entry per listed type. For example, a machine listing
        /// two types leaves exactly two keys.
        /// </summary>
        public void UpdatePossibleYcTypeAttributesOfMachine(IMachineData machineData)
        {
            possibleYcTypes = machineData.Attrib.SupportedYc.PossibleYcTypes.ToList();
            if (possibleYcTypes != null)
            {
                // Cleared first, so types the previous machine supported but the new one lacks no
                // longer pass MachineAttributesOfYcTypesHasKey.
                machineAttributesOfYcTypes.Clear();
                foreach (var pt in possibleYcTypes)
                {
                    machineAttributesOfYcTypes.Add(pt.YcType, new YcTypeMachineAttributes(pt));
                    // (other version: YcType holds no BottomPlating, Plating or Plain carrier type)
                    // Plain carriers take the limits of a plating type. Dictionary.Add throws on a
                    // repeated key, so Plain must not also come as its own entry or from a second
                    // plating type.
                    // if (pt.YcType == YcType.BottomPlating || pt.YcType == YcType.Plating)
                    // {
                    //     machineAttributesOfYcTypes.Add(YcType.Plain, new YcTypeMachineAttributes(pt));
                    // }
                }
                if (!Features.IsFeatureEnabled(FeatureKind.NoSnapIn))
                {
                    possibleYcTypes.RemoveAll(x => false /* x.YcType == YcType.SnapAdded: other version */);
                }
            }
        }

        /// <summary>
        /// Lets callers check a type before calling the getters below, which index the dictionary
        /// and throw on a missing key.
        /// </summary>
        public bool MachineAttributesOfYcTypesHasKey(YcType ycType)
        {
            return machineAttributesOfYcTypes.ContainsKey(ycType);
        }

        /// <summary>
        /// Reads the attributes stored for the type. The Max and Min getters that follow return
        /// nullable values, so those limits may come back as null.
        /// </summary>
        public short GetCabinetWidthInNIC32(YcType ycType)
        {
            return machineAttributesOfYcTypes[ycType].CabinetWidthInNIC32;
        }

        public int GetEngagingWidthInMM(YcType ycType)
        {
            return machineAttributesOfYcTypes[ycType].EngagingWidthInMM;
        }

        public short? GetMaxCabinetWidthInMM(YcType ycType)
        {
            return machineAttributesOfYcTypes[ycType].MaxCabinetWidthInMM;
        }

        public double? GetMaxEngagingWidthInMM(YcType ycType)
        {
            return machineAttributesOfYcTypes[ycType].MaxEngagingWidthInMM;
        }

        public short? GetMinCabinetWidthInMM(YcType ycType)
        {
            return machineAttributesOfYcTypes[ycType].MinCabinetWidthInMM;
        }

        public double? GetMinEngagingWidthInMM(YcType ycType)
        {
            return machineAttributesOfYcTypes[ycType].MinEngagingWidthInMM;
        }
    }
}
