using System;
using System.Collections.Generic;
using Phx.Components.Data.PatternData.State;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Encapsulation of PSY_KW_BEREICH item.
    /// </summary>
    public interface ITableItemRefKnittingRange
        : ITableItemRefBase,
            IDataContractRef
    {
        /// <summary>
        /// Event is fired on changing any of any item properties.
        /// </summary>
        public event EventHandler<EventArgs<TableItemRefKnittingRangeProperties>> TableItemChanged;

        /// <summary>
        /// Event is fired on changing ControlData collection
        /// </summary>
        public event EventHandler<EventArgs<ControlDataChangeType, IControlDataBase>>
            ControlDataCollectionChanged;

        /// <summary>
        /// The table this range belongs to. It is not marked [NotNull], so treat it as possibly
        /// null, for example on a detached clone.
        /// </summary>
        ITableRefKnittingRange Table { get; }

        /// <summary>
        /// PhxClone interface method implementation. Creates a copy of the object.
        /// </summary>
        /// <returns> Returns a copy of the object.</returns>
        [NotNull]
        [Pure]
        ITableItemRefKnittingRange PhxClone();

        /// <summary>
        /// The row colour shown for this range in the table. It is never null, so assign a
        /// DataColor instance rather than null when clearing it.
        /// </summary>
        [NotNull]
        DataColor ItemColor { get; set; }

        /// <summary>
        /// GET the main index of the item.
        /// </summary>
        ushort MainIndex { get; }

        /// <summary>
        /// GET the sub index of the item.
        /// </summary>
        ushort SubIndex { get; }

        /// <summary>
        /// GET if the element is a child of the parent element.
        /// </summary>
        bool IsSubItem { get; }

        /// <summary>
        /// GET/SET the row-stitch index number from which on row will begin.
        /// </summary>
        int Index { get; set; }

        /// <summary>
        /// GET/SET Description.
        /// </summary>
        [NotNull]
        string Description { get; set; }

        /// <summary>
        /// GET/SET Factor.
        /// </summary>
        int Factor { get; set; }

        /// <summary>
        /// GET/SET the <see cref="UnionKeKeyOrId"/>.
        /// </summary>
        UnionKeKeyOrId FillId { get; set; }

        /// <summary>
        /// GET/SET the <see cref="UnionKeyOrId"/> of the pattern element (PE).
        /// </summary>
        UnionKeyOrId FillPatternElementKeyOrId { get; set; }

        /// <summary>
        /// GET/SET the <see cref="Key16"/> of height by measurement.
        /// </summary>
        Key16? HeightByMeasurementKey { get; set; }

        /// <summary>
        /// GET/SET the <see cref="Key16"/> of height by formula.
        /// </summary>
        Key16? HeightByFormulaKey { get; set; }

        /// <summary>
        /// GET/SET the Height in stitches.
        /// </summary>
        int? HeightInStitches { get; set; }

        /// <summary>
        /// GET/SET the knitting range end.
        /// </summary>
        KnittingRangeEnd? KnittingRangeEnd { get; set; }

        /// <summary>
        /// GET/SET value indicating whether linear height should be rounded.
        /// </summary>
        bool IsRoundedOnTours { get; set; }

        /// <summary>
        /// GET/SET the linear height in cm.
        /// </summary>
        double? LinearHeightInCm { get; set; }

        /// <summary>
        /// GET/SET the <see cref="Key16"/> of the stitch density.
        /// </summary>
        Key16 StitchDensityKey { get; set; }

        /// <summary>
        /// GET/SET the <see cref="Key16"/> of the stitch length of front used in this range.
        /// </summary>
        Key16 StitchLengthFrontKey { get; set; }

        /// <summary>
        /// GET/SET the <see cref="Key16"/> of the stitch length of rear used in this range.
        /// </summary>
        Key16 StitchLengthRearKey { get; set; }

        /// <summary>
        /// GET/SET the <see cref="Key16"/> of the color to knit with.
        /// </summary>
        Key16 YarnColorKey { get; set; }

        /// <summary>
        /// GET/SET the <see cref="Key16"/> of additional yarn color 1 to knit with.
        /// </summary>
        Key16 AdditionalYarnColor1Key { get; set; }

        /// <summary>
        /// GET/SET the <see cref="Key16"/> of additional yarn color 2 to knit with.
        /// </summary>
        Key16 AdditionalYarnColor2Key { get; set; }

        /// <summary>
        /// GET/SET the <see cref="Key16"/> of additional yarn color 3 to knit with.
        /// </summary>
        Key16 AdditionalYarnColor3Key { get; set; }

        // control data values

        /// <summary>
        /// GET current control data collection.
        /// </summary>
        [NotNull]
        IReadOnlyCollection<IControlDataBase> ControlDataValues { get; }

        /// <summary>
        /// Adds the given item to ControlDataValues data.
        /// </summary>
        /// <param name="value">The item to add.</param>
        void AddControlDataValue([NotNull] IControlDataBase value);

        /// <summary>
        /// Removes the given item from ControlDataValues data.
        /// </summary>
        /// <param name="value">The item to remove.</param>
        void RemoveControlDataValue([NotNull] IControlDataBase value);
        
        /// <summary>
        /// Removes all items from ControlDataValues data.
        /// </summary>
        void ClearAllControlData();
    }
}
