using System;
using JetBrains.Annotations;

namespace Phx.Components.Data.PatternData.Tables
{
    /// <summary>
    /// Encapsulation of PSY_EM_MESSUNG data item.
    /// </summary>
    public interface ITableItemRefMeasurement : ITableItemRefMeasurementOrFormulaBase
    {
        /// <summary>
        /// Event is fired on changing any of any item properties.
        /// </summary>
        public new event EventHandler<EventArgs<TableItemRefMeasurementProperties>> TableItemChanged;

        /// <summary>
        /// PhxClone interface method implementation. Creates a copy of the object.
        /// </summary>
        /// <returns> Returns a copy of the object.</returns>
        [NotNull]
        new ITableItemRefMeasurement PhxClone();

        /// <summary>
        /// GET/SET DifferenceToNextSizeInCm.
        /// </summary>
        double DifferenceToNextSizeInCm { get; set; }
    }
}
