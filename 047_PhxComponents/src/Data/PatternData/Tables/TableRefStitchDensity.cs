namespace Phx.Components.Data.PatternData.Tables
{
    using System.Collections.Generic;
    using System.Data;

    using JetBrains.Annotations;

    using Phx.Components.Data.PatternData.Grading;
    using Phx.Extensions;
    using Phx.Components.Infrastructure;

    /// <summary>
    /// Table: stitch density
    /// </summary>
    internal class TableRefStitchDensity : TableRefBase<ITableItemRefStitchDensity>, ITableRefStitchDensity
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TableRefStitchDensity"/> class.
        /// </summary>
        /// <param name="gradingData">Instance of <see cref="GradingData"/></param>
        /// <exception cref="ArgumentException">Th argument is null</exception>
        public TableRefStitchDensity([NotNull] GradingData gradingData)
            : base(gradingData)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TableRefStitchDensity"/> class without presenter.
        /// </summary>
        internal TableRefStitchDensity()
            : base(null)
        {
        }

        /// <summary>
        /// Table ref clone method
        /// </summary>
        /// <returns>Instance of the clone</returns>
        public ITableRefStitchDensity PhxClone()
        {
            // The copy has no presenter, so its modified notices go nowhere.
            var copyTable = new TableRefStitchDensity();
            lock (this.items)
            {
                // Each item is cloned, so the copy does not share item instances with this table.
                this.items.Values.ForEach(item => ((TableRefBase)copyTable).Add(item.PhxCloneIntern()));
            }

            return copyTable;
        }

        /// <summary>
        ///     Gets the grading data instance.
        /// </summary>
        IGradingData ITableRefStitchDensity.GradingData => this.Presenter as IGradingData;

        /// <summary>
        ///     Gets the grading data instance.
        /// </summary>
        [NotNull]
        internal GradingData GradingData => (GradingData)this.Presenter;

        /// <summary>
        /// Create new table item
        /// </summary>
        /// <returns>New instance of the table item</returns>
        public override ITableItemRefStitchDensity CreateItem()
        {
            return new TableItemRefStitchDensity(null);
        }

        /// <summary>
        ///     Gets Table kind
        /// </summary>
        public override TableKind Kind => TableKind.StitchDensity;

        /// <summary>
        /// Method to notify the <see cref="Presenter"/> that this instance was modified
        /// </summary>
        public override void SetModified()
        {
            // Loading and cloning fill the table without counting as an edit.
            if (IoStatus.IsLoadingOrCloningActive)
            {
                return;
            }

            // With no presenter, as in a clone, the notice is dropped.
            this.Presenter?.SetModified();
        }

        /// <summary>
        ///     Gets next free main key.
        /// </summary>
        /// <returns>Next free main key</returns>
        public Key16 GetNextFreeMainKey()
        {
            var key = Key16.Empty;
            // Main numbers run from 1 to 100; 0 is never tried.
            for (ushort i = 1; i <= 100; i++)
            {
                // The candidate key is built from the number by the key helper, not used as the
                // raw number.
                if (!this.ContainsKey(key = key.CreateStitchDensityKey(i)))
                {
                    return key;
                }
            }

            // Key16.Empty tells the caller that all 100 main numbers are taken; no exception is
            // thrown.
            return Key16.Empty;
        }

        /// <summary>
        /// Save this instance
        /// </summary>
        /// <param name="schema">Instance of <see cref="IStorageSchema"/></param>
        /// <param name="targetNode">Instance of the target <see cref="YElement"/></param>
        /// <returns>Instance of the <see cref="YElement"/> with the saved data</returns>
        public override YElement Save(IStorageSchema schema, YElement targetNode)
        {
            int version = schema[StorageDataIdentifier.dataset011];
            if (version != -1)
            {
                // Only version 1 is written here; other versions throw below.
                if (version == 1)
                {
                    lock (this.items)
                    {
                        foreach (KeyValuePair<Key16, TableItemRefBase> item in this.items)
                        {
                            // Every entry is written; unlike the sintral print table, nothing is
                            // filtered by use.
                            targetNode.Add(item.Value.Save(schema, new YElement("e")));
                        }
                    }

                    if (targetNode.HasElements)
                    {
                        targetNode.SetAttributeValue("v", version);
                    }

                    return !targetNode.HasAttributes ? null : targetNode;
                }

                throw new VersionNotFoundException(this.GetType().FullName + ": " + version);
            }

            // With no schema entry for the dataset this table writes nothing, not even through the
            // base save.
            return null;
        }
    }
}
