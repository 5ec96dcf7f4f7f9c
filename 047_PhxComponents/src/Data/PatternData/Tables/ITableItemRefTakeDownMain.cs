namespace Phx.Components.Data.PatternData.Tables
{
    using JetBrains.Annotations;
    using System;
    using Newtonsoft.Json;
    using Phx.Components.Data.PatternData.Pattern;

    /// <summary>
    /// This interface provides a method to get and set the properties of a Take-Down Main table item.
    /// </summary>
    public interface ITableItemRefTakeDownMain : ITableItemRefParameterBase<ITableItemRefNodeTakeDownMain>
    {
        #region Events

        /// <summary>
        /// Occurs when properties changed.
        /// </summary>
        event EventHandler<EventArgs<TableItemRefTakeDownMainProperties>> TableItemChanged;
        #endregion

        /// <summary>
        /// Creates a deep copy of the current Take-Down Main table item plus its node items.
        /// </summary>
        /// <returns>The deep copy of the Take-Down Main table item.</returns>
        [NotNull]
        [Pure]
        ITableItemRefTakeDownMain PhxClone();
        
        /// <summary>
        /// Item type. IsEqual and the node comparisons ignore it.
        /// </summary>
        TableItemTakeDownMainType ItemType { get; set; }

        /// <summary>
        /// Index for this item, or null when none is assigned.
        /// </summary>
        ushort? WMFIndex { get; set; }

        /// <summary>
        /// Gets the one and only main node item which is represented by the <see cref="ITableItemRefNodeTakeDownMain"/> interface.
        /// </summary>
        ITableItemRefNodeTakeDownMain MainNode { get; }

        /// <summary>
        /// Determines whether the passed Take-Down Main table item equals the current object (except the
        /// properties ItemType, IsUsed and the Key) and provides a list of the details,
        /// what is different.
        /// </summary>
        /// <param name="other">The other Take-Down Main to compare with.</param>
        /// <param name="differentProperties">The the properties that are different.</param>
        /// <returns>
        /// true if the specified object is equal to the current object; otherwise, false.
        /// </returns>
        bool IsEqual(ITableItemRefBase other, out Enum[] differentProperties);

        /// <summary>
        /// Determines whether the passed Take-Down Main table item equals the current object (except the
        /// properties ItemType, IsUsed and the Key) and if the nodes are the same.
        /// </summary>
        /// <param name="other">The other Take-Down Main to compare with.</param>
        /// <param name="singlePatternData">The single pattern in which the other Take-Down Main is located.</param>
        /// <returns>
        /// true if the specified object is equal to the current object; otherwise, false.
        /// </returns>
        bool IsEqualWithNodesWithoutDescription(ITableItemRefBase other, ISinglePatternData singlePatternData);

        /// <summary>
        /// Determines whether the passed Take-Down Main table item equals the current object (except the
        /// properties ItemType, IsUsed and the Key) and if the nodes are the same.
        /// </summary>
        /// <param name="other">The other Take-Down Main to compare with.</param>
        /// <param name="singlePatternData">The single pattern in which the other Take-Down Main is located.</param>
        /// <returns>
        /// true if the specified object is equal to the current object; otherwise, false.
        /// </returns>
        bool IsEqualWithNodes(ITableItemRefBase other, ISinglePatternData singlePatternData);

        /// <summary>
        /// Gets a specific description of this pattern table item, depending on the single pattern container this item is linked to.
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        [Pure]
        string GetDescription([NotNull] ISinglePatternData singlePattern);

        /// <summary>
        /// Returns <see cref="WMNType"/> type.
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        /// <returns><see cref="WMNType"/> type; null if nodes do not exist in specified single pattern container.</returns>
        [Pure]
        WMNType GetType([NotNull] ISinglePatternData singlePattern);

        /// <summary>
        /// Returns hold-down normal value.
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        /// <returns>Hold down normal value; null if nodes do not exist in specified single pattern container.</returns>
        [Pure]
        ushort? GetValue([NotNull] ISinglePatternData singlePattern);

        /// <summary>
        /// Returns minimum value that determines the minimum number of needles with a filled latch or an empty latch,
        /// for whose knitting the WMN function is switched on.
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        /// <returns>Minimum Value; null if nodes do not exist in specified single pattern container.</returns>
        [Pure]
        ushort? GetMinValue([NotNull] ISinglePatternData singlePattern);

        /// <summary>
        /// Returns maximum value that determines the minimum number of needles with a filled latch or an empty latch,
        /// for whose knitting the WMN function is switched on.
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        /// <returns>Maximum Value; null if nodes do not exist in specified single pattern container.</returns>
        [Pure]
        ushort? GetMaxValue([NotNull] ISinglePatternData singlePattern);

        /// <summary>
        /// Returns needles that need to be knitted before WMN enable via impulse.
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        /// <returns>Needles; null if nodes do not exist in specified single pattern container.</returns>
        [Pure]
        ushort? GetMinNeedles([NotNull] ISinglePatternData singlePattern);

        /// <summary>
        /// Returns needles, within which the reinforcement algorithm is activated with a change in the direction.
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        /// <returns>Needles; null if nodes do not exist in specified single pattern container.</returns>
        [Pure]
        ushort? GetMaxNeedles([NotNull] ISinglePatternData singlePattern);

        /// <summary>
        /// Returns impulse.
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        /// <returns>Impulse; null if nodes do not exist in specified single pattern container.</returns>
        byte? GetImpulse([NotNull] ISinglePatternData singlePattern);

        /// <summary>
        /// Returns value based on done needles that indicates the turn back for deactivating the WMN.
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        /// <returns>Turn back; null if nodes do not exist in specified single pattern container.</returns>
        [Pure]
        ushort? GetTurnBack([NotNull] ISinglePatternData singlePattern);

        /// <summary>
        /// Returns control over the trouble-free transport with soft material.
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        /// <returns>StopMotionControl; null if nodes do not exist in specified single pattern container.</returns>
        [Pure]
        byte? GetStopMotionControl([NotNull] ISinglePatternData singlePattern);

        /// <summary>
        /// Returns control over the trouble-free transport with a blocked rotation.
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        /// <returns>BlockingControl; null if nodes do not exist in specified single pattern container.</returns>
        [Pure]
        byte? GetBlockingControl([NotNull] ISinglePatternData singlePattern);

        /// <summary>
        /// Returns control over trouble-free transport through automatic counter-wise motor.
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        /// <returns>CombControl; null if nodes do not exist in specified single pattern container.</returns>
        [Pure]
        byte? GetCombControl([NotNull] ISinglePatternData singlePattern);

        /// <summary>
        /// Returns Belt action type.
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        /// <returns>Belt action type; null if nodes do not exist in specified single pattern container.</returns>
        [Pure]
        BeltActionType? GetBeltAction([NotNull] ISinglePatternData singlePattern);

        /// <summary>
        /// Returns waiting time before releasing the inserted belts (when closing the operation) from the
        /// needle rotation.
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        /// <returns>Belt Wb value; null if nodes do not exist in specified single pattern container.</returns>
        [Pure]
        ushort? GetBeltWbValue([NotNull] ISinglePatternData singlePattern);

        /// <summary>
        /// Returns relieve factor for perfect functioning of the mechanism when moving soft material.
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        /// <returns>Belt Relieve value; null if nodes do not exist in specified single pattern container.</returns>
        [Pure]
        byte? GetBeltRelieveValue([NotNull] ISinglePatternData singlePattern);
    }
}
