/*
 * Defines event-aggregator messages for changes to color arrangements, module arrangements and
 * modules, plus a row-interval argument type. Each message class has two internal constructors,
 * one taking a meta-data property and one taking a data property. Only the matching nullable
 * property is set and the other stays null, so a receiver checks which one has a value to learn
 * what changed.
 */
using System.Collections.Immutable;
using Phx.Components.Infrastructure;
using Phx.Components.Data.PatternData.KnittingElements;

namespace Phx.Components.Data.PatternData.KnittingElements
{
    /// <summary>
    /// Carries the color arrangement in CA together with either a ColorArrangementDataProperties or
    /// a ColorArrangementMetaDataProperties value.
    /// </summary>
    public sealed class ColorArrangementTechnicRelevantChangedMessage : IEventAggregatorMessage
    {
        internal ColorArrangementTechnicRelevantChangedMessage(IColorArrangementData ca, ColorArrangementMetaDataProperties metaDataProperty)
        {
            CA = ca;
            MetaDataProperty = metaDataProperty;
        }

        internal ColorArrangementTechnicRelevantChangedMessage(IColorArrangementData ca, ColorArrangementDataProperties property)
        {
            CA = ca;
            Property = property;
        }

        public ColorArrangementDataProperties? Property { get; }
        public ColorArrangementMetaDataProperties? MetaDataProperty { get; }
        public IColorArrangementData CA { get; }
    }

    /// <summary>
    /// Carries an IModuleArrangementData in Ma together with either a
    /// ModuleArrangementDataProperties or a ModuleArrangementMetaDataProperties value.
    /// </summary>
    public sealed class KnittingArrangementTechnicRelevantChangedMessage : IEventAggregatorMessage
    {
        internal KnittingArrangementTechnicRelevantChangedMessage(IModuleArrangementData ma, ModuleArrangementMetaDataProperties metaDataProperty)
        {
            Ma = ma;
            MetaDataProperty = metaDataProperty;
        }

        internal KnittingArrangementTechnicRelevantChangedMessage(IModuleArrangementData ma, ModuleArrangementDataProperties property)
        {
            Ma = ma;
            Property = property;
        }

        public ModuleArrangementDataProperties? Property { get; }
        public ModuleArrangementMetaDataProperties? MetaDataProperty { get; }
        public IModuleArrangementData Ma { get; }
    }

    /// <summary>
    /// Carries an IModuleData in Module together with either a ModuleDataProperties or a
    /// ModuleMetaDataProperties value.
    /// </summary>
    public sealed class ModuleTechnicRelevantChangedMessage : IEventAggregatorMessage
    {
        internal ModuleTechnicRelevantChangedMessage(IModuleData module, ModuleMetaDataProperties metaDataProperty)
        {
            Module = module;
            MetaDataProperty = metaDataProperty;
        }

        internal ModuleTechnicRelevantChangedMessage(IModuleData module, ModuleDataProperties property)
        {
            Module = module;
            Property = property;
        }

        public ModuleDataProperties? Property { get; }
        public ModuleMetaDataProperties? MetaDataProperty { get; }
        public IModuleData Module { get; }
    }

    /// <summary>
    /// Command argument describing one interval [FromRow, ToRow[ of rows marked with a specific mark key
    /// </summary>
    public sealed class MarkRowRange
    {
        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="key">Mark Key</param>
        /// <param name="fromRow">Start row</param>
        /// <param name="toRow">End row</param>
        public MarkRowRange(Key16 key, int fromRow, int toRow)
        {
            // With the exclusive end, fromRow 2 and toRow 5 cover rows 2, 3 and 4, a count of
            // ToRow - FromRow = 3.
            Key = key;
            FromRow = fromRow;
            ToRow = toRow;
        }

        /// <summary>
        /// Builds a range with the default key and FromRow and ToRow both 0, which under the
        /// exclusive end covers no rows. All three properties have public setters, so the range can
        /// be filled in after this constructor runs.
        /// </summary>
        public MarkRowRange() : this(default(Key16), 0, 0)
        {
        }

        /// <summary>
        /// The start row (inclusive)
        /// </summary>
        public int FromRow { get; set; }

        /// <summary>
        /// The end row (exclusive)
        /// </summary>
        public int ToRow { get; set; }

        /// <summary>
        /// The mark key
        /// </summary>
        public Key16 Key { get; set; }
    }
}
