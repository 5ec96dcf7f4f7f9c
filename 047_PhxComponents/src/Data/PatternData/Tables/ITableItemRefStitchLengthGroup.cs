namespace Phx.Components.Data.PatternData.Tables
{
    using System;
    using JetBrains.Annotations;
    using Newtonsoft.Json;
    using Phx.Components.Data.PatternData.Pattern;

    /// <summary>
    /// This interface provides a method to get and set the properties of a Stitch Length Group table item.
    /// </summary>
    public interface ITableItemRefStitchLengthGroup : ITableItemRefParameterBase<ITableItemRefNodeStitchLengthGroup>
    {
        #region Events

        /// <summary>
        /// Occurs when properties changed.
        /// </summary>
        event EventHandler<EventArgs<TableItemRefStitchLengthGroupProperties>> TableItemChanged;
        #endregion

        /// <summary>
        /// Creates a deep copy of the current Stitch Length Group table item plus its node items.
        /// </summary>
        /// <returns>The deep copy of the Stitch Length Group table item.</returns>
        [NotNull]
        ITableItemRefStitchLengthGroup PhxClone();

        /// <summary>
        /// Determines whether the passed Stitch Length table item equals the current object (except the
        /// properties IsUsed and the Key) and if the nodes are the same.
        /// </summary>
        /// <param name="other">The other Stitch Length to compare with.</param>
        /// <param name="singlePatternData">The single pattern in which the other Stitch Length is located.</param>
        /// <returns>
        ///     <c>true</c> if the specified object is equal to the current object; otherwise, <c>false</c>.
        /// </returns>
        bool IsEqualWithNodesWithoutDescription(ITableItemRefBase other, ISinglePatternData singlePatternData);

        /// <summary>
        /// Determines whether the passed Stitch Length Group table item equals the current object (except the
        /// properties IsUsed and the Key) and if the nodes are the same.
        /// </summary>
        /// <param name="other">The other Stitch Length to compare with.</param>
        /// <param name="singlePatternData">The single pattern in which the other Stitch Length is located.</param>
        /// <returns>
        ///     <c>true</c> if the specified object is equal to the current object; otherwise, <c>false</c>.
        /// </returns>
        bool IsEqualWithNodes(ITableItemRefBase other, ISinglePatternData singlePatternData);

        /// <summary>
        /// Index for this stitch length group. Unlike the indexes on the other parameter items it
        /// is not nullable, so it always holds a value.
        /// </summary>
        ushort NpgkIndex { get; set; }

        /// <summary>
        /// Gets the one and only main node item which is represented by the <see cref="ITableItemRefNodeStitchLengthGroup"/> interface.
        /// </summary>
        ITableItemRefNodeStitchLengthGroup MainNode { get; }

        /// <summary>
        /// Gets a specific description of this pattern table item, depending on the single pattern container this item is linked to.
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        string GetDescription([NotNull] ISinglePatternData singlePattern);

        /// <summary>
        /// Returns the correction N value of the node with the given single pattern container.
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        /// <returns>N correction value; nodes will always exist in specified single pattern container.</returns>
        short GetNpCorrectionValue([NotNull] ISinglePatternData singlePattern);

        /// <summary>
        /// Returns the correction M value of the node with the given single pattern container.
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        /// <returns>M correction value; nodes will always exist in specified single pattern container.</returns>
        short GetMmCorrectionValue([NotNull] ISinglePatternData singlePattern);
    }
}
