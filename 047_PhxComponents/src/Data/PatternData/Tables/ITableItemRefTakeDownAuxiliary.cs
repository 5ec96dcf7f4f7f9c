namespace Phx.Components.Data.PatternData.Tables
{
    using System;
    using JetBrains.Annotations;
    using Newtonsoft.Json;
    using Phx.Components.Data.PatternData.Pattern;

    /// <summary>
    /// This interface provides a method to get and set the properties of a Take-Down Auxiliary table item.
    /// </summary>
    public interface ITableItemRefTakeDownAuxiliary : ITableItemRefParameterBase<ITableItemRefNodeTakeDownAuxiliary>
    {
        #region Events

        /// <summary>
        /// Occurs when properties changed.
        /// </summary>
        event EventHandler<EventArgs<TableItemRefTakeDownAuxiliaryProperties>> TableItemChanged;
        #endregion

        /// <summary>
        /// Creates a deep copy of the current Take-Down Auxiliary table item plus its node items.
        /// </summary>
        /// <returns>The deep copy of the Take-Down Auxiliary table item.</returns>
        [NotNull]
        [Pure]
        ITableItemRefTakeDownAuxiliary PhxClone();
        
        /// <summary>
        /// Determines whether the passed Take-Down Auxiliary table item equals the current object (except the
        /// properties ItemType, IsUsed, ItemDescription and the <see cref="Phx.Components.Data.Key16"/> Key) and if the nodes are the same.
        /// Neglecting the description means comparing nodes without keys.
        /// </summary>
        /// <param name="other">The Take-Down Auxiliary table item to compare with the current object.</param>
        /// <param name="singlePatternData">The single pattern data.</param>
        /// <returns>
        /// true if the specified object is equal to the current object; otherwise, false.
        /// </returns>
        bool IsEqualWithNodesWithoutDescription(ITableItemRefBase other, ISinglePatternData singlePatternData);

        /// <summary>
        /// Determines whether the passed Take-Down Auxiliary table item equals the current object (except the
        /// properties ItemType, IsUsed and the Key) and if the nodes are the same.
        /// </summary>
        /// <param name="other">The Take-Down Auxiliary table item to compare with the current object.</param>
        /// <param name="singlePatternData">The single pattern data.</param>
        /// <returns>
        /// true if the specified object is equal to the current object; otherwise, false.
        /// </returns>
        bool IsEqualWithNodes(ITableItemRefBase other, ISinglePatternData singlePatternData);

        /// <summary>
        /// Item type. Both node comparisons ignore it.
        /// </summary>
        TableItemTakeDownAuxiliaryType ItemType { get; set; }

        /// <summary>
        /// Index for this item, or null when none is assigned.
        /// </summary>
        ushort? WPFIndex { get; set; }

        /// <summary>
        /// Gets the one and only main node item which is represented by the <see cref="ITableItemRefNodeTakeDownAuxiliary"/> interface.
        /// </summary>
        ITableItemRefNodeTakeDownAuxiliary MainNode { get; }

        /// <summary>
        /// Gets a specific description of this pattern table item, depending on the single pattern container this item is linked to.
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        [Pure]
        string GetDescription([NotNull] ISinglePatternData singlePattern);

        /// <summary>
        /// Returns Take-Down Auxiliary open instruction.
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        /// <returns>Take-Down Auxiliary open instruction; null if nodes do not exist in specified single pattern container.</returns>
        [Pure]
        TakeDownAuxiliaryOpenInstruction? GetTakeDownAuxiliaryOpenInstruction([NotNull] ISinglePatternData singlePattern);

        /// <summary>
        /// Returns rotation speed.
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        /// <returns>Rotation speed; null if nodes do not exist in specified single pattern container.</returns>
        [Pure]
        byte? GetRotationSpeed([NotNull] ISinglePatternData singlePattern);

        /// <summary>
        /// Returns pressure.
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        /// <returns>Pressure; null if nodes do not exist in specified single pattern container.</returns>
        [Pure]
        byte? GetPressure([NotNull] ISinglePatternData singlePattern);

        /// <summary>
        /// Returns system number.
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        /// <returns>System number; null if nodes do not exist in specified single pattern container.</returns>
        [Pure]
        byte? GetSystemNumber([NotNull] ISinglePatternData singlePattern);
    }
}
