namespace Phx.Components.Data.PatternData.Tables
{
    using System;
    using JetBrains.Annotations;
    using Newtonsoft.Json;

    /// <summary>
    /// This interface provides a method to get and set the properties of a single pattern group table item.
    /// </summary>
    public interface ITableItemRefSinglePatternGroup : ITableItemRefBase
    {
        #region Events

        /// <summary>
        /// Occurs when properties changed.
        /// </summary>
        event EventHandler<EventArgs<TableItemRefSinglePatternGroupProperties>> TableItemChanged;
        #endregion

        /// <summary>
        /// Creates a deep copy of the current single pattern group table item plus its node items.
        /// </summary>
        /// <returns>The deep copy of the single pattern group item.</returns>
        [NotNull]
        ITableItemRefSinglePatternGroup PhxClone();

        /// <summary>
        /// Gets the parent single pattern group table.
        /// </summary>
        [CanBeNull] ITableRefSinglePatternGroup Table { get; }

        /// <summary>
        /// Never null. It identifies the group for the user.
        /// </summary>
        [NotNull]
        string Name { get; set; }

        /// <summary>
        /// Sort position of the group in its table. Items with lower values come first.
        /// </summary>
        int SortIndex { get; set; }
    }
}
