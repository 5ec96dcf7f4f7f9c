namespace Phx.Components.Data.PatternData.Tables
{
    using System;
    using JetBrains.Annotations;
    using Newtonsoft.Json;
    using Phx.Components.Data.PatternData.Pattern;

    /// <summary>
    /// This interface provides a method to get and set the properties of a Stitch Length Second table item.
    /// </summary>
    public interface ITableItemRefStitchLengthSecond : ITableItemRefParameterBase<ITableItemRefNodeStitchLengthSecond>
    {
        #region Events

        /// <summary>
        /// Occurs when properties changed.
        /// </summary>
        event EventHandler<EventArgs<TableItemRefStitchLengthSecondProperties>> TableItemChanged;
        #endregion

        /// <summary>
        /// Creates a deep copy of the current Stitch Length Second table item plus its node items.
        /// </summary>
        /// <returns>The deep copy of the Stitch Length Second table item.</returns>
        [NotNull]
        ITableItemRefStitchLengthSecond PhxClone();
        
        /// <summary>
        /// Determines whether the passed Stitch Length Second table item equals the current object (except the
        /// properties ItemType, IsUsed and the Key) and if the nodes are the same.
        /// </summary>
        /// <param name="other">The other Stitch Length to compare with.</param>
        /// <param name="singlePatternData">The single pattern in which the other Stitch Length is located.</param>
        /// <returns>
        ///     <c>true</c> if the specified object is equal to the current object; otherwise, <c>false</c>.
        /// </returns>
        bool IsEqualWithNodesWithoutDescription(ITableItemRefBase other, ISinglePatternData singlePatternData);

        /// <summary>
        /// Determines whether the passed Stitch Length Second table item equals the current object (except the
        /// properties ItemType, IsUsed and the Key) and if the nodes are the same.
        /// </summary>
        /// <param name="other">The other Stitch Length to compare with.</param>
        /// <param name="singlePatternData">The single pattern in which the other Stitch Length is located.</param>
        /// <returns>
        ///     <c>true</c> if the specified object is equal to the current object; otherwise, <c>false</c>.
        /// </returns>
        bool IsEqualWithNodes(ITableItemRefBase other, ISinglePatternData singlePatternData);

        /// <summary>
        /// Item type. Both node comparisons ignore it.
        /// </summary>
        TableItemStitchLengthSecondType ItemType { get; set; }

        /// <summary>
        /// Index for this item, or null when none is assigned.
        /// </summary>
        ushort? NpsIndex { get; set; }

        /// <summary>
        /// Gets the one and only main node item which is represented by the <see cref="ITableItemRefNodeStitchLengthSecond"/> interface.
        /// </summary>
        ITableItemRefNodeStitchLengthSecond MainNode { get; }

        /// <summary>
        /// Gets a specific description of this pattern table item, depending on the single pattern container this item is linked to.
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        string GetDescription([NotNull] ISinglePatternData singlePattern);

        /// <summary>
        /// Returns the value of the node (Consolidation second value) with the given single pattern container.
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        /// <returns>The start value; nodes will always exist in specified single pattern container.</returns>
        short GetValue([NotNull] ISinglePatternData singlePattern);
    }
}
