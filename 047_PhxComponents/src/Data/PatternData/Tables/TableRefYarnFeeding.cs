namespace Phx.Components.Data.PatternData.Tables
{
    using System;

    using JetBrains.Annotations;

    using Phx.Components.Data.PatternData.Pattern;

    /// <summary>
    /// Table: yarn feeding
    /// </summary>
    internal class TableRefYarnFeeding : TableRefBase<ITableItemRefYarnFeeding>, ITableRefYarnFeeding
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TableRefYarnFeeding"/> class.
        /// </summary>
        /// <param name="orderData">Instance of <see cref="OrderData"/></param>
        /// <exception cref="ArgumentException">Th argument is null</exception>
        public TableRefYarnFeeding([NotNull] OrderData orderData)
            : base(orderData)
        {
        }

        /// <summary>
        ///     Gets the order data instance.
        /// </summary>
        IOrderData ITableRefYarnFeeding.Order => (IOrderData)this.Presenter;

        /// <summary>
        ///     Gets the order data instance.
        /// </summary>
        [NotNull]
        internal OrderData Order => (OrderData)this.Presenter;

        /// <summary>
        /// Create new table item
        /// </summary>
        /// <returns>New instance of the table item</returns>
        public override ITableItemRefYarnFeeding CreateItem()
        {
            return new TableItemRefYarnFeeding(null);
        }

        /// <summary>
        ///     Gets Table kind
        /// </summary>
        public override TableKind Kind => TableKind.YarnFeeding;

        /// <summary>
        ///     Gets the next free key.
        /// </summary>
        /// <returns>Next free key</returns>
        public Key16 GetNextFreeKey()
        {
            // Same search as the yarn table: lowest free raw key from 1 to 65534.
            for (ushort mainKey = 1; mainKey < 65535; mainKey++)
            {
                // The item dictionary is read here without taking the item lock.
                if (!this.items.ContainsKey((Key16)mainKey))
                {
                    return (Key16)mainKey;
                }
            }

            // Thrown instead of returning an empty key when the range is exhausted.
            throw new NotFiniteNumberException("no more free keys available");
        }
    }
}
