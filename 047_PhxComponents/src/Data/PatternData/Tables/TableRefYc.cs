namespace Phx.Components.Data.PatternData.Tables
{
    using System;
    using System.Xml.Linq;

    using JetBrains.Annotations;

    using Phx.Components.Data.PatternData.Contracts;
    using Phx.Components.Data.PatternData.Machine;
    using Phx.Components.Data.PatternData.Pattern;
    using Phx.Components.Data.PatternData.State;
    using Phx.Components.Data.PatternData.Yarn;

    /// <summary>
    /// Table: yarn friction correction
    /// </summary>
    internal class TableRefYc : TableRefBase<ITableItemRefYc>, ITableRefYc
    {
        /// <summary>
        ///     Recolor slim state, if any
        /// </summary>
        private readonly RecolorSlimStateData recolorSlimState;

        /// <summary>
        /// Initializes a new instance of the <see cref="TableRefYc"/> class to use with user interface.
        /// The instance must not used with the editor kernel any other way.
        /// </summary>
        public TableRefYc()
            : base(null)
        {
            // used in case of none instance could be external bind for read-only, but must not be set
            this.Presenter = new DummyPresenterForSetupEditor();
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TableRefYc"/> class.
        /// </summary>
        /// <param name="modifyEnqueue">Instance of <see cref="OrderData"/></param>
        /// <param name="recolorSlimState">Instance of <see cref="RecolorSlimStateData"/> or null</param>
        public TableRefYc([NotNull] OrderData modifyEnqueue, [CanBeNull] RecolorSlimStateData recolorSlimState)
            : base(modifyEnqueue)
        {
            // When set, this state takes modified notices and usage updates instead of the
            // presenter.
            this.recolorSlimState = recolorSlimState;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TableRefYc"/> class.
        /// </summary>
        /// <param name="machineData">Instance of <see cref="MachineData"/></param>
        public TableRefYc([NotNull] MachineData machineData)
            : base(machineData)
        {
        }

        /// <summary>
        ///     Gets the ref to <see cref="TableTechnicColor"/>
        /// </summary>
        public ITableRefTechnicColor TableTechnicColor
        {
            get
            {
                // The source is chosen in order: recolor state first, then machine data, then the
                // presenter's own table.
                if (this.recolorSlimState != null)
                {
                    return this.recolorSlimState.TableTechnicColor;
                }

                if (this.Presenter is IMachineData m)
                {
                    return m.Attrib.BaseData.TableTechnicColor;
                }

                // Any other presenter must implement this interface, or the cast throws.
                return ((ITableYcAndTechnicPresenter)this.Presenter).TableTechnicColor;
            }
        }

        /// <inheritdoc />
        IOrderData ITableRefYc.Order => this.Presenter as IOrderData;

        /// <summary>
        ///     Gets the machine data instance.
        /// </summary>
        IMachineData ITableRefYc.Machine => this.Presenter as IMachineData;

        /// <summary>
        /// Method to notify the <see cref="Presenter"/> that this instance was modified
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
        ///     Gets the order data instance.
        /// </summary>
        [CanBeNull]
        internal OrderData Order => this.Presenter as OrderData;

        /// <summary>
        ///     Gets the machine data instance.
        /// </summary>
        [CanBeNull]
        internal MachineData MachineData => this.Presenter as MachineData;

        /// <summary>
        /// Create new table item
        /// </summary>
        /// <returns>New instance of the table item</returns>
        public override ITableItemRefYc CreateItem()
        {
            return new TableItemRefYc(null);
        }

        /// <summary>
        ///     Gets Table kind
        /// </summary>
        public override TableKind Kind => TableKind.Yc;

        /// <summary>
        /// Adds a new powerTable data item
        /// </summary>
        /// <param name="item">The new <see cref="ITableItemRefYc"/> item</param>
        /// <returns>True if succeeded</returns>
        public override bool Add(ITableItemRefYc item)
        {
            // Each border fixation element with a key marks its module as used before the item is
            // added.
            if (item.BorderFixationRightKnittingElement.IsKey)
            {
                this.UpdateModuleUsed(KeKey16.Empty, item.BorderFixationRightKnittingElement, item);
            }

            if (item.BorderFixationLeftKnittingElement.IsKey)
            {
                this.UpdateModuleUsed(KeKey16.Empty, item.BorderFixationLeftKnittingElement, item);
            }

            // A wheel number of 0 or less means no wheel; a positive number becomes the key in the
            // measuring wheel table.
            if (item.YarnMeasureWheelNumber > 0)
            {
                this.UpdateTableUsed(Key16.Empty, new Key16((ushort)item.YarnMeasureWheelNumber), TableKind.YarnMeasureWheel, item);
            }

            return base.Add(item);
        }

        /// <summary>
        ///     Removes a item from the powerTable
        /// </summary>
        /// <param name="key">The key</param>
        /// <param name="setModified">Indicates whether the modified flag should be setted by the operation</param>
        /// <returns>True if succeeded</returns>
        /// <exception cref="InvalidOperationException">if item is not exists</exception>
        public override bool Remove(Key16 key, bool setModified)
        {
            // Usage is released in the same three parts that Add registered, so adds and removes
            // balance.
            if (this.ContainsKey(key))
            {
                ITableItemRefYc item = this[key];
                if (item.BorderFixationRightKnittingElement.IsKey)
                {
                    this.UpdateModuleUsed(item.BorderFixationRightKnittingElement, KeKey16.Empty, item);
                }

                if (item.BorderFixationLeftKnittingElement.IsKey)
                {
                    this.UpdateModuleUsed(item.BorderFixationLeftKnittingElement, KeKey16.Empty, item);
                }

                if (item.YarnMeasureWheelNumber > 0)
                {
                    this.UpdateTableUsed(new Key16((ushort)item.YarnMeasureWheelNumber), Key16.Empty, TableKind.YarnMeasureWheel, item);
                }
            }

            return base.Remove(key, setModified);
        }

        /// <summary>
        /// Method to update the set used flags
        /// </summary>
        /// <param name="oldKey">Former table item key </param>
        /// <param name="newKey">New table item key </param>
        /// <param name="targetTableKind">The target powerTable</param>
        /// <param name="source">The source <see cref="IDataContract"/></param>
        public override void UpdateTableUsed(Key16 oldKey, Key16 newKey, TableKind targetTableKind, IDataContract source)
        {
            // Usage goes to the recolor state when present; otherwise the presenter must not be
            // null or this throws.
            if (this.recolorSlimState != null)
            {
                this.recolorSlimState.UpdateTableUsed(oldKey, newKey, targetTableKind, source);
            }
            else
            {
                this.Presenter.UpdateTableUsed(oldKey, newKey, targetTableKind, source);
            }
        }

        /// <summary>
        /// Dummy to use for the setup editor
        /// </summary>
        private class DummyPresenterForSetupEditor : IModifyEnqueue
        {
            /// <inheritdoc />
            public void SetModified()
            {
            }

            /// <inheritdoc />
            public void UpdateModuleUsed(UnionKeKeyOrId oldValue, UnionKeKeyOrId newValue, IDataContract source)
            {
            }

            /// <inheritdoc />
            public void UpdateColorArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
            {
            }

            /// <inheritdoc />
            public void UpdateModuleArrangementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
            {
            }

            /// <inheritdoc />
            public void UpdatePatternElementUsed(UnionKeyOrId oldValue, UnionKeyOrId newValue, IDataContract source)
            {
            }

            /// <inheritdoc />
            public void UpdateYarnElementUsed(YarnKey oldValue, YarnKey newValue, IDataContract source)
            {
            }

            /// <inheritdoc />
            public void UpdateTableUsed(Key16 oldKey, Key16 newKey, TableKind targetTableKind, IDataContract source)
            {
            }
        }
    }
}
