namespace Phx.Components.Data.PatternData.Tables
{
    using System;

    using JetBrains.Annotations;

    using Phx.Components.Data.PatternData.PatternProject;

    /// <summary>
    /// Table: yarn
    /// </summary>
    internal class TableRefYarn : TableRefBase<ITableItemRefYarn>, ITableRefYarn
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TableRefYarn"/> class.
        /// </summary>
        /// <param name="patternProject">Instance of <see cref="PatternProjectData"/></param>
        /// <exception cref="ArgumentException">Th argument is null</exception>
        public TableRefYarn([NotNull] PatternProjectData patternProject)
            : base(patternProject)
        {
        }

        /// <summary>
        ///     Gets the pattern project instance.
        /// </summary>
        public IPatternProjectData PatternProject => (IPatternProjectData)this.Presenter;

        /// <summary>
        /// Create new table item
        /// </summary>
        /// <returns>New instance of the table item</returns>
        public override ITableItemRefYarn CreateItem()
        {
            return new TableItemRefYarn(null);
        }

        /// <summary>
        ///     Gets Table kind
        /// </summary>
        public override TableKind Kind => TableKind.Yarn;

        /// <summary>
        ///     Gets next free key.
        /// </summary>
        /// <returns>Next free key</returns>
        public Key16 GetNextFreeKey()
        {
            // Returns the lowest free raw key from 1 upward; 0 and 65535 are never returned.
            for (ushort i = 1; i < 65535; i++)
            {
                // The item dictionary is read without the lock that the save methods take.
                if (!this.items.ContainsKey((Key16)i))
                {
                    return (Key16)i;
                }
            }

            // Reached only when keys 1 to 65534 are all taken.
            throw new NotFiniteNumberException("no more free keys available");
        }
    }
}
