namespace Phx.Components.Data.PatternData.Tables
{
    using System;
    using JetBrains.Annotations;
    using Newtonsoft.Json;
    using Phx.Components.Data;
    using Phx.Components.Data.PatternData.Pattern;
    
    /// <summary>
    /// This interface provides a method to get and set the properties of SFO Init table items.
    /// </summary>
    public interface ITableItemRefSfoInit : ITableItemRefParameterBase<ITableItemRefNodeSfoInit>
    {
        #region Events

        /// <summary>
        /// Occurs when properties changed.
        /// </summary>
        event EventHandler<EventArgs<TableItemRefSfoInitProperties>> TableItemChanged;
        #endregion

        /// <summary>
        /// Creates a deep copy of the current SFO Init table item plus its node items
        /// </summary>
        /// <returns>The deep copy of the SFO Init</returns>
        [NotNull]
        ITableItemRefSfoInit PhxClone();
        
        /// <summary>
        /// Determines whether the passed SFO Init table item equals the current object (except the properties FournisseurGroup,
        /// ItemType, IsUsed, ItemDescription and the <see cref="Phx.Components.Data.Key16"/> Key) and if the nodes are the same.
        /// Neglecting the description means comparing nodes without keys.
        /// </summary>
        /// <param name="other">The SFO Init table item to compare with the current object.</param>
        /// <param name="singlePatternData">The single pattern data.</param>
        /// <returns>
        /// true if the specified object is equal to the current object; otherwise, false.
        /// </returns>
        bool IsEqualWithNodesWithoutDescription(ITableItemRefBase other, ISinglePatternData singlePatternData);

        /// <summary>
        /// Determines whether the passed SFO Init table item equals the current object (except the properties FournisseurGroup,
        /// ItemType, IsUsed and the Key) and if the nodes are the same.
        /// </summary>
        /// <param name="other">The SFO Init table item to compare with the current object.</param>
        /// <param name="singlePatternData">The single pattern data.</param>
        /// <returns>
        /// true if the specified object is equal to the current object; otherwise, false.
        /// </returns>
        bool IsEqualWithNodes(ITableItemRefBase other, ISinglePatternData singlePatternData);

        /// <summary>
        /// Group key for this SFO Init item. Both node comparisons ignore it, so two items that
        /// differ only here count as equal.
        /// </summary>
        Key16 FournisseurGroup { get; set; }

        /// <summary>
        /// Usage flag, also ignored by both node comparisons. It can be set directly here, unlike
        /// the read-only IsUsed on the technic colour item.
        /// </summary>
        bool IsUsed { get; set; }

        /// <summary>
        /// Gets the one and only node item which is represented by the <see cref="ITableItemRefNodeSfoInit"/> interface.
        /// </summary>
        [NotNull]
        ITableItemRefNodeSfoInit MainNode { get; }

        /// <summary>
        /// Gets a specific description of this pattern table item, depending on the single pattern container this item is linked to.
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        string GetDescription(ISinglePatternData singlePattern);

        /// <summary>
        /// Returns the Workings feeder correction value (Individual adjustment of the yarn feeder that is used for this table item).
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        /// <returns>Workings feeder correction value, in 0.01 A; null if nodes do not exist in specified single pattern container.</returns>
        short? GetWorkingCorrection([NotNull] ISinglePatternData singlePattern);

        /// <summary>
        /// Returns the Lowering feeder correction value (Individual adjustment of the yarn feeder that is used for this table item).
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        /// <returns>Lowering feeder correction value; null if nodes do not exist in specified single pattern container.</returns>
        short? GetLoweringCorrection([NotNull] ISinglePatternData singlePattern);

        /// <summary>
        /// Returns the Commute feeder correction value (Individual adjustment of the yarn feeder that is used for this table item).
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        /// <returns>Commute feeder correction value, in 0.01 A; null if nodes do not exist in specified single pattern container.</returns>
        short? GetCommuteCorrection([NotNull] ISinglePatternData singlePattern);

        /// <summary>
        /// Returns the operation mode.
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        /// <returns>The operation mode; null if nodes do not exist in specified single pattern container.</returns>
        OperationModeSfo? GetOperationMode([NotNull] ISinglePatternData singlePattern);

        /// <summary>
        /// Returns the windings.
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        /// <returns>Windings value; null if nodes do not exist in specified single pattern container.</returns>
        byte? GetWindings([NotNull] ISinglePatternData singlePattern);

        /// <summary>
        /// Returns the REC (Knitting position of the Three Way Automatic (TWA)).
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        /// <returns>REC value; null if nodes do not exist in specified single pattern container.</returns>
        short? GetREC([NotNull] ISinglePatternData singlePattern);

        /// <summary>
        /// Returns the PREC (Position shift of the knitting position that enables releasing of the needles).
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        /// <returns>PREC value; null if nodes do not exist in specified single pattern container.</returns>
        byte? GetPREC([NotNull] ISinglePatternData singlePattern);
    }
}
