namespace Phx.Components.Data.PatternData.Tables
{
    using System;
    using JetBrains.Annotations;
    using Newtonsoft.Json;

    using Phx.Components.Data.PatternData.Pattern;
    
    /// <summary>
    /// This interface provides a method to get and set the properties of a Stitch Length table item.
    /// </summary>
    public interface ITableItemRefStitchLength : ITableItemRefParameterBase<ITableItemRefNodeStitchLength>
    {
        #region Events

        /// <summary>
        /// Occurs when properties changed.
        /// </summary>
        event EventHandler<EventArgs<TableItemRefStitchLengthProperties>> TableItemChanged;
        #endregion

        /// <summary>
        /// Creates a deep copy of the current Stitch Length table item plus its node items.
        /// </summary>
        /// <returns>The deep copy of the Stitch Length table item.</returns>
        [NotNull]
        ITableItemRefStitchLength PhxClone();

        /// <summary>
        /// Determines whether the passed Stitch Length table item equals the current object except the
        /// properties: ItemType, IsUsed, DescriptionFromUser and the Key64
        /// Neglecting the description and nodes means comparing only gauge values, general tensions,
        /// power tension settings, correction right carriage and concat parameter.
        /// </summary>
        /// <param name="other">The other Stitch Length to compare with.</param>
        /// <param name="singlePatternData">The single pattern in which the other Stitch Length is located.</param>
        /// <returns>
        ///     <c>true</c> if the specified object is equal to the current object; otherwise, <c>false</c>.
        /// </returns>
        bool IsEqualWithNodesWithoutDescription(ITableItemRefBase other, ISinglePatternData singlePatternData);

        /// <summary>
        /// Determines whether the passed Stitch Length table item equals the current object (except the
        /// properties ItemType, IsUsed and the Key) and if the nodes are the same.
        /// </summary>
        /// <param name="other">The other Stitch Length to compare with.</param>
        /// <param name="singlePatternData">The single pattern in which the other Stitch Length is located.</param>
        /// <returns>
        ///     <c>true</c> if the specified object is equal to the current object; otherwise, <c>false</c>.
        /// </returns>
        bool IsEqualWithNodes(ITableItemRefBase other, ISinglePatternData singlePatternData);

        /// <summary>
        /// Determines whether the passed Stitch Length table item equals the current object by the Gauges of the specified Stitch Length.
        /// </summary>
        /// <param name="other">The other Stitch Length to compare with.</param>
        /// <returns>
        ///     <c>true</c> if the Gauges of the specified StitchLength is equal to the current Stitchlength; otherwise, <c>false</c>.
        /// </returns>
        bool IsEqualByGauges(ITableItemRefStitchLength other);

        /// <summary>
        /// Determines whether the passed Stitch Length table item equals the current object (except the
        /// properties ItemType, DescriptionFromUser, IsUsed and the Key) by only comparing
        /// the gauge values.
        /// </summary>
        /// <param name="other">The other Stitch Length to compare with.</param>
        /// <returns>
        ///     <c>true</c> if the specified objects gauge values are not equal to the current object
        /// </returns>
        bool IsEqualForLocalize(ITableItemRefStitchLength other);

        /// <summary>
        /// Stitch length type. Every equality method except IsEqualByGauges ignores it.
        /// </summary>
        TableItemStitchLengthType ItemType { get; set; }

        /// <summary>
        /// Index for this stitch length, or null when none is assigned. Callers must handle null.
        /// </summary>
        ushort? NpIndex { get; set; }

        /// <summary>
        /// Gets or sets the stitch length group key.
        /// </summary>
        /// <value>
        /// The stitch length group key.
        /// </value>
        Key16 TableItemStitchLengthGroupKey { get; set; }

        /// <summary>
        /// Clears all Np/Mm Pairs except the one for the specified gauge.
        /// </summary>
        /// <param name="gaugeId">The gauge identifier.</param>
        void ClearNpMmPairsExcept(byte gaugeId);

        /// <summary>
        /// Clears all Np/Mm Pairs
        /// </summary>
        void ClearNpMmPairs();

        /// <summary>
        /// Gets the one and only main node item which is represented by the <see cref="ITableItemRefNodeStitchLength"/> interface.
        /// </summary>
        ITableItemRefNodeStitchLength MainNode { get; }

        /// <summary>
        /// Gets a specific description of this pattern table item, depending on the single pattern container this item is linked to.
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        string GetDescription([NotNull] ISinglePatternData singlePattern);

        /// <summary>
        /// Returns the power tension settings of the node with the given single pattern container.
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        /// <returns>PowerTensionSettingsMode; null if nodes do not exist in specified single pattern container.</returns>
        PowerTensionSettingsMode GetPowerTensionSettings([NotNull] ISinglePatternData singlePattern);

        /// <summary>
        /// Returns the correction right carriage value of the node with the given single pattern container.
        /// Corresponds to correction in 1/400 A to the parameter Stitch Length Big wheel of the yarn feeder. This is a fixed setting.
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        /// <returns>Correction right carriage value, in 0.01 A; zero if nodes do not exist in specified single pattern container.</returns>
        short GetCorrectionRightCarriage([NotNull] ISinglePatternData singlePattern);

        /// <summary>
        /// Returns the N value of the node with the given single pattern container.
        /// Np for stitch length with N-M adjustment.
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        /// <returns>N value; zero if nodes do not exist in specified single pattern container.</returns>
        ushort GetNpValue([NotNull] ISinglePatternData singlePattern);

        /// <summary>
        /// Returns the M value of the node with the given single pattern container.
        /// Mm for stitch length with N-M adjustment.
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        /// <returns>M value; zero if nodes do not exist in specified single pattern container.</returns>
        ushort GetMmValue([NotNull] ISinglePatternData singlePattern);

        /// <summary>
        /// Returns if in the node with the given single pattern container the check box for
        /// "Protect stitch lengh" is selected.
        /// </summary>
        /// <param name="singlePattern">The single pattern container.</param>
        /// <returns>
        /// True: Overflow Avoidance for Yarn feeding mechanism activated
        /// False: Overflow Avoidance for Yarn feeding mechanism not activated
        /// </returns>
        bool GetIsProtect([NotNull] ISinglePatternData singlePattern);
    }
}
