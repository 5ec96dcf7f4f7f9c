namespace Phx.Components.Data.PatternData.Tables
{
    using System;
    
    using JetBrains.Annotations;
    
    using Newtonsoft.Json;

    /// <summary>
    /// This interface provides a method to get and set the properties of a Yarn table item.
    /// </summary>
    public interface ITableItemRefYarn : ITableItemRefBase
    {
        #region Events

        /// <summary>
        /// Occurs when properties changed.
        /// </summary>
        event EventHandler<EventArgs<TableItemRefYarnProperties>> TableItemChanged;
        #endregion

        /// <summary>
        /// Creates a deep copy of the current Yarn table item plus its node items.
        /// </summary>
        /// <returns>The deep copy of the Yarn table item.</returns>
        [NotNull]
        ITableItemRefYarn PhxClone();

        /// <summary>
        /// Gets or sets the item color.
        /// </summary>
        /// <value>
        /// The item color.
        /// </value>
        [NotNull] DataColor ItemColor { get; set; }

        /// <summary>
        /// Gets or sets the optional description.
        /// </summary>
        /// <value>
        /// The optional description.
        /// </value>
        [NotNull]
        string Description { get; set; }

        /// <summary>
        /// Gets or sets the yarn number.
        /// </summary>
        /// <value>The yarn number.</value>
        [NotNull]
        string YarnNumber { get; set; }

        /// <summary>
        /// Gets or sets the quality unit.
        /// </summary>
        /// <value>The quality unit.</value>
        YarnQualityUnit QualityUnit { get; set; }

        /// <summary>
        /// Gets or sets the quality.
        /// </summary>
        /// <value>The quality.</value>
        double Quality { get; set; }

        /// <summary>
        /// Gets or sets the threads in yarn.
        /// </summary>
        /// <value>The Threads in yarn.</value>
        int ThreadsInYarn { get; set; }

        /// <summary>
        /// Gets or sets the image key.
        /// </summary>
        /// <value>The image key.</value>
        Key16 ImageKey { get; set; }

        /// <summary>
        /// Gets or sets the vendor (German: Lieferant).
        /// </summary>
        /// <value>The vendor (German: Lieferant).</value>
        [NotNull]
        string Vendor { get; set; }

        /// <summary>
        /// Gets or sets the producer (German: Hersteller).
        /// </summary>
        /// <value>The producer (German: Hersteller).</value>
        [NotNull]
        string Producer { get; set; }

        /// <summary>
        /// Gets or sets the composition.
        /// </summary>
        /// <value>The composition.</value>
        [NotNull]
        string Composition { get; set; }

        /// <summary>
        /// Measuring wheel for yarn with 16 threads ("Messwerk Garn mit 16 Fäden")
        /// </summary>
        byte YarnMeasureWheelForSetup { get; set; }

        /// <summary>
        /// Number of threads for diameter ("Fadenanzahl für Durchmesser")
        /// </summary>
        byte ThreadCountForSetup { get; set;}
    }
}
