namespace Phx.Components.Data.PatternData.Tables
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    using JetBrains.Annotations;

    using Phx.Components.Data.PatternData.Machine;
    using Phx.Components.Data.PatternData.Pattern;
    using Phx.Components.Data.PatternData.State;

    /// <summary>
    /// Table: technic color
    /// </summary>
    internal class TableRefTechnicColor : TableRefBase<ITableItemRefTechnicColor>, ITableRefTechnicColor
    {
        /// <summary>
        /// Null when this table does not belong to a recolor state; modified notices then go to the
        /// presenter.
        /// </summary>
        [CanBeNull]
        private readonly RecolorSlimStateData recolorSlimState;

        /// <summary>
        /// Keys of the yarn carriers assigned to used items
        /// </summary>
        [NotNull]
        private readonly HashSet<Key16> usedYarnCarrierKeysOfUsedItems = new HashSet<Key16>();

        /// <summary>
        /// Initializes a new instance of the <see cref="TableRefTechnicColor"/> class.
        /// </summary>
        /// <param name="modifyEnqueue">Instance of <see cref="OrderData"/></param>
        /// <param name="recolorSlimState">Instance of <see cref="RecolorSlimStateData"/> or null</param>
        public TableRefTechnicColor([NotNull] OrderData modifyEnqueue, [CanBeNull] RecolorSlimStateData recolorSlimState)
            : base(modifyEnqueue)
        {
            this.recolorSlimState = recolorSlimState;
            // Subscribing here keeps the carrier cache in step with adds and removes.
            this.TableCollectionChanged += this.OnTableCollectionChanged;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TableRefTechnicColor"/> class to use with user interface.
        /// The instance must not used with the editor kernel in any other way.
        /// </summary>
        public TableRefTechnicColor()
            : base(null)
        {
            // used in case of none instance could be external bind for read-only, but must not be set
            this.TableCollectionChanged += this.OnTableCollectionChanged;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TableRefTechnicColor"/> class.
        /// </summary>
        /// <param name="machineData">Instance of <see cref="MachineData"/></param>
        public TableRefTechnicColor([NotNull] MachineData machineData)
            : base(machineData)
        {
            this.TableCollectionChanged += this.OnTableCollectionChanged;
        }

        /// <summary>
        ///     Gets the order data instance.
        /// </summary>
        IOrderData ITableRefTechnicColor.Order => this.Presenter as IOrderData;

        /// <summary>
        ///     Gets the order data instance.
        /// </summary>
        [NotNull]
        internal OrderData Order => (OrderData)this.Presenter;

        /// <summary>
        ///     Update <see cref="usedYarnCarrierKeysOfUsedItems"/>
        /// </summary>
        internal void UpdateUsedYarnCarriers()
        {
            // Rebuilt from scratch, so carriers of removed or no longer used items drop out.
            this.usedYarnCarrierKeysOfUsedItems.Clear();
            foreach (ITableItemRefTechnicColor tableItemRefTechnicColor in this.Items)
            {
                // A carrier key of 0 means no carrier is assigned and is never cached.
                if (tableItemRefTechnicColor.IsUsed && tableItemRefTechnicColor.AssignedYarnCarrierKey.Key != 0)
                {
                    this.usedYarnCarrierKeysOfUsedItems.Add(tableItemRefTechnicColor.AssignedYarnCarrierKey);
                }
            }
        }

        /// <summary>
        ///     Gets the machine data instance.
        /// </summary>
        IMachineData ITableRefTechnicColor.Machine => this.Presenter as IMachineData;

        /// <summary>
        ///     Gets the machine data instance.
        /// </summary>
        [NotNull]
        internal MachineData Machine => (MachineData)this.Presenter;

        /// <summary>
        ///     Checks whether the yarn carrier is used in used technic colors.
        /// </summary>
        public bool IsYarnCarrierUsedByUsedTechnicColor(Key16 yarnCarrierKey)
        {
            // Only as current as the last collection change; item edits that raise no collection
            // event are not reflected.
            return this.usedYarnCarrierKeysOfUsedItems.Contains(yarnCarrierKey);
        }

        /// <summary>
        ///     Method to notify the <see cref="Presenter" /> that this instance was modified
        /// </summary>
        public override void SetModified()
        {
            // A recolor state, when present, takes the notice instead of the presenter.
            if (this.recolorSlimState != null)
            {
                this.recolorSlimState.SetModified();
            }
            else
            {
                base.SetModified();
            }
        }

        /// <summary>
        ///     Creates new table item
        /// </summary>
        /// <returns>New instance of the table item</returns>
        public override ITableItemRefTechnicColor CreateItem()
        {
            return new TableItemRefTechnicColor(null);
        }

        /// <summary>
        ///     Gets Table kind
        /// </summary>
        public override TableKind Kind => TableKind.TechnicColor;

        private void OnTableCollectionChanged(object sender, EventArgs<Enum, ITableItemRefBase> e)
        {
            this.UpdateUsedYarnCarriers();
        }
    }
}
