/*
 * Describes one attributed range of shape lines: knitting range type, row ranges, color and fill
 * references, a set of control data values and a z-order. Changed reports property edits, and
 * ControlDataCollectionChanged reports each added or removed control data value with its change
 * type.
 */
using System;
using Phx.Components.Data.PatternData.State;
using JetBrains.Annotations;
using System.Collections.Generic;

namespace Phx.Components.Data.PatternData.Shape
{
    public interface IRangeAttributeItem : IDataContractRef
    {
        event EventHandler<EventArgs<RangeAttributeItemProperties>> Changed;
        event EventHandler<EventArgs<RangeAttributeControlDataChangeType, IControlDataBaseRw>> ControlDataCollectionChanged;

        /// <summary>
        /// Kopie des Elements erzeugen.
        /// ! Gleiche Content-Identity wird generiert !
        /// </summary>
        /// <returns></returns>
        [NotNull]
        IRangeAttributeItem PhxClone();

        Key16 KnittingRangeTypeKey { get; set; }
        /// <summary>
        /// Row numbers inside each range are ushort values, so they lie between 0 and 65535.
        /// </summary>
        Range<ushort>[] RowRanges { get; set; }
        Key16 ColorKey { get; set; }
        UnionKeKeyOrId FillElement { get; set; }
        UnionKeyOrId FillPatternElement {get; set; }

        [NotNull]
        IReadOnlyCollection<IControlDataBaseRw> ControlDataValues { get; }
        /// <summary>
        /// The control data collection is exposed read-only, so values change only through
        /// SetControlDataValue, RemoveControlDataValue and ClearAllControlData.
        /// </summary>
        void SetControlDataValue([NotNull]IControlDataBaseRw value);
        void RemoveControlDataValue([NotNull]IControlDataBaseRw value);
        void ClearAllControlData();


        /// <summary>
        /// ZIndex des Ranges innerhalb aller Ranges der ShapeLines
        /// </summary>
        int ZIndex { get; set; }
    }
}
