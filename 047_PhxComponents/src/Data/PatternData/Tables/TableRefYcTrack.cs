namespace Phx.Components.Data.PatternData.Tables
{
    using System;

    using JetBrains.Annotations;

    using Phx.Components.Data.PatternData.Pattern;
    using Phx.Components.Data.PatternData.State;

    /// <summary>
    /// Table: yarn track
    /// </summary>
    internal class TableRefYcTrack : TableRefBase<ITableItemRefYcTrack>, ITableRefYcTrack
    {
        /// <summary>
        ///     Recolor slim state, if any
        /// </summary>
        private readonly RecolorSlimStateData recolorSlimState;

        /// <summary>
        /// Initializes a new instance of the <see cref="TableRefYcTrack"/> class.
        /// </summary>
        /// <param name="modifyEnqueue">Instance of <see cref="OrderData"/></param>
        /// <param name="recolorSlimState">Instance of <see cref="RecolorSlimStateData"/> or null</param>
        public TableRefYcTrack([NotNull] OrderData modifyEnqueue, [CanBeNull] RecolorSlimStateData recolorSlimState)
            : base(modifyEnqueue)
        {
            // When set, this state takes modified notices and usage updates instead of the
            // presenter.
            this.recolorSlimState = recolorSlimState;
        }

        /// <summary>
        ///     Gets the order data instance.
        /// </summary>
        IOrderData ITableRefYcTrack.Order => (IOrderData)this.Presenter;

        /// <summary>
        ///     Gets the order data instance.
        /// </summary>
        [NotNull]
        internal OrderData Order => (OrderData)this.Presenter;

        /// <summary>
        /// Create new table item
        /// </summary>
        /// <returns>New instance of the table item</returns>
        public override ITableItemRefYcTrack CreateItem()
        {
            return new TableItemRefYcTrack(null);
        }

        /// <summary>
        /// Gets Table kind
        /// </summary>
        public override TableKind Kind => TableKind.YcTrack;

        /// <summary>
        /// Gets next free key.
        /// </summary>
        /// <returns>Next free key</returns>
        public Key16 GetNextFreeKey()
        {
            // Returns the lowest free raw key from 1 to 65534.
            for (ushort mainKey = 1; mainKey < 65535; mainKey++)
            {
                if (!this.items.ContainsKey((Key16)mainKey))
                {
                    return (Key16)mainKey;
                }
            }

            // Thrown when every key in that range is taken.
            throw new NotFiniteNumberException("no more free keys available");
        }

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
        /// Method to update the set used flags
        /// </summary>
        /// <param name="oldKey">Former table item key </param>
        /// <param name="newKey">New table item key </param>
        /// <param name="targetTableKind">The target powerTable</param>
        /// <param name="source">The source <see cref="IDataContract"/></param>
        public override void UpdateTableUsed(Key16 oldKey, Key16 newKey, TableKind targetTableKind, IDataContract source)
        {
            // Usage goes to the recolor state when present; otherwise the presenter is used
            // directly.
            if (this.recolorSlimState != null)
            {
                this.recolorSlimState.UpdateTableUsed(oldKey, newKey, targetTableKind, source);
            }
            else
            {
                this.Presenter.UpdateTableUsed(oldKey, newKey, targetTableKind, source);
            }
        }
    }
}
