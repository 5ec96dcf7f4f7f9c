namespace Phx.Components.Data.PatternData.Tables
{
    using System;
    using JetBrains.Annotations;
    using Newtonsoft.Json;

    using Phx.Components.Data;
    
    /// <summary>
    /// This interface provides a method to get and set the properties of a Stitch Density table item.
    /// </summary>
    public interface ITableItemRefStitchDensity : ITableItemRefBase
    {
        #region Events

        /// <summary>
        /// Occurs when properties changed.
        /// </summary>
        event EventHandler<EventArgs<TableItemRefStitchDensityProperties>> TableItemChanged;
        #endregion

        /// <summary>
        /// Creates a deep copy of the current Stitch Density table item plus its node items.
        /// </summary>
        /// <returns>The deep copy of the Stitch Density table item.</returns>
        [NotNull]
        ITableItemRefStitchDensity PhxClone();

        /// <summary>
        /// Never null.
        /// </summary>
        [NotNull]
        DataColor ItemColor { get; set; }

        /// <summary>
        /// Gets the pattern description.
        /// </summary>
        /// <value>The description.</value>
        string Description { [NotNull] get; set; }

        /// <summary>
        /// Gets or sets the Rows.
        /// </summary>
        /// <value>The rows.</value>
        double Rows { get; set; }

        /// <summary>
        /// Gets or sets the needles.
        /// </summary>
        /// <value>The needles.</value>
        double Needles { get; set; }

        /// <summary>
        /// Gets or sets the rows after knit 'Bestrickung' for checking.
        /// </summary>
        double? RowsAfterKnitForChecking { get; set; }

        /// <summary>
        /// Gets or sets the needles after knit 'Bestrickung' for checking.
        /// </summary>
        double? NeedlesAfterKnitForChecking { get; set; }
    }
}
